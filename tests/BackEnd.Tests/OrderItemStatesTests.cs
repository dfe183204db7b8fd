/*
 * Exercises the order item state, production line, delivery note and dispatch routes over HTTP
 * against the seeded orders listed below. Tests read states back through the order item state
 * route after each change, and several flows need steps in order: a delivery note must be created
 * before an item or order can be dispatched, and production lines are read back after updates to
 * see derived dates and merges. Admin updates are checked per role code passed in the query. All
 * tests share one database, so each works on its own seeded order items or production lines.
 */
using System;
using System.Linq;
using System.Net;
using NUnit.Framework;

namespace BackEnd.Tests
{
    // Seeded orders on production lines (seed.sql), one order item an order: items 1501-1502 on line 1501, 1503, 1511, 1513
    // and 1514 on 1502, 1504 on 1503, 1505 on 1504, 1509 on 1508 and 1510 on 1509 (shop 1501); 1506 on 1505 (shop 1502); 1507-1508 on
    // 1506-1507 (shop 1503); 1512 on 1510, 1515 on 1511 and 1516 (sent by DHL) on 1502 (shop 1504). Product 1502 has no line, 1505 is internal stock.
    public class OrderItemStatesTests
    {
        [Test]
        public void AnOrderItemStateIsCreatedAndListedOnceByItsCode()
        {
            // A random suffix keeps the state code new on every run, since a repeated code is
            // refused with 400 as the last step of this test checks.
            string code = "CHECKED_" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
            var created = Api.Post("api/en/orderitemstates", new
            {
                StateCode = code, isAutomatic = false,
                Translations = new[] { new { LanguageCode = "en", PropertyName = "OrderItemStateName", PropertyValue = "Quality checked" } }
            });
            Assert.AreEqual(HttpStatusCode.OK, created.Status, created.Text);
            StringAssert.StartsWith("OrderItemState successfully created", (string)created.Json);

            var state = Api.Get("api/en/orderitemstates").Json.Single(s => (string)s["StateCode"] == code);
            Assert.AreEqual("Quality checked", (string)state["StateName"]);

            var again = Api.Post("api/en/orderitemstates", new { StateCode = code, isAutomatic = false });
            Assert.AreEqual(HttpStatusCode.BadRequest, again.Status, again.Text);
        }

        [Test]
        public void ExitingAnOrderItemStateEndsItWithItsNewProperties()
        {
            var paid = Api.Get("api/en/orderitemstates/1502").Json.Single(s => (string)s["StateCode"] == "USER_PAID");
            Assert.AreEqual("NOT_PAID", (string)paid["Properties"]["StateOptionCode"]);
            // The paid state of item 1502 starts open, with a JSON null end time and the NOT_PAID
            // option.
            Assert.AreEqual(JTokenNull, paid["EndTime"].Type);

            // Exiting posts the end date and the new option code; the route answers 204 and the
            // read-back shows the state closed with PAID.
            var exit = Api.Post("api/en/orderitemstates/1502/exit/" + (int)paid["OrderItemStateID"], new { date = "2026-02-01 10:00:00", StateOptionCode = "PAID" });
            Assert.AreEqual(HttpStatusCode.NoContent, exit.Status, exit.Text);

            paid = Api.Get("api/en/orderitemstates/1502").Json.Single(s => (string)s["StateCode"] == "USER_PAID");
            Assert.AreEqual("PAID", (string)paid["Properties"]["StateOptionCode"]);
            Assert.AreNotEqual(JTokenNull, paid["EndTime"].Type);
        }

        [Test]
        public void StatesCountTheOrdersOfAShopAndOfferTheStatesNotReached()
        {
            var states = Api.Get("api/en/orderitemstates?altaPayStates=true&customerID=1503").Json;
            var started = states.Single(s => (string)s["StateCode"] == "PRODUCTION_STARTED");
            Assert.AreEqual("Production started", (string)started["StateName"]);
            // The option label counts the shop's orders not yet in the state: shop 1503 has two
            // items, 1507 and 1508, neither started, hence (2).
            Assert.AreEqual("Not production started (2)", (string)started["Options"][0]["StateOptionName"]);
            // The altaPayStates flag adds payment states, among them AUTHORIZED, whose name is
            // matched only by its prefix.
            Assert.IsTrue(states.Any(s => (string)s["StateCode"] == "AUTHORIZED" && ((string)s["StateName"]).StartsWith("AltaPay Authorized")));
        }

        [Test]
        public void TrackingNumbersAreSetOnlyOnExistingOrderItems()
        {
            var set = Api.Put("api/en/UpdateTrackingNumberandCompany", new[] { new { OrderItemID = 1503, ShippingCompany = "DHL", TrackingNumber = "JD014600003" } });
            Assert.AreEqual(HttpStatusCode.OK, set.Status, set.Text);
            // The route answers true when the item exists and false for an unknown item ID,
            // without an error status.
            Assert.IsTrue((bool)set.Json);

            var unknown = Api.Put("api/en/UpdateTrackingNumberandCompany", new[] { new { OrderItemID = 987654, ShippingCompany = "DHL", TrackingNumber = "JD014600004" } });
            Assert.IsFalse((bool)unknown.Json);
        }

        [Test]
        public void AStateEnteredOnAProductionLineIsEnteredForItsOrderItems()
        {
            var before = Api.Get("api/en/ProductionLineStates?showCounts=true&customerID=1501").Json;
            // The counts of shop 1501 show no dispatched items before the state is entered.
            Assert.AreEqual("Dispatched (0)", (string)before.Single(s => (string)s["StateCode"] == "DISPATCHED")["StateName"]);

            var entered = Api.Post("api/en/ProductionLineStates/1503/12", new { date = "2026-02-01 10:00:00", StateOptionCode = "DISPATCHED" });
            Assert.AreEqual(HttpStatusCode.NoContent, entered.Status, entered.Text);

            var dispatched = Api.Get("api/en/orderitemstates/1504").Json.Single(s => (string)s["StateCode"] == "DISPATCHED");
            Assert.AreEqual("DISPATCHED", (string)dispatched["Properties"]["StateOptionCode"]);
            var after = Api.Get("api/en/ProductionLineStates?showCounts=true&customerID=1501").Json;
            Assert.AreEqual("Dispatched (1)", (string)after.Single(s => (string)s["StateCode"] == "DISPATCHED")["StateName"]);
        }

        [Test]
        public void ALockedProductionLineIsCreatedNotedStartedAndDeleted()
        {
            // Only the delivery date is given, so the route derives the production date that is
            // asserted below.
            var created = Api.Post("api/en/createlockedproductionline", new { ProductID = 1502, DeliveryDate = "2031-06-02" });
            Assert.AreEqual("Locked delivery date successfully set for this product.", (string)created.Json["Message"], created.Text);

            // The new line is found among product 1502's lines by its delivery date, since its ID
            // is not in the creation answer.
            var line = Api.Get("api/en/productionlines?productID=1502").Json.Single(l => (DateTime)l["DeliveryDate"] == new DateTime(2031, 6, 2));
            int id = (int)line["ProductionLineID"];
            Assert.IsTrue((bool)line["isLocked"]);
            Assert.AreEqual(new DateTime(2031, 5, 19), (DateTime)line["ProductionDate"]);

            // Both updates answer true, and the note and the start note are read back on the same
            // line.
            Assert.IsTrue((bool)Api.Put("api/en/productionlines/internalnote/" + id, new { InternalNote = "Check the colours" }).Json);
            Assert.IsTrue((bool)Api.Put("api/en/productionlines_isproductionstarted/" + id, new { Status = true, Date = "2031-05-19", Note = "Started early" }).Json);
            var read = Api.Get("api/en/productionlines/" + id).Json;
            Assert.AreEqual("Check the colours", (string)read["InternalNote"]);
            Assert.AreEqual("Started early", (string)read["ProductionStartedNote"]);

            Assert.IsTrue((bool)Api.Delete("api/en/productionlines/" + id).Json);
            var left = Api.Get("api/en/productionlines?productID=1502&inactive=true");
            // After deletion the inactive list either omits the line or answers 404 when the
            // product has no lines left.
            Assert.IsTrue(left.Status == HttpStatusCode.NotFound || !left.Json.Any(l => (int)l["ProductionLineID"] == id), left.Text);
        }

        [Test]
        public void LockedProductionLinesFollowTheirDateRules()
        {
            // Local helper that posts a request and returns only the Message field, so each rule
            // is checked by its text.
            string Message(object request) => (string)Api.Post("api/en/createlockedproductionline", request).Json["Message"];

            Assert.AreEqual("Either Production Date or Delivery Date is required.", Message(new { ProductID = 1502 }));
            Assert.AreEqual("Either Production Date or Delivery Date can be set. It is not allowed to set both dates.",
                Message(new { ProductID = 1502, ProductionDate = "2032-01-01", DeliveryDate = "2032-02-01" }));
            Assert.AreEqual("Production Date is not valid. It must be a date in the future.", Message(new { ProductID = 1502, ProductionDate = "2020-01-01" }));
            // A delivery date three days ahead gives a derived production date that is already
            // past, so it fails the future-date rule.
            Assert.AreEqual("Automatically calculated Production Date is not valid. It must be a date in the future.",
                Message(new { ProductID = 1502, DeliveryDate = DateTime.Today.AddDays(3).ToString("yyyy-MM-dd") }));
            // Product 1505 is internal stock, which may not get a locked line.
            Assert.AreEqual("Locked delivery date cannot be set for internal stock products.", Message(new { ProductID = 1505, DeliveryDate = "2032-03-01" }));

            // A line set by production date succeeds; the next request asks for the delivery date
            // that line already has and is refused as a duplicate.
            Assert.AreEqual("Locked delivery date successfully set for this product.", Message(new { ProductID = 1502, ProductionDate = "2032-04-01" }));
            Assert.AreEqual("Locked delivery date was not set because product already has production line with that delivery date.",
                Message(new { ProductID = 1502, DeliveryDate = "2032-04-15" }));

            // Deleting the product's locked lines answers true once, then false when none remain.
            Assert.IsTrue((bool)Api.Delete("api/en/deletelockedproductionlines/1502").Json);
            Assert.IsFalse((bool)Api.Delete("api/en/deletelockedproductionlines/1502").Json);
        }

        [Test]
        public void StartingOrCompletingProductionNeedsADateAndALineWithOrdersIsNotDeleted()
        {
            // Starting or completing production without a date is refused with 400.
            var started = Api.Put("api/en/productionlines_isproductionstarted/1501", new { Status = true });
            Assert.AreEqual(HttpStatusCode.BadRequest, started.Status, started.Text);
            var completed = Api.Put("api/en/multipleproductionlines_isproductioncompleted", new[] { new { ProductionLineID = 1501, Status = true } });
            Assert.AreEqual(HttpStatusCode.BadRequest, completed.Status, completed.Text);

            Assert.IsFalse((bool)Api.Delete("api/en/productionlines/1501").Json);
            Assert.AreEqual(1501, (int)Api.Get("api/en/productionlines?productID=1501").Json.Single()["ProductionLineID"]);
        }

        [Test]
        public void AProductionLineIsUpdatedByAnAdministratorOnly()
        {
            var line = new { DeliveryDate = "2030-06-20", DiscountPercentage = 7.5, LastUpdatedByUserID = 1501 };
            // Without a role code the update is denied outright.
            Assert.AreEqual("Access denied. User not allowed to update production line.", (string)Api.Post("api/en/productionlines/1504", line).Json);
            // The web shop admin role also needs the shop's customerID.
            Assert.AreEqual("customerID parameter is required for web shop admin.", (string)Api.Post("api/en/productionlines/1504?roleCode=webshop_admin", line).Json);
            StringAssert.StartsWith("Production line contains orders which are not placed on your web shop",
                (string)Api.Post("api/en/productionlines/1505?roleCode=webshop_admin&customerID=1501", line).Json);

            Assert.AreEqual("Production line successfully updated.", (string)Api.Post("api/en/productionlines/1504?roleCode=evrafen_superadmin", line).Json);
            var read = Api.Get("api/en/productionlines/1504").Json;
            Assert.AreEqual(7.5, (double)read["DiscountPercentage"]);
            Assert.AreEqual(1501, (int)read["LastUpdatedByUserID"]);
            // Posting the same values again is detected as no change.
            Assert.AreEqual("No changes were made.", (string)Api.Post("api/en/productionlines/1504?roleCode=evrafen_superadmin", line).Json);

            // The notification message is itself a JSON string; the stored Message field is read
            // back from the line's notification list.
            var message = new { line.DeliveryDate, line.DiscountPercentage, line.LastUpdatedByUserID, DeliveryNotificationMessage = "{\"Message\":\"Delayed by the supplier\"}" };
            Assert.AreEqual("Allow more users to join the order status updated",
                (string)Api.Post("api/en/productionlines/1504?roleCode=webshop_admin&customerID=1501", message).Json);
            Assert.AreEqual("Delayed by the supplier", (string)Api.Get("api/en/deliveryNotificationMessages/1504").Json.Single()["Message"]);
        }

        [Test]
        public void AdminProductionLinesArePaged()
        {
            var first = Api.Get("api/en/productionlines/admin?inactive=true&pageSize=2&pageIndex=1").Json;
            var second = Api.Get("api/en/productionlines/admin?inactive=true&pageSize=2&pageIndex=2").Json;
            // With inactive lines included there are at least seven, so pages one and two of size
            // two are both full and must share no line ID.
            Assert.GreaterOrEqual((int)first["TotalItemsCount"], 7);
            Assert.AreEqual(2, first["ItemsCollection"].Count());
            Assert.AreEqual(2, second["ItemsCollection"].Count());
            CollectionAssert.IsEmpty(first["ItemsCollection"].Select(l => (int)l["ProductionLineID"])
                .Intersect(second["ItemsCollection"].Select(l => (int)l["ProductionLineID"])));
        }

        [Test]
        public void TheWidgetCountsAShopsLinesByStatus()
        {
            var all = Api.Get("api/en/productionlineswidget?customerID=1503&pageSize=1&pageIndex=1").Json;
            Assert.AreEqual(2, (int)all["TotalItemsCount"]);
            Assert.AreEqual(1, all["ItemsCollection"].Count());
            Assert.AreEqual(1506, (int)all["ItemsCollection"][0]["ProductionLineID"]);
            Assert.AreEqual(2, (int)all["Status1Count"]);

            Assert.IsTrue((bool)Api.Put("api/en/productionlines_isproductionstarted/1507", new { Status = true, Date = "2030-07-15" }).Json);
            var started = Api.Get("api/en/productionlineswidget?customerID=1503&productionLineStatusID=2").Json;
            Assert.AreEqual(1, (int)started["TotalItemsCount"]);
            Assert.AreEqual(2, (int)started["TotalItemsCountAllStatuses"]);
            Assert.AreEqual(1, (int)started["Status2Count"]);
            Assert.AreEqual("Production started", (string)started["ItemsCollection"].Single()["ProductionLineStatus"]);
        }

        [Test]
        public void TheOverviewListsAShopsProductsOnProductionLines()
        {
            var overview = Api.Post("api/en/productionlinesoverview", new { CustomerID = 1501, ProductIdManual = "PL-1501" }).Json;
            var mug = overview["ItemsCollection"].Single();
            Assert.AreEqual("Production line mug", (string)mug["ProductName"]);
            // The product's ordered quantity across the shop's items is 110, all on one line.
            Assert.AreEqual(110, (int)mug["TotalOrderedQuantity"]);
            Assert.AreEqual(1, (int)mug["NumberOfProductionLines"]);

            int Count(object search) => (int)Api.Post("api/en/productionlinesoverview", search).Json["TotalItemsCount"];
            // Each filter narrows the same search: waiting with state 1 keeps the product, while
            // the dispatched line state or item state 12 leave none.
            Assert.AreEqual(1, Count(new { CustomerID = 1501, ProductIdManual = "PL-1501", ProductionLineStateCode = "WAITING_FOR_PRODUCTION", OrderItemStateID = 1 }));
            Assert.AreEqual(0, Count(new { CustomerID = 1501, ProductIdManual = "PL-1501", ProductionLineStateCode = "DISPATCHED" }));
            Assert.AreEqual(0, Count(new { CustomerID = 1501, ProductIdManual = "PL-1501", OrderItemStateID = 12 }));
            // Without a customer ID, or when asking for finished lines, the overview finds no
            // product.
            Assert.AreEqual(0, (int)Api.Post("api/en/productionlinesoverview", new { ProductIdManual = "PL-1501" }).Json["TotalItemsCount"]);
            Assert.AreEqual(0, (int)Api.Post("api/en/productionlinesoverview", new { CustomerID = 1501, ProductIdManual = "PL-1501", FinishedPLs = true }).Json["TotalItemsCount"]);
        }

        [Test]
        public void ProductionLineDetailsShowTheShopsOrdersOnEachLine()
        {
            var line = Api.Get("api/en/productionlinesdetails/1501?customerID=1501").Json.Single();
            Assert.AreEqual(1501, (int)line["ProductionLineID"]);
            Assert.AreEqual(110, (int)line["TotalOrderedQuantity"]);
            Assert.IsTrue((bool)line["isProductionQuantityReached"]);
            Assert.AreEqual(new DateTime(2026, 1, 6), (DateTime)line["ProductionQuantityReachedDate"]);
            CollectionAssert.AreEquivalent(new[] { 1501, 1502 }, line["Orders"].Select(o => (int)o["OrderItemID"]));
            Assert.IsTrue((bool)line["isReadyToDispatch"]);

            // Another shop's customer ID and the finished-lines filter both give empty lists for
            // the same line.
            CollectionAssert.IsEmpty(Api.Get("api/en/productionlinesdetails/1501?customerID=1502").Json);
            CollectionAssert.IsEmpty(Api.Get("api/en/productionlinesdetails/1501?customerID=1501&finishedPLs=true").Json);
        }

        [Test]
        public void AChangedDeliveryDateMovesTheProductionDateAndALineWithTheSameDateIsMerged()
        {
            var moved = Api.Post("api/en/productionlines/1504?roleCode=evrafen_superadmin", new { DeliveryDate = "2030-06-27", DiscountPercentage = 7.5, LastUpdatedByUserID = 1501 });
            Assert.AreEqual("Production line successfully updated.", (string)moved.Json, moved.Text);
            var read = Api.Get("api/en/productionlines/1504").Json;
            Assert.AreEqual(new DateTime(2030, 6, 27), (DateTime)read["DeliveryDate"]);
            // Moving the delivery date also moves the derived production date read back from the
            // line.
            Assert.AreEqual(new DateTime(2030, 6, 8), (DateTime)read["ProductionDate"]);

            var merged = Api.Post("api/en/productionlines/1508?roleCode=evrafen_superadmin", new { DeliveryDate = "2030-10-20", LastUpdatedByUserID = 1501 });
            StringAssert.StartsWith("Production line successfully updated. Another production line for this product", (string)merged.Json, merged.Text);
            var lines = Api.Get("api/en/productionlines?productID=1509").Json;
            Assert.AreEqual(1508, (int)lines.Single()["ProductionLineID"]);
            Assert.AreEqual(70, (int)lines.Single()["Quantity"]);
        }

        [Test]
        public void ADeliveryNoteIsCreatedListedAndDeletedWithItsState()
        {
            // Item 1514 has 35 units not yet on a delivery note.
            Assert.AreEqual(35, (int)Api.Get("api/en/deliverynote/availableorderitems/1514").Json.Single()["OrderedQuantity"]);
            var created = Api.Post("api/en/deliverynote", new[] { new { OrderItemID = 1514, Quantity = 15 } });
            Assert.AreEqual(HttpStatusCode.OK, created.Status, created.Text);
            int invoiceID = (int)created.Json;

            var note = Api.Get("api/en/deliverynote/list/1514").Json.Single();
            Assert.AreEqual(invoiceID, (int)note["InvoiceID"]);
            Assert.AreEqual(15, (int)note["OrderItems"].Single()["OrderedQuantity"]);
            // After a note for 15 units only 35 - 15 = 20 remain available, and the item gains the
            // delivery-note state.
            Assert.AreEqual(20, (int)Api.Get("api/en/deliverynote/availableorderitems/1514").Json.Single()["OrderedQuantity"]);
            Assert.IsTrue(Api.Get("api/en/orderitemstates/1514").Json.Any(s => (string)s["StateCode"] == "DELIVERY_NOTE_GENERATED"));

            var pdf = Api.Get("api/en/deliverynote/pdf/" + invoiceID);
            Assert.AreEqual(HttpStatusCode.OK, pdf.Status, pdf.Text);
            StringAssert.StartsWith("%PDF", pdf.Text);
            StringAssert.Contains((string)note["DeliveryNoteNumber"], pdf.Text);
            StringAssert.Contains("Delivery note", pdf.Text);
            StringAssert.Contains("Production line cap", pdf.Text);
            // The PDF shows the noted quantity in parentheses and, being a delivery note, no price
            // subtotal.
            StringAssert.Contains("(15)", pdf.Text);
            StringAssert.DoesNotContain("Subtotal", pdf.Text);

            // Deleting the note removes it from the list and removes the delivery-note state; a
            // second delete answers false.
            Assert.IsTrue((bool)Api.Delete("api/en/deliverynote/" + invoiceID).Json);
            CollectionAssert.IsEmpty(Api.Get("api/en/deliverynote/list/1514").Json);
            Assert.IsFalse(Api.Get("api/en/orderitemstates/1514").Json.Any(s => (string)s["StateCode"] == "DELIVERY_NOTE_GENERATED"));
            Assert.IsFalse((bool)Api.Delete("api/en/deliverynote/" + invoiceID).Json);
        }

        [Test]
        public void ADeliveryNoteNeedsOrderItemsAndAnUnknownOneHasNoPdf()
        {
            // An empty item list fails with a server error whose body carries the validation
            // message.
            var empty = Api.Post("api/en/deliverynote", new object[0]);
            Assert.AreEqual(HttpStatusCode.InternalServerError, empty.Status);
            StringAssert.Contains("List of OrderItems not supplied.", empty.Text);
            // An unknown note ID yields its not-found message in the body rather than a PDF.
            StringAssert.Contains("Delivery Note not found.", Api.Get("api/en/deliverynote/pdf/999999").Text);
        }

        [Test]
        public void ASuborderIsDispatchedWithItsTrackingNumberAndInvoice()
        {
            // The delivery note for 40 units must exist first, since dispatch acts on noted
            // quantities.
            Api.Post("api/en/deliverynote", new[] { new { OrderItemID = 1511, Quantity = 40 } });
            var dispatched = Api.Post("api/en/dispatchItems/1511/enter", new[] { new { OrderItemID = 1511, ShippingCompany = "GLS", TrackingNumber = "GLS-1511", DispatchDate = "2026-02-02 09:00:00" } });
            Assert.AreEqual(HttpStatusCode.NoContent, dispatched.Status, dispatched.Text);

            var state = Api.Get("api/en/orderitemstates/1511").Json.Single(s => (string)s["StateCode"] == "DISPATCHED");
            // The dispatch date is stored as given in the DISPATCHED state's properties.
            Assert.AreEqual("2026-02-02 09:00:00", (string)state["Properties"]["date"]);
            // The line's order listing marks the item as already dispatched.
            var item = Api.Get("api/en/getProductionLineOrders/1502").Json.Single(o => (int)o["OrderId"] == 1511)["SubOrders"].Single()["OrderItems"].Single();
            Assert.AreEqual("Already Dispatched", (string)item["Comment"]);
        }

        [Test]
        public void ADhlSuborderIsDispatchedWithTheShipmentAndLabelDhlAnswers()
        {
            Api.Post("api/en/deliverynote", new[] { new { OrderItemID = 1516, Quantity = 50 } });
            // An empty tracking number is sent for this carrier; the shipment record asserted
            // below supplies the label instead.
            var dispatched = Api.Post("api/en/dispatchItems/1516/enter", new[] { new { OrderItemID = 1516, ShippingCompany = "DHL", TrackingNumber = "", DispatchDate = "2026-02-04 10:00:00" } });
            Assert.AreEqual(HttpStatusCode.NoContent, dispatched.Status, dispatched.Text);

            var order = Api.Get("api/en/orders?orderIdManual=PL1516&suborders=true").Json["ItemsCollection"].Single();
            var shipment = order["UPSShipment"].Single();
            Assert.AreEqual("PL1516-1", (string)shipment["SuborderNumber"]);
            StringAssert.EndsWith("PDF.pdf", (string)shipment["GraphicImage"]);
            // The label is stored as a full URL, so the API root is cut off to fetch it through
            // the helper.
            StringAssert.StartsWith("%PDF", Api.Get(((string)shipment["GraphicImage"]).Substring(Api.Root.Length)).Text);
            Assert.IsTrue(Api.Get("api/en/orderitemstates/1516").Json.Any(s => (string)s["StateCode"] == "DISPATCHED"));
        }

        [Test]
        public void AnOrderIsDispatchedOnlyForWhatItsDeliveryNotesHold()
        {
            var order = new[] { new { SuborderID = 1512, OrderItems = new[] { new { OrderItemID = 1512, ShippingCompany = "DAO", TrackingNumber = "DAO-1512", DispatchDate = "2026-02-03 08:00:00" } } } };
            // Without a delivery note the order dispatch leaves the item undispatched; its answer
            // is not asserted.
            Api.Post("api/en/dispatchOrder/1512/enter", order);
            Assert.IsFalse(Api.Get("api/en/orderitemstates/1512").Json.Any(s => (string)s["StateCode"] == "DISPATCHED"));

            Api.Post("api/en/deliverynote", new[] { new { OrderItemID = 1512, Quantity = 20 } });
            var dispatched = Api.Post("api/en/dispatchOrder/1512/enter", order);
            Assert.AreEqual(HttpStatusCode.OK, dispatched.Status, dispatched.Text);
            Assert.IsTrue(Api.Get("api/en/orderitemstates/1512").Json.Any(s => (string)s["StateCode"] == "DISPATCHED"));
        }

        [Test]
        public void SuborderDispatchDetailsSetTheTrackingNumbersWithoutDispatching()
        {
            Api.Post("api/en/deliverynote", new[] { new { OrderItemID = 1513, Quantity = 30 } });
            // Dispatch details only store the carrier and tracking number; the item gains no
            // DISPATCHED state.
            var details = Api.Post("api/en/suborderDispatchDetails/1513/enter", new[] { new { OrderItemID = 1513, ShippingCompany = "PostNord", TrackingNumber = "PN-1513" } });
            Assert.AreEqual(HttpStatusCode.NoContent, details.Status, details.Text);
            Assert.IsFalse(Api.Get("api/en/orderitemstates/1513").Json.Any(s => (string)s["StateCode"] == "DISPATCHED"));
        }

        [Test]
        public void AProductionLineIsDispatchedWithTheItemsReadyForIt()
        {
            bool LineDispatched() => Api.Get("api/en/productionlineswidget?customerID=1504&productionLineStatusID=4").Json["ItemsCollection"]
                .Any(l => (int)l["ProductionLineID"] == 1511);
            Assert.IsFalse(LineDispatched());
            // The dispatch listing reports its flags as the strings Yes and No.
            var before = Api.Get("api/en/ordersDispatch/getDispatchOrderItems/1515").Json.Single()["SubOrders"].Single()["OrderItems"].Single();
            Assert.AreEqual("No", (string)before["isDispatched"]);
            Assert.AreEqual("Yes", (string)before["isReadyToDispatch"]);

            // Dispatching the whole line needs an empty body only, and dispatches item 1515 which
            // was ready.
            var dispatched = Api.Post("api/en/ProductionLineDispatch/1511/enter", new { });
            Assert.AreEqual(HttpStatusCode.OK, dispatched.Status, dispatched.Text);

            var after = Api.Get("api/en/ordersDispatch/getDispatchOrderItems/1515").Json.Single()["SubOrders"].Single()["OrderItems"].Single();
            Assert.AreEqual("Yes", (string)after["isDispatched"]);
            Assert.IsTrue(LineDispatched());
        }

        [Test]
        public void ProductionLineDetailsTotalTheOptionsChosenOnTheItems()
        {
            // The line's items are totalled per chosen option: all 100 units chose the one fabric
            // option.
            var option = Api.Get("api/en/productionlinesdetails/2101?customerID=2101").Json.Single()["PropertiesTotals"].Single();
            Assert.AreEqual("Fabric", (string)option["PropertyName"]);
            Assert.AreEqual("Cotton", (string)option["OptionsTotals"].Single()["Name"]);
            Assert.AreEqual(100, (int)option["OptionsTotals"].Single()["Quantity"]);
        }

        /// <summary>
        /// Shorthand for the null token type, used to test whether a state's end time is set.
        /// </summary>
        static readonly Newtonsoft.Json.Linq.JTokenType JTokenNull = Newtonsoft.Json.Linq.JTokenType.Null;

        [Test]
        public void AnOrderNumberWithALongShopPartGetsItsDeliveryNote()
        {
            var created = Api.Post("api/en/deliverynote", new[] { new { OrderItemID = 2408, Quantity = 40 } });
            Assert.AreEqual(HttpStatusCode.OK, created.Status, created.Text);
            // Item 2408 belongs to order 2404, whose long shop part must appear whole in the note
            // number.
            var note = Api.Get("api/en/deliverynote/list/2404").Json.Single();
            Assert.AreEqual((int)created.Json, (int)note["InvoiceID"]);
            StringAssert.StartsWith("DN-WEBSHOPORDER2404-", (string)note["DeliveryNoteNumber"]);
        }

        [Test]
        public void DeliveryNoteNumbersFollowTheHighestOneGivenAfterADelete()
        {
            // Two notes are made for order 2405, the first is deleted and a new one is made; a
            // number taken from the count of remaining notes would repeat the survivor's, so the
            // two numbers must differ.
            int first = (int)Api.Post("api/en/deliverynote", new[] { new { OrderItemID = 2409, Quantity = 30 } }).Json;
            Api.Post("api/en/deliverynote", new[] { new { OrderItemID = 2410, Quantity = 20 } });
            Assert.IsTrue((bool)Api.Delete("api/en/deliverynote/" + first).Json);
            Api.Post("api/en/deliverynote", new[] { new { OrderItemID = 2409, Quantity = 30 } });
            var numbers = Api.Get("api/en/deliverynote/list/2405").Json.Select(n => (string)n["DeliveryNoteNumber"]).ToList();
            Assert.AreEqual(2, numbers.Count);
            CollectionAssert.AllItemsAreUnique(numbers);
        }

        [Test]
        public void AProductionLineWithoutOrdersIsUpdated()
        {
            var moved = Api.Post("api/en/productionlines/2402?roleCode=evrafen_superadmin", new { DeliveryDate = "2026-05-25", LastUpdatedByUserID = 2400 });
            // The raw body is compared, so the answer must be exactly the JSON-quoted message even
            // though the line has no orders.
            Assert.AreEqual("\"Production line successfully updated.\"", moved.Text);
            Assert.AreEqual(new DateTime(2026, 5, 25), (DateTime)Api.Get("api/en/productionlines/2402").Json["DeliveryDate"]);
        }

        [Test]
        public void ADhlOrderDispatchedWholeHasItsLabelAtTheUrlItSaves()
        {
            // The whole-order dispatch needs the delivery note first, and its label URL is read
            // from the order and fetched relative to the API root.
            Api.Post("api/en/deliverynote", new[] { new { OrderItemID = 2560, Quantity = 50 } });
            Api.Post("api/en/dispatchOrder/2560/enter", new[] { new { SuborderID = 2560, OrderItems = new[] { new { OrderItemID = 2560, ShippingCompany = "DHL", TrackingNumber = "", DispatchDate = "2026-02-04 10:00:00" } } } });
            string label = (string)Api.Get("api/en/orders?orderIdManual=S2560&suborders=true").Json["ItemsCollection"].Single()["UPSShipment"].Single()["GraphicImage"];
            StringAssert.StartsWith("%PDF", Api.Get(label.Substring(Api.Root.Length)).Text);
        }
    }
}
