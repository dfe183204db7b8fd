/*
 * Exposes customer data over ASP.NET Web API: paged and unpaged customer lists, lookups by id or
 * name, creation and update, domain checks, subdomain lookups from a Subdomain.xml file in the
 * application directory, webshop status switches, bank details and reward points. Query-string
 * options are read directly through HttpContext.Current rather than bound as parameters. Most data
 * work goes to a new Customers data-layer instance created per call. Validation failures become
 * HttpResponseException with a 400 response carrying a ModelStateDictionary. A successful customer
 * update or reward credit also sends mail through a UsersController created on the spot.
 */
using DataLayer;
using Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Security.Authentication.ExtendedProtection;
using System.Text;
using System.Web;
using System.Web.Http;
using System.Web.Http.ModelBinding;
using System.Xml.Linq;
using WebService.Filters;
using WebService.Utils;
using static System.Net.WebRequestMethods;

namespace WebService.Controllers
{
    /// <summary>
    /// ApplyPaging, used by GetCustomers, comes from the BaseController&lt;Customer&gt; base.
    /// </summary>
    public class CustomersController : BaseController<Customer>
    {
        /// <summary>
        /// Returns one page of customers together with a total count. The page size and index come
        /// from ApplyPaging, and the filters come from the query string and the route's
        /// language_id.
        /// </summary>
        public BasePagingClass<Customer> GetCustomers()
        {
            string languageId = RequestContext.RouteData.Values["language_id"] as string;

            // Query-string flags are true only when the value equals "true" ignoring case, so
            // "TRUE" counts but "1" or "yes" do not. A missing key gives false.
            bool reqDeleted = HttpContext.Current.Request.QueryString["deleted"] != null && HttpContext.Current.Request.QueryString["deleted"].ToString().ToLower() == "true";

            bool reqTranslations = HttpContext.Current.Request.QueryString["translations"] != null && HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true";

            int? ParentCustomerID = null;

            int TempParentCustomerID;

            // A missing or non-numeric ParentCustomerID leaves the filter null, so "12" gives 12
            // and "abc" gives null.
            if (HttpContext.Current.Request.QueryString["ParentCustomerID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["ParentCustomerID"].ToString(), out TempParentCustomerID))
            {
                ParentCustomerID = TempParentCustomerID;
            }

            bool returnParentCustomer = HttpContext.Current.Request.QueryString["returnParentCustomer"] != null && HttpContext.Current.Request.QueryString["returnParentCustomer"].ToString().ToLower() == "true";

            int? CustomerID = null;
            int TempCustomerID;
            // CustomerID follows the same rule: only a value that parses as an integer sets the
            // filter.
            if (HttpContext.Current.Request.QueryString["CustomerID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["CustomerID"].ToString(), out TempCustomerID))
            {
                CustomerID = TempCustomerID;
            }
            #region Paging
            int? reqPageIndex = null;
            int? reqPageSize = null;

            // Page 1 with a size of 1000 is requested only when both pageSize and pageIndex are
            // absent. If either one is present, both stay null and reach ApplyPaging as null.
            if (HttpContext.Current.Request.QueryString["pageSize"] == null && HttpContext.Current.Request.QueryString["pageIndex"] == null)
            {
                reqPageIndex = 1;
                reqPageSize = 1000;
            }

            // Unlike the flags above, this one is read through QueryStringHelper into a nullable
            // bool rather than parsed inline.
            bool? isOrderbyname = QueryStringHelper.GetBool(HttpContext.Current, "isOrderbyname");
                
            BasePagingClass<Customer> pagedCustomers = ApplyPaging("Customers", reqPageIndex, reqPageSize);
            #endregion

            // The data layer gets the page size and index as settled in pagedCustomers, not the
            // raw query values.
            List<Customer> customers = new Customers().getCustomers(pagedCustomers.PageSize, pagedCustomers.PageIndex, languageId, reqDeleted, reqTranslations, ParentCustomerID, CustomerID, returnParentCustomer, isOrderbyname);

            // An empty result reports a total of 0 and returns the empty list inside the paging
            // wrapper.
            if (customers.Count == 0)
            {
                pagedCustomers.TotalItemsCount = 0;
                pagedCustomers.ItemsCollection = customers;
                return pagedCustomers;
            }
            else
            {

                // The reported total is taken from the first customer's TotalItemsCount rather
                // than from customers.Count, so it can exceed the number of items on the page. A
                // null there becomes 0.
                pagedCustomers.TotalItemsCount = customers[0].TotalItemsCount.HasValue ? customers[0].TotalItemsCount.Value : 0;
                pagedCustomers.ItemsCollection = customers;

                return pagedCustomers;
            }

        }

        /// <summary>
        /// Looks up a customer by numeric id under the route's language_id, honouring the deleted
        /// and translations flags. No language code is passed.
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/customers/{customerID}")]
        public Customer GetCustomer(int customerID)
        {
            string languageId = RequestContext.RouteData.Values["language_id"] as string;

            string LanguageCode = null;

            bool reqDeleted = HttpContext.Current.Request.QueryString["deleted"] != null && HttpContext.Current.Request.QueryString["deleted"].ToString().ToLower() == "true";

            bool reqTranslations = HttpContext.Current.Request.QueryString["translations"] != null && HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true";

            Customer customer = new Customers().getCustomer(customerID, languageId, reqDeleted, reqTranslations, LanguageCode);
            // A missing customer raises a plain Exception rather than an HttpResponseException, so
            // no specific status code is chosen here.
            if (customer == null)
            {
                throw new Exception("Customer doesn't exist.");
            }

            return customer;
        }
        /// <summary>
        /// Looks up a customer by name. languageCode comes from the query string or, if absent,
        /// from GetCustomerLanguage(name), and the optional userLanguageCode and userID are
        /// forwarded.
        /// </summary>
        public Customer GetCustomer(String name)
        {
            String languageCode = null;
            if (HttpContext.Current.Request.QueryString["languageCode"] != null)
            {
                languageCode = HttpContext.Current.Request.QueryString["languageCode"].ToString();
            }

            // The customer's stored language is fetched only when the caller gave no languageCode,
            // which saves a data-layer call otherwise.
            if (languageCode == null)
            {
                languageCode = GetCustomerLanguage(name);
            }

            String UserLanguageCode = null;
            if (HttpContext.Current.Request.QueryString["userLanguageCode"] != null)
            {
                UserLanguageCode = HttpContext.Current.Request.QueryString["userLanguageCode"].ToString();
            }

            int? UserID = null;
            int TempUserID;
            // A userID that is missing or not an integer is forwarded as null.
            if (HttpContext.Current.Request.QueryString["userID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["userID"].ToString(), out TempUserID))
            {
                UserID = TempUserID;
            }

            // The name is lowercased before it is passed as the fifth argument, so "Shop" and
            // "shop" reach the data layer as the same value.
            String LanguageCode = name.ToLower();
            // The id argument is fixed at 0 for this overload, leaving the name as the only
            // customer key passed.
            Int32? customerID = 0;

            bool reqDeleted = HttpContext.Current.Request.QueryString["deleted"] != null && HttpContext.Current.Request.QueryString["deleted"].ToString().ToLower() == "true";

            bool reqTranslations = HttpContext.Current.Request.QueryString["translations"] != null && HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true";

            // languageCode fills the slot that the id overload fills with the route's language_id.
            Customer customer = new Customers().getCustomer(customerID, languageCode, reqDeleted, reqTranslations, LanguageCode, UserLanguageCode, UserID);
            if (customer == null)
            {
                throw new Exception("Customer doesn't exist.");
            }

            return customer;
        }

        /// <summary>
        /// Rejects a customer whose UserGuides hold two entries with the same LanguageID, answering
        /// 400 with the error under the key customer.UserGuides. Otherwise it creates the customer
        /// and returns the data layer's result.
        /// </summary>
        public Int32? CreateCustomer(Customer customer)
        {
            if (customer.UserGuides != null)
            {
                bool isDouble = false;
                // Each guide is compared with every later guide, and the search stops at the first
                // pair found. For LanguageIDs 1, 2, 1 the pair i=0, j=2 matches and isDouble ends
                // true. A null UserGuides skips the check.
                for (int i = 0; i < customer.UserGuides.Count; i++)
                {
                    isDouble = false;
                    for (int j = i + 1; j < customer.UserGuides.Count; j++)
                    {
                        if (customer.UserGuides[j].LanguageID == customer.UserGuides[i].LanguageID)
                        {
                            isDouble = true;
                            break;
                        }
                    }

                    // Breaking here keeps isDouble true; without it, the next pass of the outer
                    // loop would reset it to false.
                    if (isDouble)
                    {
                        break;
                    }
                }

                if (isDouble)
                {
                    ModelStateDictionary modelStateDictionary = new ModelStateDictionary();

                    modelStateDictionary.AddModelError("customer.UserGuides", "Double user guides for same language found in customer.UserGuides");

                    throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, modelStateDictionary));
                }
            }

            return new Customers().createCustomer(customer);
        }
        /// <summary>
        /// Works like CreateCustomer but first requires a non-empty DomainName and ImageName. Each
        /// check throws at once, so only the first missing field is reported, and both use the key
        /// customer.MandatoryFields.
        /// </summary>
        [HttpPost]
        [Route("api/{language_id}/customersWithValidation")]
        public Int32? CreateCustomerWithValidation(Customer customer)
        {
            ModelStateDictionary modelStateDictionary = new ModelStateDictionary();
            if (customer.DomainName == null || customer.DomainName == "")
            {
                modelStateDictionary.AddModelError("customer.MandatoryFields", "Please Enter Domain Name");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, modelStateDictionary));
            }
            if (customer.ImageName == null || customer.ImageName == "")
            {
                modelStateDictionary.AddModelError("customer.MandatoryFields", "Please upload Logo");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, modelStateDictionary));
            }
            // The duplicate-language check matches CreateCustomer's. The dictionary reused here is
            // still empty, because the checks above throw when they fail.
            if (customer.UserGuides != null)
            {
                bool isDouble = false;
                for (int i = 0; i < customer.UserGuides.Count; i++)
                {
                    isDouble = false;
                    for (int j = i + 1; j < customer.UserGuides.Count; j++)
                    {
                        if (customer.UserGuides[j].LanguageID == customer.UserGuides[i].LanguageID)
                        {
                            isDouble = true;
                            break;
                        }
                    }

                    if (isDouble)
                    {
                        break;
                    }
                }

                if (isDouble)
                {
                    modelStateDictionary.AddModelError("customer.UserGuides", "Double user guides for same language found in customer.UserGuides");

                    throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, modelStateDictionary));
                }
            }
            return new Customers().createCustomer(customer);
        }

        /// <summary>
        /// Updates the customer with the given id after a duplicate-language check that ignores
        /// guides marked for deletion. It then mails the contact address when the update reports
        /// success.
        /// </summary>
        [HttpPost]
        [Route("api/{language_id}/customers/{customerID}")]
        public bool UpdateCustomer(int customerID, Customer customer)
        {
            if (customer.UserGuides != null)
            {
                bool isDouble = false;
                for (int i = 0; i < customer.UserGuides.Count; i++)
                {
                    isDouble = false;
                    // Guides whose Action is delete are skipped on both sides of the comparison.
                    // Two guides with LanguageID 3 pass when one is marked delete, and are
                    // rejected when neither is.
                    if (customer.UserGuides[i].Action != ActionOptions.delete)
                    {
                        for (int j = i + 1; j < customer.UserGuides.Count; j++)
                        {
                            if (customer.UserGuides[j].Action != ActionOptions.delete)
                            {
                                if (customer.UserGuides[j].LanguageID == customer.UserGuides[i].LanguageID)
                                {
                                    isDouble = true;
                                    break;
                                }
                            }
                        }
                    }

                    if (isDouble)
                    {
                        break;
                    }
                }

                if (isDouble)
                {
                    ModelStateDictionary modelStateDictionary = new ModelStateDictionary();

                    modelStateDictionary.AddModelError("customer.UserGuides", "Double user guides for same language found in customer.UserGuides");

                    throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, modelStateDictionary));
                }
            }
            bool IsvalueUpdated = new Customers().updateCustomer(customer, customerID);
            // The ChildShopCreate mail goes to ContactEmail in "en" with CompanyName. It is sent
            // only after updateCustomer returns true, so any exception it throws surfaces after
            // the update has already been made.
            if(IsvalueUpdated) new UsersController().SendUserMail("", "", customer.ContactEmail, "", "en", null, "", "", false, false, "ChildShopCreate", false, customer.CompanyName);
            return IsvalueUpdated;
        }
        /// <summary>
        /// Passes the supplier link straight to the data layer and returns its success flag.
        /// </summary>
        [HttpPut]
        [Route("api/{language_id}/customer_supplier")]
        public bool UpdateCustomerSupplier(CustomerSupplier cs)
        {
            return new Customers().updateCustomerSupplier(cs);
        }
        /// <summary>
        /// Deletion is left entirely to the data layer, and its Boolean result is returned
        /// unchanged.
        /// </summary>
        [HttpDelete]
        [Route("api/{language_id}/customers/{id}")]
        public Boolean DeleteCustomer(int id)
        {
            return new Customers().deleteCustomer(id);
        }


        /// <summary>
        /// Asks the data layer whether domain is already in use, forwarding an optional customerID
        /// query value. A missing or non-integer customerID is sent as null.
        /// </summary>
        public Boolean GetDomainExist(string domain)
        {
            Boolean isExist = false;

            int? customerID = null;
            int TempCustomerID;
            if (HttpContext.Current.Request.QueryString["customerID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out TempCustomerID))
            {
                customerID = TempCustomerID;
            }
            isExist = new Customers().isDomainExist(domain, customerID);
            return isExist;
        }


        /// <summary>
        /// Returns customers as a raw DataTable filtered by the optional ParentCustomerID,
        /// userSupplierID and userUndersupplierID query values. Each filter stays null unless its
        /// value parses as an integer.
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/customers/list")]
        public DataTable GetCustomersList()
        {
            int? ParentCustomerID = null;
            int TempParentCustomerID;
            if (HttpContext.Current.Request.QueryString["ParentCustomerID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["ParentCustomerID"].ToString(), out TempParentCustomerID))
            {
                ParentCustomerID = TempParentCustomerID;
            }

            int? userSupplierID = null;
            int TempuserSupplierID;
            if (HttpContext.Current.Request.QueryString["userSupplierID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["userSupplierID"].ToString(), out TempuserSupplierID))
            {
                userSupplierID = TempuserSupplierID;
            }

            int? userUndersupplierID = null;
            int TempuserUndersupplierID;
            if (HttpContext.Current.Request.QueryString["userUndersupplierID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["userUndersupplierID"].ToString(), out TempuserUndersupplierID))
            {
                userUndersupplierID = TempuserUndersupplierID;
            }

            bool returnParentCustomer = HttpContext.Current.Request.QueryString["returnParentCustomer"] != null && HttpContext.Current.Request.QueryString["returnParentCustomer"].ToString().ToLower() == "true";
         
            // Here isOrderbyname is a plain bool, so an absent value means false, unlike the
            // nullable read in GetCustomers.
            bool isOrderbyname = HttpContext.Current.Request.QueryString["isOrderbyname"] != null && HttpContext.Current.Request.QueryString["isOrderbyname"].ToString().ToLower() == "true";


            DataTable customers = new DataTable();
            customers = new Customers().getCustomersList(ParentCustomerID, userSupplierID, userUndersupplierID, returnParentCustomer, isOrderbyname);


            if (customers != null)
            {
                return customers;
            }
            else if (customers.Rows.Count < 0)
            {
                throw new Exception("No Customers exist.");
            }

            return customers;
        }


        /// <summary>
        /// Returns the language code the data layer holds for the named customer.
        /// </summary>
        public string GetCustomerLanguage(String cName)
        {
            var CultureClientSide = "dk";
            var customer = new Customers().getCustomerLanguage(cName);
            CultureClientSide = customer;

            return CultureClientSide;

        }

        /// <summary>
        /// Maps a customer name or a domain to a subdomain listed in Subdomain.xml in the
        /// application's base directory. The file is read from disk on every call.
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/customers/subdomain")]
        public HttpResponseMessage GetSubDomain()
        {
            string customerName = null;

            if (HttpContext.Current.Request.QueryString["customerName"] != null)
            {
                customerName = HttpContext.Current.Request.QueryString["customerName"].ToString();
            }

            string domain = null;

            if (HttpContext.Current.Request.QueryString["domain"] != null)
            {
                domain = HttpContext.Current.Request.QueryString["domain"].ToString();
            }
            XDocument doc = XDocument.Load(AppDomain.CurrentDomain.BaseDirectory + "/Subdomain.xml");
            // The first Customer element whose Name equals customerName or whose Domain equals
            // domain wins, and the comparison is case-sensitive. If both query values are absent
            // nothing matches, since element values are never null.
            var Subdomain = doc.Descendants("Customer").Where(o => o.Element("Name").Value == customerName  || o.Element("Domain").Value == domain).Select(o => o.Element("Subdomain").Value).FirstOrDefault();

            HttpResponseMessage response = new HttpResponseMessage();
            // With no match Subdomain is null, which the concatenation turns into an empty string,
            // giving {"Subdomain":""}.
            response.Content = new StringContent("{\"Subdomain\":\"" + Subdomain + "\"}", Encoding.UTF8, "application/xml");

            return response;


        }

        /// <summary>
        /// Returns the whole Subdomain.xml document, reloaded from disk on each request.
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/customers/subdomains")]
        public XDocument GetSubDomains()
        {
            XDocument doc = XDocument.Load(AppDomain.CurrentDomain.BaseDirectory + "/Subdomain.xml");

            return doc.Document;
        }

        /// <summary>
        /// This and the next two status updates each hand their request body to a matching
        /// Customers method and return its bool.
        /// </summary>
        [HttpPut]
        [Route("api/{language_id}/UpdateWebshopdropdownStatus")]
        public bool UpdateWebshopdropdownStatus(WebshopDropdownStatus cs)
        {
            return new Customers().UpdateWebshopdropdownStatus(cs);
        }

        [HttpPut]
        [Route("api/{language_id}/UpdateOpenbookStatus")]
        public bool UpdateOpenbookStatus(OpenbookStatus openbook)
        {
            return new Customers().UpdateOpenbookStatus(openbook);
        }

        [HttpPut]
        [Route("api/{language_id}/UpdateWebshopPublish")]
        public bool UpdateWebshopPublish(WebshopStatus webshop)
        {
            return new Customers().UpdateWebshopStatus(webshop);
        }
        /// <summary>
        /// Reads CustomerID and UserID through QueryStringHelper and returns the side-menu entries
        /// from the data layer. The empty list created first is replaced by that result.
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/customers/GetWebshopSideMenuDetails")]
        public List<WebshopSideMenuModal> GetWebshopSideMenuDetails()
        {
            List<WebshopSideMenuModal> WebshopSideMenuModal = new List<WebshopSideMenuModal>();

            var customerId = QueryStringHelper.GetInt(HttpContext.Current, "CustomerID");
            var userId = QueryStringHelper.GetInt(HttpContext.Current, "UserID");

            WebshopSideMenuModal = new Customers().GetWebshopSideMenuDetails(customerId,userId);

            return WebshopSideMenuModal;
        }


        /// <summary>
        /// Returns the bank details stored for the parent customer id given in the route.
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/customers/GetParentBankDetails/{parentcustomerID}")]
        public BankDetails GetBankDetails(int parentcustomerID)
        {
            BankDetails bankDetails = new BankDetails();
            bankDetails = new Customers().getBankDetails(parentcustomerID);
            return bankDetails;

        }

        /// <summary>
        /// Returns the reward credit history for the id in the route.
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/customer/RewardCredit/{id}")]
        public List<RewardPoints> GetRewardCreditDetails(int id)
        {

           List<RewardPoints>  objRewardList  = new Customers().GetRewaredCreditHistroy(id);
           return objRewardList;
        }

        /// <summary>
        /// Returns the history of used rewards for the id in the route.
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/customer/RewardUsedss/{id}")]
        public List<RewardUsage> GetUsedRewardHistory(int id)
        {

            List<RewardUsage> objUsedHistorylist = new Customers().UsedRewardHistory(id);
            return objUsedHistorylist;
        }

        /// <summary>
        /// Credits reward points and maps the data layer's result code. A result of 0 or 1 becomes
        /// a 400 response, 2 triggers two mails, and any other value is returned without mail.
        /// </summary>
        [HttpPost]
        [Route("api/{language_id}/customer/AddReward")]
        public int PostAddRewards(AddRewards ObjAddRewards)
        {
            int isvalueAdded = new Customers().CreditRewardPoints(ObjAddRewards);

            if (isvalueAdded == 0)
            {
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Please try after sometime"));
            } 
            else if(isvalueAdded == 1)
            {
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Campaign already Added for the User"));
            } else if(isvalueAdded == 2)
            {
                // On code 2 the welcome mail is sent before the reward-credit mail. Both go to
                // ObjAddRewards.Email in "en" with the campaign id and points, and the caller then
                // receives 2.
                new UsersController().SendUserMail("", "", ObjAddRewards.Email, "", "en", ObjAddRewards.UserId, "", "", false, false, "ChildWelcomeMail", false, "", ObjAddRewards.CampaignId, ObjAddRewards.RewardPoints);
                new UsersController().SendUserMail("", "", ObjAddRewards.Email, "", "en", ObjAddRewards.UserId, "", "", false, false, "RewardCreditSuccess", false, "", ObjAddRewards.CampaignId, ObjAddRewards.RewardPoints);
            }

            return isvalueAdded;
            
        }

        /// <summary>
        /// Returns one page of the reward statement for the id, echoing the page size and index
        /// used alongside the data table.
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/customer/RewardUsed/{id}")]
        public AddHistory GetRewardStatement(int id)
        {
            // Both values default to 1 when absent. A present value that fails to parse becomes 0,
            // because int.TryParse writes 0 on failure, so pageSize=abc sends 0 to
            // RewardStatement.
            int pageSize = 1;
            int pageIndex = 1;
            if (HttpContext.Current.Request.QueryString["pageSize"] != null)
            {
                int.TryParse(HttpContext.Current.Request.QueryString["pageSize"].ToString(), out pageSize);
            }
            if (HttpContext.Current.Request.QueryString["pageIndex"] != null)
            {
                int.TryParse(HttpContext.Current.Request.QueryString["pageIndex"].ToString(), out pageIndex);
            }
            DataTable objRewardHistory = new Customers().RewardStatement(id, pageSize, pageIndex);
            AddHistory objAddHistory = new AddHistory
            {
                PageIndex = pageIndex,
                PageSize = pageSize,
                Summary = objRewardHistory

            };
            return objAddHistory;

        }

        /// <summary>
        /// Returns the campaign list from the data layer as a DataTable.
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/customer/Campaign")]
        public DataTable GetCampagn()
        {
            DataTable objtable = new Customers().GetCampaignMaster();
            return objtable;
        }
        /// <summary>
        /// Returns the reward points for the id in the route as a DataTable.
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/customer/GetRewardPoints/{Id}")]
        public DataTable GetRewardPoints(int Id)
        {
            DataTable objtable = new Customers().GetRewardPoints(Id);
            return objtable;
        }
    }
    
}
