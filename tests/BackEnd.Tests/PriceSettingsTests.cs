/*
 * NUnit tests that drive the back end's price-setting HTTP endpoints through the Api helper:
 * additional costs and their options, governmental costs, logo types, positions and maximum areas,
 * supplier print prices, percentage-rate tables and transportation handling cost prices. Each test
 * creates its own rows under ids from Api.NewID and names from NewName, so its counts and
 * duplicate checks only see its own data. Steps run in a fixed order, because later requests use
 * the id or name an earlier one produced. Nothing is cleaned up afterwards; deleted rows stay
 * visible when a list is asked for with includeDeleted.
 */
using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using NUnit.Framework;

namespace BackEnd.Tests
{
    /// <summary>
    /// The tests share no fields, so they can run in any order; each depends only on the rows it
    /// created itself.
    /// </summary>
    public class PriceSettingsTests
    {
        /// <summary>
        /// Appends the first 8 of the 32 hex digits of a GUID in "N" format, giving names like
        /// "Cost 3f2a9c1b". Because of this suffix, a run does not collide with names left behind
        /// by earlier runs when the server checks for names already taken.
        /// </summary>
        static string NewName(string prefix) => prefix + " " + Guid.NewGuid().ToString("N").Substring(0, 8);
        /// <summary>
        /// Builds one English translation entry for the request body. The tests pass Action 1 when
        /// creating, 2 when changing an existing translation, and 3 (on options) to drop an
        /// existing row, as the later assertions show.
        /// </summary>
        static object En(string property, string value, int action = 1) => new { LanguageID = 1, LanguageCode = "en", PropertyName = property, PropertyValue = value, Action = action };
        /// <summary>
        /// Some endpoints answer with a JSON string that ends in the new id, optionally followed by
        /// ")", so the pattern takes the digits anchored at the end: "... created (42)" gives 42
        /// and "... ID 17" gives 17. If no digits end the string, the group is empty and int.Parse
        /// throws FormatException, which fails the test.
        /// </summary>
        static int IdIn(Api.Answer answer) => int.Parse(Regex.Match((string)answer.Json, @"(\d+)\)?$").Groups[1].Value);

        /// <summary>
        /// Runs the whole life cycle of one additional cost; each step reads back what the step
        /// before it wrote.
        /// </summary>
        [Test]
        public void AProductAdditionalCostWithOptionsIsCreatedReadUpdatedPagedAndDeleted()
        {
            // The paging and list counts below assume that no other row uses this supplier id.
            int supplier = Api.NewID();
            string name = NewName("Cost");
            // Creates the cost together with one option in one request; the option carries its own
            // price and English name.
            var created = Api.Post("api/en/productadditionalcosts", new
            {
                SupplierID = supplier, Price = 12.5m, DefaultCurrencyID = 1, DefaultProductAdditionalCostTypeID = 1, DefaultIsOptionalForBuyer = true,
                Translations = new[] { En("AdditionalCostName", name) },
                ProductAdditionalCostOptions = new[] { new { Price = 2.5m, Action = 1, Translations = new[] { En("AdditionalCostOptionName", "Gift box") } } }
            });
            Assert.AreEqual(HttpStatusCode.OK, created.Status, created.Text);
            // This endpoint answers with a message whose trailing digits are the id, hence IdIn
            // rather than a plain cast.
            int id = IdIn(created);

            // translations=true is passed on the first read; the assertions here only use the
            // resolved Name fields.
            var read = Api.Get("api/en/productadditionalcosts/" + id + "?translations=true");
            Assert.AreEqual(HttpStatusCode.OK, read.Status, read.Text);
            Assert.AreEqual(name, (string)read.Json["Name"]);
            Assert.AreEqual(12.5m, (decimal)read.Json["Price"]);
            // The nested option list comes back with resolved names too, so the option created
            // above is at index 0.
            Assert.AreEqual("Gift box", (string)read.Json["ProductAdditionalCostOptions"][0]["Name"]);

            // The option's server-assigned id is needed so the update can name the row to remove.
            int option = (int)read.Json["ProductAdditionalCostOptions"][0]["ProductAdditionalCostOptionID"];
            // The option list mixes an existing row with Action 3 and a new row with Action 1;
            // after this, the Single() below shows that the old option is gone and only the new
            // one remains.
            var updated = Api.Post("api/en/productadditionalcosts/" + id, new
            {
                Price = 14m, DefaultCurrencyID = 1, DefaultProductAdditionalCostTypeID = 1, DefaultIsOptionalForBuyer = true,
                Translations = new[] { En("AdditionalCostName", name + " new", 2) },
                ProductAdditionalCostOptions = new object[] { new { ProductAdditionalCostOptionID = option, Action = 3 }, new { Price = 3m, Action = 1, Translations = new[] { En("AdditionalCostOptionName", "Wrapping") } } }
            });
            // The update answers with a fixed message string, not an id; the comparison is exact,
            // full stop included.
            Assert.AreEqual("Additional Cost successfully updated.", (string)updated.Json, updated.Text);
            read = Api.Get("api/en/productadditionalcosts/" + id);
            Assert.AreEqual(14m, (decimal)read.Json["Price"]);
            Assert.AreEqual(name + " new", (string)read.Json["Name"]);
            // Single() throws if zero or two options remain, so this line checks both the removal
            // and the addition.
            Assert.AreEqual("Wrapping", (string)read.Json["ProductAdditionalCostOptions"].Single()["Name"]);

            // A second cost for the same supplier gives the paging calls two rows to work with;
            // its response is not checked.
            Api.Post("api/en/productadditionalcosts", new { SupplierID = supplier, Price = 1m, Translations = new[] { En("AdditionalCostName", NewName("Cost")) } });
            // Two rows at one per page: the assertion expects page 2 to hold one item, so
            // pageIndex here counts from 1.
            var page = Api.Get("api/en/ProductAdditionalCostsWithPagination?supplierID=" + supplier + "&pageSize=1&pageIndex=2");
            Assert.AreEqual(HttpStatusCode.OK, page.Status, page.Text);
            // TotalItemsCount counts every matching row, not just the current page, so it stays 2
            // while ItemsCollection holds 1.
            Assert.AreEqual(2, (int)page.Json["TotalItemsCount"]);
            Assert.AreEqual(1, page.Json["ItemsCollection"].Count());
            Assert.AreEqual(2, Api.Get("api/en/productadditionalcosts?supplierID=" + supplier).Json.Count());
            // The search text has a space and is escaped into %20; exactly one match with the
            // updated name is expected, and it must be the first cost.
            Assert.AreEqual(id, (int)Api.Get("api/en/AutoCompleteAdditionCosts?name=" + Uri.EscapeDataString(name + " new") + "&supplierID=" + supplier).Json.Single()["ProductAdditionalCostID"]);

            // Delete answers with the bare text true rather than a JSON object.
            Assert.AreEqual("true", Api.Delete("api/en/productadditionalcosts/" + id).Text);
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Get("api/en/productadditionalcosts/" + id).Status);
            // The deleted cost still counts when includeDeleted=true, so the total stays 2: the
            // deletion hides the row but keeps it.
            Assert.AreEqual(2, Api.Get("api/en/productadditionalcosts?supplierID=" + supplier + "&includeDeleted=true").Json.Count());
        }

        /// <summary>
        /// Checks the validation rules on creation; only the first request and the one for another
        /// supplier are meant to succeed.
        /// </summary>
        [Test]
        public void ProductAdditionalCostsRefuseMissingNamesDuplicatesAndTwinOptions()
        {
            int supplier = Api.NewID();
            string name = NewName("Cost");
            Assert.AreEqual(HttpStatusCode.OK, Api.Post("api/en/productadditionalcosts", new { SupplierID = supplier, Price = 3m, Translations = new[] { En("AdditionalCostName", name) } }).Status);

            // A body with no Translations at all lacks the required name and is rejected.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/productadditionalcosts", new { SupplierID = supplier, Price = 4m }).Status);
            // A name made only of a space counts as missing, just like no name.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/productadditionalcosts", new { SupplierID = supplier, Price = 4m, Translations = new[] { En("AdditionalCostName", " ") } }).Status);

            // The same name for the same supplier is refused, and the response text says why.
            var sameName = Api.Post("api/en/productadditionalcosts", new { SupplierID = supplier, Price = 4m, Translations = new[] { En("AdditionalCostName", name) } });
            Assert.AreEqual(HttpStatusCode.BadRequest, sameName.Status);
            StringAssert.Contains("same Name", sameName.Text);
            // The same name under a fresh supplier is accepted, so names only need to be unique
            // within one supplier.
            Assert.AreEqual(HttpStatusCode.OK, Api.Post("api/en/productadditionalcosts", new { SupplierID = Api.NewID(), Price = 4m, Translations = new[] { En("AdditionalCostName", name) } }).Status);
            // A new name does not help when supplier and price match the first cost (3m), which
            // the server reports as a duplicate record.
            var sameCombination = Api.Post("api/en/productadditionalcosts", new { SupplierID = supplier, Price = 3m, Translations = new[] { En("AdditionalCostName", NewName("Cost")) } });
            Assert.AreEqual(HttpStatusCode.BadRequest, sameCombination.Status);
            StringAssert.Contains("duplicate record", sameCombination.Text);

            // Two options with the same English name in one request are refused, even though the
            // cost itself has a new name and price.
            var twins = Api.Post("api/en/productadditionalcosts", new
            {
                SupplierID = supplier, Price = 5m, Translations = new[] { En("AdditionalCostName", NewName("Cost")) },
                ProductAdditionalCostOptions = new[] { new { Action = 1, Translations = new[] { En("AdditionalCostOptionName", "Same") } }, new { Action = 1, Translations = new[] { En("AdditionalCostOptionName", "Same") } } }
            });
            Assert.AreEqual(HttpStatusCode.BadRequest, twins.Status);
            // Only the first cost of this supplier was saved, which shows that every rejected
            // request above left nothing behind.
            Assert.AreEqual(1, Api.Get("api/en/productadditionalcosts?supplierID=" + supplier).Json.Count());
        }

        /// <summary>
        /// Life cycle of a governmental cost: create with a country, read with its translations,
        /// update, list, delete.
        /// </summary>
        [Test]
        public void AProductGovernmentalCostIsCreatedReadUpdatedListedAndDeleted()
        {
            int supplier = Api.NewID();
            string name = NewName("Fee");
            var created = Api.Post("api/en/productgovernmentalcosts", new { SupplierID = supplier, Country = "DK", DefaultPrice = 7m, DefaultCurrencyID = 1, Translations = new[] { En("GovernmentalCostName", name) } });
            Assert.AreEqual(HttpStatusCode.OK, created.Status, created.Text);
            int id = IdIn(created);

            // With translations=true the answer includes the Translations array, here holding the
            // one English entry.
            var read = Api.Get("api/en/productgovernmentalcosts/" + id + "?translations=true");
            Assert.AreEqual(name, (string)read.Json["Name"], read.Text);
            Assert.AreEqual("DK", (string)read.Json["Country"]);
            Assert.AreEqual(1, read.Json["Translations"].Count());

            // The update sends the name with the default Action 1, but only country and price are
            // asserted afterwards.
            var updated = Api.Post("api/en/productgovernmentalcosts/" + id, new { Country = "SE", DefaultPrice = 8m, DefaultCurrencyID = 1, Translations = new[] { En("GovernmentalCostName", name) } });
            Assert.AreEqual("Governmental Cost successfully updated.", (string)updated.Json, updated.Text);
            // The list for this supplier must hold exactly this one row, so Single() also checks
            // that the update made no new row.
            var list = Api.Get("api/en/productgovernmentalcosts?supplierID=" + supplier).Json;
            Assert.AreEqual("SE", (string)list.Single()["Country"]);
            Assert.AreEqual(8m, (decimal)list.Single()["DefaultPrice"]);

            Assert.AreEqual("true", Api.Delete("api/en/productgovernmentalcosts/" + id).Text);
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Get("api/en/productgovernmentalcosts/" + id).Status);
        }

        /// <summary>
        /// Validation rules for governmental costs, mirroring the additional-cost rules with
        /// country in place of price.
        /// </summary>
        [Test]
        public void ProductGovernmentalCostsRefuseMissingNamesAndDuplicates()
        {
            int supplier = Api.NewID();
            string name = NewName("Fee");
            Api.Post("api/en/productgovernmentalcosts", new { SupplierID = supplier, Country = "DK", DefaultPrice = 7m, Translations = new[] { En("GovernmentalCostName", name) } });
            // No Translations means no name, so the request is refused.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/productgovernmentalcosts", new { SupplierID = supplier, Country = "DK" }).Status);
            // Same supplier, country and price as the first row, but a new name, is still reported
            // as a duplicate record.
            StringAssert.Contains("duplicate record", Api.Post("api/en/productgovernmentalcosts", new { SupplierID = supplier, Country = "DK", DefaultPrice = 7m, Translations = new[] { En("GovernmentalCostName", NewName("Fee")) } }).Text);
            // A new country but a name this supplier already uses is refused for the name.
            StringAssert.Contains("same Name", Api.Post("api/en/productgovernmentalcosts", new { SupplierID = supplier, Country = "NO", DefaultPrice = 7m, Translations = new[] { En("GovernmentalCostName", name) } }).Text);
            Assert.AreEqual(HttpStatusCode.OK, Api.Post("api/en/productgovernmentalcosts", new { SupplierID = Api.NewID(), Country = "NO", DefaultPrice = 7m, Translations = new[] { En("GovernmentalCostName", name) } }).Status);
            // Of all the posts for this supplier, only the first was stored.
            Assert.AreEqual(1, Api.Get("api/en/productgovernmentalcosts?supplierID=" + supplier).Json.Count());
        }

        /// <summary>
        /// Life cycle of a logo type with a name and a description translation, plus paging and
        /// name search.
        /// </summary>
        [Test]
        public void ALogoTypeIsCreatedReadUpdatedPagedFoundAndDeleted()
        {
            int supplier = Api.NewID();
            string name = NewName("Screen");
            var created = Api.Post("api/en/logotypes", new { SupplierID = supplier, Code = "SCR", Translations = new[] { En("LogoTypeName", name), En("LogoTypeDescription", "Screen print") } });
            Assert.AreEqual(HttpStatusCode.OK, created.Status, created.Text);
            // This endpoint answers with the bare id as JSON, so a direct cast works here where
            // the cost endpoints need IdIn.
            int id = (int)created.Json;

            var read = Api.Get("api/en/logotypes/" + id);
            Assert.AreEqual(name, (string)read.Json["Name"], read.Text);
            Assert.AreEqual("Screen print", (string)read.Json["Description"]);

            // The update answers with the text true and sends only Code and the changed name; the
            // description is not resent.
            Assert.AreEqual("true", Api.Post("api/en/logotypes/" + id, new { Code = "SC2", Translations = new[] { En("LogoTypeName", name + "x", 2) } }).Text);
            read = Api.Get("api/en/logotypes/" + id);
            Assert.AreEqual("SC2", (string)read.Json["Code"]);
            Assert.AreEqual(name + "x", (string)read.Json["Name"]);

            // A second logo type gives the paging call two rows under this supplier.
            Api.Post("api/en/logotypes", new { SupplierID = supplier, Code = "PAD", Translations = new[] { En("LogoTypeName", NewName("Pad")) } });
            // Page 1 at one per page must hold a single item while the total reports both rows.
            var page = Api.Get("api/en/LogoTypesWithPagination?supplierID=" + supplier + "&pageSize=1&pageIndex=1");
            Assert.AreEqual(2, (int)page.Json["TotalItemsCount"], page.Text);
            Assert.AreEqual(1, page.Json["ItemsCollection"].Count());
            // The search uses the old name, which is a prefix of the current name + "x"; the
            // single hit shows that partial names match.
            Assert.AreEqual(id, (int)Api.Get("api/en/AutoCompleteLogoTypes?name=" + Uri.EscapeDataString(name) + "&supplierID=" + supplier).Json.Single()["LogoTypeID"]);

            Assert.AreEqual("true", Api.Delete("api/en/logotypes/" + id).Text);
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Get("api/en/logotypes/" + id).Status);
            // After the delete, the default list holds one row while includeDeleted still shows
            // both.
            Assert.AreEqual(1, Api.Get("api/en/logotypes?supplierID=" + supplier).Json.Count());
            Assert.AreEqual(2, Api.Get("api/en/logotypes?supplierID=" + supplier + "&includeDeleted=true").Json.Count());
        }

        /// <summary>
        /// Each request lacks a usable English name, once with no translations and once with an
        /// empty string; both must fail.
        /// </summary>
        [Test]
        public void LogoTypesNeedAnEnglishName()
        {
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/logotypes", new { Code = "X" }).Status);
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/logotypes", new { Code = "X", Translations = new[] { En("LogoTypeName", "") } }).Status);
        }

        /// <summary>
        /// Life cycle of a logo position, whose only translated text is its description.
        /// </summary>
        [Test]
        public void ALogoPositionIsCreatedReadUpdatedPagedFoundAndDeleted()
        {
            int supplier = Api.NewID();
            string description = NewName("Front");
            var created = Api.Post("api/en/logopositions", new { SupplierID = supplier, Translations = new[] { En("LogoPositionDescription", description) } });
            Assert.AreEqual(HttpStatusCode.OK, created.Status, created.Text);
            int id = IdIn(created);
            Assert.AreEqual(description, (string)Api.Get("api/en/logopositions/" + id).Json["Description"]);

            // The update message here has no full stop, unlike the cost endpoints, and the
            // comparison is exact.
            Assert.AreEqual("Logo Position successfully updated", (string)Api.Post("api/en/logopositions/" + id, new { Translations = new[] { En("LogoPositionDescription", description + "b", 2) } }).Json);
            Assert.AreEqual(description + "b", (string)Api.Get("api/en/logopositions/" + id).Json["Description"]);

            Api.Post("api/en/logopositions", new { SupplierID = supplier, Translations = new[] { En("LogoPositionDescription", NewName("Back")) } });
            var page = Api.Get("api/en/LogoPositionsWithPagination?supplierID=" + supplier + "&pageSize=1&pageIndex=2");
            Assert.AreEqual(2, (int)page.Json["TotalItemsCount"], page.Text);
            Assert.AreEqual(1, page.Json["ItemsCollection"].Count());
            // As with logo types, the original description still finds the renamed position, so
            // the search matches partial text.
            Assert.AreEqual(id, (int)Api.Get("api/en/AutoCompleteLogoPositions?description=" + Uri.EscapeDataString(description) + "&supplierID=" + supplier).Json.Single()["LogoPositionID"]);

            Assert.AreEqual("true", Api.Delete("api/en/logopositions/" + id).Text);
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Get("api/en/logopositions/" + id).Status);
        }

        /// <summary>
        /// Positions posted without SupplierID share one scope, so duplicate descriptions are
        /// checked among them.
        /// </summary>
        [Test]
        public void LogoPositionsRefuseMissingDescriptionsTakenDescriptionsAndUnknownIDs()
        {
            string description = NewName("Sleeve");
            // No SupplierID is sent; the other requests in this test without one land in the same
            // scope.
            int id = IdIn(Api.Post("api/en/logopositions", new { Translations = new[] { En("LogoPositionDescription", description) } }));
            // A body with a supplier but no description translation is refused.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/logopositions", new { SupplierID = 1 }).Status);
            StringAssert.Contains("same Name", Api.Post("api/en/logopositions", new { Translations = new[] { En("LogoPositionDescription", description) } }).Text);
            Assert.AreEqual(HttpStatusCode.OK, Api.Post("api/en/logopositions", new { SupplierID = Api.NewID(), Translations = new[] { En("LogoPositionDescription", description) } }).Status);
            // A second position in the same scope, used to test a rename onto a description that
            // is already taken.
            int other = IdIn(Api.Post("api/en/logopositions", new { Translations = new[] { En("LogoPositionDescription", NewName("Sleeve")) } }));
            // Renaming onto a taken description is refused, just as creating with one is.
            StringAssert.Contains("same Name", Api.Post("api/en/logopositions/" + other, new { Translations = new[] { En("LogoPositionDescription", description, 2) } }).Text);
            // Adding 100000 to a freshly made id gives an id that the test expects to have no row,
            // so the update reports that it doesn't exist.
            StringAssert.Contains("doesn't exist", Api.Post("api/en/logopositions/" + (id + 100000), new { Translations = new[] { En("LogoPositionDescription", NewName("None"), 2) } }).Text);
        }

        /// <summary>
        /// Life cycle of a logo maximum area, which takes a plain Description rather than
        /// translations.
        /// </summary>
        [Test]
        public void ALogoMaxAreaIsCreatedReadUpdatedPagedFoundAndDeleted()
        {
            int supplier = Api.NewID();
            string description = NewName("Area");
            // Surface is sent alongside the sides (40.5 × 20 = 810); the server is not asked to
            // compute it.
            var created = Api.Post("api/en/logomaxareas", new { SupplierID = supplier, Width = 40.5, Height = 20, Surface = 810, Description = description });
            Assert.AreEqual(HttpStatusCode.OK, created.Status, created.Text);
            int id = IdIn(created);
            var read = Api.Get("api/en/logomaxareas/" + id);
            Assert.AreEqual(40.5, (double)read.Json["Width"], read.Text);
            Assert.AreEqual(description, (string)read.Json["Description"]);

            // The width changes to 50 and the surface to 50 × 20 = 1000; the message has no full
            // stop and is compared exactly.
            Assert.AreEqual("Logo Max Area successfully updated", (string)Api.Post("api/en/logomaxareas/" + id, new { Width = 50, Height = 20, Surface = 1000, Description = description }).Json);
            Assert.AreEqual(50.0, (double)Api.Get("api/en/logomaxareas/" + id).Json["Width"]);

            // A round area given by diameter instead of sides, sharing the supplier so paging has
            // two rows.
            Api.Post("api/en/logomaxareas", new { SupplierID = supplier, Diameter = 30, Surface = 700, Description = NewName("Round") });
            var page = Api.Get("api/en/LogoMaxAreasWithPagination?supplierID=" + supplier + "&pageSize=1&pageIndex=1");
            Assert.AreEqual(2, (int)page.Json["TotalItemsCount"], page.Text);
            Assert.AreEqual(1, page.Json["ItemsCollection"].Count());
            Assert.AreEqual(2, Api.Get("api/en/logomaxareas?supplierID=" + supplier).Json.Count());
            // The description search must return only the first area, not the round one.
            Assert.AreEqual(id, (int)Api.Get("api/en/AutoCompleteLogoMaxAreas?description=" + Uri.EscapeDataString(description) + "&supplierID=" + supplier).Json.Single()["LogoMaxAreaID"]);

            Assert.AreEqual("true", Api.Delete("api/en/logomaxareas/" + id).Text);
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Get("api/en/logomaxareas/" + id).Status);
        }

        /// <summary>
        /// Twins are judged by shape: a repeated diameter or a repeated width and height pair is
        /// refused, whether creating or updating.
        /// </summary>
        [Test]
        public void LogoMaxAreasRefuseTwinsByDiameterOrBySides()
        {
            int supplier = Api.NewID();
            Api.Post("api/en/logomaxareas", new { SupplierID = supplier, Diameter = 30, Surface = 700, Description = "Round" });
            Api.Post("api/en/logomaxareas", new { SupplierID = supplier, Width = 10, Height = 10, Surface = 100, Description = "Square" });
            // The refusal text names the clashing field, Diameter for round areas.
            StringAssert.Contains("Diameter", Api.Post("api/en/logomaxareas", new { SupplierID = supplier, Diameter = 30, Surface = 700, Description = "Round" }).Text);
            StringAssert.Contains("Width,Height", Api.Post("api/en/logomaxareas", new { SupplierID = supplier, Width = 10, Height = 10, Surface = 100, Description = "Square" }).Text);
            // A 20 × 10 area is new, so it is accepted and its id is kept for the update below.
            int id = IdIn(Api.Post("api/en/logomaxareas", new { SupplierID = supplier, Width = 20, Height = 10, Surface = 200, Description = "Wide" }));
            // Updating it to the 10 × 10 sides that the square already uses is refused.
            StringAssert.Contains("cannot be updated", Api.Post("api/en/logomaxareas/" + id, new { Width = 10, Height = 10, Surface = 100, Description = "Square" }).Text);
            // Round, Square and Wide are stored; the two refused twins are not.
            Assert.AreEqual(3, Api.Get("api/en/logomaxareas?supplierID=" + supplier).Json.Count());
        }

        /// <summary>
        /// Life cycle of a supplier print price, which is created by POST but updated by PUT, with
        /// the id in the body.
        /// </summary>
        [Test]
        public void ASupplierPrintPriceIsCreatedListedUpdatedAndDeleted()
        {
            int supplier = Api.NewID();
            string description = NewName("Print");
            var created = Api.Post("api/en/supplierprintprices", new { SupplierID = supplier, CurrencyID = 1, LogoTypeID = 3, NumberOfColors = 2, Price = 1.25m, SetupCost = 30m, Translations = new[] { En("PrintPriceDescription", description) } });
            // Creation answers only with true, so the id has to be read from the list afterwards.
            Assert.AreEqual("true", created.Text);

            // This list is paged in shape even without paging parameters, so items sit under
            // ItemsCollection.
            var list = Api.Get("api/en/supplierprintprices?SupplierID=" + supplier);
            Assert.AreEqual(HttpStatusCode.OK, list.Status, list.Text);
            Assert.AreEqual(1, (int)list.Json["TotalItemsCount"]);
            var price = list.Json["ItemsCollection"].Single();
            Assert.AreEqual(description, (string)price["Description"]);
            Assert.AreEqual(30m, (decimal)price["SetupCost"]);
            // The id comes from the only item of this fresh supplier.
            int id = (int)price["SupplierPrintPriceID"];

            // PUT carries the id in the body; the colour count moves from 2 to 4, and Action 2
            // edits the existing description.
            var updated = Api.Put("api/en/supplierprintprices", new { SupplierPrintPriceID = id, SupplierID = supplier, CurrencyID = 1, LogoTypeID = 3, NumberOfColors = 4, Price = 2m, Translations = new[] { En("PrintPriceDescription", description, 2) } });
            Assert.AreEqual("true", updated.Text);
            // The query filter is named NoOfColors, while the body field is NumberOfColors;
            // filtering on 4 finds the updated row.
            price = Api.Get("api/en/supplierprintprices?SupplierID=" + supplier + "&NoOfColors=4").Json["ItemsCollection"].Single();
            Assert.AreEqual(2m, (decimal)price["Price"]);

            Assert.AreEqual("true", Api.Delete("api/en/supplierprintprices/" + id).Text);
            // Here the deleted print price no longer counts in the default list.
            Assert.AreEqual(0, (int)Api.Get("api/en/supplierprintprices?SupplierID=" + supplier).Json["TotalItemsCount"]);
        }

        /// <summary>
        /// The print-price endpoints refuse ids in the wrong place and descriptions already taken.
        /// </summary>
        [Test]
        public void SupplierPrintPricesRefuseIDsWhereTheyDoNotBelongAndTakenDescriptions()
        {
            int supplier = Api.NewID();
            string description = NewName("Print");
            Api.Post("api/en/supplierprintprices", new { SupplierID = supplier, CurrencyID = 1, LogoTypeID = 3, NumberOfColors = 1, Price = 1m, Translations = new[] { En("PrintPriceDescription", description) } });
            // A create request that already carries SupplierPrintPriceID is refused.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/supplierprintprices", new { SupplierPrintPriceID = 5, SupplierID = supplier, CurrencyID = 1, LogoTypeID = 3, NumberOfColors = 1, Price = 1m }).Status);
            // An update without SupplierPrintPriceID is refused.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Put("api/en/supplierprintprices", new { SupplierID = supplier, CurrencyID = 1, LogoTypeID = 3, NumberOfColors = 1, Price = 1m }).Status);
            // Id 0 is refused on delete with BadRequest rather than NotFound.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Delete("api/en/supplierprintprices/0").Status);
            // Another colour count with the same description is still reported as Duplicate.
            StringAssert.Contains("Duplicate", Api.Post("api/en/supplierprintprices", new { SupplierID = supplier, CurrencyID = 1, LogoTypeID = 3, NumberOfColors = 2, Price = 1m, Translations = new[] { En("PrintPriceDescription", description) } }).Text);
            Assert.AreEqual(1, (int)Api.Get("api/en/supplierprintprices?SupplierID=" + supplier).Json["TotalItemsCount"]);
        }

        /// <summary>
        /// Supplier profit is versioned: a new post becomes the current rates and the old ones stay
        /// in the history.
        /// </summary>
        [Test]
        public void ANewSupplierProfitReplacesTheOldOneWhichStaysInTheHistory()
        {
            int supplier = Api.NewID(), customer = Api.NewID();
            Assert.AreEqual("true", Api.Post("api/en/supplierprofit", new { SupplierID = supplier, CustomerID = customer, SupplierProfitRates = new[] { new { Percentage = 10.5, ProductPricePosition = 1 }, new { Percentage = 8.0, ProductPricePosition = 2 } } }).Text);
            var current = Api.Get("api/en/supplierprofit/" + supplier + "?customerID=" + customer);
            Assert.AreEqual(HttpStatusCode.OK, current.Status, current.Text);
            // The rates come back in position order; NUnit compares the arrays element by element,
            // so the order matters.
            Assert.AreEqual(new[] { 10.5, 8.0 }, current.Json.Single()["SupplierProfitRates"].Select(r => (double)r["Percentage"]).ToArray());

            // Spaces the two posts more than a second apart, so the two versions carry different
            // times even at one-second resolution.
            Thread.Sleep(1100);
            Api.Post("api/en/supplierprofit", new { SupplierID = supplier, CustomerID = customer, SupplierProfitRates = new[] { new { Percentage = 12.0, ProductPricePosition = 1 } } });
            Assert.AreEqual(12.0, (double)Api.Get("api/en/supplierprofit/" + supplier + "?customerID=" + customer).Json.Single()["SupplierProfitRates"].Single()["Percentage"]);
            // history=true returns both versions, the replaced one and the current one.
            Assert.AreEqual(2, Api.Get("api/en/supplierprofit/" + supplier + "?customerID=" + customer + "&history=true").Json.Count());
            // A date a year back falls before both versions were made, so nothing was in force
            // then.
            Assert.IsEmpty(Api.Get("api/en/supplierprofit/" + supplier + "?customerID=" + customer + "&date=" + DateTime.UtcNow.AddYears(-1).ToString("yyyy-MM-dd")).Json);
        }

        /// <summary>
        /// The same rate-list rules are checked on three endpoints: rates must be present, start at
        /// position 1, have no gaps and no repeated positions.
        /// </summary>
        [Test]
        public void RatesMustBeGivenStartAtPositionOneAndHaveNoGapsOrTwins()
        {
            int supplier = Api.NewID(), customer = Api.NewID();
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/supplierprofit", new { SupplierID = supplier, CustomerID = customer }).Status);
            StringAssert.Contains("start with ProductPricePosition = 1", Api.Post("api/en/supplierprofit", new { SupplierID = supplier, CustomerID = customer, SupplierProfitRates = new[] { new { Percentage = 1.0, ProductPricePosition = 2 } } }).Text);
            // Positions 1 and 3 leave position 2 missing, which is reported as gaps.
            StringAssert.Contains("gaps", Api.Post("api/en/evrafencommission", new { CustomerID = customer, EvraFenCommissionRates = new[] { new { Percentage = 1.0, ProductPricePosition = 1 }, new { Percentage = 1.0, ProductPricePosition = 3 } } }).Text);
            // Two rates at position 1 are reported as Double rates.
            StringAssert.Contains("Double rates", Api.Post("api/en/customerfee", new { CustomerID = customer, CustomerFeeRates = new[] { new { Percentage = 1.0, ProductPricePosition = 1 }, new { Percentage = 2.0, ProductPricePosition = 1 } } }).Text);
            // None of the refused posts was stored, so even the history is empty on all three
            // endpoints.
            Assert.IsEmpty(Api.Get("api/en/supplierprofit/" + supplier + "?customerID=" + customer + "&history=true").Json);
            Assert.IsEmpty(Api.Get("api/en/evrafencommission?customerID=" + customer + "&history=true").Json);
            Assert.IsEmpty(Api.Get("api/en/customerfee/" + customer + "?history=true").Json);
        }

        /// <summary>
        /// One commission is created for a fresh customer and read back by customer id.
        /// </summary>
        [Test]
        public void AnEvraFenCommissionIsCreatedAndReadForItsCustomer()
        {
            int customer = Api.NewID();
            Assert.AreEqual("true", Api.Post("api/en/evrafencommission", new { CustomerID = customer, EvraFenCommissionRates = new[] { new { Percentage = 5.0, ProductPricePosition = 1 }, new { Percentage = 4.0, ProductPricePosition = 2 } } }).Text);
            var read = Api.Get("api/en/evrafencommission?customerID=" + customer);
            Assert.AreEqual(HttpStatusCode.OK, read.Status, read.Text);
            var commission = read.Json.Single();
            Assert.AreEqual(customer, (int)commission["CustomerID"]);
            // The positions come back as 1 then 2, in the order they were sent.
            Assert.AreEqual(new[] { 1, 2 }, commission["EvraFenCommissionRates"].Select(r => (int)r["ProductPricePosition"]).ToArray());
        }

        /// <summary>
        /// The same customer holds separate fee rows for itself and for a child customer.
        /// </summary>
        [Test]
        public void CustomerFeesAreKeptApartPerChildCustomer()
        {
            int customer = Api.NewID(), child = Api.NewID();
            Assert.AreEqual("true", Api.Post("api/en/customerfee", new { CustomerID = customer, CustomerFeeRates = new[] { new { Percentage = 3.0, ProductPricePosition = 1 } } }).Text);
            // A fee with ChildCustomerID set is stored beside the customer's own fee, not in place
            // of it.
            Assert.AreEqual("true", Api.Post("api/en/customerfee", new { CustomerID = customer, ChildCustomerID = child, CustomerFeeRates = new[] { new { Percentage = 6.0, ProductPricePosition = 1 } } }).Text);

            var own = Api.Get("api/en/customerfee/" + customer);
            Assert.AreEqual(HttpStatusCode.OK, own.Status, own.Text);
            Assert.AreEqual(3.0, (double)own.Json.Single()["CustomerFeeRates"].Single()["Percentage"]);
            // The child's fee is read from a path that adds the child id after the customer id.
            var forChild = Api.Get("api/en/customerfee/" + customer + "/" + child).Json.Single();
            Assert.AreEqual(child, (int)forChild["ChildCustomerID"]);
            Assert.AreEqual(6.0, (double)forChild["CustomerFeeRates"].Single()["Percentage"]);
        }

        /// <summary>
        /// Transportation handling prices are versioned per customer, like the rate tables.
        /// </summary>
        [Test]
        public void TransportationHandlingCostPricesAreCreatedAndReadWithTheirHistory()
        {
            int customer = Api.NewID();
            Assert.AreEqual("true", Api.Post("api/en/transportationhandlingcostprices", new { CustomerID = customer, PricePerOrderItem = 5.5m, MinimumPricePerSuborder = 20m, CurrencyID = 2 }).Text);
            var read = Api.Get("api/en/transportationhandlingcostprices?customerID=" + customer);
            Assert.AreEqual(HttpStatusCode.OK, read.Status, read.Text);
            var price = read.Json.Single();
            Assert.AreEqual(5.5m, (decimal)price["PricePerOrderItem"]);
            // The read adds the currency code for the given CurrencyID; for id 2 the test expects
            // DKK.
            Assert.AreEqual("DKK", (string)price["CurrencyCode"]);

            // Keeps the two versions more than a second apart, as in the supplier profit test.
            Thread.Sleep(1100);
            Api.Post("api/en/transportationhandlingcostprices", new { CustomerID = customer, PricePerOrderItem = 6m, MinimumPricePerSuborder = 20m, CurrencyID = 2 });
            Assert.AreEqual(6m, (decimal)Api.Get("api/en/transportationhandlingcostprices?customerID=" + customer + "&currencyID=2").Json.Single()["PricePerOrderItem"]);
            var history = Api.Get("api/en/transportationhandlingcostprices?customerID=" + customer + "&history=true").Json;
            Assert.AreEqual(2, history.Count());
            // Every version, the current one included, carries a date in ValidTo rather than null.
            Assert.IsTrue(history.All(h => h["ValidTo"].Type == Newtonsoft.Json.Linq.JTokenType.Date));
        }

        /// <summary>
        /// A failed post must not close the price that is currently in force.
        /// </summary>
        [Test]
        public void AFailedTransportationHandlingCostPriceLeavesTheCurrentOneInForce()
        {
            int customer = Api.NewID();
            Api.Post("api/en/transportationhandlingcostprices", new { CustomerID = customer, PricePerOrderItem = 4.5m, MinimumPricePerSuborder = 15m, CurrencyID = 1 });
            // Leaving out PricePerOrderItem makes the endpoint answer with the text false rather
            // than an error status.
            Assert.AreEqual("false", Api.Post("api/en/transportationhandlingcostprices", new { CustomerID = customer, MinimumPricePerSuborder = 15m, CurrencyID = 1 }).Text);
            Assert.AreEqual(4.5m, (decimal)Api.Get("api/en/transportationhandlingcostprices?customerID=" + customer + "&currencyID=1").Json.Single()["PricePerOrderItem"]);
        }
    }
}
