/*
 * Exercises the back end's reference-data endpoints over HTTP: currencies, exchange rates,
 * countries and postal codes, VAT rates and VAT calculation, themes, translations, social medias,
 * footer links, billboard ads, folders, change history, news subscriptions, product units, brands,
 * additional cost types and supplier print techniques. Each NUnit test sends requests through the
 * Api helper and checks the reply's Status, its raw Text or its parsed Json. The language segment
 * of a route (en, da or all) decides which names come back. Tests that write data key it to an id
 * from Api.NewID or a name from UniqueName, and their counts and Single lookups assume nothing
 * else shares that key. Several assertions also depend on seeded rows, such as currency ids 1 to
 * 4, the Blue and Green themes, products 1 and 2 and two stored exchange-rate lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using NUnit.Framework;

namespace BackEnd.Tests
{
    /// <summary>
    /// The tests do not depend on each other's data: the only values shared between tests are
    /// seeded reference rows.
    /// </summary>
    public class ReferenceTests
    {
        /// <summary>
        /// Appends a space and the first 8 of the 32 hex digits of a new GUID ("N" format has no
        /// hyphens) to the prefix. Names therefore differ between runs, so a create-twice test does
        /// not collide with a row left by an earlier run.
        /// </summary>
        static string UniqueName(string prefix) => prefix + " " + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Shapes one translation entry the way the footer link and product unit endpoints read it.
        /// Creation calls here keep the default action 1, and every call that changes an existing
        /// value passes action 2.
        /// </summary>
        static object Translation(string property, string value, string language = "en", int action = 1) =>
            new { LanguageCode = language, PropertyName = property, PropertyValue = value, Action = action };

        /// <summary>
        /// Passing the response Text as the assertion message puts the body in the failure output
        /// when a status check fails; the same pattern is used throughout.
        /// </summary>
        [Test]
        public void CurrenciesAreListedAndACustomersAllowedCurrenciesAreSaved()
        {
            // The da route must give the Danish currency name. Single also fails the test if DKK
            // is missing or appears more than once.
            var danish = Api.Get("api/da/currencies");
            Assert.AreEqual(HttpStatusCode.OK, danish.Status, danish.Text);
            Assert.AreEqual("Danske kroner", (string)danish.Json.Single(c => (string)c["Code"] == "DKK")["Name"]);
            // Id 1 must be EUR. The posts below also assume ids 2, 3 and 4 map to DKK, USD and
            // SEK, because the read-backs check those codes.
            Assert.AreEqual("EUR", (string)Api.Get("api/en/currencies/1").Json["Code"]);

            // Saves three settings for a fresh customer in one request: DKK and EUR allowed, USD
            // stored but not allowed, and EUR flagged as default. The reply body is the bare JSON
            // literal true.
            int customer = Api.NewID();
            var saved = Api.Post("api/en/currencies/customer/" + customer, new object[] {
                new { CurrencyID = 2, CurrencyName = "Danish krone", isAllowedOnWebshop = true },
                new { CurrencyID = 1, CurrencyName = "Euro", isAllowedOnWebshop = true, IsDefault = true },
                new { CurrencyID = 3, CurrencyName = "US dollar", isAllowedOnWebshop = false } });
            Assert.AreEqual("true", saved.Text, saved.Text);

            // The read-back is keyed by CurrencyCode, not by the posted CurrencyID, so it checks
            // that each saved id was matched to its currency.
            var allowed = Api.Get("api/en/currencies/customer/" + customer).Json;
            Assert.IsTrue((bool)allowed.Single(c => (string)c["CurrencyCode"] == "EUR")["IsDefault"]);
            Assert.IsTrue((bool)allowed.Single(c => (string)c["CurrencyCode"] == "DKK")["isAllowedOnWebshop"]);
            Assert.IsFalse((bool)allowed.Single(c => (string)c["CurrencyCode"] == "USD")["isAllowedOnWebshop"]);
            // Filtering the plain list by customerID keeps only allowed currencies. USD is dropped
            // because its isAllowedOnWebshop is false, and EUR comes before DKK even though DKK
            // was posted first.
            CollectionAssert.AreEqual(new[] { "EUR", "DKK" }, Api.Get("api/en/currencies?customerID=" + customer).Json.Select(c => (string)c["Code"]));
            // a shop made by the customers route with its default currency
            int shop = (int)Api.Post("api/en/customers", new { Name = "Krona shop " + customer, DomainName = "kronashop" + customer, DefaultCurrencyID = 4, Currencies = new[] { new { CurrencyID = 2 }, new { CurrencyID = 4 } } }).Json;
            // The customer created above, with DefaultCurrencyID 4, must end up with SEK as its
            // one default currency. Creating a customer therefore also writes its currency rows,
            // and the int cast of that post's reply is the new customer's id.
            Assert.AreEqual("SEK", (string)Api.Get("api/en/currencies/customer/" + shop).Json.Single(c => (bool)c["IsDefault"])["CurrencyCode"]);

            // The all route returns every currency together with its translation rows.
            var all = Api.Get("api/all/currencies/getall");
            Assert.AreEqual(HttpStatusCode.OK, all.Status, all.Text);
            // DKK must have exactly two translations, and the first must be tagged with the object
            // type Currencies.
            Assert.AreEqual("Currencies", (string)all.Json.Single(c => (string)c["Code"] == "DKK")["Translations"][0]["ObjectType"]);
            Assert.AreEqual(2, all.Json.Single(c => (string)c["Code"] == "DKK")["Translations"].Count());
        }

        [Test]
        public void CurrenciesAreNarrowedToACountryAndAnUnknownOneIsNotFound()
        {
            // countryCode narrows the list to the currencies used in that country; for DE that is
            // EUR alone.
            CollectionAssert.AreEqual(new[] { "EUR" }, Api.Get("api/en/currencies?countryCode=DE").Json.Select(c => (string)c["Code"]));
            // An id with no currency gives 404, not an empty or null body.
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Get("api/en/currencies/987654").Status);
        }

        [Test]
        public void ExchangeRatesAreTheCurrentListUnlessHistoryOrADateIsAsked()
        {
            // With no parameters only the current rate list comes back. It is a single entry whose
            // CurrencyExchangeRates holds one rate per currency.
            var current = Api.Get("api/en/exchangerates");
            Assert.AreEqual(HttpStatusCode.OK, current.Status, current.Text);
            Assert.AreEqual(1, current.Json.Count());
            Assert.AreEqual(7.46m, (decimal)current.Json[0]["CurrencyExchangeRates"].Single(r => (string)r["CurrencyCode"] == "EUR")["ExchangeRate"]);

            // history=true returns both stored lists. A date picks one list, and in that list EUR
            // is 7.45 instead of the current 7.46.
            Assert.AreEqual(2, Api.Get("api/en/exchangerates?history=true").Json.Count());
            var old = Api.Get("api/en/exchangerates?date=2022-06-01").Json.Single();
            Assert.AreEqual(7.45m, (decimal)old["CurrencyExchangeRates"].Single(r => (string)r["CurrencyCode"] == "EUR")["ExchangeRate"]);
        }

        [Test]
        public void CountriesAreListedInTheRoutesLanguage()
        {
            // Country names follow the route language, so DK reads as Danmark on the da route.
            var countries = Api.Get("api/da/countries");
            Assert.AreEqual(HttpStatusCode.OK, countries.Status, countries.Text);
            Assert.AreEqual("Danmark", (string)countries.Json.Single(c => (string)c["Alpha2Code"] == "DK")["Name"]);
            // X1 is left out of the plain country list; the export below marks it isCountry false.
            Assert.IsFalse(countries.Json.Any(c => (string)c["Alpha2Code"] == "X1"));

            // transportationOriginCountries=true switches the list to origin entries. X1 appears
            // under its transport name, and an ordinary country such as DE is absent.
            var origins = Api.Get("api/en/countries?transportationOriginCountries=true").Json;
            Assert.AreEqual("China to DK transport incl.", (string)origins.Single(c => (string)c["Alpha2Code"] == "X1")["Name"]);
            Assert.IsFalse(origins.Any(c => (string)c["Alpha2Code"] == "DE"));

            // Like the currency export: every country, including X1, comes with its translation
            // rows. DK must have two, the first tagged Countries.
            var export = Api.Get("api/all/countries/getall");
            Assert.AreEqual(HttpStatusCode.OK, export.Status, export.Text);
            Assert.IsFalse((bool)export.Json.Single(c => (string)c["Alpha2Code"] == "X1")["isCountry"]);
            Assert.AreEqual("Countries", (string)export.Json.Single(c => (string)c["Alpha2Code"] == "DK")["Translations"][0]["ObjectType"]);
            Assert.AreEqual(2, export.Json.Single(c => (string)c["Alpha2Code"] == "DK")["Translations"].Count());
        }

        [Test]
        public void PostalCodesAreCheckedAgainstTheCountrysPattern()
        {
            // The route carries the country code and then the postal code. The four-digit 2100
            // matches the DK pattern.
            var valid = Api.Get("api/Countries/GetPostalRegex/DK/2100");
            Assert.AreEqual(HttpStatusCode.OK, valid.Status, valid.Text);
            Assert.IsTrue((bool)valid.Json["ValidPostalRegex"]);

            // Five digits fail, and PostalValidMessage carries the expected format NNNN for
            // display.
            var invalid = Api.Get("api/Countries/GetPostalRegex/DK/21000").Json;
            Assert.IsFalse((bool)invalid["ValidPostalRegex"]);
            Assert.AreEqual("NNNN", (string)invalid["PostalValidMessage"]);

            // PL is reported invalid with an empty message, so a country is not passed by default.
            var noPattern = Api.Get("api/Countries/GetPostalRegex/PL/00-950").Json;
            Assert.IsFalse((bool)noPattern["ValidPostalRegex"]);
            Assert.AreEqual("", (string)noPattern["PostalValidMessage"]);
        }

        [Test]
        public void AVATRateIsCreatedAndApplied()
        {
            // The code is sent in lower case and read back with FR, so either the save upper-cases
            // it or the lookup ignores case. The create reply is the bare literal true.
            var created = Api.Post("api/en/vatrates", new { CountryAlpha2Code = "fr", Percentage = 20 });
            Assert.AreEqual("true", created.Text, created.Text);
            // Single requires exactly one current FR rate, even if earlier runs saved FR rates
            // too. The reply also carries the country's English name.
            var rate = Api.Get("api/en/vatrates?countryCode=FR").Json.Single();
            Assert.AreEqual(20, (double)rate["Percentage"]);
            Assert.AreEqual("France", (string)rate["CountryName"]);

            // With 20 percent stored, VAT on 100 is 100 × 0.20 = 20 and the total is 100 + 20 =
            // 120.
            var vat = Api.Post("api/en/vat", new { CustomerCountry = "FR", DeliveryCountry = "FR", Amount = 100 });
            Assert.AreEqual(HttpStatusCode.OK, vat.Status, vat.Text);
            Assert.AreEqual(20m, (decimal)vat.Json["VATAmount"]);
            Assert.AreEqual(120m, (decimal)vat.Json["TotalAmount"]);
        }

        [Test]
        public void ANewVATRateReplacesTheCurrentOneAndTheOldStaysInTheHistory()
        {
            // Two saves in a row for GB: 17.5 and then 20.
            Api.Post("api/en/vatrates", new { CountryAlpha2Code = "GB", Percentage = 17.5 });
            Api.Post("api/en/vatrates", new { CountryAlpha2Code = "GB", Percentage = 20 });
            // Only the newest save counts as current, so the current list holds one GB rate, 20.
            Assert.AreEqual(20, (double)Api.Get("api/en/vatrates?countryCode=GB").Json.Single()["Percentage"]);
            // History keeps every GB rate in save order. Only the last two are compared because
            // earlier runs may have left older GB rows, and Skip(Count - 2) drops those.
            var history = Api.Get("api/en/vatrates?countryCode=GB&history=true").Json.Select(r => (double)r["Percentage"]).ToList();
            CollectionAssert.AreEqual(new[] { 17.5, 20 }, history.Skip(history.Count - 2));
        }

        [Test]
        public void VATDependsOnTheDateAndTheDeliveryCountry()
        {
            // Date chooses the rate valid then, so DE gives 16 for 2005 and 19 without a date. The
            // da route names the VAT country in Danish.
            Assert.AreEqual(16, (double)Api.Post("api/da/vat", new { CustomerCountry = "DE", DeliveryCountry = "DE", Date = "2005-01-01" }).Json["VATPercentage"]);
            var today = Api.Post("api/da/vat", new { CustomerCountry = "DE", DeliveryCountry = "DE" }).Json;
            Assert.AreEqual(19, (double)today["VATPercentage"]);
            Assert.AreEqual("Tyskland", (string)today["VATCountry"]);

            // A DE customer with delivery to DK is charged 0 percent, so the total stays equal to
            // the amount, 50.
            var abroad = Api.Post("api/en/vat", new { CustomerCountry = "DE", DeliveryCountry = "DK", Amount = 50 }).Json;
            Assert.AreEqual(0, (double)abroad["VATPercentage"]);
            Assert.AreEqual(50m, (decimal)abroad["TotalAmount"]);

            // An unknown country surfaces as a 500, not a 400 or 404.
            Assert.AreEqual(HttpStatusCode.InternalServerError, Api.Post("api/en/vat", new { CustomerCountry = "QQ", DeliveryCountry = "QQ" }).Status);
        }

        [Test]
        public void ThemesAreListed()
        {
            var themes = Api.Get("api/en/themes");
            Assert.AreEqual(HttpStatusCode.OK, themes.Status, themes.Text);
            // IsSubsetOf lets the list hold other themes besides Blue and Green.
            CollectionAssert.IsSubsetOf(new[] { "Blue", "Green" }, themes.Json.Select(t => (string)t["Name"]));
        }

        [Test]
        public void DefaultTranslationsAreAnEmptyOnePerLanguageAndPropertyOfAnObjectType()
        {
            // For an object type the endpoint returns template rows: at least one for en and one
            // for da, all for the ProductUnitName property.
            var translations = Api.Get("api/en/translations?objectType=ProductUnits");
            Assert.AreEqual(HttpStatusCode.OK, translations.Status, translations.Text);
            CollectionAssert.IsSubsetOf(new[] { "en", "da" }, translations.Json.Select(t => (string)t["LanguageCode"]).ToArray());
            // Each template row has an empty value. TranslationID is compared by token type
            // because the JSON carries an explicit null value rather than leaving the field out.
            Assert.IsTrue(translations.Json.All(t => (string)t["PropertyName"] == "ProductUnitName" && (string)t["PropertyValue"] == "" && t["TranslationID"].Type == JTokenType.Null));

            // Without objectType the body is the JSON literal null, not an empty array.
            Assert.AreEqual("null", Api.Get("api/en/translations").Text);
        }

        [Test]
        public void SocialMediasHideTheDeletedOnesUnlessAskedFor()
        {
            // Deleted entries, Google+ in the seeded data, are hidden by default.
            var medias = Api.Get("api/en/socialmedias");
            Assert.AreEqual(HttpStatusCode.OK, medias.Status, medias.Text);
            Assert.IsTrue(medias.Json.Any(m => (string)m["Name"] == "Facebook"));
            Assert.IsFalse(medias.Json.Any(m => (string)m["Name"] == "Google+"));
            // Adding deleted=true brings the hidden ones back.
            Assert.IsTrue(Api.Get("api/en/socialmedias?deleted=true").Json.Any(m => (string)m["Name"] == "Google+"));
        }

        /// <summary>
        /// Fetches the customer's footer links as a page object. query is appended after
        /// customerID, so it must start with an ampersand or be empty.
        /// </summary>
        static JToken FooterLinks(int customer, string query = "") =>
            Api.Get("api/en/footerlinks?customerID=" + customer + query).Json;

        [Test]
        public void AFooterLinkIsCreatedUpdatedPagedAndDeleted()
        {
            int customer = Api.NewID();
            // A successful create returns a quoted JSON string, not a boolean.
            var created = Api.Post("api/en/footerlinks", new { CustomerID = customer, Translations = new[] { Translation("FooterLinkDescription", "About"), Translation("FooterLinkURL", "http://about") } });
            Assert.AreEqual("\"FooterLink successfully created\"", created.Text, created.Text);
            // The second link gives the paging check below two items to split.
            Api.Post("api/en/footerlinks", new { CustomerID = customer, Translations = new[] { Translation("FooterLinkDescription", "Terms"), Translation("FooterLinkURL", "http://terms") } });

            // translations=true adds each link's translation rows. Description and URL are filled
            // from the posted FooterLinkDescription and FooterLinkURL values.
            var links = FooterLinks(customer, "&translations=true");
            Assert.AreEqual(2, (int)links["TotalItemsCount"]);
            var about = links["ItemsCollection"].Single(l => (string)l["Description"] == "About");
            Assert.AreEqual("http://about", (string)about["URL"]);
            Assert.AreEqual(2, about["Translations"].Count());
            int id = (int)about["FooterLinkID"];

            // Sending an existing FooterLinkID makes the post an update instead of a create. Both
            // values use action 2, and the reply switches to the updated message.
            var updated = Api.Post("api/en/footerlinks", new { FooterLinkID = id, CustomerID = customer, Translations = new[] { Translation("FooterLinkDescription", "About us", action: 2), Translation("FooterLinkURL", "http://about-us", action: 2) } });
            Assert.AreEqual("\"FooterLink successfully updated\"", updated.Text, updated.Text);
            Assert.AreEqual("http://about-us", (string)FooterLinks(customer, "&footerLinkID=" + id)["ItemsCollection"].Single()["URL"]);

            // pageIndex counts from 1. With pageSize 1, page 2 holds the second link, Terms, while
            // TotalItemsCount still reports both.
            var page = FooterLinks(customer, "&pageSize=1&pageIndex=2");
            Assert.AreEqual(2, (int)page["TotalItemsCount"]);
            Assert.AreEqual("Terms", (string)page["ItemsCollection"].Single()["Description"]);

            // Delete returns true when the link existed, and only Terms is left in the list.
            Assert.AreEqual("true", Api.Delete("api/en/FooterLink/" + id).Text);
            Assert.AreEqual(new[] { "Terms" }, FooterLinks(customer)["ItemsCollection"].Select(l => (string)l["Description"]).ToArray());
            // Deleting the same id again returns false instead of an error status.
            Assert.AreEqual("false", Api.Delete("api/en/FooterLink/" + id).Text);
        }

        [Test]
        public void AFooterLinkNeedsAnEnglishDescriptionAndURL()
        {
            int customer = Api.NewID();
            // Three rejected posts, each with 400: no translations at all, a description that is a
            // single space (so whitespace counts as blank), and an empty URL.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/footerlinks", new { CustomerID = customer }).Status);
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/footerlinks", new { CustomerID = customer, Translations = new[] { Translation("FooterLinkDescription", " "), Translation("FooterLinkURL", "http://x") } }).Status);
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/footerlinks", new { CustomerID = customer, Translations = new[] { Translation("FooterLinkDescription", "x"), Translation("FooterLinkURL", "") } }).Status);
            // None of the rejected posts leaves a row behind.
            Assert.AreEqual(0, (int)FooterLinks(customer)["TotalItemsCount"]);
        }

        [Test]
        public void FooterLinksChangePositionOnlyToAnotherExistingPosition()
        {
            int customer = Api.NewID();
            // The links take positions 1, 2 and 3 in creation order, as the listing after the move
            // shows.
            foreach (var name in new[] { "One", "Two", "Three" })
                Api.Post("api/en/footerlinks", new { CustomerID = customer, Translations = new[] { Translation("FooterLinkDescription", name), Translation("FooterLinkURL", "http://" + name) } });

            // Moving position 3 to 1 shifts the others down by one, so One, Two, Three becomes
            // Three, One, Two.
            var moved = Api.Put("api/en/FooterLink/changePosition", new { CustomerID = customer, CurrentPosition = 3, DesiredPosition = 1 });
            Assert.AreEqual("\"Position changed successfully.\"", moved.Text, moved.Text);
            CollectionAssert.AreEqual(new[] { "Three", "One", "Two" }, FooterLinks(customer)["ItemsCollection"].Select(l => (string)l["Description"]));

            // Moving to the same position is refused with 400.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Put("api/en/FooterLink/changePosition", new { CustomerID = customer, CurrentPosition = 2, DesiredPosition = 2 }).Status);
            // Moving to a position that does not exist (9 when there are 3) is also refused with
            // 400.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Put("api/en/FooterLink/changePosition", new { CustomerID = customer, CurrentPosition = 1, DesiredPosition = 9 }).Status);
        }

        /// <summary>
        /// Finds a customer's billboard ads by reading ids 1 through 60 one at a time, so any ad
        /// outside that id range is not seen. Results are sorted by Position, which makes the index
        /// checks below follow position order rather than id order.
        /// </summary>
        static List<JToken> BillboardAdsOf(int customer)
        {
            var ads = new List<JToken>();
            for (int id = 1; id <= 60; id++)
            {
                var ad = Api.Get("api/en/billboard/" + id).Json;
                // A missing id comes back as JSON null, so the type check skips it. The nullable
                // cast lets an object without CreatedByCustomerID compare as not equal instead of
                // throwing.
                if (ad != null && ad.Type == JTokenType.Object && (int?)ad["CreatedByCustomerID"] == customer)
                    ads.Add(ad);
            }
            return ads.OrderBy(a => (int)a["Position"]).ToList();
        }

        [Test]
        public void BillboardAdsAreAddedUpdatedMovedAndDeleted()
        {
            int customer = Api.NewID();
            // Adds two ads for the customer in one request. The second has an empty URL and
            // LanguageID 2, and the endpoint answers 204 with no body.
            var added = Api.Post("api/en/billboard/add/" + customer, new[] {
                new { ImageName = "first.png", AdURL = "http://first", VisibleOnEvraFen = true, LanguageID = 1 },
                new { ImageName = "second.png", AdURL = "", VisibleOnEvraFen = false, LanguageID = 2 } });
            Assert.AreEqual(HttpStatusCode.NoContent, added.Status, added.Text);
            // The ads take positions in posted order, so sorting by Position gives first.png and
            // then second.png.
            var ads = BillboardAdsOf(customer);
            CollectionAssert.AreEqual(new[] { "first.png", "second.png" }, ads.Select(a => (string)a["ImageName"]));
            // LanguageID 2 reads back as the code da.
            Assert.AreEqual("da", (string)ads[1]["LanguageCode"]);
            int first = (int)ads[0]["BillboardAdID"], second = (int)ads[1]["BillboardAdID"];

            // Posting to an ad's id updates it in place, including VisibleOnEvraFen, and returns
            // true.
            Assert.AreEqual("true", Api.Post("api/en/billboard/" + first, new { ImageName = "new.png", AdURL = "http://new", VisibleOnEvraFen = false, LanguageID = 2 }).Text);
            var ad = Api.Get("api/en/billboard/" + first).Json;
            Assert.AreEqual("new.png", (string)ad["ImageName"]);
            Assert.IsFalse((bool)ad["VisibleOnEvraFen"]);

            // Moving position 1 to 2 swaps the two ads, so the first one now sits at 2.
            var moved = Api.Put("api/en/billboard/changePosition", new { CreatedByCustomerID = customer, CurrentPosition = 1, DesiredPosition = 2 });
            Assert.AreEqual("\"Position changed successfully.\"", moved.Text, moved.Text);
            Assert.AreEqual(2, (int)Api.Get("api/en/billboard/" + first).Json["Position"]);

            // Once the second ad is deleted, reading it gives the literal null rather than 404.
            Assert.AreEqual("true", Api.Delete("api/en/billboard/" + second).Text);
            Assert.AreEqual("null", Api.Get("api/en/billboard/" + second).Text);
            // The remaining ad moves up to position 1, so positions stay continuous after a
            // delete. A repeat delete returns false.
            Assert.AreEqual(1, (int)Api.Get("api/en/billboard/" + first).Json["Position"]);
            Assert.AreEqual("false", Api.Delete("api/en/billboard/" + second).Text);
        }

        [Test]
        public void BillboardAdsChangePositionOnlyToAnotherExistingPosition()
        {
            int customer = Api.NewID();
            Api.Post("api/en/billboard/add/" + customer, new[] { new { ImageName = "only.png", VisibleOnEvraFen = true, LanguageID = 1 } });
            // With a single ad only position 1 exists, so a move to the same position and a move
            // to 2 both get 400.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Put("api/en/billboard/changePosition", new { CreatedByCustomerID = customer, CurrentPosition = 1, DesiredPosition = 1 }).Status);
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Put("api/en/billboard/changePosition", new { CreatedByCustomerID = customer, CurrentPosition = 1, DesiredPosition = 2 }).Status);
        }

        [Test]
        public void AFolderIsCreatedFilledRenamedAndDeleted()
        {
            int user = Api.NewID();
            // A create returns the new folder's id as a bare number.
            var created = Api.Post("api/en/folders", new { UserId = user, FolderTitle = "Favourites", Type = "fav" });
            Assert.AreEqual(HttpStatusCode.OK, created.Status, created.Text);
            int id = (int)created.Json;
            // ParentFolderID makes this second folder a child of the first.
            int child = (int)Api.Post("api/en/folders", new { UserId = user, ParentFolderID = id, FolderTitle = "Mugs", Type = "fav" }).Json;

            // Product changes are posted as a list with action codes: 1 adds and 3 removes. After
            // both posts only product 501 remains, so NumberOfProducts is 1.
            Assert.AreEqual("true", Api.Post("api/en/folders/" + id, new[] { new { ProductID = 501, Action = 1 }, new { ProductID = 502, Action = 1 } }).Text);
            Assert.AreEqual("true", Api.Post("api/en/folders/" + id, new[] { new { ProductID = 502, Action = 3 } }).Text);
            // The user's folder list holds only top-level folders, so Single works even though two
            // folders exist; the child appears under SubFolders.
            var folder = Api.Get("api/en/" + user + "/folders").Json.Single();
            Assert.AreEqual(1, (int)folder["NumberOfProducts"]);
            Assert.AreEqual(child, (int)folder["SubFolders"].Single()["FolderID"]);

            // PUT renames the folder, and reading it by id shows the new title with the child
            // still nested.
            Assert.AreEqual("true", Api.Put("api/en/folders/" + id, new { UserId = user, FolderTitle = "Best", Type = "fav" }).Text);
            var read = Api.Get("api/en/folders/" + id);
            Assert.AreEqual(HttpStatusCode.OK, read.Status, read.Text);
            Assert.AreEqual("Best", (string)read.Json["FolderTitle"]);
            Assert.AreEqual("Mugs", (string)read.Json["SubFolders"].Single()["FolderTitle"]);

            // Deleting the parent also takes the child out of the user's list, which then comes
            // back empty.
            Assert.AreEqual("\"Folder Deleted Successfully\"", Api.Delete("api/en/folders/" + id).Text);
            Assert.IsEmpty(Api.Get("api/en/" + user + "/folders").Json);
            // A repeat delete reports the folder as gone through a quoted message, not through a
            // status code.
            Assert.AreEqual("\"Folder Doesn't Exist\"", Api.Delete("api/en/folders/" + id).Text);
        }

        [Test]
        public void FoldersAreFilteredByTypeAndAnUnknownOneIsNotFound()
        {
            int user = Api.NewID();
            Api.Post("api/en/folders", new { UserId = user, FolderTitle = "A", Type = "fav" });
            Api.Post("api/en/folders", new { UserId = user, FolderTitle = "B", Type = "offer" });
            // foldersType filters by the Type given at creation. Without it, both of the user's
            // folders are listed.
            CollectionAssert.AreEqual(new[] { "B" }, Api.Get("api/en/" + user + "/folders?foldersType=offer").Json.Select(f => (string)f["FolderTitle"]));
            Assert.AreEqual(2, Api.Get("api/en/" + user + "/folders").Json.Count());
            // An id with no folder gives 404.
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Get("api/en/folders/987654321").Status);
        }

        [Test]
        public void AFoldersProductsAreReadBackWithTheirPricesAPageAtATime()
        {
            int user = Api.NewID();
            // Products 1 and 2 are seeded; the folder read below returns their names, supplier,
            // prices and stock.
            int id = (int)Api.Post("api/en/folders", new { UserId = user, FolderTitle = "Catalogue", Type = "fav" }).Json;
            Assert.AreEqual("true", Api.Post("api/en/folders/" + id, new[] { new { ProductID = 1, Action = 1 }, new { ProductID = 2, Action = 1 } }).Text);

            // Reading a folder by id returns its products as a page object. With sortBy=1 they
            // come back as Ballpoint pen and then Ceramic mug.
            var read = Api.Get("api/en/folders/" + id + "?sortBy=1");
            Assert.AreEqual(HttpStatusCode.OK, read.Status, read.Text);
            Assert.AreEqual(2, (int)read.Json["TotalItemsCount"]);
            CollectionAssert.AreEqual(new[] { "Ballpoint pen", "Ceramic mug" }, read.Json["ItemsCollection"].Select(p => (string)p["Name"]));
            // Index 1 is the mug because of the sort order checked just above.
            var mug = read.Json["ItemsCollection"][1];
            Assert.AreEqual("Nordic Promo", (string)mug["SupplierName"]);
            // 15 × 7.46, the current EUR rate from the exchange-rate test, gives 111.9.
            Assert.AreEqual(111.9m, (decimal)mug["MinPrice"]); // 15 EUR in the default currency, DKK
            Assert.AreEqual(1000, (int)mug["ProductFutureStock"].Single()["Value"]);

            // Same paging rule as elsewhere: pageSize 1 with pageIndex 2 returns only the second
            // product, Ceramic mug.
            var second = Api.Get("api/en/folders/" + id + "?sortBy=1&pageSize=1&pageIndex=2").Json;
            Assert.AreEqual("Ceramic mug", (string)second["ItemsCollection"].Single()["Name"]);

            // Removing product 1 with action 3 leaves product 2 as the folder's only item.
            Api.Post("api/en/folders/" + id, new[] { new { ProductID = 1, Action = 3 } });
            Assert.AreEqual(2, (int)Api.Get("api/en/folders/" + id).Json["ItemsCollection"].Single()["ProductID"]);
        }

        [Test]
        public void ChangesAreWrittenToTheObjectChangeHistory()
        {
            // The unique title lets the logged request body be matched to this run.
            string title = UniqueName("history");
            int user = Api.NewID();
            Api.Post("api/en/folders?userID=" + user, new { UserId = user, FolderTitle = title, Type = "fav" });
            Api.Post("api/en/folders?userID=" + user, new { UserId = user, FolderTitle = title + " 2", Type = "fav" });

            // The history search takes its filters in the body (date, controller, HTTP method and
            // user) and the page size in the query. Two POSTs were made, so TotalItemsCount is 2
            // while the page holds one entry.
            var history = Api.Post("api/en/objectchangehistory?pageSize=1", new { LogDate = DateTime.Now.ToString("yyyy-MM-dd"), Controller = "folders", MethodCalled = "POST", UserID = user });
            Assert.AreEqual(HttpStatusCode.OK, history.Status, history.Text);
            Assert.AreEqual(2, (int)history.Json["TotalItemsCount"]);
            var entry = history.Json["ItemsCollection"].Single();
            // WSPath is stored as /folders, without the api/en prefix or the query string. The
            // logged request body contains the posted title.
            Assert.AreEqual("/folders", (string)entry["WSPath"]);
            StringAssert.Contains(title, (string)entry["SerializedJSONRequest"]);

            // A date on which the user did nothing gives a zero count.
            Assert.AreEqual(0, (int)Api.Post("api/en/objectchangehistory", new { LogDate = "2001-01-01", UserID = user }).Json["TotalItemsCount"]);
        }

        [Test]
        public void ANewsSubscriptionIsSavedAndListedByItsState()
        {
            int customer = Api.NewID();
            // A create returns the new subscription's id as a positive number.
            var created = Api.Post("api/en/newssubscription", new { Name = "Reader", CustomerID = customer, CompanyName = "Readers Ltd" });
            Assert.AreEqual(HttpStatusCode.OK, created.Status, created.Text);
            Assert.Greater((int)created.Json, 0);

            // A new subscription is listed under subscribe=true and not under subscribe=false.
            Assert.AreEqual(1, Api.Get("api/en/newssubscription?subscribe=true&customerId=" + customer).Json.Count());
            Assert.IsEmpty(Api.Get("api/en/newssubscription?subscribe=false&customerId=" + customer).Json);
            // Unsubscribing an email that the customer has no subscription for returns false.
            Assert.AreEqual("false", Api.Put("api/en/newssubscription?email=nobody@example.com&customerId=" + customer + "&subscription=false", new { }).Text);
        }

        /// <summary>
        /// Looks up a unit by its name in the list. SingleOrDefault gives null when the name is
        /// absent and throws if two units share it, which UniqueName prevents across runs.
        /// </summary>
        static JToken ProductUnit(string name, string query = "") =>
            Api.Get("api/en/productunits" + query).Json.SingleOrDefault(u => (string)u["Name"] == name);

        [Test]
        public void AProductUnitIsCreatedUpdatedAndDeleted()
        {
            string name = UniqueName("unit");
            // A create takes only translations, and the reply is a quoted message. The new id is
            // then found through the list by name.
            var created = Api.Post("api/en/productunits", new { Translations = new[] { Translation("ProductUnitName", name) } });
            Assert.AreEqual("\"Product unit successfully created.\"", created.Text, created.Text);
            int id = (int)ProductUnit(name)["ProductUnitID"];

            // translations=true on one unit returns its translation rows; only the English name
            // was posted, so there is exactly one.
            var unit = Api.Get("api/en/productunits/" + id + "?translations=true").Json;
            Assert.AreEqual(name, (string)unit["Translations"].Single()["PropertyValue"]);

            // Posting to the unit's id with action 2 renames it, and the plain read shows the new
            // name.
            var updated = Api.Post("api/en/productunits/" + id, new { Translations = new[] { Translation("ProductUnitName", name + " new", action: 2) } });
            Assert.AreEqual("\"Product unit successfully updated.\"", updated.Text, updated.Text);
            Assert.AreEqual(name + " new", (string)Api.Get("api/en/productunits/" + id).Json["Name"]);

            // The delete is soft: reading the id gives 404 and the name leaves the plain list.
            Assert.AreEqual("true", Api.Delete("api/en/productunits/" + id).Text);
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Get("api/en/productunits/" + id).Status);
            Assert.IsNull(ProductUnit(name + " new"));
            // includeDeleted=true still lists the deleted unit.
            Assert.IsNotNull(ProductUnit(name + " new", "?includeDeleted=true"));
        }

        [Test]
        public void AProductUnitNeedsAnEnglishNameThatNoOtherUnitHas()
        {
            string name = UniqueName("unit");
            // A second create with the same name is refused with a quoted message. The HTTP status
            // is not checked here.
            Api.Post("api/en/productunits", new { Translations = new[] { Translation("ProductUnitName", name) } });
            Assert.AreEqual("\"Product unit with that name already exists. Action aborted.\"", Api.Post("api/en/productunits", new { Translations = new[] { Translation("ProductUnitName", name) } }).Text);

            string other = UniqueName("unit");
            Api.Post("api/en/productunits", new { Translations = new[] { Translation("ProductUnitName", other) } });
            // Renaming another unit to the taken name is refused with the same message.
            int id = (int)ProductUnit(other)["ProductUnitID"];
            Assert.AreEqual("\"Product unit with that name already exists. Action aborted.\"", Api.Post("api/en/productunits/" + id, new { Translations = new[] { Translation("ProductUnitName", name, action: 2) } }).Text);
            // Updating an id that has no unit is answered with a not-found message rather than a
            // 404.
            Assert.AreEqual("\"Product unit not found.\"", Api.Post("api/en/productunits/987654321", new { Translations = new[] { Translation("ProductUnitName", UniqueName("unit")) } }).Text);

            // An empty translation list, or an empty name, is rejected with 400 instead of a
            // message.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/productunits", new { Translations = new object[0] }).Status);
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/productunits", new { Translations = new[] { Translation("ProductUnitName", "") } }).Status);
        }

        [Test]
        public void ABrandIsCreatedListedAndUpdated()
        {
            string name = UniqueName("brand");
            // A create returns the literal true. The brand's id is found afterwards by its unique
            // name in the full list.
            var created = Api.Post("api/en/productbrand", new { BrandName = name, BrandDescription = "Pens", IsActive = true, ImageName = "b.png" });
            Assert.AreEqual("true", created.Text, created.Text);
            var brand = Api.Get("api/en/productbrand").Json.Single(b => (string)b["BrandName"] == name);
            int id = (int)brand["BrandId"];
            // ImagePath is built from ImageName and ends in /BrandImage/b.png.
            StringAssert.EndsWith("/BrandImage/b.png", (string)brand["ImagePath"]);
            // Paging check: page 2 of size 1 must match the second row of a 1000-row page. This
            // shows that pageIndex counts from 1 and that both calls use the same order.
            var brands = Api.Get("api/en/productbrand?pageSize=1000").Json;
            Assert.AreEqual((int)brands[1]["BrandId"], (int)Api.Get("api/en/productbrand?pageSize=1&pageIndex=2").Json.Single()["BrandId"]);

            // With IsUpdate "1" the post updates the brand with that name instead of creating one,
            // so the description becomes Mugs.
            Assert.AreEqual("true", Api.Post("api/en/productbrand", new { BrandName = name, BrandDescription = "Mugs", IsActive = true, IsUpdate = "1" }).Text);
            Assert.AreEqual("Mugs", (string)Api.Get("api/en/productbrand/" + id).Json["BrandDescription"]);

            // Adding UserId and CustomerId gives each brand a TotalProducts count, which is 0 for
            // the new brand.
            var count = Api.Get("api/en/productbrand?UserId=1&CustomerId=1");
            Assert.AreEqual(HttpStatusCode.OK, count.Status, count.Text);
            Assert.AreEqual(0, (int)count.Json.Single(b => (int)b["BrandId"] == id)["TotalProducts"]);
        }

        [Test]
        public void ABrandNameIsCreatedOnceAndUpdatedOnlyWhenItExists()
        {
            string name = UniqueName("brand");
            // Creating the same name twice gets 400, with the reason in the body.
            Api.Post("api/en/productbrand", new { BrandName = name, BrandDescription = "x", IsActive = true });
            var again = Api.Post("api/en/productbrand", new { BrandName = name, BrandDescription = "x", IsActive = true });
            Assert.AreEqual(HttpStatusCode.BadRequest, again.Status);
            StringAssert.Contains("Brand Name already available.", again.Text);
            // An update for a name that has no brand also gets 400, with its own reason.
            var missing = Api.Post("api/en/productbrand", new { BrandName = UniqueName("brand"), BrandDescription = "x", IsActive = true, IsUpdate = "1" });
            Assert.AreEqual(HttpStatusCode.BadRequest, missing.Status);
            StringAssert.Contains("Brand Name not available.", missing.Text);
        }

        [Test]
        public void AdditionalCostTypesAreTranslatedAndTheWeightOneCanBeLeftOut()
        {
            // The da route gives Danish names for the cost types, and PerKg is listed by default.
            var types = Api.Get("api/da/productadditionalcosttypes");
            Assert.AreEqual(HttpStatusCode.OK, types.Status, types.Text);
            Assert.AreEqual("Opstartsomkostning", (string)types.Json.Single(t => (string)t["Code"] == "PerOrder")["Name"]);
            Assert.IsTrue(types.Json.Any(t => (string)t["Code"] == "PerKg"));
            // nokg=true drops the PerKg type from the list.
            Assert.IsFalse(Api.Get("api/da/productadditionalcosttypes?nokg=true").Json.Any(t => (string)t["Code"] == "PerKg"));
        }

        [Test]
        public void ASupplierPrintTechniqueIsAddedOnceAndUpdated()
        {
            int supplier = Api.NewID();
            // addnew returns 1 when it inserts a new technique.
            var added = Api.Post("api/all/supplierprinttechniques/addnew", new { SupplierID = supplier, TechniqueId = "SP1", TechniqueDescription = "Screen print", LogoTypeID = 2, LogoTypeName = "Print" });
            Assert.AreEqual("1", added.Text, added.Text);
            // Repeating the same supplier, TechniqueId and LogoTypeID returns 0, and no second row
            // is added.
            Assert.AreEqual("0", Api.Post("api/all/supplierprinttechniques/addnew", new { SupplierID = supplier, TechniqueId = "SP1", LogoTypeID = 2 }).Text);

            // getall spans every supplier, so the fresh supplier id picks out the one row; Single
            // fails if the second addnew had inserted.
            var technique = Api.Get("api/all/supplierprinttechniques/getall").Json.Single(t => (int)t["SupplierID"] == supplier);
            Assert.AreEqual("Screen print", (string)technique["TechniqueDescription"]);

            // The update is keyed by the row's ID and returns true.
            Assert.AreEqual("true", Api.Post("api/all/supplierprinttechniques/update", new { ID = (int)technique["ID"], SupplierID = supplier, TechniqueId = "SP1", TechniqueDescription = "Pad print", LogoTypeID = 3 }).Text);
            technique = Api.Get("api/all/supplierprinttechniques/getall").Json.Single(t => (int)t["SupplierID"] == supplier);
            Assert.AreEqual("Pad print", (string)technique["TechniqueDescription"]);
            // LogoTypeName was left out of the update and now reads null. This means the update
            // writes every field instead of merging with the stored row.
            Assert.IsNull((string)technique["LogoTypeName"]);
        }

        [Test]
        public void AVATSaveWithoutARateIsRefusedAndTheCurrentRateStays()
        {
            // A save without Percentage returns false and leaves the earlier 25 percent in place.
            Api.Post("api/en/vatrates", new { CountryAlpha2Code = "Q1", Percentage = 25 });
            Assert.AreEqual("false", Api.Post("api/en/vatrates", new { CountryAlpha2Code = "Q1" }).Text);
            Assert.AreEqual(25, (double)Api.Get("api/en/vatrates?countryCode=Q1").Json.Single()["Percentage"]);
            Assert.AreEqual(25, (double)Api.Post("api/en/vat", new { CustomerCountry = "Q1", DeliveryCountry = "Q1" }).Json["VATPercentage"]);

            // A country with no rate at all fails with 500, and the body holds the not-found
            // message.
            var noRate = Api.Post("api/en/vat", new { CustomerCountry = "US", DeliveryCountry = "US" });
            Assert.AreEqual(HttpStatusCode.InternalServerError, noRate.Status);
            StringAssert.Contains("VAT information not found.", noRate.Text);
        }

        [Test]
        public void ACustomersCurrenciesAllMarkedNotAllowedAreSavedAsNone()
        {
            // The first save makes DKK allowed and default for a fresh customer.
            string path = "api/en/currencies/customer/" + Api.NewID();
            Api.Post(path, new object[] { new { CurrencyID = 2, isAllowedOnWebshop = true, IsDefault = true } });
            // A later save in which every entry is not allowed still returns true, and afterwards
            // no currency for that customer is allowed.
            Assert.AreEqual("true", Api.Post(path, new object[] { new { CurrencyID = 2, isAllowedOnWebshop = false } }).Text);
            Assert.IsFalse(Api.Get(path).Json.Any(c => (bool)c["isAllowedOnWebshop"]));
        }
    }
}
