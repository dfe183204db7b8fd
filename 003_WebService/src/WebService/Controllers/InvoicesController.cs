/*
 * Serves order and invoice documents as PDF attachments and creates partial proforma invoices.
 * Each endpoint reads its options from the query string, loads data through the data layer and
 * hands it to PDF or invoice helpers on the shared controller base. The two download endpoints
 * answer 200 with the file bytes when generation returns data and 410 Gone when it returns null.
 * The partial proforma endpoint returns nothing and only emails the new invoice when asked to.
 */
using DataLayer;
using Models;
using System;
using System.Data;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using WebService.Utils;

namespace WebService.Controllers
{
    public partial class InvoicesController : BaseController<Order>
    {
        /// <summary>
        /// get an order proforma invoice for download as a pdf
        /// </summary>
        [System.Web.Http.HttpGet, System.Web.Http.Route("api/{language_id}/invoices/pdf/{orderID}")]
        public HttpResponseMessage GetProformaInvoiceDownload(int orderID)
        {
            HttpResponseMessage response = null;

            //support filtering by subOrderID
            int? subOrderID = null;

            // The value is kept only if it parses as an integer; otherwise subOrderID stays null.
            if (System.Web.HttpContext.Current.Request.QueryString["subOrderID"] != null)
            {
                int xsubOrderID;
                if (int.TryParse(System.Web.HttpContext.Current.Request.QueryString["subOrderID"].ToString(), out xsubOrderID))
                {
                    subOrderID = xsubOrderID;
                }
            }

            // Each flag is true only when its value equals "true" in any case, so "TRUE" counts
            // but "1" or "yes" gives false.
            bool forceProformaInvoiceTitle = (System.Web.HttpContext.Current.Request.QueryString["forceProformaInvoiceTitle"] != null && System.Web.HttpContext.Current.Request.QueryString["forceProformaInvoiceTitle"].ToString().ToLower() ==  "true");
            bool forceOrderConfirmationTitle = (System.Web.HttpContext.Current.Request.QueryString["forceOrderConfirmationTitle"] != null && System.Web.HttpContext.Current.Request.QueryString["forceOrderConfirmationTitle"].ToString().ToLower() ==  "true");
            bool onlyISPs = (System.Web.HttpContext.Current.Request.QueryString["onlyISPs"] != null && System.Web.HttpContext.Current.Request.QueryString["onlyISPs"].ToString().ToLower() ==  "true");

            // The route's language is only a fallback, because an order with a non-blank
            // LanguageCode replaces it below.
            string Language_Code = this.RequestContext.RouteData.Values["language_id"] as string;

            Order order = new Orders().getOrder(orderID, Language_Code);

            if (order != null && !string.IsNullOrWhiteSpace(order.LanguageCode))
            {
                Language_Code = order.LanguageCode;
            }

            byte[] rawbytes = null;
            // A generation failure is logged, and rawbytes stays null, so the caller gets 410 Gone
            // instead of an error.
            try
            {
                rawbytes = GeneratePDFonFly(orderID, "PROFORMA_INVOICE", 0, Language_Code, forceProformaInvoiceTitle, null, null, null, null, onlyISPs, null, forceOrderConfirmationTitle);
            }
            catch (Exception e)
            {
                CommonUtils.Log4NetWriteRequestLog("POST", "Error - PDF Generation Failed. OrderID: " + orderID + ". Error: " + e, "", null, log4net.Core.Level.Error);
            }

            if (rawbytes == null)
            {
                response = Request.CreateResponse(HttpStatusCode.Gone);
            }
            else
            {
                response = Request.CreateResponse(HttpStatusCode.OK);
                response.Content = new ByteArrayContent(rawbytes);
                // The download name comes from the order's OrderIdManual, so an order numbered 123
                // downloads as "123.pdf".
                response.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment"){ FileName = order.OrderIdManual + ".pdf" };
            }

            return response;
        }

        /// <summary>
        /// get an commercial/proforma invoice for download as a pdf
        /// </summary>
        [System.Web.Http.HttpGet, System.Web.Http.Route("api/{language_id}/invoiceDownload/pdf/{invoiceID}")]
        public HttpResponseMessage GetInvoiceDownload(int invoiceID)
        {
            // OrderWise follows the same case-insensitive "true" rule as the other flags.
            bool orderWise = System.Web.HttpContext.Current.Request.QueryString["OrderWise"] != null && System.Web.HttpContext.Current.Request.QueryString["OrderWise"].ToString().ToLower() ==  "true";
            HttpResponseMessage response = null;

            string InvoiceData = String.Empty;
            dynamic deserializedData = null;
            Boolean isProformaInvoice = false;

            //new invoice system
            DataTable tblInvoice = (new Invoices()).getNewInvoice(invoiceID);

            // Every value is read from the first row, so the lookup must return at least one row
            // or Rows[0] throws.
            string invoiceNumber = Convert.ToString(tblInvoice.Rows[0]["InvoiceNumber"]);
            var InvoiceTypeID = int.Parse(tblInvoice.Rows[0]["InvoiceTypeID"].ToString());

            // For type 7 the number prefix is rewritten and the invoice is treated as proforma, so
            // "PRFINV-100" becomes "CI-100".
            if (InvoiceTypeID == 7)
            {
                invoiceNumber = invoiceNumber.Replace("PRFINV", "CI");
                isProformaInvoice = true;
            }

            InvoiceData = tblInvoice.Rows[0]["InvoiceData"].ToString();

            // The stored creation date is shown as day-month-year separated by dashes.
            DateTime invoiceDate = DateTime.Parse(tblInvoice.Rows[0]["InvoiceCreationDate"].ToString());
            string invoiceVisualDate = invoiceDate.ToString("dd-MM-yyyy");

            // A database null is turned into a null bool? so that the PDF step can tell "not set"
            // apart from false.
            bool? isShipmentInvoice = (tblInvoice.Rows[0]["isShipmentInvoice"] != DBNull.Value) ? (bool?)tblInvoice.Rows[0]["isShipmentInvoice"] : null;

            // int.Parse and bool.Parse throw if these columns are null or hold text that isn't a
            // number or a boolean.
            int PaymentTermsNumberOfDays = int.Parse(tblInvoice.Rows[0]["PaymentTermsNumberOfDays"].ToString());
            bool ChangeDeliveryDateText = bool.Parse(tblInvoice.Rows[0]["ChangeDeliveryDateText"].ToString());

            // Deserializing with no target type gives a JSON object that is used through dynamic
            // members in GenerateInvoicePdfData.
            deserializedData = Newtonsoft.Json.JsonConvert.DeserializeObject(InvoiceData);

            // The last two arguments carry the same type-7 check, once as an expression and once
            // through isProformaInvoice.
            byte[] rawbytes = GenerateInvoicePdfData(deserializedData, invoiceNumber, invoiceVisualDate, orderWise, isShipmentInvoice, PaymentTermsNumberOfDays, ChangeDeliveryDateText, InvoiceTypeID == 7, isProformaInvoice);

            if (rawbytes == null)
            {
                response = Request.CreateResponse(HttpStatusCode.Gone);
            }
            else
            {
                response = Request.CreateResponse(HttpStatusCode.OK);
                response.Content = new ByteArrayContent(rawbytes);
                response.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment"){ FileName = invoiceNumber + ".pdf" };
            }

            return response;
        }


        [System.Web.Http.HttpPost, System.Web.Http.Route("api/{language_id}/partialproforma/order/{orderID}")]
        public void CreatePartialProformaInvoiceForOrder(int orderID, dynamic orderItemsList)
        {
            // sendEmail is passed to the creation method and also decides whether the invoice is
            // emailed afterwards.
            bool sendEmail = (System.Web.HttpContext.Current.Request.QueryString["sendEmail"] != null && System.Web.HttpContext.Current.Request.QueryString["sendEmail"].ToString().ToLower() ==  "true");
            bool includeHandlingandTC = WebService.Utils.QueryStringHelper.GetBoolValue(System.Web.HttpContext.Current, "includeHandlingandTC");
            // An empty item list does nothing: no invoice is created and no email is sent.
            if (orderItemsList.Count > 0)
            {
                int? invoiceProformaID = CreatePartialProformaInvoiceForOrderMethod(orderID, orderItemsList, sendEmail, includeHandlingandTC);
                // The email is sent only when it was asked for and the creation method returned an
                // invoice ID.
                if (sendEmail && invoiceProformaID.HasValue)
                {
                    autoGeneratedController.SendInvoiceToEmail(Convert.ToInt32(invoiceProformaID.Value));
                }
            }
        }

        
    }
}
