/*
 * Runs the product, catalogue, search, export, sitemap, customer-product, image and bulk-upload
 * routes end to end over HTTP and checks their JSON, HTML, XML and files against the rows seed.sql
 * provides. Each test sends requests through Api and passes most answers through Ok, which fails
 * the test unless the status is 200 and hands back the parsed JSON. Tests that need a webshop or
 * customer of their own make one first with CreateWebshop, Api.NewID or a CustomersProductInfo
 * post, and then read it back through the other routes. The file helpers build an .xlsx in memory
 * and post it as a multipart form, so the bulk-creation routes can be tested without files on
 * disk.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using NUnit.Framework;

namespace BackEnd.Tests
{
    // The catalogue's products come from seed.sql with their suppliers (no route creates products):
    // 1 "Ceramic mug" and 2 "Ballpoint pen" (supplier 1, visible), 3 "Cotton bag" (supplier 2, deleted), 4 "Baseball cap" (supplier 2, not yet visible).
    public class ProductsTests
    {

        /// <summary>
        /// Creates a webshop through the customers route and returns the id the route answers with.
        /// The domain name is the lower-cased name, which the sitemap test relies on when it builds
        /// the expected product URL.
        /// </summary>
        static int CreateWebshop(string name)
        {
            // The route's JSON answer is the new customer's id itself, so the cast to int works
            // only while the route keeps answering a bare number.
            return (int)Ok(Api.Post("api/en/customers", new
            {
                Name = name, CompanyName = name + " Ltd", DomainName = name.ToLower(), DefaultLanguageID = 1, ContactEmail = name + "@shop.example",
                Languages = new[] { new { LanguageID = 1, Position = 1 } },
                PaymentTypes = new[] { new { PaymentTypeID = 3 } },
                Themes = new[] { new { Name = "default", Main = "#123456" } }
            }));
        }

        /// <summary>
        /// Gate used on nearly every call: the answer's text is the assertion message, so a failing
        /// route shows its error body in the test output.
        /// </summary>
        static JToken Ok(Api.Answer answer)
        {
            Assert.AreEqual(HttpStatusCode.OK, answer.Status, answer.Text);
            return answer.Json;
        }

        /// <summary>
        /// Runs against supplier 1's two visible products, the mug (1) and the pen (2), listed as
        /// the catalogue comment above describes.
        /// </summary>
        [Test]
        public void ProductPreviewsArePagedAndReadInTheRoutesLanguage()
        {
            // Page indexes start at 1: with one item per page, page 1 holds product 1 and page 2
            // holds product 2, while TotalItemsCount still counts both.
            var first = Ok(Api.Get("api/en/productspreview?supplierID=1&pageSize=1&pageIndex=1"));
            var second = Ok(Api.Get("api/en/productspreview?supplierID=1&pageSize=1&pageIndex=2"));
            Assert.AreEqual(2, (int)first["TotalItemsCount"]);
            Assert.AreEqual(1, first["ItemsCollection"].Count());
            Assert.AreEqual(1, (int)first["ItemsCollection"][0]["ProductID"]);
            Assert.AreEqual(2, (int)second["ItemsCollection"][0]["ProductID"]);
            // Passing sortBy=1 gives "Ballpoint pen" before "Ceramic mug", so the ids come back as
            // 2 then 1, the reverse of the id order seen in the paged calls.
            var byName = Ok(Api.Get("api/en/productspreview?supplierID=1&sortBy=1"));
            Assert.AreEqual(new[] { 2, 1 }, byName["ItemsCollection"].Select(p => (int)p["ProductID"]).ToArray());

            // The "da" segment of the route picks the language: the mug's name and the country
            // name come back in Danish, while the supplier name stays as stored.
            var mug = Ok(Api.Get("api/da/productspreview/1"));
            Assert.AreEqual("Keramikkrus", (string)mug["Name"]);
            Assert.AreEqual("Nordic Promo", (string)mug["SupplierName"]);
            Assert.AreEqual(1000, (int)mug["IncomingStockBalance"]);
            Assert.AreEqual("Polen", (string)Ok(Api.Get("api/da/productspreview/2201"))["TransportationOriginCountryName"]);
            // The preview and the full product route are both asked for product 2201 and must
            // agree on the origin country.
            var pen = Ok(Api.Get("api/da/products/2201?customerID=2201"));
            Assert.AreEqual("Polen", (string)pen["TransportationOriginCountryName"]);
            // delivered in one to two weeks
            Assert.AreEqual(DateTime.Today.AddDays(14), ((DateTime)pen["EarliestDeliveryDate"]).Date);
            // Only the date part is compared, so the check holds whatever time of day the test
            // runs.
            Assert.AreEqual(DateTime.Today.AddDays(7), ((DateTime)pen["ExpressOrderDeliveryDate"]).Date);
        }

        /// <summary>
        /// Products 3 and 4 stay hidden unless the matching flag is set, and the new and featured
        /// flags each narrow the list to one seeded product.
        /// </summary>
        [Test]
        public void PreviewsShowDeletedAndInvisibleProductsOnlyWhenAskedForAndFilterByBadges()
        {
            // Without deleted=true the deleted cotton bag answers 404, not an empty body.
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Get("api/en/productspreview/3").Status);
            Assert.AreEqual("Cotton bag", (string)Ok(Api.Get("api/en/productspreview/3?deleted=true"))["Name"]);
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Get("api/en/productspreview/4").Status);
            Assert.AreEqual("Baseball cap", (string)Ok(Api.Get("api/en/productspreview/4?invisible=true"))["Name"]);

            // Only the mug is marked new and only the pen is featured, so each filter returns a
            // single id.
            var newProducts = Ok(Api.Get("api/en/productspreview?new=true"));
            Assert.AreEqual(new[] { 1 }, newProducts["ItemsCollection"].Select(p => (int)p["ProductID"]).ToArray());
            var featured = Ok(Api.Get("api/en/productspreview?featured=true"));
            Assert.AreEqual(new[] { 2 }, featured["ItemsCollection"].Select(p => (int)p["ProductID"]).ToArray());
        }

        /// <summary>
        /// The admin search is a POST whose filter is the JSON body, while paging still goes in the
        /// query string, as the third call shows.
        /// </summary>
        [Test]
        public void AdminSearchFiltersBySupplierStateAndName()
        {
            // Supplier 2 owns the deleted bag and the hidden cap, and the admin search returns
            // both, unlike the preview route.
            var supplier = Ok(Api.Post("api/en/productsadminsearch", new { SupplierID = 2 }));
            CollectionAssert.AreEquivalent(new[] { 3, 4 }, supplier["ItemsCollection"].Select(p => (int)p["ProductID"]));
            // Items carry a TotalItemsCount member that is null; only the outer object holds the
            // count.
            Assert.IsNull(supplier["ItemsCollection"][0]["TotalItemsCount"].Value<int?>());

            // OnlyNotDeleted drops the deleted bag (3), leaving the hidden cap (4).
            var active = Ok(Api.Post("api/en/productsadminsearch", new { SupplierID = 2, OnlyNotDeleted = true }));
            Assert.AreEqual(new[] { 4 }, active["ItemsCollection"].Select(p => (int)p["ProductID"]).ToArray());

            // "a" occurs in both "Ceramic" and "Ballpoint", so both of supplier 1's products
            // match: the total is 2 while pageSize=1 returns one.
            var byName = Ok(Api.Post("api/en/productsadminsearch?pageSize=1", new { SupplierID = 1, ProductName = "a" }));
            Assert.AreEqual(2, (int)byName["TotalItemsCount"]);
            Assert.AreEqual(1, byName["ItemsCollection"].Count());
        }

        /// <summary>
        /// Covers both forms of search: the POST body search and the GET search by name or material
        /// part.
        /// </summary>
        [Test]
        public void SearchFindsProductsNamesAndMaterials()
        {
            // The padded, lower-case "  ceramic " still finds "Ceramic mug", so the name is
            // trimmed and matched without regard to case.
            var found = Ok(Api.Post("api/en/search", new { ProductName = "  ceramic " }));
            Assert.AreEqual(new[] { 1 }, found["ItemsCollection"].Select(p => (int)p["ProductID"]).ToArray());
            Assert.AreEqual(0, (int)found["NumberOfUnreadEmails"]);

            // Each GET search answers a bare array; "point" is a part of "Ballpoint" and "eram" a
            // part of "Ceramic", so matching is on any substring.
            Assert.AreEqual(new[] { "Ballpoint pen" }, Ok(Api.Get("api/en/search?name=point&customerID=0")).Select(p => (string)p["ProductName"]).ToArray());
            Assert.AreEqual(new[] { "Ceramic" }, Ok(Api.Get("api/en/search?material=eram&customerID=0")).Select(p => (string)p["ProductMaterial"]).ToArray());
        }

        [Test]
        public void SearchFiltersByPriceForTheQuantityAsked()
        {
            // Local helper that posts a search body and keeps only the ids found.
            int[] Found(object search) => Ok(Api.Post("api/en/search", search))["ItemsCollection"].Select(p => (int)p["ProductID"]).ToArray();
            // in the default currency the search shows (DKK): the mug's 20.00 and 15.00 EUR are 149.20 and 111.90, the pen's 3.50 EUR 26.11
            Assert.AreEqual(new[] { 1 }, Found(new { SupplierID = 1, PriceFrom = 100 }));
            // PriceTo 30 keeps the pen (26.11) and drops the mug, whose lowest price, 111.90, is
            // above 30.
            Assert.AreEqual(new[] { 2 }, Found(new { SupplierID = 1, PriceTo = 30 }));
            // At quantity 150 the mug's 111.90 price applies and is under 120; at quantity 60 the
            // next line expects an empty answer, consistent with the 149.20 price applying there.
            Assert.AreEqual(new[] { 1 }, Found(new { SupplierID = 1, Quantity = 150, PriceTo = 120 }));
            Assert.IsEmpty(Found(new { SupplierID = 1, Quantity = 60, PriceTo = 120 }));
        }

        /// <summary>
        /// The special-category case and the empty-material and deleted-name cases each give an
        /// empty result.
        /// </summary>
        [Test]
        public void SearchRulesOfTheSpecialCategoryAndEmptyMaterial()
        {
            // For category 10519 the answer sets NumberOfUnreadEmails to 1 and finds no items.
            var special = Ok(Api.Post("api/en/search", new { CategoryID = 10519 }));
            Assert.AreEqual(1, (int)special["NumberOfUnreadEmails"]);
            Assert.AreEqual(0, (int)special["TotalItemsCount"]);

            // A material of a single space (%20) matches nothing, as does "cotton", which belongs
            // only to the deleted bag.
            Assert.IsEmpty(Ok(Api.Get("api/en/search?material=%20&customerID=0")));
            Assert.IsEmpty(Ok(Api.Get("api/en/search?name=cotton&customerID=0")));
        }

        /// <summary>
        /// Walks the export routes in turn: changed ids, full product data for chosen customers,
        /// stock levels and categories.
        /// </summary>
        [Test]
        public void ProductsAreExportedWithPricesPerCustomerStocksAndCategories()
        {
            // The date goes as day-month-year with a URL-encoded space before the time; every
            // product changed after 2020 must be listed and none after 2099.
            var ids = Ok(Api.Get("api/productexport/getproductids/1?updatedAfterDate=01-01-2020%2000:00"));
            CollectionAssert.AreEquivalent(new[] { 1, 2 }, ids.Select(p => (int)p["ProductId"]));
            Assert.IsEmpty(Ok(Api.Get("api/productexport/getproductids/1?updatedAfterDate=01-01-2099%2000:00")));

            // the mug's two prices have no position: the shop's fee for its first and second tier is theirs
            int shop = CreateWebshop("Export" + Api.NewID());
            // This route answers the text "true" rather than JSON, so its raw text is compared.
            // Positions 1 and 2 get fees of 20 and 15 percent.
            Assert.AreEqual("true", Api.Post("api/en/CustomerFee", new { CustomerID = shop, CustomerFeeRates = new[] { new { ProductPricePosition = 1, Percentage = 20.0 }, new { ProductPricePosition = 2, Percentage = 15.0 } } }).Text);
            // Customer 11 is asked for along with the new shop, so price rows must come back for
            // both customers.
            var data = Ok(Api.Post("api/productexport/getexportproduct/data", new { ProductIdExportModels = new[] { new { ProductId = 1 } }, CustomerIds = new[] { 11, shop } }));
            Assert.AreEqual("NP-1001", (string)data["Products"].Single()["ProductIdManual"]);
            // Two customers times the mug's two prices gives the four price rows expected here.
            Assert.AreEqual(4, data["ProductPrice"].Count());
            CollectionAssert.AreEquivalent(new[] { 11, shop }, data["ProductPrice"].Select(p => (int)p["CustomerID"]).Distinct());
            // The shop's rows carry its own fees in tier order, 20 then 15, which is why an
            // ordered CollectionAssert is used here.
            CollectionAssert.AreEqual(new double?[] { 20, 15 }, data["ProductPrice"].Where(p => (int)p["CustomerID"] == shop).Select(p => (double?)p["GlobalFeePercentage"]));
            Assert.IsTrue(data["ProductsTranslations"].Any(t => (string)t["PropertyValue"] == "Ceramic mug"));
            Assert.AreEqual(1000, (int)data["FutureStocks"].Single()["Quantity"]);

            // Stock rows give ProductId as a string, so it is compared with "1" and "3"; the
            // deleted bag (3) must be missing.
            var stocks = Ok(Api.Get("api/productexport/getproductsstocks"));
            Assert.AreEqual(1000, (int)stocks.Single(s => (string)s["ProductId"] == "1")["FutureStockQuantity"]);
            Assert.IsFalse(stocks.Any(s => (string)s["ProductId"] == "3"));

            // Only the presence of both members is checked, not their content.
            var categories = Ok(Api.Get("api/productexport/getcategoriesdata"));
            Assert.IsNotNull(categories["Categories"]);
            Assert.IsNotNull(categories["CategoriesTranslations"]);
        }

        /// <summary>
        /// The preview route, then the route that writes the sitemap file, are both run for a new
        /// shop that has been given only the pen.
        /// </summary>
        [Test]
        public void SitemapOfAWebshopListsItsProductsAndIsSaved()
        {
            string name = "Sitemap" + Api.NewID();
            int customerID = CreateWebshop(name);
            // Action 1 links the new shop to product 2, which is then the only product its sitemap
            // lists.
            Ok(Api.Post("api/en/CustomersProductInfo", new { BasicProductInfo = new[] { new { CustomerID = customerID, ProductID = 2, Action = 1 } } }));

            // The productstest route returns the product list as JSON without writing a file, so
            // its single entry can be read directly.
            var products = Ok(Api.Post("api/en/sitemap/productstest", new { customerID, LanguageCode = "en" }));
            Assert.AreEqual("Ballpoint pen", (string)products.Single()["Name"]);

            // The writing route answers plain text with the count, and the file is then fetched
            // from under var/files by customer id and language.
            var answer = Api.Post("api/en/sitemap/products", new { customerID, LanguageCode = "en" });
            StringAssert.Contains("Number of products: 1.", answer.Text);
            var file = Api.Get("var/files/SitemapFiles/" + customerID + "/Customer_" + customerID + "_sitemap_en.xml");
            Assert.AreEqual(HttpStatusCode.OK, file.Status);
            // The shop's lower-cased domain name plus ".localhost" forms the host, and the
            // ampersands in the query string appear escaped as &amp; as XML requires.
            StringAssert.Contains("<loc>http://" + name.ToLower() + ".localhost/SEO/ProductDetails.aspx?LanguageCode=en&amp;ProductID=2&amp;CustomerID=" + customerID + "</loc>", file.Text);

            StringAssert.Contains("<urlset", Api.Get("api/en/sitemap/sampleXml").Text);
        }

        /// <summary>
        /// Filtering by CustomerID must give exactly the new shop; paging without a filter must
        /// count more shops than one page of size 1 holds.
        /// </summary>
        [Test]
        public void SitemapListsTheWebshops()
        {
            string name = "Sitemap" + Api.NewID();
            int customerID = CreateWebshop(name);
            var shops = Ok(Api.Get("api/en/sitemap/customers?CustomerID=" + customerID));
            Assert.AreEqual(1, (int)shops["TotalItemsCount"]);
            Assert.AreEqual(name, (string)shops["ItemsCollection"].Single()["Name"]);

            var page = Ok(Api.Get("api/en/sitemap/customers?pageSize=1"));
            Assert.Greater((int)page["TotalItemsCount"], 1);
            Assert.AreEqual(1, page["ItemsCollection"].Count());
        }

        /// <summary>
        /// The pen is under its alert level with a stock value of 20 and alert type 1, while the
        /// mug is not listed.
        /// </summary>
        [Test]
        public void StockAlertsListProductsBelowTheirAlertLevel()
        {
            var alerts = Ok(Api.Get("api/en/products/stockalerts"));
            var pen = alerts.Single(a => (int)a["ProductID"] == 2);
            Assert.AreEqual(1, (int)pen["AlertType"]);
            Assert.AreEqual(20, (int)pen["StockValue"]);
            Assert.IsFalse(alerts.Any(a => (int)a["ProductID"] == 1));

            // A customer id linked only to the pen, so the paged list filtered by that customer
            // holds just the pen.
            int customerID = Api.NewID();
            Ok(Api.Post("api/en/CustomersProductInfo", new { BasicProductInfo = new[] { new { CustomerID = customerID, ProductID = 2, Action = 1 } } }));
            // Status1Count counts alerts of type 1, here the pen alone.
            var paged = Ok(Api.Get("api/en/products/stockalertswithpaging?alertType=1&customerID=" + customerID));
            Assert.AreEqual(1, (int)paged["TotalItemsCount"]);
            Assert.AreEqual(1, (int)paged["Status1Count"]);
            Assert.AreEqual(2, (int)paged["ItemsCollection"].Single()["ProductID"]);

            // An id given no product link gets an empty page with a total of 0, not an error.
            var none = Ok(Api.Get("api/en/products/stockalertswithpaging?customerID=" + Api.NewID()));
            Assert.AreEqual(0, (int)none["TotalItemsCount"]);
            Assert.IsEmpty(none["ItemsCollection"]);
        }

        /// <summary>
        /// Request body for a customer's own version of the mug (product 1): one fixed logo, one
        /// image with an English alt text, and an English product name. The image name can be
        /// changed so one test can point it at a file that exists.
        /// </summary>
        static object CustomerProduct(int customerID, string name, string imageName = "own-mug.jpg") => new
        {
            CustomerID = customerID,
            ProductID = 1,
            IsLogoDisabled = true,
            HSCode = "6912.00",
            CustomerProductFixedLogos = new[] { new { LogoTypeID = 3, NumberOfColors = 2 } },
            CustomerProductImages = new[] { new { ImageName = imageName, Position = 1, Action = 1,
                Translations = new[] { new { LanguageID = 1, LanguageCode = "en", PropertyName = "ImageAlternativeText", PropertyValue = "Our mug" } } } },
            CustomerTranslations = new[] { new { LanguageID = 1, LanguageCode = "en", PropertyName = "ProductName", PropertyValue = name } }
        };

        /// <summary>
        /// One customer product goes through its whole life: saved, read back on both routes,
        /// reset, then unlinked from the product.
        /// </summary>
        [Test]
        public void ACustomerProductIsUpdatedReadBackAndDeleted()
        {
            int customerID = Api.NewID();
            // The save route answers a bare JSON true.
            Assert.AreEqual(true, (bool)Ok(Api.Post("api/en/CustomerProducts", CustomerProduct(customerID, "Company mug"))));

            var read = Ok(Api.Get("api/en/CustomerProducts/" + customerID + "/1"));
            Assert.AreEqual(customerID, (int)read["CustomerID"]);
            Assert.IsTrue((bool)read["IsLogoDisabled"]);
            Assert.AreEqual("6912.00", (string)read["HSCode"]);
            Assert.AreEqual(2, (int)read["CustomerProductFixedLogos"].Single()["NumberOfColors"]);
            Assert.AreEqual("Our mug", (string)read["CustomerProductImages"].Single()["Translations"].Single()["PropertyValue"]);
            Assert.AreEqual("Company mug", (string)read["CustomerTranslations"].Single()["PropertyValue"]);
            // The preview route shows the customer's own name instead of the catalogue name when
            // customerID is given.
            Assert.AreEqual("Company mug", (string)Ok(Api.Get("api/en/productspreview/1?customerID=" + customerID))["Name"]);
            // The "/true" form of the read returns a list rather than one object, with one entry
            // for this customer.
            Assert.AreEqual(customerID, (int)Ok(Api.Get("api/en/CustomerProducts/" + customerID + "/1/true")).Single()["CustomerID"]);

            // Deleting through CustomerProducts clears the customer's own data but keeps the link:
            // the logo flag, the logos and the texts are reset, and the read still works.
            Assert.AreEqual(true, (bool)Ok(Api.Delete("api/en/CustomerProducts/" + customerID + "/1")));
            var reset = Ok(Api.Get("api/en/CustomerProducts/" + customerID + "/1"));
            Assert.IsFalse((bool)reset["IsLogoDisabled"]);
            Assert.IsEmpty(reset["CustomerProductFixedLogos"]);
            // The translations remain as rows with empty values rather than being removed.
            Assert.IsTrue(reset["CustomerTranslations"].All(t => (string)t["PropertyValue"] == ""));

            // A second delete, on CustomerFromProducts, removes the link itself; after it the read
            // returns CustomerID 0 and the preview with that customer answers 404.
            Assert.AreEqual(true, (bool)Ok(Api.Delete("api/en/CustomerFromProducts/" + customerID + "/1")));
            Assert.AreEqual(0, (int)Ok(Api.Get("api/en/CustomerProducts/" + customerID + "/1"))["CustomerID"]);
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Get("api/en/productspreview/1?customerID=" + customerID).Status);
        }

        /// <summary>
        /// A body with no images is refused with 400, a body with no translations lists both
        /// missing-text messages in one answer, and unlinking a customer that was never linked is
        /// refused.
        /// </summary>
        [Test]
        public void CustomerProductRulesAndErrors()
        {
            int customerID = Api.NewID();
            var noImages = Api.Post("api/en/CustomerProducts", new { CustomerID = customerID, ProductID = 1,
                CustomerTranslations = new[] { new { LanguageID = 1, PropertyName = "ProductName", PropertyValue = "x" } } });
            Assert.AreEqual(HttpStatusCode.BadRequest, noImages.Status);
            StringAssert.Contains("At least one product image is required.", noImages.Text);

            var noTranslations = Api.Post("api/en/CustomerProducts", new { CustomerID = customerID, ProductID = 1,
                CustomerProductImages = new[] { new { ImageName = "a.jpg", Action = 1 } } });
            // Only the message text is checked here, and both messages must be in the same answer.
            StringAssert.Contains("Product translations are required.", noTranslations.Text);
            StringAssert.Contains("Product image translations are required.", noTranslations.Text);

            var notMapped = Api.Delete("api/en/CustomerFromProducts/" + customerID + "/1");
            Assert.AreEqual(HttpStatusCode.BadRequest, notMapped.Status);
            StringAssert.Contains("customer not mapped to that product.", notMapped.Text);
        }

        /// <summary>
        /// The first post sets measures, a discount and a name for the pen; the second post changes
        /// only the name.
        /// </summary>
        [Test]
        public void CustomersProductInfoSetsMeasuresAndTranslations()
        {
            int customerID = Api.NewID();
            Assert.AreEqual(true, (bool)Ok(Api.Post("api/en/CustomersProductInfo", new
            {
                BasicProductInfo = new[] { new { CustomerID = customerID, ProductID = 2, UnitHeight = 3.5, HSCode = "9608", ProductDiscountPercentage = 5, Action = 1 } },
                CustomerTranslations = new[] { new { LanguageID = 1, LanguageCode = "en", PropertyName = "ProductName", PropertyValue = "Our pen", Action = 1 } }
            })));

            var read = Ok(Api.Get("api/en/CustomerProducts/" + customerID + "/2"));
            Assert.AreEqual(3.5, (double)read["UnitHeight"]);
            Assert.AreEqual(5, (int)read["ProductDiscountPercentage"]);
            var name = read["CustomerTranslations"].Single();
            Assert.AreEqual("Our pen", (string)name["PropertyValue"]);

            // A body with only translations is enough; Action 2 with the TranslationID read back
            // edits that row, so there is still a single translation after it.
            Ok(Api.Post("api/en/CustomersProductInfo", new
            {
                CustomerTranslations = new[] { new { TranslationID = (int)name["TranslationID"], LanguageID = 1, PropertyName = "ProductName", PropertyValue = "Pen", Action = 2 } }
            }));
            Assert.AreEqual("Pen", (string)Ok(Api.Get("api/en/CustomerProducts/" + customerID + "/2"))["CustomerTranslations"].Single()["PropertyValue"]);
        }

        /// <summary>
        /// Reads the mug as the catalogue has it, then as a customer sees it after saving its own
        /// name and image.
        /// </summary>
        [Test]
        public void AProductIsReadWithItsImagesAndAWebshopsOwnTexts()
        {
            var mug = Ok(Api.Get("api/en/products/1"));
            Assert.AreEqual("Ceramic mug", (string)mug["Name"]);
            Assert.AreEqual("Ceramic", (string)mug["Material"]);
            Assert.AreEqual("Mug seen from the side", (string)mug["ProductImages"].Single()["ImageAlternativeText"]);
            Assert.AreEqual(1000, (int)mug["ProductFutureStock"].Single()["Value"]);
            // The deleted bag answers 404 on the full product route too.
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Get("api/en/products/3").Status);

            int customerID = Api.NewID();
            Ok(Api.Post("api/en/CustomerProducts", CustomerProduct(customerID, "Company mug")));
            var own = Ok(Api.Get("api/en/products/1?customerID=" + customerID));
            Assert.AreEqual("Company mug", (string)own["Name"]);
            // With customerID given, the customer's own image replaces the catalogue image in
            // ProductImages.
            Assert.AreEqual("own-mug.jpg", (string)own["ProductImages"].Single()["ImageName"]);
            // The mug's two prices still come through for the customer.
            Assert.AreEqual(2, own["ProductPrices"].Count());
        }

        /// <summary>
        /// The page is server-rendered HTML, so checks are text and regex matches on the markup.
        /// </summary>
        [Test]
        public void ProductDetailsPageShowsTheProductForSearchEngines()
        {
            var page = Api.Get("SEO/ProductDetails.aspx?ProductID=1&LanguageCode=da");
            Assert.AreEqual(HttpStatusCode.OK, page.Status, page.Text);
            // The regex allows whitespace around the title text inside the title tag.
            StringAssert.IsMatch(@"<title>\s*Keramikkrus med dit logo\s*</title>", page.Text);
            StringAssert.Contains("ProductImages/1/NP-1001/mug.jpg", page.Text);
            StringAssert.DoesNotContain("NOINDEX", page.Text);

            // No LanguageCode is given; the pen's page must carry NOINDEX, FOLLOW while the mug's
            // must not carry NOINDEX at all.
            var pen = Api.Get("SEO/ProductDetails.aspx?ProductID=2");
            StringAssert.Contains("NOINDEX, FOLLOW", pen.Text);
            StringAssert.Contains("A blue ballpoint pen.", pen.Text);

            // A deleted product still answers 200, but the page must not show its name.
            var deleted = Api.Get("SEO/ProductDetails.aspx?ProductID=3");
            Assert.AreEqual(HttpStatusCode.OK, deleted.Status);
            StringAssert.DoesNotContain("Cotton bag", deleted.Text);
        }

        /// <summary>
        /// Checks the meta tags the sharing page writes for Twitter and for an order share, and
        /// that a deleted product gets a page without them.
        /// </summary>
        [Test]
        public void SharingPageCarriesTheProductsSocialTags()
        {
            var twitter = Api.Get("SocialSharing/SharingPage.aspx?productID=1&social=twitter&subDomain=shop");
            Assert.AreEqual(HttpStatusCode.OK, twitter.Status, twitter.Text);
            StringAssert.Contains("name=\"twitter:title\" content=\"Ceramic mug\"", twitter.Text);
            StringAssert.Contains("name=\"twitter:description\" content=\"A white ceramic mug.\"", twitter.Text);
            StringAssert.Contains("/productdetail/1/", twitter.Text);
            // The image URL is absolute, built on Api.Root, and the next line downloads it to
            // check its size is 1200 by 630.
            StringAssert.Contains("name=\"twitter:image\" content=\"" + Api.Root + "var/files/NP-1001.jpg\"", twitter.Text);
            Assert.AreEqual(new Size(1200, 630), ImageSize(Api.Root + "var/files/NP-1001.jpg"));

            var deleted = Api.Get("SocialSharing/SharingPage.aspx?productID=3");
            Assert.AreEqual(HttpStatusCode.OK, deleted.Status, deleted.Text);
            StringAssert.DoesNotContain("og:title", deleted.Text);

            // With order=1 and language da, the og:title is the Danish purchase text instead of
            // the product name.
            var order = Api.Get("SocialSharing/SharingPage.aspx?productID=1&order=1&language=da");
            StringAssert.Contains("property=\"og:title\" content=\"Jeg har købt dette produkt.\"", order.Text);
        }

        /// <summary>
        /// Downloads the image synchronously and decodes it with System.Drawing to read its pixel
        /// size; the using block disposes the image after reading.
        /// </summary>
        static Size ImageSize(string url)
        {
            using (var image = Image.FromStream(new MemoryStream(new HttpClient().GetByteArrayAsync(url).Result)))
                return image.Size;
        }

        /// <summary>
        /// Every resize asks for 300 by 200; the member name isCustomerImage is taken from the
        /// parameter, so it is sent with that lower-case spelling.
        /// </summary>
        static object ResizeRequest(int imageID, bool isCustomerImage, string newImageName) =>
            new { ProductImageID = imageID, Width = 300, Height = 200, NewImageName = newImageName, isCustomerImage };

        /// <summary>
        /// Resizes catalogue image 1 under a new name and checks the answer's name, its URL under
        /// var/files and the real size of the file at that URL.
        /// </summary>
        [Test]
        public void AProductImageIsResizedIntoTheFilesFolder()
        {
            // Api.NewID goes into the file name, so each run writes a new file name.
            string name = "resized-" + Api.NewID() + ".jpg";
            var resized = Ok(Api.Post("api/en/products/resizeproductimage", ResizeRequest(1, false, name)));
            Assert.AreEqual(name, (string)resized["ImageName"]);
            Assert.AreEqual(Api.Root + "var/files/" + name, (string)resized["ImageURL"]);
            Assert.AreEqual(new Size(300, 200), ImageSize((string)resized["ImageURL"]));
        }

        /// <summary>
        /// A customer's image row resizes when its file exists and answers 404 when it doesn't;
        /// catalogue images 2 and 999999 also answer 404.
        /// </summary>
        [Test]
        public void ACustomersImageIsResizedAndImagesWithoutRowOrFileAreNotFound()
        {
            int customerID = Api.NewID();
            // The name "mug.jpg" matches the mug's catalogue file seen on the SEO page, so this
            // customer's image row has a file behind it.
            Ok(Api.Post("api/en/CustomerProducts", CustomerProduct(customerID, "Company mug", "mug.jpg")));
            int imageID = (int)Ok(Api.Get("api/en/products/1?customerID=" + customerID))["ProductImages"].Single()["ProductImageID"];
            var resized = Ok(Api.Post("api/en/products/resizeproductimage", ResizeRequest(imageID, true, "customer-" + customerID + ".jpg")));
            Assert.AreEqual(new Size(300, 200), ImageSize((string)resized["ImageURL"]));

            int otherCustomerID = Api.NewID();
            // This customer keeps the default "own-mug.jpg", giving an image row whose file the
            // resize can't find, so it answers 404.
            Ok(Api.Post("api/en/CustomerProducts", CustomerProduct(otherCustomerID, "Other mug")));
            int missingFileID = (int)Ok(Api.Get("api/en/products/1?customerID=" + otherCustomerID))["ProductImages"].Single()["ProductImageID"];
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Post("api/en/products/resizeproductimage", ResizeRequest(missingFileID, true, "missing.jpg")).Status);
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Post("api/en/products/resizeproductimage", ResizeRequest(2, false, "missing.jpg")).Status);
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Post("api/en/products/resizeproductimage", ResizeRequest(999999, false, "missing.jpg")).Status);
        }

        // An .xlsx of one sheet whose cells are inline strings, as ExcelDataReader reads them.
        static byte[] Workbook(params string[][] rows)
        {
            // The cells below are inline strings, so the package needs no shared-strings part.
            var sheet = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?><worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>");
            for (int r = 0; r < rows.Length; r++)
            {
                // Row numbers in the sheet start at 1, so array row r is written as r + 1.
                sheet.Append("<row r=\"" + (r + 1) + "\">");
                // Empty strings produce no cell at all, leaving a gap in the row rather than an
                // empty cell. The cell reference is a single letter for columns 0 to 25, and "A"
                // plus a letter from 26 on, so column 26 is AA and column 33 is AH; this covers up
                // to column 51.
                for (int c = 0; c < rows[r].Length; c++)
                    if (rows[r][c] != "")
                        sheet.Append("<c r=\"" + (c < 26 ? "" : "A") + (char)('A' + c % 26) + (r + 1) + "\" t=\"inlineStr\"><is><t>" + rows[r][c] + "</t></is></c>");
                sheet.Append("</row>");
            }
            sheet.Append("</sheetData></worksheet>");

            // The least a package needs to open as a workbook: content types, the root
            // relationship to the workbook, the workbook with one sheet, its relationship to that
            // sheet, and the sheet itself.
            var parts = new[]
            {
                new[] { "[Content_Types].xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>" },
                new[] { "_rels/.rels", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>" },
                new[] { "xl/workbook.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><sheets><sheet name=\"Users\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>" },
                new[] { "xl/_rels/workbook.xml.rels", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>" },
                new[] { "xl/worksheets/sheet1.xml", sheet.ToString() }
            };
            // The archive is opened with leaveOpen true and disposed before ToArray, because the
            // zip's central directory is written only on disposal and the stream must still be
            // readable afterwards.
            using (var stream = new MemoryStream())
            {
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                    foreach (var part in parts)
                        using (var writer = new StreamWriter(zip.CreateEntry(part[0]).Open()))
                            writer.Write(part[1]);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Pads the given values to 34 columns, A to AH. The last column is always set to "N", even
        /// on the header row. More than 34 values would make CopyTo throw.
        /// </summary>
        static string[] Row(params string[] first)
        {
            var row = Enumerable.Repeat("", 34).ToArray();
            first.CopyTo(row, 0);
            row[33] = "N";
            return row;
        }

        /// <summary>
        /// Posts a multipart form like a browser upload: the extra values go in fields named
        /// field0, field1 and so on in the order given, and the workbook bytes go in a part named
        /// "file" with the given file name. Only the status and text are filled into the Answer.
        /// </summary>
        static Api.Answer Upload(string path, string fileName, byte[] file, params string[] form)
        {
            using (var client = new HttpClient())
            using (var content = new MultipartFormDataContent())
            {
                // The routes take these values by position, such as the customer id and then
                // "shop".
                for (int i = 0; i < form.Length; i++)
                    content.Add(new StringContent(form[i]), "field" + i);
                content.Add(new ByteArrayContent(file), "file", fileName);
                var response = client.PostAsync(Api.Root + path, content).Result;
                // Both calls block on .Result, like the rest of the helpers, so each test runs its
                // requests one after another.
                return new Api.Answer { Status = response.StatusCode, Text = response.Content.ReadAsStringAsync().Result };
            }
        }

        /// <summary>
        /// Each data row misses one required value; the route still reports success and lists one
        /// error per row, keyed by the e-mail in UserName.
        /// </summary>
        [Test]
        public void BulkUserCreationReadsTheUploadedWorkbookAndReportsRowsInError()
        {
            // The first row is a header and produces no error; only the two data rows are
            // reported.
            var file = Workbook(Row("First name", "Last name", "Email", "Phone", "Reward points"),
                Row("Ann", "Lee", "ann@example.com", "12345678", ""),
                Row("Bo", "", "bo@example.com", "87654321", "10"));
            var answer = Ok(Upload("api/en/BulkCreation/BulkUserCreationV1", "users.xlsx", file, "42", "shop"));
            Assert.IsTrue((bool)answer["IsSuccess"]);
            // ToDictionary would throw if two errors had the same UserName, so this also checks
            // there is one error per user.
            var errors = answer["creationError"].ToDictionary(e => (string)e["UserName"], e => (string)e["Error"]);
            Assert.AreEqual("RewardPoints Should Not be Empty", errors["ann@example.com"]);
            Assert.AreEqual("LastName Should Not be Empty", errors["bo@example.com"]);
        }

        /// <summary>
        /// The V1 layout creates the user once, a second upload of the same file is refused per
        /// row, and the first layout's route creates a second user on the same shop.
        /// </summary>
        [Test]
        public void BulkUserCreationCreatesEachUserOnceOnTheWebshop()
        {
            string first = "Bulk" + Api.NewID();
            int customerID = CreateWebshop(first + "shop");
            var row = Row(first, "Lee", first.ToLower() + "@example.com", "12345678", "10", "Acme", "Sales", "Buyer", "HQ", "Vejle");
            // Column 18 (S) is set to "Y" here, and the first-layout row below does the same.
            row[18] = "Y";
            // Only the first header column is filled; the header row is not read for data.
            var file = Workbook(Row("First name"), row);

            var created = Ok(Upload("api/en/BulkCreation/BulkUserCreationV1", "users.xlsx", file, customerID.ToString(), "shop"));
            Assert.IsEmpty(created["creationError"]);
            // The user is found by first name on the shop, and there must be exactly one.
            var user = Ok(Api.Get("api/en/users?name=" + first + "&customerID=" + customerID)).Single();
            Assert.AreEqual(first.ToLower() + "@example.com", (string)user["EmailID"]);

            var again = Ok(Upload("api/en/BulkCreation/BulkUserCreationV1", "users.xlsx", file, customerID.ToString(), "shop"));
            // Uploading the same file again leaves exactly one error, for the existing user name.
            StringAssert.StartsWith("User with this username already exists", (string)again["creationError"].Single()["Error"]);

            // the first workbook layout: user name, full name, password, ..., role, ..., company, phone, e-mail, ..., reward points
            var older = Row(first + "x", first + " Marie Lee", "Secret7x", "Sales", "Buyer", "User", "", "", "Acme", "12345678", first.ToLower() + "x@example.com");
            older[18] = "Y";
            // Column 31 (AF) holds the reward points in this layout.
            older[31] = "10";
            // This route is posted only the customer id as its form field, unlike V1, which also
            // takes "shop".
            Assert.IsEmpty(Ok(Upload("api/en/BulkCreation/BulkUserCreation", "users.xlsx", Workbook(Row("Username"), older), customerID.ToString()))["creationError"]);
            // "%20Marie" adds the middle name, so the search matches the full name written in the
            // second column.
            Assert.AreEqual(first.ToLower() + "x@example.com", (string)Ok(Api.Get("api/en/users?name=" + first + "%20Marie&customerID=" + customerID)).Single()["EmailID"]);
        }

        /// <summary>
        /// The file name's extension decides whether the file is read: the same bytes are refused
        /// as .csv or .txt but taken as .xlsx.
        /// </summary>
        [Test]
        public void BulkCreationRejectsOtherFilesAndMissingFields()
        {
            // Rows are given unpadded here, so this workbook has only columns A and B.
            var file = Workbook(new[] { "Username", "Name" }, new[] { "b", "B" });
            // An unsupported extension is answered with 200 and an ErrorMessage member rather than
            // an error status.
            Assert.AreEqual("The file format is not supported.", (string)Ok(Upload("api/en/BulkCreation/BulkUserCreation", "users.csv", file, "42"))["ErrorMessage"]);
            // A customer id that isn't a number, "none", gives 400; so does a V1 upload whose
            // second field is a single space.
            Assert.AreEqual(HttpStatusCode.BadRequest, Upload("api/en/BulkCreation/BulkUserCreation", "users.xlsx", file, "none").Status);
            Assert.AreEqual(HttpStatusCode.BadRequest, Upload("api/en/BulkCreation/BulkUserCreationV1", "users.xlsx", file, "42", " ").Status);

            // The products route answers a bare JSON string: empty for the .xlsx file, the format
            // message for the .txt file.
            Assert.AreEqual("", (string)Ok(Upload("api/en/BulkCreation", "products.xlsx", file)));
            Assert.AreEqual("The file format is not supported.", (string)Ok(Upload("api/en/BulkCreation", "products.txt", file)));
        }

        // supplier 2300's mug (12.50 EUR) and cup (9.90 EUR) come from seed.sql; EUR 7.46, USD 6.90 in DKK
        [Test]
        public void PreviewAndSearchAnswerPricesInTheCurrencyAskedWithTheShopsOwnDiscount()
        {
            // A new shop is given a 10 percent discount on supplier 2300's mug, which the preview
            // reports separately from the price.
            int shop = Api.NewID();
            Ok(Api.Post("api/en/CustomersProductInfo", new { BasicProductInfo = new[] { new { CustomerID = shop, ProductID = 2300, ProductDiscountPercentage = 10, Action = 1 } } }));
            var dkk = Ok(Api.Get("api/en/productspreview/2300?customerID=" + shop));
            Assert.AreEqual("DKK", (string)dkk["CurrencyCode"]);
            // 12.50 EUR times 7.46 gives 93.25 DKK, the listed price; the 10 percent shows only in
            // DiscountPercentage.
            Assert.AreEqual(93.25m, (decimal)dkk["ProductPrices"].Single()["Price"]);
            Assert.AreEqual(10, (int)dkk["DiscountPercentage"]);
            var usd = Ok(Api.Get("api/en/productspreview/2300?currencyID=3&customerID=" + shop));
            Assert.AreEqual("USD", (string)usd["CurrencyCode"]);
            // 93.25 DKK divided by 6.90 is about 13.514 USD; the expected 13.52 matches that
            // amount rounded up to the cent.
            Assert.AreEqual(13.52m, (decimal)usd["ProductPrices"].Single()["Price"]);
            // Product 2370 gets a 20 percent discount from the shop, which must mark it as
            // discounted.
            Ok(Api.Post("api/en/CustomersProductInfo", new { BasicProductInfo = new[] { new { CustomerID = shop, ProductID = 2370, ProductDiscountPercentage = 20, Action = 1 } } }));
            Assert.IsTrue((bool)Ok(Api.Get("api/en/products/2370?customerID=" + shop))["IsDiscountedProduct"]); // its own 5% ended in 2025

            // Searches supplier 2300 for prices from 80 to 100 in the given currency and keeps the
            // ids found.
            int[] Found(int currencyID) => Ok(Api.Post("api/en/search", new { SupplierID = 2300, CurrencyID = currencyID, PriceFrom = 80, PriceTo = 100 }))["ItemsCollection"]
                .Select(p => (int)p["ProductID"]).ToArray();
            // In currency 2 the mug's 93.25 lies within 80 to 100; in currency 1 its 12.50 does
            // not, so nothing is found.
            Assert.AreEqual(new[] { 2300 }, Found(2));
            Assert.IsEmpty(Found(1));

            // the print pen's 4 DKK with its 1.50 DKK pad print, both in EUR
            var pen = Ok(Api.Post("api/en/search", new { ProductID = 2201, CustomerID = 2201, CurrencyID = 1, ShowPricesIncludingLogoType = 1 }));
            // 4 / 7.46 is about 0.536 and 1.50 / 7.46 about 0.201; the expected 0.75 matches each
            // rounded up to 0.54 and 0.21 and then added.
            Assert.AreEqual(0.75m, (decimal)pen["ItemsCollection"].Single()["MinPrice"]);
        }

        /// <summary>
        /// One user likes the cup twice, reviews it twice and reviews its supplier once; the
        /// product read then carries the totals and averages.
        /// </summary>
        [Test]
        public void AProductIsReadWithItsLikesReviewsGroupAndSupplierRank()
        {
            int user = Api.NewID();
            Ok(Api.Post("api/en/productlikes", new { ProductID = 2301, UserID = user, Quantity = 100 }));
            Ok(Api.Post("api/en/productlikes", new { ProductID = 2301, UserID = user, Quantity = 50 }));
            Ok(Api.Post("api/en/productreviews", new { ProductID = 2301, UserID = user, Rank = 4, Title = "Good", Comment = "Sturdy" }));
            Ok(Api.Post("api/en/productreviews", new { ProductID = 2301, UserID = user, Rank = 5, Title = "Fine", Comment = "Nice print" }));
            Ok(Api.Post("api/en/supplierreviews", new { SupplierID = 2300, UserID = user, Rank = 3, Title = "Slow", Comment = "Late" }));

            var cup = Ok(Api.Get("api/en/products/2301"));
            // The two likes add to 100 + 50 = 150 in quantity and count as two likes.
            Assert.AreEqual(150, (int)cup["TotalLikedQuantity"]);
            Assert.AreEqual(2, (int)cup["TotalNumberOfLikes"]);
            // Reviews of rank 4 and 5 average to 4.5; the single supplier review gives 3.
            Assert.AreEqual(4.5, (double)cup["AverageProductReviewRank"]);
            Assert.AreEqual(3, (double)cup["AverageSupplierReviewRank"]);
            Assert.AreEqual("Catalogue cups", (string)cup["ProductGroupName"]);
        }

        [Test]
        public void AProductIsReadWithItsDefaultLogo()
        {
            // the print pen (seed.sql, cart prices) has one print price, pad print in one colour, marked as the default
            var pen = Ok(Api.Get("api/en/products/2201"));
            // The pen's only logo type, pad print, is its default, while no default position is
            // set, so that member is JSON null.
            Assert.AreEqual(2201, (int)pen["DefaultLogoTypeID"]);
            Assert.AreEqual("Pad print", (string)pen["ProductLogoTypes"].Single()["Name"]);
            Assert.AreEqual(JTokenType.Null, pen["DefaultLogoPositionID"].Type);
            // currencyID=1 with customer 2201 gives the same prices in EUR, which the checks below
            // expect.
            var inEuros = Ok(Api.Get("api/en/products/2201?currencyID=1&customerID=2201"));
            var print = inEuros["ProductPrices"].Single()["ProductPrintPrices"].Single();
            // 1.50 / 7.46 is about 0.201, and 0.21 matches that rounded up to the cent.
            Assert.AreEqual(0.21m, (decimal)print["Price"]); // 1.50 DKK in EUR
            Assert.AreEqual(5.37m, (decimal)print["SetupCost"]);
            // its packing at 3.00 DKK, the gift box at 2.00 and the DK fee of 0.20, in EUR as well
            var packing = inEuros["ProductAdditionalCosts"].Single();
            // 3.00, 2.00 and 0.20 DKK divided by 7.46 are about 0.402, 0.268 and 0.027, which
            // match 0.41, 0.27 and 0.03 rounded up; the array order is packing, gift box, then the
            // fee.
            Assert.AreEqual(new[] { 0.41m, 0.27m, 0.03m }, new[] { packing["Prices"].Single(), packing["ProductAdditionalCostOptions"].Single()["Prices"].Single(), inEuros["ProductGovernmentalCosts"].Single() }.Select(c => (decimal)c["Price"]).ToArray());
        }

        [Test]
        public void APreviewOffersTheFirstProductionLineNotDeleted()
        {
            // product 2371 (seed.sql) has lines 2371 and 2372, both still to be produced
            Assert.IsTrue((bool)Ok(Api.Delete("api/en/productionlines/2371")));
            Assert.AreEqual(2372, (int)Ok(Api.Get("api/en/productspreview/2371"))["PriorityProductionLineID"]);
        }
    }
}
