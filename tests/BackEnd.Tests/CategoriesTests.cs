/*
 * NUnit tests that drive a running back-end over HTTP through the Api helper and check categories,
 * web shop category links, bulk copy, remove and visibility of products, product batches,
 * campaigns, reward points and reward mails. Every test builds its own data: names get a random
 * suffix from Unique and product, web shop, supplier and user ids come from the shared NewId
 * counter, so tests do not see one another's rows. Some tests also use fixed ids that the
 * service's seed data must already hold. CreateCategory, CopyProducts and CreateCampaign assert
 * success themselves, so a failing setup stops a test at the step that broke. MailsTo reads the
 * mail files the service writes to its pickup folder and waits a short while for them to appear.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using NUnit.Framework;

namespace BackEnd.Tests
{
    public class CategoriesTests
    {
        // Products and web shops are only referred to by id here: each test takes ids no other test uses.
        static int lastId = 1000000 + (int)(DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond % 100000) * 100;
        /// <summary>
        /// Pre-increment, so the starting value itself is never handed out; every call returns the
        /// next integer.
        /// </summary>
        static int NewId() => ++lastId;

        /// <summary>
        /// The "N" format writes the GUID as 32 hex digits with no hyphens, and the first 8 of them
        /// go after a space, so "Pens" becomes something like "Pens 1a2b3c4d"; the space is why
        /// callers escape these names in query strings or strip it out for domain names.
        /// </summary>
        static string Unique(string name) => name + " " + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Posts a new category whose only translation is the English CategoryName; parent,
        /// supplier and supplier category are sent as null unless given.
        /// </summary>
        static int CreateCategory(string name, int? parentID = null, int? supplierID = null, string supplierCategoryID = null)
        {
            var answer = Api.Post("api/en/categories", new
            {
                ParentID = parentID,
                SupplierID = supplierID,
                SupplierCategoryID = supplierCategoryID,
                Translations = new[] { new { LanguageCode = "en", PropertyName = "CategoryName", PropertyValue = name } }
            });
            // The response text is passed as the assertion message, so a failed create shows the
            // server's answer.
            Assert.AreEqual(HttpStatusCode.OK, answer.Status, answer.Text);
            // The body of a successful create is read as a bare JSON number and taken as the new
            // category's id.
            return (int)answer.Json;
        }

        /// <summary>
        /// Bulk-copies the given product ids into one category, either on the platform itself when
        /// customerID is null or on that web shop, sending the role code the tests use for this
        /// call.
        /// </summary>
        static void CopyProducts(int categoryID, int? customerID, params int[] products)
        {
            var answer = Api.Post("api/en/CategoriesProductsBulkCopy", new { RoleCode = "evrafen_superadmin", DestinationCustomerID = customerID, DestinationCategoryID = categoryID, Products = products });
            // The nullable bool cast yields null when Status is absent, which also fails this
            // check, so only an explicit true passes.
            Assert.AreEqual(true, (bool?)answer.Json["Status"], answer.Text);
        }

        [Test]
        public void ACategoryIsCreatedReadUpdatedListedAndDeleted()
        {
            string name = Unique("Pens");
            // A supplier id and supplier category id are sent only to show that create takes them;
            // the read below checks name, sub-categories and translations.
            int id = CreateCategory(name, supplierID: 7, supplierCategoryID: "S-" + name);
            string subName = Unique("Ball pens");
            int sub = CreateCategory(subName, parentID: id);

            // translations=true makes the read also return the Translations array checked below.
            var read = Api.Get("api/en/categories/" + id + "?translations=true");
            Assert.AreEqual(HttpStatusCode.OK, read.Status, read.Text);
            Assert.AreEqual(name, (string)read.Json["Name"]);
            // Single also proves the new category has exactly one sub-category.
            Assert.AreEqual(sub, (int)read.Json["SubCategories"].Single()["CategoryID"]);
            Assert.AreEqual("en", (string)read.Json["Translations"].Single()["LanguageCode"]);

            string renamed = Unique("Pencils");
            // Posting to the category's own id updates it: the image name is set and the English
            // name replaced by a new unique one.
            var updated = Api.Post("api/en/categories/" + id, new
            {
                ImageName = "pencils.png",
                Translations = new[] { new { LanguageCode = "en", PropertyName = "CategoryName", PropertyValue = renamed, Action = 2 } }
            });
            Assert.AreEqual(HttpStatusCode.OK, updated.Status, updated.Text);
            // Names contain a space, so they are escaped; Single requires the unique name to match
            // exactly one category.
            var found = Api.Get("api/en/AutoCompleteCategories?name=" + Uri.EscapeDataString(renamed)).Json.Single();
            Assert.AreEqual(id, (int)found["CategoryID"]);
            Assert.AreEqual("pencils.png", (string)found["ImageName"]);
            // Looking up the sub-category by name returns an entry whose SubCategories holds the
            // sub-category itself.
            Assert.AreEqual(sub, (int)Api.Get("api/en/AutoCompleteCategories?name=" + Uri.EscapeDataString(subName)).Json.Single()["SubCategories"].Single()["CategoryID"]);

            // This delete is expected to answer with Status false; the parent-with-children and
            // category-with-products refusals further down answer with Status true.
            Assert.AreEqual(false, (bool?)Api.Delete("api/en/categories/" + sub).Json["Status"]);
            // After the delete no listed category has the sub-category among its children.
            Assert.IsFalse(Api.Get("api/en/categories").Json.SelectMany(c => c["SubCategories"]).Any(c => (int)c["CategoryID"] == sub));
            // A plain read of the deleted id fails with a server error, yet with deleted=true it
            // is still readable and flagged, so the row is kept and only marked as deleted.
            Assert.AreEqual(HttpStatusCode.InternalServerError, Api.Get("api/en/categories/" + sub).Status);
            Assert.AreEqual(true, (bool)Api.Get("api/en/categories/" + sub + "?deleted=true").Json["isDeleted"]);
        }

        [Test]
        public void ACategoryNeedsItsEnglishNameAndKeepsWhatItHolds()
        {
            // A body with no Translations at all is refused, and so is an English name made only
            // of whitespace, whose message mentions English.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/categories", new { ImageName = "x.png" }).Status);
            var noName = Api.Post("api/en/categories", new { Translations = new[] { new { LanguageCode = "en", PropertyName = "CategoryName", PropertyValue = " " } } });
            Assert.AreEqual(HttpStatusCode.BadRequest, noName.Status);
            StringAssert.Contains("English", noName.Text);

            int parent = CreateCategory(Unique("Bags"));
            CreateCategory(Unique("Totes"), parentID: parent);
            // A category that still has a child is not deleted; the answer carries Status true and
            // a message naming sub-categories.
            var refused = Api.Delete("api/en/categories/" + parent).Json;
            Assert.AreEqual(true, (bool?)refused["Status"]);
            StringAssert.Contains("sub-categories", (string)refused["ResponseMessage"]);

            int full = CreateCategory(Unique("Caps"));
            // A platform product placed in the category blocks its deletion, and the category
            // stays readable afterwards.
            CopyProducts(full, null, NewId());
            StringAssert.Contains("products", (string)Api.Delete("api/en/categories/" + full).Json["ResponseMessage"]);
            Assert.AreEqual(HttpStatusCode.OK, Api.Get("api/en/categories/" + full).Status);
        }

        [Test]
        public void AWebshopTakesCategoriesUnderItsOwnParents()
        {
            int webshop = NewId();
            int top = CreateCategory(Unique("Drinkware"));
            int mugs = CreateCategory(Unique("Mugs"));
            // The route categories/{category}/{webshop} links a category to a web shop as a top
            // category and answers with the text true; a third segment places it under that parent
            // on the shop.
            Assert.AreEqual("true", Api.Post("api/en/categories/" + top + "/" + webshop, null).Text);
            Assert.AreEqual("true", Api.Post("api/en/categories/" + mugs + "/" + webshop + "/" + top, null).Text);
            // int.MaxValue is taken as an id no category has, and linking it answers false.
            Assert.AreEqual("false", Api.Post("api/en/categories/" + int.MaxValue + "/" + webshop, null).Text);

            // With customerID the list holds only that shop's tree: one top category with Mugs
            // under it.
            var shop = Api.Get("api/en/categories?customerID=" + webshop).Json.Single();
            Assert.AreEqual(top, (int)shop["CategoryID"]);
            Assert.AreEqual(mugs, (int)shop["SubCategories"].Single()["CategoryID"]);
            // With existsOnWebshopCustomerID the platform list is returned with an
            // ExistsOnCustomerWebshop flag per category, which is set for Mugs.
            var onPlatform = Api.Get("api/en/categories?existsOnWebshopCustomerID=" + webshop).Json.Single(c => (int)c["CategoryID"] == mugs);
            Assert.AreEqual(true, (bool?)onPlatform["ExistsOnCustomerWebshop"]);

            // Unlinking answers true once and false when the link is already gone, and Drinkware
            // stays on the shop with no children.
            Assert.AreEqual("true", Api.Delete("api/en/categories/" + mugs + "/" + webshop).Text);
            Assert.AreEqual("false", Api.Delete("api/en/categories/" + mugs + "/" + webshop).Text);
            Assert.IsEmpty(Api.Get("api/en/categories?customerID=" + webshop).Json.Single()["SubCategories"]);
        }

        [Test]
        public void WebshopCategoriesShowOnlyThoseWithProducts()
        {
            // The web shop category list needs a customerID and answers 400 without one.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Get("api/en/webshopcategories").Status);
            int webshop = NewId();
            int full = CreateCategory(Unique("Pens"));
            int empty = CreateCategory(Unique("Empty"));
            // Both categories are linked to the new shop, but only full gets products, two of
            // them.
            Api.Post("api/en/categories/" + full + "/" + webshop, null);
            Api.Post("api/en/categories/" + empty + "/" + webshop, null);
            int product = NewId();
            CopyProducts(full, webshop, product, NewId());

            var categories = Api.Get("api/en/webshopcategories?customerID=" + webshop).Json;
            // Only the category holding products is listed, and its ProductsCount is 2.
            Assert.AreEqual(full, (int)categories.Single()["CategoryID"]);
            Assert.AreEqual(2, (int)categories.Single()["ProductsCount"]);

            // Only one of the two products is mapped to a new campaign; filtering by CampaignId
            // then counts just that product, giving 1.
            var campaign = CreateCampaign(Unique("Webshop campaign"));
            Api.Get("api/en/CampaignProduct/1/" + campaign + "/" + product);
            var inCampaign = Api.Get("api/en/webshopcategories?customerID=" + webshop + "&CampaignId=" + campaign).Json;
            Assert.AreEqual(1, (int)inCampaign.Single()["ProductsCount"]);
        }

        [Test]
        public void CategoryListsPage()
        {
            // Three unique names sorted; all share the "Paged" prefix, so the random suffix sets
            // the order and names[1] is the middle one.
            var names = Enumerable.Range(0, 3).Select(i => Unique("Paged")).OrderBy(n => n).ToList();
            foreach (var n in names) CreateCategory(n);
            string query = "?pageSize=1&pageIndex=";

            // A page size of 1000 is expected to hold every category, which the count check below
            // confirms by comparing TotalItemsCount with the items returned.
            var all = Api.Get("api/en/FetchCategoriesWithPagination?pageSize=1000").Json;
            int total = (int)all["TotalItemsCount"];
            Assert.AreEqual(total, all["ItemsCollection"].Count());
            // Position is the middle name's index in the full list plus one, so the test expects
            // pageIndex to count from 1: index 4 gives page 5 of size 1, which must hold that name
            // alone.
            int position = all["ItemsCollection"].Select(c => (string)c["Name"]).ToList().IndexOf(names[1]) + 1;

            // The three pagination routes are asked for the same one-item page and must agree on
            // the total and on the item.
            var fetched = Api.Get("api/en/FetchCategoriesWithPagination" + query + position).Json;
            Assert.AreEqual(total, (int)fetched["TotalItemsCount"]);
            Assert.AreEqual(names[1], (string)fetched["ItemsCollection"].Single()["Name"]);

            var paged = Api.Get("api/en/CategoriesWithPagination" + query + position).Json;
            Assert.AreEqual(total, (int)paged["TotalItemsCount"]);
            Assert.AreEqual(names[1], (string)paged["ItemsCollection"].Single()["Name"]);

            var json = Api.Get("api/en/CategoriesWithPaginationJSON" + query + position).Json;
            Assert.AreEqual(total, (int)json["TotalItemsCount"]);
            Assert.AreEqual(names[1], (string)json["ItemsCollection"].Single()["Name"]);
        }

        [Test]
        public void CategoriesAreFoundBySupplierComparedAndPackingTypesListed()
        {
            int supplier = NewId();
            int id = CreateCategory(Unique("Supplier pens"), supplierID: supplier, supplierCategoryID: "SP-1");
            // Both supplier lookups find the category by supplier id and supplier category id, and
            // an unknown supplier category id gives the literal text null.
            Assert.AreEqual(id, (int)Api.Get("api/en/categories/by_supplier/" + supplier + "/SP-1").Json["CategoryID"]);
            Assert.AreEqual(id, (int)Api.Get("api/en/categories/by_supplier_translation/" + supplier + "/SP-1").Json["CategoryID"]);
            Assert.AreEqual("null", Api.Get("api/en/categories/by_supplier/" + supplier + "/none").Text);

            int other = CreateCategory(Unique("Other pens"));
            // One product goes into both categories and one into each alone, so each comparison
            // list has exactly one entry.
            int both = NewId(), onlyFirst = NewId(), onlySecond = NewId();
            CopyProducts(id, null, both, onlyFirst);
            CopyProducts(other, null, both, onlySecond);
            var cc = Api.Post("api/en/comparecategories", new { CategoryID1 = id, CategoryID2 = other }).Json;
            // A category that belongs to no web shop reports the platform's own name as its
            // customer name.
            Assert.AreEqual("Link Platform", (string)cc["CustomerName1"]);
            Assert.AreEqual(both, (int)cc["ProductsInBothCategories"].Single()["ProductID"]);
            Assert.AreEqual(onlyFirst, (int)cc["ProductsOnlyInCategory1"].Single()["ProductID"]);
            Assert.AreEqual(onlySecond, (int)cc["ProductsOnlyInCategory2"].Single()["ProductID"]);
            // Comparing with a category id that does not exist still answers, naming the second
            // category as not found and leaving the shared product count null.
            var missing = Api.Post("api/en/comparecategories", new { CategoryID1 = id, CategoryID2 = int.MaxValue }).Json;
            Assert.AreEqual("Category not found", (string)missing["CategoryName2"]);
            Assert.IsNull(missing["NumberOfProductsInBothCategories"].Value<int?>());

            // The packing type list must include BOXED.
            Assert.IsTrue(Api.Get("api/en/Categories/PackingType").Json.Any(p => (string)p["PackingType"] == "BOXED"));
        }

        [Test]
        public void CategoriesAndProductsAreCopiedToAWebshopAndRemoved()
        {
            int webshop = NewId();
            int top = CreateCategory(Unique("Bottles"));
            int sub = CreateCategory(Unique("Steel bottles"), parentID: top);
            int p1 = NewId(), p2 = NewId();
            CopyProducts(top, null, p1);
            CopyProducts(sub, null, p2);

            // Top is copied with its sub-category and the products of both, so the shop's top
            // category reports ProductsCount 2 (p1 in top plus p2 in sub), which counts the
            // sub-category's product too.
            var copied = Api.Post("api/en/CategoriesProductsBulkCopy", new { DestinationCustomerID = webshop, IncludeSubcategories = true, IncludeProducts = true, Categories = new[] { top } }).Json;
            Assert.AreEqual("Categories and/or products successfully copied to web shop.", (string)copied["Message"]);
            var shop = Api.Get("api/en/categories?customerID=" + webshop).Json.Single();
            Assert.AreEqual(2, (int)shop["ProductsCount"]);
            Assert.AreEqual(sub, (int)shop["SubCategories"].Single()["CategoryID"]);
            // Repeating the same copy changes nothing and says so, so a bulk copy does not
            // duplicate what the shop already has.
            var again = Api.Post("api/en/CategoriesProductsBulkCopy", new { DestinationCustomerID = webshop, IncludeSubcategories = true, IncludeProducts = true, Categories = new[] { top } }).Json;
            Assert.AreEqual("No changes were made.", (string)again["Message"]);

            // Removing p2 from the sub-category drops the top's count from 2 to 1; removing the
            // whole top category then leaves the shop with no categories.
            var removed = Api.Post("api/en/CategoriesProductsBulkRemove", new { CustomerID = webshop, CategoryID = sub, Products = new[] { p2 } }).Json;
            Assert.AreEqual("Categories and/or products successfully removed from web shop.", (string)removed["Message"]);
            Assert.AreEqual(1, (int)Api.Get("api/en/categories?customerID=" + webshop).Json.Single()["ProductsCount"]);
            Api.Post("api/en/CategoriesProductsBulkRemove", new { CustomerID = webshop, Categories = new[] { top } });
            Assert.IsEmpty(Api.Get("api/en/categories?customerID=" + webshop).Json);
        }

        [Test]
        public void ABulkCopyIsRefusedWhenNothingCanBeCopied()
        {
            var top = CreateCategory(Unique("Refused"));
            var sub = CreateCategory(Unique("Refused sub"), parentID: top);
            // Each request below is refused before anything is copied, and only the start of each
            // message is compared.
            Func<object, string> copy = r => (string)Api.Post("api/en/CategoriesProductsBulkCopy", r).Json["Message"];
            // An empty request selects nothing, and excluding the only selected categories leaves
            // nothing to copy.
            StringAssert.StartsWith("No categories or products", copy(new { }));
            StringAssert.StartsWith("If you exclude", copy(new { Categories = new[] { top }, ExcludeCategories = true }));
            // Products sent without a destination category are refused, and so are products taken
            // from categories that are themselves excluded.
            StringAssert.StartsWith("Destination category to which selected products", copy(new { Products = new[] { NewId() } }));
            StringAssert.StartsWith("Destination category to which products from selected", copy(new { Categories = new[] { top }, ExcludeCategories = true, IncludeProducts = true }));
            // Copying a category with its sub-categories into a named destination category on a
            // web shop is refused.
            StringAssert.StartsWith("Copying categories with their sub-categories", copy(new { Categories = new[] { top }, IncludeSubcategories = true, DestinationCategoryID = top, DestinationCustomerID = NewId() }));
            // A request with only a source web shop, meaning a copy back to the platform, is
            // refused.
            StringAssert.StartsWith("Copying categories from web shop to Link Platform", copy(new { Categories = new[] { top }, SourceCustomerID = NewId() }));
            // A destination category must exist at the destination: top is not on the new shop,
            // and int.MaxValue is not on the platform.
            StringAssert.StartsWith("Selected destination category does not exist on destination web shop", copy(new { Products = new[] { NewId() }, DestinationCategoryID = top, DestinationCustomerID = NewId() }));
            StringAssert.StartsWith("Selected destination category does not exist on Link Platform", copy(new { Products = new[] { NewId() }, DestinationCategoryID = int.MaxValue }));
            // A sub-category cannot be the destination on the platform.
            StringAssert.StartsWith("Selected destination category is sub-category on Link Platform", copy(new { Categories = new[] { top }, DestinationCategoryID = sub }));
        }

        [Test]
        public void ARemoveAsksFirstWhenProductsWouldLeaveTheWebshop()
        {
            int webshop = NewId();
            int first = CreateCategory(Unique("First")), second = CreateCategory(Unique("Second"));
            Api.Post("api/en/categories/" + first + "/" + webshop, null);
            Api.Post("api/en/categories/" + second + "/" + webshop, null);
            int inBoth = NewId(), onlyFirst = NewId();
            // Both categories are on the shop; one product is in both and the other only in first.
            CopyProducts(first, webshop, inBoth, onlyFirst);
            CopyProducts(second, webshop, inBoth);

            Func<object, JToken> check = r => Api.Post("api/en/CategoriesProductsBulkRemoveCheckProducts", r).Json;
            // Removing the shared product from first needs no question, since it stays on the shop
            // through second, so Status is false.
            Assert.AreEqual(false, (bool?)check(new { CustomerID = webshop, CategoryID = first, Products = new[] { inBoth } })["Status"]);
            // Removing the product that is only in first would take it off the shop, so Status is
            // true and the message asks about it.
            var question = check(new { CustomerID = webshop, CategoryID = first, Products = new[] { onlyFirst } });
            Assert.AreEqual(true, (bool?)question["Status"]);
            StringAssert.Contains("do not exist in any other category", (string)question["Message"]);
            // Without CategoryID the check warns that the product leaves every category of the
            // shop, and without CustomerID every platform category.
            StringAssert.Contains("removed from all web shop categories", (string)check(new { CustomerID = webshop, Products = new[] { inBoth } })["Message"]);
            StringAssert.Contains("removed from all LINK Platform categories", (string)check(new { Products = new[] { inBoth } })["Message"]);

            Func<object, string> remove = r => (string)Api.Post("api/en/CategoriesProductsBulkRemove", r).Json["Message"];
            // Categories cannot be removed from the platform itself.
            Assert.AreEqual("Removing categories from Link Platform is not supported.", remove(new { Categories = new[] { first } }));
            // Removing from a category that is not on the given shop, or that does not exist on
            // the platform, gets its own message.
            Assert.AreEqual("Category from which you want to remove products does not exist on web shop.", remove(new { CustomerID = NewId(), CategoryID = first, Products = new[] { inBoth } }));
            Assert.AreEqual("Category from which you want to remove products does not exist on Link Platform.", remove(new { CategoryID = int.MaxValue, Products = new[] { inBoth } }));
        }

        [Test]
        public void OnlyAParentWebshopSetsWhatItsChildSees()
        {
            int category = CreateCategory(Unique("Child"));
            // Both visibility routes are checked with the same two requests.
            foreach (var route in new[] { "CategoriesProductsSetVisibleToChildWebshop", "CategoriesProductsSetInvisibleToChildWebshop" })
            {
                // With nothing selected the message is the no-selection one, even though the two
                // fresh ids are not related.
                Assert.AreEqual("No categories or products selected.", (string)Api.Post("api/en/" + route, new { ParentCustomerID = NewId(), ChildCustomerID = NewId() }).Json["Message"]);
                // Once a category is selected, the two fresh ids are refused because neither is
                // registered as the other's parent.
                var refused = Api.Post("api/en/" + route, new { ParentCustomerID = NewId(), ChildCustomerID = NewId(), Categories = new[] { category } }).Json;
                Assert.AreEqual("Supplied ParentCustomerID is not parent web shop for supplied ChildCustomerID.", (string)refused["Message"]);
            }
        }

        [Test]
        public void BatchCountsNeedProducts()
        {
            // An empty id array makes ProductBatchCount fail with a server error, while an id in
            // no batch gives an OK empty list.
            Assert.AreEqual(HttpStatusCode.InternalServerError, Api.Post("api/en/ProductBatchCount", new int[0]).Status);
            var answer = Api.Post("api/en/ProductBatchCount", new[] { NewId() });
            Assert.AreEqual(HttpStatusCode.OK, answer.Status, answer.Text);
            Assert.IsEmpty(answer.Json);
        }

        [Test]
        public void AParentShowsItsCategoriesAndProductsToItsChildAndHidesThemAgain()
        {
            // Both customers are created with unique names and domains without spaces, and the
            // second names the first as its parent, which the visibility routes require.
            int parent = (int)Api.Post("api/en/customers", new { Name = Unique("Parent"), DomainName = Unique("parent").Replace(" ", "") }).Json;
            int child = (int)Api.Post("api/en/customers", new { Name = Unique("Child"), DomainName = Unique("child").Replace(" ", ""), ParentCustomerID = parent }).Json;
            int category = CreateCategory(Unique("Shirts"));
            Api.Post("api/en/categories/" + category + "/" + parent, null);
            // Product 801 and product 2 are copied into the category on the parent shop.
            CopyProducts(category, parent, 801, 2);

            // The category and its products are made visible to the child, which then lists the
            // category with both products and can preview product 2.
            var shown = Api.Post("api/en/CategoriesProductsSetVisibleToChildWebshop", new { ParentCustomerID = parent, ChildCustomerID = child, IncludeProducts = true, Categories = new[] { category } });
            Assert.AreEqual(HttpStatusCode.OK, shown.Status, shown.Text);
            Assert.AreEqual("Categories and/or products successfully set visible to child web shop.", (string)shown.Json["Message"]);
            Assert.AreEqual(2, (int)Api.Get("api/en/categories?customerID=" + child).Json.Single()["ProductsCount"]);
            Assert.AreEqual(HttpStatusCode.OK, Api.Get("api/en/productspreview/2?customerID=" + child).Status);
            // Making the same things visible again answers that nothing changed.
            Assert.AreEqual("No changes were made.", (string)Api.Post("api/en/CategoriesProductsSetVisibleToChildWebshop", new { ParentCustomerID = parent, ChildCustomerID = child, IncludeProducts = true, Categories = new[] { category } }).Json["Message"]);

            // Hiding product 2 drops the child's count to 1 and its preview to 404; hiding the
            // category then leaves the child with no categories.
            var hidden = Api.Post("api/en/CategoriesProductsSetInvisibleToChildWebshop", new { ParentCustomerID = parent, ChildCustomerID = child, Products = new[] { 2 } }).Json;
            Assert.AreEqual("Categories and/or products successfully set invisible to child web shop.", (string)hidden["Message"]);
            Assert.AreEqual(1, (int)Api.Get("api/en/categories?customerID=" + child).Json.Single()["ProductsCount"]);
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Get("api/en/productspreview/2?customerID=" + child).Status);
            Api.Post("api/en/CategoriesProductsSetInvisibleToChildWebshop", new { ParentCustomerID = parent, ChildCustomerID = child, Categories = new[] { category } });
            Assert.IsEmpty(Api.Get("api/en/categories?customerID=" + child).Json);

            // A copy to the child with no source is denied and the child stays empty; naming the
            // parent as source lets the same copy through with both products.
            var denied = Api.Post("api/en/CategoriesProductsBulkCopy", new { DestinationCustomerID = child, Categories = new[] { category }, IncludeProducts = true }).Json;
            Assert.AreEqual("Access denied. Web shop admin of child web shop can only copy from his parent web shop.", (string)denied["Message"]);
            Assert.IsEmpty(Api.Get("api/en/categories?customerID=" + child).Json);
            var fromParent = Api.Post("api/en/CategoriesProductsBulkCopy", new { SourceCustomerID = parent, DestinationCustomerID = child, Categories = new[] { category }, IncludeProducts = true }).Json;
            Assert.AreEqual("Categories and/or products successfully copied to web shop.", (string)fromParent["Message"]);
            Assert.AreEqual(2, (int)Api.Get("api/en/categories?customerID=" + child).Json.Single()["ProductsCount"]);
        }

        // products 801 and 802 come from seed.sql; the test puts them in a batch of its own and takes them out again
        [Test]
        public void ABatchsProductsAreCountedAndCopiedTogether()
        {
            // Creating a batch answers with a text from which the id is taken as the digits after
            // "= " and before ")".
            int batch = int.Parse(System.Text.RegularExpressions.Regex.Match((string)Api.Post("api/en/productbatches", new { BatchCode = Unique("CB") }).Json, @"= (\d+)\)").Groups[1].Value);
            // Products 801 and 802 are added to the new batch, so the finally block below removes
            // them again even when an assertion fails.
            Api.Post("api/en/productBatches/" + batch + "/801", null);
            Api.Post("api/en/productBatches/" + batch + "/802", null);
            int category = CreateCategory(Unique("Polos"));
            int alone = NewId(), together = NewId();
            try
            {
                // Only 801 is in a batch, so one row comes back: 801, the new batch id and a count
                // of 2 for its two members.
                var counts = Api.Post("api/en/ProductBatchCount", new[] { 801, 2 });
                Assert.AreEqual(HttpStatusCode.OK, counts.Status, counts.Text);
                var count = counts.Json.Single();
                Assert.AreEqual(801, (int)count["ProductId"]);
                Assert.AreEqual(batch, (int)count["ProductBatchID"]);
                Assert.AreEqual(2, (int)count["Count"]);

                Api.Post("api/en/categories/" + category + "/" + alone, null);
                Api.Post("api/en/categories/" + category + "/" + together, null);
                // The alone shop gets 801 by itself, while CopyBatchProducts makes the together
                // shop also get the rest of 801's batch.
                CopyProducts(category, alone, 801);
                var copied = Api.Post("api/en/CategoriesProductsBulkCopy", new { RoleCode = "evrafen_superadmin", DestinationCustomerID = together, DestinationCategoryID = category, Products = new[] { 801 }, CopyBatchProducts = true }).Json;
                Assert.AreEqual("Categories and/or products successfully copied to web shop.", (string)copied["Message"]);
            }
            finally
            {
                Api.Delete("api/en/productBatches/" + batch + "/801");
                Api.Delete("api/en/productBatches/" + batch + "/802");
            }
            // Counts are checked after the batch is emptied and show what each copy put on the
            // shop: 1 for alone, 2 for together (801 and 802).
            Assert.AreEqual(1, (int)Api.Get("api/en/categories?customerID=" + alone).Json.Single()["ProductsCount"]);
            Assert.AreEqual(2, (int)Api.Get("api/en/categories?customerID=" + together).Json.Single()["ProductsCount"]);
        }

        /// <summary>
        /// Creates an active campaign, requires the text true, then takes the one campaign a
        /// one-item page returns as the one just made, so the list is expected to start with the
        /// newest campaign.
        /// </summary>
        static int CreateCampaign(string name)
        {
            var created = Api.Post("api/en/CreateCampaign", new { CampaignName = name, CampaignDesc = "Reward points", validFrom = "2020-01-01", validTo = "2099-12-31", IsActive = true, CreatedBy = 1 });
            Assert.AreEqual("true", created.Text);
            return (int)Api.Get("api/en/campaign?pageSize=1").Json.Single()["CampaignId"];
        }

        [Test]
        public void ACampaignIsCreatedUpdatedAndGetsProducts()
        {
            string name = Unique("Spring");
            int id = CreateCampaign(name);
            Assert.AreEqual(name, (string)Api.Get("api/en/campaign/" + id).Json.Single()["CampaignName"]);

            var updated = Api.Post("api/en/UpdateCampaign", new { CampaignId = id, CampaignName = name, CampaignDesc = "Changed", validFrom = "2020-01-01", validTo = "2099-12-31", IsActive = true });
            Assert.AreEqual("true", updated.Text);
            Assert.AreEqual("Changed", (string)Api.Get("api/en/campaign/" + id).Json.Single()["CampaignDesc"]);

            int product = NewId();
            // The route CampaignProduct/1/{campaign}/{product} maps a product and answers true.
            Assert.AreEqual("true", Api.Get("api/en/CampaignProduct/1/" + id + "/" + product).Text);
            // The first entry of the campaign product list is the new campaign, with the one
            // product just mapped.
            var listed = Api.Get("api/en/CampaignProductList?pageSize=1").Json.Single();
            Assert.AreEqual(id, (int)listed["CampaignId"]);
            Assert.AreEqual(1, (int)listed["ProductCount"]);
            Assert.AreEqual(id, (int)Api.Get("api/en/campaign?pageSize=1&IsProductMap=true").Json.Single()["CampaignId"]);
            // With a product id no campaign holds, CampaignProduct/{campaign}/{product} still
            // returns the campaign.
            var shown = Api.Get("api/en/CampaignProduct/" + id + "/" + NewId()).Json.Single();
            Assert.AreEqual(name, (string)shown["CampaignName"]);

            // DeleteProduct with the same segments unmaps the product, and the count goes back to
            // 0.
            Assert.AreEqual("true", Api.Get("api/en/DeleteProduct/1/" + id + "/" + product).Text);
            Assert.AreEqual(0, (int)Api.Get("api/en/CampaignProductList?pageSize=1").Json.Single()["ProductCount"]);
        }

        [Test]
        public void ACampaignsProductsAreShownWithTheirPricesColoursAndDownloads()
        {
            int id = CreateCampaign(Unique("Autumn"));
            // Products 801 and 1 are mapped to the campaign; the assertions below need both from
            // the seed data.
            Api.Get("api/en/CampaignProduct/1/" + id + "/801");
            Api.Get("api/en/CampaignProduct/1/" + id + "/1");

            // A product id of 0 lists the campaign with all its products, ordered by name.
            var shown = Api.Get("api/en/CampaignProduct/" + id + "/0");
            Assert.AreEqual(HttpStatusCode.OK, shown.Status, shown.Text);
            var campaign = shown.Json.Single();
            Assert.AreEqual(2, (int)campaign["NumberOfProducts"]);
            CollectionAssert.AreEqual(new[] { "Attribute tee", "Ceramic mug" }, campaign["Products"].Select(p => (string)p["Name"]));
            // The first product carries its minimum price, its single colour and its single
            // download link.
            var tee = campaign["Products"][0];
            Assert.AreEqual(9m, (decimal)tee["MinPrice"]);
            Assert.AreEqual("Attribute navy", (string)tee["ProductColors"].Single()["Name"]);
            Assert.AreEqual("http://127.0.0.1/files/tee-sheet.pdf", (string)tee["ProductDownloads"].Single()["URL"]);
            Assert.AreEqual(15m, (decimal)campaign["Products"][1]["MinPrice"]);
        }

        [Test]
        public void CampaignsAndTheirProductsAreNotDoubled()
        {
            string name = Unique("Summer");
            int id = CreateCampaign(name);
            // A second campaign with the same name is refused with a message containing "already",
            // and updating a campaign id that does not exist is refused too.
            var twice = Api.Post("api/en/CreateCampaign", new { CampaignName = name, validFrom = "2020-01-01", validTo = "2099-12-31" });
            Assert.AreEqual(HttpStatusCode.BadRequest, twice.Status);
            StringAssert.Contains("already", twice.Text);
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/UpdateCampaign", new { CampaignId = int.MaxValue, CampaignName = Unique("None") }).Status);

            int product = NewId();
            Api.Get("api/en/CampaignProduct/1/" + id + "/" + product);
            // Mapping the same product again answers with "already Mapped", mapping to an unknown
            // campaign answers false, and deleting a mapping twice is refused the second time.
            StringAssert.Contains("already Mapped", Api.Get("api/en/CampaignProduct/1/" + id + "/" + product).Text);
            Assert.AreEqual("false", Api.Get("api/en/CampaignProduct/1/" + int.MaxValue + "/" + product).Text);
            Api.Get("api/en/DeleteProduct/1/" + id + "/" + product);
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Get("api/en/DeleteProduct/1/" + id + "/" + product).Status);
        }

        [Test]
        public void RewardPointsAreCreditedOncePerCampaignAndAddUp()
        {
            int user = NewId();
            int id = CreateCampaign(Unique("Welcome"));
            // The same reward object is posted twice so the second post hits the once-per-campaign
            // rule.
            object reward = new { UserId = user, CampaignId = id, RewardPoints = 100, ExpairyDate = "2099-01-01", IsActive = true, IsPointAdd = true, Desc = "Welcome" };
            Assert.AreEqual("true", Api.Post("api/en/Campaign/RewardPoints", reward).Text);
            var twice = Api.Post("api/en/Campaign/RewardPoints", reward);
            Assert.AreEqual(HttpStatusCode.BadRequest, twice.Status);
            StringAssert.Contains("already Added", twice.Text);
            // Points for a campaign that does not exist are refused.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/Campaign/RewardPoints", new { UserId = user, CampaignId = int.MaxValue, RewardPoints = 1 }).Status);

            // Extras add 50 and take 30 because IsPointAdd is false, so with the first 100 the
            // balance is 100 + 50 - 30 = 120.
            Assert.AreEqual("true", Api.Post("api/en/Campaign/ExtraRewards", new { UserId = user, CampaignId = id, RewardPoints = 50, IsActive = true, IsPointAdd = true }).Text);
            Assert.AreEqual("true", Api.Post("api/en/Campaign/ExtraRewards", new { UserId = user, CampaignId = id, RewardPoints = 30, IsActive = true, IsPointAdd = false }).Text);
            // Extras for an unknown campaign get a message instead of true.
            var notActive = Api.Post("api/en/Campaign/ExtraRewards", new { UserId = user, CampaignId = int.MaxValue, RewardPoints = 50, IsActive = true, IsPointAdd = true });
            StringAssert.Contains("Campaign not avaliable", notActive.Text);

            // Both the mapped reward list and the user's campaign list show the one campaign with
            // the 120 balance, and the user's entry has a reward id set.
            var mapped = Api.Get("api/en/Campaign/MappedUserRewardList/" + user + "?pageSize=10").Json.Single();
            Assert.AreEqual(120, (int)mapped["BalancePoints"]);
            Assert.AreEqual(id, (int)mapped["CampaignId"]);
            var mine = Api.Get("api/en/UserCampaignList/" + user).Json.Single();
            Assert.AreEqual(120, (int)mine["BalancePoints"]);
            Assert.AreNotEqual(0, (int)mine["RewardId"]);
            // The Banner4 call for the user returns the campaign just used.
            Assert.AreEqual(id, (int)Api.Post("api/en/Banner4?UserId=" + user, null).Json.Single()["CampaignId"]);
        }

        // the mails to the address in the service's pickup folder, once there are as many as expected
        static string[] MailsTo(string address, int expected)
        {
            // Walks up from the test output folder until a parent holds the service folder; if
            // none does, the walk reaches the root, where GetDirectoryName returns null and
            // Path.Combine throws.
            string root = TestContext.CurrentContext.TestDirectory;
            while (!Directory.Exists(Path.Combine(root, "003_WebService")))
                root = Path.GetDirectoryName(root);
            var folder = new DirectoryInfo(Path.Combine(root, "003_WebService", "var", "mail"));
            string[] mails = new string[0];
            // Up to 50 rounds of 100 ms, about five seconds, reading the folder again until enough
            // mails match; it returns whatever it has at the end, possibly fewer than expected,
            // and the caller checks the count.
            for (int i = 0; i < 50 && mails.Length < expected; i++)
            {
                System.Threading.Thread.Sleep(100);
                // A mail matches when its text holds a To header line for the address; each file
                // is read in full on every round.
                mails = folder.GetFiles("*.eml").Select(f => File.ReadAllText(f.FullName)).Where(t => t.Contains("To: " + address)).ToArray();
            }
            return mails;
        }

        [Test]
        public void CreditedRewardsAreMailedToTheUser()
        {
            string name = Unique("Loyalty");
            int id = CreateCampaign(name);
            // A random ten-character local part keeps this test's mails apart from every other
            // run's in the shared folder.
            string email = Guid.NewGuid().ToString("N").Substring(0, 10) + "@reward.example";
            // User 1401 comes from the seed data; crediting points with an email produces two
            // mails, a welcome and a credit notice.
            Assert.AreEqual("true", Api.Post("api/en/Campaign/RewardPoints", new { UserId = 1401, CampaignId = id, RewardPoints = 100, ExpairyDate = "2099-01-01", IsActive = true, IsPointAdd = true, Desc = "Welcome", Email = email }).Text);

            var mails = MailsTo(email, 2);
            Assert.AreEqual(2, mails.Length);
            // Each mail is picked by its subject, and the credit notice names the bold amount and
            // the campaign.
            var welcome = mails.Single(m => m.Contains("Subject: Welcome to your webshop"));
            StringAssert.Contains("Olga Orderer", welcome);
            var credited = mails.Single(m => m.Contains("Subject: Reward points credited"));
            StringAssert.Contains("<b>100</b> points of " + name, credited);

            // An extra credit sends a third mail, found by its bold amount of 25.
            Assert.AreEqual("true", Api.Post("api/en/Campaign/ExtraRewards", new { UserId = 1401, CampaignId = id, RewardPoints = 25, IsActive = true, IsPointAdd = true, Email = email }).Text);
            StringAssert.Contains("<b>25</b> points of " + name, MailsTo(email, 3).Single(m => m.Contains("<b>25</b>")));
        }

        [Test]
        public void ProductsCopiedToAWebshopAreOnItUntilRemovedFromItsCategories()
        {
            int shop = NewId();
            // Counts the products of supplier 2300 shown on the new shop; the seed data is
            // expected to hold two of them in category 2300.
            Func<int> onShop = () => (int)Api.Get("api/en/productspreview?supplierID=2300&customerID=" + shop).Json["TotalItemsCount"];
            // Copying category 2300 with its products puts both on the shop, and removing the
            // category takes them off again.
            Api.Post("api/en/CategoriesProductsBulkCopy", new { DestinationCustomerID = shop, IncludeProducts = true, Categories = new[] { 2300 } });
            Assert.AreEqual(2, onShop());
            Api.Post("api/en/CategoriesProductsBulkRemove", new { CustomerID = shop, Categories = new[] { 2300 } });
            Assert.AreEqual(0, onShop());
        }
    }
}
