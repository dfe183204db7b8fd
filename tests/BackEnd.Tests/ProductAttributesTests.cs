using System;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;
using NUnit.Framework;

namespace BackEnd.Tests
{
    public class ProductAttributesTests
    {
        /// <summary>
        /// Appends the first 10 hex digits of a GUID in "N" format, for example "Size 3f2a9c01be",
        /// so names stay free across runs and a search on the prefix finds only this test's rows.
        /// </summary>
        static string Unique(string prefix) => prefix + " " + Guid.NewGuid().ToString("N").Substring(0, 10);

        // a translations list with the English value of one property (Action 1 = insert, 2 = update)
        static object[] English(string property, string value, int action = 1) =>
            new object[] { new { LanguageID = 1, LanguageCode = "en", PropertyName = property, PropertyValue = value, Action = action } };

        // the ID in an answer such as "Size successfully created (ProductSizeID = 12)"
        static int CreatedID(Api.Answer answer)
        {
            // The response text is the failure message, so a refused create shows the server's
            // reason.
            Assert.AreEqual(HttpStatusCode.OK, answer.Status, answer.Text);
            // For "Size successfully created (ProductSizeID = 12)" this yields 12; without a match
            // the group is empty and int.Parse throws a FormatException.
            return int.Parse(Regex.Match((string)answer.Json, @"= (\d+)\)").Groups[1].Value);
        }

        [Test]
        public void ASizeIsCreatedReadUpdatedPagedAndDeleted()
        {
            // Two sizes share this prefix so the paged search below has exactly two items.
            string prefix = Unique("Size");
            int id = CreatedID(Api.Post("api/en/productsizes", new { Translations = English("ProductSizeName", prefix + " M") }));
            CreatedID(Api.Post("api/en/productsizes", new { Translations = English("ProductSizeName", prefix + " L") }));

            var size = Api.Get("api/en/productsizes/" + id + "?translations=true").Json;
            Assert.AreEqual(prefix + " M", (string)size["Name"]);
            Assert.AreEqual("ProductSizeName", (string)size["Translations"][0]["PropertyName"]);

            // Action 2 updates the existing English translation instead of inserting one.
            var updated = Api.Post("api/en/productsizes/" + id, new { Translations = English("ProductSizeName", prefix + " S", 2) });
            Assert.AreEqual(HttpStatusCode.OK, updated.Status, updated.Text);
            Assert.AreEqual(prefix + " S", (string)Api.Get("api/en/productsizes/" + id).Json["Name"]);

            // Page 2 with a page size of 1 holds the renamed size, so this relies on the listing
            // putting the "L" size before the "S" size.
            var page = Api.Get("api/en/ProductSizesWithPagination?search=" + Uri.EscapeDataString(prefix) + "&pageSize=1&pageIndex=2").Json;
            Assert.AreEqual(2, (int)page["TotalItemsCount"]);
            Assert.AreEqual(prefix + " S", (string)page["ItemsCollection"].Single()["Name"]);
            Assert.AreEqual(2, Api.Get("api/en/AutoCompleteSizes?name=" + Uri.EscapeDataString(prefix)).Json.Count());

            Assert.IsTrue((bool)Api.Delete("api/en/productsizes/" + id).Json);
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Get("api/en/productsizes/" + id).Status);
            // Deletion is soft: the size leaves the default list and the read by ID, yet stays in
            // the list asked with includeDeleted=true.
            Assert.IsTrue(Api.Get("api/en/productsizes?includeDeleted=true").Json.Any(s => (int)s["ProductSizeID"] == id));
            Assert.IsFalse(Api.Get("api/en/productsizes").Json.Any(s => (int)s["ProductSizeID"] == id));
        }

        [Test]
        public void SizesNeedAnEnglishNameThatNoOtherSizeHas()
        {
            string name = Unique("Size");
            int id = CreatedID(Api.Post("api/en/productsizes", new { Translations = English("ProductSizeName", name) }));
            // A duplicate English name, a blank name, renaming another size to a taken name and
            // updating an unknown ID are all refused with BadRequest.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/productsizes", new { Translations = English("ProductSizeName", name) }).Status);
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/productsizes", new { Translations = English("ProductSizeName", " ") }).Status);
            int other = CreatedID(Api.Post("api/en/productsizes", new { Translations = English("ProductSizeName", Unique("Size")) }));
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/productsizes/" + other, new { Translations = English("ProductSizeName", name, 2) }).Status);
            // 987654321 stands for an ID that no row has, here and in the tests below.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/productsizes/987654321", new { Translations = English("ProductSizeName", Unique("Size"), 2) }).Status);
            // The refused requests leave the first size in place.
            Assert.AreEqual(HttpStatusCode.OK, Api.Get("api/en/productsizes/" + id).Status);
        }

        [Test]
        public void AColourWithAChildIsCreatedReadUpdatedPagedAndDeleted()
        {
            string prefix = Unique("Colour");
            // A hash followed by 6 hex digits from a GUID keeps the colour code free of every code
            // made before, which the code check at creation requires.
            string code = "#" + Guid.NewGuid().ToString("N").Substring(0, 6);
            int parent = CreatedID(Api.Post("api/en/productcolors", new { ColorCode = code, Translations = English("ProductColorName", prefix + " red") }));
            // Two comma-separated codes come back as two entries in ColorCodes.
            int child = CreatedID(Api.Post("api/en/productcolors", new { ColorCode = code + ",#000", ParentColorID = parent, Translations = English("ProductColorName", prefix + " dark red") }));

            var read = Api.Get("api/en/productcolors/" + child).Json;
            Assert.AreEqual(prefix + " dark red", (string)read["Name"]);
            Assert.AreEqual(parent, (int)read["ParentColorID"]);
            Assert.AreEqual(2, read["ColorCodes"].Count());
            // The child is listed under its parent.
            Assert.AreEqual(child, (int)Api.Get("api/en/childcolors/" + parent).Json.Single()["ProductColorID"]);

            var updated = Api.Post("api/en/productcolors/" + child, new { ColorCode = code + ",#111", ParentColorID = parent, Translations = English("ProductColorName", prefix + " wine", 2) });
            Assert.AreEqual(HttpStatusCode.OK, updated.Status, updated.Text);
            Assert.AreEqual(prefix + " wine", (string)Api.Get("api/en/productcolors/" + child).Json["Name"]);

            var page = Api.Get("api/en/ProductColorsWithPagination?Name=" + Uri.EscapeDataString(prefix) + "&pageSize=1&pageIndex=1").Json;
            Assert.AreEqual(2, (int)page["TotalItemsCount"]);
            Assert.AreEqual(1, page["ItemsCollection"].Count());

            // A colour with a child cannot be deleted, so the child goes first and the parent's
            // second delete then succeeds.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Delete("api/en/productcolors/" + parent).Status);
            Assert.IsTrue((bool)Api.Delete("api/en/productcolors/" + child).Json);
            Assert.IsTrue((bool)Api.Delete("api/en/productcolors/" + parent).Json);
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Get("api/en/productcolors/" + parent).Status);
        }

        [Test]
        public void ColoursNeedAnEnglishNameAndRefuseATakenNameOrColourCode()
        {
            string name = Unique("Colour");
            string code = "#" + Guid.NewGuid().ToString("N").Substring(0, 6);
            CreatedID(Api.Post("api/en/productcolors", new { ColorCode = code, Translations = English("ProductColorName", name) }));
            // Each refused colour uses a code suffix no other colour has, so only the rule under
            // test can cause the BadRequest: a taken name here, a taken code next, then an empty
            // name.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/productcolors", new { ColorCode = code + "1", Translations = English("ProductColorName", name) }).Status);
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/productcolors", new { ColorCode = code, Translations = English("ProductColorName", Unique("Colour")) }).Status);
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/productcolors", new { ColorCode = code + "3", Translations = English("ProductColorName", "") }).Status);
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/productcolors/987654321", new { ColorCode = code + "2", Translations = English("ProductColorName", Unique("Colour"), 2) }).Status);
        }

        /// <summary>
        /// The option and its English name share one action; the ID stays null for a new option.
        /// </summary>
        static object Option(string name, int action = 1, int? id = null) =>
            new { ProductOptionID = id, Action = action, Translations = English("OptionName", name, action) };

        [Test]
        public void APropertyWithOptionsIsCreatedReadUpdatedPagedAndDeleted()
        {
            string name = Unique("Finish");
            int id = CreatedID(Api.Post("api/en/productproperties", new { Translations = English("PropertyName", name), ProductOptions = new[] { Option("Matte"), Option("Gloss") } }));

            var read = Api.Get("api/en/productproperties/" + id).Json;
            Assert.AreEqual(name, (string)read["Name"]);
            CollectionAssert.AreEquivalent(new[] { "Matte", "Gloss" }, read["ProductOptions"].Select(o => (string)o["Name"]));

            // The options are looked up by name because their order is not asserted.
            int matte = (int)read["ProductOptions"].Single(o => (string)o["Name"] == "Matte")["ProductOptionID"];
            int gloss = (int)read["ProductOptions"].Single(o => (string)o["Name"] == "Gloss")["ProductOptionID"];
            var updated = Api.Post("api/en/productproperties/" + id, new
            {
                Translations = English("PropertyName", name + " 2", 2),
                ProductOptions = new[] { Option("Satin", 2, matte), Option("Gloss", 3, gloss), Option("Metallic") }
            });
            Assert.AreEqual(HttpStatusCode.OK, updated.Status, updated.Text);
            read = Api.Get("api/en/productproperties/" + id).Json;
            Assert.AreEqual(name + " 2", (string)read["Name"]);
            CollectionAssert.AreEquivalent(new[] { "Satin", "Metallic" }, read["ProductOptions"].Select(o => (string)o["Name"]));

            var page = Api.Get("api/en/ProductPropertiesWithPagination?Name=" + Uri.EscapeDataString(name) + "&pageSize=5").Json;
            Assert.AreEqual(1, (int)page["TotalItemsCount"]);
            Assert.AreEqual(id, (int)page["ItemsCollection"].Single()["ProductPropertyID"]);

            Assert.IsTrue((bool)Api.Delete("api/en/productproperties/" + id).Json);
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Get("api/en/productproperties/" + id).Status);
        }

        [Test]
        public void PropertiesNeedAnOptionAndAFreeName()
        {
            string name = Unique("Finish");
            CreatedID(Api.Post("api/en/productproperties", new { Translations = English("PropertyName", name), ProductOptions = new[] { Option("Matte") } }));
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/productproperties", new { Translations = English("PropertyName", name), ProductOptions = new[] { Option("Matte") } }).Status);
            // A property without options is refused.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/productproperties", new { Translations = English("PropertyName", Unique("Finish")), ProductOptions = new object[0] }).Status);
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/productproperties/987654321", new { ProductOptions = new[] { Option("Matte") } }).Status);
        }

        [Test]
        public void ATagsGroupWithATagIsCreatedListedUpdatedAndDeleted()
        {
            int customerID = Api.NewID();
            string name = Unique("Material");
            var created = Api.Post("api/en/producttagsgroups", new { CustomerID = customerID, Translations = English("ProductTagsGroupName", name) });
            Assert.AreEqual(HttpStatusCode.OK, created.Status, created.Text);
            // Tags groups and tags return their bare ID, not a message to parse.
            int groupID = (int)created.Json;
            var tag = Api.Post("api/en/producttags", new { ProductTagsGroupID = groupID, Translations = English("ProductTagName", "Cotton") });
            Assert.AreEqual(HttpStatusCode.OK, tag.Status, tag.Text);
            int tagID = (int)tag.Json;

            // Single() holds only while this customer has no other tags groups.
            var groups = Api.Get("api/en/producttagsgroups?customerID=" + customerID).Json;
            Assert.AreEqual(name, (string)groups.Single()["Name"]);
            Assert.AreEqual(tagID, (int)groups.Single()["ProductTags"].Single()["ProductTagID"]);
            Assert.AreEqual("Cotton", (string)groups.Single()["ProductTags"].Single()["Name"]);

            Assert.AreEqual(HttpStatusCode.OK, Api.Post("api/en/producttagsgroups/" + groupID, new { Translations = English("ProductTagsGroupName", name + " 2", 2) }).Status);
            Assert.AreEqual(HttpStatusCode.OK, Api.Post("api/en/producttags/" + tagID, new { Translations = English("ProductTagName", "Linen", 2) }).Status);
            var group = Api.Get("api/en/producttagsgroups/" + groupID).Json;
            Assert.AreEqual(name + " 2", (string)group["Name"]);
            Assert.AreEqual("Linen", (string)group["ProductTags"].Single()["Name"]);

            Assert.IsTrue((bool)Api.Delete("api/en/producttags/" + tagID).Json);
            Assert.IsTrue((bool)Api.Delete("api/en/producttagsgroups/" + groupID).Json);
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Get("api/en/producttagsgroups/" + groupID).Status);
        }

        [Test]
        public void TagsGroupsNeedACustomerAndANameFreeInTheWebshop()
        {
            int customerID = Api.NewID();
            string name = Unique("Material");
            // Listing tags groups without a customer is refused.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Get("api/en/producttagsgroups").Status);
            Assert.AreEqual(HttpStatusCode.OK, Api.Post("api/en/producttagsgroups", new { CustomerID = customerID, Translations = English("ProductTagsGroupName", name) }).Status);
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/producttagsgroups", new { CustomerID = customerID, Translations = English("ProductTagsGroupName", name) }).Status);
            // The same name is accepted under another customer, so the name check applies per
            // customer.
            Assert.AreEqual(HttpStatusCode.OK, Api.Post("api/en/producttagsgroups", new { CustomerID = customerID + 1, Translations = English("ProductTagsGroupName", name) }).Status);
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/producttags/987654321", new { Translations = English("ProductTagName", "Wool", 2) }).Status);
        }

        [Test]
        public void ARoleIsCreatedListedUpdatedLinkedAndDeleted()
        {
            int customerID = Api.NewID();
            var created = Api.Post("api/en/productroles", new { CustomerID = customerID, Name = "Buyers" });
            Assert.AreEqual(HttpStatusCode.OK, created.Status, created.Text);
            int id = (int)created.Json;
            Assert.AreEqual("Buyers", (string)Api.Get("api/en/productroles?customerID=" + customerID).Json.Single()["Name"]);

            Assert.IsTrue((bool)Api.Post("api/en/productroles/" + id, new { Name = "Sellers" }).Json);
            Assert.AreEqual("Sellers", (string)Api.Get("api/en/productroles/" + id).Json["Name"]);

            Assert.IsTrue((bool)Api.Post("api/en/productroles/billboardad/" + id + "/77", null).Json);
            // Linking the same pair again returns false rather than an error status.
            Assert.IsFalse((bool)Api.Post("api/en/productroles/billboardad/" + id + "/77", null).Json);
            Assert.IsTrue((bool)Api.Delete("api/en/productroles/billboardad/" + id + "/77").Json);

            Assert.IsTrue((bool)Api.Delete("api/en/productroles/" + id).Json);
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Get("api/en/productroles/" + id).Status);
        }

        [Test]
        public void RolesNeedACustomerAndANameFreeInTheWebshop()
        {
            int customerID = Api.NewID();
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Get("api/en/productroles").Status);
            int id = (int)Api.Post("api/en/productroles", new { CustomerID = customerID, Name = "Buyers" }).Json;
            Api.Post("api/en/productroles", new { CustomerID = customerID, Name = "Sellers" });
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/productroles", new { CustomerID = customerID, Name = "Buyers" }).Status);
            // Renaming a role to a name another role of the same customer has is refused.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/productroles/" + id, new { Name = "Sellers" }).Status);
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/productroles/987654321", new { Name = "Other" }).Status);
            // An unknown user makes the link return false rather than an error status.
            Assert.IsFalse((bool)Api.Post("api/en/productroles/user/" + id + "/987654321", null).Json);
        }

        [Test]
        public void TagsRolesAndGroupsRefuseAnUnknownProduct()
        {
            int customerID = Api.NewID();
            int groupID = (int)Api.Post("api/en/producttagsgroups", new { CustomerID = customerID, Translations = English("ProductTagsGroupName", Unique("Kind")) }).Json;
            int tagID = (int)Api.Post("api/en/producttags", new { ProductTagsGroupID = groupID, Translations = English("ProductTagName", "Pens") }).Json;
            int roleID = (int)Api.Post("api/en/productroles", new { CustomerID = customerID, Name = "Buyers" }).Json;
            int productGroupID = (int)Api.Post("api/en/productgroups", new { Name = Unique("Group") }).Json;

            Assert.IsFalse((bool)Api.Post("api/en/producttags/product/" + tagID + "/987654321", null).Json);
            Assert.IsFalse((bool)Api.Post("api/en/productroles/product/" + roleID + "/987654321", null).Json);
            Assert.IsFalse((bool)Api.Post("api/en/productgroups/" + productGroupID + "/987654321", null).Json);
            // Removing an unknown product from a group answers with a message, not false.
            Assert.AreEqual("Product does not exist.", (string)Api.Delete("api/en/productgroups/" + productGroupID + "/987654321").Json);
        }

        [Test]
        public void AGroupIsCreatedReadUpdatedPagedAndDeleted()
        {
            string prefix = Unique("Group");
            var created = Api.Post("api/en/productgroups", new { Name = prefix + " pens" });
            Assert.AreEqual(HttpStatusCode.OK, created.Status, created.Text);
            int id = (int)created.Json;
            Api.Post("api/en/productgroups", new { Name = prefix + " mugs" });

            Assert.AreEqual(prefix + " pens", (string)Api.Get("api/en/productgroups/" + id).Json["Name"]);
            Assert.IsTrue((bool)Api.Post("api/en/productgroups/" + id, new { Name = prefix + " caps" }).Json);
            Assert.AreEqual(prefix + " caps", (string)Api.Get("api/en/productgroups/" + id).Json["Name"]);

            // Page 1 with a page size of 1 returns the "caps" group, so it sorts before the "mugs"
            // group.
            var page = Api.Get("api/en/productgroups?productGroupName=" + Uri.EscapeDataString(prefix) + "&pageSize=1&pageIndex=1").Json;
            Assert.AreEqual(2, (int)page["TotalItemsCount"]);
            Assert.AreEqual(prefix + " caps", (string)page["ItemsCollection"].Single()["Name"]);

            Assert.IsTrue((bool)Api.Delete("api/en/productgroups/" + id).Json);
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Get("api/en/productgroups/" + id).Status);
            // A second delete returns false, not an error status.
            Assert.IsFalse((bool)Api.Delete("api/en/productgroups/" + id).Json);
            // The missing group is the one reported, before any check on the product.
            Assert.AreEqual("Group does not exist.", (string)Api.Delete("api/en/productgroups/" + id + "/1").Json);
        }

        [Test]
        public void ABatchIsCreatedListedUpdatedAndDeleted()
        {
            string code = Unique("B");
            var created = Api.Post("api/en/productbatches", new { BatchCode = code, Name = "Pens" });
            Assert.AreEqual(HttpStatusCode.OK, created.Status, created.Text);
            // The batch ID is read from the message in the same way as in CreatedID.
            int id = int.Parse(Regex.Match((string)created.Json, @"= (\d+)\)").Groups[1].Value);

            var page = Api.Get("api/en/productbatches?batchCode=" + Uri.EscapeDataString(code)).Json;
            Assert.AreEqual(1, (int)page["TotalItemsCount"]);
            Assert.AreEqual("Pens", (string)page["ItemsCollection"].Single()["Name"]);

            // Batches are updated with PUT and the ID in the body, unlike the POST to an ID used
            // elsewhere.
            var updated = Api.Put("api/en/productbatches", new { ProductBatchID = id, BatchCode = code, Name = "Mugs" });
            Assert.AreEqual(HttpStatusCode.OK, updated.Status, updated.Text);
            Assert.AreEqual("Mugs", (string)Api.Get("api/en/productbatches?ID=" + id).Json["ItemsCollection"].Single()["Name"]);

            Assert.IsTrue((bool)Api.Delete("api/en/productbatches/" + id).Json);
            // After the delete, the ID filter finds nothing.
            Assert.AreEqual(0, (int)Api.Get("api/en/productbatches?ID=" + id).Json["TotalItemsCount"]);
        }

        [Test]
        public void BatchesRefuseATakenCodeAnUnknownBatchAndAProductOutsideThem()
        {
            string code = Unique("B");
            Api.Post("api/en/productbatches", new { BatchCode = code });
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/productbatches", new { BatchCode = code }).Status);
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Put("api/en/productbatches", new { ProductBatchID = 987654321, BatchCode = Unique("B") }).Status);
            var removed = Api.Delete("api/en/productBatches/987654321/1");
            Assert.AreEqual(HttpStatusCode.BadRequest, removed.Status);
            // The reason is in the response body.
            StringAssert.Contains("Batch does not exist.", removed.Text);
        }

        [Test]
        public void ABlockIsCreatedReadUpdatedReorderedAndDeleted()
        {
            int customerID = Api.NewID();
            var created = Api.Post("api/en/productblocks", new { CustomerID = customerID, BlockColor = "#000", TextColor = "#fff", IsVisible = true, Translations = English("ProductBlockName", "Summer") });
            Assert.AreEqual(HttpStatusCode.OK, created.Status, created.Text);
            int first = (int)created.Json;
            int second = (int)Api.Post("api/en/productblocks", new { CustomerID = customerID, BlockColor = "#111", TextColor = "#eee", IsVisible = true }).Json;

            var block = Api.Get("api/en/productblocks/" + first + "?admin=true").Json;
            Assert.AreEqual("Summer", (string)block["Name"]);
            // TotalItemsCount counts the block's products, none yet.
            Assert.AreEqual(0, (int)block["TotalItemsCount"]);

            Assert.IsTrue((bool)Api.Post("api/en/productblocks/" + first, new { CustomerID = customerID, BlockColor = "#222", TextColor = "#fff", IsVisible = true, Translations = English("ProductBlockName", "Winter", 2) }).Json);
            block = Api.Get("api/en/productblocks/" + first + "?admin=true").Json;
            Assert.AreEqual("Winter", (string)block["Name"]);
            Assert.AreEqual("#222", (string)block["BlockColor"]);

            // The customer's two blocks hold positions 1 and 2 in creation order; moving position
            // 2 to 1 makes the order second, first.
            var moved = Api.Put("api/en/productblocks/changeSortOrder", new { CustomerID = customerID, CurrentSortOrder = 2, DesiredSortOrder = 1 });
            Assert.AreEqual(HttpStatusCode.OK, moved.Status, moved.Text);
            var blocks = Api.Get("api/en/productblocks?admin=true&customerID=" + customerID).Json;
            CollectionAssert.AreEqual(new[] { second, first }, blocks.Select(b => (int)b["ProductBlockID"]));
            // The non-admin listing leaves out blocks without products; once product 2660 is added
            // below, the same call returns the first block.
            Assert.IsEmpty(Api.Get("api/en/productblocks?customerID=" + customerID).Json);
            // product 2660 (5.00 EUR) in the block, at the price with the shop's fee of 50%, as its cart shows it
            Api.Post("api/en/productblocks/" + first + "/2660", new { });
            Api.Post("api/en/customerfee", new { CustomerID = customerID, CustomerFeeRates = new[] { new { Percentage = 50.0, ProductPricePosition = 1 } } });
            // 5.00 plus the fee of 50% gives 5.00 × 1.5 = 7.50 in currency 1.
            Assert.AreEqual(7.5m, (decimal)Api.Get("api/en/productblocks?currencyID=1&customerID=" + customerID).Json.Single()["Products"].Single()["ProductPrices"].Single()["Price"]);
            Api.Post("api/en/CustomersProductInfo", new { BasicProductInfo = new[] { new { CustomerID = customerID, ProductID = 2660, Action = 1 } },
                CustomerTranslations = new[] { new { LanguageID = 1, LanguageCode = "en", PropertyName = "ProductName", PropertyValue = "Our bag", Action = 1 } } });
            // The customer's own product name replaces the product name in its blocks.
            Assert.AreEqual("Our bag", (string)Api.Get("api/en/productblocks?customerID=" + customerID).Json.Single()["Products"].Single()["Name"]);

            Assert.AreEqual("Product Block deleted successfully.", (string)Api.Delete("api/en/productblocks/" + first).Json);
            // A second delete answers with a message rather than an error status.
            Assert.AreEqual("Product Block not found.", (string)Api.Delete("api/en/productblocks/" + first).Json);
        }

        [Test]
        public void BlockPositionsMustChangeAndExist()
        {
            int customerID = Api.NewID();
            // Moving a block to its own position is refused, and so is using a position that a
            // customer without blocks does not have.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Put("api/en/productblocks/changeSortOrder", new { CustomerID = customerID, CurrentSortOrder = 1, DesiredSortOrder = 1 }).Status);
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Put("api/en/productblocks/changeSortOrder", new { CustomerID = customerID, CurrentSortOrder = 1, DesiredSortOrder = 2 }).Status);
        }

        [Test]
        public void AReviewIsCreatedListedReadAndDeleted()
        {
            int productID = Api.NewID();
            var created = Api.Post("api/en/productreviews", new { ProductID = productID, UserID = 5, Rank = 4, Title = "Good", Comment = "Nice print" });
            Assert.AreEqual(HttpStatusCode.OK, created.Status, created.Text);
            // Creating a review returns true, not an ID, so the ID is read from the list by
            // product.
            Assert.IsTrue((bool)created.Json);

            var review = Api.Get("api/en/productreviews?productID=" + productID).Json.Single();
            Assert.AreEqual("Nice print", (string)review["Comment"]);
            int id = (int)review["ProductReviewID"];
            Assert.AreEqual(4, (int)Api.Get("api/en/productreviews/" + id).Json["Rank"]);

            Assert.IsTrue((bool)Api.Delete("api/en/productreviews/" + id).Json);
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Get("api/en/productreviews/" + id).Status);
            Assert.IsFalse((bool)Api.Delete("api/en/productreviews/" + id).Json);
        }

        [Test]
        public void LikesNeedAQuantityAndAreCountedInTheirPeriod()
        {
            // A quantity of 0 is refused.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/productlikes", new { ProductID = 1, UserID = 1, Quantity = 0 }).Status);
            var page = Api.Get("api/en/productlikes?userID=987654321").Json;
            Assert.AreEqual(0, (int)page["TotalItemsCount"]);
            Assert.IsFalse((bool)Api.Delete("api/en/productlikes/987654321").Json);
            var stats = Api.Post("api/en/productlikes/stats", new { Start = "1990-01-01", End = "1990-12-31", Count = 5 });
            Assert.AreEqual(HttpStatusCode.OK, stats.Status, stats.Text);
            // No like is dated in the period asked, so the stats come back empty.
            Assert.IsEmpty(stats.Json);
        }

        // products 801 and 802 of supplier 801 come from seed.sql with their colours (801 navy, 802 olive), size 801 and, for 801, a price with a fixed print price and a download
        [Test]
        public void ABatchsProductsBringTheirColoursAndSizes()
        {
            string code = Unique("B");
            int batchID = int.Parse(Regex.Match((string)Api.Post("api/en/productbatches", new { BatchCode = code }).Json, @"= (\d+)\)").Groups[1].Value);
            Assert.AreEqual("Product successfully added to batch", (string)Api.Post("api/en/productBatches/" + batchID + "/801", null).Json);
            Assert.AreEqual("Product successfully added to batch", (string)Api.Post("api/en/productBatches/" + batchID + "/802", null).Json);
            // Adding a product the batch already has is refused.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/productBatches/" + batchID + "/802", null).Status);
            Assert.AreEqual(2, Api.Get("api/en/productbatches?ID=" + batchID).Json["ItemsCollection"].Single()["Products"].Count());

            var colours = Api.Post("api/en/productbatchcolors", new { ProductID = 801 });
            Assert.AreEqual(HttpStatusCode.OK, colours.Status, colours.Text);
            CollectionAssert.AreEqual(new[] { "Attribute navy", "Attribute olive" }, colours.Json.Select(c => (string)c["Name"]));
            Assert.AreEqual(20, (int)colours.Json[1]["MOQ"]);
            Assert.AreEqual("Attribute XL", (string)colours.Json[1]["AvailableSizes"].Single()["Name"]);
            CollectionAssert.AreEquivalent(new[] { 801, 802 }, Api.Post("api/en/productbatchsizes", new { ProductID = 801 }).Json.Select(z => (int)z["ProductID"]));

            Assert.AreEqual("Product successfully removed from batch", (string)Api.Delete("api/en/productBatches/" + batchID + "/802").Json);
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Delete("api/en/productBatches/" + batchID + "/802").Status);
            // With 802 out of the batch, its olive colour no longer shows for 801, so the colours
            // listed are those of every product sharing a batch with the one asked.
            Assert.AreEqual("Attribute navy", (string)Api.Post("api/en/productbatchcolors", new { ProductID = 801 }).Json.Single()["Name"]);
            Api.Delete("api/en/productBatches/" + batchID + "/801");
        }

        [Test]
        public void ColoursAreFoundBySupplierAndByTheProductsSearched()
        {
            var navy = Api.Get("api/en/productcolors/by_supplier/801/NAVY-801");
            Assert.AreEqual(HttpStatusCode.OK, navy.Status, navy.Text);
            Assert.AreEqual(801, (int)navy.Json["ProductColorID"]);
            Assert.AreEqual("Attribute Textiles", (string)navy.Json["SupplierName"]);
            // An unknown supplier code gives a null body.
            Assert.AreEqual(JTokenType.Null, Api.Get("api/en/productcolors/by_supplier/801/NONE").Json.Type);

            var found = Api.Post("api/en/searchcolors", new { ProductName = "Attribute polo" });
            Assert.AreEqual(HttpStatusCode.OK, found.Status, found.Text);
            Assert.AreEqual("#808000", (string)found.Json.Single()["ColorCode"]);
        }

        [Test]
        public void TagsRolesAndGroupsLinkAndUnlinkProducts()
        {
            int customerID = Api.NewID();
            int first = (int)Api.Post("api/en/producttagsgroups", new { CustomerID = customerID, Translations = English("ProductTagsGroupName", Unique("Fabric")) }).Json;
            int second = (int)Api.Post("api/en/producttagsgroups", new { CustomerID = customerID, Translations = English("ProductTagsGroupName", Unique("Fit")) }).Json;
            int cotton = (int)Api.Post("api/en/producttags", new { ProductTagsGroupID = first, Translations = English("ProductTagName", "Cotton") }).Json;
            int wool = (int)Api.Post("api/en/producttags", new { ProductTagsGroupID = first, Translations = English("ProductTagName", "Wool") }).Json;
            int slim = (int)Api.Post("api/en/producttags", new { ProductTagsGroupID = second, Translations = English("ProductTagName", "Slim") }).Json;
            Api.Post("api/en/producttags", new { ProductTagsGroupID = second, Translations = English("ProductTagName", "Loose") });
            Assert.IsTrue((bool)Api.Post("api/en/producttags/product/" + cotton + "/801", null).Json);
            // Linking a tag twice returns false the second time.
            Assert.IsFalse((bool)Api.Post("api/en/producttags/product/" + cotton + "/801", null).Json);
            Api.Post("api/en/producttags/product/" + wool + "/802", null);
            Api.Post("api/en/producttags/product/" + slim + "/801", null);

            // An empty tag list returns every group with the tags that at least one product
            // carries; Loose is linked to no product, so the second group shows only Slim.
            var all = Api.Post("api/en/webshopproducttagsgroups?customerID=" + customerID, new int[0]);
            Assert.AreEqual(HttpStatusCode.OK, all.Status, all.Text);
            CollectionAssert.AreEqual(new[] { "Cotton", "Wool" }, all.Json.Single(g => (int)g["ProductTagsGroupID"] == first)["ProductTags"].Select(t => (string)t["Name"]));
            CollectionAssert.AreEqual(new[] { "Slim" }, all.Json.Single(g => (int)g["ProductTagsGroupID"] == second)["ProductTags"].Select(t => (string)t["Name"]));
            // With Slim chosen, only tags of products that also carry Slim remain: 801 has Cotton
            // and Slim, 802 only Wool, so the first group shows just Cotton.
            var slimOnly = Api.Post("api/en/webshopproducttagsgroups?customerID=" + customerID, new[] { slim }).Json;
            CollectionAssert.AreEqual(new[] { "Cotton" }, slimOnly.Single(g => (int)g["ProductTagsGroupID"] == first)["ProductTags"].Select(t => (string)t["Name"]));
            Assert.IsTrue((bool)Api.Delete("api/en/producttags/product/" + cotton + "/801").Json);
            Assert.IsFalse((bool)Api.Delete("api/en/producttags/product/" + cotton + "/801").Json);

            int roleID = (int)Api.Post("api/en/productroles", new { CustomerID = customerID, Name = "Buyers" }).Json;
            Assert.IsTrue((bool)Api.Post("api/en/productroles/product/" + roleID + "/801", null).Json);
            Assert.IsTrue((bool)Api.Post("api/en/productroles/user/" + roleID + "/1401", null).Json);
            var role = Api.Get("api/en/productroles/" + roleID).Json;
            Assert.AreEqual("Attribute tee", (string)role["Products"].Single()["ProductName"]);
            Assert.AreEqual("Olga Orderer", (string)role["Users"].Single()["UserName"]);
            Assert.IsTrue((bool)Api.Delete("api/en/productroles/product/" + roleID + "/801").Json);
            Assert.IsTrue((bool)Api.Delete("api/en/productroles/user/" + roleID + "/1401").Json);
            // Unlinking the user brings the count of users back to 0.
            Assert.AreEqual(0, (int)Api.Get("api/en/productroles/" + roleID).Json["NumOfUsers"]);

            int groupID = (int)Api.Post("api/en/productgroups", new { Name = Unique("Group") }).Json;
            Assert.IsTrue((bool)Api.Post("api/en/productgroups/" + groupID + "/802", null).Json);
            // Unlike tags and roles, a product group refuses a repeated link with BadRequest.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/productgroups/" + groupID + "/802", null).Status);
            Assert.AreEqual("Attribute polo", (string)Api.Get("api/en/productgroups/" + groupID).Json["Products"].Single()["Name"]);
            Assert.AreEqual("Product successfully removed from group.", (string)Api.Delete("api/en/productgroups/" + groupID + "/802").Json);
            Assert.AreEqual("Product is not member of that group.", (string)Api.Delete("api/en/productgroups/" + groupID + "/802").Json);
        }

        [Test]
        public void ABlocksProductsAreAddedPagedWithTheirPricesAndRemoved()
        {
            int customerID = Api.NewID();
            int blockID = (int)Api.Post("api/en/productblocks", new { CustomerID = customerID, BlockColor = "#000", TextColor = "#fff", IsVisible = true, Translations = English("ProductBlockName", "Tees") }).Json;
            Assert.IsTrue((bool)Api.Post("api/en/productblocks/" + blockID + "/801", null).Json);
            Assert.IsTrue((bool)Api.Post("api/en/productblocks/bulk/" + blockID, new { ListOfID = new[] { 802, 1 } }).Json);
            // A bulk list holding a product the block already has is refused, and the total of 3
            // below shows nothing more was added.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/productblocks/bulk/" + blockID, new { ListOfID = new[] { 802 } }).Status);

            var page = Api.Get("api/en/productblocks/" + blockID + "?admin=true&pageSize=2&pageIndex=1");
            Assert.AreEqual(HttpStatusCode.OK, page.Status, page.Text);
            Assert.AreEqual(3, (int)page.Json["TotalItemsCount"]);
            var tee = page.Json["Products"].Single(p => (int)p["ProductID"] == 801);
            Assert.AreEqual(9m, (decimal)tee["MinPrice"]);
            Assert.AreEqual("Attribute navy", (string)tee["ProductColors"].Single()["Name"]);
            Assert.AreEqual("http://127.0.0.1/files/tee-sheet.pdf", (string)tee["ProductDownloads"].Single()["URL"]);
            Assert.AreEqual(15m, (decimal)page.Json["Products"].Single(p => (int)p["ProductID"] == 1)["MinPrice"]);
            Assert.AreEqual(802, (int)Api.Get("api/en/productblocks/" + blockID + "?admin=true&pageSize=2&pageIndex=2").Json["Products"].Single()["ProductID"]);
            // numOfProductsPerBlock limits the products returned to 1, while NumberOfProducts
            // still counts all 3.
            var childShop = Api.Get("api/en/productblocks?customerID=" + customerID + "&IsChildShop=true&numOfProductsPerBlock=1").Json.Single();
            Assert.AreEqual(3, (int)childShop["NumberOfProducts"]);
            Assert.AreEqual(1, childShop["Products"].Count());

            Assert.IsTrue((bool)Api.Delete("api/en/productblocks/" + blockID + "/1").Json);
            Assert.IsFalse((bool)Api.Delete("api/en/productblocks/" + blockID + "/1").Json);
            Assert.IsTrue((bool)Api.Send(System.Net.Http.HttpMethod.Delete, "api/en/productblocks/bulk/" + blockID, new { ListOfID = new[] { 801, 802 } }).Json);
            Assert.AreEqual(0, (int)Api.Get("api/en/productblocks/" + blockID + "?admin=true").Json["NumberOfProducts"]);
        }

        [Test]
        public void LikesAreReadWithTheirProductAndSummedUpPerShop()
        {
            Assert.IsTrue((bool)Api.Post("api/en/productlikes", new { ProductID = 801, UserID = 1401, Quantity = 100 }).Json);
            Assert.IsTrue((bool)Api.Post("api/en/productlikes", new { ProductID = 801, UserID = 1401, Quantity = 50 }).Json);

            var page = Api.Get("api/en/productlikes?productID=801&pageSize=1&pageIndex=1");
            Assert.AreEqual(HttpStatusCode.OK, page.Status, page.Text);
            // Each like is an item of its own, while TotalQuantity sums both: 100 + 50 = 150.
            Assert.AreEqual(2, (int)page.Json["TotalItemsCount"]);
            var like = page.Json["ItemsCollection"].Single();
            Assert.AreEqual(150, (int)like["TotalQuantity"]);
            Assert.AreEqual("Olga Orderer", (string)like["UserName"]);
            Assert.AreEqual(9m, (decimal)like["MinPrice"]);
            Assert.AreEqual(1, like["ProductDownloads"].Count());
            var read = Api.Get("api/en/productlikes/" + (int)like["ProductLikeID"]).Json;
            Assert.AreEqual("Attribute tee", (string)read["Name"]);
            // NumberOfLikes counts the two like rows for the product.
            Assert.AreEqual(2, (int)read["NumberOfLikes"]);

            var overview = Api.Get("api/en/productlikes/LikedProductOverview?customerID=1401&ProductIdManual=AT-801");
            Assert.AreEqual(HttpStatusCode.OK, overview.Status, overview.Text);
            Assert.AreEqual(150, (int)overview.Json["ItemsCollection"].Single()["TotalQuantity"]);
            var posted = Api.Post("api/en/productlikes/LikedProductOverview", new { CustomerId = 1401, ProductIdManual = "AT-801", PageSize = 5, PageIndex = 1 }).Json;
            Assert.AreEqual(2, (int)posted["ItemsCollection"].Single()["NumberOfLikes"]);
            Assert.IsEmpty(Api.Get("api/en/productlikes/LikedProductOverview?customerID=987654321").Json["ItemsCollection"]);
        }

        // category 2300 holds the seeded mug (12.50 EUR = 93.25 DKK, white) and cup (9.90 EUR = 73.854 DKK, black)
        [Test]
        public void SearchColorsFilterByPriceRangeInTheCurrencyAskedAndSpanTheSlider()
        {
            var all = Api.Post("api/en/searchcolors", new { CategoryID = 2300, CurrencyID = 2 }).Json;
            CollectionAssert.AreEquivalent(new[] { 2300, 2301 }, all.Select(c => (int)c["ProductColorID"]));
            // The slider bounds span all results, not just the entry read: the cup's 73.854 DKK is
            // the minimum and the mug's 93.25 DKK the maximum.
            Assert.AreEqual(73.854m, (decimal)all[0]["SliderMinPrice"]);
            Assert.AreEqual(93.25m, (decimal)all[0]["SliderMaxPrice"]);

            // From 80 to 100 DKK keeps the mug at 93.25 and drops the cup at 73.854.
            var ranged = Api.Post("api/en/searchcolors", new { CategoryID = 2300, CurrencyID = 2, PriceFrom = 80, PriceTo = 100 }).Json;
            Assert.AreEqual(2300, (int)ranged.Single()["ProductColorID"]);
            // with no currency asked, the default currency's (DKK) as the search shows them: no EUR figure
            Assert.IsEmpty(Api.Post("api/en/searchcolors", new { CategoryID = 2300, PriceFrom = 10, PriceTo = 13 }).Json);
            Assert.IsEmpty(Api.Post("api/en/searchcolors", new { ProductName = "Catalogue", CategoryID = 987654 }).Json);
            // product 2371 (category 2371) costs 4 EUR, or 3 EUR from 100: no price between them, as the search finds
            Assert.IsEmpty(Api.Post("api/en/searchcolors", new { CategoryID = 2371, CurrencyID = 1, PriceFrom = 3.2, PriceTo = 3.8 }).Json);
            // product 2660 (white, 5.00 EUR) in a shop that takes a fee of 50%: 7.50, as its search and cart show it
            int shop = Api.NewID();
            Api.Post("api/en/CustomersProductInfo", new { BasicProductInfo = new[] { new { CustomerID = shop, ProductID = 2660, Action = 1 } } });
            Api.Post("api/en/customerfee", new { CustomerID = shop, CustomerFeeRates = new[] { new { Percentage = 50.0, ProductPricePosition = 1 } } });
            // 7 to 8 contains the fee price of 7.50, and the slider minimum reports that price
            // rather than the base 5.00.
            Assert.AreEqual(7.5m, (decimal)Api.Post("api/en/searchcolors", new { CustomerID = shop, CurrencyID = 1, PriceFrom = 7, PriceTo = 8 }).Json.Single()["SliderMinPrice"]);
        }
    }
}
