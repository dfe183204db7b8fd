/*
 * Exercises the invoice, proforma, credit note and report routes over HTTP against seeded orders,
 * checking the JSON answers and the text of the PDFs and files the routes produce. Each test calls
 * the shared Api helper, reads fields out of the returned JSON tokens, and asserts on status
 * codes, document numbers, quantities and printed amounts. The spreadsheet-import tests write a
 * workbook into a fixed folder under the site, call the route, then delete the workbook and any
 * saved PDF. Tests share one database, so some assertions accept extra rows rather than exact
 * lists.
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
    // No route places or dispatches an order: the orders S1601..S1607 are seeded (seed.sql), with a delivery note for S1602
    // and shipment invoices for S1605 and S1607; the invoices, credit notes and reports are made from them through the routes.
    public class InvoicesTests
    {
        /// <summary>
        /// Fetches every invoice of an order, or only its proformas when the flag is set, and fails
        /// the test at once on a non-OK status so callers can index the array directly.
        /// </summary>
        static JArray Invoices(int orderID, bool proforma = false)
        {
            var answer = Api.Get("api/en/invoices/getAllInvoices/" + orderID + (proforma ? "?isProforma=true" : ""));
            Assert.AreEqual(HttpStatusCode.OK, answer.Status, answer.Text);
            return (JArray)answer.Json;
        }

        /// <summary>
        /// Downloads a document route and asserts the body begins with the PDF header before
        /// handing back the raw text for string checks on numbers and amounts.
        /// </summary>
        static string Pdf(string path)
        {
            var answer = Api.Get(path);
            Assert.AreEqual(HttpStatusCode.OK, answer.Status, answer.Text);
            StringAssert.StartsWith("%PDF", answer.Text);
            return answer.Text;
        }

        [Test]
        public void CompletedOrdersAreInvoicedBySuborderAndTheInvoicesAreReadAndDownloaded()
        {
            // Generates the invoices of completed orders first, because the lookups below expect
            // invoices for suborders 1601 and 1602 to exist.
            Assert.AreEqual(HttpStatusCode.OK, Api.Get("api/en/invoices/oldorders").Status);

            var invoices = Invoices(1601);
            // Invoices are split by suborder, so the one for suborder 1601 is picked out by the
            // suborder ID of its first item group.
            var first = invoices.First(i => (int)i["SubOrderItems"][0]["SuborderID"] == 1601);
            var item = first["SubOrderItems"][0]["OrderItems"].Single();
            Assert.AreEqual(1601, (int)item["OrderItemID"]);
            Assert.AreEqual(200, (int)item["DispatchedQuantity"]);
            Assert.AreEqual(14, (int)first["PaymentTermsNumberOfDays"]);
            Assert.IsTrue(invoices.Any(i => (int)i["SubOrderItems"][0]["SuborderID"] == 1602));

            // The invoice number ties three reads together: the invoice looked up by number, the
            // suborder-range listing, and the PDF must all carry it.
            string number = (string)first["InvoiceNumber"];
            StringAssert.StartsWith("INV-S1601-", number);
            Assert.AreEqual("S1601", (string)Api.Get("api/en/invoices/" + number).Json["OrderIdManual"]);
            Assert.IsTrue(((JArray)Api.Get("api/en/invoices/getInvoices/1601/1601").Json).Any(i => (string)i["InvoiceNumber"] == number));

            string pdf = Pdf("api/en/invoiceDownload/pdf/" + (int)first["InvoiceID"]);
            StringAssert.Contains(number, pdf);
            StringAssert.Contains("500.00", pdf);
            StringAssert.Contains("Payment within 14 days", pdf);
        }

        [Test]
        public void TheProformaInvoiceAndTheTermsAreMadeAsPdfs()
        {
            // The proforma route takes an order ID, and an order that does not exist answers 410
            // Gone rather than 404.
            string pdf = Pdf("api/en/invoices/pdf/1602");
            StringAssert.Contains("Proforma invoice", pdf);
            StringAssert.Contains("S1602", pdf);
            StringAssert.Contains("1125.00", pdf);
            StringAssert.Contains("Payment within 14 days", pdf);
            Assert.AreEqual(HttpStatusCode.Gone, Api.Get("api/en/invoices/pdf/999999").Status);

            // A cash receipt is saved as a file, and the answer is its file name, which the test
            // then downloads from the invoices folder to check the same total as the proforma.
            var saved = Api.Post("api/en/invoices?OrderID=1602&InvoiceType=CASH_RECEIPT&orderItemID=0&languageCode=en", null);
            Assert.AreEqual(HttpStatusCode.OK, saved.Status, saved.Text);
            StringAssert.EndsWith("-1602.pdf", (string)saved.Json);
            StringAssert.Contains("1125.00", Pdf("var/files/Invoices/" + (string)saved.Json));

            var terms = Api.Post("api/en/invoices?languageCode=en&PartnerDomain=partnershop", null);
            Assert.AreEqual(HttpStatusCode.OK, terms.Status, terms.Text);
            // The terms route answers the PDF as a base64 string inside the JSON, so it is decoded
            // to ASCII text before the header and partner domain are checked.
            string text = System.Text.Encoding.ASCII.GetString(Convert.FromBase64String((string)terms.Json));
            StringAssert.StartsWith("%PDF", text);
            StringAssert.Contains("Terms and conditions", text);
            StringAssert.Contains("partnershop", text);
        }

        [Test]
        public void APartialProformaTakesTheDeliveredQuantityNotYetOnOneAndCanBeDeleted()
        {
            // The request names suborder 1603 and its item under order 1602; the 120 dispatched
            // units asserted below come from the order's delivery note, not from this request.
            var items = new[] { new { SuborderID = 1603, OrderItems = new[] { new { OrderItemID = 1603 } } } };
            Assert.AreEqual(HttpStatusCode.NoContent, Api.Post("api/en/partialproforma/order/1602", items).Status);
            var proforma = Invoices(1602, proforma: true).Single();
            StringAssert.StartsWith("CI-S1602-", (string)proforma["InvoiceNumber"]);
            Assert.AreEqual(120, (int)proforma["SubOrderItems"][0]["OrderItems"].Single()["DispatchedQuantity"]);
            string pdf = Pdf("api/en/invoiceDownload/pdf/" + (int)proforma["InvoiceID"]);
            StringAssert.Contains("Commercial invoice", pdf);
            StringAssert.Contains("450.00", pdf);

            // A second partial proforma for the same items still succeeds, but its item list is
            // empty because the whole delivered quantity is already on the first one.
            Assert.AreEqual(HttpStatusCode.NoContent, Api.Post("api/en/partialproforma/order/1602", items).Status);
            var second = Invoices(1602, proforma: true).Last();
            Assert.IsEmpty(second["SubOrderItems"][0]["OrderItems"]);

            // Deleting the first proforma by its invoice ID must drop it from the proforma list
            // while the empty second one stays.
            Assert.AreEqual("Invoice successfully deleted.", (string)Api.Delete("api/en/invoices/" + (int)proforma["InvoiceID"]).Json);
            Assert.IsFalse(Invoices(1602, proforma: true).Any(i => (int)i["InvoiceID"] == (int)proforma["InvoiceID"]));
        }

        [Test]
        public void OnlyShipmentInvoicesAndProformasAreDeleted()
        {
            // Invoice 1601 is neither a shipment invoice nor a proforma, so deletion is refused,
            // while an unknown ID gets a distinct not-found message.
            Assert.AreEqual("Invoice cannot be deleted.", (string)Api.Delete("api/en/invoices/1601").Json);
            Assert.AreEqual("Invoice not found.", (string)Api.Delete("api/en/invoices/999999").Json);
        }

        [Test]
        public void InvoicePricesAreRecalculated()
        {
            var updated = Api.Get("api/en/invoices/changePrices");
            Assert.AreEqual(HttpStatusCode.OK, updated.Status, updated.Text);
            // The route answers the IDs of the suborders whose prices it recalculated; a subset
            // check is used so suborders touched by other tests do not fail it.
            CollectionAssert.IsSubsetOf(new[] { 1606, 1608 }, updated.Json.Select(s => (int)s).ToList());
            var suborder = Api.Get("api/en/invoices/INV-S1605-1").Json["Suborders"].Single();
            // The recalculated suborder shows the VAT-inclusive total as 1.25 times the net one:
            // 500 becomes 625.
            Assert.AreEqual(500m, (decimal)suborder["SuborderAmountWithTransportationCost"]);
            Assert.AreEqual(625m, (decimal)suborder["SuborderAmountWithTransportationCostAndVAT"]);
        }

        [Test]
        public void TheMissingInvoicesAreMadeAndTheInvoiceMailIsSentOnlyForDispatchedItems()
        {
            // Creating missing invoices answers 204 with no body, so the result is checked by the
            // new INV- numbers of orders 1603 and 1604.
            Assert.AreEqual(HttpStatusCode.NoContent, Api.Get("api/en/invoices/missingInvoices").Status);
            StringAssert.StartsWith("INV-S1603-", (string)Invoices(1603).First()["InvoiceNumber"]);
            StringAssert.StartsWith("INV-S1604-", (string)Invoices(1604).First()["InvoiceNumber"]);

            // Order 1605 with suborder 1606 is dispatched and its invoice is mailed, while
            // suborder 1607 of order 1606 is refused with the not-dispatched message.
            Assert.AreEqual("Invoice Sent to the Buyer's Email", (string)Api.Get("api/en/invoices/generateInvoice/1605/1606").Json);
            Assert.AreEqual("Sub Order items not yet Dispatched", (string)Api.Get("api/en/invoices/generateInvoice/1606/1607").Json);
        }

        [Test]
        public void TheSpreadsheetImportsFindNoSpreadsheetAndInvoiceNothing()
        {
            // With no workbook in the import folders both routes answer empty lists, which holds
            // only because every import test deletes its workbook after the call.
            Assert.IsEmpty(Api.Get("api/en/invoices/InvoicesReport").Json);
            Assert.IsEmpty(Api.Get("api/en/invoices/changeGovtCost").Json);
        }

        // the text of a pdf an import saved in the site's folder (the file is removed)
        static string SavedPdf(string path)
        {
            // The PDF is read and then deleted before its header is checked, so a failing check
            // does not leave the file for the next run.
            string file = SiteFile(path);
            Assert.IsTrue(File.Exists(file), path);
            string text = File.ReadAllText(file);
            File.Delete(file);
            StringAssert.StartsWith("%PDF", text);
            return text;
        }

        [Test]
        public void TheInvoicesListSavesThePdfOfEachSuborderOfTheSpreadsheet()
        {
            string folder = @"D:\project Files\EvraFen\Documents\LN_invoices\";
            // Any PDF from an earlier run is removed first, so the later existence check proves
            // this call wrote it.
            File.Delete(SiteFile(folder + @"April-Invoices\INV-S1605-1.pdf"));
            // The workbook lists one seeded suborder number and one unknown one under the column
            // header the import reads.
            string workbook = Workbook(folder + "LN_April2017.xlsx", ("Sheet3", new[] { new[] { "FAKTURANUMMER" }, new[] { "S1605-1" }, new[] { "S9999-1" } }));
            var listed = Api.Get("api/en/invoices");
            // The workbook is removed straight after the call and before any assertion, so a
            // failure here cannot leave it behind for the empty-import test.
            File.Delete(workbook);
            Assert.AreEqual(HttpStatusCode.OK, listed.Status, listed.Text);
            // Every row of the sheet is echoed back, including the unknown S9999-1, yet only the
            // known suborder gets a saved PDF.
            Assert.AreEqual(new[] { "S1605-1", "S9999-1" }, listed.Json["Table"].Select(r => (string)r["FAKTURANUMMER"]).ToArray());

            string pdf = SavedPdf(folder + @"April-Invoices\INV-S1605-1.pdf");
            StringAssert.Contains("INV-S1605-1", pdf);
            // The saved invoice prints the VAT-inclusive total of suborder S1605-1, 625.00, the
            // same figure the price recalculation asserts.
            StringAssert.Contains("625.00", pdf);
            Assert.IsFalse(File.Exists(SiteFile(folder + @"April-Invoices\INV-S9999-1.pdf")));
        }

        [Test]
        public void TheInvoicesReportSavesTheInvoiceOfEachDeliveredSuborder()
        {
            string folder = @"C:\Workspace\evrafen\API\LN_invoices\";
            File.Delete(SiteFile(folder + @"Dec-Invoices\INV-S1605-1--1602.pdf"));
            string workbook = Workbook(folder + "LN_Dec2017.xlsx", ("DeliveredOrders_ObviRix_A", new[] { new[] { "FAKTURANUMMER" }, new[] { "S1605-1" }, new[] { "S9999-1" } }));
            var report = Api.Get("api/en/invoices/InvoicesReport");
            File.Delete(workbook);
            Assert.AreEqual(HttpStatusCode.OK, report.Status, report.Text);

            // Only the known suborder yields a report row; Single fails if the unknown S9999-1
            // produced one too.
            var row = report.Json.Single();
            Assert.AreEqual("S1605-1", (string)row["SubOrderNumber"]);
            Assert.AreEqual(1606, (int)row["SubOrderId"]);
            Assert.AreEqual(1605, (int)row["OrderId"]);
            // The row's InvoiceNumber field holds the saved file name, which must match the file
            // the test then reads from the site's folder.
            Assert.AreEqual("INV-S1605-1--1602.pdf", (string)row["InvoiceNumber"]);
            Assert.IsTrue((bool)row["IsExist"]);
            string pdf = SavedPdf(folder + @"Dec-Invoices\INV-S1605-1--1602.pdf");
            StringAssert.Contains("INV-S1605-1", pdf);
            StringAssert.Contains("Payment within 14 days", pdf);
        }

        [Test]
        public void TheGovernmentalCostChangeSavesThePdfsAgainAndListsTheirSuborders()
        {
            string folder = @"C:\Users\devuser\Documents\GitHub\evrafen\WebService\EmailContent\";
            File.Delete(SiteFile(folder + @"March-Invoices-Changes\INV-S1605-1.pdf"));
            string workbook = Workbook(folder + "LN2.xlsx", ("Sheet2", new[] { new[] { "FAKTURANUMMER" }, new[] { "S1605-1" }, new[] { "S9999-1" } }));
            var changed = Api.Get("api/en/invoices/changeGovtCost");
            File.Delete(workbook);
            Assert.AreEqual(HttpStatusCode.OK, changed.Status, changed.Text);
            // The route may list a suborder more than once, so duplicates are collapsed before
            // comparing; the unknown suborder must not appear.
            Assert.AreEqual(new[] { "S1605-1" }, changed.Json.Select(s => (string)s).Distinct().ToArray());
            StringAssert.Contains("625.00", SavedPdf(folder + @"March-Invoices-Changes\INV-S1605-1.pdf"));
        }

        [Test]
        public void ACreditNoteIsMadeForDispatchedItemsListedDownloadedAndDeleted()
        {
            var available = Api.Get("api/en/creditnote/availableorderitems/1605");
            Assert.AreEqual(HttpStatusCode.OK, available.Status, available.Text);
            var item = available.Json.Single();
            // All 100 dispatched units of item 1606 on order 1605 are available to credit before
            // any credit note exists.
            Assert.AreEqual(100, (int)item["DispatchedQuantity"]);

            var created = Api.Post("api/en/creditnote", new[] { new { OrderItemID = 1606, Quantity = 10, ReturnTransportation = false } });
            Assert.AreEqual(HttpStatusCode.OK, created.Status, created.Text);
            // The creation answer is the new credit note's invoice ID, used below to find,
            // download and delete it.
            int id = (int)created.Json;

            var note = Api.Get("api/en/creditnote/list/1605?noInvoiceData=true").Json.Single(c => (int)c["InvoiceID"] == id);
            StringAssert.StartsWith("CN-S1605-", (string)note["CreditNoteNumber"]);
            Assert.AreEqual(10, (int)note["OrderItems"].Single()["OrderedQuantity"]);
            Assert.IsTrue((bool)note["isShipmentInvoice"]);
            // After crediting 10 units the available item reports them as CreditNoteQuantity, so a
            // later note can see what is already credited.
            Assert.AreEqual(10, (int)Api.Get("api/en/creditnote/availableorderitems/1605").Json.Single()["CreditNoteQuantity"]);

            string pdf = Pdf("api/en/creditnote/pdf/" + id);
            StringAssert.Contains("Credit note", pdf);
            StringAssert.Contains((string)note["CreditNoteNumber"], pdf);
            // 10 of the 100 units invoiced at 625.00 with VAT give 10 × 6.25 = 62.50 on the credit
            // note.
            StringAssert.Contains("62.50", pdf);

            Assert.AreEqual("Credit note successfully deleted.", (string)Api.Delete("api/en/creditnote/" + id).Json);
            Assert.IsFalse(Api.Get("api/en/creditnote/list/1605").Json.Any(c => (int)c["InvoiceID"] == id));
        }

        [Test]
        public void CreditNotesNeedItemsAndOnlyThoseOfShipmentInvoicesAreDeleted()
        {
            // An empty item list makes the route fail with a server error rather than a validation
            // status.
            Assert.AreEqual(HttpStatusCode.InternalServerError, Api.Post("api/en/creditnote", new object[0]).Status);

            var created = Api.Post("api/en/creditnote", new[] { new { OrderItemID = 1607, Quantity = 5, ReturnTransportation = false } });
            Assert.AreEqual(HttpStatusCode.OK, created.Status, created.Text);
            // The credit note made for item 1607 cannot be deleted, unlike the one for item 1606
            // on order 1605 in the previous test.
            Assert.AreEqual("Credit note cannot be deleted.", (string)Api.Delete("api/en/creditnote/" + (int)created.Json).Json);
            Assert.AreEqual("Credit note not found.", (string)Api.Delete("api/en/creditnote/999999").Json);
        }

        [Test]
        public void TheSimpleOrdersReportAndTheProductionLineExportAreWritten()
        {
            var report = Api.Get("api/en/reports/SimpleOrdersReport?customerID=1601");
            Assert.AreEqual(HttpStatusCode.OK, report.Status, report.Text);
            // The report route answers a URL, and the tab-separated file is fetched from it with a
            // separate HTTP client; S1401 must not appear because it is not an order of customer
            // 1601.
            string lines = new System.Net.Http.HttpClient().GetStringAsync((string)report.Json).Result;
            StringAssert.Contains("1601\tS1601\t", lines);
            StringAssert.Contains("\t750.00\t", lines);
            StringAssert.DoesNotContain("S1401", lines);

            // The export needs the caller's customer ID as LoggedInCustomerID; without it the
            // route answers 400.
            Assert.AreEqual(HttpStatusCode.BadRequest, Api.Get("api/en/reports/ProductionLineExport/1601").Status);
            var export = Api.Get("api/en/reports/ProductionLineExport/1601?LoggedInCustomerID=1601");
            Assert.AreEqual(HttpStatusCode.OK, export.Status, export.Text);
            string csv = new System.Net.Http.HttpClient().GetStringAsync((string)export.Json["ReportFileURL"]).Result;
            StringAssert.Contains("Production Line ID\t1601", csv);
            StringAssert.Contains("S1605\tIvan Invoicer", csv);
            // The file is split into lines so the status column is matched on the same line as the
            // order number.
            Assert.IsTrue(csv.Split('\n').Any(l => l.StartsWith("S1605\t") && l.Contains("\tDispatched\t")));
            Assert.IsTrue(csv.Split('\n').Any(l => l.StartsWith("S1603\t") && l.Contains("\tOrder received\t")));
        }

        [Test]
        public void DispatchedItemsOnShipmentInvoicesOfTheWsaShopAreSetAsPaidOnce()
        {
            // The first call marks one dispatched item as paid and the second finds nothing left,
            // so repeated runs do not pay twice.
            Assert.AreEqual(1, (int)Api.Get("api/en/SetWSADispatchedToShipmentInoviceAsPaid").Json);
            Assert.AreEqual(0, (int)Api.Get("api/en/SetWSADispatchedToShipmentInoviceAsPaid").Json);

            var order = Api.Get("api/en/orders?orderIdManual=S1607&suborders=true").Json["ItemsCollection"].Single();
            // The paid state added to the item of order S1607 records pay-by-invoice as its
            // option.
            var paid = order["Suborders"].Single()["OrderItems"].Single()["OrderItemStates"].Single(s => (string)s["StateCode"] == "USER_PAID");
            Assert.AreEqual("PAY_BY_INVOICE", (string)paid["Properties"]["StateOptionCode"]);
        }

        [Test]
        public void TheInvoiceOfOneSuborderPrintsThatSubordersTotalsInTheOrdersCurrency()
        {
            Assert.AreEqual(HttpStatusCode.OK, Api.Get("api/en/invoices/oldorders").Status);
            // Invoices are generated for old orders first, then the one for suborder 2403 of order
            // 2402 is taken.
            var invoice = Invoices(2402).First(i => (int)i["SubOrderItems"][0]["SuborderID"] == 2403);
            string pdf = Pdf("api/en/invoiceDownload/pdf/" + (int)invoice["InvoiceID"]);
            StringAssert.Contains("210.00 EUR", pdf);
            StringAssert.Contains("117.00 EUR", pdf);
            StringAssert.Contains("327.00 EUR", pdf);
            StringAssert.Contains("408.75 EUR", pdf);
            StringAssert.DoesNotContain("537.00", pdf);
            StringAssert.DoesNotContain("{ShippingMethod}", pdf);
        }

        [Test]
        public void TheProformaOfAnOrderInTwoSubordersPrintsTheOrdersTotals()
        {
            string pdf = Pdf("api/en/invoiceDownload/pdf/2450");
            // Both suborders are summed on the proforma: 480.00 net and 480.00 × 1.2 = 576.00
            // total in GBP.
            StringAssert.Contains("Subtotal 480.00 GBP", pdf);
            StringAssert.Contains("Total 576.00 GBP", pdf);
        }

        [Test]
        public void TheProductionLineExportTakesTheLinesPriceForAnItemWithoutAnAdjustedOne()
        {
            var export = Api.Get("api/en/reports/ProductionLineExport/2401?LoggedInCustomerID=2400");
            Assert.AreEqual(HttpStatusCode.OK, export.Status, export.Text);
            string csv = new System.Net.Http.HttpClient().GetStringAsync((string)export.Json["ReportFileURL"]).Result;
            // Line-level matching finds the item's row by its order number and requires the price
            // column to read 1.17; the whole file is the failure message.
            Assert.IsTrue(csv.Split('\n').Any(l => l.StartsWith("WEBSHOPORDER2404\t") && l.Contains("\t1.17\t")), csv);
        }

        [Test]
        public void TheProformaPrintsAnItemsLogoWithItsCostsAndItsGovernmentalCostAndNoHiddenPlaceholders()
        {
            string pdf = Pdf("api/en/invoices/pdf/2600");
            StringAssert.Contains("0.60 24.00", pdf);
            StringAssert.Contains("Setup cost: 35.00", pdf);
            StringAssert.Contains("Bottle deposit", pdf);
            // Any word in braces left in the text means a template placeholder was not replaced.
            Assert.IsFalse(System.Text.RegularExpressions.Regex.IsMatch(pdf, @"\{\w+\}"), pdf);
        }

        [Test]
        public void TheProformaOfADanishOrderIsInDanishWithTheCountriesNamedInDanish()
        {
            // The language segment of the route selects Danish, which also renders the country
            // names in Danish.
            string pdf = Pdf("api/da/invoices/pdf/2455");
            StringAssert.Contains("Proformafaktura", pdf);
            StringAssert.Contains("(Danmark)", pdf);
        }

        [Test]
        public void TheInvoicesListSavesAnOrdersInvoiceOfPartOfOneSuborderWithItsOwnTotals()
        {
            // A delivery note for 20 units must exist before the order dispatch will act on item
            // 2750.
            Api.Post("api/en/deliverynote", new[] { new { OrderItemID = 2750, Quantity = 20 } });
            var dispatched = Api.Post("api/en/dispatchOrder/2750/enter", new[] { new { SuborderID = 2750, OrderItems = new[] { new { OrderItemID = 2750, ShippingCompany = "GLS", TrackingNumber = "GLS-2750", DispatchDate = "2026-02-20 08:00:00" } } } });
            Assert.AreEqual(HttpStatusCode.OK, dispatched.Status, dispatched.Text);

            string folder = @"D:\project Files\EvraFen\Documents\LN_invoices\";
            string workbook = Workbook(folder + "LN_April2017.xlsx", ("Sheet3", new[] { new[] { "FAKTURANUMMER" }, new[] { "NW2750-1" } }));
            var listed = Api.Get("api/en/invoices");
            File.Delete(workbook);
            Assert.AreEqual(HttpStatusCode.OK, listed.Status, listed.Text);
            string pdf = SavedPdf(folder + @"April-Invoices\INV-NW2750-1.pdf");
            // Only the dispatched part of the suborder is invoiced, so the totals are its own:
            // 50.00 net and 50.00 × 1.25 = 62.50.
            StringAssert.Contains("Subtotal 50.00 GBP", pdf);
            StringAssert.Contains("Total 62.50 GBP", pdf);
        }
    }
}
