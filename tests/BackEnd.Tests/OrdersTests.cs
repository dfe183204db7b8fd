using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using NUnit.Framework;

namespace BackEnd.Tests
{
    // No route places an order: the orders S1401..S1408 are seeded (seed.sql), one for each test that changes one.
    public class OrdersTests
    {
        static JToken Order(string orderIdManual, bool suborders = false)
        {
            var answer = Api.Get("api/en/orders?orderIdManual=" + orderIdManual + (suborders ? "&suborders=true" : ""));
            Assert.AreEqual(HttpStatusCode.OK, answer.Status, answer.Text);
            return answer.Json["ItemsCollection"].Single();
        }

        [Test]
        public void OrdersAreListedPagedAndReadWithTheirItems()
        {
            var page = Api.Get("api/en/orders?customerID=1401&pageSize=2&pageIndex=2");
            Assert.AreEqual(HttpStatusCode.OK, page.Status, page.Text);
            Assert.AreEqual(2, page.Json["ItemsCollection"].Count());
            Assert.GreaterOrEqual((int)page.Json["TotalItemsCount"], 5);

            var order = Order("S1401", suborders: true);
            Assert.AreEqual("Order test shop", (string)order["CustomerName"]);
            Assert.AreEqual("DKK", (string)order["CurrencyCode"]);
            var item = order["Suborders"].Single()["OrderItems"].Single();
            Assert.AreEqual(100, (int)item["OrderedQuantity"]);
            Assert.AreEqual(125m, (decimal)item["OrderItemAmountWithVAT"]);
            Assert.AreEqual(125m, (decimal)Order("S1401")["OrderCurrentAmountWithVAT"]);
        }

        [Test]
        public void UnauthorisedOrdersAreListedOnlyWhenAskedFor()
        {
            Assert.IsFalse(Api.Get("api/en/orders?customerID=1401").Json["ItemsCollection"].Any(o => (string)o["OrderIdManual"] == "S1406"));
            Assert.IsTrue(Api.Get("api/en/orders?customerID=1401&onlyUnauthorisedOrders=true").Json["ItemsCollection"].Any(o => (string)o["OrderIdManual"] == "S1406"));
        }

        [Test]
        public void NotesStatusesAndUserResponsesAreSaved()
        {
            var note = Api.Put("api/en/orders/internalnote/1402", new { InternalNote = "Call before delivery", RemainingCapturableAmount = 50 });
            Assert.AreEqual(HttpStatusCode.OK, note.Status, note.Text);
            Assert.AreEqual("Call before delivery", (string)note.Json);
            Assert.IsTrue((bool)Api.Put("api/en/orders/paymentauthorizationstatus/1402/AUTHORIZED", null).Json);
            Assert.IsFalse((bool)Api.Put("api/en/orders/paymentauthorizationstatus/1402/NO_SUCH_STATUS", null).Json);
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
            var answer = Api.Put("api/en/orders/updateOrderIsPaymentReceived/1403/true", null);
            Assert.AreEqual(HttpStatusCode.OK, answer.Status, answer.Text);
            Assert.IsTrue((bool)answer.Json);

            var order = Order("S1403");
            Assert.IsTrue((bool)order["isPaymentReceived"]);
            var paid = order["OrderItems"].Single()["OrderItemStates"].Single(s => (string)s["StateCode"] == "USER_PAID");
            Assert.AreEqual("PAY_BY_INVOICE", (string)paid["Properties"]["StateOptionCode"]);
        }

        [Test]
        public void OrderItemFilesAreAddedAndDeleted()
        {
            var added = Api.Post("api/en/orderitemfiles/1402", new[] { new { FileTypeID = 2, FileTitle = "Proof", FileName = "proof-1402.pdf" } });
            Assert.AreEqual(HttpStatusCode.OK, added.Status, added.Text);
            Assert.IsTrue((bool)added.Json);
            var file = Order("S1402", suborders: true)["Suborders"].Single()["OrderItems"].Single()["OrderItemFiles"].Single(f => (string)f["FileName"] == "proof-1402.pdf");
            Assert.AreEqual("Proof", (string)file["FileTypeName"]);

            Assert.IsTrue((bool)Api.Delete("api/en/orderitemfiles/" + (int)file["FileID"]).Json);
            Assert.IsFalse(Order("S1402", suborders: true)["Suborders"].Single()["OrderItems"].Single()["OrderItemFiles"].Any(f => (string)f["FileName"] == "proof-1402.pdf"));
            Assert.IsFalse((bool)Api.Delete("api/en/orderitemfiles/" + (int)file["FileID"]).Json);

            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Post("api/en/orderitemfiles/1402", new object[0]).Status);
        }

        [Test]
        public void ADeliveryDateIsMovedForTheItemsProductionLine()
        {
            var answer = Api.Put("api/en/orderitems/DeliveryDate/2026-03-02", new { ListOfID = new[] { 1402 } });
            Assert.AreEqual(HttpStatusCode.OK, answer.Status, answer.Text);
            Assert.IsTrue((bool)answer.Json);
            Assert.AreEqual(new System.DateTime(2026, 3, 2), (System.DateTime)Order("S1402")["OrderItems"].Single()["DeliveryDate"]);
            Assert.IsFalse((bool)Api.Put("api/en/orderitems/DeliveryDate/2026-03-02", new { ListOfID = new[] { 987654 } }).Json);
        }
    }
}
