/*
 * Integration tests that drive the warehouse-exchange HTTP routes against the seeded database and
 * check both the responses and the state they leave behind. They cover product warehouse status,
 * purchase-order and sales-order queues, delivery notes, receiving and dispatch, and hand dispatch
 * of suborders. Each test posts or gets through the shared Api helper, then reads the result back
 * through a status or list route, so a write is always confirmed by a separate read. Several tests
 * change seeded rows, so they expect a freshly seeded database: a second run would fail on the
 * first assertion that reads a pre-update value.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using NUnit.Framework;

namespace BackEnd.Tests
{
    // The queues are filled by the warehouse system, not by a route: seed.sql holds their rows (customers 1801-1804, warehouse 1801).
    public class WarehouseIntegrationTests
    {
        /// <summary>
        /// Route prefixes. Each call appends an action name, and most actions end in a slash, so
        /// the full path is prefix plus action.
        /// </summary>
        const string Products = "api/en/transportexchanger/";
        const string PurchaseOrders = "api/en/transportexchanger/purchaseorders/";
        const string SalesOrders = "api/en/transportexchanger/salesorders/";

        /// <summary>
        /// An empty array that serializes to an empty JSON array. It fills FaultResults and
        /// item-quantity lists so that each request body carries every list the route binds.
        /// </summary>
        static readonly object[] NoFaults = new object[0];

        [Test]
        public void AProductsWarehouseStatusIsUpdatedAndTheCustomersWarehouseProductsListed()
        {
            // Product 1803 must still hold its seeded status 5 here, since the update below
            // changes it to 3.
            Assert.AreEqual("5", Api.Get(Products + "productwarhousestatus/1803").Text);
            var updated = Api.Post(Products + "updatewarehousenewproductstatus/", new { ProductToWarehouseId = 1803, ProductId = 1803, ProductDeliveryStatus = 15 });
            Assert.AreEqual(HttpStatusCode.OK, updated.Status, updated.Text);
            // The route answers with a code in the body rather than through the HTTP status. 901
            // is what a known product gets; the unknown product in the next test gets 902.
            Assert.AreEqual("901", updated.Text);
            Assert.AreEqual("3", Api.Get(Products + "productwarhousestatus/1803").Text);

            // Send is used because this GET has to carry the customer and warehouse object, and
            // Get takes only a path.
            var products = Api.Send(HttpMethod.Get, Products + "getcustomerwarehouseproducts/", new { CustomerId = 1801, WarehouseId = 1801 });
            Assert.AreEqual(HttpStatusCode.OK, products.Status, products.Text);
            // CollectionAssert.AreEqual is order-sensitive, so the route must list 1801 before
            // 1802.
            CollectionAssert.AreEqual(new[] { 1801, 1802 }, products.Json.Select(p => (int)p));

            var queued = Api.Get(Products + "getlogisticvendorqueuedproducts/1801?customerid=1801");
            Assert.AreEqual(HttpStatusCode.OK, queued.Status, queued.Text);
            // Single fails unless exactly one product is queued for vendor 1801 and customer 1801.
            var product = queued.Json.Single();
            Assert.AreEqual(1801, (int)product["WarehouseProductDocument"]["ProductToWarehouseId"]);
            Assert.AreEqual("WH-1801", (string)product["Product"]["BarCode"]);
            // An unknown customer yields an empty list, not an error status.
            Assert.IsEmpty(Api.Get(Products + "getlogisticvendorqueuedproducts/1801?customerid=1899").Json);
        }

        [Test]
        public void AProductInProgressOrNeverSentHasItsOwnStatus()
        {
            Assert.AreEqual("4", Api.Get(Products + "productwarhousestatus/1802").Text);
            // The unknown product 1899 reads 5, the same value product 1803 had before its update.
            Assert.AreEqual("5", Api.Get(Products + "productwarhousestatus/1899").Text);
            Assert.AreEqual("902", Api.Post(Products + "updatewarehousenewproductstatus/", new { ProductToWarehouseId = 1899, ProductId = 1899, ProductDeliveryStatus = 15 }).Text);
            // the test route queues a product only for a signed-in user's POST (admin user 2350 of seed.sql)
            Assert.AreEqual(HttpStatusCode.MethodNotAllowed, Api.Get(Products + "product/test/").Status);
            Assert.AreEqual(HttpStatusCode.Unauthorized, Api.Post(Products + "product/test/", null).Status);
            // A fresh HttpClient is built so that the request can carry an Authorization header.
            // Api.Root turns the relative route into an absolute URI.
            var signedIn = new HttpRequestMessage(HttpMethod.Post, Api.Root + Products + "product/test/");
            // Basic scheme: the seeded user's "login:password" string is UTF-8 encoded, then
            // Base64 encoded.
            signedIn.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("ada@admin.example:Secret7x")));
            using (var client = new HttpClient())
                Assert.AreEqual(HttpStatusCode.NoContent, client.SendAsync(signedIn).Result.StatusCode);
        }

        [Test]
        public void PurchaseOrdersAreListedByStateUpdatedAndCanceled()
        {
            // One customer and warehouse pair is reused for all four list queries.
            var customer = new { CustomerId = 1801, WarehouseId = 1801 };
            CollectionAssert.AreEqual(new[] { "PO1801" }, Api.Post(PurchaseOrders + "getinqueue/", customer).Json.Select(d => (string)d["DeliveryNoteNumber"]));
            CollectionAssert.AreEqual(new[] { "PO1802" }, Api.Post(PurchaseOrders + "getsenttowarehouse/", customer).Json.Select(d => (string)d["DeliveryNoteNumber"]));
            // PO1803, the state-8 order in the next line, also shows up here beside the sent order
            // PO1802. With this seed, the combined route returns both groups.
            CollectionAssert.AreEqual(new[] { "PO1802", "PO1803" }, Api.Post(PurchaseOrders + "getsenttowarehouseandstartreceiving/", customer).Json.Select(d => (string)d["DeliveryNoteNumber"]));
            CollectionAssert.AreEqual(new[] { "PO1803" }, Api.Post(PurchaseOrders + "getinstatate/", new { Status = 8, CustomerId = 1801, WarehouseId = 1801 }).Json.Select(d => (string)d["DeliveryNoteNumber"]));

            // Moves PO1804 to state 7 and attaches a warehouse document id, which the state-7 list
            // below must return.
            var updated = Api.Post(PurchaseOrders + "updatestate/", new { DeliveryNoteNumber = "PO1804", State = 7, WarehouseDocumentId = "WD-1804", FaultResults = NoFaults });
            Assert.AreEqual(HttpStatusCode.OK, updated.Status, updated.Text);
            var status = Api.Post(PurchaseOrders + "getdeliverynotestatus/", new { DeliveryNoteNumber = "PO1804" });
            Assert.AreEqual("Shippment arrived. Logistic vendor is processing shipment.", (string)status.Json["StateMessage"], status.Text);
            // PO1804 belongs to customer 1802, so the state-7 query filters on that customer.
            // Single requires it to be the only match.
            var arrived = Api.Post(PurchaseOrders + "getinstatate/", new { Status = 7, CustomerId = 1802, WarehouseId = 1801 }).Json.Single();
            Assert.AreEqual("WD-1804", (string)arrived["WarehouseDocumentId"]);

            // Cancellation takes its own route. The status read right after it must show the
            // canceled message, replacing the arrival message.
            Assert.AreEqual(HttpStatusCode.OK, Api.Post(PurchaseOrders + "deliverycanceled/", new { DeliveryNoteNumber = "PO1804", State = 5, FaultResults = NoFaults }).Status);
            Assert.AreEqual("Order canceled.", (string)Api.Post(PurchaseOrders + "getdeliverynotestatus/", new { DeliveryNoteNumber = "PO1804" }).Json["StateMessage"]);
        }

        [Test]
        public void APurchaseOrdersStatusNamesItsFaultsOrSaysItIsNotInTheQueue()
        {
            var status = Api.Post(PurchaseOrders + "getdeliverynotestatus/", new { DeliveryNoteNumber = "PO1805" });
            Assert.IsTrue((bool)status.Json["IsInQueue"]);
            Assert.AreEqual("Order sent to logistic vendor.", (string)status.Json["StateMessage"]);
            // On the purchase side, ErrorMessages is a JSON array of fault texts.
            CollectionAssert.AreEqual(new[] { "Number of items received is not correct." }, status.Json["ErrorMessages"].Select(m => (string)m));

            // An unknown note yields IsInQueue false instead of an error status.
            Assert.IsFalse((bool)Api.Post(PurchaseOrders + "getdeliverynotestatus/", new { DeliveryNoteNumber = "PO1899" }).Json["IsInQueue"]);
        }

        [Test]
        public void UnknownPurchaseOrdersAndStatesAreRefused()
        {
            // One body is shared by four routes. It carries both FaultResults and item quantities
            // so that each route can bind it.
            var unknown = new { DeliveryNoteNumber = "PO1899", State = 3, FaultResults = NoFaults, PurchaseOrderItemResultQuanties = NoFaults };
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post(PurchaseOrders + "updatestate/", unknown).Status);
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post(PurchaseOrders + "deliverycanceled/", unknown).Status);
            var deflected = Api.Post(PurchaseOrders + "deliverydeflected/", unknown);
            Assert.AreEqual(HttpStatusCode.BadRequest, deflected.Status);
            // Deflected and received name the missing record differently ("Delivery note" versus
            // "PO document"), so each message is checked on its own.
            StringAssert.Contains("Delivery note with id: PO1899 not found.", deflected.Text);
            var received = Api.Post(PurchaseOrders + "deliveryreceived/", unknown);
            Assert.AreEqual(HttpStatusCode.BadRequest, received.Status);
            StringAssert.Contains("PO document with id: PO1899 not found.", received.Text);

            // Status 9 has no state note, and the result is a 500, not a 400.
            var state = Api.Post(PurchaseOrders + "getinstatate/", new { Status = 9, CustomerId = 1801, WarehouseId = 1801 });
            Assert.AreEqual(HttpStatusCode.InternalServerError, state.Status);
            StringAssert.Contains("Purchase order state note not found.", state.Text);
        }

        [Test]
        public void PurchaseOrderDeliveryNotesAreReadWithTheirOrderItems()
        {
            // DN1899 is unknown and is dropped from the result, so three notes requested give two
            // back.
            var notes = Api.Post(PurchaseOrders + "getdeliverynotes/", new[] { new { DeliveryNoteNumber = "DN1801" }, new { DeliveryNoteNumber = "DN1899" }, new { DeliveryNoteNumber = "DN-S2406-1-1" } });
            Assert.AreEqual(HttpStatusCode.OK, notes.Status, notes.Text);
            // Results keep request order, so First is DN1801. InvoiceNumber equals the delivery
            // note number in this data.
            var note = notes.Json.First();
            Assert.AreEqual("S1801", (string)note["OrderNumber"]);
            CollectionAssert.AreEqual(new[] { "5701801", "5701802" }, note["WhiOrderDto"]["OrderItems"].Select(i => (string)i["Barcode"]));
            // the shop's payment terms (S2406 of the split order shop, 14 days)
            Assert.AreEqual(new[] { "DN1801", "DN-S2406-1-1" }, notes.Json.Select(n => (string)n["InvoiceNumber"]).ToArray());
            // The payment-term days are read as a string, so the JSON value is compared as text
            // "14".
            Assert.AreEqual("14", (string)notes.Json.Last()["PaymentTermsNumberOfDays"]);
        }

        [Test]
        public void AReceivedDeliveryWithAnUndispatchedItemIsSavedWithErrors()
        {
            // Only WHI-1802 is reported. Product 1802 is not dispatched, and the note's own item
            // WHI-1801 is left out.
            var received = Api.Post(PurchaseOrders + "deliveryreceived/", new
            {
                DeliveryNoteNumber = "DN1801", State = 3, FaultResults = NoFaults,
                PurchaseOrderItemResultQuanties = new[] { new { OrderItem = new { ProductionProductIdManual = "WHI-1802", IspProductId = 1802 }, OrderedQuantity = 20, ReceivedQuantity = 20 } }
            });
            // A 400 is returned, yet the status read below shows that the received state and its
            // comments were saved anyway.
            Assert.AreEqual(HttpStatusCode.BadRequest, received.Status);
            StringAssert.Contains("ProductId 1802 is not dispatched", received.Text);

            var status = Api.Post(PurchaseOrders + "getdeliverynotestatus/", new { DeliveryNoteNumber = "DN1801" }).Json;
            Assert.AreEqual("Order received with errors.", (string)status["StateMessage"]);
            // The item missing from the received document gets an entry with a comment, matched by
            // its manual product id.
            var missing = status["ReceivedQuantities"].Single(q => (string)q["OrderItem"]["ProductionProductIdManual"] == "WHI-1801");
            Assert.AreEqual("Product with WHI-1801 not found in received document.", (string)missing["Comment"]);
            Assert.AreEqual(1801, (int)missing["OrderItem"]["OrderItemId"]);
        }

        [Test]
        public void AReceivedDeliveryAddsToTheStockOnceAndIsThenRefused()
        {
            var delivery = new
            {
                DeliveryNoteNumber = "DN1803", State = 3, FaultResults = NoFaults,
                PurchaseOrderItemResultQuanties = new[] { new { OrderItem = new { ProductionProductIdManual = "WHI-1801", IspProductId = 1801 }, OrderedQuantity = 7, ReceivedQuantity = 7, ReceivedUtcDate = "2026-02-01T10:00:00Z" } }
            };
            // Receives 7 of WHI-1801 on DN1803, which maps to order item 1804.
            var received = Api.Post(PurchaseOrders + "deliveryreceived/", delivery);
            Assert.AreEqual(HttpStatusCode.OK, received.Status, received.Text);
            var status = Api.Post(PurchaseOrders + "getdeliverynotestatus/", new { DeliveryNoteNumber = "DN1803" }).Json;
            Assert.AreEqual("Order received in warehouse.", (string)status["StateMessage"]);
            Assert.AreEqual(1804, (int)status["ReceivedQuantities"].Single()["OrderItem"]["OrderItemId"]);
            var product = Api.Get(Products + "getlogisticvendorqueuedproducts/1801?customerid=1801").Json.Single()["Product"];
            // The balance of 12 includes the 7 just received. The repeat below must not add them
            // again.
            Assert.AreEqual(12, (int)product["StockBalance"]);

            // The same payload goes to the partial route, and it is refused because product 1801
            // was already delivered in full.
            var again = Api.Post(PurchaseOrders + "partialdeliveryreceived/", delivery);
            Assert.AreEqual(HttpStatusCode.BadRequest, again.Status);
            StringAssert.Contains("ProductId 1801 is already delivered", again.Text);
        }

        [Test]
        public void ADeflectedDeliveryIsSavedAsDifferentFromTheOrder()
        {
            // 25 received against 30 ordered. The route accepts it with 200 and stores the
            // "different" state.
            var deflected = Api.Post(PurchaseOrders + "deliverydeflected/", new
            {
                DeliveryNoteNumber = "DN1802", State = 6, FaultResults = NoFaults,
                PurchaseOrderItemResultQuanties = new[] { new { OrderItem = new { ProductionProductIdManual = "WHI-1803", IspProductId = 1803 }, OrderedQuantity = 30, ReceivedQuantity = 25 } }
            });
            Assert.AreEqual(HttpStatusCode.OK, deflected.Status, deflected.Text);
            var status = Api.Post(PurchaseOrders + "getdeliverynotestatus/", new { DeliveryNoteNumber = "DN1802" }).Json;
            Assert.AreEqual("Number of items received is different then ordered.", (string)status["StateMessage"]);
        }

        [Test]
        public void SalesOrdersAreListedByStateAndDispatchedWithTracking()
        {
            var customer = new { CustomerId = 1801, WarehouseId = 1801 };
            CollectionAssert.AreEqual(new[] { "SO1801" }, Api.Post(SalesOrders + "getinqueue/", customer).Json.Select(d => (string)d["DeliveryNoteNumber"]));
            CollectionAssert.AreEqual(new[] { "SO1802" }, Api.Post(SalesOrders + "getsenttowarehouse/", customer).Json.Select(d => (string)d["DeliveryNoteNumber"]));

            // Two tracking numbers but only one URL: the lists need not match in length.
            var updated = Api.Post(SalesOrders + "updatestate/", new
            {
                DeliveryNoteNumber = "SO1803", State = 3, TransporterName = "GLS", TrackingNumbers = new[] { "T1", "T2" },
                TrackingUrls = new[] { "http://track.example.com/T1" }, FaultResults = NoFaults, SalesOrderItemResultQuanties = NoFaults
            });
            Assert.AreEqual(HttpStatusCode.OK, updated.Status, updated.Text);
            // The v2 status route returns the message, transporter and tracking numbers, while the
            // older route checked next returns the numeric Status.
            var status = Api.Post(SalesOrders + "v2/getdeliverynotestatus/", new { DeliveryNoteNumber = "SO1803" }).Json;
            Assert.AreEqual("Order dispatched.", (string)status["StateMessage"]);
            Assert.AreEqual("GLS", (string)status["TransporterName"]);
            CollectionAssert.AreEqual(new[] { "T1", "T2" }, status["TrackingNumbers"].Select(t => (string)t));
            Assert.AreEqual(3, (int)Api.Post(SalesOrders + "getdeliverynotestatus/", new { DeliveryNoteNumber = "SO1803" }).Json["Status"]);
            // SO1803 belongs to customer 1802, and after the update it is listed under state 3.
            CollectionAssert.AreEqual(new[] { "SO1803" }, Api.Post(SalesOrders + "getinstatate/", new { Status = 3, CustomerId = 1802, WarehouseId = 1801 }).Json.Select(d => (string)d["DeliveryNoteNumber"]));
        }

        [Test]
        public void ASalesOrdersStatusNamesItsWarehouseAndFaultsOrSaysItIsNotInTheQueue()
        {
            var status = Api.Post(SalesOrders + "v2/getdeliverynotestatus/", new { DeliveryNoteNumber = "SO1804" }).Json;
            Assert.AreEqual("Integrated Logistics", (string)status["WarehouseName"]);
            Assert.AreEqual("Order is sent to logistic vendor.", (string)status["StateMessage"]);
            // On the sales side, ErrorMessages is read as a single string, so Contains looks for
            // one fault within it.
            StringAssert.Contains("One or more products does not have enough items on stock.", (string)status["ErrorMessages"]);

            Assert.IsFalse((bool)Api.Post(SalesOrders + "v2/getdeliverynotestatus/", new { DeliveryNoteNumber = "SO1899" }).Json["IsInQueue"]);
            // The older route reports 30 for an unknown note instead of an error status.
            Assert.AreEqual(30, (int)Api.Post(SalesOrders + "getdeliverynotestatus/", new { DeliveryNoteNumber = "SO1899" }).Json["Status"]);
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post(SalesOrders + "updatestate/", new { DeliveryNoteNumber = "SO1899", State = 3, FaultResults = NoFaults }).Status);
            // State 7 has no sales state note, so the list query ends in a 500.
            Assert.AreEqual(HttpStatusCode.InternalServerError, Api.Post(SalesOrders + "getinstatate/", new { Status = 7, CustomerId = 1801, WarehouseId = 1801 }).Status);
        }

        [Test]
        public void SalesOrderDeliveryNotesCarryWarehouseProductIdsAndGeoAreas()
        {
            var notes = Api.Post(SalesOrders + "getdeliverynotes/", new[] { new { DeliveryNoteNumber = "DN1801" }, new { DeliveryNoteNumber = "DN1802" } });
            Assert.AreEqual(HttpStatusCode.OK, notes.Status, notes.Text);
            // Notes are picked by InvoiceNumber, so response order does not matter here.
            var eu = notes.Json.Single(n => (string)n["InvoiceNumber"] == "DN1801");
            Assert.AreEqual(1, (int)eu["GeoAreas"].Single()["AreaId"]);
            Assert.AreEqual("WH-1801", (string)eu["WhiOrderDto"]["OrderItems"].First()["Barcode"]);
            // A note with no geo areas yields an empty list, not null.
            Assert.IsEmpty(notes.Json.Single(n => (string)n["InvoiceNumber"] == "DN1802")["GeoAreas"]);
        }

        [Test]
        public void DispatchIsRefusedForAnUnknownOrAlreadyDispatchedNote()
        {
            var unknown = Api.Post(SalesOrders + "dispatch/", new { DeliveryNoteNumber = "SO1899" });
            Assert.AreEqual(HttpStatusCode.BadRequest, unknown.Status);
            // The unknown sales note is named "DN" plus its number in the refusal.
            StringAssert.Contains("DN SO1899 not found.", unknown.Text);

            // DN1802 was already sent, so dispatch is refused and its state stays at "sent to
            // logistic vendor".
            var dispatched = Api.Post(SalesOrders + "dispatch/", new { DeliveryNoteNumber = "DN1802", State = 3, FaultResults = NoFaults, SalesOrderItemResultQuanties = NoFaults });
            Assert.AreEqual(HttpStatusCode.BadRequest, dispatched.Status);
            var status = Api.Post(SalesOrders + "v2/getdeliverynotestatus/", new { DeliveryNoteNumber = "DN1802" }).Json;
            Assert.AreEqual("Order is sent to logistic vendor.", (string)status["StateMessage"]);
        }

        [Test]
        public void AnUndispatchedNoteIsDispatchedItsInvoiceMailedAndItsStateSaved()
        {
            // One second is taken off to allow for clock differences. Only mail sent after this
            // moment is searched.
            var since = System.DateTime.UtcNow.AddSeconds(-1);
            // WHI-9999 is not on DN1804, so no quantities match. The successful dispatch that
            // follows shows that this refusal left the note dispatchable.
            var otherItem = Api.Post(SalesOrders + "dispatch/", new { DeliveryNoteNumber = "DN1804", State = 3, FaultResults = NoFaults,
                SalesOrderItemResultQuanties = new[] { new { OrderItem = new { ProductIdManual = "WHI-9999" }, DispatchDate = "2026-02-02T09:00:00+00:00" } } });
            Assert.AreEqual(HttpStatusCode.BadRequest, otherItem.Status, otherItem.Text);
            StringAssert.Contains("has no quantities", otherItem.Text);
            var dispatched = Api.Post(SalesOrders + "dispatch/", new
            {
                DeliveryNoteNumber = "DN1804", State = 3, TransporterName = "GLS", TrackingNumbers = new[] { "GLS-1804" }, FaultResults = NoFaults,
                SalesOrderItemResultQuanties = new[] { new { OrderItem = new { ProductIdManual = "WHI-1804" }, DispatchDate = "2026-02-02T09:00:00+00:00" } }
            });
            Assert.AreEqual(HttpStatusCode.OK, dispatched.Status, dispatched.Text);
            // The dispatch answers with a bare JSON number, 1804.
            Assert.AreEqual(1804, (int)dispatched.Json);

            // The dispatch recorded a DISPATCHED state for order item 1805, with a matching state
            // option code.
            var state = Api.Get("api/en/orderitemstates/1805").Json.Single(s => (string)s["StateCode"] == "DISPATCHED");
            Assert.AreEqual("DISPATCHED", (string)state["Properties"]["StateOptionCode"]);
            var status = Api.Post(SalesOrders + "v2/getdeliverynotestatus/", new { DeliveryNoteNumber = "DN1804" }).Json;
            Assert.AreEqual("Order dispatched.", (string)status["StateMessage"]);
            CollectionAssert.AreEqual(new[] { "GLS-1804" }, status["TrackingNumbers"].Select(t => (string)t));

            // MailTo finds the mail sent since the timestamp that contains both the recipient line
            // and the tracking text. The lines below check its subject, shipping line and invoice
            // attachment name.
            string mail = EmailsTests.MailTo(since, "To: willy@warehouse.example.com", "Tracking number GLS-1804");
            StringAssert.Contains("Subject: Invoice - Goods dispatched", mail);
            StringAssert.Contains("<p>Shipping company GLS</p>", mail);
            StringAssert.Contains("filename=INV-S1804-1.pdf", mail);
        }

        [Test]
        public void ASuborderWhoseDeliveryNoteWaitsAtTheWarehouseIsNotDispatchedByHand()
        {
            // Hand dispatch of item 2411 is refused because its delivery note is waiting at the
            // warehouse, and no DISPATCHED state is added.
            var dispatched = Api.Post("api/en/dispatchItems/2408/enter", new[] { new { OrderItemID = 2411, ShippingCompany = "GLS", TrackingNumber = "GLS-2411", DispatchDate = "2026-02-20 09:00:00" } });
            StringAssert.Contains("waits for the warehouse to dispatch it (delivery note DN-S2406-1-1)", dispatched.Text);
            Assert.IsFalse(Api.Get("api/en/orderitemstates/2411").Json.Any(s => (string)s["StateCode"] == "DISPATCHED"));
        }

        [Test]
        public void ADeliveryNoteOfTheSecondSuborderHoldsItsDispatchByHandThere()
        {
            // The delivery note for item 2453 must exist before the hand dispatch. Its response is
            // not checked; only the refusal that follows is.
            Api.Post("api/en/deliverynote", new[] { new { OrderItemID = 2453, Quantity = 100 } });
            var dispatched = Api.Post("api/en/dispatchItems/2453/enter", new[] { new { OrderItemID = 2453, ShippingCompany = "GLS", TrackingNumber = "GLS-2453", DispatchDate = "2026-03-20 09:00:00" } });
            StringAssert.Contains("waits for the warehouse to dispatch it (delivery note DN-S2451-1)", dispatched.Text);
        }
    }
}
