/*
 * Completes an order after a payment callback and shows its details. On the first request,
 * Page_Load reads the posted payment fields and the query string, fills localized labels, builds
 * an ePay record and passes it to updateOrder. updateOrder PUTs that record to the order API and,
 * only on success, calls SendMail, which reads the language field that Page_Load set earlier. The
 * back button is a postback, so it reads the query string again before it redirects.
 */
using System;
using System.Configuration;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using Models;
using WebService.Utils;

namespace WebService.PaymentForms
{
    public partial class PaymentSuccessPage : System.Web.UI.Page
    {
        public string subDomain = string.Empty;
        public int orderID = 0;
        public string ccToken = string.Empty;
        public string amount = string.Empty;
        public string transactionID = string.Empty;
        public string currency = string.Empty;
        public string email = string.Empty;
        public string language = string.Empty;
        /// <summary>
        /// Read when the page instance is built, so a missing SupportEmail setting throws before
        /// Page_Load runs.
        /// </summary>
        string SenderEmail = ConfigurationManager.AppSettings["SupportEmail"].ToString();

        protected void Page_Load(object sender, EventArgs e)
        {
            // A postback from the back button skips this block, so the order update and mail run
            // once per page load.
            if (!IsPostBack)
            {
                // Get POST variables
                amount = Request.Form["amount"];
                transactionID = Request.Form["transaction_id"];
                string orderNumber = Request.Form["shop_orderid"];
                ccToken = Request.Form["credit_card_token"];
                currency = Request.Form["currency"];
                // A posted shop_orderid marks a payment callback; without it the labels stay
                // unfilled and no order is updated.
                if (orderNumber != null) // Processing call back
                {
                    // The save-card option is shown only when a card token was posted.
                    if (ccToken != null)
                    {
                        chkSave.Visible = true;
                    }
                    // Each of these query parameters must be present, since ToString on a missing
                    // one throws, and int.Parse throws on a non-numeric orderID.
                    language = HttpContext.Current.Request.QueryString["lang"].ToString();
                    email = HttpContext.Current.Request.QueryString["email"].ToString();
                    subDomain = HttpContext.Current.Request.QueryString["domain"].ToString();
                    orderID = int.Parse(HttpContext.Current.Request.QueryString["orderID"].ToString());
                    string languageCode = language;
                    // Maps "da" in any case to the "dk" resource code, so lang=DA looks up texts
                    // with "dk".
                    if (languageCode.ToLower() == "da")
                        languageCode = "dk";

                    lblOrderID.Text = MultiLingualResource.GetText("ET_OrderNumber", languageCode);
                    lblTransText.Text = MultiLingualResource.GetText("ET_TransactionID", languageCode);
                    lblAmtText.Text = MultiLingualResource.GetText("ET_Amount", languageCode);
                    chkSave.Text = MultiLingualResource.GetText("SaveCard", languageCode);
                    btnBack.Text = MultiLingualResource.GetText("Back", languageCode);
                    // The posted values are HTML-encoded because they are echoed into the page.
                    lblOrder.Text = HttpUtility.HtmlEncode(orderNumber);
                    lblAmount.Text = HttpUtility.HtmlEncode(amount);
                    lblTransaction.Text = HttpUtility.HtmlEncode(transactionID);

                    // Convert.ToDecimal returns 0 for a null amount; an empty or null currency
                    // becomes "0", and " 208 " is trimmed to 208.
                    ePay payment = new ePay
                    {
                        ePayAmmount = Convert.ToDecimal(amount),
                        ePayCurrency = Convert.ToInt32(!string.IsNullOrEmpty(currency) ? currency.Trim() : "0"),
                        ePayTxnID = transactionID,
                        ePayDate = DateTime.Today.Date.ToString()
                    };
                    // The card token goes into the record only when the save box is checked.
                    if (chkSave.Checked)
                    {
                        payment.ePayCardNo = ccToken;
                    }
                    payment.deleteShoppingCartItems = true;
                    // The order ID comes from the query string, not from the posted shop_orderid.
                    updateOrder(orderID, payment, email);
                }
            }
        }

        protected void btnBack_Click(object sender, EventArgs e)
        {
            // Page fields are not kept across the postback, so both values are read again here.
            subDomain = HttpContext.Current.Request.QueryString["domain"].ToString();
            orderID = int.Parse(HttpContext.Current.Request.QueryString["orderID"].ToString());
            var domain = ConfigurationManager.AppSettings["domain"].ToString();
            var url = "http://" + subDomain + "." + domain + "/orderSuccess/" + orderID + "/0";
            Uri target;
            // The authority must end with "." plus the configured domain: subDomain "a" passes,
            // while "x.other/" makes the host "x.other", and the redirect is skipped.
            if (!Uri.TryCreate(url, UriKind.Absolute, out target) || !target.Authority.EndsWith("." + domain, StringComparison.OrdinalIgnoreCase))
                return;
            Response.Redirect(url);
        }

        public void updateOrder(int orderID, ePay payment, string emailId)
        {
            string apiResponse = string.Empty;
            // Order IDs of zero or below send no request.
            if (orderID > 0)
            {
                // update paymentState = Payed
                var _apiURL = ConfigurationManager.AppSettings["baseApiUrl"].ToString() + "/api/en/orders/" + orderID;
                HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(_apiURL);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // POST: Using strings - create HTTP Content
                var myContent = Newtonsoft.Json.JsonConvert.SerializeObject(payment);
                HttpRequestMessage request = new HttpRequestMessage();
                request.Content = new StringContent(myContent, System.Text.Encoding.UTF8, "application/json");
                // Blocks on the result; the base address, which already holds the order ID, is the
                // PUT target.
                HttpResponseMessage result = client.PutAsync(client.BaseAddress, request.Content).Result;
                if (result.IsSuccessStatusCode)
                {
                    // Mail is sent only after the order update succeeds; on failure the reason
                    // phrase is kept only in a local variable.
                    SendMail(orderID, emailId);
                }
                else
                {
                    apiResponse = result.ReasonPhrase;
                }
            }
        }
        public void SendMail(int orderID, string emailID)
        {
            var apiResponse =  string.Empty;
            // languageCode takes the raw lang value from Page_Load, not the "dk"-mapped code used
            // for the labels.
            var autoGennedMail = new Models.AutoGeneratedMails()
            {
                Subject = "OrderedEmail",
                SenderAddress = this.SenderEmail,
                OrderID = orderID,
                ReceiverAddress = emailID,
                languageCode = language
            };

            // The checkOrderHandlingMethod flag is sent as a query parameter on the mail request.
            var _apiEmailURL = ConfigurationManager.AppSettings["baseApiUrl"].ToString() + "/api/en/autoGeneratedEmails?checkOrderHandlingMethod=true";
            HttpClient client = new HttpClient();
            client.BaseAddress = new Uri(_apiEmailURL);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            var myContent = Newtonsoft.Json.JsonConvert.SerializeObject(autoGennedMail);
            HttpRequestMessage request = new HttpRequestMessage();
            request.Content = new StringContent(myContent, System.Text.Encoding.UTF8, "application/json");
            HttpResponseMessage result = client.PostAsync(client.BaseAddress, request.Content).Result;

            if (result.IsSuccessStatusCode)
            {
            }
            else
            {
                apiResponse = result.ReasonPhrase;
            }
        }
    }
}
