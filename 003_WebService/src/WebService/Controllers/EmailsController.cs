/*
 * Serves Web API actions over stored messages: folder listings, reading and updating one email,
 * bulk actions and moves, sending HTML mail through Amazon SES, and rendering one email as a PDF.
 * Each listing action asks ApplyPaging for a paging object and passes its page size and index to a
 * new Emails data-layer object. It then fills that object with the returned rows, plus totals
 * taken from the first row. Extra filters such as includeChildCustomers, customerID, isUnread and
 * setAsReadByUser come from the query string through HttpContext.Current. The print action chains
 * GetEmail, a customer lookup, a downloaded HTML template, placeholder replacement and EvoPdf
 * conversion, and returns the PDF as Base64 text.
 */
using Amazon.SimpleEmail;
using Amazon.SimpleEmail.Model;
using DataLayer;
using Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using EvoPdf;
using System.Web.Script.Serialization;
using System.Drawing;

namespace WebService.Controllers
{
    /// <summary>
    /// Controller over Email records; paging comes from BaseController&lt;Email&gt;.ApplyPaging,
    /// and every data access creates its own Emails instance per call, so no data-layer state is
    /// shared between actions.
    /// </summary>
    public class EmailsController : BaseController<Email>
    {
        public EmailsController()
        {

        }
        /// <summary>
        /// Lists every email of one user for one customer, one page at a time; a user_id of 0 skips
        /// the query and yields an empty page with a total of 0.
        /// </summary>
        public BasePagingClass<Email> GetAllEmails(int user_id, int customerId)
        {
            var strPagingType = "Emails";

            BasePagingClass<Email> pagingClass = ApplyPaging(strPagingType);

            List<Email> emails = new List<Email>();

            if (user_id != 0)
            {
                Emails bi = new Emails();
               emails = bi.getAllUserEmails(user_id, customerId, pagingClass.PageSize, pagingClass.PageIndex);
            }

            // The total is read from the first row, so the query must repeat the overall count on
            // its rows; e.g. page size 10 with 37 matches returns 10 rows each carrying 37, giving
            // TotalItemsCount 37. A null count becomes 0, and a null list is passed through as
            // ItemsCollection.
            if (emails == null || emails.Count == 0)
            {
                pagingClass.TotalItemsCount = 0;
                pagingClass.ItemsCollection = emails;
            }
            else
            {
                pagingClass.TotalItemsCount = emails[0].TotalItemsCount ?? 0;
                pagingClass.ItemsCollection = emails;
            }

            return pagingClass;

        }

        /// <summary>
        /// Role-based variant of GetAllEmails: rows are selected by role_code instead of a user,
        /// and an empty role_code skips the query.
        /// </summary>
        public BasePagingClass<Email> GetAllEmailsFilter(string role_code, int customerId)
        {
            var strPagingType = "Emails";

            BasePagingClass<Email> pagingClass = ApplyPaging(strPagingType);
            List<Email> emails = new List<Email>();

            // Only the text "true" in any letter case turns the child-customer option on; a
            // missing value or anything else such as "1" or "yes" leaves it false.
            bool includeChildCustomers = (HttpContext.Current.Request.QueryString["includeChildCustomers"] != null && HttpContext.Current.Request.QueryString["includeChildCustomers"].ToString().ToLower() == "true");

            if (role_code != "")
            {
                Emails bi = new Emails();
                emails = bi.getAllUserEmailsFilter(role_code, customerId, pagingClass.PageSize, pagingClass.PageIndex, includeChildCustomers);
            }

            if (emails == null || emails.Count == 0)
            {
                pagingClass.TotalItemsCount = 0;
                pagingClass.ItemsCollection = emails;
            }
            else
            {
                pagingClass.TotalItemsCount = emails[0].TotalItemsCount ?? 0;
                pagingClass.ItemsCollection = emails;
            }

            return pagingClass;

        }

        /// <summary>
        /// Sent folder for one user and customer. The sent flag is a bool, so the test below holds
        /// for either value and only user_id decides whether the query runs.
        /// </summary>
        public BasePagingClass<Email> GetSentEmails(int user_id, int customerId, bool sent)
        {
            var strPagingType = "Emails";

            BasePagingClass<Email> pagingClass = ApplyPaging(strPagingType);

            List<Email> emails = new List<Email>();

            if (user_id != 0 && (sent == true || sent == false))
            {
                Emails bi = new Emails();
                emails = bi.getSentEmails(user_id, customerId, pagingClass.PageSize, pagingClass.PageIndex);
            }

            if (emails == null || emails.Count == 0)
            {
                pagingClass.TotalItemsCount = 0;
                pagingClass.ItemsCollection = emails;
            }
            else
            {
                pagingClass.TotalItemsCount = emails[0].TotalItemsCount ?? 0;
                pagingClass.ItemsCollection = emails;
            }

            return pagingClass;
        }
        /// <summary>
        /// Sent folder selected by role_code, with the same includeChildCustomers query-string rule
        /// as the other filter actions.
        /// </summary>
        public BasePagingClass<Email> GetSentEmailsFilter(string role_code, int customerId, bool sent)
        {
            var strPagingType = "Emails";

            BasePagingClass<Email> pagingClass = ApplyPaging(strPagingType);

            List<Email> emails = new List<Email>();

            bool includeChildCustomers = (HttpContext.Current.Request.QueryString["includeChildCustomers"] != null && HttpContext.Current.Request.QueryString["includeChildCustomers"].ToString().ToLower() == "true");

            if (role_code != "" && (sent == true || sent == false))
            {
                Emails bi = new Emails();
                emails = bi.getSentEmailsFilter(role_code, customerId, pagingClass.PageSize, pagingClass.PageIndex, includeChildCustomers);
            }

            if (emails == null || emails.Count == 0)
            {
                pagingClass.TotalItemsCount = 0;
                pagingClass.ItemsCollection = emails;
            }
            else
            {
                pagingClass.TotalItemsCount = emails[0].TotalItemsCount ?? 0;
                pagingClass.ItemsCollection = emails;
            }

            return pagingClass;
        }

        /// <summary>
        /// Inbox page for one user; unlike most listings it also copies the unread count from the
        /// first row, or 0 when nothing comes back.
        /// </summary>
        public BasePagingClass<Email> GetInboxEmails(int user_id, int customerId, bool inbox)
        {
            var strPagingType = "Emails";

            BasePagingClass<Email> pagingClass = ApplyPaging(strPagingType);

            List<Email> emails = new List<Email>();

            if (user_id != 0 && (inbox == true || inbox == false))
            {
                Emails bi = new Emails();
                emails = bi.getInboxEmails(user_id, customerId, pagingClass.PageSize, pagingClass.PageIndex);
            }

            if (emails == null || emails.Count == 0)
            {
                pagingClass.TotalItemsCount = 0;
                pagingClass.NumberOfUnreadEmails = 0;
                pagingClass.ItemsCollection = emails;
            }
            else
            {
                pagingClass.TotalItemsCount = emails[0].TotalItemsCount ?? 0;
                pagingClass.NumberOfUnreadEmails = emails[0].NumberOfUnreadEmails != null ? emails[0].NumberOfUnreadEmails : 0;
                pagingClass.ItemsCollection = emails;
            }

            return pagingClass;
        }
        /// <summary>
        /// Returns only the inbox counters. There is no user_id guard here, so the data layer is
        /// called even for 0. ItemsCollection is not assigned in this action, so it keeps whatever
        /// ApplyPaging put there.
        /// </summary>
        public BasePagingClass<Email> GetInboxEmailsCounts(int user_id, int customerId, bool isUnreadEmailCount)
        {
            var strPagingType = "Emails";

            BasePagingClass<Email> pagingClass = ApplyPaging(strPagingType);

            List<Email> emails = new List<Email>();           
                Emails bi = new Emails();
            emails = bi.getInboxEmails(user_id, customerId, pagingClass.PageSize, pagingClass.PageIndex);          
          
            if (emails == null || emails.Count == 0)
            {
                pagingClass.TotalItemsCount = 0;
                pagingClass.NumberOfUnreadEmails = 0;                
            }
            else
            {
                pagingClass.TotalItemsCount = emails[0].TotalItemsCount ?? 0;
                pagingClass.NumberOfUnreadEmails = emails[0].NumberOfUnreadEmails != null ? emails[0].NumberOfUnreadEmails : 0;
            }

            return pagingClass;
        }
        /// <summary>
        /// Role-based inbox page, carrying both the total and the unread count from the first
        /// returned row.
        /// </summary>
        public BasePagingClass<Email> GetInboxEmailsFilter(string role_code, int customerId, bool inbox)
        {
            var strPagingType = "Emails";

            BasePagingClass<Email> pagingClass = ApplyPaging(strPagingType);

            List<Email> emails = new List<Email>();

            bool includeChildCustomers = (HttpContext.Current.Request.QueryString["includeChildCustomers"] != null && HttpContext.Current.Request.QueryString["includeChildCustomers"].ToString().ToLower() == "true");

            if (role_code != "" && (inbox == true || inbox == false))
            {
                Emails bi = new Emails();
                emails = bi.getInboxEmailsFilter(role_code, customerId, pagingClass.PageSize, pagingClass.PageIndex, includeChildCustomers);
            }

            if (emails == null || emails.Count == 0)
            {
                pagingClass.TotalItemsCount = 0;
                pagingClass.NumberOfUnreadEmails = 0;
                pagingClass.ItemsCollection = emails;
            }
            else
            {
                pagingClass.TotalItemsCount = emails[0].TotalItemsCount ?? 0;
                pagingClass.NumberOfUnreadEmails = emails[0].NumberOfUnreadEmails != null ? emails[0].NumberOfUnreadEmails : 0;
                pagingClass.ItemsCollection = emails;
            }

            return pagingClass;
        }

        /// <summary>
        /// Role-based listing whose folder or kind is chosen by emailType; that string is passed to
        /// the data layer unchanged and is not validated here.
        /// </summary>
        public BasePagingClass<Email> GetGenericEmailsFilter(string role_code, int customerId, string emailType)
        {
            var strPagingType = "Emails";

            BasePagingClass<Email> pagingClass = ApplyPaging(strPagingType);

            List<Email> emails = new List<Email>();

            bool includeChildCustomers = (HttpContext.Current.Request.QueryString["includeChildCustomers"] != null && HttpContext.Current.Request.QueryString["includeChildCustomers"].ToString().ToLower() == "true");

            if (role_code != "")
            {
                Emails bi = new Emails();
                emails = bi.getGenericEmailsFilter(role_code, customerId, pagingClass.PageSize, pagingClass.PageIndex, includeChildCustomers, emailType);
            }

            if (emails == null || emails.Count == 0)
            {
                pagingClass.TotalItemsCount = 0;
                pagingClass.NumberOfUnreadEmails = 0;
                pagingClass.ItemsCollection = emails;
            }
            else
            {
                pagingClass.TotalItemsCount = emails[0].TotalItemsCount ?? 0;
                pagingClass.NumberOfUnreadEmails = emails[0].NumberOfUnreadEmails != null ? emails[0].NumberOfUnreadEmails : 0;
                pagingClass.ItemsCollection = emails;
            }

            return pagingClass;
        }

        /// <summary>
        /// Drafts page for one user and customer; the drafts flag does not change the query, only
        /// user_id gates it.
        /// </summary>
        public BasePagingClass<Email> GetDraftsEmails(int user_id, int customerId, bool drafts)
        {
            var strPagingType = "Emails";

            BasePagingClass<Email> pagingClass = ApplyPaging(strPagingType);

            List<Email> emails = new List<Email>();

            if (user_id != 0 && (drafts == true || drafts == false))
            {
                Emails bi = new Emails();
                emails = bi.getDraftsEmails(user_id, customerId, pagingClass.PageSize, pagingClass.PageIndex);
            }

            if (emails == null || emails.Count == 0)
            {
                pagingClass.TotalItemsCount = 0;
                pagingClass.ItemsCollection = emails;
            }
            else
            {
                pagingClass.TotalItemsCount = emails[0].TotalItemsCount ?? 0;
                pagingClass.ItemsCollection = emails;
            }

            return pagingClass;
        }
        /// <summary>
        /// Page of emails related to one email, scoped to a customer; an email_id of 0 returns an
        /// empty page.
        /// </summary>
        public BasePagingClass<Email> GetRelatedEmails(int email_id, bool related, int customerId)
        {
            var strPagingType = "Emails";

            BasePagingClass<Email> pagingClass = ApplyPaging(strPagingType);
            List<Email> emails = new List<Email>();

            if (email_id != 0 && (related == true || related == false))
            {
                Emails bi = new Emails();

                emails = bi.getRelatedEmails(email_id, customerId, pagingClass.PageSize, pagingClass.PageIndex);
            }

            if (emails == null || emails.Count == 0)
            {
                pagingClass.TotalItemsCount = 0;
                pagingClass.ItemsCollection = emails;
            }
            else
            {
                pagingClass.TotalItemsCount = emails[0].TotalItemsCount ?? 0;
                pagingClass.ItemsCollection = emails;
            }

            return pagingClass;

        }
        /// <summary>
        /// Page of the thread rooted at originalEmail_id; no customer scope is passed to the data
        /// layer for this listing.
        /// </summary>
        public BasePagingClass<Email> GetConversationEmails(int originalEmail_id, bool conversation)
        {
            var strPagingType = "Emails";

            BasePagingClass<Email> pagingClass = ApplyPaging(strPagingType);

            List<Email> emails = new List<Email>();

            if (originalEmail_id != 0 && (conversation == true || conversation == false))
            {
                Emails bi = new Emails();
                emails = bi.getConversationEmails(originalEmail_id, pagingClass.PageSize, pagingClass.PageIndex);
            }

            if (emails == null || emails.Count == 0)
            {
                pagingClass.TotalItemsCount = 0;
                pagingClass.ItemsCollection = emails;
            }
            else
            {
                pagingClass.TotalItemsCount = emails[0].TotalItemsCount ?? 0;
                pagingClass.ItemsCollection = emails;
            }

            return pagingClass;

        }
        /// <summary>
        /// Important-flagged emails of one user, paged the same way as the other folders.
        /// </summary>
        public BasePagingClass<Email> GetImportantEmails(int user_id, int customerId, bool important)
        {
            var strPagingType = "Emails";

            BasePagingClass<Email> pagingClass = ApplyPaging(strPagingType);

            List<Email> emails = new List<Email>();

            if (user_id != 0 && (important == true || important == false))
            {
                Emails bi = new Emails();
                emails = bi.getImportantEmails(user_id, customerId, pagingClass.PageSize, pagingClass.PageIndex);
            }

            if (emails == null || emails.Count == 0)
            {
                pagingClass.TotalItemsCount = 0;
                pagingClass.ItemsCollection = emails;
            }
            else
            {
                pagingClass.TotalItemsCount = emails[0].TotalItemsCount ?? 0;
                pagingClass.ItemsCollection = emails;
            }

            return pagingClass;
        }
        /// <summary>
        /// Trash folder of one user for one customer, paged like the other folders.
        /// </summary>
        public BasePagingClass<Email> GetTrashEmails(int user_id, int customerId, bool trash)
        {
            var strPagingType = "Emails";

            BasePagingClass<Email> pagingClass = ApplyPaging(strPagingType);

            List<Email> emails = new List<Email>();

            if (user_id != 0 && (trash == true || trash == false))
            {
                Emails bi = new Emails();
                emails = bi.getTrashEmails(user_id, customerId, pagingClass.PageSize, pagingClass.PageIndex);
            }

            if (emails == null || emails.Count == 0)
            {
                pagingClass.TotalItemsCount = 0;
                pagingClass.ItemsCollection = emails;
            }
            else
            {
                pagingClass.TotalItemsCount = emails[0].TotalItemsCount ?? 0;
                pagingClass.ItemsCollection = emails;
            }

            return pagingClass;
        }

        /// <summary>
        /// Loads one email and, when the query string has setAsReadByUser=true, lets the data layer
        /// mark it read in the same call. For email_id 0 the query is skipped and a new, empty
        /// Email is returned instead of a 404. A null result for a real id raises a 404 response.
        /// </summary>
        public Email GetEmail(int email_id)
        {
            bool setAsReadByUser = (HttpContext.Current.Request.QueryString["setAsReadByUser"] != null && HttpContext.Current.Request.QueryString["setAsReadByUser"].ToString().ToLower() == "true");
            Email email = new Email();
            if (email_id != 0)
            {
                Emails bi = new Emails();
                email = bi.getEmail(email_id, setAsReadByUser);
            }
            if (email == null)
            {
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Email not found."));
            }

            return email;
        }
        /// <summary>
        /// Updates an existing email; a null body or a missing EmailID is rejected with a 404
        /// response before the data layer is reached, so new records cannot be created here.
        /// </summary>
        public bool? PutEmail(Email email)
        {
            if (email == null)
            {
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Email is empty."));
            }

            if (email.EmailID == null)
            {
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "EmailID is empty."));
            }

            Emails bi = new Emails();
            bool status = bi.updateEmail(email);
            return status;

        }

        /// <summary>
        /// Deletes by id and returns the data layer's success flag; no existence check or error
        /// response is produced here.
        /// </summary>
        public bool DeleteEmail(int id)
        {
            Emails bi = new Emails();
            bool status = bi.deleteEmail(id);
            return status;
        }

        /// <summary>
        /// Counts emails for a user and user type in the NEW or OLD state; status is matched
        /// case-insensitively and passed on upper-cased, e.g. "new" becomes "NEW". A null status
        /// throws before the check, and any other value gets a 404 response.
        /// </summary>
        public int? GetEmailsNo(int user_id, string user_type, string status)
        {
            if (status.ToUpper() != "NEW" && status.ToUpper() != "OLD")
            {
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Claim status is not correct."));
            }

            Emails bi = new Emails();
            int? nb = bi.getEmailsNo(user_id, user_type, status.ToUpper());
            return nb;
        }

        /// <summary>
        /// Unread counter; a customerID that is missing or not an integer leaves the scope null
        /// rather than failing the request.
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/unreadmessages")]
        public UnreadMessages GetNumberOfUnreadMessages()
        {
            int? customerID = null;
            int intOutParam;
            if (HttpContext.Current.Request.QueryString["customerID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out intOutParam))
            {
                customerID = intOutParam;
            }
            bool? includeChildCustomers = Utils.QueryStringHelper.GetBool(HttpContext.Current, "includeChildCustomers");
            Emails bi = new Emails();
            return bi.getNumberOfUnreadMessages(customerID, includeChildCustomers);
        }
        /// <summary>
        /// Sets the read state of one email, optionally within a customer; isUnread comes from the
        /// query string and is passed on as a nullable value.
        /// </summary>
        [HttpPut]
        [Route("api/{language_id}/emails_setasread/{email_id}")]
        public bool UpdateEmailSetAsRead(int email_id)
        {
            int? customerID = null;
            int intOutParam;
            if (HttpContext.Current.Request.QueryString["customerID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out intOutParam))
            {
                customerID = intOutParam;
            }
            bool? isUnread = Utils.QueryStringHelper.GetBool(HttpContext.Current, "isUnread");
            Emails bi = new Emails();
            return bi.updateEmailSetAsRead(email_id, customerID , isUnread);

        }
        /// <summary>
        /// Per-user read-state toggle; unlike the action above it takes no customer scope.
        /// </summary>
        [HttpPut]
        [Route("api/{language_id}/emails_setasreadbyuser/{email_id}")]
        public bool UpdateEmailSetAsReadByUser(int email_id)
        {
            bool? isUnread = Utils.QueryStringHelper.GetBool(HttpContext.Current, "isUnread");
            Emails bi = new Emails();
            return bi.updateEmailSetAsReadByUser(email_id,  isUnread);
        }
        /// <summary>
        /// Applies one action to a set of emails. ActionType is checked case-insensitively against
        /// four names, but eb is passed on with its text unchanged. A null eb or ActionType throws
        /// before the check.
        /// </summary>
        [HttpPost]
        [Route("api/{language_id}/emails/bulkactions")]
        public bool BulkActions(EmailBulk eb)
        {
            int? customerID = null;
            int intOutParam;
            if (HttpContext.Current.Request.QueryString["customerID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out intOutParam))
            {
                customerID = intOutParam;
            }
            List<string> list = new List<string>
                {
                   "TRASH",
                   "DELETE",
                   "IMPORTANT",
                   "DRAFT"
                };

            if (!list.Contains(eb.ActionType.ToUpper())) throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "ActionType can only be TRASH or DELETE or IMPORTANT or DRAFT"));


            Emails bi = new Emails();
            return bi.bulkActions(eb, customerID);
        }
        /// <summary>
        /// Moves emails as described by the MoveEmail body; validation is left to the data layer.
        /// </summary>
        [HttpPost]
        [Route("api/{language_id}/emails/MoveEmail")]
        public bool MoveEmail(MoveEmail em)
        {
            Emails bi = new Emails();
            return bi.MoveEmail(em);
        }

         /// <summary>
         /// Sends one HTML message to a single recipient through Amazon SES in the US East 1
         /// region. The client is created and disposed on every call. There is no plain-text part.
         /// </summary>
         public void SendHtmlEmail(string senderAddress, string receiverAddress,
         string subject, string body)
         {
             using (AmazonSimpleEmailServiceClient client =
             new AmazonSimpleEmailServiceClient(Amazon.RegionEndpoint.USEast1))
             {
                SendEmailRequest sendRequest = new SendEmailRequest
                {
                     Source = senderAddress,
                     Destination = new Destination
                     {
                         ToAddresses = new List<string> { receiverAddress }
                     },
                    Message = new Message
                     {
                         Subject = new Content(subject),
                        Body = new Body
                         {
                             Html = new Content(body)
                         }
                     }
                };
                // Only MessageRejectedException is caught, so a rejected message ends quietly; any
                // other SES or network exception reaches the caller.
                try
                {                       
                       SendEmailResponse response = client.SendEmail(sendRequest);                      

                }
                 catch (MessageRejectedException ex)
                 {           
                       string logError= ex.Message;
                 }
            }
        }
        /// <summary>
        /// These settings are read when each controller instance is constructed; a missing key
        /// makes ToString throw, so every action of this controller then fails, not just printing.
        /// </summary>
        private string SenderEmail = ConfigurationManager.AppSettings["SupportEmail"].ToString();
        string baseUrl = ConfigurationManager.AppSettings["baseApiUrl"].ToString();
        string InvoiceTemplatePath = ConfigurationManager.AppSettings["InvoiceTemplateUrl"].ToString();
        string LicenseKey = ConfigurationManager.AppSettings["EvoLicenseKey"].ToString();
        /// <summary>
        /// Renders one email as a PDF and returns it as Base64 text, or an empty string when
        /// email_id is not positive or conversion fails. The route's language_id selects the label
        /// texts. GetEmail may throw a 404 response before any PDF work starts.
        /// </summary>
        [HttpPost]
		[Route("api/{language_id}/printemail/{email_id}")]
		public string GetEmailforPrint(int email_id)
        {
			Utils.CommonUtils.Log4NetWriteRequestLog("GET", "GetEmailforPrint for EmailID: " + email_id, "printemail", null, Utils.Log4NetInstance.Processes.EvraFenAPIRequestProcess);
            string language_id = this.RequestContext.RouteData.Values["language_id"] as string;
            String PDFFile = string.Empty;
            Byte[] PDF= null;       
         
            if (email_id > 0)
            {
                // Goes through the GetEmail action, so a setAsReadByUser=true query string also
                // marks the email read as a side effect of printing.
                Models.Email email = GetEmail(email_id);

                if (email != null)
                {
                    
                    Models.Customer customer = null;                    
                        // The customer's logo URL and address fill the page header; the customer
                        // is looked up by the email's CustomerID in the route language.
                        customer = new Customers()  .getCustomer(email.CustomerID, language_id, false, true);                   
             
                    string InvoiceHtmlTemp = "MessageCenter.html";

                    string htmlToString = string.Empty;
                    // The template is fetched over HTTP from the API's base URL plus the template
                    // folder, e.g. baseApiUrl + InvoiceTemplateUrl + "/MessageCenter.html". A
                    // failed download throws from this action, since it sits outside the try
                    // block.
                    string UrlLink = baseUrl + InvoiceTemplatePath + "/" + InvoiceHtmlTemp;
                    using (WebClient webClient = new WebClient())
                    {
                        using (Stream stream = webClient.OpenRead(UrlLink))
                        {
                            using (StreamReader reader = new StreamReader(stream))
                            {

                                htmlToString = reader.ReadToEnd();
                            }
                        }
                    }

                // The fixed logo is read from disk and embedded as Base64, so the converter needs
                // no file access for it; the customer logo is inserted as its URL.
                string path = ConfigurationManager.AppSettings["FilesPhysicalPath40"] + "EvraFenLogo.png";
                string imagetobase64= ImageToBase64(path);
                string imgCustomerLogo = customer.ImageURL;

                // Label placeholders are replaced with translated texts first. Replace is
                // case-sensitive, so "{SubjectLabel}" and "{subject}" are distinct slots.
                htmlToString = htmlToString.Replace("{Title}", Utils.MultiLingualResource.GetText("ET_MessageCenter", language_id));
                htmlToString = htmlToString.Replace("{PoweredBy}", Utils.MultiLingualResource.GetText("ET_PoweredBy", language_id));
                htmlToString = htmlToString.Replace("{WebShopDetailsLabel}", Utils.MultiLingualResource.GetText("ET_WebshopDetails", language_id));
                htmlToString = htmlToString.Replace("{SubjectLabel}", Utils.MultiLingualResource.GetText("ET_Subject", language_id));
                htmlToString = htmlToString.Replace("{FromLabel}", Utils.MultiLingualResource.GetText("ET_From", language_id));
                htmlToString = htmlToString.Replace("{ToLabel}", Utils.MultiLingualResource.GetText("ET_To", language_id));
                htmlToString = htmlToString.Replace("{DateLabel}", Utils.MultiLingualResource.GetText("ET_Date", language_id));

                htmlToString = htmlToString.Replace("{logo}", imagetobase64);
                htmlToString = htmlToString.Replace("{CustomerLogo}", imgCustomerLogo);
               

                htmlToString = htmlToString.Replace("{CustomerAddress}", Convert.ToString(customer.Address));
                htmlToString = htmlToString.Replace("{CustomerCity}", Convert.ToString(customer.City));
                htmlToString = htmlToString.Replace("{CustomerPostalCode}", Convert.ToString(customer.ZipCode));
                htmlToString = htmlToString.Replace("{CustomerCountryName}", Convert.ToString(customer.Country));

                // Email fields go in last. Because {body} is inserted before {date} is replaced, a
                // literal "{date}" inside the message body would also be replaced.
                htmlToString = htmlToString.Replace("{subject}", Convert.ToString(email.Subject));
                htmlToString = htmlToString.Replace("{from}", Convert.ToString(email.SenderName));               
                htmlToString = htmlToString.Replace("{to}", Convert.ToString(email.ReceiverName));
                htmlToString = htmlToString.Replace("{body}", Convert.ToString(email.Body));
                // The sending time is turned into text and parsed back, then printed as two-digit
                // day, two-digit month and four-digit year joined by hyphens.
                DateTime sendingdate = DateTime.Parse(email.SendingTime.ToString());
                string CreatedDate = sendingdate.ToString("dd-MM-yyyy");
                htmlToString = htmlToString.Replace("{date}", CreatedDate);



                    // Only the conversion is guarded; a failure is logged and PDF stays null,
                    // which leads to the empty-string result below.
                    try
                    {
                        HtmlToPdfConverter htmlConverter = new HtmlToPdfConverter();
                        htmlConverter.LicenseKey = LicenseKey;
                        // The second argument is the base URL used to resolve relative links;
                        // empty here, so the template's resources must use absolute URLs or inline
                        // data.
                        PDF = htmlConverter.ConvertHtml(htmlToString, "");
                    }
                    catch (Exception ex)
                    {                        
                        Utils.CommonUtils.Log4NetWriteRequestLog("GET", "Error for Generating PDF @ EmailID: " + email_id,"Error", ex, Utils.Log4NetInstance.Processes.EvraFenAPIRequestProcess);
                    }
                }
            }
            else
            {
				Utils.CommonUtils.Log4NetWriteRequestLog("GET", "Error for Print @ EmailID: " + email_id, "EmailID sent is zero", null, Utils.Log4NetInstance.Processes.EvraFenAPIRequestProcess);
            }
            // Empty string, not an error response, marks both the zero-id case and a failed
            // conversion.
            PDFFile = PDF != null ? Convert.ToBase64String(PDF) : string.Empty;
            return PDFFile;
        }
        /// <summary>
        /// Reads an image file and returns its bytes, re-encoded in the image's own format, as
        /// plain Base64 without any data-URI prefix.
        /// </summary>
        public static string ImageToBase64(string strPath)
        {
            string strBase64 = string.Empty;
            try
            {
                string strImagePath = strPath;

                using (System.Drawing.Image image = System.Drawing.Image.FromFile(strImagePath))
                {
                    using (MemoryStream m = new MemoryStream())
                    {
                        // Saving with RawFormat keeps the original encoding, e.g. a PNG file
                        // yields PNG bytes.
                        image.Save(m, image.RawFormat);
                        byte[] imageBytes = m.ToArray();

                        // Convert byte[] to Base64 String
                        strBase64 = Convert.ToBase64String(imageBytes);

                        return strBase64;
                    }
                }
            }
            catch
            {

                // Any failure, such as a missing file or an unreadable image, is replaced by this
                // generic exception without the original as inner exception, and it ends the print
                // request.
                throw new Exception("Converting ImageToBase64 Error for PDF Generation.");
            }
        }

    }
}
