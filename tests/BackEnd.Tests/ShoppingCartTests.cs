/*
 * Drives the back end's shopping cart and transport pricing through its HTTP API, then checks
 * status codes, JSON fields and computed totals. Browser makes a fresh anonymous browser id so
 * each cart starts empty, and Item builds a cart line for the seeded product. Cart prices a cart
 * and requires OK, while PenCart adds one seeded pen and returns the raw priced answer. Inside a
 * test, calls run in order because a cart only reflects the handling prices, rates and items
 * posted before it is read. No test removes the shop settings it posts, such as handling prices or
 * profit, commission and fee rates.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using static BackEnd.Tests.Workbooks;

namespace BackEnd.Tests
{
    /// <summary>
    /// Each expected number below is traced from the seeded prices named in the comments,
    /// multiplied by the 25% VAT where the cart shows prices with VAT.
    /// </summary>
    public class ShoppingCartTests
    {
        // the seeded product (ProductID 11001, 10 pieces a unit of 1.5 kg, sent from PL) on the web shops 11001, 11002 and 11003:
        // 12.00 a piece up to 99 pieces, 10.00 from 100, prices without a position
        const int Product = 11001, Shop = 11001, PriceShop = 11002, TierShop = 11003;

        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes, so every call names a new browser,
        /// and carts from other tests or earlier runs never mix in.
        /// </summary>
        static string Browser() => "browser-" + Guid.NewGuid().ToString("N");

        /// <summary>
        /// A null ShoppingCartItemID adds a line, and an existing id updates that line. The
        /// delivery date 60 days out lies beyond the product's one to two week lead time, so the
        /// cart keeps the date as given.
        /// </summary>
        static object Item(string browser, int quantity, int? id = null) => new
        {
            ShoppingCartItemID = id, UserBrowserID = browser, ProductID = Product, OrderedQuantity = quantity,
            DeliveryDate = DateTime.Today.AddDays(60), isSampleWithoutLogo = false, isSampleWithLogo = false, isChecked = true
        };

        /// <summary>
        /// Passing answer.Text as the assertion message means a failure shows the server's response
        /// body, not only the status.
        /// </summary>
        static JToken Cart(object body)
        {
            var answer = Api.Post("api/en/GetShoppingCart", body);
            Assert.AreEqual(HttpStatusCode.OK, answer.Status, answer.Text);
            return answer.Json;
        }

        [Test]
        public void ACartItemIsAddedReadUpdatedAndDeleted()
        {
            // This browser id is the cart's only identity in this test, together with the shop
            // 11001.
            string browser = Browser();
            // The add call answers with the stored items, and each one carries the id the back end
            // gave it.
            var added = Api.Post("api/en/AddUpdateShoppingCartItems", new { CustomerID = Shop, UserBrowserID = browser, Items = new[] { Item(browser, 60) } });
            Assert.AreEqual(HttpStatusCode.OK, added.Status, added.Text);
            // Single fails unless exactly one line came back, which also proves the add did not
            // duplicate the item.
            int id = (int)added.Json["Items"].Single()["ShoppingCartItemID"];

            // The cart is read with no currency or delivery country. Its two ProductPrices are
            // 12.00 × 1.25 = 15 and 10.00 × 1.25 = 12.5, one per quantity tier.
            var item = Cart(new { CustomerID = Shop, UserBrowserID = browser })["Items"].Single();
            Assert.AreEqual(id, (int)item["ShoppingCartItemID"]);
            Assert.AreEqual(60, (int)item["OrderedQuantity"]);
            Assert.AreEqual("Cart mug", (string)item["ProductName"]);
            // without a delivery country the prices shown hold the VAT of the shop's country (DK, 25%)
            Assert.AreEqual(new[] { 15m, 12.5m }, item["ProductPrices"].Select(p => (decimal)p["Price"]).ToArray());

            // The singular endpoint takes one Item carrying the existing id, so it changes the
            // quantity in place rather than adding a second line. Both its answer and a fresh read
            // are checked.
            var updated = Api.Post("api/en/AddUpdateShoppingCartItem", new { CustomerID = Shop, UserBrowserID = browser, Item = Item(browser, 80, id) });
            Assert.AreEqual(HttpStatusCode.OK, updated.Status, updated.Text);
            Assert.AreEqual(80, (int)updated.Json["Item"]["OrderedQuantity"]);
            Assert.AreEqual(80, (int)Cart(new { CustomerID = Shop, UserBrowserID = browser })["Items"].Single()["OrderedQuantity"]);

            // Deleting goes by a list of item ids, and the cart read afterwards must have no items
            // left.
            var deleted = Api.Post("api/en/DeleteShoppingCartItems", new { CustomerID = Shop, UserBrowserID = browser, DeleteShoppingCartItemIDs = new[] { id } });
            Assert.AreEqual(HttpStatusCode.OK, deleted.Status, deleted.Text);
            Assert.IsEmpty(Cart(new { CustomerID = Shop, UserBrowserID = browser })["Items"]);

            // the product is delivered in 1 to 2 weeks: a delivery in 3 days moves to the earliest day it can be made
            var soon = JObject.FromObject(Item(browser, 100));
            // The anonymous object is read-only, so the date is changed on its JSON copy before
            // posting.
            soon["DeliveryDate"] = DateTime.Today.AddDays(3);
            // The answer is not checked here, because the next read shows what was stored.
            Api.Post("api/en/AddUpdateShoppingCartItems", new { CustomerID = Shop, UserBrowserID = browser, Items = new[] { soon } });
            var moved = Cart(new { CustomerID = Shop, UserBrowserID = browser, CurrencyID = 2, InitialDeliveryCountry = "DK" })["Items"].Single();
            // The expected earliest date is today plus 2 × 7 + 1 = 15 days, which is past the far
            // end of the two-week lead time. Only the date part is compared, so the time of day
            // plays no part.
            Assert.AreEqual(DateTime.Today.AddDays(2 * 7 + 1), ((DateTime)moved["EarliestDeliveryDate"]).Date);

            // The shipping method list must hold an entry named "Air" that is not marked deleted.
            Assert.IsTrue(Api.Get("api/en/GetShippingMethod").Json.Any(m => (string)m["ShippingName"] == "Air" && !(bool)m["IsDeleted"]));
            var drafts = Api.Get("api/en/DeleteExpiredDraftShoppingCartItems");
            Assert.AreEqual(HttpStatusCode.OK, drafts.Status, drafts.Text);
            // The purge endpoint answers with a plain number, and here it must be 0.
            Assert.AreEqual(0, (int)drafts.Json);
        }

        [Test]
        public void CartRequestsMissingWhatTheyNeedAreRefused()
        {
            // Each request lacks one thing it needs. This one has a shop but no browser, the next
            // a browser but no shop. Then come an empty item list, an item without a browser id, a
            // single-item call without an Item, and a delete without ids. All six must answer
            // BadRequest.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/GetShoppingCart", new { CustomerID = Shop }).Status);
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/GetShoppingCart", new { UserBrowserID = Browser() }).Status);
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/AddUpdateShoppingCartItems", new { CustomerID = Shop, Items = new object[0] }).Status);
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/AddUpdateShoppingCartItems", new { CustomerID = Shop, Items = new[] { Item(null, 5) } }).Status);
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/AddUpdateShoppingCartItem", new { CustomerID = Shop }).Status);
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/DeleteShoppingCartItems", new { CustomerID = Shop, UserBrowserID = Browser() }).Status);
        }

        [Test]
        public void AShippingPriceRequestIsMailedToTheLogisticsWithTheWeightOfEachItem()
        {
            // Going back one second lets a mail sent in the same second as this line still count
            // as after since.
            var since = DateTime.UtcNow.AddSeconds(-1);
            // Eight random hex digits make the buyer's address unique, so the mail lookup finds
            // only this test's mail.
            string user = "buyer" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@cart.example";
            var sent = Api.Post("api/en/SendShippingPricemail", new
            {
                UserName = "Carl Cart", UserEmail = user, UserCompanyName = "Cart ApS", InvoiceCountry = "Denmark", InvoiceCountryPostalCode = "8000",
                DeliveryCountry = "Norway", DeliveryCountryPostalCode = "0150", ShipmentType = "Sea", CustomerID = Shop,
                Items = new object[]
                {
                    new { ItemNumber = "CM-1", ItemName = "Cart mug", Quantity = 100, Weight = 1.5, PiecesPerUnit = 10, DeliveryDate = new DateTime(2027, 3, 1) },
                    new { ItemName = "Cart pen", Quantity = 4, Weight = 0.5 }
                }
            });
            // Success is the literal body "true".
            Assert.AreEqual("true", sent.Text, sent.Text);

            // MailTo is given the start time, the logistics recipient header and the buyer's
            // address, and it returns the text of the matching mail.
            string mail = EmailsTests.MailTo(since, "To: logistics@localhost", user);
            StringAssert.Contains("Subject: Shipping price request: Sea", mail);
            StringAssert.Contains("Cc: sales@localhost", mail);
            StringAssert.Contains("<p>User name: Carl Cart</p>", mail);
            StringAssert.Contains("<p>Delivery country: Norway 0150</p>", mail);
            StringAssert.Contains("<p>Item number CM-1</p>", mail);
            // For the mug, 100 pieces at 10 a unit make 10 units of 1.5 kg, so the total weight is
            // 15.
            StringAssert.Contains("<p>Total weight 15</p>", mail);
            // The delivery date is written day-month-year with dashes.
            StringAssert.Contains("<p>Delivery date 01-03-2027</p>", mail);
            StringAssert.Contains("<p>Product name Cart pen</p>", mail);
            // The pen has no PiecesPerUnit, so its weight is quantity times weight: 4 × 0.5 = 2.
            StringAssert.Contains("<p>Total weight 2</p>", mail);

            // A null body answers "false" rather than an error status.
            Assert.AreEqual("false", Api.Post("api/en/SendShippingPricemail", null).Text);
        }

        [Test]
        public void TheCartIsPricedWithTransportAndHandling()
        {
            // Shop 11002 handles at 5.50 an order item with at least 20.00 a suborder, priced in
            // currency 2.
            Assert.AreEqual("true", Api.Post("api/en/transportationhandlingcostprices", new { CustomerID = PriceShop, PricePerOrderItem = 5.5m, MinimumPricePerSuborder = 20m, CurrencyID = 2 }).Text);
            // This adds a transport rate to price list 9 from PL to NO for service type 4: up to
            // 20 kg for 300.00.
            Assert.AreEqual("true", Api.Post("api/en/transportationcosts/pricedetails", new { PriceListID = 9, SendingFromCountryRegionCode2 = "PL", SendingToCountryRegionCode2 = "NO", ShipmentServiceTypeID = 4, CalculationType = "Interval", Mass = 20m, Price = 300m }).Text);
            string browser = Browser();
            // At 100 pieces the item falls in the 10.00 tier.
            Api.Post("api/en/AddUpdateShoppingCartItems", new { CustomerID = PriceShop, UserBrowserID = browser, Items = new[] { Item(browser, 100) } });

            var query = new { CustomerID = PriceShop, UserBrowserID = browser, CurrencyID = 2, CustomerCountry = "DK", InitialDeliveryCountry = "NO", DeliveryCountry = "NO" };
            // The cart needs the customer and delivery countries before transport can be priced.
            var cart = Cart(query);
            // 100 pieces at 10.00; 10 units of 1.5 kg = 15 kg at the 20 kg rate 300.00; handling 5.50 an item, at least 20.00 a suborder
            Assert.AreEqual(1000m, (decimal)cart["ProductAmount"]);
            // The order transport total of 320 is the 300.00 rate plus the 20.00 handling, so
            // handling is counted inside it.
            Assert.AreEqual(320m, (decimal)cart["OrderTotalTransportationCost"]);
            // One item at 5.50 is below the 20.00 minimum a suborder, so the minimum is charged.
            Assert.AreEqual(20m, (decimal)cart["OrderTotalHandlingCost"]);
            // TotalWithoutVAT is 1000 for the products plus 320 for transport and handling, making
            // 1320.
            Assert.AreEqual(1320m, (decimal)cart["TotalWithoutVAT"]);
            Assert.IsTrue((bool)cart["isTransportationCalculated"]);
            // The VAT amount is checked against the percentage the cart itself returns, rounded to
            // 2 decimals, so the test does not fix the rate.
            Assert.AreEqual(Math.Round(1320m * (decimal)(double)cart["VATPercentage"] / 100, 2), (decimal)cart["VATAmount"]);
            Assert.AreEqual(1320m + (decimal)cart["VATAmount"], (decimal)cart["GrandTotal"]);
            var price = cart["Items"].Single()["Price"];
            Assert.AreEqual(300m, (decimal)price["TransportationCost"]);
            // Carton weight is 10 units × 1.5 kg = 15.
            Assert.AreEqual(15.0, (double)price["CartonWeight"]);

            // With no shipping methods chosen for any suborder, this endpoint must give the same
            // 1320 as the cart.
            var bySuborders = Api.Post("api/en/GetShopingCartItemTransportationCost", new { CustomerID = PriceShop, UserBrowserID = browser, CurrencyID = 2, CustomerCountry = "DK", InitialDeliveryCountry = "NO", DeliveryCountry = "NO", OrderItemShippingMethods = new object[0] });
            Assert.AreEqual(HttpStatusCode.OK, bySuborders.Status, bySuborders.Text);
            Assert.AreEqual(1320m, (decimal)bySuborders.Json["TotalWithoutVAT"]);
            // the shop's handling price in DKK, converted for a cart in EUR
            Assert.AreEqual(2.69m, (decimal)Cart(new { query.CustomerID, query.UserBrowserID, CurrencyID = 1, query.CustomerCountry, query.InitialDeliveryCountry, query.DeliveryCountry })["OrderTotalHandlingCost"]);

            // a shop without a handling price charges none
            var noHandling = PenCart(2201, new { CurrencyID = 2, CustomerCountry = "DK", InitialDeliveryCountry = "SE", DeliveryCountry = "SE" }, logo: false);
            // Shop 2201 has no handling price posted here, and the pen is added without a logo.
            Assert.AreEqual(HttpStatusCode.OK, noHandling.Status, noHandling.Text);
            Assert.AreEqual(0m, (decimal)noHandling.Json["OrderTotalHandlingCost"]);
        }

        [Test]
        public void PricesFollowTheQuantityTierTheShopAndTheRatesThereAre()
        {
            // A handling price is set for shop 11001 as well, so the missing transport below is
            // not down to missing handling.
            Api.Post("api/en/transportationhandlingcostprices", new { CustomerID = Shop, PricePerOrderItem = 1m, MinimumPricePerSuborder = 1m, CurrencyID = 2 });
            string browser = Browser();
            Api.Post("api/en/AddUpdateShoppingCartItems", new { CustomerID = Shop, UserBrowserID = browser, Items = new[] { Item(browser, 50) } });
            // no rate from PL to France: the products are priced, the transport is not
            var cart = Cart(new { CustomerID = Shop, UserBrowserID = browser, CurrencyID = 2, CustomerCountry = "DK", InitialDeliveryCountry = "FR", DeliveryCountry = "FR" });
            // 50 pieces are below 100, so the 12.00 tier applies: 50 × 12.00 = 600.
            Assert.AreEqual(600m, (decimal)cart["ProductAmount"]);
            Assert.IsFalse((bool)cart["isTransportationCalculated"]);

            // a web shop that doesn't carry the product: its item is left out of the price
            string other = Browser();
            // Shop 11999 is not one of the three shops that carry the product.
            Api.Post("api/en/AddUpdateShoppingCartItems", new { CustomerID = 11999, UserBrowserID = other, Items = new[] { Item(other, 50) } });
            var notCarried = Cart(new { CustomerID = 11999, UserBrowserID = other, CurrencyID = 2, CustomerCountry = "DK", InitialDeliveryCountry = "FR", DeliveryCountry = "FR" });
            // The item still appears in the cart, but it adds nothing to the amount and is marked
            // not valid.
            Assert.AreEqual(0m, (decimal)notCarried["ProductAmount"]);
            Assert.IsFalse((bool)notCarried["Items"].Single()["Price"]["isItemValid"]);
        }

        [Test]
        public void APriceDetailIsCreatedReadUpdatedAndDeleted()
        {
            // Price list 7 gets an interval rate from CN to SE by country codes: up to 10 kg for
            // 150.00.
            Assert.AreEqual("true", Api.Post("api/en/transportationcosts/pricedetails", new { PriceListID = 7, SendingFromCountryRegionCode2 = "CN", SendingToCountryRegionCode2 = "SE", ShipmentServiceTypeID = 6, CalculationType = "Interval", Mass = 10m, Price = 150m }).Text);
            // The second detail addresses the regions by ids 9 and 3 and charges 12.00 a kilo from
            // 1 kg.
            Assert.AreEqual("true", Api.Post("api/en/transportationcosts/pricedetails", new { PriceListID = 7, SendingFromCountryRegionId = 9, SendingToCountryRegionId = 3, ShipmentServiceTypeID = 6, CalculationType = "PerKilo", Mass = 1m, Price = 12m }).Text);
            // Reading by ids 9 and 3 returns both details, so the codes CN and SE and those ids
            // name the same regions.
            var details = Api.Get("api/en/transportationcosts/pricedetails?priceListID=7&sendingFrom=9&sendingTo=3").Json;
            Assert.AreEqual(2, details.Count());
            var interval = details.Single(d => (string)d["CalculationType"] == "Interval");
            Assert.AreEqual("TNT Standard", (string)interval["ShipmentServiceType"]);
            Assert.AreEqual("Sweden", (string)interval["SendingToCountryName"]);
            int id = (int)interval["PriceMatrixDetailID"];

            // within the interval its price, beyond it the price per kilo
            Assert.AreEqual(150.0, (double)Api.Get("api/en/transportationcosts?originCountryCodeId=CN&destinationCountryCodeId=SE&mass=8&momentOfPayment=2026-06-01").Json);
            // 15 kg exceeds the interval, so the per-kilo rate applies: 15 × 12.00 = 180.
            Assert.AreEqual(180.0, (double)Api.Get("api/en/transportationcosts?originCountryCodeId=CN&destinationCountryCodeId=SE&mass=15&momentOfPayment=2026-06-01").Json);
            // in two packages of 7.5 kg each, a volume item in three units of 5 kg each
            Assert.AreEqual(300.0, (double)Api.Get("api/en/transportationcosts?originCountryCodeId=CN&destinationCountryCodeId=SE&mass=15&momentOfPayment=2026-06-01&numberOfPackages=2").Json);
            // Two packages of 7.5 kg each fit the interval: 2 × 150 = 300. Three volume units of 5
            // kg each give 3 × 150 = 450.
            Assert.AreEqual(450.0, (double)Api.Get("api/en/transportationcosts?originCountryCodeId=CN&destinationCountryCodeId=SE&mass=15&momentOfPayment=2026-06-01&numberOfPackages=2&numberOfUnits=3&isVolumeItem=true").Json);

            // The update posts only the new price to the detail's id.
            Assert.AreEqual("true", Api.Post("api/en/transportationcosts/pricedetails/" + id, new { Price = 175m }).Text);
            Assert.AreEqual(175m, (decimal)Api.Get("api/en/transportationcosts/pricedetails?priceListID=7&sendingFrom=9&sendingTo=3").Json.Single(d => (int)d["PriceMatrixDetailID"] == id)["Price"]);

            Assert.AreEqual("true", Api.Delete("api/en/transportationcosts/pricedetails/" + id).Text);
            // A second delete of the same id answers "false", because it is already gone.
            Assert.AreEqual("false", Api.Delete("api/en/transportationcosts/pricedetails/" + id).Text);
            // Only the per-kilo detail is left.
            Assert.AreEqual(1, Api.Get("api/en/transportationcosts/pricedetails?priceListID=7&sendingFrom=9&sendingTo=3").Json.Count());

            Assert.IsTrue(Api.Get("api/en/transportationcosts/organisations").Json.Any(o => (string)o["Title"] == "DSV"));
            // Price list 1 appears only when the history flag asks for it.
            Assert.IsFalse(Api.Get("api/en/transportationcosts/pricelists").Json.Any(p => (int)p["PriceListID"] == 1));
            Assert.IsTrue(Api.Get("api/en/transportationcosts/pricelists?history=true").Json.Any(p => (int)p["PriceListID"] == 1));
            Assert.IsTrue(Api.Get("api/en/transportationcosts/regions").Json.Any(r => (string)r["CountryRegionCode2"] == "C1"));
            Assert.IsTrue(Api.Get("api/en/transportationcosts/shipmenttypes").Json.Any(t => (string)t["Title"] == "Pallet"));
            Assert.IsTrue(Api.Get("api/en/transportationcosts/shipmentservicetypes").Json.Any(t => (int)t["ShipmentServiceTypeID"] == 13));
        }

        [Test]
        public void PriceDetailsNeedTheirFieldsAndTheirList()
        {
            // The first request has no PriceListID and the second an unknown calculation type, so
            // both are BadRequest. An unknown region code is refused with "false".
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/transportationcosts/pricedetails", new { SendingFromCountryRegionCode2 = "CN", SendingToCountryRegionCode2 = "SE", ShipmentServiceTypeID = 6, CalculationType = "Interval", Mass = 1m }).Status);
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/transportationcosts/pricedetails", new { PriceListID = 7, SendingFromCountryRegionCode2 = "CN", SendingToCountryRegionCode2 = "SE", ShipmentServiceTypeID = 6, CalculationType = "Flat", Mass = 1m }).Status);
            Assert.AreEqual("false", Api.Post("api/en/transportationcosts/pricedetails", new { PriceListID = 7, SendingFromCountryRegionCode2 = "ZZ", SendingToCountryRegionCode2 = "SE", ShipmentServiceTypeID = 6, CalculationType = "Interval", Mass = 1m }).Text);
            // Without a priceListID the listing answers NotFound. Without momentOfPayment the cost
            // query answers BadRequest.
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Get("api/en/transportationcosts/pricedetails?sendingFrom=9&sendingTo=3").Status);
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Get("api/en/transportationcosts?originCountryCodeId=CN&destinationCountryCodeId=SE&mass=8").Status);
        }

        [Test]
        public void HubCountriesAreSavedAndReadBack()
        {
            // The random customer id makes the saved hub a new record on most runs.
            int customer = new Random().Next(200000, 900000);
            var hub = new
            {
                TransportationHubCountry = "DK", TransportationHubCity = "Aarhus", TransportationHubAverageCustomFeePercentage = 2.5,
                TransportationOriginCountries = new[] { new { CountryID = 9, isSelected = true } },
                DestinationCountries = new[] { new { CountryID = 2, isSelected = true }, new { CountryID = 3, isSelected = false } }
            };
            // The customer id goes in the query string and the hub in the body.
            Assert.AreEqual("true", Api.Post("api/en/transportationhubcountries?customerID=" + customer, hub).Text);
            var read = Api.Get("api/en/transportationhubcountries?customerID=" + customer).Json;
            Assert.AreEqual("Aarhus", (string)read["TransportationHubCity"]);
            Assert.AreEqual(2.5, (double)read["TransportationHubAverageCustomFeePercentage"]);
            // Only selected countries are compared, read back as alpha-2 codes, and the unselected
            // id 3 must not appear.
            Assert.AreEqual(new[] { "CN" }, read["TransportationOriginCountries"].Where(c => (bool)c["isSelected"]).Select(c => (string)c["Alpha2Code"]).ToArray());
            Assert.AreEqual(new[] { "DE" }, read["DestinationCountries"].Where(c => (bool)c["isSelected"]).Select(c => (string)c["Alpha2Code"]).ToArray());

            // Reading without a customerID is BadRequest.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Get("api/en/transportationhubcountries").Status);
            // A hub posted without its country and city answers "false".
            Assert.AreEqual("false", Api.Post("api/en/transportationhubcountries?customerID=" + customer, new { hub.TransportationOriginCountries, hub.DestinationCountries }).Text);
        }

        [Test]
        public void HandlingCostsOfAProductCountItsUnits()
        {
            // 95 pieces at 10 a unit need 10 units, because the half unit left over counts as a
            // whole one.
            var costs = Api.Get("api/en/transportationhandlingcosts?productID=" + Product + "&quantity=95&currencyID=2");
            Assert.AreEqual(HttpStatusCode.OK, costs.Status, costs.Text);
            // Without a customerID no shop VAT is added, so the carton cost is the bare 8.00. The
            // shop's test below expects 10.00.
            Assert.AreEqual(8m, (decimal)costs.Json["CostPerCarton"]);
            Assert.AreEqual(10, (int)costs.Json["NumberOfUnits"]);
            // Leaving out currencyID makes the request BadRequest.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Get("api/en/transportationhandlingcosts?productID=" + Product + "&quantity=95").Status);
        }

        [Test]
        public void UPSPricesAreImportedFromTheirWorkbook()
        {
            // Workbook is given a path and its sheets' rows, and it returns the path, which is
            // deleted once the import has run. Prices are read from the column headed with the
            // destination's zone: 4 for express saver and 2 for expedited. That is why 100, 20 and
            // 80 are taken and the zero columns are not.
            string workbook = Workbook(@"C:\Data\Work\EvraFen\UPS Prices Update 2019\2019_UPS_Import.xlsx",
                ("Zones", new[] { new[] { "Code", "express saver", "expedited" }, new[] { "FR", "4", "2" }, new[] { "Norway", "4", "2" } }),
                ("ExpressSaver", new[] { new[] { "Weight", "1", "2", "3", "4", "41", "42", "5", "6", "61", "7", "8", "9", "10" },
                    new[] { "0.5", "1", "2", "3", "100", "0", "0", "0", "0", "0", "0", "0", "0", "0" }, new[] { "0", "1", "2", "3", "20", "0", "0", "0", "0", "0", "0", "0", "0", "0" } }),
                ("Expedited", new[] { new[] { "Weight", "2", "3", "4", "5", "6" }, new[] { "1", "80", "0", "0", "0", "0" } }));
            var imported = Api.Post("api/en/transportationcosts/import_ups_prices", new { });
            // The file is deleted before any assertion, so a failed check does not leave it
            // behind.
            File.Delete(workbook);
            Assert.AreEqual(HttpStatusCode.OK, imported.Status, imported.Text);
            // Three price details are imported: two express saver rows and one expedited row.
            Assert.AreEqual(3, (int)imported.Json);

            // Dividing a decimal by 1.0000m drops the trailing zeros of its stored scale, so the
            // text reads 0.5 and 100 rather than 0.5000 and 100.0000. Sorting by detail id puts
            // the rows in import order.
            var details = Api.Get("api/en/transportationcosts/pricedetails?priceListID=9&sendingFrom=1&sendingTo=6").Json;
            Assert.AreEqual(new[] { "Interval 0.5 100", "PerKilo 1 20", "Interval 1 80" },
                details.OrderBy(d => (int)d["PriceMatrixDetailID"]).Select(d => (string)d["CalculationType"] + " " + (decimal)d["Mass"] / 1.0000m + " " + (decimal)d["Price"] / 1.0000m).ToArray());
        }

        [Test]
        public void DSVParcelZonesAndRatesAreImportedAndPriceAShipment()
        {
            // The Parcel sheet has one country row, with prices in seven weight bands.
            string workbook = Workbook(@"C:\Data\Work\EvraFen\Misc\DSV transportation prices 2021\DSV_ImportPrices.xlsx",
                ("Parcel", new[] { new[] { "Code", "Export Zone", "2 KG", "5 KG", "10 KG", "15 KG", "20 KG", "25 KG", "30 KG" },
                    new[] { "DE", "1", "60", "70", "80", "90", "100", "110", "120" } }));
            // One row gives one zone, and the seven weight columns from 2 to 30 KG give seven
            // rates.
            Assert.AreEqual(1, (int)Api.Post("api/en/transportationcosts/dsv_parcel_zones", new { }).Json);
            Assert.AreEqual(7, (int)Api.Post("api/en/transportationcosts/dsv_parcel_rates", new { }).Json);
            File.Delete(workbook);

            // A 3 kg parcel from DK to DE gets service type 13.
            Assert.AreEqual(13, (int)Api.Get("api/en/servicetype_dsv?originCountryCode=DK&destinationCountryCode=DE&mass=3").Json);
            // 3 kg is over the 2 KG band and within the 5 KG band, so the price is 70.
            Assert.AreEqual(70.0, (double)Api.Get("api/en/transportationcosts_dsv?originCountryCode=DK&destinationCountryCode=DE&mass=3").Json);
            // no weight, and countries DSV doesn't serve, answer with their error codes
            Assert.AreEqual(-1.0, (double)Api.Get("api/en/transportationcosts_dsv?originCountryCode=DK&destinationCountryCode=DE&mass=0").Json);
            // An origin outside the imported data gives -2, and a weight of 0 gives -1. A missing
            // origin is BadRequest.
            Assert.AreEqual(-2.0, (double)Api.Get("api/en/transportationcosts_dsv?originCountryCode=US&destinationCountryCode=DE&mass=3").Json);
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Get("api/en/transportationcosts_dsv?destinationCountryCode=DE&mass=3").Status);
        }
    

        // the seeded pen 2201 on the DK shops 2201 and 2202: 4.00 a piece, pad print 1 colour 1.50 a piece and 40.00 setup,
        // a DK governmental cost of 0.20 a piece; without a delivery country the prices hold the shop's VAT (25%)
        static Api.Answer PenCart(int shop, object query, int? user = null, bool logo = true)
        {
            // With a user id the cart belongs to that user and no browser id is sent. Otherwise a
            // fresh browser owns it.
            string browser = user == null ? Browser() : null;
            // Logos is null when logo is false, so the pen is then priced without any print.
            var item = new { UserBrowserID = browser, UserID = user, ProductID = 2201, OrderedQuantity = 100, DeliveryDate = DateTime.Today.AddDays(60), isChecked = true,
                Logos = logo ? new[] { new { PrintPriceID = 2201, LogoTypeID = 2201, NumberOfColors = 1 } } : null };
            // The add answer is not checked, and callers see problems through the priced cart.
            Api.Post("api/en/AddUpdateShoppingCartItems", new { CustomerID = shop, UserID = user, UserBrowserID = browser, Items = new[] { item } });
            var cart = JObject.FromObject(query);
            // Merge copies the identity over the query, so the shop, user and browser set here
            // replace any same-named fields in query.
            cart.Merge(JObject.FromObject(new { CustomerID = shop, UserID = user, UserBrowserID = browser }));
            // The raw answer is returned rather than Cart's checked JSON, so callers can also
            // assert a refused status.
            return Api.Post("api/en/GetShoppingCart", cart);
        }

        [Test]
        public void ACartItemWithALogoIsPricedWithItsPrintPrice()
        {
            // A delivery to SE carries no governmental cost, which leaves only the product and the
            // print.
            var price = PenCart(2201, new { CurrencyID = 2, InitialDeliveryCountry = "SE" }).Json["Items"].Single()["Price"];
            Assert.IsTrue((bool)price["isItemValid"]);
            Assert.AreEqual("Pad print", (string)price["Logos"].Single()["LogoTypeName"]);
            // 100 x 1.50 and 40.00 setup, with VAT
            Assert.AreEqual(238m, (decimal)price["TotalLogosPrice"]);
            // The pen is 100 × 4.00 × 1.25 = 500, and adding the 238 for the print gives 738.
            Assert.AreEqual(738m, (decimal)price["TotalWithoutTransportationCost"]);
        }

        [Test]
        public void TheAdditionalCostOptionAnItemChoseIsPricedPerUnit()
        {
            string browser = Browser();
            var item = new { UserBrowserID = browser, ProductID = 2201, OrderedQuantity = 100, DeliveryDate = DateTime.Today.AddDays(60), isChecked = true,
                AdditionalCosts = new[] { new { ProductAdditionalCostID = 2201, isSelected = true, SelectedOptionID = 2201 } } };
            // The add answer echoes the chosen additional cost, with its name and the option
            // selected.
            var chosen = Api.Post("api/en/AddUpdateShoppingCartItems", new { CustomerID = 2201, UserBrowserID = browser, Items = new[] { item } }).Json["Items"].Single()["AdditionalCosts"].Single();
            Assert.AreEqual("Packing", (string)chosen["ProductAdditionalCostName"]);
            Assert.AreEqual(2201, (int)chosen["SelectedOptionID"]);
            // the gift box at 2.00 a piece, with VAT
            var price = Cart(new { CustomerID = 2201, UserBrowserID = browser, CurrencyID = 2, InitialDeliveryCountry = "SE" })["Items"].Single()["Price"];
            Assert.AreEqual("Gift box", (string)price["AdditionalCosts"].Single()["AdditionalCostOptionName"]);
            // 100 × 2.00 × 1.25 = 250.
            Assert.AreEqual(250m, (decimal)price["TotalAdditionalCostsPrice"]);

            // an order's item priced again for its transport keeps the option it chose
            var orderItem = new { OrderItemID = 1, ProductID = 2201, OrderedQuantity = 100, DeliveryDate = DateTime.Today.AddDays(60), isSampleWithoutLogo = false,
                isSampleWithLogo = false, IsPickupatWarehouse = false,
                ProductAdditionalCosts = new[] { new { ProductAdditionalCostID = 2201, ProductAdditionalCostOptions = new[] { new { ProductAdditionalCostOptionID = 2201 } } } } };
            // Here the option is given by id inside ProductAdditionalCostOptions and not by
            // SelectedOptionID. The item is priced without any cart or browser.
            var repriced = Api.Post("api/en/shoppingcart", new { LanguageCode = "en", CustomerID = 2201, CurrencyID = 2, CustomerCountry = "DK", DeliveryCountry = "SE", OrderItems = new[] { orderItem } });
            Assert.AreEqual(HttpStatusCode.OK, repriced.Status, repriced.Text);
            Assert.AreEqual("Gift box", (string)repriced.Json["Items"].Single()["Price"]["AdditionalCosts"].Single()["AdditionalCostOptionName"]);
        }

        [Test]
        public void ADanishDeliveryAddsTheProductsGovernmentalCost()
        {
            // A delivery to SE adds no governmental cost.
            Assert.AreEqual(0m, (decimal)PenCart(2201, new { CurrencyID = 2, InitialDeliveryCountry = "SE" }, logo: false).Json["Items"].Single()["Price"]["TotalGovernmentalCostsPrice"]);
            var price = PenCart(2201, new { CurrencyID = 2, InitialDeliveryCountry = "DK" }, logo: false).Json["Items"].Single()["Price"];
            // A delivery to DK adds 100 × 0.20 × 1.25 = 25, making the total 500 + 25 = 525.
            Assert.AreEqual(25m, (decimal)price["TotalGovernmentalCostsPrice"]);
            Assert.AreEqual(525m, (decimal)price["TotalWithoutTransportationCost"]);
        }

        [Test]
        public void TheShopsProfitCommissionAndFeeRaiseTheCartPrice()
        {
            // Every rate here is for price position 1, the pen's only price.
            object Rates(double percentage) => new[] { new { Percentage = percentage, ProductPricePosition = 1 } };
            decimal Pen() => (decimal)PenCart(2202, new { CurrencyID = 2, InitialDeliveryCountry = "SE" }, logo: false).Json["Items"].Single()["Price"]["ProductPrice"];
            // All three rates are reset to 0 first, so rates left by an earlier run cannot change
            // the first price.
            Api.Post("api/en/supplierprofit", new { SupplierID = 2201, CustomerID = 2202, SupplierProfitRates = Rates(0) });
            Api.Post("api/en/evrafencommission", new { CustomerID = 2202, EvraFenCommissionRates = Rates(0) });
            Api.Post("api/en/customerfee", new { CustomerID = 2202, CustomerFeeRates = Rates(0) });
            // With no rates the price is 4.00 × 1.25 = 5.
            Assert.AreEqual(5m, Pen());
            // each on top of the one before: 4.00 x 1.5 x 1.1 x 1.2, with VAT
            Assert.AreEqual("true", Api.Post("api/en/supplierprofit", new { SupplierID = 2201, CustomerID = 2202, SupplierProfitRates = Rates(50) }).Text);
            // 4.00 × 1.5 × 1.25 = 7.5.
            Assert.AreEqual(7.5m, Pen());
            Assert.AreEqual("true", Api.Post("api/en/evrafencommission", new { CustomerID = 2202, EvraFenCommissionRates = Rates(10) }).Text);
            // 4.00 × 1.5 × 1.1 × 1.25 = 8.25.
            Assert.AreEqual(8.25m, Pen());
            Assert.AreEqual("true", Api.Post("api/en/customerfee", new { CustomerID = 2202, CustomerFeeRates = Rates(20) }).Text);
            // 4.00 × 1.5 × 1.1 × 1.2 × 1.25 = 9.9. Without the VAT that is 7.92, and the factors
            // multiply to 1.98 for the setup cost of 40.00 × 1.98 = 79.2, or 99 with VAT.
            Assert.AreEqual(9.9m, Pen());
            // the catalogue shows the same price, without the VAT
            Assert.AreEqual(new[] { 7.92m, 7.92m }, new[] { "productspreview", "products" }.Select(r => (decimal)Api.Get("api/en/" + r + "/2201?currencyID=2&customerID=2202").Json["ProductPrices"].Single()["Price"]).ToArray());
            // the print's setup cost carries them too: 40.00 x 1.98, in the cart with the VAT and in the catalogue without
            Assert.AreEqual(new[] { 99m, 79.2m }, new[] { PenCart(2202, new { CurrencyID = 2, InitialDeliveryCountry = "SE" }).Json["Items"].Single()["Price"]["Logos"].Single(),
                Api.Get("api/en/products/2201?currencyID=2&customerID=2202").Json["ProductPrices"].Single()["ProductPrintPrices"].Single() }.Select(l => (decimal)l["SetupCost"]).ToArray());
        }

        [Test]
        public void APriceWithoutAPositionTakesTheRatesOfItsTier()
        {
            // The first pair of rates applies to position 1 and the second to position 2.
            object Rates(double first, double second) => new[] { new { Percentage = first, ProductPricePosition = 1 }, new { Percentage = second, ProductPricePosition = 2 } };
            Assert.AreEqual("true", Api.Post("api/en/supplierprofit", new { SupplierID = 11001, CustomerID = TierShop, SupplierProfitRates = Rates(50, 20) }).Text);
            Assert.AreEqual("true", Api.Post("api/en/evrafencommission", new { CustomerID = TierShop, EvraFenCommissionRates = Rates(10, 0) }).Text);
            Assert.AreEqual("true", Api.Post("api/en/customerfee", new { CustomerID = TierShop, CustomerFeeRates = Rates(20, 0) }).Text);
            string browser = Browser();
            // 100 pieces put the item in the second tier.
            Api.Post("api/en/AddUpdateShoppingCartItems", new { CustomerID = TierShop, UserBrowserID = browser, Items = new[] { Item(browser, 100) } });
            var item = Cart(new { CustomerID = TierShop, UserBrowserID = browser, CurrencyID = 2, InitialDeliveryCountry = "DK" })["Items"].Single();
            // with the VAT of DK: 12.00 x 1.5 x 1.1 x 1.2 up to 99 pieces, 10.00 x 1.2 from 100, where the item is priced
            Assert.AreEqual(new[] { 29.7m, 15m }, item["ProductPrices"].Select(p => (decimal)p["Price"]).ToArray());
            // The item is priced at the second tier's 10.00 × 1.2 × 1.25 = 15, since position 2
            // has only the 20% profit.
            Assert.AreEqual(15m, (decimal)item["Price"]["ProductPrice"]);
        }

        [Test]
        public void TheParentShopsFeeIsAddedSaveOnWhatAChildShopSuppliesItself()
        {
            // the child shops 2250 and 2251 of the print shop 2201; 2251 is the pen's supplier itself
            foreach (int child in new[] { 2250, 2251 })
                Api.Post("api/en/customerfee", new { CustomerID = 2201, ChildCustomerID = child, CustomerFeeRates = new[] { new { Percentage = 10.0, ProductPricePosition = 1 } } });
            // Each child shop prices the same pen, without a logo and delivered to SE.
            decimal Pen(int shop) => (decimal)PenCart(shop, new { CurrencyID = 2, InitialDeliveryCountry = "SE" }, logo: false).Json["Items"].Single()["Price"]["ProductPrice"];
            // 4.00 with the parent's 10% and the VAT of DK
            Assert.AreEqual(5.5m, Pen(2250));
            // Shop 2251 supplies the pen itself, so no parent fee is added: 4.00 × 1.25 = 5.
            Assert.AreEqual(5m, Pen(2251));
        }

        [Test]
        public void HandlingCostsHoldTheShopsVAT()
        {
            // 8.00 a carton, 2.00 a unit, at least 25.00; the DK shop's 25% VAT on top
            var costs = Api.Get("api/en/transportationhandlingcosts?productID=2201&quantity=100&currencyID=2&customerID=2201").Json;
            // 8.00 × 1.25 = 10, 2.00 × 1.25 = 2.5 and 25.00 × 1.25 = 31.25.
            Assert.AreEqual(new[] { 10m, 2.5m, 31.25m }, new[] { (decimal)costs["CostPerCarton"], (decimal)costs["CostPerUnit"], (decimal)costs["MinimumCost"] });
        }

        [Test]
        public void ThePricedCartNamesItsCurrency()
        {
            // Currency 1 is the euro in this data, so the cart names its code and symbol.
            var cart = PenCart(2201, new { CurrencyID = 1, InitialDeliveryCountry = "SE" }).Json;
            Assert.AreEqual("EUR", (string)cart["CurrencyCode"]);
            Assert.AreEqual("€", (string)cart["CurrencySymbol"]);
        }

        [Test]
        public void AWarehousesHandlingPriceIsChargedInTheCartsCurrency()
        {
            // the seeded mug 2850 of the Swedish shop 2850 is kept in the warehouse 2850, which handles at 20.00 DKK an item, at least 40.00 a suborder
            Assert.AreEqual("true", Api.Post("api/en/warehouses/2850", new { Name = "Malmo stock", City = "Malmo", HandlingPricePerOrderItem = 20m, MinimumHandlingPricePerSuborder = 40m, HandlingCurrencyID = 2 }).Text);
            string browser = Browser();
            var mug = new { UserBrowserID = browser, ProductID = 2850, OrderedQuantity = 100, DeliveryDate = DateTime.Today.AddDays(60), isChecked = true };
            // The mug is added to the Swedish shop's cart, and the cart is then read in currency
            // 1.
            Api.Post("api/en/AddUpdateShoppingCartItems", new { CustomerID = 2850, UserBrowserID = browser, Items = new[] { mug } });
            // 40.00 DKK at 7.46 DKK a euro
            Assert.AreEqual(5.37m, (decimal)Cart(new { CustomerID = 2850, UserBrowserID = browser, CurrencyID = 1, CustomerCountry = "SE", InitialDeliveryCountry = "FR", DeliveryCountry = "FR" })["OrderTotalHandlingCost"]);
        }

        [Test]
        public void ARewardPointPaymentAboveTheBalanceIsRefused()
        {
            // NewID supplies a fresh id that is used here as the user.
            int user = Api.NewID();
            // Putting the user id in the campaign name makes each run's campaign distinct.
            Api.Post("api/en/CreateCampaign", new { CampaignName = "Pens " + user, validFrom = "2020-01-01", validTo = "2099-12-31", IsActive = true, CreatedBy = 1 });
            // The campaign id is read from a page of one item.
            int campaign = (int)Api.Get("api/en/campaign?pageSize=1").Json.Single()["CampaignId"];
            // The user is given 500 reward points in that campaign.
            Api.Post("api/en/Campaign/RewardPoints", new { UserId = user, CampaignId = campaign, RewardPoints = 500, ExpairyDate = "2099-01-01", IsActive = true, IsPointAdd = true });
            // the cart of 738.00 costs more than the 500 points the user has
            var refused = PenCart(2201, new { CurrencyID = 2, InitialDeliveryCountry = "SE" }, user);
            // The refusal comes back as BadRequest, with the reason in the body.
            Assert.AreEqual(HttpStatusCode.BadRequest, refused.Status, refused.Text);
            StringAssert.Contains("Reward Points are not enough", refused.Text);
            // a child user created with its 100 points and no campaign is refused too
            int child = CustomersTests.CreateUser(2201, "child" + user + "@cart.example", "Secret7x");
            // The child user's cart is refused as well, with no points added here.
            Assert.AreEqual(HttpStatusCode.BadRequest, PenCart(2201, new { CurrencyID = 2, InitialDeliveryCountry = "SE" }, child).Status);
        }

        [Test]
        public void ACartNamesTheProductAsItsWebShopDoes()
        {
            // A fresh shop id makes the name below apply only to this test's shop.
            int shop = Api.NewID();
            string browser = Browser();
            // Action 1 on both the product link and its English ProductName translation gives the
            // shop its own name for the product.
            Api.Post("api/en/CustomersProductInfo", new { BasicProductInfo = new[] { new { CustomerID = shop, ProductID = Product, Action = 1 } },
                CustomerTranslations = new[] { new { LanguageID = 1, LanguageCode = "en", PropertyName = "ProductName", PropertyValue = "Our mug", Action = 1 } } });
            Api.Post("api/en/AddUpdateShoppingCartItems", new { CustomerID = shop, UserBrowserID = browser, Items = new[] { Item(browser, 60) } });
            // The cart shows the shop's own name rather than the seeded "Cart mug".
            Assert.AreEqual("Our mug", (string)Cart(new { CustomerID = shop, UserBrowserID = browser })["Items"].Single()["ProductName"]);
        }
    }
}
