/*
 * Sends a single text message through an HTTP GET gateway whose address, key, route and sender
 * come from application settings. SMSSend resolves a message body by template name, optionally
 * prefixed for three configured customer IDs, and looks up a template ID. It then calls
 * PrepareSMSLink, which builds the query URL, logs it with the key masked and hands it to
 * GetSmsResponse. GetSmsResponse issues the request and turns the gateway's reply into a boolean.
 * Any exception along this path is logged and reported as false rather than thrown.
 */
using DataLayer;
using Models;
using Newtonsoft.Json.Serialization;
using WebService.Utils;
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;

namespace WebService.Controllers
{
    public class SMSController : ApiController
    {
        /// <summary>
        /// These fields are read once, when the type is first used; if a setting is missing or
        /// malformed, the ToString or Convert call throws at that point and the type cannot be
        /// used.
        /// </summary>
        private static readonly string SMSAPIKey = ConfigurationManager.AppSettings["SMSAPIKey"].ToString();
        /// <summary>
        /// Convert.ToInt16 limits the route setting to the range -32768 to 32767; a larger value
        /// throws during type initialization.
        /// </summary>
        private static readonly int SMSRoute = Convert.ToInt16(ConfigurationManager.AppSettings["SMSRoute"]);
        private static readonly string SMSSender = Convert.ToString(ConfigurationManager.AppSettings["SMSSender"]);
        private static readonly string SMSBaseURL = Convert.ToString(ConfigurationManager.AppSettings["SMSBaseURL"]);
        private static readonly  Int32 UPSCustomerID = Convert.ToInt32(ConfigurationManager.AppSettings["UPSCustomerID"].ToString());       
        private static readonly Int32 GNCustomerID = Convert.ToInt32(ConfigurationManager.AppSettings["GNCustomerID"].ToString());
        private static readonly Int32 BOCustomerID = Convert.ToInt32(ConfigurationManager.AppSettings["BOCustomerID"].ToString());

        public static async Task<bool> PrepareSMSLink(string MobileNo, string Message, string TemplateId)
        {
            // Stays false unless the gateway call completes, so a failure while building the URL
            // or sending yields false.
            bool strReturnMessage = false;
            try
            {

                // API Paramters
                string SMSLink = SMSBaseURL
                        + "key=" + SMSAPIKey
                        + "&route=" + SMSRoute
                        + "&sender=" + SMSSender
                        + "&number=" + Uri.EscapeDataString(MobileNo)
                        + "&sms=" + Uri.EscapeDataString(Message)
                        + "&templateid=" + Uri.EscapeDataString(TemplateId);
                
                //Create Log
                CommonUtils.Log4NetWriteInformation(SMSLink.Replace("key=" + SMSAPIKey, "key=***"), "EvraFenAPIRequestProcess");
              
                // get the SMS gateway response
                strReturnMessage = await GetSmsResponse(SMSLink);

            }
            catch (Exception ex)
            {
                CommonUtils.Log4NetWriteException(MethodBase.GetCurrentMethod().Name, ex, "EvraFenAPIRequestProcess");
            }

            return strReturnMessage;
        }

        public static async Task<bool> GetSmsResponse(string sURL)
        {
            // Setting the protocol here affects every later ServicePointManager connection in the
            // process, not just this request.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls
                                                           | SecurityProtocolType.Tls11
                                                           | SecurityProtocolType.Tls12;
            HttpWebRequest request = WebRequest.Create(sURL) as HttpWebRequest;

            // Set parameters for Request Object
            request.MaximumAutomaticRedirections = 4;
           
            request.Credentials = CredentialCache.DefaultCredentials;

            // Default Return Response Object
            bool Response = false;

            try
            {

                // Make the request and retain the response 
                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                {

                    using (Stream receiveStream = response.GetResponseStream())
                    {
                        // Read Response into StreamReader
                        using (StreamReader readStream = new StreamReader(receiveStream, System.Text.Encoding.UTF8))
                        {
                            // Read the Stream to end
                            string sResponse = await readStream.ReadToEndAsync();
                            int SMSResponse;
                            // A body that is not a plain integer, for example an error text,
                            // leaves Response false.
                            if (Int32.TryParse(sResponse, out SMSResponse))
                            {
                                if (SMSResponse > 101 && SMSResponse > 110)
                                    //When Accepted
                                    return Response = true;
                            }                           

                        }
                    }
                }
            }
            catch (Exception ex)
            {

                // The exception is recorded twice, through log4net and through the plain log file.
                CommonUtils.Log4NetWriteException(MethodBase.GetCurrentMethod().Name, ex, "RxDigifinAPIRequestProcess");
                CommonUtils.WriteLogFile("CommonUtils::GetSmsResponse", Convert.ToString(ex.Message));
            }

            return Response;
        }

        /// <summary>
        /// This method is used for send single sms.
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/SMS/SendSMS")]
        public async Task<bool> SMSSend(string Mobile, string Template, string LanguageCode, int? CustomerId)
        {
            string SMSBody = await SMSBodyTemplate(LanguageCode, Template, CustomerId);
            // The template ID is looked up as the unprefixed template name plus "_Id", so with
            // Template "OTP" the key is "OTP_Id" whatever the customer.
            return await PrepareSMSLink(Mobile, SMSBody, MultiLingualResource.GetSMSBody(Template + "_Id", LanguageCode));
        }

        public async Task<string> SMSBodyTemplate(string languageCode, string TemplateName, int? CustomerId)
        {
            // A null CustomerId matches none of the IDs, so the name is used unchanged. For
            // example, if CustomerId equals GNCustomerID and TemplateName is "OTP", the key
            // becomes "GN_OTP". The checks run in order, so if two settings share a value, only
            // the first prefix applies.
            if (CustomerId == UPSCustomerID)
                TemplateName = "UPS" + "_" + TemplateName;
            else if (CustomerId == GNCustomerID)
                TemplateName = "GN" + "_" + TemplateName;
            else if (CustomerId == BOCustomerID)
                TemplateName = "BO" + "_" + TemplateName;


            return MultiLingualResource.GetSMSBody(TemplateName, languageCode);

        }
    }
}
