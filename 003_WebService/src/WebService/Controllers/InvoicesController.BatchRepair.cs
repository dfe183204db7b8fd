/*
 * Regenerates invoices for specific suborders in batch, and renders a single invoice PDF for
 * testing. InsertMissingInvoices takes suborder numbers from an in-memory table. GetInvoicesList
 * and ChangeInvoicesGovtCost read invoice numbers from a fixed spreadsheet through the ACE OLE DB
 * provider. Each number goes through Invoices().getOrderID, which returns rows with order and
 * suborder ids. Those ids then drive SaveInvoiceData, GenerateInvoicePdf or SavePdfFilesOnDisk,
 * which are defined elsewhere in the class. GetTestInvoiceDownload loads one order, fills an HTML
 * template by replacing placeholders and converts the result to a PDF response.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using log4net;
using Models;
using WebService.Utils;
using DataLayer;
using System.IO;

using System.Data.SqlClient;
using System.Web;
using Newtonsoft.Json;
using System.Configuration;
using System.Web.Http.Results;

namespace WebService.Controllers
{
    public partial class InvoicesController : BaseController<Order>
    {
        /// <summary>
        /// The language_id route segment is not read here; each looked-up row supplies its own
        /// language code. A void Web API action answers with 204 No Content when it finishes.
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/invoices/missingInvoices")]
        public void InsertMissingInvoices()
        {
            // Every log call in these methods writes to the same request-process category, so a
            // batch run can be followed in one place.
            CommonUtils.Log4NetWriteRequestLog("GET", "InsertMissingInvoices Start", "Invoices Start", null, "EvraFenAPIRequestProcess");

            // If building the table throws, the DataSet stays empty and the Tables.Count check
            // below skips all work without logging.
            DataSet dsExcel = new DataSet();
            try
            {
                    // The single-column table has the same shape as a spreadsheet read, so the
                    // loop below can read SUBORDERNUMBER by name.
                    DataTable dt = new DataTable();

                    dt.Columns.Add("SUBORDERNUMBER");

                    // Each hardcoded suborder number becomes one row; to repair more suborders,
                    // add more rows before the table is attached.
                    DataRow datarow18 = dt.NewRow();
                    datarow18["SUBORDERNUMBER"] = "PS-20170927-1-SUB-2";
                    dt.Rows.Add(datarow18);

                    DataRow datarow19 = dt.NewRow();
                    datarow19["SUBORDERNUMBER"] = "PS-20170927-1-SUB-3";
                    dt.Rows.Add(datarow19);

                    // Attaching the table makes it Tables[0], which is what the loop reads.
                    dsExcel.Tables.Add(dt);

            }
            catch (Exception ex) { }
           
            if (dsExcel.Tables.Count > 0)
            {
                if (dsExcel.Tables[0].Rows.Count > 0)
                {
                    // The row count is appended directly to the message text with no separator.
                    CommonUtils.Log4NetWriteRequestLog("GET", "InsertMissingInvoices Start" + dsExcel.Tables[0].Rows.Count.ToString(), "Invoices List", null, "EvraFenAPIRequestProcess");
                    string subOrderNumber = string.Empty;
                    int orderID = 0, subOrderID = 0;
                    // This default is overwritten by each looked-up row before the order is
                    // loaded.
                    string languageCode = "dk";
                    foreach (DataRow dtrExcel in dsExcel.Tables[0].Rows)
                    {
                        // Convert.ToString turns a DBNull cell into an empty string, so a blank
                        // cell reaches the check below as "" and not as null.
                        subOrderNumber = Convert.ToString(dtrExcel["SUBORDERNUMBER"]);

                        // Only null and a single-space value are skipped; an empty string still
                        // goes to the lookup.
                        if (subOrderNumber != null && subOrderNumber != " ")
                        {
                            // getOrderID maps a suborder number to rows with OrderID, SubOrderID
                            // and LanguageCode (and InvoiceData and InvoiceID, as
                            // ChangeInvoicesGovtCost reads). A number that matches several rows is
                            // processed once per row.
                            DataTable dtOrderid = new Invoices().getOrderID(subOrderNumber);

                            if (dtOrderid.Rows.Count > 0)
                            {
                                foreach (DataRow dtrFilter in dtOrderid.Rows)
                                {
                                    // The direct casts need both columns to hold ints. DBNull
                                    // throws InvalidCastException outside the try below, which
                                    // ends the whole request.
                                    orderID = (int)dtrFilter["OrderID"];
                                    subOrderID = (int)dtrFilter["SubOrderID"];
                                    languageCode = Convert.ToString(dtrFilter["LanguageCode"]);

                                    // Declared inside the loop so each row starts with a fresh
                                    // order load.
                                    Order o = null;
                                    try
                                    {
                                        /* Read Order */
                                        o = new Orders().getOrder(orderID, languageCode);

                                        /* Filter suborder to match with the subordernumber */
                                        o.Suborders.RemoveAll(x => x.SuborderID != subOrderID);

                                        // The other suborders were removed first, so
                                        // SaveInvoiceData sees an order containing only the target
                                        // suborder, and the invoice covers just that one.
                                        DataSet invoice = orderController.SaveInvoiceData(o, "INVOICE", subOrderID);
                                    }
                                    catch (Exception ex)
                                    {
                                        // The full exception text is wrapped in a new Exception
                                        // and rethrown. The first failing suborder therefore stops
                                        // the batch, and the remaining rows are not processed.
                                        throw new Exception(ex.ToString());

                                    }
                                }
                            }
                        }


                    }
                }
            }       
        }

        /// <summary>
        /// Reads invoice numbers from a fixed workbook and generates a PDF for each matching
        /// suborder. Each PDF is written into a fixed output folder, and the spreadsheet data is
        /// returned as read.
        /// </summary>
        public DataSet GetInvoicesList()
        {
            CommonUtils.Log4NetWriteRequestLog("GET", "GetInvoicesList Start", "Invoices Start", null, "EvraFenAPIRequestProcess");

            // If the read fails, the error is logged, generation is skipped and this empty DataSet
            // is returned.
            DataSet dsExcel = new DataSet();
            try
            {
                // The input workbook path is fixed in code; processing another file means editing
                // this path and the output folder further down.
                string fileNew = @"D:\project Files\EvraFen\Documents\LN_invoices\LN_April2017.xlsx";
                System.Data.OleDb.OleDbConnection MyConnection;
                System.Data.OleDb.OleDbCommand myCommand = new System.Data.OleDb.OleDbCommand();
                System.Data.OleDb.OleDbDataAdapter MyDA = new System.Data.OleDb.OleDbDataAdapter();
                // With HDR=YES the first sheet row supplies column names, which lets the query
                // select FAKTURANUMMER by name. IMEX=1 makes the provider read mixed-type columns
                // as text.
                MyConnection = new System.Data.OleDb.OleDbConnection(@"Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + fileNew + ";Extended Properties='Excel 12.0;HDR=YES;IMEX=1;';");
                MyConnection.Open();

                myCommand.Connection = MyConnection;
                myCommand.CommandType = CommandType.Text;
                // The sheet name in brackets with a trailing $ addresses the whole worksheet; only
                // the invoice-number column is selected.
                myCommand.CommandText = "SELECT [FAKTURANUMMER] FROM [Sheet3$]";
                
                MyDA = new System.Data.OleDb.OleDbDataAdapter(myCommand);
                // Fill adds one table to the DataSet, and the loop below reads it as Tables[0].
                MyDA.Fill(dsExcel);
            }
            catch (Exception ex) {
                // Only the exception message is logged here, not the stack trace.
                CommonUtils.Log4NetWriteRequestLog("GET", "GetInvoicesList Error", "Invoices List", ex.Message, "EvraFenAPIRequestProcess");
            }
            
            if (dsExcel.Tables.Count > 0)
            {
                if (dsExcel.Tables[0].Rows.Count > 0)
                {
                    CommonUtils.Log4NetWriteRequestLog("GET", "GetInvoicesList Start" + dsExcel.Tables[0].Rows.Count.ToString(), "Invoices List", null, "EvraFenAPIRequestProcess");
                    string subOrderNumber= string.Empty;
                    // Nullable ids match the parameters passed to GenerateInvoicePdf below.
                    int? orderID=null, subOrderID = null;
                    string invoiceType = "INVOICE";
                    string invoiceName = null;
                    foreach (DataRow dtrExcel in dsExcel.Tables[0].Rows)
                    {
                        // The spreadsheet invoice number is used as the suborder number for the
                        // lookup and also for the output file name.
                        subOrderNumber = Convert.ToString(dtrExcel["FAKTURANUMMER"]);

                        if (subOrderNumber != null&& subOrderNumber != " ")
                        {
                            DataTable dtOrderid = new Invoices().getOrderID(subOrderNumber);

                            if (dtOrderid.Rows.Count > 0)
                            {
                                foreach (DataRow dtrFilter in dtOrderid.Rows)
                                {
                                    // Reset for each row, so a failed generation leaves null
                                    // rather than the previous row's bytes.
                                    byte[] InvDownoad = null;
                                    // Casting an object to int? accepts a boxed int but throws on
                                    // DBNull, and nothing here catches that.
                                    orderID =(int?) dtrFilter["OrderID"];
                                    subOrderID = (int?)dtrFilter["SubOrderID"];
                                    // For example, invoice number ABC gives the file name
                                    // INV-ABC.pdf.
                                    invoiceName = "INV-" + subOrderNumber + ".pdf";
                                    CommonUtils.Log4NetWriteRequestLog("GET", "GetInvoice Start" + orderID.ToString(), "Invoices List", null, "EvraFenAPIRequestProcess");

                                    try {
                                        // A generation failure is logged with the full exception,
                                        // and the row still goes on to the save step.
                                        InvDownoad = GenerateInvoicePdf(orderID, invoiceType, subOrderID);
                                    }
                                    catch (Exception ex) {
                                        CommonUtils.Log4NetWriteRequestLog("GET", "Pdf generation Failed" + invoiceName, "Invoices List", ex, "EvraFenAPIRequestProcess");
                                    }

                                    // If generation failed, InvDownoad is null and reading its
                                    // Length throws, so this catch also logs a save failure for
                                    // the same file.
                                    try {
                                        /* Save Pdf in Folder */
                                        string file = @"D:\project Files\EvraFen\Documents\LN_invoices\April-Invoices\" + invoiceName;
                                        // Writes every generated byte, from offset 0, into a file
                                        // named after the invoice in the fixed output folder.
                                        System.IO.FileStream fs = new System.IO.FileStream(file, System.IO.FileMode.OpenOrCreate);
                                        fs.Write(InvDownoad, 0, InvDownoad.Length);
                                        fs.Close();
                                    }
                                    catch (Exception ex) {
                                        CommonUtils.Log4NetWriteRequestLog("GET", "Pdf Save Failed" + invoiceName, "Invoices List", ex, "EvraFenAPIRequestProcess");
                                    }
                                }
                            }
                        }

                        
                    }
                }
            }
            // The end marker is logged whether or not any rows were processed.
            CommonUtils.Log4NetWriteRequestLog("GET", "GetInvoicesList END", "", null, "EvraFenAPIRequestProcess");

            // Returns the spreadsheet rows, not the PDFs; the result is an empty DataSet when the
            // workbook read failed.
            return dsExcel;
        }

        /// <summary>
        /// For Testing purpose
        /// </summary>
        /// <param name="orderID"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/{language_id}/invoices/pdf-test/{orderID}")]
        public HttpResponseMessage GetTestInvoiceDownload(int orderID)
        {
            // Always assigned below: 410 Gone when there is no PDF content, otherwise 200 with the
            // PDF attached.
            HttpResponseMessage response = null;
            // The invoice query value must equal "true", compared case-insensitively. Any other
            // value, or none, leaves content null and the response Gone.
            bool invoice = HttpContext.Current.Request.QueryString["invoice"] != null && HttpContext.Current.Request.QueryString["invoice"].ToString().ToLower() == "true";

            int? subOrderID = null;
            // subOrderID stays null when the parameter is missing or not an integer; for example
            // "12" gives 12 and "abc" gives null.
            if (HttpContext.Current.Request.QueryString["subOrderID"] != null)
            {
                int sub = 0;
                if (int.TryParse(HttpContext.Current.Request.QueryString["subOrderID"].ToString(), out sub))
                {
                    subOrderID = sub;
                }
            }
            // The route's language_id drives both the order load and every translated label in the
            // template.
            string languageCode = RequestContext.RouteData.Values["language_id"] as string;
            byte[] content = null;
            // Read before the try, so a missing or non-numeric setting escapes as its own
            // exception and not as the generic Pdf Generation Failed.
            int TalritorCustomerID = Convert.ToInt32(ConfigurationManager.AppSettings["TalritorCustomerID"].ToString());
            try
            {
                if (invoice)
                {
                    Order o = null;
                    try
                    {
                        o = new Orders().getOrder(orderID, languageCode);
                        // Keeps only suborders whose ID equals subOrderID. If none remain, the
                        // later reads of Suborders[0] throw and the request fails with Pdf
                        // Generation Failed.
                        o.Suborders.RemoveAll(x => x.SuborderID != subOrderID);
                    }
                    catch (Exception ex)
                    {
                        // The outer catch replaces this wrapped exception with a generic message,
                        // so the caller never sees the original text.
                        throw new Exception(ex.ToString());
                    }
                    string templateFileName = "invoicePdfTemplate.html";
                    string html = null;
                    // The template is fetched over HTTP from baseUrl plus InvoiceTemplatePath; the
                    // stacked using blocks dispose the reader, stream and client in reverse order.
                    string urlToPDFFile = baseUrl + InvoiceTemplatePath + "/" + templateFileName;
                    using (WebClient webClient = new WebClient())
                    using (Stream stream = webClient.OpenRead(urlToPDFFile))
                    using (StreamReader reader = new StreamReader(stream))
                        html = reader.ReadToEnd();

                    /* Logo */
                    string companylogopath = ConfigurationManager.AppSettings["FilesPhysicalPath40"] + "EvraFenLogo.png";
                    // Both logos pass through ImageToBase64 and go into the {logo} and
                    // {CustomerLogo} placeholders below.
                    string companylogo = ImageToBase64(companylogopath);
                    string customerlogourl = o.CustomerLogoURL;
                    string customerlogo = ImageToBase64(customerlogourl);

                    /* Header */
                    string invoicetitle = "";
                    invoicetitle = MultiLingualResource.GetText("Invoice_Title", languageCode);

                    /* Label */                    
                    html = html.Replace("{invflag}", "none");
                    // String.Replace swaps every occurrence of a placeholder, so one used several
                    // times in the template gets the same value everywhere. The flags receive the
                    // literal text none.
                    html = html.Replace("{creditnoteflag}", "none");
                    html = html.Replace("{title}", invoicetitle);
                    html = html.Replace("{logo}", companylogo);
                    html = html.Replace("{PoweredBy}", MultiLingualResource.GetText("ET_PoweredBy", languageCode));                    
                    html = html.Replace("{CustomerDetailsLabel}", MultiLingualResource.GetText("ET_CustomerDetails", languageCode));
                    html = html.Replace("{VATNumberLabel}", MultiLingualResource.GetText("ET_VATNumber", languageCode));
                    html = html.Replace("{CustomerIDLabel}", MultiLingualResource.GetText("ET_CustomerID", languageCode));
                    html = html.Replace("{UsernameLabel}", MultiLingualResource.GetText("ET_Username", languageCode));
                    html = html.Replace("{EmailLabel}", MultiLingualResource.GetText("ET_Email", languageCode));
                    // The invoice-email flag is always set to none on this path.
                    html = html.Replace("{emailforinvoicesflag}", "none");
                    html = html.Replace("{WebShopDetailsLabel}", MultiLingualResource.GetText("ET_WebshopDetails", languageCode));
                    html = html.Replace("{PhoneLabel}", MultiLingualResource.GetText("ET_Phone", languageCode));
                    html = html.Replace("{DeliveryAddressLabel}", MultiLingualResource.GetText("ET_DeliveryAddress", languageCode));
                    html = html.Replace("{MobileLabel}", MultiLingualResource.GetText("ET_Mobile", languageCode));
                    html = html.Replace("{OrderNumberLabel}", MultiLingualResource.GetText("ET_OrderNumber", languageCode));
                    html = html.Replace("{PurchaseOrderNumberLabel}", MultiLingualResource.GetText("ET_PurchaseOrderNoLabel", languageCode));
                    html = html.Replace("{OrderDateLabel}", MultiLingualResource.GetText("ET_OrderDate", languageCode));
                    html = html.Replace("{InvoiceNumberLabel}", MultiLingualResource.GetText("ET_InvoiceNumber", languageCode));
                    html = html.Replace("{SubOrderNumberLabel}", MultiLingualResource.GetText("ET_SuborderNumber", languageCode));
                    html = html.Replace("{DeliveryDateLabel}", MultiLingualResource.GetText("ET_DeliveryDate", languageCode));
                    html = html.Replace("{ProductLabel}", MultiLingualResource.GetText("ET_Product", languageCode));
                    html = html.Replace("{DescriptionLabel}", MultiLingualResource.GetText("ET_Description", languageCode));
                    html = html.Replace("{QuantityLabel}", MultiLingualResource.GetText("ET_Quantity", languageCode));
                    html = html.Replace("{UnitPriceLabel}", MultiLingualResource.GetText("ET_UnitPrice", languageCode));
                    html = html.Replace("{TotalPriceLabel}", MultiLingualResource.GetText("ET_TotalPrice", languageCode));
                    html = html.Replace("{SubtotalLabel}", MultiLingualResource.GetText("ET_Subtotal", languageCode));
                    html = html.Replace("{VATLabel}", MultiLingualResource.GetText("ET_VAT2", languageCode));
                    html = html.Replace("{TotalLabel}", MultiLingualResource.GetText("ET_Total", languageCode));

                    /* Bill From - Company Info */
                    html = html.Replace("{CompanyName}", Convert.ToString(o.UserCompanyName));
                    // The second form wraps the code in parentheses; for example DKK becomes (DKK)
                    // where the template uses {(CurrencyCode)}.
                    html = html.Replace("{CurrencyCode}", Convert.ToString(o.CurrencyCode));
                    html = html.Replace("{(CurrencyCode)}", Convert.ToString("(" + o.CurrencyCode + ")"));
                    html = html.Replace("{InvoiceRecipient}", Convert.ToString(o.InvoiceRecipient));
                    html = html.Replace("{InvoiceAddress}", Convert.ToString(o.InvoiceAddress));
                    html = html.Replace("{InvoiceCity}", Convert.ToString(o.InvoiceCity));
                    html = html.Replace("{InvoicePostalCode}", Convert.ToString(o.InvoicePostalCode));
                    html = html.Replace("{InvoiceCountryName}", Convert.ToString(o.InvoiceCountryName));
                    /* Use the eanumber label text only if it is available */
                    if (!string.IsNullOrEmpty(o.EANNumber))
                    {
                        // The EAN label and value are filled only when an EAN number exists.
                        html = html.Replace("{EANNumberLabel}", MultiLingualResource.GetText("ET_EANNumber", languageCode));
                        html = html.Replace("{EANNumber}", Convert.ToString(o.EANNumber));
                    }
                    else
                    {
                        // Without an EAN number, the colon flag gets none and both the label and
                        // the value become a single space, so no empty label text shows.
                        html = html.Replace("{hideColon}", "none");
                        html = html.Replace("{EANNumberLabel}", " ");
                        html = html.Replace("{EANNumber}", " ");
                    }
                    html = html.Replace("{VAT}", Convert.ToString(o.VAT));

                    /* Bill To - Customer Info */
                    html = html.Replace("{UserID}", Convert.ToString(o.UserID));
                    html = html.Replace("{UserName}", Convert.ToString(o.UserName));
                    html = html.Replace("{Email}", Convert.ToString(o.Email));
                    html = html.Replace("{CustomerLogo}", customerlogo);
                    html = html.Replace("{CustomerAddress}", Convert.ToString(o.CustomerAddress));
                    html = html.Replace("{CustomerCity}", Convert.ToString(o.CustomerCity));
                    html = html.Replace("{CustomerPostalCode}", Convert.ToString(o.CustomerPostalCode));
                    html = html.Replace("{CustomerCountryName}", Convert.ToString(o.CustomerCountry));
                    html = html.Replace("{CustomerContactNumber}", Convert.ToString(o.CustomerContactNumber));
                    html = html.Replace("{CustomerContactEmail}", Convert.ToString(o.CustomerContactEmail) != null ? Convert.ToString(o.CustomerContactEmail) : "-");

                    /* Ship To */
                    html = html.Replace("{DeliveryRecipient}", Convert.ToString(o.DeliveryRecipient));
                    html = html.Replace("{DeliveryAddress}", Convert.ToString(o.DeliveryAddress));
                    html = html.Replace("{DeliveryCity}", Convert.ToString(o.DeliveryCity));
                    html = html.Replace("{DeliveryPostalCode}", Convert.ToString(o.DeliveryPostalCode));
                    html = html.Replace("{DeliveryCountryName}", Convert.ToString(o.DeliveryCountryName));
                    html = html.Replace("{PhoneNumber}", Convert.ToString(o.PhoneNumber));
                    html = html.Replace("{Email}", Convert.ToString(o.Email));

                    // The order number shown on the invoice comes from OrderIdManual, not from the
                    // route's orderID.
                    html = html.Replace("{OrderID}", Convert.ToString(o.OrderIdManual));

                    /* Format the order creation date */
                    DateTime orderDate = DateTime.Parse(Convert.ToString(o.OrderCreationDate));
                    // DateTime.Parse reads the string form using the server culture; the output
                    // pattern puts day, month, then a four-digit year.
                    string iso_orderDate = orderDate.ToString("dd-MM-yyyy");

                    if (string.IsNullOrWhiteSpace(Convert.ToString(o.ShopDetailsName)))
                    {
                        // Removes the placeholder together with its following line break, so an
                        // empty shop name leaves no blank line. This only matches the exact text
                        // "{ShopDetailsName} <br />".
                        html = html.Replace("{ShopDetailsName} <br />", "");
                    }
                    else
                    {
                        html = html.Replace("{ShopDetailsName}", Convert.ToString(o.ShopDetailsName));

                    }
                    var oldPurachseNumber = "class=\"PurchaseOrderNumberLabel\"";
                    var newPurachseNumber = "class=\"PurchaseOrderNumberLabel\" style=\"display: none;\"";
                    if (string.IsNullOrWhiteSpace(Convert.ToString(o.Purchaseorderno)))
                    {
                        // Hides the purchase order label by injecting an inline display:none into
                        // the element carrying exactly that class attribute text.
                        html = html.Replace(oldPurachseNumber, newPurachseNumber);
                    }
                    else
                    {
                        html = html.Replace("{PurchaseOrderNumber}", Convert.ToString(o.Purchaseorderno));

                    }

                    // Collects the item HTML for every suborder left after filtering.
                    string orderDetails = "";
                    /* Suborder Items */
                    if (o.Suborders.Count > 0)
                    {
                        foreach (var suborder in o.Suborders)
                        {
                            string suborderNumber = suborder.SuborderNumber.ToString();

                            /* OrderItems */
                            foreach (var item in suborder.OrderItems)
                            {
                                // The first item processed consumes the placeholder, because
                                // Replace removes every occurrence. That first item therefore
                                // alone decides both the invoice-date label and the
                                // computer-generated label.
                                if (item.IsShipmentInvoice == true && (o.ParentCustomerID == TalritorCustomerID || o.CustomerID == TalritorCustomerID))
                                {
                                    html = html.Replace("{InvoiceDateLabel}", MultiLingualResource.GetText("ET_InvoiceDate_Iqos", languageCode));
                                }
                                else
                                {
                                    html = html.Replace("{InvoiceDateLabel}", MultiLingualResource.GetText("ET_InvoiceDate", languageCode));
                                }
                                if (item.IsShipmentInvoice == true && (o.ParentCustomerID == TalritorCustomerID || o.CustomerID == TalritorCustomerID))
                                {
                                    html = html.Replace("{ComputerGeneratedInvoiceLabel}", MultiLingualResource.GetText("ET_ComputerGenerated_Iqos", languageCode));
                                }
                                else
                                {
                                    html = html.Replace("{ComputerGeneratedInvoiceLabel}", MultiLingualResource.GetText("ET_ComputerGenerated", languageCode));
                                }

                                string oDetails = "";
                                // The casts need CustomerID and isSampleOrderItem to have values;
                                // the returned item HTML is appended in suborder and item order.
                                oDetails = GetOrderItemHtml((int)o.CustomerID, item, (bool)item.isSampleOrderItem, languageCode, suborderNumber, null, false, null, false, true, false, false, false);
                                orderDetails += oDetails;

                            }

                        }
                    }


                    string TransportationCost = MultiLingualResource.GetText("Transportation_Cost", languageCode);
                    // A six-cell div table with widths of 24, 20, 20, 12, 12 and 12 percent. The
                    // translated label sits in the second cell and the amount, right-aligned, in
                    // the last.
                    string totalTC = "<div style='display: table; width: 100%;'><div style='padding:10px; width:24%; display:table-cell; text-align:center;'></div><div style='padding:10px; width:20%; display:table-cell; text-align:center;'><div style='clear:both; '>" + TransportationCost + "</div></div><div style='padding:10px; width:20%; display:table-cell; text-align:center;'><div style='clear:both; '></div></div><div style='padding:10px; width:12%; display:table-cell; text-align:center;'><div style='clear:both;'></div></div><div style='padding:10px; width:12%; display:table-cell; text-align:center;'><div style='clear:both;'></div></div><div style='padding:10px; width:12%; display:table-cell; text-align:right;'><div style='clear:both;'>{transportationCost}</div></div></div>";
                    // Only the first suborder's transportation cost is shown, which after
                    // filtering is the selected suborder.
                    totalTC = totalTC.Replace("{transportationCost}", Convert.ToString(FormatUtils.RoundPriceTo2Digit(o.Suborders[0].SuborderTransportationCost)));
                    orderDetails += totalTC;

                    string subOrderDetails = orderDetails;
                    html = html.Replace("{OrderDetails}", subOrderDetails);
                    // The payment title, payment type and payment terms are all blanked on this
                    // path.
                    html = html.Replace("{PaymentTitle}", "");
                    html = html.Replace("{PaymentTypeName}", "");


                    string paymentTermsHTML = "";

                    html = html.Replace("{paymentTerms}", paymentTermsHTML);

                    // Two-decimal formatting; for example 123.4 becomes 123.40.
                    html = html.Replace("{SubTotalAmount}", Convert.ToString(o.Suborders[0].SuborderAmountWithTransportationCost) != null ? string.Format("{0:0.00}", o.Suborders[0].SuborderAmountWithTransportationCost) : "-");
                    // .Value throws when the amount is null, which surfaces as Pdf Generation
                    // Failed.
                    decimal orderAmount = o.Suborders[0].SuborderAmountWithTransportationCost.Value;
                    // int.Parse needs VATPercentage to have a whole-number string form; 25 parses
                    // to 25, while a fractional value throws and fails the request.
                    int isVat = int.Parse(o.VATPercentage.ToString());
                    if (isVat == 0)
                    {
                        html = html.Replace("{vatflag}", "none");
                        // With zero VAT, the VAT row is hidden and the total is the amount
                        // including transport, written with Convert.ToString rather than the
                        // two-decimal format.
                        html = html.Replace("{OrderAmount}", Convert.ToString(orderAmount));
                    }
                    else
                    {
                        decimal vatPercentage = (decimal)o.VATPercentage;
                        // For example, 200.00 at 25 percent gives 50.00. The displayed total comes
                        // from SuborderAmountWithTransportationCostAndVAT, not from adding these
                        // two figures.
                        decimal vatPercentageAmount = orderAmount * vatPercentage / 100;
                        html = html.Replace("{VATPercentage}", Convert.ToString(o.VATPercentage));
                        html = html.Replace("{VatPercentageAmount}", string.Format("{0:0.00}", vatPercentageAmount));
                        html = html.Replace("{OrderAmount}", string.Format("{0:0.00}", o.Suborders[0].SuborderAmountWithTransportationCostAndVAT));

                    }
                    try
                    {
                        EvoPdf.HtmlToPdfConverter htmlToPdfConverter = new EvoPdf.HtmlToPdfConverter();
                        htmlToPdfConverter.LicenseKey = LicenseKey;

                        // Any conversion error is swallowed here, leaving content null, which
                        // turns into a 410 Gone response.
                        content = htmlToPdfConverter.ConvertHtml(html, "");
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in this block, including the wrapped order-load error, surfaces as
                // this generic exception without the original.
                throw new Exception("Pdf Generation Failed");
            }

            /* Format the content before returning */
            if (content == null)
            {
                response = Request.CreateResponse(HttpStatusCode.Gone);
            }
            else
            {
                response = Request.CreateResponse(HttpStatusCode.OK);
                response.Content = new ByteArrayContent(content);
                // The attachment name is INVOICE-, then the order id, a dash and the
                // server-culture short date, then .pdf.
                response.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
                {
                    FileName = "INVOICE-" + orderID + "-" + DateTime.Now.ToShortDateString() + ".pdf"
                };
            }

            /* Return the response */
            return response;
        }
       


        /// <summary>
        /// Reads invoice numbers from Sheet2 of a fixed workbook and resolves each one to suborder
        /// rows. Each row's PDF is regenerated through SavePdfFilesOnDisk, and the numbers whose
        /// save reports success are returned.
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/invoices/changeGovtCost")]
        public List<string> ChangeInvoicesGovtCost() {
            // Gets one entry per successful row, so an invoice number that matches several rows
            // can appear more than once.
            List<string> workql = new List<string>();
            DataSet dsExcel = new DataSet();
            try
            {
                // The input workbook path is fixed in code, as in GetInvoicesList.
                string fileNew = @"C:\Users\devuser\Documents\GitHub\evrafen\WebService\EmailContent\LN2.xlsx";
                System.Data.OleDb.OleDbConnection MyConnection;
                System.Data.OleDb.OleDbCommand myCommand = new System.Data.OleDb.OleDbCommand();
                System.Data.OleDb.OleDbDataAdapter MyDA = new System.Data.OleDb.OleDbDataAdapter();
                MyConnection = new System.Data.OleDb.OleDbConnection(@"Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + fileNew + ";Extended Properties='Excel 12.0;HDR=YES;IMEX=1;';");
                MyConnection.Open();

                myCommand.Connection = MyConnection;
                myCommand.CommandType = CommandType.Text;
                myCommand.CommandText = "SELECT [FAKTURANUMMER] FROM [Sheet2$]";

                MyDA = new System.Data.OleDb.OleDbDataAdapter(myCommand);
                MyDA.Fill(dsExcel);
            }
            catch (Exception ex)
            {
                // Reuses GetInvoicesList's log text, so read failures from either method look the
                // same in the log.
                CommonUtils.Log4NetWriteRequestLog("GET", "GetInvoicesList Error", "Invoices List", ex.Message, "EvraFenAPIRequestProcess");
            }

            // Unlike the other two batches, no blank-number check is made; every row's value goes
            // to getOrderID.
            if (dsExcel.Tables.Count > 0)
            {

                int? orderID = null, subOrderID = null;
                object jsonData = null;
                string invoicedata = string.Empty;
                string subOrderNumber = null;
                decimal? transportationCost = null;

                int invoiceID = 0;
                if (dsExcel.Tables[0].Rows.Count > 0)
                {
                   
                    foreach (DataRow dtrExcel in dsExcel.Tables[0].Rows)
                    {
                        subOrderNumber = Convert.ToString(dtrExcel["FAKTURANUMMER"]);
                        
                        // The same fixed cost is assigned for every row.
                        transportationCost = Convert.ToDecimal("38.41");

                        DataTable dtOrderid = new Invoices().getOrderID(subOrderNumber);

                        if (dtOrderid.Rows.Count > 0)
                        {
                            foreach (DataRow dtrFilter in dtOrderid.Rows)
                            {
                                orderID = (int?)dtrFilter["OrderID"];
                                // Cast straight to int and then widened to int?, so DBNull throws
                                // here.
                                subOrderID = (int)dtrFilter["SubOrderID"];
                                invoicedata = dtrFilter["InvoiceData"].ToString();
                                // InvoiceID must also hold an int; its direct cast throws on
                                // DBNull, which ends the batch.
                                invoiceID = (int)dtrFilter["InvoiceID"];
                                /*Deserailized the data in invoicedata*/
                                jsonData = JsonConvert.DeserializeObject(invoicedata);

                                #region Save Pdf in Folder

                                /* Generate the Pdf*/
                                string invoiceName = "INV-" + subOrderNumber + ".pdf";
                                // Every PDF here is regenerated as the INVOICE type.
                                string invoiceType = "INVOICE";

                                // SavePdfFilesOnDisk reports success as a bool, and only a true
                                // result adds the number to the returned list.
                                bool t=SavePdfFilesOnDisk(orderID, subOrderID, invoiceName, invoiceType);
                                if (t)
                                {
                                    workql.Add(subOrderNumber);

                                }

                                #endregion


                            }
                        }
                    }
                }
            }
            // The list is empty when the workbook read failed, nothing matched, or no save
            // succeeded.
            return workql;
        }
       
    }
}
