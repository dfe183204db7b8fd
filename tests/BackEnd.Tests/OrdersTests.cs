/*
 * Exercises the order routes of the running back end over HTTP, each test acting on its own seeded
 * order or customer so that tests which change data do not meet. Reads go through the Api helper,
 * whose answers expose Status, Text and parsed Json. Page posts and file uploads go through the
 * shared pages client. Mail checks pass a start time taken just before the action to
 * EmailsTests.MailTo, together with an address line and a text the mail must hold. Many tests act
 * first and then read the order back with Order to see what was stored.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using NUnit.Framework;

namespace BackEnd.Tests
{
    // No route places an order: the orders S1401..S1409 are seeded (seed.sql), one for each test that changes one.
    public class OrdersTests
    {
        /// <summary>
        /// Redirects are turned off so a page that answers with a redirect shows its own status;
        /// the back button test expects HttpStatusCode.Found, which an auto-following client would
        /// replace with the target page's status.
        /// </summary>
        static readonly HttpClient pages = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

        // Posts a form to a page as the payment gateway and the browser do.
        static HttpResponseMessage PostForm(string path, Dictionary<string, string> form)
        {
            // Blocks on the task's Result, so each post finishes before the test reads the order
            // it touched.
            return pages.PostAsync(Api.Root + path, new FormUrlEncodedContent(form)).Result;
        }

        /// <summary>
        /// Reads one order by its manual ID, with suborders nested when asked. Single() throws
        /// unless exactly one order matches. Unauthorised orders are only listed with
        /// onlyUnauthorisedOrders, so this helper cannot read them and the payment failure and open
        /// page tests query the list themselves.
        /// </summary>
        static JToken Order(string orderIdManual, bool suborders = false)
        {
            var answer = Api.Get("api/en/orders?orderIdManual=" + orderIdManual + (suborders ? "&suborders=true" : ""));
            // The answer text is the assertion message, so a failing status shows the server's
            // error body.
            Assert.AreEqual(HttpStatusCode.OK, answer.Status, answer.Text);
            return answer.Json["ItemsCollection"].Single();
        }

        [Test]
        public void OrdersAreListedPagedAndReadWithTheirItems()
        {
            // Two items on the second page of size two need at least four orders for the customer;
            // the total is checked separately against the five or more orders this customer owns.
            var page = Api.Get("api/en/orders?customerID=1401&pageSize=2&pageIndex=2");
            Assert.AreEqual(HttpStatusCode.OK, page.Status, page.Text);
            Assert.AreEqual(2, page.Json["ItemsCollection"].Count());
            Assert.GreaterOrEqual((int)page.Json["TotalItemsCount"], 5);

            var order = Order("S1401", suborders: true);
            Assert.AreEqual("Order test shop", (string)order["CustomerName"]);
            Assert.AreEqual("DKK", (string)order["CurrencyCode"]);
            // The item is reached through the suborder, so this also checks that the suborders
            // flag nests items under Suborders.
            var item = order["Suborders"].Single()["OrderItems"].Single();
            Assert.AreEqual(100, (int)item["OrderedQuantity"]);
            Assert.AreEqual(125m, (decimal)item["OrderItemAmountWithVAT"]);
            // The order amount matches the item amount, which holds because the order has one item
            // and the figure is read without suborders.
            Assert.AreEqual(125m, (decimal)Order("S1401")["OrderCurrentAmountWithVAT"]);
        }

        [Test]
        public void UnauthorisedOrdersAreListedOnlyWhenAskedFor()
        {
            // The same customer is listed twice: S1409 is missing from the default list and
            // present once onlyUnauthorisedOrders is set.
            Assert.IsFalse(Api.Get("api/en/orders?customerID=1401").Json["ItemsCollection"].Any(o => (string)o["OrderIdManual"] == "S1409"));
            Assert.IsTrue(Api.Get("api/en/orders?customerID=1401&onlyUnauthorisedOrders=true").Json["ItemsCollection"].Any(o => (string)o["OrderIdManual"] == "S1409"));
        }

        [Test]
        public void NotesStatusesAndUserResponsesAreSaved()
        {
            // The note route answers with the saved note text, and the remaining capturable amount
            // sent in the same body is read back below as 50.
            var note = Api.Put("api/en/orders/internalnote/1402", new { InternalNote = "Call before delivery", RemainingCapturableAmount = 50 });
            Assert.AreEqual(HttpStatusCode.OK, note.Status, note.Text);
            Assert.AreEqual("Call before delivery", (string)note.Json);
            Assert.IsTrue((bool)Api.Put("api/en/orders/paymentauthorizationstatus/1402/AUTHORIZED", null).Json);
            // An unknown status code is refused with false rather than an error status.
            Assert.IsFalse((bool)Api.Put("api/en/orders/paymentauthorizationstatus/1402/NO_SUCH_STATUS", null).Json);
            // The user response route takes the order item ID and the response in the path.
            Assert.IsTrue((bool)Api.Put("api/en/orderitems/userresponse/1402/true", null).Json);

            var order = Order("S1402");
            Assert.AreEqual("Call before delivery", (string)order["InternalNote"]);
            Assert.AreEqual(50m, (decimal)order["RemainingCapturableAmount"]);
            Assert.AreEqual("AUTHORIZED", (string)order["PaymentAuthorizationStatusCode"]);
            Assert.IsTrue((bool)order["OrderItems"].Single()["UserResponse"]);
        }

        [Test]
        public void AReceivedPaymentMarksTheItemsPaidByInvoice()
        {
            // Marking payment received is checked both on the order flag and on the item's
            // USER_PAID state.
            var answer = Api.Put("api/en/orders/updateOrderIsPaymentReceived/1403/true", null);
            Assert.AreEqual(HttpStatusCode.OK, answer.Status, answer.Text);
            Assert.IsTrue((bool)answer.Json);

            var order = Order("S1403");
            Assert.IsTrue((bool)order["isPaymentReceived"]);
            var paid = order["OrderItems"].Single()["OrderItemStates"].Single(s => (string)s["StateCode"] == "USER_PAID");
            // The received payment is recorded with the PAY_BY_INVOICE option on the item's
            // USER_PAID state.
            Assert.AreEqual("PAY_BY_INVOICE", (string)paid["Properties"]["StateOptionCode"]);
        }

        [Test]
        public void OrderItemFilesAreAddedAndDeleted()
        {
            // The body is an array, so several files can be added to the item in one call.
            var added = Api.Post("api/en/orderitemfiles/1402", new[] { new { FileTypeID = 2, FileTitle = "Proof", FileName = "proof-1402.pdf" } });
            Assert.AreEqual(HttpStatusCode.OK, added.Status, added.Text);
            Assert.IsTrue((bool)added.Json);
            // The file is found by its unique name, and its FileID is kept for the deletes below.
            var file = Order("S1402", suborders: true)["Suborders"].Single()["OrderItems"].Single()["OrderItemFiles"].Single(f => (string)f["FileName"] == "proof-1402.pdf");
            // FileTypeName is looked up from the FileTypeID sent, here giving Proof.
            Assert.AreEqual("Proof", (string)file["FileTypeName"]);

            Assert.IsTrue((bool)Api.Delete("api/en/orderitemfiles/" + (int)file["FileID"]).Json);
            Assert.IsFalse(Order("S1402", suborders: true)["Suborders"].Single()["OrderItems"].Single()["OrderItemFiles"].Any(f => (string)f["FileName"] == "proof-1402.pdf"));
            // Deleting the same ID again answers false, so deletion reports whether a row was
            // removed.
            Assert.IsFalse((bool)Api.Delete("api/en/orderitemfiles/" + (int)file["FileID"]).Json);

            // An empty file list is refused with 400 rather than answering false.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/orderitemfiles/1402", new object[0]).Status);
        }

        [Test]
        public void ADeliveryDateIsMovedForTheItemsProductionLine()
        {
            // The new date goes in the path and the item IDs go in the body's ListOfID.
            var answer = Api.Put("api/en/orderitems/DeliveryDate/2026-03-02", new { ListOfID = new[] { 1402 } });
            Assert.AreEqual(HttpStatusCode.OK, answer.Status, answer.Text);
            Assert.IsTrue((bool)answer.Json);
            Assert.AreEqual(new System.DateTime(2026, 3, 2), (System.DateTime)Order("S1402")["OrderItems"].Single()["DeliveryDate"]);
            // An item ID with no row answers false.
            Assert.IsFalse((bool)Api.Put("api/en/orderitems/DeliveryDate/2026-03-02", new { ListOfID = new[] { 987654 } }).Json);
        }


        [Test]
        public void AnOrderIsAuthorisedOnceAndCanThenBeDeleted()
        {
            // The transaction body for the authorisation route; the path holds the order ID and a
            // second segment of 1.
            var ePay = new { ePayTxnID = "TXN1405", ePayAmmount = 12500, ePayCurrency = 208 };
            var authorised = Api.Put("api/en/orders/1405/1", ePay);
            Assert.AreEqual(HttpStatusCode.OK, authorised.Status, authorised.Text);
            Assert.IsTrue((bool)authorised.Json);
            // Authorising the same order again answers false, so a repeated authorisation does not
            // overwrite the first.
            Assert.IsFalse((bool)Api.Put("api/en/orders/1405/1", ePay).Json);
            var order = Order("S1405");
            Assert.AreEqual("TXN1405", (string)order["ePayTxnID"]);
            // Authorisation moves the order to ORDER_PLACED.
            Assert.AreEqual("ORDER_PLACED", (string)order["OrderStatusCode"]);

            var deleted = Api.Delete("api/en/orders/1405");
            Assert.AreEqual(HttpStatusCode.OK, deleted.Status, deleted.Text);
            Assert.AreEqual("Order Deleted Successfully", (string)deleted.Json);
            // A deleted order drops out of the default list but is still returned when
            // onlyDeletedOrders is set.
            Assert.IsEmpty(Api.Get("api/en/orders?orderIdManual=S1405").Json["ItemsCollection"]);
            Assert.IsTrue(Api.Get("api/en/orders?customerID=1401&onlyDeletedOrders=true").Json["ItemsCollection"].Any(o => (string)o["OrderIdManual"] == "S1405"));
        }

        [Test]
        public void AnAuthorisedOrderTellsTheLinesOtherBuyersOfThePriceDropAndTheReachedMpqAndTheShopOfLowStock()
        {
            // One second back, so mails sent by the authorisation below fall after the start time.
            var since = System.DateTime.UtcNow.AddSeconds(-1);
            // Authorising order S1420 triggers three kinds of mail, checked in turn: price drop,
            // minimum production quantity reached, and stock alarm.
            var authorised = Api.Put("api/en/orders/1420/1", new { ePayTxnID = "TXN1420", ePayAmmount = 67500, ePayCurrency = 208 });
            Assert.AreEqual(HttpStatusCode.OK, authorised.Status, authorised.Text);
            Assert.IsTrue((bool)authorised.Json);

            string drop = EmailsTests.MailTo(since, "To: bo@pricedrop.example.com", "has dropped");
            StringAssert.Contains("Subject: The price of your order has dropped", drop);
            StringAssert.Contains("The price of Price drop mug in your order S1421 has dropped from 6.00 DKK to 5.00 DKK.", drop);
            StringAssert.Contains("shop@pricedrop.example.com", drop);
            // The template placeholder must be replaced, not sent as is.
            StringAssert.DoesNotContain("{ProductDetails}", drop);
            // With expected false and no text, MailTo answers null here, meaning the second buyer
            // of the line got no mail after the start time.
            Assert.IsNull(EmailsTests.MailTo(since, "To: anna@pricedrop.example.com", expected: false));

            string reached = "The minimum production quantity has been reached";
            // The same buyer gets a second mail, told apart from the price drop mail by its body
            // text.
            string mpq = EmailsTests.MailTo(since, "To: bo@pricedrop.example.com", reached);
            StringAssert.Contains("Subject: Minimum production quantity", mpq);
            StringAssert.Contains("Order number: S1421", mpq);
            StringAssert.DoesNotContain("{MPQContent}", mpq);
            // The shop is also told the quantity was reached, in a mail greeting the buyer by
            // name.
            StringAssert.Contains("Hi Bo Buyer,", EmailsTests.MailTo(since, "To: shop@pricedrop.example.com", reached));

            // The stock alarm mail is found by the balance it reports, 5, and the shop's copy by
            // its subject.
            string stock = EmailsTests.MailTo(since, "To: support@pricedrop.example.com", "Stock balance: 5");
            StringAssert.Contains("Subject: Stock Alarm", stock);
            StringAssert.Contains("Item number: PD-1420", stock);
            StringAssert.Contains("Stock balance alert: 10", EmailsTests.MailTo(since, "To: shop@pricedrop.example.com", "Stock Alarm"));
        }

        [Test]
        public void AnOrderWithoutAProformaInvoiceIsNotDeleted()
        {
            // Deleting an order without a proforma invoice answers 404, and the order is still
            // listed afterwards.
            var answer = Api.Delete("api/en/orders/1407");
            Assert.AreEqual(HttpStatusCode.NotFound, answer.Status, answer.Text);
            Assert.AreEqual(1, Api.Get("api/en/orders?orderIdManual=S1407").Json["ItemsCollection"].Count());
        }

        [Test]
        public void AnUnauthorisedOrderIsDeletedOnce()
        {
            // Unauthorised orders are deleted through a PUT route; the second call gets the
            // failure message, so a deleted order is not deleted again.
            Assert.AreEqual("Order Deleted Successfully", (string)Api.Put("api/en/orders/unauthorized/1406", null).Json);
            Assert.AreEqual("Failed To Delete Order.", (string)Api.Put("api/en/orders/unauthorized/1406", null).Json);
            Assert.IsFalse(Api.Get("api/en/orders?customerID=1401&onlyUnauthorisedOrders=true").Json["ItemsCollection"].Any(o => (string)o["OrderIdManual"] == "S1406"));
        }

        [Test]
        public void NotificationsOfASuborderAreListedAndRaiseTheAlarmWidget()
        {
            // The widget needs its query parameters; with none it answers 400.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Get("api/en/ordernotificationsalarmwidget").Status);
            var alarms = Api.Get("api/en/ordernotificationsalarmwidget?LoggedInCustomerID=1401&customerID=1401&pageSize=50");
            Assert.AreEqual(HttpStatusCode.OK, alarms.Status, alarms.Text);
            // The alarm for suborder 1401 is found among up to 50 entries and carries the
            // suborder's number.
            var alarm = alarms.Json["ItemsCollection"].Single(a => (int)a["SuborderID"] == 1401);
            Assert.AreEqual("S1401-1", (string)alarm["SuborderNumber"]);
            // The notifications route for the same suborder answers an empty list while the widget
            // still lists it.
            Assert.IsEmpty(Api.Get("api/en/orders/notifications/1401").Json);
        }

        [Test]
        public void OrderDesignsAreCreatedListedAndDeleted()
        {
            // Creation answers the new design's ID, used by every call below.
            var created = Api.Post("api/en/orderdesigns", new { CustomerID = 1401, UserID = 1401, CompanyName = "Design Co", ProductName = "Mug", OrderDesignFiles = new[] { new { FileName = "mug.png" } } });
            Assert.AreEqual(HttpStatusCode.OK, created.Status, created.Text);
            int id = (int)created.Json;

            var design = Api.Get("api/en/orderdesigns/" + id).Json;
            Assert.AreEqual("Design Co", (string)design["CompanyName"]);
            Assert.AreEqual("mug.png", (string)design["OrderDesignFiles"].Single()["FileName"]);
            // The new design shows up in the customer and user listing; pageSize 100 keeps it on
            // the first page.
            Assert.IsTrue(Api.Get("api/en/orderdesigns?customerID=1401&userID=1401&pageSize=100").Json["ItemsCollection"].Any(d => (int)d["OrderDesignID"] == id));

            Assert.IsTrue((bool)Api.Delete("api/en/orderdesigns/" + id).Json);
            // Reading a deleted design answers 500, not 404.
            Assert.AreEqual(HttpStatusCode.InternalServerError, Api.Get("api/en/orderdesigns/" + id).Status);
            // A second delete answers false.
            Assert.IsFalse((bool)Api.Delete("api/en/orderdesigns/" + id).Json);
        }

        [Test]
        public void OrdersAreCountedByMonthWithEmptyMonthsFilledIn()
        {
            // The path segment is the number of months; the answer is a plain array with one entry
            // per month.
            var answer = Api.Get("api/en/ordersbymonths/3?customerID=1401");
            Assert.AreEqual(HttpStatusCode.OK, answer.Status, answer.Text);
            Assert.AreEqual(3, answer.Json.Count());
            var now = System.DateTime.UtcNow;
            // The last entry is the current month, compared with the UTC clock's month.
            var thisMonth = answer.Json.Last();
            Assert.AreEqual(now.Month, (int)thisMonth["Month"]);
            Assert.GreaterOrEqual((int)thisMonth["NumberOfOrders"], 1);
            // A customer with no orders gets an empty array rather than months filled with zeros.
            Assert.IsEmpty(Api.Get("api/en/ordersbymonths/3?customerID=987654").Json);
        }


        [Test]
        public void ACardPaymentIsCapturedThroughTheGatewayWhichAnswersUnpaid()
        {
            // One transaction body serves the amount, uncaptured items and capture routes alike.
            var transaction = new { OrderID = 1404, SubOrderID = 1404, PaymentTypeID = 1, TXNID = "TXN1404", Email = "olga@orders.example.com" };
            Assert.AreEqual("Amount to be Captured: 125.00 DKK", (string)Api.Post("api/en/orders/getCaptureAmount/1404", transaction).Json);
            var uncaptured = Api.Post("api/en/orders/getUnCapturedItems/1404", transaction);
            Assert.AreEqual(HttpStatusCode.OK, uncaptured.Status, uncaptured.Text);
            Assert.AreEqual(125m, (decimal)uncaptured.Json["SuborderAmountWithTransportationCostAndVAT"]);
            // The multiple suborder route takes an array of transactions and answers one entry per
            // transaction.
            Assert.AreEqual(125m, (decimal)Api.Post("api/en/orders/getMultipleSubOrderUnCapturedAmount", new[] { transaction }).Json.Single()["SuborderAmountWithTransportationCostAndVAT"]);

            // All three capture routes are called before the loop; each is expected to fail the
            // same way.
            foreach (var capture in new[] { Api.Post("api/en/orders/capture/1404", transaction), Api.Post("api/en/orders/captureSubOrder/1404", transaction),
                                            Api.Post("api/en/orders/captureMultipleSubOrderAmount", new[] { transaction }) })
            {
                Assert.AreEqual(HttpStatusCode.InternalServerError, capture.Status, capture.Text);
                // The gateway's refusal reaches the caller as a 500 whose ExceptionMessage holds
                // declined.
                StringAssert.Contains("declined", (string)capture.Json["ExceptionMessage"]);
            }
            var paid = Order("S1404")["OrderItems"].Single()["OrderItemStates"].Single(s => (string)s["StateCode"] == "USER_PAID");
            // After the refused captures the item's USER_PAID state stays NOT_PAID.
            Assert.AreEqual("NOT_PAID", (string)paid["Properties"]["StateOptionCode"]);

            // With payment type 3 the route refuses to compute a capture amount and names invoice
            // payment in the error.
            var byInvoice = Api.Post("api/en/orders/getCaptureAmount/1401", new { OrderID = 1401, PaymentTypeID = 3 });
            Assert.AreEqual(HttpStatusCode.InternalServerError, byInvoice.Status);
            StringAssert.Contains("paid by Invoice", (string)byInvoice.Json["ExceptionMessage"]);
        }

        [Test]
        public void TheOrderProcessListsOrdersOfACustomerWithItemsInTheGivenStates()
        {
            // The body lists the item states to match, here state 2.
            var states = new[] { new { OrderItemStateID = 2 } };
            var answer = Api.Post("api/en/orderprocess?customerID=1401&pageSize=50", states);
            Assert.AreEqual(HttpStatusCode.OK, answer.Status, answer.Text);
            // The listed OrderIdManual carries a suffix, so S1404 is matched with its suffix and
            // S1401 with StartsWith.
            Assert.IsTrue(answer.Json["ItemsCollection"].Any(o => (string)o["OrderIdManual"] == "S1404 - B2C order"));
            Assert.IsFalse(answer.Json["ItemsCollection"].Any(o => ((string)o["OrderIdManual"]).StartsWith("S1401")));
            // Without customerID nothing matches and the total is 0.
            Assert.AreEqual(0, (int)Api.Post("api/en/orderprocess", states).Json["TotalItemsCount"]);
        }

        [Test]
        public void TransportationIsRecalculatedAndSetByAmount()
        {
            // Recalculation sets the suborder's transport cost and flags the item as calculated;
            // an unknown order answers false.
            Assert.IsTrue((bool)Api.Put("api/en/orders/recalculateordertransportation/1408", null).Json);
            var suborder = Order("S1408", suborders: true)["Suborders"].Single();
            Assert.AreEqual(100m, (decimal)suborder["SuborderTransportationCost"]);
            Assert.IsTrue((bool)suborder["OrderItems"].Single()["isTransportationCalculated"]);
            Assert.IsFalse((bool)Api.Put("api/en/orders/recalculateordertransportation/987654", null).Json);

            // Setting the cost by amount stores the amount as given, 42.5.
            Assert.IsTrue((bool)Api.Put("api/en/orders/UpdateTransportationCostByAmount?suborderID=1408", new { Amount = 42.5 }).Json);
            Assert.AreEqual(42.5m, (decimal)Order("S1408", suborders: true)["Suborders"].Single()["SuborderTransportationCost"]);
            // The route answers 400 both when no ID is given and when orderID and suborderID come
            // together.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Put("api/en/orders/UpdateTransportationCostByAmount", new { Amount = 1 }).Status);
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Put("api/en/orders/UpdateTransportationCostByAmount?orderID=1408&suborderID=1408", new { Amount = 1 }).Status);
        }

        [Test]
        public void AnOrderItemGetsANoteAndIsDeletedOnce()
        {
            Assert.IsTrue((bool)Api.Put("api/en/orderitems/internalnote/1410", new { InternalNote = "Second colour" }).Json);
            // The item note is read back through the order-level OrderItems of S1408, picked by
            // item ID.
            Assert.AreEqual("Second colour", (string)Order("S1408", suborders: true)["OrderItems"].Single(i => (int)i["OrderItemID"] == 1410)["InternalNote"]);

            Assert.IsTrue((bool)Api.Delete("api/en/orderitems/simpledelete/1410").Json);
            // A second delete of the same item answers false.
            Assert.IsFalse((bool)Api.Delete("api/en/orderitems/simpledelete/1410").Json);
            Assert.IsEmpty(Order("S1408", suborders: true)["OrderItems"]);
        }


        [Test]
        public void AnOrderIsExportedForSapWithItsSuborders()
        {
            // The export carries the order status, the manual ID and the nested suborder numbers.
            var answer = Api.Get("api/en/orderssapexport/1401");
            Assert.AreEqual(HttpStatusCode.OK, answer.Status, answer.Text);
            Assert.AreEqual("NEW", (string)answer.Json["OrderStatus"]);
            Assert.AreEqual("S1401", (string)answer.Json["OrderIdManual"]);
            Assert.AreEqual("S1401-1", (string)answer.Json["Suborders"].Single()["SuborderNumber"]);
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Get("api/en/orderssapexport/987654").Status);
            // Both an unknown ID and 0 answer 404.
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Get("api/en/orderssapexport/0").Status);
        }

        [Test]
        public void AnUploadedFileIsStoredUnderANewName()
        {
            // The upload posts as multipart form data with the target folder in filePath and the
            // file under file.
            var form = new MultipartFormDataContent();
            form.Add(new StringContent("Orders"), "filePath");
            form.Add(new ByteArrayContent(new byte[] { 1, 2, 3 }), "file", "proof.png");
            var answer = pages.PostAsync(Api.Root + "api/en/uploadfile", form).Result;
            // The answer is parsed before its status is checked, so an error body that is not a
            // JSON array throws here.
            var names = JArray.Parse(answer.Content.ReadAsStringAsync().Result);
            Assert.AreEqual(HttpStatusCode.OK, answer.StatusCode);
            // The first name is the uploaded name and the second the stored name, which keeps the
            // extension but differs from the original.
            Assert.AreEqual("proof.png", (string)names[0]);
            StringAssert.EndsWith(".png", (string)names[1]);
            Assert.AreNotEqual("proof.png", (string)names[1]);

            var exe = new MultipartFormDataContent();
            exe.Add(new StringContent("Orders"), "filePath");
            exe.Add(new ByteArrayContent(new byte[] { 1 }), "file", "tool.exe");
            // An upload with an exe extension is refused with 400.
            Assert.AreEqual(HttpStatusCode.BadRequest, pages.PostAsync(Api.Root + "api/en/uploadfile", exe).Result.StatusCode);
            var noPath = new MultipartFormDataContent();
            noPath.Add(new ByteArrayContent(new byte[] { 1 }), "file", "proof.png");
            // An upload without filePath is refused with 400.
            Assert.AreEqual(HttpStatusCode.BadRequest, pages.PostAsync(Api.Root + "api/en/uploadfile", noPath).Result.StatusCode);
        }

        [Test]
        public void ThePaymentFormPageOpens()
        {
            var page = pages.GetAsync(Api.Root + "PaymentForms/PaymentForm.aspx").Result;
            Assert.AreEqual(HttpStatusCode.OK, page.StatusCode);
            // The page is checked only for the marker text its form holds.
            StringAssert.Contains("PensioPaymentForm", page.Content.ReadAsStringAsync().Result);
        }

        [Test]
        public void ThePaymentSuccessPageAuthorisesTheOrder()
        {
            // The query carries the order, language, buyer address and shop domain, and the form
            // carries what the gateway posts back: order number, amount, transaction ID and
            // currency.
            var page = PostForm("Payments/PaymentSuccessPage.aspx?orderID=1411&lang=en&email=olga@orders.example.com&domain=shop",
                new Dictionary<string, string> { { "shop_orderid", "S1411" }, { "amount", "125" }, { "transaction_id", "TXN1411" }, { "currency", "208" } });
            Assert.AreEqual(HttpStatusCode.OK, page.StatusCode);
            // The page echoes the transaction ID, and the order then holds that transaction and
            // the posted amount.
            StringAssert.Contains("TXN1411", page.Content.ReadAsStringAsync().Result);
            var order = Order("S1411");
            Assert.AreEqual("TXN1411", (string)order["ePayTxnID"]);
            Assert.AreEqual(125m, (decimal)order["ePayAmmount"]);
        }

        [Test]
        public void ThePaymentFailurePageKeepsTheGatewaysMessage()
        {
            var page = PostForm("PaymentForms/PaymentFailurePage.aspx?orderID=1412&lang=en&domain=shop",
                new Dictionary<string, string> { { "shop_orderid", "S1412" }, { "amount", "125" }, { "transaction_id", "TXN1412" }, { "currency", "208" }, { "error_message", "Card expired" } });
            Assert.AreEqual(HttpStatusCode.OK, page.StatusCode);
            StringAssert.Contains("S1412", page.Content.ReadAsStringAsync().Result);
            // The failed order stays unauthorised, so it is read with onlyUnauthorisedOrders
            // instead of through Order.
            var order = Api.Get("api/en/orders?orderIdManual=S1412&onlyUnauthorisedOrders=true").Json["ItemsCollection"].Single();
            Assert.AreEqual("Card expired", (string)order["AuthorisationErrorMessage"]);
            Assert.AreEqual("TXN1412", (string)order["ePayTxnID"]);
        }

        [Test]
        public void ThePaymentOpenPageMarksThePaymentPendingWhenLeft()
        {
            string path = "Payments/PaymentOpenPage.aspx?orderID=1413&lang=en&email=olga@orders.example.com&domain=shop";
            // The first post opens the page as the gateway does and shows the transaction ID.
            var page = PostForm(path, new Dictionary<string, string> { { "shop_orderid", "S1413" }, { "amount", "125" }, { "transaction_id", "TXN1413" } });
            string html = page.Content.ReadAsStringAsync().Result;
            Assert.AreEqual(HttpStatusCode.OK, page.StatusCode);
            StringAssert.Contains("TXN1413", html);

            // A WebForms postback needs the view state and event validation values the page
            // rendered, so both are scraped from the first page's HTML and sent back with the back
            // button's name.
            var back = PostForm(path, new Dictionary<string, string> {
                { "__VIEWSTATE", Regex.Match(html, "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value },
                { "__EVENTVALIDATION", Regex.Match(html, "id=\"__EVENTVALIDATION\" value=\"([^\"]*)\"").Groups[1].Value },
                { "btnBack", "Back" } });
            // Leaving by the back button answers with a redirect, visible because the client does
            // not follow it.
            Assert.AreEqual(HttpStatusCode.Found, back.StatusCode);
            // The order is still unauthorised after leaving, now with PENDING as its authorisation
            // status.
            Assert.AreEqual("PENDING", (string)Api.Get("api/en/orders?orderIdManual=S1413&onlyUnauthorisedOrders=true").Json["ItemsCollection"].Single()["PaymentAuthorizationStatusCode"]);
        }


        [Test]
        public void ProfitsCountTheOrdersOfAShopAndItsChildShops()
        {
            // Customer 1402's two orders split into one on its own shop and one on a child shop.
            var profit = Api.Get("api/en/ordersprofit?customerID=1402");
            Assert.AreEqual(HttpStatusCode.OK, profit.Status, profit.Text);
            Assert.AreEqual(2, (int)profit.Json["NumberOfOrders"]);
            Assert.AreEqual(1, (int)profit.Json["NumberOfOrdersOnWebShop"]);
            Assert.AreEqual(1, (int)profit.Json["NumberOfOrdersOnChildShops"]);
            // The report URL names an OrdersProfit_ file; its contents are checked in the euro
            // case below.
            StringAssert.Contains("OrdersProfit_", (string)profit.Json["ReportURL"]);

            // in euros: a DKK shop without a rate list, and EUR orders at their own amounts
            Assert.AreEqual(HttpStatusCode.OK, Api.Get("api/en/ordersprofit?customerID=1401&showPricesInEUR=true").Status);
            var inEuros = Api.Get("api/en/ordersprofit?customerID=1402&showPricesInEUR=true").Json;
            Assert.AreEqual("EUR", (string)inEuros["CurrencyCode"]);
            // The report is decoded as UTF-16 and must list order S1414.
            StringAssert.Contains("S1414", System.Text.Encoding.Unicode.GetString(pages.GetByteArrayAsync((string)inEuros["ReportURL"]).Result));

            var extra = Api.Get("api/en/wsaordersextraprofit_temp?customerID=1402");
            Assert.AreEqual(HttpStatusCode.OK, extra.Status, extra.Text);
            // The extra profit route counts the same two orders for customer 1402.
            Assert.AreEqual(2, (int)extra.Json["NumberOfOrders"]);
            // XP3601's two items with the partner's 19.05 % fee: 190.50 and 95.25 EUR, also without the items' columns
            Assert.AreEqual(285.75m, (decimal)Api.Get("api/en/wsaordersextraprofit_temp?customerID=3601").Json["ParentCustomerFeeAmount"]);
            var withoutItems = Api.Get("api/en/wsaordersextraprofit_temp?customerID=3601&excludeOrderItems=true").Json;
            Assert.AreEqual(285.75m, (decimal)withoutItems["ParentCustomerFeeAmount"]);
            // In the report the row holds the order number, an empty column, the fee type and the
            // percentage, all tab-separated.
            StringAssert.Contains("XP3601\t\tPer Partner\t19.05%\t", System.Text.Encoding.Unicode.GetString(pages.GetByteArrayAsync((string)withoutItems["ReportURL"]).Result));

            // Without a customer the count comes back null; an unknown customer gets 0.
            Assert.IsNull(Api.Get("api/en/ordersprofit").Json["NumberOfOrders"].Value<int?>());
            Assert.AreEqual(0, (int)Api.Get("api/en/ordersprofit?customerID=987654").Json["NumberOfOrders"]);
        }

        [Test]
        public void PrimeCargoReadsTheWorkbooksOnTheWarehouseDesktop()
        {
            // The routes read workbooks from this fixed folder, with paths mapped through
            // Workbooks.SiteFile.
            string desktop = @"C:\Users\warehouse_user\Desktop\";
            // Removing the status workbook first makes the route fail with 500, showing it reads
            // that file.
            System.IO.File.Delete(Workbooks.SiteFile(desktop + "OrderStatusDetailed.xlsx"));
            Assert.AreEqual(HttpStatusCode.InternalServerError, Api.Get("api/en/primecargo/getorderstatus").Status);

            // Workbooks.Workbook writes a workbook holding the named sheet and rows and returns
            // its path, used below to delete it.
            string status = Workbooks.Workbook(desktop + "OrderStatusDetailed.xlsx", ("Salesorder closed", new[] { new[] { "OrderNumber", "OrderClosed", "PartNumber", "CartonTrackingNumber" }, new[] { "S1401", "1", "MUG-1", "T-1401" } }));
            string info = Workbooks.Workbook(desktop + "LND2017.xlsm", ("Plukinfo", new[] { new[] { "OrderNumber", "PartNumber" }, new[] { "S1401", "MUG-1" } }));
            var statusAnswer = Api.Get("api/en/primecargo/getorderstatus");
            var infoAnswer = Api.Get("api/en/primecargo/getorderinfo");
            // The files are deleted before the assertions, so a failed check does not leave them
            // for later runs.
            System.IO.File.Delete(status);
            System.IO.File.Delete(info);
            Assert.AreEqual(HttpStatusCode.NoContent, statusAnswer.Status, statusAnswer.Text);
            Assert.AreEqual(HttpStatusCode.NoContent, infoAnswer.Status, infoAnswer.Text);
        }

        [Test]
        public void UploadedFilesAndTheProfitReportAreFoundAtTheUrlsTheRoutesAnswer()
        {
            // Every upload folder is tried in turn and the file must come back from the URL the
            // route answers.
            foreach (var path in new[] { "Orders", "UserLogos", "ProductImages", "InquiryFiles", "CustomerUserGuides", "CustomerImages", "CategoryImages", "UserImages",
                "UserDocuments", "BrandImage", "ProductCertificates", "ProductBlocks", "OrderDesignFiles", "BillBoardImages" })
            {
                var form = new MultipartFormDataContent { { new StringContent(path), "filePath" } };
                // Product images also need the supplier and the product's manual ID.
                if (path == "ProductImages")
                {
                    form.Add(new StringContent("2501"), "supplierID");
                    form.Add(new StringContent("CS-2501"), "productIdManual");
                }
                form.Add(new ByteArrayContent(new byte[] { 1, 2, 3 }), "file", "logo.png");
                var names = JArray.Parse(pages.PostAsync(Api.Root + "api/en/uploadfile", form).Result.Content.ReadAsStringAsync().Result);
                // The third name in the answer is the public URL of the stored file.
                var file = pages.GetAsync((string)names[2]).Result;
                Assert.AreEqual(HttpStatusCode.OK, file.StatusCode, path);
                // The bytes read back must equal the three bytes sent, and the folder name is the
                // message if the status check fails.
                CollectionAssert.AreEqual(new byte[] { 1, 2, 3 }, file.Content.ReadAsByteArrayAsync().Result);
            }
            // The profit report's URL must also serve the file, whose header row holds ORDER
            // NUMBER.
            var report = pages.GetAsync((string)Api.Get("api/en/ordersprofit?customerID=1402").Json["ReportURL"]).Result;
            Assert.AreEqual(HttpStatusCode.OK, report.StatusCode);
            StringAssert.Contains("ORDER NUMBER", report.Content.ReadAsStringAsync().Result);
        }

        [Test]
        public void ThePaymentSuccessPageMailsTheOrderToTheBuyer()
        {
            var since = System.DateTime.UtcNow.AddSeconds(-1);
            // Posting the success page for order 2501 sends the order mail to the address given in
            // the query.
            var page = PostForm("Payments/PaymentSuccessPage.aspx?orderID=2501&lang=en&email=kim@cardshop.example&domain=cardshop",
                new Dictionary<string, string> { { "shop_orderid", "S2501" }, { "amount", "450" }, { "transaction_id", "TXN2501" }, { "currency", "208" } });
            Assert.AreEqual(HttpStatusCode.OK, page.StatusCode);
            string mail = EmailsTests.MailTo(since, "To: kim@cardshop.example", "S2501");
            StringAssert.Contains("Subject: Order received", mail);
            // The mail greets the buyer by name and lists both of the order's items.
            StringAssert.Contains("Hi Kim Kortholder,", mail);
            StringAssert.Contains("Card cap", mail);
            StringAssert.Contains("Card bag", mail);
        }

        [Test]
        public void ADeletedOrderIsMailedAsCancelled()
        {
            var since = System.DateTime.UtcNow.AddSeconds(-1);
            // The order is authorised first; deleting it then sends the cancellation mail checked
            // below.
            Assert.IsTrue((bool)Api.Put("api/en/orders/2502/1", new { ePayTxnID = "TXN2502", ePayAmmount = 45000, ePayCurrency = 208 }).Json);
            Assert.AreEqual("Order Deleted Successfully", (string)Api.Delete("api/en/orders/2502").Json);
            string mail = EmailsTests.MailTo(since, "To: kim@cardshop.example", "Your order has been deleted.");
            StringAssert.Contains("Subject: Your order has been cancelled", mail);
            StringAssert.Contains("Order number S2502", mail);
        }

        [Test]
        public void ADanishOrderIsMailedInDanishWhenPaidAndWhenDeleted()
        {
            var since = System.DateTime.UtcNow.AddSeconds(-1);
            // lang=da in the query makes both the page and the mail Danish.
            var page = PostForm("Payments/PaymentSuccessPage.aspx?orderID=2550&lang=da&email=mette@tryk.example&domain=trykbutik",
                new Dictionary<string, string> { { "shop_orderid", "S2550" }, { "amount", "1234.50" }, { "transaction_id", "TXN2550" }, { "currency", "978" } });
            StringAssert.Contains(">Ordre modtaget</h1>", page.Content.ReadAsStringAsync().Result);
            string mail = EmailsTests.MailTo(since, "To: mette@tryk.example", "Subject: Ordre modtaget");
            StringAssert.Contains("Trykt kuglepen", mail);
            // The shop URL placeholder must be filled in.
            StringAssert.DoesNotContain("{NewWebshopUrl}", mail);
            // Deleting through the Danish route sends a Danish cancellation mail naming the
            // order's items.
            Assert.AreEqual("Order Deleted Successfully", (string)Api.Delete("api/da/orders/2550").Json);
            mail = EmailsTests.MailTo(since, "To: mette@tryk.example", "Subject: Din ordre er annulleret");
            StringAssert.Contains("Trykt krus", mail);
            StringAssert.Contains("Trykt kop", mail);
        }

        [Test]
        public void AReceivedPaymentMarksTheItemsOfEverySuborderPaid()
        {
            // The received payment reaches every suborder: all three items across them get a
            // USER_PAID state.
            Assert.IsTrue((bool)Api.Put("api/en/orders/updateOrderIsPaymentReceived/2400/true", null).Json);
            var items = Order("S2400", suborders: true)["Suborders"].SelectMany(s => s["OrderItems"]).ToList();
            Assert.AreEqual(3, items.Count);
            Assert.IsTrue(items.All(i => i["OrderItemStates"].Any(s => (string)s["StateCode"] == "USER_PAID")));
        }

        [Test]
        public void AnAuthorisedOrderWithItsItemsInASuborderTellsTheLinesBuyerOfTheReachedMpq()
        {
            var since = System.DateTime.UtcNow.AddSeconds(-1);
            // The order's items sit in a suborder, and the quantity reached mail still reaches the
            // line's buyer.
            Assert.IsTrue((bool)Api.Put("api/en/orders/2401/1", new { ePayTxnID = "TXN2401", ePayAmmount = 18750, ePayCurrency = 208 }).Json);
            StringAssert.Contains("Hi Sara Splitter,", EmailsTests.MailTo(since, "To: sara@split.example.com", "The minimum production quantity has been reached"));
        }

        [Test]
        public void ANotificationForAnUnknownSuborderIsRefused()
        {
            // Suborder 2499 has no row, and the route answers 200 with the text false rather than
            // an error status.
            var answer = Api.Post("api/en/orders/notifications", new { SuborderID = 2499, NotificationMessage = "Proof ready" });
            Assert.AreEqual(HttpStatusCode.OK, answer.Status, answer.Text);
            Assert.AreEqual("false", answer.Text);
        }

        [Test]
        public void AnItemsLogoOptionsAndPricedLineShowInTheOrderAndItsProfitCommissionAndFeeInTheProfits()
        {
            // Item 2101 is picked by ID, so its logo, options, governmental cost, price and profit
            // split are read from one row.
            var item = Order("S2101", suborders: true)["Suborders"].Single()["OrderItems"].First(i => (int)i["OrderItemID"] == 2101);
            var logo = item["OrderLogos"].Single();
            Assert.AreEqual("cap-logo.png", (string)logo["FileName"]);
            Assert.AreEqual("Embroidery", (string)logo["LogoTypeName"]);
            // The logo's colours come back in this order, Red before White.
            CollectionAssert.AreEqual(new[] { "Red", "White" }, logo["OrderLogoColors"].Select(c => (string)c["Color"]));
            Assert.AreEqual(50m, (decimal)logo["CostSetupCost"]);
            Assert.AreEqual("Cotton", (string)item["ProductProperties"].Single()["ProductOptions"].Single()["Name"]);
            Assert.AreEqual("Recycling fee", (string)item["ProductGovernmentalCosts"].Single()["Name"]);
            Assert.AreEqual(13.86m, (decimal)item["ProductPrice"]);
            var profit = item["OrderItemProfit"];
            Assert.AreEqual(125m, (decimal)profit["SupplierProfitAmount"]);
            Assert.AreEqual(68.75m, (decimal)profit["EvraFenCommissionAmount"]);
            Assert.AreEqual(288.75m, (decimal)profit["CustomerFeeAmount"]);

            // Customer 2101's profit totals cover two orders, so they exceed the single item's
            // figures above.
            var profits = Api.Get("api/en/ordersprofit?customerID=2101").Json;
            Assert.AreEqual(2, (int)profits["NumberOfOrders"]);
            Assert.AreEqual(175m, (decimal)profits["SupplierProfitAmount"]);
            Assert.AreEqual(96.25m, (decimal)profits["EvraFenCommissionAmount"]);
            Assert.AreEqual(524.25m, (decimal)profits["CustomerFeeAmount"]);
            // With excludePPs set the supplier profit drops to 0.
            Assert.AreEqual(0m, (decimal)Api.Get("api/en/ordersprofit?customerID=2101&excludePPs=true").Json["SupplierProfitAmount"]);
        }

        [Test]
        public void TheOrdersListIsFilteredByItemsBuyersAddressesFlagsShipmentsAndStatus()
        {
            // Joins the manual IDs of the filtered list with commas, so both the members and their
            // order in the answer are checked.
            System.Func<string, string> list = q => string.Join(",", Api.Get("api/en/orders?customerID=2101&" + q).Json["ItemsCollection"].Select(o => (string)o["OrderIdManual"]));
            Assert.AreEqual("S2102,S2101", list(""));
            Assert.AreEqual("S2102", list("supplierID=2102"));
            // A supplier with no orders gives an empty string.
            Assert.AreEqual("", list("supplierID=999999"));
            Assert.AreEqual("S2101", list("productIdManual=LC-2101"));
            Assert.AreEqual("S2102", list("userName=Sven"));
            Assert.AreEqual("S2102", list("deliveryCountryCode=SE"));
            Assert.AreEqual("S2102", list("onlyExpressOrders=true"));
            Assert.AreEqual("S2102", list("trackingNumber=TRK-2103"));
            Assert.AreEqual("S2102", list("history=true"));
            Assert.AreEqual("S2101", list("ongoing=true"));
            // An empty state list with a customer matches both of its orders.
            Assert.AreEqual(2, (int)Api.Post("api/en/orderprocess?customerID=2101", new object[0]).Json["TotalItemsCount"]);
            // The item state option date filter works without a customer and matches only S2150.
            Assert.AreEqual("S2150", (string)Api.Get("api/en/orders?orderItemStateOptionDate=2026-06-16").Json["ItemsCollection"].Single()["OrderIdManual"]);
        }

        [Test]
        public void AnOrdersItemsArePricedAtTheTierTheirLineReachesAndItsProfitsLeaveOutAnIspSuborder()
        {
            var items = Order("S2150", suborders: true)["Suborders"].First()["OrderItems"];
            // Both items of the first suborder cost 8, the price of the tier their line reaches.
            CollectionAssert.AreEqual(new[] { 8m, 8m }, items.Select(i => (decimal)i["CostProductPrice"]));
            // With excludeISPs set the customer's profits count one order.
            Assert.AreEqual(1, (int)Api.Get("api/en/ordersprofit?customerID=2150&excludeISPs=true").Json["NumberOfOrders"]);
        }

        [Test]
        public void OnlyTheItemOrderedAsASampleIsPricedAtTheSamplePrice()
        {
            var items = Order("FJ2600", suborders: true)["Suborders"].SelectMany(s => s["OrderItems"]);
            // Only the second item is flagged as a sample, and only it has the higher sample
            // price, 5 against 4.5.
            CollectionAssert.AreEqual(new[] { false, true }, items.Select(i => (bool)i["isSampleOrderItem"]));
            CollectionAssert.AreEqual(new[] { 4.5m, 5m }, items.Select(i => (decimal)i["CostProductPrice"]));
        }

        [Test]
        public void ADanishOrdersLogoNamesItsColoursInDanish()
        {
            var order = Api.Get("api/da/orders?orderIdManual=FJ2602&suborders=true").Json["ItemsCollection"].Single();
            // The Danish route describes the logo's print price in Danish, with the number of
            // colours.
            Assert.AreEqual("Serigrafi, 1 farve(r)", (string)order["Suborders"].Single()["OrderItems"].Single()["OrderLogos"].Single()["PrintPriceDescription"]);
        }

        [Test]
        public void AnOrderOfAShopWithoutALogoIsMailedAsCancelled()
        {
            var since = System.DateTime.UtcNow.AddSeconds(-1);
            // The order belongs to a shop without a logo; the cancellation mail is still sent
            // after the delete.
            Assert.IsTrue((bool)Api.Put("api/da/orders/2700/1", new { ePayTxnID = "TXN2700", ePayAmmount = 106250, ePayCurrency = 208 }).Json);
            Assert.AreEqual("Order Deleted Successfully", (string)Api.Delete("api/da/orders/2700").Json);
            StringAssert.Contains("Subject: Din ordre er annulleret", EmailsTests.MailTo(since, "To: soren@bageriet.example", "Din ordre er slettet."));
        }
    }
}
