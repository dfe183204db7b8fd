/*
 * Exercises the supplier side of the back end over HTTP through Api: suppliers and their customer
 * links, undersuppliers, reviews, logistics vendors, warehouses, inquiries, claims and
 * per-customer product counts. Most tests build the rows they read with CreateSupplier,
 * CreateLogisticsVendor and NewClaim, give names a random suffix from Unique and use customer IDs
 * from Api.NewID, and the name and customer filters then narrow the lists to those rows. The
 * inquiry tests instead read and change rows that must already exist for fixed customer IDs.
 * Within a test, later calls use IDs returned by earlier ones, so the steps must run in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using NUnit.Framework;

namespace BackEnd.Tests
{
    public class SuppliersTests
    {

        /// <summary>
        /// Appends a space and the first 8 of the 32 hex digits of a new Guid, e.g. "Supplier
        /// 1a2b3c4d", so a run does not reuse a name that the name filters and CheckSupplierName
        /// would match.
        /// </summary>
        static string Unique(string prefix) => prefix + " " + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Creates a supplier with a fixed contact, city, country and quality level 3, fails the
        /// test unless the answer is OK, and returns the new ID that the API sends back as the JSON
        /// body.
        /// </summary>
        static int CreateSupplier(string name, object extra = null)
        {
            var created = Api.Post("api/en/suppliers", new { Name = name, ContactName = "Jens", Email = "jens@supplier.test", City = "Aarhus", Country = "DK", QualityLevel = 3 });
            Assert.AreEqual(HttpStatusCode.OK, created.Status, created.Text);
            return (int)created.Json;
        }

        /// <summary>
        /// Creates a vendor with a handling price of 2.5 per order item; with customerID left null
        /// the vendor has no owning customer, and a customer's listing then shows it as not
        /// editable.
        /// </summary>
        static int CreateLogisticsVendor(string name, int? customerID = null)
        {
            var created = Api.Post("api/en/logisticsvendors", new { Name = name, City = "Vejle", CustomerID = customerID, HandlingPricePerOrderItem = 2.5m });
            Assert.AreEqual(HttpStatusCode.OK, created.Status, created.Text);
            return (int)created.Json;
        }

        [Test]
        public void ASupplierIsCreatedReadUpdatedListedAndDeleted()
        {
            string name = Unique("Supplier");
            int id = CreateSupplier(name);
            // The second name contains the first, so the name filter used below matches both
            // suppliers.
            CreateSupplier(name + " second");

            var read = Api.Get("api/en/suppliers/" + id);
            Assert.AreEqual(HttpStatusCode.OK, read.Status, read.Text);
            Assert.AreEqual(name, (string)read.Json["Name"]);
            Assert.AreEqual("Aarhus", (string)read.Json["City"]);

            // The update route answers the text true on success; for an ID that no longer exists
            // it answers false, as the last steps show.
            var updated = Api.Post("api/en/suppliers/" + id, new { Name = name, City = "Odense", Country = "DK" });
            Assert.AreEqual("true", updated.Text, updated.Text);
            Assert.AreEqual("Odense", (string)Api.Get("api/en/suppliers/" + id).Json["City"]);

            // Two suppliers match and each page holds one, so pageIndex 2 is the second row: pages
            // count from 1, and the test expects name to come before name plus " second".
            var page = Api.Get("api/en/suppliers?name=" + Uri.EscapeDataString(name) + "&pageSize=1&pageIndex=2");
            Assert.AreEqual(HttpStatusCode.OK, page.Status, page.Text);
            Assert.AreEqual(2, (int)page.Json["TotalItemsCount"]);
            Assert.AreEqual(name + " second", (string)page.Json["ItemsCollection"].Single()["Name"]);

            // Deleting twice answers true and then false, and updating a deleted ID answers false
            // rather than an error status.
            Assert.AreEqual("true", Api.Delete("api/en/suppliers/" + id).Text);
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Get("api/en/suppliers/" + id).Status);
            Assert.AreEqual("false", Api.Delete("api/en/suppliers/" + id).Text);
            Assert.AreEqual("false", Api.Post("api/en/suppliers/" + id, new { Name = name }).Text);
        }

        [Test]
        public void CustomerSuppliersAreInsertedAndRemovedWithTheirMessages()
        {
            // The exact comparisons with only b later on assume this customer has no supplier
            // links other than the ones made here.
            int customerID = Api.NewID();
            int a = CreateSupplier(Unique("Linked")), b = CreateSupplier(Unique("Linked"));

            // SupplierIDs maps each supplier ID to an action: none changes nothing, insert links
            // and delete unlinks. The reply is a JSON string whose wording depends on what
            // changed: nothing, inserts only, deletes with inserts, or deletes only.
            Assert.AreEqual("\"No Changes Detected\"", Api.Post("api/en/suppliers/CustomerSupplier",
                new { CustomerID = customerID, SupplierIDs = new Dictionary<int, string> { { a, "none" } } }).Text);
            Assert.AreEqual("\"Supplier(s)  Inserted Successfully\"", Api.Post("api/en/suppliers/CustomerSupplier",
                new { CustomerID = customerID, SupplierIDs = new Dictionary<int, string> { { a, "insert" } } }).Text);
            Assert.AreEqual("\"Supplier(s) Removed And Inserted Successfully\"", Api.Post("api/en/suppliers/CustomerSupplier",
                new { CustomerID = customerID, SupplierIDs = new Dictionary<int, string> { { a, "delete" }, { b, "insert" } } }).Text);

            var linked = Api.Get("api/en/suppliers/CustomerSupplier?customerID=" + customerID);
            Assert.AreEqual(HttpStatusCode.OK, linked.Status, linked.Text);
            // After a is inserted and then a is deleted together with b being inserted, only b
            // remains linked.
            CollectionAssert.AreEqual(new[] { b }, linked.Json.Select(l => (int)l["SupplierID"]).ToArray());

            // returnOnlyCustomerSupplier narrows the supplier listing to the suppliers linked to
            // this customer.
            var onlyCustomers = Api.Get("api/en/suppliers?customerID=" + customerID + "&returnOnlyCustomerSupplier=true");
            CollectionAssert.AreEqual(new[] { b }, onlyCustomers.Json["ItemsCollection"].Select(s => (int)s["SupplierID"]).ToArray());

            Assert.AreEqual("\"Supplier(s) Removed Successfully\"", Api.Post("api/en/suppliers/CustomerSupplier",
                new { CustomerID = customerID, SupplierIDs = new Dictionary<int, string> { { b, "delete" } } }).Text);
            Assert.IsEmpty(Api.Get("api/en/suppliers/CustomerSupplier?customerID=" + customerID).Json);

            // Deleting a link that no longer exists is rejected with 400 instead of being reported
            // as no change.
            var failed = Api.Post("api/en/suppliers/CustomerSupplier",
                new { CustomerID = customerID, SupplierIDs = new Dictionary<int, string> { { b, "delete" } } });
            Assert.AreEqual(HttpStatusCode.BadRequest, failed.Status, failed.Text);
        }

        [Test]
        public void SuppliersWithActionLinkTheCustomerAndOnlyTheCreatorMayEdit()
        {
            int customerID = Api.NewID();
            string name = Unique("Own");
            // With SupplierAction insert, this route creates the supplier and links it to
            // CustomerID in one call, then returns the new ID.
            var created = Api.Post("api/en/suppliers/CreateSupplierWithAction", new { Name = name, CustomerID = customerID, CreatedByCustomerID = customerID, SupplierAction = "insert" });
            Assert.AreEqual(HttpStatusCode.OK, created.Status, created.Text);
            int id = (int)created.Json;

            // The row is IsEditable when the logged-in customer created it; a different logged-in
            // ID finds the same row by name and sees it as not editable.
            var own = Api.Get("api/en/supplierswithedit?customerID=" + customerID + "&LoggedInCustomerID=" + customerID).Json["ItemsCollection"].Single();
            Assert.AreEqual(id, (int)own["SupplierID"]);
            Assert.IsTrue((bool)own["IsEditable"]);
            var other = Api.Get("api/en/supplierswithedit?name=" + Uri.EscapeDataString(name) + "&LoggedInCustomerID=" + Api.NewID()).Json["ItemsCollection"].Single();
            Assert.IsFalse((bool)other["IsEditable"]);

            // Updating with action delete saves the new name and also removes the customer link,
            // so the linked-only count falls to 0.
            var updated = Api.Post("api/en/suppliers/UpdateSupplierWithAction/" + id, new { Name = name + " renamed", CustomerID = customerID, CreatedByCustomerID = customerID, SupplierAction = "delete" });
            Assert.AreEqual("true", updated.Text, updated.Text);
            Assert.AreEqual(name + " renamed", (string)Api.Get("api/en/suppliers/" + id).Json["Name"]);
            Assert.AreEqual(0, (int)Api.Get("api/en/suppliers?customerID=" + customerID + "&returnOnlyCustomerSupplier=true").Json["TotalItemsCount"]);
        }

        [Test]
        public void SupplierNameQualityLevelProductCountAndCategoriesAnswer()
        {
            string name = Unique("Checked");
            int id = CreateSupplier(name);

            // The name travels in the query string with no body; the answer is true for an
            // existing name and false for a random one that was never created.
            Assert.AreEqual("true", Api.Post("api/en/suppliers/CheckSupplierName?SupplierName=" + Uri.EscapeDataString(name), null).Text);
            Assert.AreEqual("false", Api.Post("api/en/suppliers/CheckSupplierName?SupplierName=" + Uri.EscapeDataString(Unique("Nobody")), null).Text);

            // PUT changes only the quality level, from the 3 set by CreateSupplier to 5.
            Assert.AreEqual("true", Api.Put("api/en/suppliers/updatequalitylevel/" + id, new { QualityLevel = 5 }).Text);
            Assert.AreEqual(5, (int)Api.Get("api/en/suppliers/" + id).Json["QualityLevel"]);

            // A supplier with no products still gets a row, with its name and a count of 0.
            var counts = Api.Post("api/en/suppliers/GetSupplierProductCount", new { SupplierIDs = new[] { id } });
            Assert.AreEqual(HttpStatusCode.OK, counts.Status, counts.Text);
            Assert.AreEqual(name, (string)counts.Json.Single()["SupplierName"]);
            Assert.AreEqual(0, (int)counts.Json.Single()["ProductCount"]);

            // A category tied to the supplier puts it in supplierswithcategories; pageSize 1 caps
            // the page at one row, and pageSize 10000 is used to read the whole list and find the
            // supplier.
            Assert.AreEqual(HttpStatusCode.OK, Api.Post("api/en/categories", new { SupplierID = id, Translations = new[] { new { LanguageCode = "en", PropertyName = "CategoryName", PropertyValue = name } } }).Status);
            var categories = Api.Get("api/en/supplierswithcategories?pageSize=1&pageIndex=1");
            Assert.AreEqual(HttpStatusCode.OK, categories.Status, categories.Text);
            Assert.AreEqual(1, categories.Json["ItemsCollection"].Count());
            Assert.IsTrue(Api.Get("api/en/supplierswithcategories?pageSize=10000&pageIndex=1").Json["ItemsCollection"].Any(s => (int)s["SupplierID"] == id));
        }

        [Test]
        public void AnUndersupplierIsCreatedReadUpdatedListedAndDeleted()
        {
            int customerID = Api.NewID();
            int supplierID = CreateSupplier(Unique("Main"));
            // An undersupplier belongs to both a customer and a supplier, and the list below
            // filters on both.
            var created = Api.Post("api/en/undersuppliers", new { Name = "Under A", CustomerID = customerID, SupplierID = supplierID, City = "Kolding", Country = "DK" });
            Assert.AreEqual(HttpStatusCode.OK, created.Status, created.Text);
            int id = (int)created.Json;
            Api.Post("api/en/undersuppliers", new { Name = "Under B", CustomerID = customerID, SupplierID = supplierID });

            Assert.AreEqual("Kolding", (string)Api.Get("api/en/undersuppliers/" + id).Json["City"]);

            var updated = Api.Post("api/en/undersuppliers/" + id, new { Name = "Under A2", CustomerID = customerID, SupplierID = supplierID, QualityLevel = 4 });
            Assert.AreEqual("true", updated.Text, updated.Text);
            Assert.AreEqual(4, (int)Api.Get("api/en/undersuppliers/" + id).Json["QualityLevel"]);

            // Two undersuppliers match, and page 1 of size 1 holds the renamed first one, so the
            // test expects Under A2 to come before Under B.
            var page = Api.Get("api/en/undersuppliers?customerID=" + customerID + "&SupplierID=" + supplierID + "&pageSize=1&pageIndex=1");
            Assert.AreEqual(2, (int)page.Json["TotalItemsCount"]);
            Assert.AreEqual("Under A2", (string)page.Json["ItemsCollection"].Single()["Name"]);
            // undersupplierName matches part of a name: B finds Under B but not Under A2.
            Assert.AreEqual("Under B", (string)Api.Get("api/en/undersuppliers?customerID=" + customerID + "&undersupplierName=B").Json["ItemsCollection"].Single()["Name"]);

            Assert.AreEqual("true", Api.Delete("api/en/undersuppliers/" + id).Text);
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Get("api/en/undersuppliers/" + id).Status);
        }

        [Test]
        public void ASupplierReviewIsCreatedListedReadAndDeleted()
        {
            int supplierID = CreateSupplier(Unique("Reviewed"));
            // Creating a review answers true rather than an ID, so the ID is read from the
            // supplier's review list, which must hold only this review.
            var created = Api.Post("api/en/supplierreviews", new { SupplierID = supplierID, UserID = 42, Rank = 5, Title = "Fast", Comment = "On time" });
            Assert.AreEqual("true", created.Text, created.Text);

            var list = Api.Get("api/en/supplierreviews?supplierID=" + supplierID);
            Assert.AreEqual(HttpStatusCode.OK, list.Status, list.Text);
            var review = list.Json.Single();
            Assert.AreEqual(5, (int)review["Rank"]);
            int id = (int)review["SupplierReviewID"];
            Assert.AreEqual("Fast", (string)Api.Get("api/en/supplierreviews/" + id).Json["Title"]);

            Assert.AreEqual("true", Api.Delete("api/en/supplierreviews/" + id).Text);
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Get("api/en/supplierreviews/" + id).Status);
            Assert.IsEmpty(Api.Get("api/en/supplierreviews?supplierID=" + supplierID).Json);
        }

        [Test]
        public void ALogisticsVendorIsCreatedReadUpdatedListedAndDeleted()
        {
            int customerID = Api.NewID();
            string name = Unique("Vendor");
            // Both vendors belong to the customer; a third vendor with no customer is made further
            // down.
            int id = CreateLogisticsVendor(name, customerID);
            CreateLogisticsVendor(name + " second", customerID);

            var read = Api.Get("api/en/logisticsvendors/" + id);
            Assert.AreEqual(HttpStatusCode.OK, read.Status, read.Text);
            Assert.AreEqual(2.5m, (decimal)read.Json["HandlingPricePerOrderItem"]);

            var updated = Api.Post("api/en/logisticsvendors/" + id, new { Name = name, City = "Horsens", HandlingPricePerOrderItem = 3m });
            Assert.AreEqual("true", updated.Text, updated.Text);
            Assert.AreEqual("Horsens", (string)Api.Get("api/en/logisticsvendors/" + id).Json["City"]);

            // A vendor with no CustomerID still appears in this customer's list but with
            // IsEditable false, while the customer's own vendor is editable.
            int shared = CreateLogisticsVendor(Unique("Shared"));
            var all = Api.Get("api/en/logisticsvendors?customerID=" + customerID + "&pageSize=1000").Json["ItemsCollection"];
            Assert.IsTrue((bool)all.Single(v => (int)v["LogisticsVendorID"] == id)["IsEditable"]);
            Assert.IsFalse((bool)all.Single(v => (int)v["LogisticsVendorID"] == shared)["IsEditable"]);
            // The pageSize 1000 read is taken as the whole list, so its row count must equal
            // TotalItemsCount; this holds only while the customer sees at most 1000 vendors. At
            // least three rows exist, so page 2 of size 1 has exactly one row.
            var page = Api.Get("api/en/logisticsvendors?customerID=" + customerID + "&pageSize=1&pageIndex=2");
            Assert.AreEqual(HttpStatusCode.OK, page.Status, page.Text);
            Assert.AreEqual(1, page.Json["ItemsCollection"].Count());
            Assert.AreEqual(all.Count(), (int)page.Json["TotalItemsCount"]);

            Assert.AreEqual("true", Api.Delete("api/en/logisticsvendors/" + id).Text);
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Get("api/en/logisticsvendors/" + id).Status);
            // Updating a deleted vendor answers false.
            Assert.AreEqual("false", Api.Post("api/en/logisticsvendors/" + id, new { Name = name }).Text);
        }

        [Test]
        public void AWarehouseIsCreatedReadUpdatedListedAndDeleted()
        {
            string vendorName = Unique("Vendor");
            int vendorID = CreateLogisticsVendor(vendorName);
            // A warehouse belongs to a logistics vendor, and reading it also returns that vendor's
            // name.
            var created = Api.Post("api/en/warehouses", new { LogisticsVendorID = vendorID, Name = "North", City = "Aalborg", WarehousePackingCost = 1.25m });
            Assert.AreEqual(HttpStatusCode.OK, created.Status, created.Text);
            int id = (int)created.Json;
            Api.Post("api/en/warehouses", new { LogisticsVendorID = vendorID, Name = "South" });

            var read = Api.Get("api/en/warehouses/" + id);
            Assert.AreEqual(HttpStatusCode.OK, read.Status, read.Text);
            Assert.AreEqual(vendorName, (string)read.Json["LogisticsVendorName"]);
            Assert.AreEqual(1.25m, (decimal)read.Json["WarehousePackingCost"]);

            var updated = Api.Post("api/en/warehouses/" + id, new { Name = "North", City = "Skagen" });
            Assert.AreEqual("true", updated.Text, updated.Text);
            Assert.AreEqual("Skagen", (string)Api.Get("api/en/warehouses/" + id).Json["City"]);

            // The vendor has two warehouses, so page 2 of size 1 holds the second one created,
            // South.
            var page = Api.Get("api/en/warehouses?logisticsVendorID=" + vendorID + "&pageSize=1&pageIndex=2");
            Assert.AreEqual(2, (int)page.Json["TotalItemsCount"]);
            Assert.AreEqual("South", (string)page.Json["ItemsCollection"].Single()["Name"]);
            // returnAllWarehouses overrides pageSize 1 and returns both rows.
            Assert.AreEqual(2, Api.Get("api/en/warehouses?logisticsVendorID=" + vendorID + "&pageSize=1&returnAllWarehouses=true").Json["ItemsCollection"].Count());

            Assert.AreEqual("true", Api.Delete("api/en/warehouses/" + id).Text);
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Get("api/en/warehouses/" + id).Status);
            Assert.AreEqual("false", Api.Post("api/en/warehouses/" + id, new { Name = "North" }).Text);
        }

        [Test]
        public void InquiriesAreListedWithTheirFilesAndPaged()
        {
            // Reads rows that must already exist for customer 9101: two inquiries, with the second
            // page holding one that has two files.
            var page = Api.Get("api/en/inquiries?customerID=9101&pageSize=1&pageIndex=2");
            Assert.AreEqual(HttpStatusCode.OK, page.Status, page.Text);
            Assert.AreEqual(2, (int)page.Json["TotalItemsCount"]);
            var inquiry = page.Json["ItemsCollection"].Single();
            Assert.AreEqual("Blue mugs with logo", (string)inquiry["ProductDescription"]);
            CollectionAssert.AreEquivalent(new[] { "mug-sketch.png", "logo.pdf" }, inquiry["InquiryFiles"].Select(f => (string)f["FileName"]).ToArray());

            // The single-item route also carries the status code and the files.
            var read = Api.Get("api/en/inquiries/" + (int)inquiry["InquiryID"]);
            Assert.AreEqual(HttpStatusCode.OK, read.Status, read.Text);
            Assert.AreEqual("New", (string)read.Json["InquiryStatusCode"]);
            Assert.AreEqual(2, read.Json["InquiryFiles"].Count());
        }

        [Test]
        public void InquiriesAreMarkedImportantReadAndDeleted()
        {
            // Customer 9102 must have one inquiry that is not yet important; the PUT with true in
            // the route marks it, and the important filter then finds it.
            int important = (int)Api.Get("api/en/inquiries?customerID=9102").Json["ItemsCollection"].Single()["InquiryID"];
            Assert.AreEqual(0, (int)Api.Get("api/en/inquiries?customerID=9102&important=true").Json["TotalItemsCount"]);
            Assert.AreEqual("true", Api.Put("api/en/inquiries/" + important + "/true", null).Text);
            Assert.AreEqual(important, (int)Api.Get("api/en/inquiries?customerID=9102&important=true").Json["ItemsCollection"].Single()["InquiryID"]);

            int read = (int)Api.Get("api/en/inquiries?customerID=9103").Json["ItemsCollection"].Single()["InquiryID"];
            // Marking the inquiry read for this customer clears isUnreadWebshop only, so
            // isUnreadLink stays true.
            Assert.AreEqual("true", Api.Put("api/en/inquiries_setasread/" + read + "?customerID=9103", null).Text);
            var afterRead = Api.Get("api/en/inquiries/" + read).Json;
            Assert.IsFalse((bool)afterRead["isUnreadWebshop"]);
            Assert.IsTrue((bool)afterRead["isUnreadLink"]);

            int deleted = (int)Api.Get("api/en/inquiries?customerID=9104").Json["ItemsCollection"].Single()["InquiryID"];
            // After deletion the inquiry leaves the list, its single-item route answers 500, and
            // marking it important answers false.
            Assert.AreEqual("true", Api.Delete("api/en/inquiries/" + deleted).Text);
            Assert.AreEqual(0, (int)Api.Get("api/en/inquiries?customerID=9104").Json["TotalItemsCount"]);
            Assert.AreEqual(HttpStatusCode.InternalServerError, Api.Get("api/en/inquiries/" + deleted).Status);
            Assert.AreEqual("false", Api.Put("api/en/inquiries/" + deleted + "/true", null).Text);
        }

        /// <summary>
        /// Builds a claim body from a user sender to an admin receiver, with claim type 1 and one
        /// file; whole and defect default to 10 and 2, and posting a defect count above the whole
        /// count is rejected.
        /// </summary>
        static object NewClaim(int senderID, int receiverID, int customerID, double whole = 10, double defect = 2) => new
        {
            SenderID = senderID, ReceiverID = receiverID, CustomerID = customerID, SenderType = "user", ReceiverType = "admin",
            ClaimTypeID = 1, OrderNo = "ORD-" + customerID, DeliveryDate = new DateTime(2026, 1, 10), QuantityOfWholeShipment = whole,
            QuantityOfDefectGoods = defect, ClaimDescription = "Broken handles", ClaimFiles = new[] { new { FileName = "broken.jpg" } }
        };

        [Test]
        public void AClaimIsCreatedReadListedAndDeleted()
        {
            int customerID = Api.NewID(), sender = Api.NewID(), receiver = Api.NewID();
            // Two identical claims are posted, which is why the folder totals below are 2.
            var created = Api.Post("api/en/claims", NewClaim(sender, receiver, customerID));
            Assert.AreEqual(HttpStatusCode.OK, created.Status, created.Text);
            int id = (int)created.Json;
            Api.Post("api/en/claims", NewClaim(sender, receiver, customerID));

            // claim_id returns a list holding the claim; under the da route the type name comes
            // back in Danish, and a new claim has status NEW.
            var read = Api.Get("api/da/claims?claim_id=" + id);
            Assert.AreEqual(HttpStatusCode.OK, read.Status, read.Text);
            var claim = read.Json.Single();
            Assert.AreEqual("Defekte varer", (string)claim["ClaimType"]);
            Assert.AreEqual("NEW", (string)claim["Status"]);
            Assert.AreEqual("broken.jpg", (string)claim["ClaimFiles"].Single()["FileName"]);

            // Folder queries filter by user_id and customerId: the sender sees both claims in
            // send, and the receiver sees both in inbox and none in send. pageSize 1 caps the rows
            // returned but not TotalItemsCount.
            var page = Api.Get("api/en/claims?user_id=" + sender + "&customerId=" + customerID + "&pageSize=1");
            Assert.AreEqual(HttpStatusCode.OK, page.Status, page.Text);
            Assert.AreEqual(2, (int)page.Json["TotalItemsCount"]);
            Assert.AreEqual(1, page.Json["ItemsCollection"].Count());
            Assert.AreEqual(2, (int)Api.Get("api/en/claims?user_id=" + sender + "&customerId=" + customerID + "&send=true").Json["TotalItemsCount"]);
            Assert.AreEqual(2, (int)Api.Get("api/en/claims?user_id=" + receiver + "&customerId=" + customerID + "&inbox=true").Json["TotalItemsCount"]);
            Assert.AreEqual(0, (int)Api.Get("api/en/claims?user_id=" + receiver + "&customerId=" + customerID + "&send=true").Json["TotalItemsCount"]);

            // After one claim is deleted, the sender's total falls from 2 to 1.
            Assert.AreEqual("true", Api.Delete("api/en/claims/" + id).Text);
            Assert.IsEmpty(Api.Get("api/en/claims?claim_id=" + id).Json);
            Assert.AreEqual(1, (int)Api.Get("api/en/claims?user_id=" + sender + "&customerId=" + customerID).Json["TotalItemsCount"]);
        }

        [Test]
        public void AClaimMovesBetweenFoldersOneAtATime()
        {
            int customerID = Api.NewID(), sender = Api.NewID(), receiver = Api.NewID();
            int id = (int)Api.Post("api/en/claims", NewClaim(sender, receiver, customerID)).Json;
            // Builds the listing URL for one of the sender's folders, named by its flag.
            string folder(string name) => "api/en/claims?user_id=" + sender + "&customerId=" + customerID + "&" + name + "=true";

            // Each PUT carries ClaimID plus only the fields to change, and answers true when the
            // change is saved.
            var important = Api.Put("api/en/claims", new { ClaimID = id, ImportantForSender = true });
            Assert.AreEqual("true", important.Text, important.Text);
            Assert.AreEqual(id, (int)Api.Get(folder("important")).Json["ItemsCollection"].Single()["ClaimID"]);

            // Moving the claim to trash also takes it out of the send folder.
            Assert.AreEqual("true", Api.Put("api/en/claims", new { ClaimID = id, TrashForSender = true }).Text);
            Assert.AreEqual(id, (int)Api.Get(folder("trash")).Json["ItemsCollection"].Single()["ClaimID"]);
            Assert.AreEqual(0, (int)Api.Get(folder("send")).Json["TotalItemsCount"]);

            // Turning trash off and drafts on in one request is accepted, whereas the later
            // request that turns two folder flags on at once is rejected.
            Assert.AreEqual("true", Api.Put("api/en/claims", new { ClaimID = id, TrashForSender = false, Drafts = true }).Text);
            Assert.AreEqual(id, (int)Api.Get(folder("drafts")).Json["ItemsCollection"].Single()["ClaimID"]);

            // Status is sent in lower case and read back in upper case.
            Assert.AreEqual("true", Api.Put("api/en/claims", new { ClaimID = id, Drafts = false, Status = "resolved" }).Text);
            Assert.AreEqual("RESOLVED", (string)Api.Get("api/en/claims?claim_id=" + id).Json.Single()["Status"]);

            // Each rejection comes back as 404 with a message: two folder flags on, no field to
            // change, or no ClaimID.
            var twoFolders = Api.Put("api/en/claims", new { ClaimID = id, Drafts = true, TrashForReceiver = true });
            Assert.AreEqual(HttpStatusCode.NotFound, twoFolders.Status);
            StringAssert.Contains("only in one folder", twoFolders.Text);
            var nothing = Api.Put("api/en/claims", new { ClaimID = id });
            Assert.AreEqual(HttpStatusCode.NotFound, nothing.Status);
            StringAssert.Contains("not updated", nothing.Text);
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Put("api/en/claims", new { Status = "new" }).Status);
        }

        [Test]
        public void ClaimRulesCountsTypesAndReading()
        {
            int customerID = Api.NewID(), sender = Api.NewID(), receiver = Api.NewID();
            // 6 defective items against a whole shipment of 5 is rejected with 404 and a message.
            var tooMany = Api.Post("api/en/claims", NewClaim(sender, receiver, customerID, whole: 5, defect: 6));
            Assert.AreEqual(HttpStatusCode.NotFound, tooMany.Status);
            StringAssert.Contains("quantity is not correct", tooMany.Text);

            int id = (int)Api.Post("api/en/claims", NewClaim(sender, receiver, customerID)).Json;
            // With user_type and status, the route answers a bare count as text: the sender has 1
            // new claim, the admin receiver 1 recent, none are resolved, and an unknown status
            // gives 404.
            Assert.AreEqual("1", Api.Get("api/en/claims?user_id=" + sender + "&user_type=user&status=new").Text);
            Assert.AreEqual("1", Api.Get("api/en/claims?user_id=" + receiver + "&user_type=admin&status=recent").Text);
            Assert.AreEqual("0", Api.Get("api/en/claims?user_id=" + sender + "&user_type=user&status=resolved").Text);
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Get("api/en/claims?user_id=" + sender + "&user_type=user&status=closed").Status);

            // Marking the claim read for the customer clears isUnreadWebshop only.
            Assert.AreEqual("true", Api.Put("api/en/claims_setasread/" + id + "?customerID=" + customerID, null).Text);
            var claim = Api.Get("api/en/claims?claim_id=" + id).Json.Single();
            Assert.IsFalse((bool)claim["isUnreadWebshop"]);
            Assert.IsTrue((bool)claim["isUnreadLink"]);

            var types = Api.Get("api/en/claims/claimTypes");
            Assert.AreEqual(HttpStatusCode.OK, types.Status, types.Text);
            // Under the en route, type 1 is named in English, matching the Danish name returned
            // under da.
            Assert.AreEqual("Defective goods", (string)types.Json.First(t => (int)t["ClaimTypeID"] == 1)["ClaimTypeName"]);
            // With only this one claim made for the customer, the related list for it is empty.
            Assert.IsEmpty(Api.Get("api/en/claims?claim_id=" + id + "&related=true&customerId=" + customerID).Json["ItemsCollection"]);
        }

        [Test]
        public void ALoggedInShopMayEditOnlyTheSuppliersItMade()
        {
            string name = Unique("Listed");
            int shop = Api.NewID(), other = CreateSupplier(name + " common");
            // The own supplier is recorded as created by the shop, while the common one from
            // CreateSupplier has no creator.
            int own = (int)Api.Post("api/en/suppliers", new { Name = name + " own", CreatedByCustomerID = shop }).Json;

            var list = Api.Get("api/en/suppliers?LoggedInCustomerID=" + shop + "&name=" + Uri.EscapeDataString(name));
            Assert.AreEqual(HttpStatusCode.OK, list.Status, list.Text);
            // Both suppliers share the name prefix, so the list holds exactly these two: only the
            // shop's own is editable, and the common one is not deletable either.
            var editable = list.Json["ItemsCollection"].ToDictionary(s => (int)s["SupplierID"], s => (bool)s["IsEditable"]);
            CollectionAssert.AreEquivalent(new Dictionary<int, bool> { { own, true }, { other, false } }, editable);
            Assert.IsFalse((bool)list.Json["ItemsCollection"].Single(s => (int)s["SupplierID"] == other)["IsDeletable"]);

            // Filtering by the shop as customer returns only the supplier it created, even though
            // that supplier was never linked through CustomerSupplier.
            var withEdit = Api.Get("api/en/supplierswithedit?customerID=" + shop + "&LoggedInCustomerID=" + shop + "&name=" + Uri.EscapeDataString(name));
            Assert.AreEqual(HttpStatusCode.OK, withEdit.Status, withEdit.Text);
            Assert.AreEqual(own, (int)withEdit.Json["ItemsCollection"].Single()["SupplierID"]);
        }

        [Test]
        public void ProductsAreCountedPerSupplierAndBrandInTheShop()
        {
            int shop = Api.NewID(), otherShop = Api.NewID();
            // Action 1 adds product 2350 to the shop's product info; the same number then serves
            // as the supplier ID and the brand ID in the counts.
            Assert.AreEqual("true", Api.Post("api/en/CustomersProductInfo", new { BasicProductInfo = new[] { new { CustomerID = shop, ProductID = 2350, Action = 1 } } }).Text);
            // Each pair is a customer and its expected count: 1 for the shop and 0 for another ID,
            // which shows that both the supplier count and the brand count are per customer.
            foreach (var (customer, count) in new[] { (shop, 1), (otherShop, 0) })
            {
                var suppliers = Api.Post("api/en/suppliers/GetSupplierProductCount", new { CustomerID = customer, SupplierIDs = new[] { 2350 } });
                Assert.AreEqual(count, (int)suppliers.Json.Single()["ProductCount"], suppliers.Text);
                var brands = Api.Get("api/en/productbrand?UserId=0&CustomerId=" + customer);
                Assert.AreEqual(count, (int)brands.Json.Single(b => (int)b["BrandId"] == 2350)["TotalProducts"], brands.Text);
            }
        }
    }
}
