/*
 * Reads and writes customer records through SQL Server stored procedures and a few inline queries,
 * and maps the result rows into model objects. Each database method opens a connection with
 * OpenConnection, runs one command and closes the connection in a finally block. getCustomers and
 * getCustomer name the procedure's result sets through adapter table mappings and pass the DataSet
 * to ProcessDataSet, which attaches child rows to each customer by CustomerID. createCustomer,
 * updateCustomer and deleteCustomer also keep Subdomain.xml in the application base directory in
 * step, matching entries by customer name, so update and delete first fetch the stored customer.
 */
using CommonDLL;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using Models;

namespace DataLayer
{
    /// <summary>
    /// Derives from BaseClass, which supplies the OpenConnection, CloseConnection and
    /// GetCustomerSubDomain calls used below. The class declares no fields, so each call works only
    /// on its own connection and local variables.
    /// </summary>
    public class Customers : BaseClass
    {
        public Customers()
        {

        }

        #region "Methods"

        #region Get Methods

        /// <summary>
        /// Returns one page of customers from GetCustomers, each mapped by ProcessDataSet in list
        /// mode. pageSize and pageIndex go straight to the procedure, which does the paging.
        /// parentCustomerID and customerID narrow the set, and deleted and returnParentCustomer are
        /// passed as flags. When translations is true, each customer also gets its full translation
        /// list. The eight single translated texts are filled in languageCode either way.
        /// </summary>
        public List<Customer> getCustomers(Int32 pageSize, Int32 pageIndex, String languageCode, Boolean deleted, Boolean translations, Int32? parentCustomerID, Int32? customerID, Boolean returnParentCustomer, Boolean? orderByName = null)
        {
            var cusList = new List<Customer>();

            DataSet ds = new DataSet();

            // The connection is opened before the try, so if opening fails the exception
            // propagates and no CloseConnection is attempted. Every other database method below
            // follows the same pattern.
            var connection = OpenConnection();

            try
            {
                SqlCommand sqlCmd = connection.CreateCommand();
                sqlCmd.CommandType = CommandType.StoredProcedure;
                sqlCmd.CommandText = @"[dbo].[GetCustomers]";

                // Nullable arguments such as parentCustomerID are boxed into the SqlParameter. A
                // null leaves Value as null rather than DBNull, and SqlClient treats that as a
                // parameter that was not supplied, so the procedure's default applies.
                sqlCmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                sqlCmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                sqlCmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                sqlCmd.Parameters.Add(new SqlParameter("Deleted", deleted));
                sqlCmd.Parameters.Add(new SqlParameter("ParentCustomerID", parentCustomerID));
                sqlCmd.Parameters.Add(new SqlParameter("ReturnParentCustomer", returnParentCustomer));
                sqlCmd.Parameters.Add(new SqlParameter("CustomerID", customerID));

                // OrderByName is sent only when the caller chose a value. A null keeps whatever
                // ordering the procedure uses by default.
                if (orderByName != null)
                    sqlCmd.Parameters.Add(new SqlParameter("OrderByName", orderByName));

                SqlDataAdapter sqlAdap = new SqlDataAdapter();
                sqlAdap.SelectCommand = sqlCmd;

                // The procedure's result sets arrive in a fixed order as Table, Table1, Table2 and
                // so on. These mappings turn that order into the table names ProcessDataSet looks
                // up. If the procedure's SELECTs were reordered without changing the mappings,
                // each child list would get the wrong rows. This list has no Users or product tag
                // tables, which list mode does not read.
                sqlAdap.TableMappings.Add("Table", "Customers");
                sqlAdap.TableMappings.Add("Table1", "CustomerTheme");
                sqlAdap.TableMappings.Add("Table2", "CustomerLanguages");
                sqlAdap.TableMappings.Add("Table3", "CustomerCurrencies");
                sqlAdap.TableMappings.Add("Table4", "CustomerTranslations");
                sqlAdap.TableMappings.Add("Table5", "Suppliers");
                sqlAdap.TableMappings.Add("Table6", "PaymentTypes");
                sqlAdap.TableMappings.Add("Table7", "ChildCustomers");
                sqlAdap.TableMappings.Add("Table8", "SocialMedias");
                sqlAdap.TableMappings.Add("Table9", "CustomerUserGuides");
                // Fill leaves the already open connection open, so the finally block is what
                // closes it.
                sqlAdap.Fill(ds);

                // list is true, so ProcessDataSet reads the TotalItemsCount, TotalClaimsCount and
                // TotalOrdersCount columns and skips product tags, whose tables this call does not
                // request.
                cusList = ProcessDataSet(ds, languageCode, translations, true);
            }
            catch (Exception ex) { throw ex; }
            finally { this.CloseConnection(connection); }

            // An empty list comes back when the procedure returns no customer rows. Exceptions
            // from the command are rethrown after the connection is closed.
            return cusList;

        }

        /// <summary>
        /// Loads one customer from GetCustomer and returns the first row mapped by ProcessDataSet
        /// in detail mode, or null when no customer row comes back. Besides CustomerID, the
        /// procedure gets domainName and userLanguageCode, which may be null. It gets userID only
        /// when one is given. Detail mode adds the webshop managers from the Users table and the
        /// customer's product tag groups.
        /// </summary>
        public Customer getCustomer(Int32? CustomerID, String languageCode, Boolean deleted = false, Boolean translations = false, String domainName = null, String userLanguageCode = null, Int32? userID = null)
        {
            Customer cus = null;

            DataSet ds = new DataSet();

            var connection = OpenConnection();

            try
            {
                SqlCommand sqlCmd = connection.CreateCommand();
                sqlCmd.CommandType = CommandType.StoredProcedure;
                sqlCmd.CommandText = @"[dbo].[GetCustomer]";

                sqlCmd.Parameters.Add(new SqlParameter("CustomerID", CustomerID));
                sqlCmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                sqlCmd.Parameters.Add(new SqlParameter("Deleted", deleted));
                sqlCmd.Parameters.Add(new SqlParameter("DomainName", domainName));
                sqlCmd.Parameters.Add(new SqlParameter("UserLanguageCode", userLanguageCode));

                // UserID is left off entirely when null, so the procedure's own default is used.
                if (userID != null)
                    sqlCmd.Parameters.Add(new SqlParameter("UserID", userID));

                SqlDataAdapter sqlAdap = new SqlDataAdapter();
                sqlAdap.SelectCommand = sqlCmd;

                // From Table8 on, this list differs from the one in getCustomers. Here Table8 is
                // Users and the three product tag tables follow, so SocialMedias and
                // CustomerUserGuides move to Table12 and Table13. Each name must match the result
                // set GetCustomer returns at that position.
                sqlAdap.TableMappings.Add("Table", "Customers");
                sqlAdap.TableMappings.Add("Table1", "CustomerTheme");
                sqlAdap.TableMappings.Add("Table2", "CustomerLanguages");
                sqlAdap.TableMappings.Add("Table3", "CustomerCurrencies");
                sqlAdap.TableMappings.Add("Table4", "CustomerTranslations");
                sqlAdap.TableMappings.Add("Table5", "Suppliers");
                sqlAdap.TableMappings.Add("Table6", "PaymentTypes");
                sqlAdap.TableMappings.Add("Table7", "ChildCustomers");
                sqlAdap.TableMappings.Add("Table8", "Users");
                sqlAdap.TableMappings.Add("Table9", "ProductTagsGroups");
                sqlAdap.TableMappings.Add("Table10", "ProductTags");
                sqlAdap.TableMappings.Add("Table11", "ProductTagsProducts");
                sqlAdap.TableMappings.Add("Table12", "SocialMedias");
                sqlAdap.TableMappings.Add("Table13", "CustomerUserGuides");
                sqlAdap.Fill(ds);

                // list is false, so the count columns are not read and ProductTagsGroups is built
                // from the three product tag tables.
                var Cust = ProcessDataSet(ds, languageCode, translations, false);

                // Only the first mapped customer is returned. Any further customer rows from the
                // procedure are mapped and then dropped.
                if (Cust.Count > 0)
                    cus = Cust.First();
                else
                    cus = null;
            }
            catch (Exception ex) { throw ex; }
            finally { this.CloseConnection(connection); }

            return cus;

        }

        /// <summary>
        /// Maps the Customers table of a filled DataSet to Customer objects and attaches child
        /// lists from the other named tables by CustomerID. Whenever there are customer rows, the
        /// child tables used in the initializer and CustomerTranslations must be present, because
        /// Select is called on them directly. Users may be absent. The list flag chooses between
        /// reading the count columns (true) and building product tag groups (false). The product
        /// tag tables are needed only when list is false.
        /// </summary>
        public List<Customer> ProcessDataSet(DataSet ds, String languageCode, Boolean translations, Boolean list)
        {

            var cusList = new List<Customer>();

            // Without a Customers table there is nothing to map, so an empty list is returned
            // before any child table is touched.
            if (ds.Tables["Customers"] == null)
                return cusList;

            // Each row becomes one Customer. Child rows are picked with DataTable.Select filter
            // strings built from the row's ID. For a customer with ID 42 the filter is "CustomerID
            // = 42", so only that customer's themes, languages, currencies and so on are attached.
            foreach (DataRow dr in ds.Tables["Customers"].Rows)
            {
                // Columns read with a plain cast, such as ShowFixedPrices, DefaultLanguageID or
                // PaymentTermsNumberOfDays, must hold a value: a DBNull there throws
                // InvalidCastException and ends the whole mapping. The other columns are checked
                // against DBNull and become null. Image, background and favicon URLs join the
                // FilesURL40 app setting, /CustomerImages/ and the stored name, so logo.png
                // becomes that setting followed by /CustomerImages/logo.png. BackgroundImage also
                // treats an empty string as absent. IsWebshopDropdown is read from the
                // IsWebshopEnableStatus column. WebshopManager takes the whole Users table, not
                // filtered by customer.
                var cus = new Customer()
                {
                    CustomerID = (Int32)dr["CustomerID"],
                    Name = dr["Name"].ToString(),
                    CompanyName = dr["CompanyName"].ToString(),
                    ParentCustomerID = (dr["ParentCustomerID"] == DBNull.Value) ? (Int32?)null : (Int32)dr["ParentCustomerID"],
                    ParentCustomerDomainName = (dr["ParentCustomerDomainName"] == DBNull.Value) ? null : dr["ParentCustomerDomainName"].ToString(),
                    ParentCustomerName = (dr["ParentCustomerName"] == DBNull.Value) ? null : dr["ParentCustomerName"].ToString(),
                    ParentCustomerAddress = (dr["ParentCustomerAddress"] == DBNull.Value) ? null : dr["ParentCustomerAddress"].ToString(),
                    ParentCustomerCity = (dr["ParentCustomerCity"] == DBNull.Value) ? null : dr["ParentCustomerCity"].ToString(),
                    ParentCustomerPostalCode = (dr["ParentCustomerPostalCode"] == DBNull.Value) ? null : dr["ParentCustomerPostalCode"].ToString(),
                    ParentCustomerCountryName = (dr["ParentCustomerCountryName"] == DBNull.Value) ? null : dr["ParentCustomerCountryName"].ToString(),
                    ParentCustomerContactNumber = (dr["ParentCustomerContactNumber"] == DBNull.Value) ? null : dr["ParentCustomerContactNumber"].ToString(),
                    ParentCustomerContactEmail = (dr["ParentCustomerContactEmail"] == DBNull.Value) ? null : dr["ParentCustomerContactEmail"].ToString(),
                    ParentCustomerVAT = (dr["ParentCustomerVAT"] == DBNull.Value) ? null : dr["ParentCustomerVAT"].ToString(),
                    ParentCustomerRegistrationNumber = (dr["ParentCustomerRegistrationNumber"] == DBNull.Value) ? null : dr["ParentCustomerRegistrationNumber"].ToString(),
                    ParentCustomerBankName = (dr["ParentCustomerBankName"] == DBNull.Value) ? null : dr["ParentCustomerBankName"].ToString(),
                    ParentCustomerAccountNumber = (dr["ParentCustomerAccountNumber"] == DBNull.Value) ? null : dr["ParentCustomerAccountNumber"].ToString(),
                    ParentCustomerIbanNumber = (dr["ParentCustomerIbanNumber"] == DBNull.Value) ? null : dr["ParentCustomerIbanNumber"].ToString(),
                    ParentCustomerSwiftNumber = (dr["ParentCustomerSwiftNumber"] == DBNull.Value) ? null : dr["ParentCustomerSwiftNumber"].ToString(),
                    SupplierID = (dr["SupplierID"] == DBNull.Value) ? (Int32?)null : (Int32)dr["SupplierID"],
                    SupplierName = (dr["SupplierName"] == DBNull.Value) ? null : dr["SupplierName"].ToString(),
                    Address = (dr["Address"] == DBNull.Value) ? null : dr["Address"].ToString(),
                    City = (dr["City"] == DBNull.Value) ? null : dr["City"].ToString(),
                    ZipCode = (dr["ZipCode"] == DBNull.Value) ? null : dr["ZipCode"].ToString(),
                    Country = (dr["Country"] == DBNull.Value) ? null : dr["Country"].ToString(),
                    CountryName = (dr["CustomerCountryName"] == DBNull.Value) ? null : dr["CustomerCountryName"].ToString(),
                    VAT = (dr["VAT"] == DBNull.Value) ? null : dr["VAT"].ToString(),
                    LayoutColor = (dr["LayoutColor"] == DBNull.Value) ? null : dr["LayoutColor"].ToString(),
                    FontColor = (dr["FontColor"] == DBNull.Value) ? null : dr["FontColor"].ToString(),
                    FontType = (dr["FontType"] == DBNull.Value) ? null : dr["FontType"].ToString(),
                    ImageName = (dr["ImageName"] == DBNull.Value) ? null : dr["ImageName"].ToString(),
                    ImageURL = (dr["ImageName"] == DBNull.Value) ? null : ConfigurationManager.AppSettings["FilesURL40"] + "/CustomerImages/" + dr["ImageName"].ToString(),
                    BackgroundImage = (dr["BackgroundImage"] != DBNull.Value && dr["BackgroundImage"].ToString() != "") ? dr["BackgroundImage"].ToString() : null,
                    BackgroundImageURL = (dr["BackgroundImage"] != DBNull.Value && dr["BackgroundImage"].ToString() != "") ? ConfigurationManager.AppSettings["FilesURL40"] + "/CustomerImages/" + dr["BackgroundImage"].ToString() : null,
                    SapID = (dr["SapID"] == DBNull.Value) ? null : dr["SapID"].ToString(),
                    LinkFacebook = (dr["LinkFacebook"] == DBNull.Value) ? null : dr["LinkFacebook"].ToString(),
                    LinkInstagram = (dr["LinkInstagram"] == DBNull.Value) ? null : dr["LinkInstagram"].ToString(),
                    LinkTwitter = (dr["LinkTwitter"] == DBNull.Value) ? null : dr["LinkTwitter"].ToString(),
                    ShowFixedPrices = (Boolean)dr["ShowFixedPrices"],
                    ShowProductUnits = (Boolean)dr["ShowProductUnits"],
                    AllowOrderSample = (Boolean)dr["AllowOrderSample"],
                    PasswordProtected = (Boolean)dr["PasswordProtected"],
                    ContactEmail = (dr["ContactEmail"] == DBNull.Value) ? null : dr["ContactEmail"].ToString(),
                    ContactPerson = (dr["ContactPerson"] == DBNull.Value) ? null : dr["ContactPerson"].ToString(),
                    ContactNumber = (dr["ContactNumber"] == DBNull.Value) ? null : dr["ContactNumber"].ToString(),
                    RegistrationNumber = (dr["RegistrationNumber"] == DBNull.Value) ? null : dr["RegistrationNumber"].ToString(),
                    BankName = (dr["BankName"] == DBNull.Value) ? null : dr["BankName"].ToString(),
                    AccountNumber = (dr["AccountNumber"] == DBNull.Value) ? null : dr["AccountNumber"].ToString(),
                    IFSC = (dr["IFSC"] == DBNull.Value) ? null : dr["IFSC"].ToString(),
                    SwiftNumber = (dr["SwiftNumber"] == DBNull.Value) ? null : dr["SwiftNumber"].ToString(),
                    IbanNumber = (dr["IbanNumber"] == DBNull.Value) ? null : dr["IbanNumber"].ToString(),
                    LinkGoogleplus = (dr["LinkGoogleplus"] == DBNull.Value) ? null : dr["LinkGoogleplus"].ToString(),
                    LinkLinkedin = (dr["LinkLinkedin"] == DBNull.Value) ? null : dr["LinkLinkedin"].ToString(),
                    isPrivate = (dr["isPrivate"] == DBNull.Value) ? null : dr["isPrivate"].ToString(),
                    DomainName = (dr["DomainName"] == DBNull.Value) ? null : dr["DomainName"].ToString(),
                    isWebShopActive = (Boolean)dr["isWebShopActive"],
                    DefaultLanguageID = (Int32)dr["DefaultLanguageID"],
                    DefaultCurrencyID = (Int32)dr["DefaultCurrencyID"],
                    DefaultLanguageCode = (dr["DefaultLanguageCode"] == DBNull.Value) ? null : dr["DefaultLanguageCode"].ToString(),
                    DefaultCurrencyCode = (dr["DefaultCurrencyCode"] == DBNull.Value) ? null : dr["DefaultCurrencyCode"].ToString(),
                    HomePageCategoryID = (dr["HomePageCategoryID"] == DBNull.Value) ? (Int32?)null : (Int32)dr["HomePageCategoryID"],
                    HomePageCategoryName = (dr["HomePageCategoryName"] == DBNull.Value) ? null : dr["HomePageCategoryName"].ToString(),
                    FirstSubcategoryRule = (Boolean)dr["FirstSubcategoryRule"],
                    isSocialMediaSharingEnabled = (Boolean)dr["isSocialMediaSharingEnabled"],
                    ShowPricesIncludingVAT = (Boolean)dr["ShowPricesIncludingVAT"],
                    ShowSupplierRating = (Boolean)dr["ShowSupplierRating"],
                    ShowAdvancedSearchBranding = (Boolean)dr["ShowAdvancedSearchBranding"],
                    ShowAdvancedSearchColors = (Boolean)dr["ShowAdvancedSearchColors"],
                    ShowAdvancedSearchPrices = (Boolean)dr["ShowAdvancedSearchPrices"],
                    ShowSortByFilter = (Boolean)dr["ShowSortByFilter"],
                    ShowFiltersOnHomePage = (Boolean)dr["ShowFiltersOnHomePage"],
                    RequireUsersApproval = (Boolean)dr["RequireUsersApproval"],
                    PaymentTermsNumberOfDays = (Int32)dr["PaymentTermsNumberOfDays"],
                    DefaultInvoiceType = (Int32)dr["DefaultInvoiceType"],
                    PDPNoBrandingConfirmation = (Boolean)dr["PDPNoBrandingConfirmation"],
                    OrderConfirmationOnlyForISPs = (Boolean)dr["OrderConfirmationOnlyForISPs"],
                    EnableProductRoles = (Boolean)dr["EnableProductRoles"],
                    UseChildCurrencyWhenPossible = (Boolean)dr["UseChildCurrencyWhenPossible"],
                    ShowJoinOrdersOnHomePage = (Boolean)dr["ShowJoinOrdersOnHomePage"],
                    UseManualIdWhenSortingByNewestOldest = (Boolean)dr["UseManualIdWhenSortingByNewestOldest"],
                    ShowAllProductsInSortByFilter = (Boolean)dr["ShowAllProductsInSortByFilter"],
                    EnableProductTags = (Boolean)dr["EnableProductTags"],
                    ShowCategoriesOnHomePage = (Boolean)dr["ShowCategoriesOnHomePage"],
                    ShopDetailsName = dr["ShopDetailsName"].ToString(),
                    EnableCookiePolicy = (Boolean)dr["EnableCookiePolicy"],
                    ChangeDeliveryDateText = (Boolean)dr["ChangeDeliveryDateText"],
                    TreatDeliveryWeeksAsDaysForISPs = (Boolean)dr["TreatDeliveryWeeksAsDaysForISPs"],
                    EnableNewsletterSignupLink = (Boolean)dr["EnableNewsletterSignupLink"],
                    IsSendEmailCheckedByDefault = (Boolean)dr["IsSendEmailCheckedByDefault"],
                    IsWebshopDropdown = (Boolean)dr["IsWebshopEnableStatus"],
                    CustomerUpdateDate = (dr["CustomerUpdateDate"] == DBNull.Value) ? (DateTime?)null : (DateTime?)dr["CustomerUpdateDate"],
                    IsOpenBook = (Boolean)dr["IsOpenBook"],
                    ParentCustomerSalesEmail = (dr["ParentCustomerSalesEmail"] == DBNull.Value) ? null : dr["ParentCustomerSalesEmail"].ToString(),
                    ParentCustomerSupportEmail = (dr["ParentCustomerSupportEmail"] == DBNull.Value) ? null : dr["ParentCustomerSupportEmail"].ToString(),
                    ParentCustomerSalesLinkEmail = (dr["ParentCustomerSalesLinkEmail"] == DBNull.Value) ? null : dr["ParentCustomerSalesLinkEmail"].ToString(),
                    SalesEmail = (dr["SalesEmail"] == DBNull.Value) ? null : dr["SalesEmail"].ToString(),
                    SupportEmail = (dr["SupportEmail"] == DBNull.Value) ? null : dr["SupportEmail"].ToString(),
                    SalesLinkEmail = (dr["SalesLinkEmail"] == DBNull.Value) ? null : dr["SalesLinkEmail"].ToString(),
                    Website = (dr["Website"] == DBNull.Value) ? null : dr["Website"].ToString(),
                    ParentCustomerWebsite = (dr["ParentCustomerWebsite"] == DBNull.Value) ? null : dr["ParentCustomerWebsite"].ToString(),
                    OrderNotificationAlarmWeeks = (dr["OrderNotificationAlarmWeeks"] == DBNull.Value) ? (Int32?)null : (Int32)dr["OrderNotificationAlarmWeeks"],
                    FavIcon = (dr["FavIcon"] == DBNull.Value) ? null : dr["FavIcon"].ToString(),
                    FavIconURL = (dr["FavIcon"] == DBNull.Value) ? null : ConfigurationManager.AppSettings["FilesURL40"] + "/CustomerImages/" + dr["FavIcon"].ToString(),

                    Themes = new ThemeFile().ProcessThemeDataRows(ds.Tables["CustomerTheme"].Select(String.Format("CustomerID = {0}", (Int32?)dr["CustomerID"]))),
                    Languages = new CustomerLanguages().ProcessRow(ds.Tables["CustomerLanguages"].Select(String.Format("CustomerID = {0}", (Int32?)dr["CustomerID"]))),
                    Currencies = new CustomerCurrencies().ProcessRow(ds.Tables["CustomerCurrencies"].Select(String.Format("CustomerID = {0}", (Int32?)dr["CustomerID"]))),
                    PaymentTypes = new PaymentTypes().ProcessCustomerDataRows(ds.Tables["PaymentTypes"].Select(String.Format("CustomerID = {0}", (Int32)dr["CustomerID"]))),
                    ChildCustomers = new ChildCustomers().ProcessRow(ds.Tables["ChildCustomers"].Select(String.Format("CustomerID = {0}", (Int32?)dr["CustomerID"]))),
                    WebshopManager = ProcessUsersDataRow(ds.Tables["Users"]),
                    SocialMedias = CommonMethod.ConvertDataTabletoList<CustomerSocialMedia>(ds.Tables["SocialMedias"].Select(String.Format("CustomerID = {0}", (Int32?)dr["CustomerID"]))),
                    UserGuides = new CustomerUserGuides().ProcessRow(ds.Tables["CustomerUserGuides"].Select(String.Format("CustomerID = {0}", (Int32?)dr["CustomerID"])))

                };
                // In list mode the three totals come from the same customer row. Null totals stay
                // null rather than becoming zero.
                if (list)
                {
                    cus.TotalItemsCount = (dr["TotalItemsCount"] == DBNull.Value) ? (Int32?)null : (Int32)dr["TotalItemsCount"];
                    cus.TotalClaimsCount = (dr["TotalClaimsCount"] == DBNull.Value) ? (Int32?)null : (Int32)dr["TotalClaimsCount"];
                    cus.TotalOrdersCount = (dr["TotalOrdersCount"] == DBNull.Value) ? (Int32?)null : (Int32)dr["TotalOrdersCount"];
                }
                else
                {

                    // Tag groups are filtered to this customer. All rows of ProductTags and
                    // ProductTagsProducts are handed over unfiltered, for
                    // ProcessCustomerTagsGroupsDataRows to match against the groups.
                    cus.ProductTagsGroups = new ProductTags().ProcessCustomerTagsGroupsDataRows(ds.Tables["ProductTagsGroups"].Select(String.Format("CustomerID = {0}", (Int32?)dr["CustomerID"])), ds.Tables["ProductTags"].Select(), ds.Tables["ProductTagsProducts"].Select());

                    #region Remove Not Used Product Tags


                    // Prunes each group: only tags with at least one product are kept, and their
                    // Products lists are then set to null, so callers get tag data without product
                    // rows. The list produced by ToList is discarded. The work is done by the
                    // assignments inside the lambdas, and ToList is what forces the lazy Select to
                    // run at all. Every tag's Products must be non-null for the Count check.
                    cus.ProductTagsGroups.Select(tg =>
                    {
                        tg.ProductTags = tg.ProductTags.Where(tag => tag.Products.Count > 0).Select(t => { t.Products = null; return t; }).ToList();
                        return tg;
                    }).ToList();

                    #endregion
                }

                // The full translation list, across all languages, is attached only on request.
                // Its rows are matched by ObjectID rather than CustomerID.
                if (translations)
                {
                    cus.Translations = new Translations().ProcessDataRows(ds.Tables["CustomerTranslations"].Select(String.Format("ObjectID = {0}", (Int32?)dr["CustomerID"])));
                }
                // The eight text properties below are filled regardless of the translations flag.
                // Each comes from the row whose ObjectID, LanguageCode and PropertyName match.
                // With languageCode "en" and ID 42, the first filter reads "ObjectID = 42 AND
                // LanguageCode = 'en' AND PropertyName = 'CustomersConditionText'".
                if (ds.Tables["CustomerTranslations"].Rows.Count > 0)
                {
                    // When no row matches, indexing [0] on the empty result throws, and the empty
                    // catch leaves the property unset. Each text is therefore read on its own, so
                    // a missing welcome subject does not stop the newsletter text from being
                    // filled. The following seven lines use the same pattern.
                    try { cus.CustomersConditionText = ds.Tables["CustomerTranslations"].Select(String.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'CustomersConditionText'", (Int32)dr["CustomerID"], languageCode))[0]["PropertyValue"].ToString(); }
                    catch { }
                    try { cus.CustomersFrontPageText = ds.Tables["CustomerTranslations"].Select(String.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'CustomersFrontPageText'", (Int32)dr["CustomerID"], languageCode))[0]["PropertyValue"].ToString(); }
                    catch { }
                    try { cus.CustomersMPQEmailTemplateBody = ds.Tables["CustomerTranslations"].Select(String.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'CustomersMPQEmailTemplateBody'", (Int32)dr["CustomerID"], languageCode))[0]["PropertyValue"].ToString(); }
                    catch { }
                    try { cus.CustomersMPQEmailTemplateSubject = ds.Tables["CustomerTranslations"].Select(String.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'CustomersMPQEmailTemplateSubject'", (Int32)dr["CustomerID"], languageCode))[0]["PropertyValue"].ToString(); }
                    catch { }
                    try { cus.CustomersNewsletter = ds.Tables["CustomerTranslations"].Select(String.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'CustomersNewsletter'", (Int32)dr["CustomerID"], languageCode))[0]["PropertyValue"].ToString(); }
                    catch { }
                    try { cus.CustomersOrderEmailTemplateBody = ds.Tables["CustomerTranslations"].Select(String.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'CustomersOrderEmailTemplateBody'", (Int32)dr["CustomerID"], languageCode))[0]["PropertyValue"].ToString(); }
                    catch { }
                    try { cus.CustomersOrderEmailTemplateSubject = ds.Tables["CustomerTranslations"].Select(String.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'CustomersOrderEmailTemplateSubject'", (Int32)dr["CustomerID"], languageCode))[0]["PropertyValue"].ToString(); }
                    catch { }
                    try { cus.CustomersWelcomeEmailTemplateBody = ds.Tables["CustomerTranslations"].Select(String.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'CustomersWelcomeEmailTemplateBody'", (Int32)dr["CustomerID"], languageCode))[0]["PropertyValue"].ToString(); }
                    catch { }
                    try { cus.CustomersWelcomeEmailTemplateSubject = ds.Tables["CustomerTranslations"].Select(String.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'CustomersWelcomeEmailTemplateSubject'", (Int32)dr["CustomerID"], languageCode))[0]["PropertyValue"].ToString(); }
                    catch { }
                }

                cusList.Add(cus);

            }

            // Customers keep the order of the rows in the Customers table as the procedure
            // returned them.
            return cusList;
        }

        /// <summary>
        /// Maps every row of a Users table to a Models.User. A null table, which is what
        /// getCustomers produces, or a table with no rows gives an empty list. Text columns use
        /// ToString, so DBNull becomes an empty string. ImageURL is the exception: it is null when
        /// ImageName is DBNull. The UserGuid column is copied into HashKey. UserID, CustomerID,
        /// LanguageID, CurrencyID and FirstLogin are cast directly and must hold values. The last
        /// three flags stay nullable.
        /// </summary>
        public List<Models.User> ProcessUsersDataRow(DataTable dtUser)
        {
            var webmanager = new List<Models.User>();
            if (dtUser != null)
            {
                if (dtUser.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtUser.Rows)
                    {
                        var master = new Models.User()
                        {
                            UserID = (int)dr["UserID"],
                            Password = dr["Password"].ToString(),
                            HashKey = dr["UserGuid"].ToString(),
                            CustomerID = (int)dr["CustomerID"],
                            LanguageID = (int)dr["LanguageID"],
                            CurrencyID = (int)dr["CurrencyID"],
                            Name = dr["Name"].ToString(),
                            JobPosition = dr["JobPosition"].ToString(),
                            CompanyName = dr["CompanyName"].ToString(),
                            PhoneNumber = dr["PhoneNumber"].ToString(),
                            UserName = dr["Username"].ToString(),
                            Email = dr["Email"].ToString(),
                            Address = dr["Address"].ToString(),
                            Address2 = dr["Address2"].ToString(),
                            Address3 = dr["Address3"].ToString(),
                            City = dr["City"].ToString(),
                            PostalCode = dr["PostalCode"].ToString(),
                            Country = dr["Country"].ToString(),
                            DeliveryAddress = dr["DeliveryAddress"].ToString(),
                            DeliveryAddress2 = dr["DeliveryAddress2"].ToString(),
                            DeliveryAddress3 = dr["DeliveryAddress3"].ToString(),
                            DeliveryCity = dr["DeliveryCity"].ToString(),
                            DeliveryPostalCode = dr["DeliveryPostalCode"].ToString(),
                            DeliveryCountry = dr["DeliveryCountry"].ToString(),
                            Department = dr["Department"].ToString(),
                            Comment = dr["Comment"].ToString(),
                            ImageName = dr["ImageName"].ToString(),
                            ImageURL = (dr["ImageName"] == DBNull.Value) ? null : System.Configuration.ConfigurationManager.AppSettings["FilesURL40"] + "/UserImages/" + dr["ImageName"].ToString(),
                            UserType = dr["UserType"].ToString(),
                            FirstLogin = (Boolean)dr["FirstLogin"],
                            VAT = dr["VAT"].ToString(),
                            PaymentByInvoice = (dr["PaymentByInvoice"] == DBNull.Value) ? (Boolean?)null : (Boolean)dr["PaymentByInvoice"],
                            PaymentByCard = (dr["PaymentByCard"] == DBNull.Value) ? (Boolean?)null : (Boolean)dr["PaymentByCard"],
                            isDeleted = (dr["isDeleted"] == DBNull.Value) ? (Boolean?)null : (Boolean)dr["isDeleted"],
                        };
                        webmanager.Add(master);
                    }
                }
            }

            return webmanager;
        }

        /// <summary>
        /// Builds Customer objects that hold only an ID and a display name showing the category
        /// level. A row named Shoes with a DBNull ParentCategoryName becomes "Shoes (first-level
        /// category)". A row named Boots whose ParentCategoryName is Shoes becomes "Boots
        /// (sub-category of 'Shoes')". Each row needs CustomerID, Name and ParentCategoryName
        /// columns.
        /// </summary>
        public List<Customer> ProcessCategoryDataRows(IEnumerable<DataRow> CategoryCustomers)
        {
            var cusList = new List<Customer>();

            foreach (DataRow dr in CategoryCustomers)
            {
                var cus = new Customer()
                {
                    CustomerID = (Int32)dr["CustomerID"],
                    Name = dr["Name"].ToString()
                };

                if (dr["ParentCategoryName"] == DBNull.Value)
                {
                    cus.Name += " (first-level category)";
                }
                else
                {
                    cus.Name += " (sub-category of '" + dr["ParentCategoryName"].ToString() + "')";
                }

                cusList.Add(cus);
            }

            return cusList;
        }

        #endregion

        #region Create Methods

        /// <summary>
        /// Inserts a customer and its child collections through CreateCustomer in one call, passing
        /// each collection as a table-valued parameter. It returns the new ID from the output
        /// parameter, or null when the procedure leaves it NULL. A null customer returns null
        /// without opening a connection. After a successful insert, the customer is appended to
        /// Subdomain.xml. An exception from the XML work is rethrown like a SQL one, after the
        /// insert has already run.
        /// </summary>
        public Int32? createCustomer(Customer customer)
        {
            if (customer == null)
                return null;

            Int32? retVal = null;

            var connection = OpenConnection();

            try
            {
                SqlCommand sqlCmd = connection.CreateCommand();
                sqlCmd.CommandType = CommandType.StoredProcedure;
                sqlCmd.CommandText = @"[dbo].[CreateCustomer]";

                #region Customer Parameter

                // Columns are added without a type, so each is a string column and every value is
                // held as text. Table-valued parameters are matched to the server's table type by
                // column position, not by name, so the order of these Add calls must match that
                // type exactly. updateCustomer repeats the same list.
                DataTable dtCustomer = new DataTable("Customer");
                dtCustomer.Columns.Add("CustomerID");
                dtCustomer.Columns.Add("Name");
                dtCustomer.Columns.Add("CompanyName");
                dtCustomer.Columns.Add("ParentCustomerID");
                dtCustomer.Columns.Add("SupplierID");
                dtCustomer.Columns.Add("Address");
                dtCustomer.Columns.Add("City");
                dtCustomer.Columns.Add("ZipCode");
                dtCustomer.Columns.Add("Country");
                dtCustomer.Columns.Add("VAT");
                dtCustomer.Columns.Add("LayoutColor");
                dtCustomer.Columns.Add("FontColor");
                dtCustomer.Columns.Add("FontType");
                dtCustomer.Columns.Add("ImageName");
                dtCustomer.Columns.Add("BackgroundImage");
                dtCustomer.Columns.Add("SapID");
                dtCustomer.Columns.Add("LinkFacebook");
                dtCustomer.Columns.Add("LinkInstagram");
                dtCustomer.Columns.Add("LinkTwitter");
                dtCustomer.Columns.Add("isDeleted");
                dtCustomer.Columns.Add("ShowFixedPrices");
                dtCustomer.Columns.Add("ShowProductUnits");
                dtCustomer.Columns.Add("AllowOrderSample");
                dtCustomer.Columns.Add("PasswordProtected");
                dtCustomer.Columns.Add("LN31ID");
                dtCustomer.Columns.Add("ContactPerson");
                dtCustomer.Columns.Add("ContactNumber");
                dtCustomer.Columns.Add("ContactEmail");
                dtCustomer.Columns.Add("RegistrationNumber");
                dtCustomer.Columns.Add("BankName");
                dtCustomer.Columns.Add("AccountNumber");
                dtCustomer.Columns.Add("IFSC");
                dtCustomer.Columns.Add("SwiftNumber");
                dtCustomer.Columns.Add("IbanNumber");
                dtCustomer.Columns.Add("LinkGoogleplus");
                dtCustomer.Columns.Add("LinkLinkedin");
                dtCustomer.Columns.Add("isPrivate");
                dtCustomer.Columns.Add("DomainName");
                dtCustomer.Columns.Add("isWebShopActive");
                dtCustomer.Columns.Add("DefaultLanguageID");
                dtCustomer.Columns.Add("DefaultCurrencyID");
                dtCustomer.Columns.Add("HomePageCategoryID");
                dtCustomer.Columns.Add("FirstSubcategoryRule");
                dtCustomer.Columns.Add("isSocialMediaSharingEnabled");
                dtCustomer.Columns.Add("ShowPricesIncludingVAT");
                dtCustomer.Columns.Add("ShowSupplierRating");
                dtCustomer.Columns.Add("ShowAdvancedSearchBranding");
                dtCustomer.Columns.Add("PaymentTermsNumberOfDays");
                dtCustomer.Columns.Add("DefaultInvoiceType");
                dtCustomer.Columns.Add("PDPNoBrandingConfirmation");
                dtCustomer.Columns.Add("OrderConfirmationOnlyForISPs");
                dtCustomer.Columns.Add("EnableProductRoles");
                dtCustomer.Columns.Add("ShowAdvancedSearchColors");
                dtCustomer.Columns.Add("ShowAdvancedSearchPrices");
                dtCustomer.Columns.Add("ShowSortByFilter");
                dtCustomer.Columns.Add("ShowFiltersOnHomePage");
                dtCustomer.Columns.Add("RequireUsersApproval");
                dtCustomer.Columns.Add("UseChildCurrencyWhenPossible");
                dtCustomer.Columns.Add("ShowJoinOrdersOnHomePage");
                dtCustomer.Columns.Add("UseManualIdWhenSortingByNewestOldest");
                dtCustomer.Columns.Add("ShowAllProductsInSortByFilter");
                dtCustomer.Columns.Add("EnableProductTags");
                dtCustomer.Columns.Add("ShowCategoriesOnHomePage");
                dtCustomer.Columns.Add("ShopDetailsName");
                dtCustomer.Columns.Add("EnableCookiePolicy");
                dtCustomer.Columns.Add("ChangeDeliveryDateText");
                dtCustomer.Columns.Add("TreatDeliveryWeeksAsDaysForISPs");
                dtCustomer.Columns.Add("EnableNewsletterSignupLink");
                dtCustomer.Columns.Add("IsSendEmailCheckedByDefault");
                dtCustomer.Columns.Add("IsOpenBook");
                dtCustomer.Columns.Add("SalesEmail");
                dtCustomer.Columns.Add("SupportEmail");
                dtCustomer.Columns.Add("SalesLinkEmail");
                dtCustomer.Columns.Add("Website");
                dtCustomer.Columns.Add("OrderNotificationAlarmWeeks");
                dtCustomer.Columns.Add("FavIcon");
                dtCustomer.Columns.Add("Action");

                // Values are passed in the same order as the columns. CustomerID is null because
                // the new ID comes back through the output parameter, and Action is "insert". A
                // null isDeleted becomes 0. Each nullable flag gets a fixed default when null: a
                // null isSocialMediaSharingEnabled is sent as true, while a null
                // ShowPricesIncludingVAT is sent as false. FavIcon is always "favicon.ico" here,
                // whatever customer.FavIcon holds.
                dtCustomer.Rows.Add(null,
                                    customer.Name,
                                    customer.CompanyName,
                                    customer.ParentCustomerID,
                                    customer.SupplierID,
                                    Utils.EmptyString2DBNull(customer.Address),
                                    Utils.EmptyString2DBNull(customer.City),
                                    Utils.EmptyString2DBNull(customer.ZipCode),
                                    Utils.EmptyString2DBNull(customer.Country),
                                    Utils.EmptyString2DBNull(customer.VAT),
                                    Utils.EmptyString2DBNull(customer.LayoutColor),
                                    Utils.EmptyString2DBNull(customer.FontColor),
                                    Utils.EmptyString2DBNull(customer.FontType),
                                    Utils.EmptyString2DBNull(customer.ImageName),
                                    Utils.EmptyString2DBNull(customer.BackgroundImage),
                                    Utils.EmptyString2DBNull(customer.SapID),
                                    Utils.EmptyString2DBNull(customer.LinkFacebook),
                                    Utils.EmptyString2DBNull(customer.LinkInstagram),
                                    Utils.EmptyString2DBNull(customer.LinkTwitter),
                                    (customer.isDeleted != null) ? (object)customer.isDeleted : 0,
                                    customer.ShowFixedPrices,
                                    customer.ShowProductUnits,
                                    customer.AllowOrderSample,
                                    customer.PasswordProtected,
                                    Utils.EmptyString2DBNull(customer.LN31ID),
                                    Utils.EmptyString2DBNull(customer.ContactPerson),
                                    Utils.EmptyString2DBNull(customer.ContactNumber),
                                    Utils.EmptyString2DBNull(customer.ContactEmail),
                                    customer.RegistrationNumber,
                                    Utils.EmptyString2DBNull(customer.BankName),
                                    Utils.EmptyString2DBNull(customer.AccountNumber),
                                    Utils.EmptyString2DBNull(customer.IFSC),
                                    Utils.EmptyString2DBNull(customer.SwiftNumber),
                                    Utils.EmptyString2DBNull(customer.IbanNumber),
                                    Utils.EmptyString2DBNull(customer.LinkGoogleplus),
                                    Utils.EmptyString2DBNull(customer.LinkLinkedin),
                                    customer.isPrivate,
                                    customer.DomainName,
                                    customer.isWebShopActive,
                                    customer.DefaultLanguageID,
                                    customer.DefaultCurrencyID,
                                    customer.HomePageCategoryID,
                                    (customer.FirstSubcategoryRule == null) ? false : customer.FirstSubcategoryRule,
                                    (customer.isSocialMediaSharingEnabled == null) ? true : customer.isSocialMediaSharingEnabled,
                                    (customer.ShowPricesIncludingVAT == null) ? false : customer.ShowPricesIncludingVAT,
                                    (customer.ShowSupplierRating == null) ? false : customer.ShowSupplierRating,
                                    (customer.ShowAdvancedSearchBranding == null) ? false : customer.ShowAdvancedSearchBranding,
                                    customer.PaymentTermsNumberOfDays,
                                    customer.DefaultInvoiceType,
                                    (customer.PDPNoBrandingConfirmation == null) ? true : customer.PDPNoBrandingConfirmation,
                                    (customer.OrderConfirmationOnlyForISPs == null) ? false : customer.OrderConfirmationOnlyForISPs,
                                    (customer.EnableProductRoles == null) ? false : customer.EnableProductRoles,
                                    (customer.ShowAdvancedSearchColors == null) ? true : customer.ShowAdvancedSearchColors,
                                    (customer.ShowAdvancedSearchPrices == null) ? true : customer.ShowAdvancedSearchPrices,
                                    (customer.ShowSortByFilter == null) ? true : customer.ShowSortByFilter,
                                    (customer.ShowFiltersOnHomePage == null) ? false : customer.ShowFiltersOnHomePage,
                                    (customer.RequireUsersApproval == null) ? false : customer.RequireUsersApproval,
                                    (customer.UseChildCurrencyWhenPossible == null) ? false : customer.UseChildCurrencyWhenPossible,
                                    (customer.ShowJoinOrdersOnHomePage == null) ? true : customer.ShowJoinOrdersOnHomePage,
                                    (customer.UseManualIdWhenSortingByNewestOldest == null) ? false : customer.UseManualIdWhenSortingByNewestOldest,
                                    (customer.ShowAllProductsInSortByFilter == null) ? true : customer.ShowAllProductsInSortByFilter,
                                    (customer.EnableProductTags == null) ? false : customer.EnableProductTags,
                                    (customer.ShowCategoriesOnHomePage == null) ? false : customer.ShowCategoriesOnHomePage,
                                    customer.ShopDetailsName,
                                    (customer.EnableCookiePolicy == null) ? false : customer.EnableCookiePolicy,
                                    (customer.ChangeDeliveryDateText == null) ? false : customer.ChangeDeliveryDateText,
                                    (customer.TreatDeliveryWeeksAsDaysForISPs == null) ? false : customer.TreatDeliveryWeeksAsDaysForISPs,
                                    (customer.EnableNewsletterSignupLink == null) ? true : customer.EnableNewsletterSignupLink,
                                    (customer.IsSendEmailCheckedByDefault == null) ? true : customer.IsSendEmailCheckedByDefault,
                                    (customer.IsOpenBook == null) ? false : customer.IsOpenBook,
                                    Utils.EmptyString2DBNull(customer.SalesEmail),
                                    Utils.EmptyString2DBNull(customer.SupportEmail),
                                    Utils.EmptyString2DBNull(customer.SalesLinkEmail),
                                    Utils.EmptyString2DBNull(customer.Website),
                                    customer.OrderNotificationAlarmWeeks,
                                    "favicon.ico",
                                    "insert");

                // Setting SqlDbType to Structured makes SqlClient send the DataTable as a
                // table-valued parameter.
                SqlParameter customerTableParameter = sqlCmd.Parameters.AddWithValue("CustomerTableParameter", dtCustomer);
                customerTableParameter.SqlDbType = SqlDbType.Structured;
                int customerid = 111;

                #endregion

                #region ThemeColor Parameter

                // Unlike the collections below, the theme table parameter is always added, so a
                // customer without Themes still sends an empty table.
                DataTable dtThemecolor = new DataTable("ThemeColors");
                dtThemecolor.Columns.Add("CustomerID");
                dtThemecolor.Columns.Add("Name");
                dtThemecolor.Columns.Add("Main");
                dtThemecolor.Columns.Add("Lable");
                dtThemecolor.Columns.Add("Alert");
                dtThemecolor.Columns.Add("ButtonHover");

                if (customer.Themes != null)
                {
                    foreach (var th in customer.Themes)
                    {                        
                        dtThemecolor.Rows.Add(customerid, th.Name, th.Main, th.Lable, th.Alert, th.ButtonHover);
                    }
                }

                SqlParameter themetyoesParameter = sqlCmd.Parameters.AddWithValue("CustomersThemeTypesTableParameter", dtThemecolor);
                themetyoesParameter.SqlDbType = SqlDbType.Structured;


                #endregion

                #region Payment Types Parameter

                // Payment types, languages, currencies, user guides, translations and social
                // medias are each sent only when their collection is non-null. A null collection
                // omits the parameter entirely, while an empty one sends an empty table. Each of
                // these rows carries the CustomerID already on the child object, and those with an
                // Action column carry "insert".
                if (customer.PaymentTypes != null)
                {
                    var dtCustPT = new DataTable("CustomerPaymentTypes");
                    dtCustPT.Columns.Add("CustomerID");
                    dtCustPT.Columns.Add("PaymentTypeID");
                    dtCustPT.Columns.Add("Action");

                    foreach (var pt in customer.PaymentTypes)
                    {
                        dtCustPT.Rows.Add(pt.CustomerID, pt.PaymentTypeID, "insert");
                    }

                    SqlParameter customerPaymentTypeTableParameter = sqlCmd.Parameters.AddWithValue("CustomersPaymentTypesTableParameter", dtCustPT);
                    customerPaymentTypeTableParameter.SqlDbType = SqlDbType.Structured;
                }
                #endregion

                #region Customer Languages Parameter

                // Languages keep their Position, so the order the customer offers them in is
                // stored with each row.
                if (customer.Languages != null)
                {
                    DataTable dtLangs = new DataTable("CustomerLanguages");
                    dtLangs.Columns.Add("CustomerID");
                    dtLangs.Columns.Add("LanguageID");
                    dtLangs.Columns.Add("Position");
                    dtLangs.Columns.Add("Action");
                    foreach (var l in customer.Languages)
                    {
                        dtLangs.Rows.Add(l.CustomerID, l.LanguageID, l.Position, "insert");
                    }

                    SqlParameter customerLanguagesTableParameter = sqlCmd.Parameters.AddWithValue("CustomersLanguagesTableParameter", dtLangs);
                    customerLanguagesTableParameter.SqlDbType = SqlDbType.Structured;
                }

                #endregion

                #region Customer Currencies Parameter

                if (customer.Currencies != null)
                {
                    DataTable dtCrncs = new DataTable("CustomerCurrencies");
                    dtCrncs.Columns.Add("CustomerID");
                    dtCrncs.Columns.Add("CurrencyID");
                    dtCrncs.Columns.Add("Position");
                    dtCrncs.Columns.Add("Action");
                    foreach (var crnc in customer.Currencies)
                    {
                        dtCrncs.Rows.Add(crnc.CustomerID, crnc.CurrencyID, crnc.Position, "insert");
                    }

                    SqlParameter customerCurrenciesTableParameter = sqlCmd.Parameters.AddWithValue("CustomersCurrenciesTableParameter", dtCrncs);
                    customerCurrenciesTableParameter.SqlDbType = SqlDbType.Structured;
                }

                #endregion

                #region User Guides

                // User guide rows pass the file name only. The file itself is not handled here,
                // and FileURL is rebuilt from FilesURL40 when the customer is read back.
                if (customer.UserGuides != null)
                {
                    DataTable dtUserGuides = new DataTable("CustomerUserGuides");
                    dtUserGuides.Columns.Add("CustomerID");
                    dtUserGuides.Columns.Add("LanguageID");
                    dtUserGuides.Columns.Add("FileName");
                    dtUserGuides.Columns.Add("Action");
                    foreach (var ug in customer.UserGuides)
                    {
                        dtUserGuides.Rows.Add(ug.CustomerID, ug.LanguageID, ug.FileName, "insert");
                    }

                    SqlParameter customerLanguagesTableParameter = sqlCmd.Parameters.AddWithValue("CustomersUserGuidesTableParameter", dtUserGuides);
                    customerLanguagesTableParameter.SqlDbType = SqlDbType.Structured;
                }

                #endregion

                #region Update Translations Parameter

                // Translation rows go in with no TranslationID, no ObjectID and ObjectType
                // "Customers". Only the language, property name and value come from the model.
                if (customer.Translations != null)
                {
                    DataTable dtTranslations = new DataTable("Translations");
                    dtTranslations.Columns.Add("TranslationID");
                    dtTranslations.Columns.Add("LanguageID");
                    dtTranslations.Columns.Add("LanguageCode");
                    dtTranslations.Columns.Add("ObjectID");
                    dtTranslations.Columns.Add("ObjectType");
                    dtTranslations.Columns.Add("PropertyName");
                    dtTranslations.Columns.Add("PropertyValue");
                    dtTranslations.Columns.Add("ParentUID");
                    dtTranslations.Columns.Add("Action");

                    foreach (var tra in customer.Translations)
                    {
                        dtTranslations.Rows.Add(null,
                                                tra.LanguageID,
                                                tra.LanguageCode,
                                                null,
                                                "Customers",
                                                tra.PropertyName,
                                                Utils.EmptyString2DBNull(tra.PropertyValue),
                                                null,
                                                "insert");
                    }

                    SqlParameter translationsTableParameter = sqlCmd.Parameters.AddWithValue("TranslationsTableParameter", dtTranslations);
                    translationsTableParameter.SqlDbType = SqlDbType.Structured;
                }

                #endregion

                #region Social Medias Parameter

                // Social media rows have only the two ID columns and no Action column, unlike the
                // other child tables.
                if (customer.SocialMedias != null)
                {
                    var dtsm = new DataTable("SocialMedias");

                    dtsm.Columns.Add("CustomerID");
                    dtsm.Columns.Add("SocialMediaID");

                    foreach (var sm in customer.SocialMedias)
                    {
                        dtsm.Rows.Add(sm.CustomerID, sm.SocialMediaID);
                    }

                    SqlParameter CustomerSocialMediaTableParameter = sqlCmd.Parameters.AddWithValue("CustomerSocialMediaTableParameter", dtsm);
                    CustomerSocialMediaTableParameter.SqlDbType = SqlDbType.Structured;
                }

                #endregion

                // The new ID is read back through an output parameter named CustomerID, added
                // after all the table parameters.
                var returnParameter = sqlCmd.Parameters.Add(new SqlParameter("CustomerID", SqlDbType.Int));
                returnParameter.Direction = ParameterDirection.Output;

                sqlCmd.ExecuteNonQuery();

                // A DBNull output means no ID was assigned. retVal then stays null and
                // Subdomain.xml is left alone.
                retVal = (Convert.IsDBNull(returnParameter.Value)) ? (Int32?)null : (Int32)returnParameter.Value;
                if (retVal != null)
                {
                    // The subdomain is fetched before the file is loaded. For a top-level
                    // customer, one with no ParentCustomerID, it is not used, and the customer's
                    // own DomainName serves as its subdomain.
                    var ParentCusSubDomain = new BaseClass().GetCustomerSubDomain();

                    // The file must exist in the application base directory and have a root
                    // element, or Load or Root.Add throws and the exception is rethrown. One
                    // Customer element with Name, Domain and Subdomain children is appended under
                    // the root, and the whole document is written back.
                    XDocument ObjXML = XDocument.Load(AppDomain.CurrentDomain.BaseDirectory + "/Subdomain.xml");
                    XElement node = new XElement("Customer",
                                               new XElement("Name", customer.Name),
                                               new XElement("Domain", customer.DomainName),
                                               new XElement("Subdomain", (customer.ParentCustomerID == null) ? customer.DomainName : ParentCusSubDomain));
                    ObjXML.Root.Add(node);
                    ObjXML.Save(AppDomain.CurrentDomain.BaseDirectory + "/Subdomain.xml");
                }

            }
            catch (Exception ex) { throw ex; }
            finally { this.CloseConnection(connection); }

            return retVal;
        }

        #endregion

        #region Update Methods

        /// <summary>
        /// Rewrites a customer through UpdateCustomer, using the same table-valued parameter layout
        /// as createCustomer. customerID is the key, and each child row carries its own Action. The
        /// stored customer is loaded first, in English, so its old name can locate the matching
        /// Subdomain.xml entry afterwards. Returns false only when customer is null. Otherwise it
        /// returns true or throws.
        /// </summary>
        public Boolean updateCustomer(Customer customer, Int32 customerID )
        {
            if (customer == null)
                return false;
            // This read runs on its own connection before the update's connection opens. It has to
            // come before the update so the old Name is still the stored one. It must find the
            // customer, because its Name is read when searching the XML file.
            var beforeUpdateCustomer = getCustomer(customerID, "en", false, false, null);
            

            Boolean retVal = false;

            var connection = OpenConnection();

            try
            {
                SqlCommand sqlCmd = connection.CreateCommand();
                sqlCmd.CommandType = CommandType.StoredProcedure;
                sqlCmd.CommandText = @"[dbo].[UpdateCustomer]";


                #region Customer Parameter

                // Same columns in the same order as in createCustomer, since the server's table
                // type matches them by position.
                DataTable dtCustomer = new DataTable("Customer");
                dtCustomer.Columns.Add("CustomerID");
                dtCustomer.Columns.Add("Name");
                dtCustomer.Columns.Add("CompanyName");
                dtCustomer.Columns.Add("ParentCustomerID");
                dtCustomer.Columns.Add("SupplierID");
                dtCustomer.Columns.Add("Address");
                dtCustomer.Columns.Add("City");
                dtCustomer.Columns.Add("ZipCode");
                dtCustomer.Columns.Add("Country");
                dtCustomer.Columns.Add("VAT");
                dtCustomer.Columns.Add("LayoutColor");
                dtCustomer.Columns.Add("FontColor");
                dtCustomer.Columns.Add("FontType");
                dtCustomer.Columns.Add("ImageName");
                dtCustomer.Columns.Add("BackgroundImage");
                dtCustomer.Columns.Add("SapID");
                dtCustomer.Columns.Add("LinkFacebook");
                dtCustomer.Columns.Add("LinkInstagram");
                dtCustomer.Columns.Add("LinkTwitter");
                dtCustomer.Columns.Add("isDeleted");
                dtCustomer.Columns.Add("ShowFixedPrices");
                dtCustomer.Columns.Add("ShowProductUnits");
                dtCustomer.Columns.Add("AllowOrderSample");
                dtCustomer.Columns.Add("PasswordProtected");
                dtCustomer.Columns.Add("LN31ID");
                dtCustomer.Columns.Add("ContactPerson");
                dtCustomer.Columns.Add("ContactNumber");
                dtCustomer.Columns.Add("ContactEmail");
                dtCustomer.Columns.Add("RegistrationNumber");
                dtCustomer.Columns.Add("BankName");
                dtCustomer.Columns.Add("AccountNumber");
                dtCustomer.Columns.Add("IFSC");
                dtCustomer.Columns.Add("SwiftNumber");
                dtCustomer.Columns.Add("IbanNumber");
                dtCustomer.Columns.Add("LinkGoogleplus");
                dtCustomer.Columns.Add("LinkLinkedin");
                dtCustomer.Columns.Add("isPrivate");
                dtCustomer.Columns.Add("DomainName");
                dtCustomer.Columns.Add("isWebShopActive");
                dtCustomer.Columns.Add("DefaultLanguageID");
                dtCustomer.Columns.Add("DefaultCurrencyID");
                dtCustomer.Columns.Add("HomePageCategoryID");
                dtCustomer.Columns.Add("FirstSubcategoryRule");
                dtCustomer.Columns.Add("isSocialMediaSharingEnabled");
                dtCustomer.Columns.Add("ShowPricesIncludingVAT");
                dtCustomer.Columns.Add("ShowSupplierRating");
                dtCustomer.Columns.Add("ShowAdvancedSearchBranding");
                dtCustomer.Columns.Add("PaymentTermsNumberOfDays");
                dtCustomer.Columns.Add("DefaultInvoiceType");
                dtCustomer.Columns.Add("PDPNoBrandingConfirmation");
                dtCustomer.Columns.Add("OrderConfirmationOnlyForISPs");
                dtCustomer.Columns.Add("EnableProductRoles");
                dtCustomer.Columns.Add("ShowAdvancedSearchColors");
                dtCustomer.Columns.Add("ShowAdvancedSearchPrices");
                dtCustomer.Columns.Add("ShowSortByFilter");
                dtCustomer.Columns.Add("ShowFiltersOnHomePage");
                dtCustomer.Columns.Add("RequireUsersApproval");
                dtCustomer.Columns.Add("UseChildCurrencyWhenPossible");
                dtCustomer.Columns.Add("ShowJoinOrdersOnHomePage");
                dtCustomer.Columns.Add("UseManualIdWhenSortingByNewestOldest");
                dtCustomer.Columns.Add("ShowAllProductsInSortByFilter");
                dtCustomer.Columns.Add("EnableProductTags");
                dtCustomer.Columns.Add("ShowCategoriesOnHomePage");
                dtCustomer.Columns.Add("ShopDetailsName");
                dtCustomer.Columns.Add("EnableCookiePolicy");
                dtCustomer.Columns.Add("ChangeDeliveryDateText");
                dtCustomer.Columns.Add("TreatDeliveryWeeksAsDaysForISPs");
                dtCustomer.Columns.Add("EnableNewsletterSignupLink");
                dtCustomer.Columns.Add("IsSendEmailCheckedByDefault");
                dtCustomer.Columns.Add("IsOpenBook");
                dtCustomer.Columns.Add("SalesEmail");
                dtCustomer.Columns.Add("SupportEmail");
                dtCustomer.Columns.Add("SalesLinkEmail");
                dtCustomer.Columns.Add("Website");
                dtCustomer.Columns.Add("OrderNotificationAlarmWeeks");
                dtCustomer.Columns.Add("FavIcon");
                dtCustomer.Columns.Add("Action");

                // Three values differ from the insert row. The key is customerID, FavIcon comes
                // from the model, and Action is customer.Action's ToString lowercased. Null flags
                // get the same defaults as in createCustomer.
                dtCustomer.Rows.Add(customerID,
                                    customer.Name,
                                    customer.CompanyName,
                                    customer.ParentCustomerID,
                                    customer.SupplierID,
                                    Utils.EmptyString2DBNull(customer.Address),
                                    Utils.EmptyString2DBNull(customer.City),
                                    Utils.EmptyString2DBNull(customer.ZipCode),
                                    Utils.EmptyString2DBNull(customer.Country),
                                    Utils.EmptyString2DBNull(customer.VAT),
                                    Utils.EmptyString2DBNull(customer.LayoutColor),
                                    Utils.EmptyString2DBNull(customer.FontColor),
                                    Utils.EmptyString2DBNull(customer.FontType),
                                    Utils.EmptyString2DBNull(customer.ImageName),
                                    Utils.EmptyString2DBNull(customer.BackgroundImage),
                                    Utils.EmptyString2DBNull(customer.SapID),
                                    Utils.EmptyString2DBNull(customer.LinkFacebook),
                                    Utils.EmptyString2DBNull(customer.LinkInstagram),
                                    Utils.EmptyString2DBNull(customer.LinkTwitter),
                                    (customer.isDeleted != null) ? (object)customer.isDeleted : 0,
                                    customer.ShowFixedPrices,
                                    customer.ShowProductUnits,
                                    customer.AllowOrderSample,
                                    customer.PasswordProtected,
                                    Utils.EmptyString2DBNull(customer.LN31ID),
                                    Utils.EmptyString2DBNull(customer.ContactPerson),
                                    Utils.EmptyString2DBNull(customer.ContactNumber),
                                    Utils.EmptyString2DBNull(customer.ContactEmail),
                                    customer.RegistrationNumber,
                                    Utils.EmptyString2DBNull(customer.BankName),
                                    Utils.EmptyString2DBNull(customer.AccountNumber),
                                    Utils.EmptyString2DBNull(customer.IFSC),
                                    Utils.EmptyString2DBNull(customer.SwiftNumber),
                                    Utils.EmptyString2DBNull(customer.IbanNumber),
                                    Utils.EmptyString2DBNull(customer.LinkGoogleplus),
                                    Utils.EmptyString2DBNull(customer.LinkLinkedin),
                                    customer.isPrivate,
                                    customer.DomainName,
                                    customer.isWebShopActive,
                                    customer.DefaultLanguageID,
                                    customer.DefaultCurrencyID,
                                    customer.HomePageCategoryID,
                                    (customer.FirstSubcategoryRule == null) ? false : customer.FirstSubcategoryRule,
                                    (customer.isSocialMediaSharingEnabled == null) ? true : customer.isSocialMediaSharingEnabled,
                                    (customer.ShowPricesIncludingVAT == null) ? false : customer.ShowPricesIncludingVAT,
                                    (customer.ShowSupplierRating == null) ? false : customer.ShowSupplierRating,
                                    (customer.ShowAdvancedSearchBranding == null) ? false : customer.ShowAdvancedSearchBranding,
                                    customer.PaymentTermsNumberOfDays,
                                    customer.DefaultInvoiceType,
                                    (customer.PDPNoBrandingConfirmation == null) ? true : customer.PDPNoBrandingConfirmation,
                                    (customer.OrderConfirmationOnlyForISPs == null) ? false : customer.OrderConfirmationOnlyForISPs,
                                    (customer.EnableProductRoles == null) ? false : customer.EnableProductRoles,
                                    (customer.ShowAdvancedSearchColors == null) ? true : customer.ShowAdvancedSearchColors,
                                    (customer.ShowAdvancedSearchPrices == null) ? true : customer.ShowAdvancedSearchPrices,
                                    (customer.ShowSortByFilter == null) ? true : customer.ShowSortByFilter,
                                    (customer.ShowFiltersOnHomePage == null) ? false : customer.ShowFiltersOnHomePage,
                                    (customer.RequireUsersApproval == null) ? false : customer.RequireUsersApproval,
                                    (customer.UseChildCurrencyWhenPossible == null) ? false : customer.UseChildCurrencyWhenPossible,
                                    (customer.ShowJoinOrdersOnHomePage == null) ? true : customer.ShowJoinOrdersOnHomePage,
                                    (customer.UseManualIdWhenSortingByNewestOldest == null) ? false : customer.UseManualIdWhenSortingByNewestOldest,
                                    (customer.ShowAllProductsInSortByFilter == null) ? true : customer.ShowAllProductsInSortByFilter,
                                    (customer.EnableProductTags == null) ? false : customer.EnableProductTags,
                                    (customer.ShowCategoriesOnHomePage == null) ? false : customer.ShowCategoriesOnHomePage,
                                    customer.ShopDetailsName,
                                    (customer.EnableCookiePolicy == null) ? false : customer.EnableCookiePolicy,
                                    (customer.ChangeDeliveryDateText == null) ? false : customer.ChangeDeliveryDateText,
                                    (customer.TreatDeliveryWeeksAsDaysForISPs == null) ? false : customer.TreatDeliveryWeeksAsDaysForISPs,
                                    (customer.EnableNewsletterSignupLink == null) ? true : customer.EnableNewsletterSignupLink,
                                    (customer.IsSendEmailCheckedByDefault == null) ? true : customer.IsSendEmailCheckedByDefault,
                                    (customer.IsOpenBook == null) ? false : customer.IsOpenBook,
                                    Utils.EmptyString2DBNull(customer.SalesEmail),
                                    Utils.EmptyString2DBNull(customer.SupportEmail),
                                    Utils.EmptyString2DBNull(customer.SalesLinkEmail),
                                    Utils.EmptyString2DBNull(customer.Website),
                                    customer.OrderNotificationAlarmWeeks,
                                    customer.FavIcon,
                                    customer.Action.ToString().ToLower());

                SqlParameter customerTableParameter = sqlCmd.Parameters.AddWithValue("CustomerTableParameter", dtCustomer);
                customerTableParameter.SqlDbType = SqlDbType.Structured;

                #endregion

                #region ThemeColor Parameter

                DataTable dtThemecolor = new DataTable("ThemeColors");
                dtThemecolor.Columns.Add("CustomerID");
                dtThemecolor.Columns.Add("Name");
                dtThemecolor.Columns.Add("Main");
                dtThemecolor.Columns.Add("Lable");
                dtThemecolor.Columns.Add("Alert");
                dtThemecolor.Columns.Add("ButtonHover");
                if (customer.Themes != null)
                {

                    foreach (var th in customer.Themes)
                    {
                        // Theme rows are keyed by the customerID argument and are always sent,
                        // even when the table is empty.
                        dtThemecolor.Rows.Add(customerID, th.Name, th.Main, th.Lable, th.Alert, th.ButtonHover);
                    }
                }

                SqlParameter themetyoesParameter = sqlCmd.Parameters.AddWithValue("CustomersThemeTypesTableParameter", dtThemecolor);
                themetyoesParameter.SqlDbType = SqlDbType.Structured;

                #endregion

                #region Payment Types Parameter

                if (customer.PaymentTypes != null)
                {
                    var dtCustPT = new DataTable("CustomerPaymentTypes");
                    dtCustPT.Columns.Add("CustomerID");
                    dtCustPT.Columns.Add("PaymentTypeID");
                    dtCustPT.Columns.Add("Action");

                    foreach (var pt in customer.PaymentTypes)
                    {
                        // From here on each child row carries its own Action, lowercased, so rows
                        // in one call can carry different actions. The key is the customerID
                        // argument, not the child's own CustomerID.
                        dtCustPT.Rows.Add(customerID, pt.PaymentTypeID, pt.Action.ToString().ToLower());
                    }

                    SqlParameter customerPaymentTypeTableParameter = sqlCmd.Parameters.AddWithValue("CustomersPaymentTypesTableParameter", dtCustPT);
                    customerPaymentTypeTableParameter.SqlDbType = SqlDbType.Structured;
                }
                #endregion

                #region Customer Languages Parameter

                if (customer.Languages != null)
                {
                    DataTable dtLangs = new DataTable("CustomerLanguages");
                    dtLangs.Columns.Add("CustomerID");
                    dtLangs.Columns.Add("LanguageID");
                    dtLangs.Columns.Add("Position");
                    dtLangs.Columns.Add("Action");

                    foreach (var l in customer.Languages)
                    {
                        dtLangs.Rows.Add(customerID, l.LanguageID, l.Position, l.Action.ToString().ToLower());
                    }

                    SqlParameter customerLanguagesTableParameter = sqlCmd.Parameters.AddWithValue("CustomersLanguagesTableParameter", dtLangs);
                    customerLanguagesTableParameter.SqlDbType = SqlDbType.Structured;
                }

                #endregion

                #region Customer Currencies Parameter

                if (customer.Currencies != null)
                {
                    DataTable dtCrncs = new DataTable("CustomerCurrencies");
                    dtCrncs.Columns.Add("CustomerID");
                    dtCrncs.Columns.Add("CurrencyID");
                    dtCrncs.Columns.Add("Position");
                    dtCrncs.Columns.Add("Action");

                    foreach (var crnc in customer.Currencies)
                    {
                        dtCrncs.Rows.Add(customerID, crnc.CurrencyID, crnc.Position, crnc.Action.ToString().ToLower());
                    }

                    SqlParameter customerCurrenciesTableParameter = sqlCmd.Parameters.AddWithValue("CustomersCurrenciesTableParameter", dtCrncs);
                    customerCurrenciesTableParameter.SqlDbType = SqlDbType.Structured;
                }

                #endregion

                #region User Guides

                if (customer.UserGuides != null)
                {
                    DataTable dtUserGuides = new DataTable("CustomerUserGuides");
                    dtUserGuides.Columns.Add("CustomerID");
                    dtUserGuides.Columns.Add("LanguageID");
                    dtUserGuides.Columns.Add("FileName");
                    dtUserGuides.Columns.Add("Action");

                    foreach (var ug in customer.UserGuides)
                    {
                        // User guide rows keep ug.CustomerID from the model, unlike the other
                        // child tables here, which use the customerID argument.
                        dtUserGuides.Rows.Add(ug.CustomerID, ug.LanguageID, ug.FileName, ug.Action.ToString().ToLower());
                    }

                    SqlParameter customerLanguagesTableParameter = sqlCmd.Parameters.AddWithValue("CustomersUserGuidesTableParameter", dtUserGuides);
                    customerLanguagesTableParameter.SqlDbType = SqlDbType.Structured;
                }

                #endregion

                #region Update Translations Parameter

                if (customer.Translations != null)
                {
                    DataTable dtTranslations = new DataTable("Translations");
                    dtTranslations.Columns.Add("TranslationID");
                    dtTranslations.Columns.Add("LanguageID");
                    dtTranslations.Columns.Add("LanguageCode");
                    dtTranslations.Columns.Add("ObjectID");
                    dtTranslations.Columns.Add("ObjectType");
                    dtTranslations.Columns.Add("PropertyName");
                    dtTranslations.Columns.Add("PropertyValue");
                    dtTranslations.Columns.Add("ParentUID");
                    dtTranslations.Columns.Add("Action");
                    foreach (var tra in customer.Translations)
                    {
                        // Existing translations keep their TranslationID, so each row can be tied
                        // to a stored translation. ObjectID is the customerID argument and
                        // ObjectType is "Customers".
                        dtTranslations.Rows.Add(tra.TranslationID,
                                                tra.LanguageID,
                                                tra.LanguageCode,
                                                customerID,
                                                "Customers",
                                                tra.PropertyName,
                                                Utils.EmptyString2DBNull(tra.PropertyValue),
                                                null,
                                                tra.Action.ToString().ToLower());
                    }

                    SqlParameter translationsTableParameter = sqlCmd.Parameters.AddWithValue("TranslationsTableParameter", dtTranslations);
                    translationsTableParameter.SqlDbType = SqlDbType.Structured;

                }

                #endregion

                #region Social Medias Parameter

                if (customer.SocialMedias != null)
                {
                    var dtsm = new DataTable("SocialMedias");

                    dtsm.Columns.Add("CustomerID");
                    dtsm.Columns.Add("SocialMediaID");

                    foreach (var sm in customer.SocialMedias)
                    {
                        dtsm.Rows.Add(customerID, sm.SocialMediaID);
                    }

                    SqlParameter CustomerSocialMediaTableParameter = sqlCmd.Parameters.AddWithValue("CustomerSocialMediaTableParameter", dtsm);
                    CustomerSocialMediaTableParameter.SqlDbType = SqlDbType.Structured;
                }

                #endregion

                sqlCmd.ExecuteNonQuery();

                // retVal is set before the XML work, but any exception there is rethrown. A caller
                // therefore sees true only when both the database call and the file update
                // complete.
                retVal = true;
                var ParentCusSubDomain = new BaseClass().GetCustomerSubDomain();

                XDocument ObjXML = XDocument.Load(AppDomain.CurrentDomain.BaseDirectory + "/Subdomain.xml");
                
                // The entry is found by the customer's name as it was before the update, so a
                // rename still finds the old element. If two elements share that name, the first
                // one found wins.
                XElement custName = ObjXML.Descendants("Customer").FirstOrDefault(p => p.Element("Name").Value == beforeUpdateCustomer.Name);                

                if (custName != null)
                {
                    custName.Element("Name").Value = customer.Name;
                    // Null values are written as empty strings here. A top-level customer without
                    // a DomainName gets Subdomain "", and a child customer gets the
                    // GetCustomerSubDomain value or "".
                    custName.Element("Domain").Value = (customer.DomainName == null) ? "" : customer.DomainName;
                    custName.Element("Subdomain").Value = (customer.ParentCustomerID == null) ? ((customer.DomainName == null) ? "" : customer.DomainName) : ((ParentCusSubDomain == null) ? "" : ParentCusSubDomain);
                    
                    ObjXML.Save(AppDomain.CurrentDomain.BaseDirectory + "/Subdomain.xml");

                }
                else
                {
                    // When no element carries the old name, a new one is appended, the same way
                    // createCustomer does it.
                    XElement node = new XElement("Customer",
                                                        new XElement("Name", customer.Name),
                                                        new XElement("Domain", customer.DomainName),
                                                        new XElement("Subdomain", (customer.ParentCustomerID == null) ? customer.DomainName : ParentCusSubDomain));

                    ObjXML.Root.Add(node);
                    ObjXML.Save(AppDomain.CurrentDomain.BaseDirectory + "/Subdomain.xml");

                }

            }
            catch (Exception ex) { throw ex; }
            finally { this.CloseConnection(connection); }

            return retVal;
        }

        /// <summary>
        /// Sets a customer's supplier through UpdateCustomerSupplier, sending SupplierID only when
        /// it is non-null. Exceptions thrown while building or running the command are caught and
        /// reported as false. An exception from OpenConnection, which runs before the try, still
        /// propagates. true means only that ExecuteNonQuery returned without throwing, whatever
        /// number of rows it affected.
        /// </summary>
        public Boolean updateCustomerSupplier(CustomerSupplier cs)
        {
            Boolean retVal = false;

            var connection = this.OpenConnection();

            try
            {
                SqlCommand sqlCmd = connection.CreateCommand();
                sqlCmd.CommandType = CommandType.StoredProcedure;
                sqlCmd.CommandText = @"[dbo].[UpdateCustomerSupplier]";

                sqlCmd.Parameters.Add(new SqlParameter("CustomerID", cs.CustomerID));
                if (cs.SupplierID != null)
                    sqlCmd.Parameters.Add(new SqlParameter("SupplierID", cs.SupplierID));

                sqlCmd.ExecuteNonQuery();

                retVal = true;
            }
            catch { }
            finally { this.CloseConnection(connection); }

            return retVal;
        }

        #endregion

        #region Delete Methods

        /// <summary>
        /// Deletes a customer through DeleteCustomer and returns true only when the procedure's
        /// return value is 1. The customer is read beforehand so its name can find the entry in
        /// Subdomain.xml. That entry is removed, and the file saved, only on status 1. When no
        /// element has that name, the file is left unchanged.
        /// </summary>
        public Boolean deleteCustomer(Int32 customerID)
        {
            Int32 status = 0;
            var beforeDeleteCustomer = getCustomer(customerID, "en", false, false, null);
            var connection = this.OpenConnection();
            try
            {
                SqlCommand sqlCmd = connection.CreateCommand();
                sqlCmd.CommandType = CommandType.StoredProcedure;
                sqlCmd.CommandText = @"[dbo].[DeleteCustomer]";
                sqlCmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                // A ReturnValue parameter captures the procedure's RETURN code. It is matched by
                // direction, not by its name.
                var returnParameter = sqlCmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnParameter.Direction = ParameterDirection.ReturnValue;
                sqlCmd.ExecuteNonQuery();

                status = (Int32)returnParameter.Value;

                // Any status other than 1 leaves Subdomain.xml untouched and makes the method
                // return false.
                if (status == 1)
                {
                    XDocument ObjXML = XDocument.Load(AppDomain.CurrentDomain.BaseDirectory + "/Subdomain.xml");
                    XElement custName = ObjXML.Descendants("Customer").FirstOrDefault(p => p.Element("Name").Value == beforeDeleteCustomer.Name);
                    if (custName != null)
                    {
                        custName.Remove();
                        ObjXML.Save(AppDomain.CurrentDomain.BaseDirectory + "/Subdomain.xml");

                    }                    
                  
                }
            }
            catch (Exception ex) { throw ex; }
            finally { this.CloseConnection(connection); }

            return (status == 1);
        }

        #endregion

        #region Process Methods

        /// <summary>
        /// Maps rows that describe customers linked to a product. CustomerID, isApproved and
        /// IsOriginalProductPublished are cast directly and must hold values. The text columns
        /// become null when DBNull, and ImageURL is built from FilesURL40 and /CustomerImages/ as
        /// elsewhere.
        /// </summary>
        public List<Customer_Product> ProcessProductDataRows(IEnumerable<DataRow> rows)
        {
            var cusList = new List<Customer_Product>();

            foreach (DataRow dr in rows)
            {
                var cus = new Customer_Product()
                {
                    CustomerID = (Int32)dr["CustomerID"],
                    CustomerName = (dr["CustomerName"] != DBNull.Value) ? dr["CustomerName"].ToString() : null,
                    isApproved = (Boolean)dr["isApproved"],
                    isOriginalProductPublished = (Boolean)dr["IsOriginalProductPublished"],
                    ImageName = (dr["ImageName"] != DBNull.Value) ? dr["ImageName"].ToString() : null,
                    ImageURL = (dr["ImageName"] != DBNull.Value) ? ConfigurationManager.AppSettings["FilesURL40"] + "/CustomerImages/" + dr["ImageName"].ToString() : null,
                    DomainName = (dr["DomainName"] != DBNull.Value) ? dr["DomainName"].ToString() : null,
                };

                // If the IsCPDataAvailable column is absent or not an Int32, the cast throws and
                // the empty catch keeps the property's default. A value of 1 gives true, and any
                // other integer gives false.
                try { cus.IsCPDataAvailable = ((Int32)dr["IsCPDataAvailable"] == 1); }
                catch { }

                cusList.Add(cus);
            }

            return cusList;
        }

        /// <summary>
        /// Keeps only the CustomerID of each row. Every other Customer_Product property keeps its
        /// default.
        /// </summary>
        public List<Customer_Product> ProcessImportedProductDataRows(IEnumerable<DataRow> rows)
        {
            var cusList = new List<Customer_Product>();

            foreach (DataRow dr in rows)
            {
                cusList.Add((new Customer_Product()
                {
                    CustomerID = (Int32)dr["CustomerID"]
                }));
            }

            return cusList;
        }

        /// <summary>
        /// Like ProcessProductDataRows but for preview rows. CustomerName and DomainName use
        /// ToString, so DBNull becomes an empty string rather than null, and no approval flags are
        /// read.
        /// </summary>
        public List<Customer_Product> ProcessProductPreviewDataRows(IEnumerable<DataRow> rows)
        {
            var cusList = new List<Customer_Product>();

            foreach (DataRow dr in rows)
            {
                cusList.Add((new Customer_Product()
                {
                    CustomerID = (Int32)dr["CustomerID"],
                    CustomerName = dr["CustomerName"].ToString(),
                    ImageName = (dr["ImageName"] != DBNull.Value) ? dr["ImageName"].ToString() : null,
                    ImageURL = (dr["ImageName"] != DBNull.Value) ? ConfigurationManager.AppSettings["FilesURL40"] + "/CustomerImages/" + dr["ImageName"].ToString() : null,
                    DomainName = dr["DomainName"].ToString()
                }));
            }

            return cusList;
        }

        /// <summary>
        /// Returns true when no other customer uses the given domain, and false when one does. With
        /// a customerID, the query excludes that customer, so saving a customer with its own
        /// unchanged domain still returns true. A null domain is searched as an empty string.
        /// </summary>
        public Boolean isDomainExist(String domain, Int32? customerID)
        {
            Boolean isNew = false;

            DataSet ds = new DataSet();

            var connection = OpenConnection();

            // Inline SQL rather than a stored procedure. The values reach the server only through
            // the @DomainName and @CustomerID parameters.
            string queryString = "select [CustomerID] from [Customers] where [DomainName] = @DomainName";

            if (customerID != null)
            {
                // NOT IN with a single parameter behaves as CustomerID <> @CustomerID.
                queryString = "select [CustomerID] from [Customers] where [DomainName] = @DomainName AND CustomerID NOT IN (@CustomerID)";
            }
            try
            {


                using (SqlCommand command = new SqlCommand(queryString, connection))
                {
                    command.Parameters.Add(new SqlParameter("DomainName", domain ?? String.Empty));
                    if (customerID != null)
                        command.Parameters.Add(new SqlParameter("CustomerID", customerID));

                    SqlDataAdapter adapter = new SqlDataAdapter(command);

                    adapter.Fill(ds);
                }
            }
            catch (Exception ex) { throw ex; }
            finally { this.CloseConnection(connection); }

            // The result table exists even when it has no rows, so reading Rows.Count is safe.
            // Zero matching rows means the domain is free.
            if (ds.Tables[0].Rows.Count == 0)
                isNew = true;

            return isNew;
        }

        #endregion

        /// <summary>
        /// Returns the first result set of GetCustomersList as a DataTable, with ImageURL turned
        /// into a full URL. userSupplierID and userUndersupplierID are sent only when non-null.
        /// parentCustomerID, returnParentCustomer and the ordering flag are always sent.
        /// </summary>
        public DataTable getCustomersList(Int32? parentCustomerID, Int32? userSupplierID, Int32? userUndersupplierID, Boolean returnParentCustomer, Boolean isOrderbyname)
        {
            DataTable dtCustomersList = new DataTable();

            DataSet ds = new DataSet();

            var connection = OpenConnection();

            try
            {
                SqlCommand sqlCmd = connection.CreateCommand();
                sqlCmd.CommandType = CommandType.StoredProcedure;
                sqlCmd.CommandText = @"[dbo].[GetCustomersList]";
                sqlCmd.Parameters.Add(new SqlParameter("ParentCustomerID", parentCustomerID));
                sqlCmd.Parameters.Add(new SqlParameter("ReturnParentCustomer", returnParentCustomer));
                if (userSupplierID != null)
                    sqlCmd.Parameters.Add(new SqlParameter("UserSupplierID", userSupplierID));
                if (userUndersupplierID != null)
                    sqlCmd.Parameters.Add(new SqlParameter("UserUndersupplierID", userUndersupplierID));
                sqlCmd.Parameters.Add(new SqlParameter("IsFrontOrderbyname", isOrderbyname));
                SqlDataAdapter sqlAdap = new SqlDataAdapter();
                sqlAdap.SelectCommand = sqlCmd;

                sqlAdap.TableMappings.Add("Table", "Customers");

                sqlAdap.Fill(ds);

                // When the procedure returns no rows, the empty DataTable created at the start is
                // returned instead of the adapter's table.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    dtCustomersList = ds.Tables[0];
                }
                // Rewrites ImageURL in place by prefixing FilesURL40 and /CustomerImages/, so a
                // stored logo.png becomes that prefix followed by logo.png. The result set must
                // include a text ImageURL column.
                for (var i = 0; i < dtCustomersList.Rows.Count; i++)
                {
                    dtCustomersList.Rows[i]["ImageURL"] = ConfigurationManager.AppSettings["FilesURL40"] + "/CustomerImages/" + dtCustomersList.Rows[i]["ImageURL"].ToString();
                }
            }
            catch (Exception ex) { throw ex; }
            finally { this.CloseConnection(connection); }

            return dtCustomersList;

        }

        /// <summary>
        /// Looks up the code of a customer's default language by domain, joining Customers to
        /// Languages on DefaultLanguageID. Returns an empty string when no customer has that
        /// domain. A null domain is searched as an empty string.
        /// </summary>
        public String getCustomerLanguage(String domain)
        {
            String language = string.Empty;
            DataSet ds = new DataSet();

            var connection = OpenConnection();

            string queryString = "select l.Code from [Customers] c inner join [Languages] l on c.DefaultLanguageID = l.LanguageID where DomainName = @DomainName";

            try
            {


                using (SqlCommand command = new SqlCommand(queryString, connection))
                {
                    command.Parameters.Add(new SqlParameter("DomainName", domain ?? String.Empty));

                    SqlDataAdapter adapter = new SqlDataAdapter(command);

                    adapter.Fill(ds);

                    // Only the first row is read if several customers share the domain.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        language = ds.Tables[0].Rows[0]["Code"].ToString();
                    }
                }
            }
            catch (Exception ex) { throw ex; }
            finally { this.CloseConnection(connection); }

            return language;
        }

        /// <summary>
        /// Reads RequireUsersApproval for one customer and turns it into a Boolean. It returns true
        /// when no row matches, when customerID is null or when the stored value is null. Otherwise
        /// the stored bit decides the result through the two checks below.
        /// </summary>
        public Boolean isRequireUsersApproval(Int32? customerID)
        {
            Boolean retVal = true;
            DataSet ds = new DataSet();

            var connection = OpenConnection();
            string queryString = string.Empty;
            queryString = "select [RequireUsersApproval] from [Customers] where CustomerID  IN (@CustomerID)";

            try
            {
                using (SqlCommand command = new SqlCommand(queryString, connection))
                {
                    // A null customerID is sent as DBNull, so the parameter is present. An IN
                    // comparison with NULL matches no row.
                    command.Parameters.Add(new SqlParameter("CustomerID", (object)customerID ?? DBNull.Value));

                    SqlDataAdapter adapter = new SqlDataAdapter(command);

                    adapter.Fill(ds);
                }
            }
            catch (Exception ex) { throw ex; }
            finally { this.CloseConnection(connection); }

            if (ds.Tables[0].Rows.Count > 0)
            {
                DataTable dts = ds.Tables[0];
                // A bit column comes back as a bool, and Convert.ToInt16 turns true into 1 and
                // false into 0. A DBNull prints as an empty string and gives null, which neither
                // check below matches.
                Int32? reqBit = (!string.IsNullOrEmpty(dts.Rows[0]["RequireUsersApproval"].ToString())) ? (Int32?)Convert.ToInt16(dts.Rows[0]["RequireUsersApproval"]) : (Int32?)null;
                if (reqBit == 0)
                    retVal = true;

                if (reqBit == 1)
                    retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Sends a customer's webshop dropdown status and update date to
        /// UpdateWebshopDropdownStatus. ExecuteNonQuery returns the number of rows affected, and at
        /// least one gives true. A procedure that reports no count makes it return -1, which gives
        /// false.
        /// </summary>
        public bool UpdateWebshopdropdownStatus(WebshopDropdownStatus cs)
        {
            bool retVal = false;
            int status = 0;
            var connection = this.OpenConnection();

            try
            {
                SqlCommand sqlCmd = connection.CreateCommand();
                sqlCmd.CommandType = CommandType.StoredProcedure;
                sqlCmd.CommandText = @"[dbo].[UpdateWebshopDropdownStatus]";

                sqlCmd.Parameters.Add(new SqlParameter("CustomerID", cs.CustomerID));
                sqlCmd.Parameters.Add(new SqlParameter("Status", cs.Status));
                sqlCmd.Parameters.Add(new SqlParameter("UpdateDate", cs.UpadatedDate));
                status = sqlCmd.ExecuteNonQuery();
                if (status >= 1)
                {
                    retVal = true;
                }
                else
                {
                    retVal = false;
                }
            }
            catch (Exception ex) { throw ex; }
            finally { this.CloseConnection(connection); }

            return retVal;
        }

        /// <summary>
        /// Same pattern for the open-book status through UpdateOpenBookStatus, without a date. The
        /// result is true only for a rows-affected count of one or more.
        /// </summary>
        public bool UpdateOpenbookStatus(OpenbookStatus cs)
        {
            bool retVal = false;
            int status = 0;
            var connection = this.OpenConnection();

            try
            {
                SqlCommand sqlCmd = connection.CreateCommand();
                sqlCmd.CommandType = CommandType.StoredProcedure;
                sqlCmd.CommandText = @"[dbo].[UpdateOpenBookStatus]";

                sqlCmd.Parameters.Add(new SqlParameter("CustomerID", cs.CustomerID));
                sqlCmd.Parameters.Add(new SqlParameter("Status", cs.Status));
                status = sqlCmd.ExecuteNonQuery();
                if (status >= 1)
                {
                    retVal = true;
                }
                else
                {
                    retVal = false;
                }
            }
            catch (Exception ex) { throw ex; }
            finally { this.CloseConnection(connection); }

            return retVal;
        }

        /// <summary>
        /// Same pattern for the webshop status through UpdateWebshopStatus. The result depends on
        /// the rows-affected count, not on any value the procedure returns.
        /// </summary>
        public bool UpdateWebshopStatus(WebshopStatus webshop)
        {
            bool retVal = false;
            int status = 0;
            var connection = this.OpenConnection();

            try
            {
                SqlCommand sqlCmd = connection.CreateCommand();
                sqlCmd.CommandType = CommandType.StoredProcedure;
                sqlCmd.CommandText = @"[dbo].[UpdateWebshopStatus]";

                sqlCmd.Parameters.Add(new SqlParameter("CustomerID", webshop.CustomerID));
                sqlCmd.Parameters.Add(new SqlParameter("Status", webshop.Status));
                status = sqlCmd.ExecuteNonQuery();
                if (status >= 1)
                {
                    retVal = true;
                }
                else
                {
                    retVal = false;
                }
            }
            catch (Exception ex) { throw ex; }
            finally { this.CloseConnection(connection); }

            return retVal;
        }

        /// <summary>
        /// Builds the webshop setup side menu from GetWebshopMenuDetails. The procedure must return
        /// eighteen result sets: a details table and a menu table for each of nine sections. The
        /// result always has nine entries in a fixed order: shop, user, payment, currency, color,
        /// categories, products, languages and footer. A section whose menu table is empty appears
        /// as a blank entry rather than being left out. UserID is sent only when non-null.
        /// </summary>
        public List<WebshopSideMenuModal> GetWebshopSideMenuDetails(int? CustomerID, int? UserID)
        {
            var sideMenu = new List<WebshopSideMenuModal>();
            var menuItem = new WebshopSideMenuModal();
            DataSet ds = new DataSet();

            var connection = OpenConnection();

            try
            {
                SqlCommand sqlCmd = connection.CreateCommand();
                sqlCmd.CommandType = CommandType.StoredProcedure;
                sqlCmd.CommandText = @"[dbo].[GetWebshopMenuDetails]";
                sqlCmd.Parameters.Add(new SqlParameter("CustomerID", CustomerID));
                if (UserID != null)
                    sqlCmd.Parameters.Add(new SqlParameter("UserID", UserID));
                SqlDataAdapter sqlAdap = new SqlDataAdapter();
                sqlAdap.SelectCommand = sqlCmd;

                // The names pair a details table with a menu table for each section, and
                // processSideMenu reads them by name. Each mapping must sit at the position where
                // the procedure returns that result set, and the Payement spelling must be the
                // same here and in the lookups below.
                sqlAdap.TableMappings.Add("Table", "ShopDetails");
                sqlAdap.TableMappings.Add("Table1", "ShopWebshopMenu");
                sqlAdap.TableMappings.Add("Table2", "UserDetails");
                sqlAdap.TableMappings.Add("Table3", "UserWebshopMenu");
                sqlAdap.TableMappings.Add("Table4", "PayementDetails");
                sqlAdap.TableMappings.Add("Table5", "PayementWebshopMenu");
                sqlAdap.TableMappings.Add("Table6", "CurrencyDetails");
                sqlAdap.TableMappings.Add("Table7", "CurrencyWebshopMenu");
                sqlAdap.TableMappings.Add("Table8", "WebshopColorDetails");
                sqlAdap.TableMappings.Add("Table9", "WebshopColorMenu");
                sqlAdap.TableMappings.Add("Table10", "CategoriesDetails");
                sqlAdap.TableMappings.Add("Table11", "CategoriesSideMenu");
                sqlAdap.TableMappings.Add("Table12", "ProductsDetails");
                sqlAdap.TableMappings.Add("Table13", "ProductsSideMenu");
                sqlAdap.TableMappings.Add("Table14", "LanguagesDetails");
                sqlAdap.TableMappings.Add("Table15", "LanguagesSideMenu");
                sqlAdap.TableMappings.Add("Table16", "FooterTranslation");
                sqlAdap.TableMappings.Add("Table17", "FooterSideMenu");
                sqlAdap.Fill(ds);

                // The order of these Add calls sets the order of the menu entries callers receive.
                sideMenu.Add(processSideMenu(ds, "ShopDetails", "ShopWebshopMenu"));
                sideMenu.Add(processSideMenu(ds, "UserDetails", "UserWebshopMenu"));
                sideMenu.Add(processSideMenu(ds, "PayementDetails", "PayementWebshopMenu"));
                sideMenu.Add(processSideMenu(ds, "CurrencyDetails", "CurrencyWebshopMenu"));
                sideMenu.Add(processSideMenu(ds, "WebshopColorDetails", "WebshopColorMenu"));
                sideMenu.Add(processSideMenu(ds, "CategoriesDetails", "CategoriesSideMenu"));
                sideMenu.Add(processSideMenu(ds, "ProductsDetails", "ProductsSideMenu"));
                sideMenu.Add(processSideMenu(ds, "LanguagesDetails", "LanguagesSideMenu"));
                // The footer's details table lists one field per row instead of one per column, so
                // it goes through processSideMenuByData.
                sideMenu.Add(processSideMenuByData(ds, "FooterTranslation", "FooterSideMenu"));

            }
            catch (Exception ex) { throw ex; }
            finally { this.CloseConnection(connection); }

            return sideMenu;
        }

        /// <summary>
        /// Turns one details/menu table pair into a menu item. Name, URL and IsCompleted come from
        /// the first menu row. Fields gets one entry per column of every details row, named after
        /// the column, so 2 details rows with 3 columns give 6 fields. The menu table must exist.
        /// Each details value must convert with Convert.ToBoolean, which throws
        /// InvalidCastException on DBNull. An empty menu table returns a new item without setting
        /// any of its properties.
        /// </summary>
        private WebshopSideMenuModal processSideMenu(DataSet ds, string detailsTableName, string menuTableName)
        {
            WebshopSideMenuModal menuItem = new WebshopSideMenuModal();
            DataTable dtMenuItem = ds.Tables[menuTableName];

            if (dtMenuItem.Rows.Count > 0)
            {

                List<Field> _fields = new List<Field>();
                Field valid;

                DataTable dtFields = ds.Tables[detailsTableName];
                if (dtFields != null)
                {
                    foreach (DataRow dr in dtFields.Rows)
                    {
                        for (int i = 0; i < dtFields.Columns.Count; i++)
                        {
                            valid = new Field();
                            valid.FieldName = dtFields.Columns[i].ColumnName;
                            valid.IsValidated = Convert.ToBoolean(dr[dtFields.Columns[i].ColumnName]);
                            _fields.Add(valid);
                        }
                    }
                }

                // Only the first menu row is read, whatever the table's row count.
                menuItem.Name = dtMenuItem.Rows[0]["Name"].ToString();
                menuItem.URL = dtMenuItem.Rows[0]["URL"].ToString();
                menuItem.IsCompleted = Convert.ToInt32(dtMenuItem.Rows[0]["IsCompleted"]);
                menuItem.Fields = _fields;
            }
            return menuItem;
        }

        /// <summary>
        /// Variant of processSideMenu for a details table that lists fields as rows. Each row's
        /// Name becomes FieldName and its IsValid column the flag, so 4 footer rows give 4 fields.
        /// The menu item itself is filled the same way, from the first menu row.
        /// </summary>
        private WebshopSideMenuModal processSideMenuByData(DataSet ds, string detailsTableName, string menuTableName)
        {
            WebshopSideMenuModal menuItem = new WebshopSideMenuModal();
            DataTable dtMenuItem = ds.Tables[menuTableName];

            if (dtMenuItem.Rows.Count > 0)
            {

                List<Field> _fields = new List<Field>();
                Field valid;

                DataTable dtFields = ds.Tables[detailsTableName];
                if (dtFields != null)
                {
                    foreach (DataRow dr in dtFields.Rows)
                    {

                        valid = new Field();
                        valid.FieldName = dr["Name"].ToString();
                        valid.IsValidated = Convert.ToBoolean(dr["IsValid"]);
                        _fields.Add(valid);

                    }
                }

                menuItem.Name = dtMenuItem.Rows[0]["Name"].ToString();
                menuItem.URL = dtMenuItem.Rows[0]["URL"].ToString();
                menuItem.IsCompleted = Convert.ToInt32(dtMenuItem.Rows[0]["IsCompleted"]);
                menuItem.Fields = _fields;
            }
            return menuItem;
        }

        /// <summary>
        /// Reads the bank name, account, SWIFT and IBAN numbers for the given customer from
        /// GetBankDetails, taking only the first row. DBNull values become empty strings, and the
        /// IBAN is read from the IBANNumber column. With no rows, a BankDetails with default
        /// properties is returned, never null.
        /// </summary>
        public BankDetails getBankDetails(int parentCustomerID)
        {
            var bankDetailsObj = new BankDetails();

            DataSet ds = new DataSet();

            var connection = OpenConnection();

            try
            {
                SqlCommand sqlCmd = connection.CreateCommand();
                sqlCmd.CommandType = CommandType.StoredProcedure;
                sqlCmd.CommandText = @"[dbo].[GetBankDetails]";
                sqlCmd.Parameters.Add(new SqlParameter("CustomerID", parentCustomerID));
                SqlDataAdapter sqlAdap = new SqlDataAdapter();
                sqlAdap.SelectCommand = sqlCmd;

                sqlAdap.TableMappings.Add("Table", "Customers");
                sqlAdap.Fill(ds);

                if (ds.Tables[0].Rows.Count > 0)
                {
                    bankDetailsObj.BankName = ds.Tables["Customers"].Rows[0]["BankName"].ToString();
                    bankDetailsObj.AccountNumber = ds.Tables["Customers"].Rows[0]["AccountNumber"].ToString();
                    bankDetailsObj.SwiftNumber = ds.Tables["Customers"].Rows[0]["SwiftNumber"].ToString();
                    bankDetailsObj.IbanNumber = ds.Tables["Customers"].Rows[0]["IBANNumber"].ToString();
                }
            }
            catch (Exception ex) { throw ex; }
            finally { this.CloseConnection(connection); }

            return bankDetailsObj;
        }

        /// <summary>
        /// Lists reward point credits for a user from GetRewardCreditHistory, one RewardPoints per
        /// row. CreatedOn is kept as the string its value's ToString gives, which for a date
        /// depends on the current culture. RewardPoints goes through Convert.ToDecimal, which
        /// throws on DBNull. Status becomes IsActive as text. No rows gives an empty list.
        /// </summary>
        public List<RewardPoints> GetRewaredCreditHistroy(Int32 UserId)
        {
            var rewardPoints = new List<RewardPoints>();

            DataSet ds = new DataSet();

            var connection = OpenConnection();

            try
            {
                SqlCommand sqlCmd = connection.CreateCommand();
                sqlCmd.CommandType = CommandType.StoredProcedure;
                sqlCmd.CommandText = @"[dbo].[GetRewardCreditHistory]";
                sqlCmd.Parameters.Add(new SqlParameter("UserId", UserId));
                SqlDataAdapter sqlAdap = new SqlDataAdapter();
                sqlAdap.SelectCommand = sqlCmd;

                sqlAdap.TableMappings.Add("Table", "RewardHistory");
                sqlAdap.Fill(ds);

                if (ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        var objreward = new RewardPoints()
                        {

                            RewardAddedOn = dr["CreatedOn"].ToString(),
                            InitialRewardPoints = Convert.ToDecimal(dr["RewardPoints"]),
                            IsActive = (dr["Status"].ToString())
                        };
                        rewardPoints.Add(objreward);
                    }
                }


            }
            catch (Exception ex) { throw ex; }
            finally { this.CloseConnection(connection); }

            return rewardPoints;
        }

        /// <summary>
        /// Lists where a user's reward points were used, from GetRewardPointUsage. UsedPoint,
        /// Quantity and OrderID fall back to 0 on DBNull. Convert.ToString turns DBNull into an
        /// empty string. The product name is read from the PropertyValue column.
        /// </summary>
        public List<RewardUsage> UsedRewardHistory(Int32 UserId)
        {
            var rewardUsage = new List<RewardUsage>();

            DataSet ds = new DataSet();

            var connection = OpenConnection();

            try
            {
                SqlCommand sqlCmd = connection.CreateCommand();
                sqlCmd.CommandType = CommandType.StoredProcedure;
                sqlCmd.CommandText = @"[dbo].[GetRewardPointUsage]";
                sqlCmd.Parameters.Add(new SqlParameter("UserId", UserId));
                SqlDataAdapter sqlAdap = new SqlDataAdapter();
                sqlAdap.SelectCommand = sqlCmd;

                sqlAdap.TableMappings.Add("Table", "GetRewardPointUsage");
                sqlAdap.Fill(ds);

                if (ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        var objRewardUsage = new RewardUsage()
                        {
                            UsedPoint = (dr["UsedPoint"] != DBNull.Value) ? Convert.ToDecimal(dr["UsedPoint"]) : 0,
                            OrderIdManual = Convert.ToString(dr["OrderIdManual"]),
                            ProductName = dr["PropertyValue"].ToString(),
                            Quantity = (dr["Quantity"] != DBNull.Value) ? Convert.ToInt32(dr["Quantity"]) : 0,
                            Username = Convert.ToString(dr["Username"]),
                            CompanyName = Convert.ToString(dr["CompanyName"]),
                            OrderID = (dr["OrderID"] != DBNull.Value) ? Convert.ToInt32(dr["OrderID"]) : 0,
                        };
                        rewardUsage.Add(objRewardUsage);
                    }
                }


            }
            catch (Exception ex) { throw ex; }
            finally { this.CloseConnection(connection); }

            return rewardUsage;
        }

        /// <summary>
        /// Returns one page of a user's reward statement from GetRewardStatement. The procedure
        /// does the paging from PageSize and PageIndex.
        /// </summary>
        public DataTable RewardStatement(int UserId, int PageSize, int PageIndex)
        {
            DataTable dt = new DataTable();

            DataTable dt1 = new DataTable();

            var connection = OpenConnection();
            try
            {
                SqlCommand sqlCmd = connection.CreateCommand();
                sqlCmd.CommandType = CommandType.StoredProcedure;
                sqlCmd.CommandText = @"[dbo].[GetRewardStatement]";
                sqlCmd.Parameters.Add(new SqlParameter("UserId", UserId));
                sqlCmd.Parameters.Add(new SqlParameter("PageSize", PageSize));
                sqlCmd.Parameters.Add(new SqlParameter("PageIndex", PageIndex));
                SqlDataAdapter adapter = new SqlDataAdapter(sqlCmd);

                // Filling a DataTable rather than a DataSet keeps only the first result set the
                // procedure returns.
                adapter.Fill(dt1);
            }
            catch (Exception ex) { throw ex; }
            finally { this.CloseConnection(connection); }
            return dt1;
        }

        /// <summary>
        /// Sends one reward point entry to CreditRewards, with Action and IsPointAdd passed through
        /// unchanged for the procedure to act on. It returns the integer in the first column of the
        /// first row of the result.
        /// </summary>
        public int CreditRewardPoints(AddRewards ObjAddRewards)
        {
            int Id = 0;
            var connection = OpenConnection();
            try
            {
                SqlCommand sqlCmd = connection.CreateCommand();
                sqlCmd.CommandType = CommandType.StoredProcedure;
                sqlCmd.CommandText = @"[dbo].[CreditRewards]";
                sqlCmd.Parameters.Add(new SqlParameter("UserId", ObjAddRewards.UserId));
                sqlCmd.Parameters.Add(new SqlParameter("RewardPoints", ObjAddRewards.RewardPoints));
                sqlCmd.Parameters.Add(new SqlParameter("CampaignId", ObjAddRewards.CampaignId));
                sqlCmd.Parameters.Add(new SqlParameter("ExpairyDate", ObjAddRewards.ExpairyDate));
                sqlCmd.Parameters.Add(new SqlParameter("Active", ObjAddRewards.IsActive));
                sqlCmd.Parameters.Add(new SqlParameter("Desc", ObjAddRewards.Desc));
                sqlCmd.Parameters.Add(new SqlParameter("Action", ObjAddRewards.Action));
                sqlCmd.Parameters.Add(new SqlParameter("IsPointAdd", ObjAddRewards.IsPointAdd));

                // ExecuteScalar gives null when there is no result, and Convert.ToInt32(null) is
                // 0, so 0 also stands for no returned value. A DBNull result makes Convert.ToInt32
                // throw InvalidCastException, which is rethrown.
                Id = Convert.ToInt32(sqlCmd.ExecuteScalar());


            }
            catch (Exception ex) { throw ex; }
            finally { this.CloseConnection(connection); }

            return Id;

        }

        /// <summary>
        /// Returns the first result set of GetCampaign as a DataTable. The adapter is disposed by
        /// the using block, and the connection is closed in finally.
        /// </summary>
        public DataTable GetCampaignMaster()
        {
            DataTable dt1 = new DataTable();

            var connection = OpenConnection();


            try
            {
                SqlCommand sqlCmd = connection.CreateCommand();
                sqlCmd.CommandType = CommandType.StoredProcedure;
                sqlCmd.CommandText = @"[dbo].[GetCampaign]";
                using (SqlDataAdapter adapter = new SqlDataAdapter(sqlCmd))
                {
                    adapter.Fill(dt1);
                }

            }
            catch (Exception ex) { throw ex; }
            finally { this.CloseConnection(connection); }

            return dt1;
        }
        /// <summary>
        /// Returns the first result set of GetRewardPoints for a user as a DataTable, empty when
        /// the procedure returns no rows.
        /// </summary>
        public DataTable GetRewardPoints(int UserId)
        {
            DataTable dt1 = new DataTable();
            var connection = OpenConnection();
            try
            {
                SqlCommand sqlCmd = connection.CreateCommand();
                sqlCmd.CommandType = CommandType.StoredProcedure;
                sqlCmd.CommandText = @"[dbo].[GetRewardPoints]";
                sqlCmd.Parameters.Add(new SqlParameter("UserId", UserId));
                using (SqlDataAdapter adapter = new SqlDataAdapter(sqlCmd))
                {
                    adapter.Fill(dt1);
                }

            }
            catch (Exception ex) { throw ex; }
            finally { this.CloseConnection(connection); }

            return dt1;
        }

        #endregion

        #region Inner Classes

        /// <summary>
        /// The nested mappers derive from BaseClass but open no connection. They only turn the
        /// child rows that ProcessDataSet selects into model lists.
        /// </summary>
        public class CustomerLanguages : BaseClass
        {
            public CustomerLanguages()
            {

            }

            /// <summary>
            /// One CustomerLanguage per row. All four columns are cast directly, so none may be
            /// DBNull. An empty row set gives an empty list.
            /// </summary>
            public List<CustomerLanguage> ProcessRow(IEnumerable<DataRow> rows)
            {
                var CusLang = new List<CustomerLanguage>();
                CustomerLanguage lang;
                foreach (DataRow dr in rows)
                {
                    lang = new Models.CustomerLanguage()
                    {
                        CustomerID = (Int32)dr["CustomerID"],
                        LanguageID = (Int32)dr["LanguageID"],
                        Position = (Int32)dr["Position"],
                        IsDefault = (Boolean)dr["IsDefault"]
                    };

                    CusLang.Add(lang);
                }

                return CusLang;
            }
        }

        /// <summary>
        /// Mapper for the currency rows a customer offers, used by ProcessDataSet with rows already
        /// filtered by CustomerID.
        /// </summary>
        public class CustomerCurrencies : BaseClass
        {
            public CustomerCurrencies()
            {

            }

            /// <summary>
            /// Same shape as the language mapper: CustomerID, CurrencyID, Position and IsDefault
            /// are all cast directly and must hold values.
            /// </summary>
            public List<CustomerCurrency> ProcessRow(IEnumerable<DataRow> rows)
            {
                var CusCrncs = new List<CustomerCurrency>();
                CustomerCurrency Crnc;
                foreach (DataRow dr in rows)
                {
                    Crnc = new CustomerCurrency()
                    {
                        CustomerID = (Int32)dr["CustomerID"],
                        CurrencyID = (Int32)dr["CurrencyID"],
                        Position = (Int32)dr["Position"],
                        IsDefault = (Boolean)dr["IsDefault"]

                    };

                    CusCrncs.Add(Crnc);
                }

                return CusCrncs;

            }

        }

        /// <summary>
        /// Mapper for customer user guide rows, called by ProcessDataSet with rows already filtered
        /// by CustomerID.
        /// </summary>
        public class CustomerUserGuides : BaseClass
        {
            public CustomerUserGuides()
            {

            }

            /// <summary>
            /// Reads the language code from the LangageCode column and builds FileURL from
            /// FilesURL40, /CustomerUserGuides/ and the file name. A file guide.pdf therefore gets
            /// that setting followed by /CustomerUserGuides/guide.pdf.
            /// </summary>
            public List<CustomerUserGuide> ProcessRow(IEnumerable<DataRow> rows)
            {
                var CusUserGuides = new List<CustomerUserGuide>();
                CustomerUserGuide Crnc;
                foreach (DataRow dr in rows)
                {
                    Crnc = new CustomerUserGuide()
                    {
                        CustomerID = (Int32)dr["CustomerID"],
                        LanguageID = (Int32)dr["LanguageID"],
                        LanguageCode = dr["LangageCode"].ToString(),
                        FileName = dr["FileName"].ToString(),
                        FileURL = ConfigurationManager.AppSettings["FilesURL40"] + "/CustomerUserGuides/" + dr["FileName"].ToString()


                    };

                    CusUserGuides.Add(Crnc);
                }

                return CusUserGuides;

            }

        }

        /// <summary>
        /// Mapper for a customer's child customers, reduced to ID and name.
        /// </summary>
        public class ChildCustomers : BaseClass
        {
            public ChildCustomers()
            {

            }

            /// <summary>
            /// Maps rows to BasicCustomer from ChildCustomerID and ChildCustomerName. The parent's
            /// CustomerID column is used only by the Select that picked these rows.
            /// </summary>
            public List<BasicCustomer> ProcessRow(IEnumerable<DataRow> rows)
            {
                var cusList = new List<BasicCustomer>();
                BasicCustomer cus;
                foreach (DataRow dr in rows)
                {
                    cus = new BasicCustomer()
                    {
                        CustomerID = (Int32)dr["ChildCustomerID"],
                        Name = dr["ChildCustomerName"].ToString()
                    };

                    cusList.Add(cus);
                }

                return cusList;
            }
        }

        #endregion
    }
}
