/*
 * Shows a failed card payment that the gateway posts back here, and reports it to the order API.
 * On the first load, Page_Load reads the gateway form fields and the orderID, domain and lang
 * query values. It sends the details as a PUT through LogErrorMessage, then fills the labels with
 * localized captions and HTML-encoded values. The subdomain is kept in ViewState so that
 * btnBack_Click, which runs on a postback, can rebuild the storefront address.
 */
using Models;
using Newtonsoft.Json;
using System;
using System.Configuration;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Web;
using System.Web.UI;

namespace WebService.PaymentForms
{
    public partial class PaymentFailurePage : System.Web.UI.Page
    {
        public string subDomain = string.Empty;
        public string amount = string.Empty;
        public string transactionID = string.Empty;
        public string language = string.Empty;
        public string currency = string.Empty;
        public int orderID = 0;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                amount = Request.Form["amount"];
                transactionID = Request.Form["transaction_id"];
                string shopOrderId = Request.Form["shop_orderid"];
                string ErrorMessage = Request.Form["error_message"];
                currency = Request.Form["currency"];

                // Runs only when the gateway posted shop_orderid. Convert.ToDecimal turns a
                // missing amount into 0 and parses with the server culture; an empty currency
                // becomes 0.
                if (shopOrderId != null)
                {
                    OrderAuthorisationErrorMessage paymentdetails = new OrderAuthorisationErrorMessage
                    {
                        ePayAmmount = Convert.ToDecimal(amount),
                        ePayCurrency = Convert.ToInt32(!string.IsNullOrEmpty(currency) ? currency.Trim() : "0"),
                        ePayTxnID = transactionID,
                        AuthorisationErrorMessage = ErrorMessage,
                        restoreShoppingCartItems = true
                    };


                    // A missing orderID, domain or lang query value makes ToString throw, and a
                    // non-numeric orderID makes int.Parse throw.
                    orderID = int.Parse(HttpContext.Current.Request.QueryString["orderID"].ToString());
                    subDomain = HttpContext.Current.Request.QueryString["domain"].ToString();
                    // Saved because btnBack_Click runs on a postback, where these fields are empty
                    // again.
                    ViewState["subDomain"] = subDomain;
                    language = HttpContext.Current.Request.QueryString["lang"].ToString();

                    // Must follow the orderID assignment, since LogErrorMessage reads the page's
                    // orderID field for its guard and URL.
                    LogErrorMessage(orderID, paymentdetails);

                    string languagecode = language;
                    // The text resources use "dk" for Danish, so a "da" code is mapped before
                    // lookup; GetText returns an empty string when the file or key is missing.
                    if (languagecode.ToLower() == "da") languagecode = "dk";
                    lblOrderID.Text = Utils.MultiLingualResource.GetText("ET_OrderNumber", languagecode);
                    lblTransText.Text = Utils.MultiLingualResource.GetText("ET_TransactionID", languagecode);
                    lblAmtText.Text = Utils.MultiLingualResource.GetText("ET_Amount", languagecode);
                    btnBack.Text = Utils.MultiLingualResource.GetText("Back", languagecode);

                    lblOrder.Text = HttpUtility.HtmlEncode(shopOrderId);
                    lblTransaction.Text = HttpUtility.HtmlEncode(transactionID);
                    lblAmount.Text = HttpUtility.HtmlEncode(amount);
                    // The error shown is always the localized PaymentFailed text; the gateway's
                    // error_message goes only to the API.
                    lblError.Text = Utils.MultiLingualResource.GetText("PaymentFailed", languagecode);
                }
            }
        }

        public void LogErrorMessage(int orderId, OrderAuthorisationErrorMessage PaymentDetails)
        {
            string URL = "";

            // Nothing is sent when orderID is 0 or less; orderID 57 gives baseApiUrl +
            // "/api/en/orders/authorisationerrormessage/57", sent as a JSON PUT.
            if (orderID > 0)
            {
                URL = ConfigurationManager.AppSettings["baseApiUrl"].ToString() + "/api/en/orders/authorisationerrormessage/" + orderID;
                {

                    HttpClient client = new HttpClient();
                    client.BaseAddress = new Uri(URL);
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    string serilized = JsonConvert.SerializeObject(PaymentDetails);
                    var inputMessage = new HttpRequestMessage
                    {
                        Content = new StringContent(serilized, Encoding.UTF8, "application/json")
                    };

                    // Blocks until the API answers; the response is not inspected.
                    var response = client.PutAsync(client.BaseAddress, inputMessage.Content).Result;
                }
            }
        }

        protected void btnBack_Click(object sender, EventArgs e)
        {
            string mainDomain = ConfigurationManager.AppSettings["domain"].ToString();

            subDomain = ViewState["subDomain"] as string ?? string.Empty;
            string URL = "http://" + subDomain + "." + mainDomain;
            Uri target;
            if (!Uri.TryCreate(URL, UriKind.Absolute, out target) || !target.Host.EndsWith("." + mainDomain, StringComparison.OrdinalIgnoreCase))
                URL = "http://" + mainDomain;
            Response.Redirect(URL);
        }
    }
}
