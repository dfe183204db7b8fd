using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using NUnit.Framework;

namespace BackEnd.Tests
{
    // The message centre works on the mails seed.sql holds (1701-1732, one shop and user a test), the order mails on the orders
    // 1707-1708; the auto-generated mails are sent through the service's actions and read back from the mail pickup folder.
    public class EmailsTests
    {
        /// <summary>
        /// Eight hex digits of a new GUID make the address differ on each run, so a mail from an
        /// earlier run in the pickup folder cannot match.
        /// </summary>
        static string UniqueAddress(string name) => name + Guid.NewGuid().ToString("N").Substring(0, 8) + "@mail.example";

        static int[] Ids(Api.Answer answer)
        {
            Assert.AreEqual(HttpStatusCode.OK, answer.Status, answer.Text);
            return answer.Json["ItemsCollection"].Select(e => (int)e["EmailID"]).ToArray();
        }

        [Test]
        public void TheMessageCentreListsReadsAndUpdatesAUsersMails()
        {
            string user = "api/en/emails?user_id=1701&customerId=1701";
            // Higher ids come first. The draft 1703 is left out unless drafts=true.
            CollectionAssert.AreEqual(new[] { 1702, 1701 }, Ids(Api.Get(user)));
            CollectionAssert.AreEqual(new[] { 1701 }, Ids(Api.Get(user + "&sent=true")));
            CollectionAssert.AreEqual(new[] { 1703 }, Ids(Api.Get(user + "&drafts=true")));
            // Pages start at 1: page 1 of size 1 holds the higher id, 1702.
            CollectionAssert.AreEqual(new[] { 1702 }, Ids(Api.Get(user + "&pageSize=1&pageIndex=1")));
            // TotalItemsCount counts every mail, not just the page: 2 on page 2 of size 1.
            Assert.AreEqual(2, (int)Api.Get(user + "&pageSize=1&pageIndex=2").Json["TotalItemsCount"]);

            var inbox = Api.Get(user + "&inbox=true");
            CollectionAssert.AreEqual(new[] { 1702 }, Ids(inbox));
            Assert.AreEqual(1, (int)inbox.Json["NumberOfUnreadEmails"]);
            Assert.AreEqual("Ulla User", (string)inbox.Json["ItemsCollection"][0]["ReceiverName"]);

            // Reading with setAsReadByUser also marks the mail read, which is why the inbox count
            // drops to 0.
            var mail = Api.Get("api/en/emails?email_id=1702&setAsReadByUser=true").Json;
            Assert.AreEqual("Mail shop A", (string)mail["SenderName"]);
            Assert.AreEqual(0, (int)Api.Get(user + "&inbox=true").Json["NumberOfUnreadEmails"]);
            // Marking 1702 unread again puts the unread count back to 1, which the next count
            // relies on.
            Assert.AreEqual("true", Api.Put("api/en/emails_setasreadbyuser/1702?isUnread=true", null).Text);
            var counts = Api.Get(user + "&isUnreadEmailCount=true").Json;
            Assert.AreEqual(1, (int)counts["NumberOfUnreadEmails"]);
            // A count-only request returns the counters with a null ItemsCollection.
            Assert.AreEqual(JTokenType.Null, counts["ItemsCollection"].Type);

            var updated = Api.Put("api/en/emails", new { EmailID = 1701, Subject = "Mugs in red?", Body = "Or red?", Status = "OLD" });
            Assert.AreEqual("true", updated.Text, updated.Text);
            mail = Api.Get("api/en/emails?email_id=1701").Json;
            Assert.AreEqual("Mugs in red?", (string)mail["Subject"]);
            Assert.AreEqual("OLD", (string)mail["Status"]);
            // A PUT without an EmailID answers NotFound, not false.
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Put("api/en/emails", new { Subject = "No id" }).Status);

            // The conversation holds the original and its reply, higher id first.
            CollectionAssert.AreEqual(new[] { 1702, 1701 }, Ids(Api.Get("api/en/emails?originalEmail_id=1701&conversation=true")));
            // The related list leaves out the mail asked for.
            CollectionAssert.AreEqual(new[] { 1702 }, Ids(Api.Get("api/en/emails?email_id=1701&related=true&customerId=1701")));
        }

        [Test]
        public void TheShopSideSeesItsChildShopsAndCountsItsUnreadMails()
        {
            string shop = "api/en/emails?role_code=WEBSHOP&customerId=1705";
            CollectionAssert.AreEqual(new[] { 1731 }, Ids(Api.Get(shop)));
            // includeChildCustomers adds the child shop's 1732 to the shop's own 1731.
            CollectionAssert.AreEqual(new[] { 1732, 1731 }, Ids(Api.Get(shop + "&inbox=true&includeChildCustomers=true")));
            CollectionAssert.IsEmpty(Ids(Api.Get(shop + "&sent=true")));
            CollectionAssert.IsEmpty(Ids(Api.Get(shop + "&emailType=important")));

            string unread = "api/en/unreadmessages?customerID=1705&includeChildCustomers=true";
            Assert.AreEqual(2, (int)Api.Get(unread).Json["NumberOfUnreadMessages"]);
            // 1732 belongs to the child shop 1706, so it is marked read for that customer. The
            // parent's count with children drops from 2 to 1.
            Assert.AreEqual("true", Api.Put("api/en/emails_setasread/1732?customerID=1706", null).Text);
            Assert.AreEqual(1, (int)Api.Get(unread).Json["NumberOfUnreadMessages"]);
            // Without includeChildCustomers only the shop's own unread mail, 1731, is counted.
            Assert.AreEqual(1, (int)Api.Get("api/en/unreadmessages?customerID=1705").Json["NumberOfUnreadByWebshop"]);
            // Restores 1732 to unread so the count returns to 2.
            Assert.AreEqual("true", Api.Put("api/en/emails_setasread/1732?customerID=1706&isUnread=true", null).Text);
            Assert.AreEqual(2, (int)Api.Get(unread).Json["NumberOfUnreadMessages"]);
            // An unknown id answers false, not an error status.
            Assert.AreEqual("false", Api.Put("api/en/emails_setasreadbyuser/999999", null).Text);
        }

        [Test]
        public void MailsAreCountedByStatusAndADeletedMailIsGone()
        {
            string count = "api/en/emails?user_id=1703&user_type=WEBSHOP&status=";
            // The count comes back as plain text, and the status is matched in any case: "new"
            // here, "NEW" below.
            Assert.AreEqual("2", Api.Get(count + "new").Text);
            // A status with no matching mails, or not known to the service, answers NotFound.
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Get(count + "read").Status);

            Api.Put("api/en/emails", new { EmailID = 1711, Status = "OLD" });
            // Moving 1711 to OLD leaves one NEW and one OLD; the delete below takes the last NEW
            // to 0.
            Assert.AreEqual("1", Api.Get(count + "NEW").Text);
            Assert.AreEqual("1", Api.Get(count + "OLD").Text);

            Assert.AreEqual("true", Api.Delete("api/en/emails/1712").Text);
            // A second delete of the same id answers false.
            Assert.AreEqual("false", Api.Delete("api/en/emails/1712").Text);
            // A deleted mail reads back as an object with a null EmailID rather than NotFound.
            Assert.AreEqual(JTokenType.Null, Api.Get("api/en/emails?email_id=1712").Json["EmailID"].Type);
            Assert.AreEqual("0", Api.Get(count + "NEW").Text);
        }

        [Test]
        public void BulkActionsAndMovesChangeTheFoldersOfTheShopsMails()
        {
            string user = "api/en/emails?user_id=1704&customerId=1704";
            var trashed = Api.Post("api/en/emails/bulkactions?customerID=1704", new { ActionType = "trash", EmailIDs = new[] { 1721, 1722 }, Value = true });
            Assert.AreEqual("true", trashed.Text, trashed.Text);
            CollectionAssert.AreEqual(new[] { 1722, 1721 }, Ids(Api.Get(user + "&trash=true")));
            CollectionAssert.AreEqual(new[] { 1723 }, Ids(Api.Get(user + "&inbox=true")));

            // Customer 1701 does not own 1723, so the action answers false.
            Assert.AreEqual("false", Api.Post("api/en/emails/bulkactions?customerID=1701", new { ActionType = "IMPORTANT", EmailIDs = new[] { 1723 }, Value = true }).Text);
            // ARCHIVE is not a known action and answers NotFound.
            Assert.AreEqual(HttpStatusCode.NotFound, Api.Post("api/en/emails/bulkactions?customerID=1704", new { ActionType = "ARCHIVE", EmailIDs = new[] { 1723 }, Value = true }).Status);

            var moved = Api.Post("api/en/emails/MoveEmail", new { From = "TRASH", To = "IMPORTANT", EmailIDs = new[] { 1721 }, UserID = 1704 });
            Assert.AreEqual("true", moved.Text, moved.Text);
            CollectionAssert.AreEqual(new[] { 1721 }, Ids(Api.Get(user + "&important=true")));
            // A mail moved to IMPORTANT is listed in the inbox as well.
            CollectionAssert.AreEqual(new[] { 1723, 1721 }, Ids(Api.Get(user + "&inbox=true")));
            // The move is refused for a user who does not own 1723.
            Assert.AreEqual("false", Api.Post("api/en/emails/MoveEmail", new { From = "INBOX", To = "TRASH", EmailIDs = new[] { 1723 }, UserID = 1701 }).Text);
        }

        [Test]
        public void AMailIsPrintedAsAPdfWithTheShopsDetails()
        {
            var printed = Api.Post("api/en/printemail/1711", null);
            Assert.AreEqual(HttpStatusCode.OK, printed.Status, printed.Text);
            // ASCII decoding is enough because the checks only look for the header and for text
            // written plainly in the PDF.
            string pdf = Encoding.ASCII.GetString(Convert.FromBase64String((string)printed.Json));
            StringAssert.StartsWith("%PDF", pdf);
            StringAssert.Contains("Message centre", pdf);
            StringAssert.Contains("Subject: Delivery date", pdf);
            StringAssert.Contains("From: Bo User", pdf);
            StringAssert.Contains("When do the bags come?", pdf);

            // Id 0 answers a JSON empty string, not an error.
            Assert.AreEqual("\"\"", Api.Post("api/en/printemail/0", null).Text);
        }

        [Test]
        public void ANewsSubscriptionIsMailedToTheSubscriberAndToTheShop()
        {
            // One second back so a mail whose write time falls just before the request is still
            // counted.
            var since = DateTime.UtcNow.AddSeconds(-1);
            string name = "News" + Guid.NewGuid().ToString("N").Substring(0, 8), support = UniqueAddress("support"), reader = UniqueAddress("reader");
            // A fresh shop with a unique name, so the theme colour and contact address in the mail
            // come from this run.
            var shop = Api.Post("api/en/customers", new { Name = name, DomainName = name.ToLower(), DefaultLanguageID = 1, ContactEmail = name + "@shop.example",
                SupportEmail = support, Themes = new[] { new { Name = "default", Main = "#654321" } } });
            Assert.AreEqual(HttpStatusCode.OK, shop.Status, shop.Text);

            // The new shop's id is the whole JSON answer.
            var subscribed = Api.Post("api/en/newssubscription", new { Name = "Rita Reader", CustomerID = (int)shop.Json, CompanyName = "Readers Ltd", Email = reader });
            Assert.AreEqual(HttpStatusCode.OK, subscribed.Status, subscribed.Text);

            // Matching on "To: " ties the address to the header and not to a mention in the body.
            string mail = MailTo(since, "To: " + reader);
            StringAssert.Contains("Subject: News subscription", mail);
            StringAssert.Contains("Hi Rita Reader,", mail);
            StringAssert.Contains("Thank you for subscribing to our news.", mail);
            StringAssert.Contains("color: #654321", mail);
            StringAssert.Contains(name + "@shop.example", mail);

            mail = MailTo(since, "To: " + support);
            // The shop's support gets its own mail greeting the admin and naming the reader.
            StringAssert.Contains("Hi Webshop Admin,", mail);
            StringAssert.Contains("E-mail: " + reader, mail);
        }

        [Test]
        public void TheMessageCentreSendsAnHtmlMailThroughTheMailService()
        {
            var since = DateTime.UtcNow.AddSeconds(-1);
            string to = UniqueAddress("buyer");
            // The HTML body travels URL-encoded in the query and must arrive unescaped in the
            // mail.
            var sent = Api.Post("api/en/emails?senderAddress=shop@mail.example&receiverAddress=" + to + "&subject=Your%20mugs&body=%3Cp%3EThey%20are%20blue%3C%2Fp%3E", null);
            Assert.AreEqual(HttpStatusCode.NoContent, sent.Status, sent.Text);
            string mail = MailTo(since, "To: " + to);
            StringAssert.Contains("Subject: Your mugs", mail);
            StringAssert.Contains("<p>They are blue</p>", mail);
        }

        [Test]
        public void AStockAlertIsMailedToTheShopsSupportAndToItsOwner()
        {
            var since = DateTime.UtcNow.AddSeconds(-1);
            string support = UniqueAddress("support"), owner = UniqueAddress("owner");
            var alert = new { CustomerID = 5, CustomerName = "Stock Shop", ProductName = "Blue mug", ProductIdManual = "BM-1", StockValue = 3,
                StockBalanceAlert = 10, CustomerTheme = "#00aa00", CustomerSupportEmail = support, CustomerContactEmail = owner };
            var sent = Api.Post("api/en/autoGeneratedEmails?orderID=1&LanguageCode=en", new[] { alert });
            Assert.AreEqual(HttpStatusCode.NoContent, sent.Status, sent.Text);

            string mail = MailTo(since, support);
            StringAssert.Contains("Subject: Stock Alarm", mail);
            StringAssert.Contains("Hi Stock Shop,", mail);
            StringAssert.Contains("Stock balance: 3", mail);
            StringAssert.Contains("Stock balance alert: 10", mail);
            StringAssert.Contains("color: #00aa00", mail);
            StringAssert.Contains("Item number: BM-1", MailTo(since, owner));

            string ownSupport = UniqueAddress("support"), ownOwner = UniqueAddress("owner");
            // No stock values are given, yet the mail still goes out.
            var own = new { CustomerID = 1, CustomerName = "Main shop", ProductName = "Pen", CustomerTheme = "#000000", CustomerSupportEmail = ownSupport, CustomerContactEmail = ownOwner };
            Assert.AreEqual(HttpStatusCode.NoContent, Api.Post("api/en/autoGeneratedEmails?orderID=1&LanguageCode=en", new[] { own }).Status);
            StringAssert.Contains("Product name: Pen", MailTo(since, ownSupport));
            // For customer 1 the support address gets the alert and the contact address gets none.
            Assert.IsNull(MailTo(since, ownOwner, expected: false));
        }

        [Test]
        public void AnOrderNotificationIsMailedWithTheOrdersItemsInTheShopsTheme()
        {
            var since = DateTime.UtcNow.AddSeconds(-1);
            string message = "Proof ready " + Guid.NewGuid().ToString("N");
            // A message unique to the run picks this mail out among earlier notifications to the
            // same buyer.
            var sent = Api.Post("api/en/orders/notifications", new { SuborderID = 1707, NotificationMessage = message });
            Assert.AreEqual("true", sent.Text, sent.Text);

            string mail = MailTo(since, "To: mona@mailorders.example", message);
            StringAssert.Contains("Subject: News about your order", mail);
            StringAssert.Contains("Hi Mona Mailer,", mail);
            StringAssert.Contains("color: #336699", mail);
            StringAssert.Contains("<b>Mail mug</b>", mail);
            StringAssert.Contains("Order number S1707", mail);
            StringAssert.Contains("The minimum production quantity is not reached yet.", mail);
            StringAssert.Contains("Visit the webshop: mailorders.", mail);

            // Asked with subject=OrderedEmail, the service answers the HTML as a JSON string.
            var receipt = Api.Post("api/en/autoGeneratedEmails?subject=OrderedEmail&orderID=1707&languagecode=en&subOrderId=0&CustomerDomainName=mailorders&isOrderConfirmationAttached=true", null);
            Assert.AreEqual(HttpStatusCode.OK, receipt.Status, receipt.Text);
            StringAssert.Contains("font-size: 25px;\">Order received</h3>", (string)receipt.Json);
            StringAssert.Contains("<p>The order confirmation is attached.</p>", (string)receipt.Json);
            StringAssert.Contains("<b>Mail mug</b>", (string)receipt.Json);
        }

        [Test]
        public void MpqNotificationsTellEachBuyerOnTheLineWhatIsMissingOrThatItIsReached()
        {
            var since = DateTime.UtcNow.AddSeconds(-1);
            // Item 1707 has not reached its minimum, so both buyers on the line are told how many
            // are missing.
            Assert.AreEqual(HttpStatusCode.NoContent, Api.Get("api/en/orders/sendmpqnotifications?orderItemID=1707").Status);
            // Matched literally, double space included.
            string missing = "250  are still missing to reach the minimum production quantity. If they are not ordered by 05-03-2026";
            StringAssert.Contains("Order number S1707", MailTo(since, "To: mona@mailorders.example", missing));
            string mail = MailTo(since, "To: nils@mailorders.example", missing);
            StringAssert.Contains("Subject: Minimum production quantity", mail);
            StringAssert.Contains("Order more", mail);

            Assert.AreEqual(HttpStatusCode.NoContent, Api.Get("api/en/orders/sendmpqnotifications?orderItemID=1709").Status);
            mail = MailTo(since, "To: nils@mailorders.example", "The minimum production quantity has been reached");
            StringAssert.Contains("<b>Mail pen</b>", mail);
            // Mona is not told that the minimum is reached; the positional false makes MailTo wait
            // only about a second and return null.
            Assert.IsNull(MailTo(since, "To: mona@mailorders.example", "has been reached", false));
        }

        [Test]
        public void TheTransportationCostMailAsksTheBuyerToReviewTheOrder()
        {
            var since = DateTime.UtcNow.AddSeconds(-1);
            Assert.AreEqual("true", Api.Get("api/en/orders/sendtransportationcalculatedmail/1708").Text);
            string mail = MailTo(since, "To: nils@mailorders.example", "The transportation cost of your order has been calculated.");
            StringAssert.Contains("Subject: Please review your order", mail);
            StringAssert.Contains("Order S1708", mail);
            StringAssert.Contains("/unauthorisedorders\">Review your order</a>", mail);
            StringAssert.Contains("shop@mailorders.example", mail);
        }

        [Test]
        public void AFailedPaymentIsMailedToTheBuyerAndTheShopsSupport()
        {
            var since = DateTime.UtcNow.AddSeconds(-1);
            string error = "Card declined " + Guid.NewGuid().ToString("N");
            // Saving the error message is what sends the mails, to the buyer and with a copy to
            // the shop's support.
            var saved = Api.Put("api/en/orders/authorisationerrormessage/1708", new { AuthorisationErrorMessage = error });
            Assert.AreEqual("true", saved.Text, saved.Text);

            string mail = MailTo(since, "To: nils@mailorders.example", error);
            StringAssert.Contains("Subject: User Payment Failed", mail);
            StringAssert.Contains("A payment transaction failed", mail);
            StringAssert.Contains("The payment service answered: " + error, mail);
            StringAssert.Contains("Order number S1708", mail);
            StringAssert.Contains("color: #336699", mail);
            StringAssert.Contains("Cc: support@localhost", MailTo(since, "To: support@mailorders.example", error));
        }

        [Test]
        public void MailTemplatesAreReadFromTheServiceWithTheirTextsInTheLanguage()
        {
            var general = Api.Post("api/en/autoGeneratedEmails?languageCode=en&TemplateName=NewsSubscriptionTemplate&username=Ann", null);
            Assert.AreEqual(HttpStatusCode.OK, general.Status, general.Text);
            StringAssert.Contains("Hi Ann,", (string)general.Json);
            StringAssert.Contains("Questions? Contact us:", (string)general.Json);

            // With no TemplateName the code template comes back with {OTP} still unfilled and the
            // theme colour filled in.
            var otp = (string)Api.Post("api/en/autoGeneratedEmails?languageCode=en&CustomerTheme=%23123456", null).Json;
            StringAssert.Contains("color: #123456", otp);
            StringAssert.Contains("Your code: <b>{OTP}</b>", otp);

            // With an unknown language the greeting word is blank and the placeholder stays,
            // leaving "<p> {UserName},</p>".
            var unknown = (string)Api.Post("api/en/autoGeneratedEmails?languageCode=xx&CustomerTheme=red", null).Json;
            StringAssert.Contains("<p> {UserName},</p>", unknown);
        }

        // Delivers the suborder of the seeded order (S1711-S1714, one item of 100 cups) through a delivery note and dispatches it;
        // the id of the invoice the dispatch makes.
        static int Dispatch(int suborderID, string query = "")
        {
            // The delivery note for all 100 cups comes first so the dispatch has delivered goods
            // to send.
            Api.Post("api/en/deliverynote", new[] { new { OrderItemID = suborderID, Quantity = 100 } });
            var dispatched = Api.Post("api/en/dispatchItems/" + suborderID + "/enter" + query,
                new[] { new { OrderItemID = suborderID, ShippingCompany = "GLS", TrackingNumber = "GLS-" + suborderID, DispatchDate = "2026-04-15 09:00:00" } });
            Assert.AreEqual(HttpStatusCode.NoContent, dispatched.Status, dispatched.Text);
            // Single requires exactly one invoice for the suborder, so each suborder can be
            // dispatched only once per database.
            return (int)Api.Get("api/en/invoices/getAllInvoices/" + suborderID).Json.Single()["InvoiceID"];
        }

        // The log row a mail that went out with a pdf wrote (read back by id after the seeded mails), with the subject and text.
        static JToken LoggedMail(string subject, string text)
        {
            // Up to 50 rounds of 100 ms, about 5 seconds, because the log row may be written after
            // the request returns.
            for (int i = 0; i < 50; i++)
            {
                // Scans ids upward from the first id after the seeded mails and stops at the first
                // id that has no mail. A missing id in the middle therefore ends the scan before
                // the mails after it.
                for (int id = 1733; ; id++)
                {
                    var mail = Api.Get("api/en/emails?email_id=" + id).Json;
                    if (mail["EmailID"].Type == JTokenType.Null)
                        break;
                    if ((string)mail["Subject"] == subject && ((string)mail["Body"]).Contains(text))
                        return mail;
                }
                System.Threading.Thread.Sleep(100);
            }
            Assert.Fail("No logged mail " + subject);
            // Never reached after Assert.Fail; it is here only so every path returns.
            return null;
        }

        [Test]
        public void ADispatchIsMailedWithTheInvoiceWhichIsMailedAgainOnRequest()
        {
            var since = DateTime.UtcNow.AddSeconds(-1);
            // sendEmail=true mails the invoice; without it, as below, the dispatch sends none.
            int invoiceID = Dispatch(1711, "?sendEmail=true");
            string mail = MailTo(since, "To: books@mailinvoices.example", "GLS-1711");
            StringAssert.Contains("Cc: dock@mailinvoices.example, olga@mailinvoices.example", mail);
            StringAssert.Contains("Subject: Invoice - Goods dispatched", mail);
            StringAssert.Contains("<p>Hi Olga Orderer,</p>", mail);
            StringAssert.Contains("Your goods have been dispatched.", mail);
            StringAssert.Contains("A white cup", mail);
            StringAssert.Contains("filename=INV-S1711-1.pdf", mail);
            StringAssert.Contains("Cc: sales@localhost", MailTo(since, "To: sales@mailinvoices.example", "GLS-1711"));
            // After the mail the invoice is flagged as sent to the user.
            Assert.IsTrue((bool)Api.Get("api/en/invoices/getAllInvoices/1711").Json.Single()["isSentToUser"]);
            StringAssert.Contains("Your goods have been dispatched.", (string)LoggedMail("Invoice - Goods dispatched", "GLS-1711")["Body"]);

            // Reset so the mails of the dispatch above cannot be taken for the resent one.
            since = DateTime.UtcNow.AddSeconds(-1);
            var sent = Api.Get("api/en/sendInvoiceToEmail/pdf/" + invoiceID);
            Assert.AreEqual("Email with attached invoice successfully sent.", (string)sent.Json, sent.Text);
            // The resent mail lists its Cc addresses in the reverse order of the dispatch mail, so
            // matching on the Cc line picks the resent mail and not the earlier one.
            mail = MailTo(since, "Cc: olga@mailinvoices.example, dock@mailinvoices.example", "S1711");
            StringAssert.Contains("To: books@mailinvoices.example", mail);
            StringAssert.Contains("Subject: Invoice", mail);
            StringAssert.Contains("The invoice is attached.", mail);
            StringAssert.Contains("filename=INV-S1711-1.pdf", mail);
            StringAssert.Contains("The invoice is attached.", (string)LoggedMail("Invoice", "S1711")["Body"]);
        }

        [Test]
        public void AShippingNoticeIsMailedAndAnUnknownInvoiceIsNot()
        {
            // since is taken after the dispatch, so only the mails of the resend are searched.
            int invoiceID = Dispatch(1713, "?isShipmentInvoice=true");
            var since = DateTime.UtcNow.AddSeconds(-1);
            var sent = Api.Get("api/en/sendInvoiceToEmail/pdf/" + invoiceID);
            Assert.AreEqual("Email with attached shipping notice successfully sent.", (string)sent.Json, sent.Text);
            string mail = MailTo(since, "To: books@mailinvoices.example", "S1713");
            StringAssert.Contains("Subject: Shipping notice", mail);
            StringAssert.Contains("The shipping notice is attached.", mail);
            StringAssert.Contains("filename=INV-S1713-1.pdf", mail);
            StringAssert.Contains("Shipping notice", MailTo(since, "To: sales@mailinvoices.example", "S1713"));

            // An unknown invoice answers 500, while an unknown credit note below answers a text.
            Assert.AreEqual(HttpStatusCode.InternalServerError, Api.Get("api/en/sendInvoiceToEmail/pdf/999999").Status);
        }

        [Test]
        public void ACreditNoteIsMailedWithItsPdf()
        {
            // The credit note needs a dispatched item to credit.
            Dispatch(1712);
            var created = Api.Post("api/en/creditnote", new[] { new { OrderItemID = 1712, Quantity = 10, ReturnTransportation = false } });
            Assert.AreEqual(HttpStatusCode.OK, created.Status, created.Text);

            var since = DateTime.UtcNow.AddSeconds(-1);
            var sent = Api.Get("api/en/sendCreditNoteToEmail/pdf/" + (int)created.Json);
            Assert.AreEqual("Email with attached credit note successfully sent.", (string)sent.Json, sent.Text);
            string mail = MailTo(since, "To: books@mailinvoices.example", "filename=CN-S1712-1.pdf");
            StringAssert.Contains("Subject: Credit note", mail);
            StringAssert.Contains("The credit note is attached.", mail);
            StringAssert.Contains("Order number S1712", mail);
            // Only proves the sales copy exists; MailTo fails the test otherwise.
            MailTo(since, "To: sales@mailinvoices.example", "filename=CN-S1712-1.pdf");
            Assert.IsTrue((bool)Api.Get("api/en/creditnote/list/1712?noInvoiceData=true").Json.Single()["isSentToUser"]);
            StringAssert.Contains("The credit note is attached.", (string)LoggedMail("Credit note", "S1712")["Body"]);

            StringAssert.Contains("Credit Note not found.", Api.Get("api/en/sendCreditNoteToEmail/pdf/999999").Text);
        }

        [Test]
        public void AMovedDeliveryDateIsMailedToTheBuyerTheDeliveryAddressAndTheShop()
        {
            var since = DateTime.UtcNow.AddSeconds(-1);
            // IsProductionLineEmail is what makes the date change send mails.
            var updated = Api.Post("api/en/productionlines/1714?roleCode=evrafen_superadmin", new { DeliveryDate = "2026-06-30", LastUpdatedByUserID = 1711, IsProductionLineEmail = true });
            Assert.AreEqual("Production line successfully updated.", (string)updated.Json, updated.Text);

            string mail = MailTo(since, "To: olga@mailinvoices.example", "in order S1714 is moved from 15-05-2026.");
            StringAssert.Contains("Subject: The delivery date of your order has changed", mail);
            StringAssert.Contains("<p>30-06-2026</p>", mail);
            StringAssert.Contains("<p>A white cup</p>", mail);
            StringAssert.Contains("filename=S1714.pdf", mail);
            MailTo(since, "To: dock@mailinvoices.example", "in order S1714 is moved");
            StringAssert.Contains("Cc: sales@localhost", MailTo(since, "To: sales@mailinvoices.example", "in order S1714 is moved"));
        }

        [Test]
        public void ANewUserIsMailedToTheShopsSupportAndToItsParentShop()
        {
            var since = DateTime.UtcNow.AddSeconds(-1);
            string support = UniqueAddress("support"), parent = UniqueAddress("parent"), user = UniqueAddress("rita");
            var shop = new { Name = "Signup shop", ContactEmail = "shop@signup.example", SupportEmail = support, Themes = new[] { new { Main = "#224466" } } };
            // CustomerId is sent empty on purpose; the shop comes in the body.
            string signup = "api/en/users?Name=Rita%20Register&Address=Road%201&Email=" + user + "&PhoneNumber=5555&CompanyName=Rita%20ApS&City=Vejle&Country=Denmark&CustomerId=&LanguageCode=en";
            var sent = Api.Post(signup, shop);
            Assert.AreEqual(HttpStatusCode.NoContent, sent.Status, sent.Text);
            string mail = MailTo(since, "To: " + support);
            StringAssert.Contains("Subject: New User Signed Up", mail);
            StringAssert.Contains("A new user has registered.", mail);
            StringAssert.Contains("Webshop name: Signup shop", mail);
            StringAssert.Contains("Name: Rita Register", mail);
            StringAssert.Contains("E-mail: " + user, mail);
            StringAssert.Contains("color: #224466", mail);

            // For a child shop the parent's contact address gets the mail too, even with no
            // themes.
            var child = new { Name = "Signup child shop", SupportEmail = support, ParentCustomerID = 1, ParentCustomerContactEmail = parent, Themes = new object[0] };
            Assert.AreEqual(HttpStatusCode.NoContent, Api.Post(signup, child).Status);
            StringAssert.Contains("Webshop name: Signup child shop", MailTo(since, "To: " + parent));
        }

        [Test]
        public void ANewsSubscriptionOnTheDanishRouteIsMailedInDanish()
        {
            var since = DateTime.UtcNow.AddSeconds(-1);
            string name = "Nyhed" + Guid.NewGuid().ToString("N").Substring(0, 8), reader = UniqueAddress("laeser");
            // The Danish route and language 2 make the subscription mail Danish.
            var shop = Api.Post("api/da/customers", new { Name = name, DomainName = name.ToLower(), DefaultLanguageID = 2, ContactEmail = name + "@shop.example", SupportEmail = UniqueAddress("support") });
            Assert.AreEqual(HttpStatusCode.OK, Api.Post("api/da/newssubscription", new { Name = "Lise Laeser", CustomerID = (int)shop.Json, CompanyName = "Laesere ApS", Email = reader }).Status);
            string mail = MailTo(since, "To: " + reader);
            StringAssert.Contains("Subject: Nyhedsabonnement", mail);
            StringAssert.Contains("Hej Lise Laeser,", mail);
            StringAssert.Contains("Tak, fordi du abonnerer på vores nyheder.", mail);
            StringAssert.Contains("Firmanavn: Laesere ApS", mail);
        }

        [Test]
        public void ADispatchOfAProductWithoutTextsInTheOrdersLanguageIsMailed()
        {
            var since = DateTime.UtcNow.AddSeconds(-1);
            // The mail still goes out, with its subject in the order's language, though the
            // product has no texts in that language.
            Dispatch(2455, "?sendEmail=true");
            StringAssert.Contains("Subject: Faktura - Varer afsendt", MailTo(since, "To: tom@split.example.com", "filename=INV-S2455-1.pdf"));
        }

        // The text of the newest mail written to the service's pickup folder since the given time that names the address and holds
        // the text (null when none comes and none is expected); a file written in the last 300 ms may be still half written.
        internal static string MailTo(DateTime since, string address, string text = "", bool expected = true)
        {
            string root = TestContext.CurrentContext.TestDirectory;
            // Walks up from the test binaries to the folder holding 003_WebService, whose var/mail
            // folder the service writes its mails to.
            while (!Directory.Exists(Path.Combine(root, "003_WebService")))
                root = Path.GetDirectoryName(root);
            var folder = new DirectoryInfo(Path.Combine(root, "003_WebService", "var", "mail"));
            // An expected mail gets 50 rounds, about 5 seconds. An absent one gets 10, about 1
            // second, before the method settles on null.
            for (int i = 0; i < (expected ? 50 : 10); i++)
            {
                // Only files older than 300 ms are read, so a file the service is still writing is
                // skipped until a later round. The newest matching file wins. When the raw text
                // says base64, only the block after the first blank line is decoded and appended,
                // so headers and decoded body can both be searched; that block must be the base64
                // body.
                var mail = folder.GetFiles("*.eml").Where(f => f.LastWriteTimeUtc >= since && f.LastWriteTimeUtc < DateTime.UtcNow.AddMilliseconds(-300)).OrderByDescending(f => f.LastWriteTimeUtc)
                    .Select(f => File.ReadAllText(f.FullName))
                    .Select(t => t.Contains("Content-Transfer-Encoding: base64") ? t + Encoding.UTF8.GetString(Convert.FromBase64String(Regex.Split(t, @"\r?\n\r?\n")[1].Trim())) : t)
                    .FirstOrDefault(t => t.Contains(address) && t.Contains(text));
                if (mail != null)
                    return mail;
                System.Threading.Thread.Sleep(100);
            }
            if (expected)
                Assert.Fail("No mail to " + address);
            return null;
        }
    }
}
