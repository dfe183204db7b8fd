/*
 * Reads and writes user accounts in SQL Server, mostly through stored procedures, and maps the
 * returned rows into User and related model objects. Each method that talks to the database opens
 * a connection through the base class, runs one command or a short sequence of commands, and
 * closes the connection in a finally block. Read methods fill a DataSet whose table mappings name
 * the procedure's result sets by position. They then pass it to a Process method, which turns rows
 * into objects and attaches child rows filtered by UserID. Passwords are stored as GetHash of the
 * plain password followed by a per-user GUID string, and every method here that sets or checks a
 * password rebuilds that same text before hashing. Static helpers at the end build the hash and
 * test password strength.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Configuration;
using Models;

namespace DataLayer
{
    /// <summary>
    /// Data-access class for users. It relies on OpenConnection and CloseConnection from BaseClass,
    /// which every database method below pairs inside try and finally.
    /// </summary>
    public class Users : BaseClass
    {
        /// <summary>
        /// Loads one user in the detail shape, with roles, tokens, extra delivery addresses and
        /// product roles. It returns null when the procedure yields no user row. distributorUserID
        /// is added only when it has a value. The five mapped result sets are exactly the tables
        /// that ProcessUsersDataSet reads when list is false; if one is missing, the lookup of that
        /// table by name inside the processing step fails.
        /// </summary>
        public User getUser(int userID, bool returnAllDeliveryAddresses, int? distributorUserID = null)
        {
            // Stays null unless the filled Users table has at least one row, so callers must be
            // ready for a null result.
            User user = null;
            List<User> users = new List<User>();

            DataSet ds = new DataSet();
            SqlConnection conn = OpenConnection();

            try
            {
                // The command is created from this connection, so it runs on the same connection
                // that the finally block closes.
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetUser]";  // name of stored procedure
                cmd.Parameters.Add(new SqlParameter("UserID", userID));
                //For distributors
                if (distributorUserID != null)
                    cmd.Parameters.Add(new SqlParameter("DistributorUserID", distributorUserID));
                // SqlDataAdapter's SelectCommand executes the StoredProcedure.
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                // The order in which tables are added is important, this is the order in which they will be created in the DataSet
                da.TableMappings.Add("Table", "Users");
                da.TableMappings.Add("Table1", "Roles");
                da.TableMappings.Add("Table2", "Tokens");
                da.TableMappings.Add("Table3", "AdditionalDeliveryAddresses");
                da.TableMappings.Add("Table4", "ProductRoles");
                // Fill runs the procedure and names its result sets by position: the first becomes
                // Users, the second Roles, and so on. A result set beyond the fifth keeps its
                // default name and is never read by the processing step.
                da.Fill(ds);

                // Passing false selects the detail shape, which reads Tokens and
                // AdditionalDeliveryAddresses. Only the first user is kept, so any further rows
                // from the procedure are dropped.
                users = ProcessUsersDataSet(ds, false, returnAllDeliveryAddresses);
                if (users.Count > 0)
                    user = users.First();
            }
            catch (Exception ex)
            {
                // Passes the exception to the caller; the finally block below still releases the
                // connection.
                throw ex;
                // cannot deal with it here, throw an error message
            }
            finally
            {
                // Runs on success and on failure alike, so the connection opened at the start is
                // released in both cases.
                CloseConnection(conn);
            }
            // See Chapter 4 section 2.8 Connection pooling
            return user;
        }

        #region Interym

        /// <summary>
        /// Same lookup as getUser, through the same procedure, but it sends Deleted instead of
        /// DistributorUserID. Deleted is added even when null. A SqlParameter whose Value is null
        /// is treated as not supplied, so in that case the procedure's own default for Deleted
        /// applies.
        /// </summary>
        public User getDeletedUser(int userID, bool returnAllDeliveryAddresses, bool? Deleted)
        {
            User user = null;
            List<User> users = new List<User>();

            DataSet ds = new DataSet();
            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetUser]";  // name of stored procedure
                cmd.Parameters.Add(new SqlParameter("UserID", userID));
                cmd.Parameters.Add(new SqlParameter("Deleted", Deleted));
                // SqlDataAdapter's SelectCommand executes the StoredProcedure.
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                // The order in which tables are added is important, this is the order in which they will be created in the DataSet
                da.TableMappings.Add("Table", "Users");
                da.TableMappings.Add("Table1", "Roles");
                da.TableMappings.Add("Table2", "Tokens");
                da.TableMappings.Add("Table3", "AdditionalDeliveryAddresses");
                da.TableMappings.Add("Table4", "ProductRoles");
                da.Fill(ds);

                // The result goes through the detail shape just as in getUser, so the procedure
                // must return the same five result sets in this mode too.
                users = ProcessUsersDataSet(ds, false, returnAllDeliveryAddresses);
                if (users.Count > 0)
                    user = users.First();
            }
            catch (Exception ex)
            {
                throw ex;
                // cannot deal with it here, throw an error message
            }
            finally
            {
                CloseConnection(conn);
            }
            // See Chapter 4 section 2.8 Connection pooling
            return user;
        }

        #endregion

        /// <summary>
        /// Returns one page of users that match the filters, built in the list shape. The bool
        /// flags deleted and includChildShopUsers are sent as 1 or 0, while IsRequireUsersApproved
        /// goes as a bool. Only three result sets are mapped. That is why processing uses the list
        /// shape, which never reads Tokens or AdditionalDeliveryAddresses.
        /// </summary>
        public List<User> getUsers(int pageSize, int pageIndex, bool deleted, int customerID, int roleID, string username, string name, string companyName, string email, string country, string roleCode, bool IsRequireUsersApproved, int? distributorUserID = null, bool includChildShopUsers = false)
        {
            List<User> users = new List<User>();

            DataSet ds = new DataSet();
            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetUsers]";  // name of stored procedure
                cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                // The conditional turns the flag into an int 1 or 0; SQL Server accepts either an
                // int or a bool for a bit parameter.
                cmd.Parameters.Add(new SqlParameter("Deleted", (deleted ? 1 : 0)));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                cmd.Parameters.Add(new SqlParameter("RoleID", roleID));
                cmd.Parameters.Add(new SqlParameter("IsRequireUsersApproved", IsRequireUsersApproved));
                // From here on, each text filter is attached only when it is not null. A null
                // filter is left out of the call entirely, while an empty string is still sent as
                // a value, so the two make different requests.
                if (username != null) cmd.Parameters.Add(new SqlParameter("Username", username));
                if (name != null) cmd.Parameters.Add(new SqlParameter("Name", name));
                if (companyName != null) cmd.Parameters.Add(new SqlParameter("CompanyName", companyName));
                if (email != null) cmd.Parameters.Add(new SqlParameter("Email", email));
                if (country != null) cmd.Parameters.Add(new SqlParameter("CountryCode", country));
                if (roleCode != null) cmd.Parameters.Add(new SqlParameter("RoleCode", roleCode));
                //for distributors
                if (distributorUserID != null)
                    cmd.Parameters.Add(new SqlParameter("DistributorUserID", distributorUserID));
                // Unlike DistributorUserID just above, this flag is always sent, with 0 when child
                // shop users are not wanted.
                cmd.Parameters.Add(new SqlParameter("IncludChildShopUsers", (includChildShopUsers ? 1 : 0)));
                // SqlDataAdapter's SelectCommand executes the StoredProcedure.
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                // The order in which tables are added is important, this is the order in which they will be created in the DataSet
                da.TableMappings.Add("Table", "Users");
                da.TableMappings.Add("Table1", "Roles");
                // Here ProductRoles is the third result set, not the fifth as in GetUser, so this
                // mapping must not be copied from getUser or the reverse.
                da.TableMappings.Add("Table2", "ProductRoles");
                da.Fill(ds);

                // list is true and returnAllDeliveryAddresses is false. The list shape fills
                // CustomerName and TotalItemsCount and never touches the Tokens or
                // AdditionalDeliveryAddresses tables, which this call does not load.
                users = ProcessUsersDataSet(ds, true, false);
            }
            catch (Exception ex)
            {
                throw ex;
                // cannot deal with it here, throw an error message
            }
            finally
            {
                CloseConnection(conn);
            }
            // See Chapter 4 section 2.8 Connection pooling
            return users;
        }

        /// <summary>
        /// Turns each row of the Users table into a User, in the order the rows arrived. list
        /// chooses between two field sets. The detail shape also reads country names,
        /// UserActiveBudgetID and the approval flags, attaches tokens and extra delivery addresses,
        /// and derives isSupplierAdmin and isWebshopDistributor. Columns read without a
        /// Columns.Contains check must exist in the result. Plain casts such as
        /// (bool)dr["FirstLogin"] or (int)dr["CustomerID"] throw when the database value is null.
        /// </summary>
        public List<User> ProcessUsersDataSet(DataSet ds, bool list, bool returnAllDeliveryAddresses)
        {
            List<User> users = new List<User>();
            User user;

            // The Users table is looked up by its mapped name, so the DataSet must come from a
            // Fill with a mapping for "Users", as all three callers here set up.
            foreach (DataRow dr in ds.Tables["Users"].Rows)
            {
                if (list)
                {
                    // List shape. A null text column becomes an empty string through ToString.
                    // Each URL field is built only when its file name is not null: the FilesURL40
                    // app setting, then "/UserImages/" or "/UserDocuments/", then the name, so
                    // pic.png gives FilesURL40 + "/UserImages/pic.png". Columns that a procedure
                    // may omit, such as RewardPoints or FirstName, are read only after
                    // Columns.Contains; when absent or null they fall back to 0.00m, null, false
                    // or "".
                    user = new User
                    {
                        UserID = (int)dr["UserID"],
                        Password = dr["Password"].ToString(),
                        HashKey = dr["UserGuid"].ToString(),

                        CustomerID = (int)dr["CustomerID"],
                        CustomerName = dr["CustomerName"] != DBNull.Value ? dr["CustomerName"].ToString() : null, //Only for SuperAdmin in Admin Reports page
                        LanguageID = (int)dr["LanguageID"],
                        CurrencyID = (int)dr["CurrencyID"],
                        UserLanguageCode = dr["UserLanguageCode"] != DBNull.Value ? dr["UserLanguageCode"].ToString() : null,
                        UserCurrencyCode = dr["UserCurrencyCode"] != DBNull.Value ? dr["UserCurrencyCode"].ToString() : null,
                        Name = dr["Name"].ToString(),
                        JobPosition = dr["JobPosition"].ToString(),
                        CompanyName = dr["CompanyName"].ToString(),
                        PhoneNumber = dr["PhoneNumber"].ToString(),
                        UserName = dr["Username"].ToString(),
                        Email = dr["Email"].ToString(),
                        EmailForInvoices = dr["EmailForInvoices"].ToString(),
                        Address = dr["Address"].ToString(),
                        Address2 = dr["Address2"].ToString(),
                        Address3 = dr["Address3"].ToString(),
                        City = dr["City"].ToString(),
                        PostalCode = dr["PostalCode"].ToString(),
                        Country = dr["Country"].ToString(),
                        DeliveryCompanyName = dr["DeliveryCompanyName"].ToString(),
                        DeliveryPhoneNumber = dr["DeliveryPhoneNumber"].ToString(),
                        DeliveryContactPerson = dr["DeliveryContactPerson"].ToString(),
                        DeliveryAddress = dr["DeliveryAddress"].ToString(),
                        DeliveryAddress2 = dr["DeliveryAddress2"].ToString(),
                        DeliveryAddress3 = dr["DeliveryAddress3"].ToString(),
                        DeliveryCity = dr["DeliveryCity"].ToString(),
                        DeliveryPostalCode = dr["DeliveryPostalCode"].ToString(),
                        DeliveryCountry = dr["DeliveryCountry"].ToString(),
                        DeliveryEmail = Convert.ToString(dr["DeliveryEmail"]),
                        DeliveryInstructions = Convert.ToString(dr["DeliveryInstructions"]),
                        Department = dr["Department"].ToString(),
                        Comment = dr["Comment"].ToString(),
                        ImageName = dr["ImageName"].ToString(),
                        ImageURL = dr["ImageName"] != DBNull.Value ? ConfigurationManager.AppSettings["FilesURL40"] + "/UserImages/" + dr["ImageName"].ToString() : null,
                        PanImageName = dr["PanImageName"].ToString(),
                        PanImageUrl = dr["PanImageName"] != DBNull.Value ? ConfigurationManager.AppSettings["FilesURL40"] + "/UserDocuments/" + dr["PanImageName"].ToString() : null,
                        GSTImageName = dr["GSTImageName"].ToString(),
                        GSTImageUrl = dr["GSTImageName"] != DBNull.Value ? ConfigurationManager.AppSettings["FilesURL40"] + "/UserDocuments/" + dr["GSTImageName"].ToString() : null,
                        ROCImageName = dr["ROCImageName"].ToString(),
                        ROCImageUrl = dr["ROCImageName"] != DBNull.Value ? ConfigurationManager.AppSettings["FilesURL40"] + "/UserDocuments/" + dr["ROCImageName"].ToString() : null,
                        UserType = dr["UserType"].ToString(),
                        FirstLogin = (bool)dr["FirstLogin"],
                        VAT = dr["VAT"].ToString(),
                        PaymentByInvoice = dr["PaymentByInvoice"] == DBNull.Value ? default(bool?) : (bool)dr["PaymentByInvoice"],
                        PaymentByCard = dr["PaymentByCard"] == DBNull.Value ? default(bool?) : (bool)dr["PaymentByCard"],
                        isDeleted = dr["isDeleted"] == DBNull.Value ? default(bool?) : (bool)dr["isDeleted"],
                        TotalItemsCount = dr["TotalItemsCount"] != DBNull.Value ? (int?)dr["TotalItemsCount"] : default(int?),
                        isSameAsInvoiceAddress = dr["isSameAsInvoiceAddress"] == DBNull.Value ? default(bool?) : (bool)dr["isSameAsInvoiceAddress"],
                        UserCreatedDate = dr["UserCreatedDate"] == DBNull.Value ? default(DateTime?) : (DateTime)dr["UserCreatedDate"],//Only for SuperAdmin in Admin Reports page
                        LastActivityDate = dr["LastActivityDate"] == DBNull.Value ? default(DateTime?) : (DateTime)dr["LastActivityDate"],//Only for SuperAdmin in Admin Reports page
                        isTermsAndPolicyAccepted = new bool?((bool)dr["isTermsAndPolicyAccepted"]),
                        SupplierID = dr["SupplierID"] != DBNull.Value ? (int?)dr["SupplierID"] : default(int?),
                        UndersupplierID = dr["UndersupplierID"] != DBNull.Value ? (int?)dr["UndersupplierID"] : default(int?),
                        CustomerTheme = dr["CustomerTheme"].ToString(),
                        CustomerImage = dr["CustomerImage"].ToString(),
                        DomainName = dr["DomainName"].ToString(),
                        ContactNumber = dr["ContactNumber"].ToString(),
                        ContactEmail = dr["ContactEmail"].ToString(),
                        EANNumber = dr["EANNumber"].ToString(),
                        DiscountPercentage = (ds.Tables["Users"].Columns.Contains("DiscountPercentage") ?
                                                (dr["DiscountPercentage"] != DBNull.Value ?
                                                    (double?)dr["DiscountPercentage"] : default(double?)) : default(double?)),
                        Roles = new Roles().ProcessDataRows(ds.Tables["Roles"].Select(string.Format("UserID = {0}", (int)dr["UserID"]))),
                        ProductRoles = ProcessProductRoles(ds.Tables["ProductRoles"].Select(string.Format("UserID = {0}", (int)dr["UserID"]))),
                        IsWebshopDropdownEnableStatus = new bool?((bool)dr["IsWebshopDropdownEnableStatus"]),
                        IsOpenBookEnableStatus = new bool?((bool)dr["IsOpenBookEnableStatus"]),  //for check webshop have openbook access or not
                        CustomerWebsite = dr["CustomerWebsite"].ToString(),
                        RewardPoints = ((System.Data.DataRow)dr).Table.Columns.Contains("RewardPoints") ? dr["RewardPoints"] == DBNull.Value ? 0.00m : Convert.ToDecimal(dr["RewardPoints"]) : 0.00m,
                        InitialReward = ((System.Data.DataRow)dr).Table.Columns.Contains("InitialReward") ? dr["InitialReward"] == DBNull.Value ? 0.00m : Convert.ToDecimal(dr["InitialReward"]) : 0.00m,
                        InitialPointAdded = ((System.Data.DataRow)dr).Table.Columns.Contains("InitialPointAdded") ? dr["InitialPointAdded"] == DBNull.Value ? null : Convert.ToString(dr["InitialPointAdded"]) : null,
                        KYCStatus = ((System.Data.DataRow)dr).Table.Columns.Contains("KYCStatus") ? dr["KYCStatus"] != DBNull.Value ? Convert.ToBoolean(dr["KYCStatus"]) : false : false,
                        FirstName = ((System.Data.DataRow)dr).Table.Columns.Contains("FirstName") ? dr["FirstName"] == DBNull.Value ? "" : Convert.ToString(dr["FirstName"]) : "",
                        LastName = ((System.Data.DataRow)dr).Table.Columns.Contains("LastName") ? dr["LastName"] == DBNull.Value ? "" : Convert.ToString(dr["LastName"]) : "",
                        Salutation = ((System.Data.DataRow)dr).Table.Columns.Contains("Salutation") ? dr["Salutation"] == DBNull.Value ? "" : Convert.ToString(dr["Salutation"]) : "",
                    };
                }
                else
                {
                    // Detail shape. A database null in IsRequireUsersApproved becomes true and one
                    // in RequireUsersApproval becomes false, instead of null. Each child list
                    // comes from DataTable.Select with a filter such as "UserID = 7", so only
                    // child rows with that UserID are attached. A user with no child rows gets
                    // empty lists, and the address step below depends on DeliveryAddresses being a
                    // list.
                    user = new User
                    {
                        UserID = (int)dr["UserID"],
                        Password = dr["Password"].ToString(),
                        HashKey = dr["UserGuid"].ToString(),
                        CustomerID = (int)dr["CustomerID"],
                        LanguageID = (int)dr["LanguageID"],
                        CurrencyID = (int)dr["CurrencyID"],
                        UserLanguageCode = dr["UserLanguageCode"] != DBNull.Value ? dr["UserLanguageCode"].ToString() : null,
                        UserCurrencyCode = dr["UserCurrencyCode"] != DBNull.Value ? dr["UserCurrencyCode"].ToString() : null,
                        Name = dr["Name"].ToString(),
                        JobPosition = dr["JobPosition"].ToString(),
                        CompanyName = dr["CompanyName"].ToString(),
                        PhoneNumber = dr["PhoneNumber"].ToString(),
                        UserName = dr["Username"].ToString(),
                        Email = dr["Email"].ToString(),
                        EmailForInvoices = dr["EmailForInvoices"].ToString(),
                        Address = dr["Address"].ToString(),
                        Address2 = dr["Address2"].ToString(),
                        Address3 = dr["Address3"].ToString(),
                        City = dr["City"].ToString(),
                        PostalCode = dr["PostalCode"].ToString(),
                        Country = dr["Country"].ToString(),
                        DeliveryCompanyName = dr["DeliveryCompanyName"].ToString(),
                        DeliveryPhoneNumber = dr["DeliveryPhoneNumber"].ToString(),
                        DeliveryContactPerson = dr["DeliveryContactPerson"].ToString(),
                        DeliveryAddress = dr["DeliveryAddress"].ToString(),
                        DeliveryAddress2 = dr["DeliveryAddress2"].ToString(),
                        DeliveryAddress3 = dr["DeliveryAddress3"].ToString(),
                        DeliveryCity = dr["DeliveryCity"].ToString(),
                        DeliveryPostalCode = dr["DeliveryPostalCode"].ToString(),
                        DeliveryCountry = dr["DeliveryCountry"].ToString(),
                        DeliveryEmail = Convert.ToString(dr["DeliveryEmail"]),
                        DeliveryInstructions = Convert.ToString(dr["DeliveryInstructions"]),
                        Department = dr["Department"].ToString(),
                        Comment = dr["Comment"].ToString(),
                        ImageName = dr["ImageName"].ToString(),
                        ImageURL = dr["ImageName"] != DBNull.Value ? ConfigurationManager.AppSettings["FilesURL40"] + "/UserImages/" + dr["ImageName"].ToString() : null,
                        PanImageName = dr["PanImageName"].ToString(),
                        PanImageUrl = dr["PanImageName"] != DBNull.Value ? ConfigurationManager.AppSettings["FilesURL40"] + "/UserDocuments/" + dr["PanImageName"].ToString() : null,
                        GSTImageName = dr["GSTImageName"].ToString(),
                        GSTImageUrl = dr["GSTImageName"] != DBNull.Value ? ConfigurationManager.AppSettings["FilesURL40"] + "/UserDocuments/" + dr["GSTImageName"].ToString() : null,
                        ROCImageName = dr["ROCImageName"].ToString(),
                        ROCImageUrl = dr["ROCImageName"] != DBNull.Value ? ConfigurationManager.AppSettings["FilesURL40"] + "/UserDocuments/" + dr["ROCImageName"].ToString() : null,
                        UserType = dr["UserType"].ToString(),
                        FirstLogin = (bool)dr["FirstLogin"],
                        VAT = dr["VAT"].ToString(),
                        PaymentByInvoice = dr["PaymentByInvoice"] == DBNull.Value ? default(bool?) : (bool)dr["PaymentByInvoice"],
                        PaymentByCard = dr["PaymentByCard"] == DBNull.Value ? default(bool?) : (bool)dr["PaymentByCard"],
                        isDeleted = dr["isDeleted"] == DBNull.Value ? default(bool?) : (bool)dr["isDeleted"],


                        //Only for SuperAdmin in Admin Reports page
                        CountryName = dr["CountryName"].ToString(),
                        DeliveryCountryName = dr["DeliveryCountryName"].ToString(),
                        UserActiveBudgetID = dr["UserActiveBudgetID"] == DBNull.Value ? default(int?) : (int)dr["UserActiveBudgetID"],

                        isSameAsInvoiceAddress = dr["isSameAsInvoiceAddress"] == DBNull.Value ? default(bool?) : (bool)dr["isSameAsInvoiceAddress"],
                        UserCreatedDate = dr["UserCreatedDate"] == DBNull.Value ? default(DateTime?) : (DateTime)dr["UserCreatedDate"], 
                        LastActivityDate = dr["LastActivityDate"] == DBNull.Value ? default(DateTime?) : (DateTime)dr["LastActivityDate"],
                        isTermsAndPolicyAccepted = new bool?((bool)dr["isTermsAndPolicyAccepted"]),
                        IsRequireUsersApproved = dr["IsRequireUsersApproved"] != DBNull.Value ? (bool?)dr["IsRequireUsersApproved"] : true,
                        RequireUsersApproval = dr["RequireUsersApproval"] != DBNull.Value ? (bool?)dr["RequireUsersApproval"] : false,
                        SupplierID = dr["SupplierID"] != DBNull.Value ? (int?)dr["SupplierID"] : default(int?),
                        UndersupplierID = dr["UndersupplierID"] != DBNull.Value ? (int?)dr["UndersupplierID"] : default(int?),
                        CustomerTheme = dr["CustomerTheme"].ToString(),
                        CustomerImage = dr["CustomerImage"].ToString(),
                        DomainName = dr["DomainName"].ToString(),
                        ContactNumber = dr["ContactNumber"].ToString(),
                        ContactEmail = dr["ContactEmail"].ToString(),
                        EANNumber = dr["EANNumber"].ToString(),
                        DiscountPercentage = (ds.Tables["Users"].Columns.Contains("DiscountPercentage") ?
                                                (dr["DiscountPercentage"] != DBNull.Value ?
                                                    (double?)dr["DiscountPercentage"] : default(double?)) : default(double?)),
                        Roles = new Roles().ProcessDataRows(ds.Tables["Roles"].Select(string.Format("UserID = {0}", (int)dr["UserID"]))),
                        Tokens = ProcessTokenRows(ds.Tables["Tokens"].Select(string.Format("UserID = {0}", (int)dr["UserID"]))),
                        DeliveryAddresses = ProcessDeliveryAddressesRows(ds.Tables["AdditionalDeliveryAddresses"].Select(string.Format("UserID = {0}", (int)dr["UserID"]))),
                        ProductRoles = ProcessProductRoles(ds.Tables["ProductRoles"].Select(string.Format("UserID = {0}", (int)dr["UserID"]))),
                        IsWebshopDropdownEnableStatus = new bool?((bool)dr["IsWebshopDropdownEnableStatus"]),
                        IsOpenBookEnableStatus = new bool?((bool)dr["IsOpenBookEnableStatus"]),
                        RewardPoints = ((System.Data.DataRow)dr).Table.Columns.Contains("RewardPoints") ? dr["RewardPoints"] == DBNull.Value ? 0.00m : Convert.ToDecimal(dr["RewardPoints"]) : 0.00m,
                        InitialReward = ((System.Data.DataRow)dr).Table.Columns.Contains("InitialReward") ? dr["InitialReward"] == DBNull.Value ? 0.00m : Convert.ToDecimal(dr["InitialReward"]) : 0.00m,
                        InitialPointAdded = ((System.Data.DataRow)dr).Table.Columns.Contains("InitialPointAdded") ? dr["InitialPointAdded"] == DBNull.Value ? null : Convert.ToString(dr["InitialPointAdded"]) : null,
                        KYCStatus = ((System.Data.DataRow)dr).Table.Columns.Contains("KYCStatus") ? dr["KYCStatus"] != DBNull.Value ? Convert.ToBoolean(dr["KYCStatus"]) : false : false,
                        FirstName = ((System.Data.DataRow)dr).Table.Columns.Contains("FirstName") ? dr["FirstName"] == DBNull.Value ? "" : Convert.ToString(dr["FirstName"]) : "",
                        LastName = ((System.Data.DataRow)dr).Table.Columns.Contains("LastName") ? dr["LastName"] == DBNull.Value ? "" : Convert.ToString(dr["LastName"]) : "",
                        Salutation = ((System.Data.DataRow)dr).Table.Columns.Contains("Salutation") ? dr["Salutation"] == DBNull.Value ? "" : Convert.ToString(dr["Salutation"]) : ""
                    };
                    // Either supplier ID is enough. For example, SupplierID null and
                    // UndersupplierID 12 still gives true; only both null gives false.
                    user.isSupplierAdmin = user.SupplierID != null || user.UndersupplierID != null ? true : false; //Add a check here for SUpplierAdmin or not
                    // Role codes are compared in lower case, so a role coded Webshop_Distributor
                    // matches. ToLower is called on the Code of each role checked until one
                    // matches, so a role with a null Code reached before a match throws here.
                    user.isWebshopDistributor = user.Roles.FirstOrDefault(r => r.Code.ToLower() == "webshop_distributor") != null ? true : false;
                    //Sort by default Address first and return all delivery addresses if has additional addresses
                    if (returnAllDeliveryAddresses)
                    {
                        // Builds an entry from the address stored on the user row itself and
                        // inserts it at position 0, ahead of the rows from
                        // AdditionalDeliveryAddresses. It is flagged isAdditionalAddress = false
                        // and gets no UsersDeliveryAddressID, which lets callers tell it apart
                        // from the stored extra addresses.
                        var dadr = new UserDeliveryAddress();
                        dadr.UserID = user.UserID;
                        dadr.DeliveryCompanyName = user.DeliveryCompanyName;
                        dadr.DeliveryContactPerson = user.DeliveryContactPerson;
                        dadr.DeliveryAddress = user.DeliveryAddress;
                        dadr.DeliveryAddress2 = user.DeliveryAddress2;
                        dadr.DeliveryAddress3 = user.DeliveryAddress3;
                        dadr.DeliveryCity = user.DeliveryCity;
                        dadr.DeliveryPostalCode = user.DeliveryPostalCode;
                        dadr.DeliveryCountry = user.DeliveryCountry;
                        dadr.DeliveryCountryName = user.DeliveryCountryName;
                        dadr.DeliveryPhoneNumber = user.DeliveryPhoneNumber;
                        dadr.DeliveryEmail = user.DeliveryEmail;
                        dadr.DeliveryInstructions = user.DeliveryInstructions;
                        dadr.isAdditionalAddress = false;
                        // It becomes the default only when none of the extra addresses is marked
                        // default. With extras flagged false and false, it is the default; if any
                        // extra is flagged true, it is not. The .Value access needs
                        // isDefaultAddress to be set on every extra address, and
                        // ProcessDeliveryAddressesRows always sets it.
                        dadr.isDefaultAddress = user.DeliveryAddresses.FirstOrDefault(x => x.isDefaultAddress.Value) == null ? true : false;

                        user.DeliveryAddresses.Insert(0, dadr);
                    }
                    // This runs after the object is built, so a user with an active budget ends up
                    // with PaymentByInvoice = true whatever the row said.
                    if (user.UserActiveBudgetID != null)
                    {
                        user.PaymentByInvoice = true;
                    }
                }
                users.Add(user);
            }
            return users;
        }

        /// <summary>
        /// Returns one page of users from the inactivity procedure, in the slim shape built by
        /// ProcessUsersWidgetDataSet. A null customerID gives a parameter with no value, so the
        /// procedure's default applies. Only the first result set is mapped; any others keep
        /// default names and are not read.
        /// </summary>
        public List<User> GetUsersWidgetData(int pageSize, int pageIndex, int? customerID, bool includChildShopUsers = false, bool showDeletedUsers = false)
        {
            List<User> users = new List<User>();

            DataSet ds = new DataSet();
            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetUsersInactiveMoreThan12Months]";  // name of stored procedure
                cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                cmd.Parameters.Add(new SqlParameter("IncludChildShopUsers", (includChildShopUsers ? 1 : 0)));
                // Both flags are sent as 1 or 0 and are always present, so the procedure never
                // falls back to its own defaults for them.
                cmd.Parameters.Add(new SqlParameter("ShowDeletedUsers", (showDeletedUsers ? 1 : 0)));
                // SqlDataAdapter's SelectCommand executes the StoredProcedure.
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                // The order in which tables are added is important, this is the order in which they will be created in the DataSet
                da.TableMappings.Add("Table", "Users");
                da.Fill(ds);

                users = ProcessUsersWidgetDataSet(ds);
            }
            catch (Exception ex)
            {
                throw ex;
                // cannot deal with it here, throw an error message
            }
            finally
            {
                CloseConnection(conn);
            }
            // See Chapter 4 section 2.8 Connection pooling
            return users;
        }

        /// <summary>
        /// Maps each Users row to a User that carries only identity, contact, dates and inactivity
        /// figures; all other User members keep their defaults. InactiveDays and Inactivemonths
        /// must come back as SQL decimal, because unboxing with (decimal?) fails on any other
        /// numeric type.
        /// </summary>
        public List<User> ProcessUsersWidgetDataSet(DataSet ds)
        {
            List<User> users = new List<User>();
            User user;

            // Reads the Users table by its mapped name, so this method works only with a DataSet
            // filled under that mapping, as GetUsersWidgetData sets up.
            foreach (DataRow dr in ds.Tables["Users"].Rows)
            {

                user = new User
                {
                    UserID = (int)dr["UserID"],
                    CustomerID = (int)dr["CustomerID"],
                    CustomerName = dr["CustomerName"] != DBNull.Value ? dr["CustomerName"].ToString() : null,//Only for SuperAdmin in Admin Reports page                
                    UserName = dr["Username"].ToString(),
                    Name = dr["Name"].ToString(),
                    CompanyName = dr["CompanyName"].ToString(),
                    Email = dr["Email"].ToString(),
                    Country = dr["Country"].ToString(),

                    UserCreatedDate = dr["UserCreatedDate"] == DBNull.Value ? default(DateTime?) : (DateTime)dr["UserCreatedDate"],
                    LastActivityDate = dr["LastActivityDate"] == DBNull.Value ? default(DateTime?) : (DateTime)dr["LastActivityDate"],
                    InactiveDays = dr["InactiveDays"] != DBNull.Value ? (decimal?)dr["InactiveDays"] : default(decimal?),
                    InactiveMonths = dr["Inactivemonths"] != DBNull.Value ? (decimal?)dr["Inactivemonths"] : default(decimal?),
                    TotalItemsCount = dr["TotalItemsCount"] != DBNull.Value ? (int?)dr["TotalItemsCount"] : default(int?)

                };

                // Rounds to one decimal place. The default midpoint rule sends halves to the even
                // digit, so 400.46 becomes 400.5, 2.25 becomes 2.2 and 2.35 becomes 2.4.
                if (user.InactiveDays != null)
                {
                    user.InactiveDays = Math.Round(user.InactiveDays.Value, 1);
                }

                if (user.InactiveMonths != null)
                {
                    // Same rounding for months. For example, 13.15 becomes 13.2 and 13.25 also
                    // becomes 13.2, because halves go to the even digit.
                    user.InactiveMonths = Math.Round(user.InactiveMonths.Value, 1);
                }

                users.Add(user);
            }
            return users;
        }

        #region private Methods

        /// <summary>
        /// Collects the Token column of each row in the order given. A database null becomes a null
        /// entry instead of being skipped, so the list length always equals the row count.
        /// </summary>
        private List<string> ProcessTokenRows(IEnumerable<DataRow> rows)
        {
            List<string> Tokens = new List<string>();

            foreach (DataRow dr in rows)
            {
                var token = dr["Token"] != DBNull.Value ? dr["Token"].ToString() : null;
                Tokens.Add(token);
            }
            return Tokens;
        }

        /// <summary>
        /// Maps each extra delivery address row. The (int) and (bool) casts need
        /// UsersDeliveryAddressID, UserID, isAdditionalAddress and isDefaultAddress to be non-null.
        /// Null text columns become empty strings through ToString.
        /// </summary>
        private List<UserDeliveryAddress> ProcessDeliveryAddressesRows(IEnumerable<DataRow> rows)
        {
            List<UserDeliveryAddress> DeliveryAddresses = new List<UserDeliveryAddress>();
            UserDeliveryAddress udr;
            foreach (DataRow dr in rows)
            {
                udr = new UserDeliveryAddress
                {
                    UsersDeliveryAddressID = (int)dr["UsersDeliveryAddressID"],
                    UserID = (int)dr["UserID"],
                    DeliveryCompanyName = dr["DeliveryCompanyName"].ToString(),
                    DeliveryContactPerson = dr["DeliveryContactPerson"].ToString(),
                    DeliveryAddress = dr["DeliveryAddress"].ToString(),
                    DeliveryAddress2 = dr["DeliveryAddress2"].ToString(),
                    DeliveryAddress3 = dr["DeliveryAddress3"].ToString(),
                    DeliveryCity = dr["DeliveryCity"].ToString(),
                    DeliveryPostalCode = dr["DeliveryPostalCode"].ToString(),
                    DeliveryCountry = dr["DeliveryCountry"].ToString(),
                    DeliveryCountryName = dr["DeliveryCountryName"].ToString(),
                    DeliveryPhoneNumber = dr["DeliveryPhoneNumber"].ToString(),
                    DeliveryEmail = dr["DeliveryEmail"].ToString(),
                    DeliveryInstructions = dr["DeliveryInstructions"].ToString(),
                    isAdditionalAddress = (bool)dr["isAdditionalAddress"],
                    isDefaultAddress = (bool)dr["isDefaultAddress"]
                };
                DeliveryAddresses.Add(udr);
            }
            return DeliveryAddresses;
        }

        /// <summary>
        /// Maps each product-role row to its ID and name; any other columns are ignored. Rows
        /// arrive already filtered to one user by the caller's Select on UserID.
        /// </summary>
        private List<User_ProductRole> ProcessProductRoles(IEnumerable<DataRow> rows)
        {
            List<User_ProductRole> ProductRoles = new List<User_ProductRole>();
            User_ProductRole udr;
            foreach (DataRow dr in rows)
            {
                udr = new User_ProductRole
                {
                    ProductRoleID = (int)dr["ProductRoleID"],
                    ProductRoleName = dr["ProductRoleName"].ToString()
                };
                ProductRoles.Add(udr);
            }
            return ProductRoles;
        }
        #endregion

        /// <summary>
        /// Searches users by name within one customer. No table mapping is added, so the single
        /// result set keeps the default name "Table", and ProcessSearchUsersDataSet reads it by
        /// index instead of by name.
        /// </summary>
        public List<SearchUsers> getSearchUsers(string name, int customerID)
        {
            List<SearchUsers> users = new List<SearchUsers>();

            DataSet ds = new DataSet();
            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetSearchUsers]";  // name of stored procedure
                // name is added even when null; a null Value leaves the parameter unsupplied, so
                // the procedure's default for SearchName applies.
                cmd.Parameters.Add(new SqlParameter("SearchName", name));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                // SqlDataAdapter's SelectCommand executes the StoredProcedure.
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(ds);

                users = ProcessSearchUsersDataSet(ds);
            }
            catch (Exception ex)
            {
                throw ex;
                // cannot deal with it here, throw an error message
            }
            finally
            {
                CloseConnection(conn);
            }
            // See Chapter 4 section 2.8 Connection pooling
            return users;
        }

        /// <summary>
        /// Reads the first table of the DataSet whatever its name, which suits the unmapped result
        /// from getSearchUsers. The Email column is stored in EmailID, and the two int casts need
        /// UserID and CustomerID to be non-null.
        /// </summary>
        public List<SearchUsers> ProcessSearchUsersDataSet(DataSet ds)
        {
            List<SearchUsers> users = new List<SearchUsers>();
            SearchUsers user;

            foreach (DataRow dr in ds.Tables[0].Rows)
            {

                user = new SearchUsers
                {
                    UserID = (int)dr["UserID"],                     
                    Name = dr["Name"].ToString(),
                    EmailID = dr["Email"].ToString(),
                    UserType = dr["UserType"].ToString(),
                    CustomerID = (int)dr["CustomerID"]
                };
                users.Add(user);
            }
            return users;
        }



        /// <summary>
        /// Creates a user and returns the new UserID from the procedure's output parameter. It
        /// returns null when user is null or when the output comes back as a database null. The
        /// username must not be taken by a non-deleted user of the same customer; otherwise an
        /// Exception with a message for the user is thrown before anything is written.
        /// </summary>
        public int? createUser(User user)
        {
            // A null user returns at once, before the uniqueness query and before any connection
            // is opened.
            if (user == null)
            {
                return null;
            }
            else
            {
                // The check runs on its own connection before this method opens one. Deleted users
                // are left out of it, so the name of a deleted user can be used again on the same
                // shop.
                if (!isUsernameCustomerPairUnique(user.UserName, user.CustomerID))
                {
                    throw new Exception("User with this username already exists on this web shop. Please enter different username.");
                }

                int? userID = null;
                // The GUID is both the salt in the hash and the UserGuid stored on the new row.
                // Later checks rebuild the same text from that stored value.
                Guid guid = Guid.NewGuid();
                // For example, password abc123 with GUID g is hashed as the SHA-1 hex of "abc123"
                // followed by g's hyphenated string form. The result is always a 40-character
                // lowercase hex value.
                string hashedPassword = GetHash(user.Password + guid.ToString());

                SqlConnection conn = OpenConnection();
                try
                {
                    SqlCommand cmd = conn.CreateCommand();
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "[dbo].[CreateUser]";
                    cmd.Parameters.Add(new SqlParameter("Password", hashedPassword));
                    cmd.Parameters.Add(new SqlParameter("UserGuid", guid.ToString()));
                    cmd.Parameters.Add(new SqlParameter("Name", user.Name));
                    cmd.Parameters.Add(new SqlParameter("JobPosition", user.JobPosition));
                    cmd.Parameters.Add(new SqlParameter("CompanyName", user.CompanyName));
                    cmd.Parameters.Add(new SqlParameter("PhoneNumber", user.PhoneNumber));
                    cmd.Parameters.Add(new SqlParameter("Username", user.UserName));
                    // Only Email, EmailForInvoices, DeliveryEmail, DeliveryInstructions and
                    // EANNumber go through Utils.EmptyString2DBNull; every other value is passed
                    // as it is. A nullable member that is null, such as PaymentByInvoice, becomes
                    // a parameter with no value, so the procedure's default applies.
                    cmd.Parameters.Add(new SqlParameter("Email", Utils.EmptyString2DBNull(user.Email)));
                    cmd.Parameters.Add(new SqlParameter("EmailForInvoices", Utils.EmptyString2DBNull(user.EmailForInvoices)));
                    cmd.Parameters.Add(new SqlParameter("Address", user.Address));
                    cmd.Parameters.Add(new SqlParameter("Address2", user.Address2));
                    cmd.Parameters.Add(new SqlParameter("Address3", user.Address3));
                    cmd.Parameters.Add(new SqlParameter("City", user.City));
                    cmd.Parameters.Add(new SqlParameter("PostalCode", user.PostalCode));
                    cmd.Parameters.Add(new SqlParameter("Country", user.Country));
                    cmd.Parameters.Add(new SqlParameter("CountryID", user.CountryID));
                    cmd.Parameters.Add(new SqlParameter("DeliveryCompanyName", user.DeliveryCompanyName));
                    cmd.Parameters.Add(new SqlParameter("DeliveryPhoneNumber", user.DeliveryPhoneNumber));
                    cmd.Parameters.Add(new SqlParameter("DeliveryContactPerson", user.DeliveryContactPerson));
                    cmd.Parameters.Add(new SqlParameter("DeliveryAddress", user.DeliveryAddress));
                    cmd.Parameters.Add(new SqlParameter("DeliveryAddress2", user.DeliveryAddress2));
                    cmd.Parameters.Add(new SqlParameter("DeliveryAddress3", user.DeliveryAddress3));
                    cmd.Parameters.Add(new SqlParameter("DeliveryCity", user.DeliveryCity));
                    cmd.Parameters.Add(new SqlParameter("DeliveryPostalCode", user.DeliveryPostalCode));
                    cmd.Parameters.Add(new SqlParameter("DeliveryCountry", user.DeliveryCountry));
                    cmd.Parameters.Add(new SqlParameter("DeliveryCountryID", user.DeliveryCountryID));
                    cmd.Parameters.Add(new SqlParameter("DeliveryEmail", Utils.EmptyString2DBNull(user.DeliveryEmail)));
                    cmd.Parameters.Add(new SqlParameter("DeliveryInstructions", Utils.EmptyString2DBNull(user.DeliveryInstructions)));
                    cmd.Parameters.Add(new SqlParameter("Department", user.Department));
                    cmd.Parameters.Add(new SqlParameter("Comment", user.Comment));
                    cmd.Parameters.Add(new SqlParameter("ImageName", user.ImageName));
                    cmd.Parameters.Add(new SqlParameter("UserType", user.UserType));
                    cmd.Parameters.Add(new SqlParameter("FirstLogin", user.FirstLogin));
                    cmd.Parameters.Add(new SqlParameter("VAT", user.VAT));
                    cmd.Parameters.Add(new SqlParameter("PaymentByInvoice", user.PaymentByInvoice));
                    cmd.Parameters.Add(new SqlParameter("PaymentByCard", user.PaymentByCard));
                    cmd.Parameters.Add(new SqlParameter("CustomerID", user.CustomerID));
                    cmd.Parameters.Add(new SqlParameter("LanguageID", user.LanguageID));
                    cmd.Parameters.Add(new SqlParameter("CurrencyID", user.CurrencyID));
                    cmd.Parameters.Add(new SqlParameter("isDeleted", user.isDeleted));
                    cmd.Parameters.Add(new SqlParameter("RoleCode", user.RoleCode));
                    cmd.Parameters.Add(new SqlParameter("isSameAsInvoiceAddress", user.isSameAsInvoiceAddress));
                    // A null isTermsAndPolicyAccepted is sent as an explicit false instead of
                    // being left to the procedure's default.
                    cmd.Parameters.Add(new SqlParameter("isTermsAndPolicyAccepted", (!user.isTermsAndPolicyAccepted.HasValue ? false : user.isTermsAndPolicyAccepted)));
                    cmd.Parameters.Add(new SqlParameter("IsRequireUsersApproved", user.IsRequireUsersApproved));
                    cmd.Parameters.Add(new SqlParameter("SupplierID", user.SupplierID));
                    cmd.Parameters.Add(new SqlParameter("UndersupplierID", user.UndersupplierID));
                    cmd.Parameters.Add(new SqlParameter("EANNumber", Utils.EmptyString2DBNull(user.EANNumber)));
                    cmd.Parameters.Add(new SqlParameter("DiscountPercentage", user.DiscountPercentage));
                    cmd.Parameters.Add(new SqlParameter("RewardPoints", user.RewardPoints));
                    cmd.Parameters.Add(new SqlParameter("FirstName", user.FirstName));
                    cmd.Parameters.Add(new SqlParameter("LastName", user.LastName));
                    cmd.Parameters.Add(new SqlParameter("PanNumber", user.PanNumer));
                    cmd.Parameters.Add(new SqlParameter("WorkSite", user.WorkSite));
                    cmd.Parameters.Add(new SqlParameter("PanImageName", user.PanImageName));
                    cmd.Parameters.Add(new SqlParameter("GSTImageName", user.GSTImageName));
                    cmd.Parameters.Add(new SqlParameter("ROCImageName", user.ROCImageName));
                    cmd.Parameters.Add(new SqlParameter("KYCStatus", user.KYCStatus));
                    cmd.Parameters.Add(new SqlParameter("Salutation", user.Salutation));


                    // UserID is declared as an int output parameter. Its value is only available
                    // after ExecuteNonQuery has returned.
                    SqlParameter outputIdParam = cmd.Parameters.Add(new SqlParameter("UserID", SqlDbType.Int));
                    outputIdParam.Direction = ParameterDirection.Output;

                    cmd.ExecuteNonQuery();
                    // A database null in the output leads to a null return instead of an
                    // exception. Any other value is unboxed as int.
                    userID = Convert.IsDBNull(outputIdParam.Value) ? null : (int?)outputIdParam.Value;

                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    CloseConnection(conn);
                }

                return userID;
            }
        }

        /// <summary>
        /// Checks for custom supplier management when user already exists
        /// </summary>
        /// <param name="username"></param>
        /// <param name="customerID"></param>
        /// <param name="userID"></param>
        /// <returns></returns>
        public bool UsernameExist(string username, int customerID, int userID)
        {
            // Starts as true and turns false when UsernameExists returns at least one row. The
            // result is therefore true exactly when the procedure returns no rows, and callers
            // must read it that way.
            bool exist = true;
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UsernameExists]";
                // These names carry an explicit @ prefix, unlike most calls in this class.
                // SqlClient accepts stored procedure parameter names with or without it.
                cmd.Parameters.Add(new SqlParameter("@paramUsername", username));
                cmd.Parameters.Add(new SqlParameter("@paramCustomerId", customerID));
                cmd.Parameters.Add(new SqlParameter("@paramUserId", userID));

                // Only HasRows is consulted; the rows themselves are never read.
                SqlDataReader dr = cmd.ExecuteReader();
                if (dr.HasRows)
                {
                    exist = false;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return exist;
        }

        /// <summary>
        /// Reports whether the customer has any user in the Webshop_Manager role, judged by whether
        /// CheckUserExistByRoles returns any row. The role code is fixed here and is not a
        /// parameter of the method.
        /// </summary>
        public bool AtleastOneUserExist(int customerID)
        {
            bool exist = false;
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CheckUserExistByRoles]";
                cmd.Parameters.Add(new SqlParameter("RoleCode", "Webshop_Manager"));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));

                SqlDataReader dr = cmd.ExecuteReader();
                if (dr.HasRows)
                {
                    exist = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return exist;
        }

        /// <summary>
        /// Uses a parameterised text query instead of a procedure. Only rows with isDeleted = 0
        /// count, so a deleted user's name is reported as unique. It returns false as soon as any
        /// matching row exists and does not read the rows.
        /// </summary>
        public bool isUsernameCustomerPairUnique(string username, int? customerID)
        {
            bool pairIsUnique = true;

            SqlConnection conn = OpenConnection();
            try
            {
                using (SqlCommand command = new SqlCommand("SELECT UserID FROM [Users] WHERE Username = @userName AND CustomerID = @customerID AND isDeleted=0", conn))
                {
                    command.Parameters.AddWithValue("@userName", username);
                    command.Parameters.AddWithValue("@customerID", customerID);
                    SqlDataReader reader = command.ExecuteReader();
                    if (reader.HasRows)
                    {
                        pairIsUnique = false;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return pairIsUnique;
        }
        /// <summary>
        /// Tells whether a plain password differs from the stored password of every account with
        /// this username and customer. Deleted accounts are included, because the query has no
        /// isDeleted filter. The candidate is rehashed with each row's own UserGuid, the same
        /// recipe as createUser. With no matching account, the result stays true.
        /// </summary>
        public bool isPasswordUsernamePairUnique(string nonHashedPassword, string username, int? customerID)
        {
            bool pairIsUnique = true;

            SqlConnection conn = OpenConnection();
            try
            {
                using (SqlCommand command = new SqlCommand("SELECT Password, UserGuid FROM [Users] WHERE Username=@userName AND CustomerID= @customerID", conn))
                {
                    command.Parameters.AddWithValue("@userName", username);
                    command.Parameters.AddWithValue("@customerID", customerID);
                    SqlDataReader reader = command.ExecuteReader();
                    // Every row is examined, because more than one account can share this username
                    // and customer, and each has its own UserGuid.
                    while (reader.Read())
                    {
                        var currentUserInDb_hashedPassword = Convert.ToString(reader["Password"]);
                        var currentUserInDb_guid = Convert.ToString(reader["UserGuid"]);
                        var hashedPasswordSubmittedForReset = GetHash(nonHashedPassword + currentUserInDb_guid);
                        if (currentUserInDb_hashedPassword == hashedPasswordSubmittedForReset)
                        {
                            // A hash match sets pairIsUnique to false, and no later row can set it
                            // back to true.
                            pairIsUnique = pairIsUnique ? false : false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return pairIsUnique;
        }

        /// <summary>
        /// Sends the whole user to UpdateUser and addresses the row by the userID argument, not by
        /// user.UserID. All listed fields are sent on each call, so a caller changing one field
        /// must still supply the others. Password and UserGuid are not among them. Returns false
        /// when user is null or when the procedure returns anything other than 1 or 2.
        /// </summary>
        public bool updateUser(User user, int userID)
        {
            // A null user returns false without opening a connection.
            if (user == null)
            {
                return false;
            }
            else
            {
                int returnVal = 0;
                SqlConnection conn = OpenConnection();
                try
                {
                    SqlCommand cmd = conn.CreateCommand();
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "[dbo].[UpdateUser]";
                    cmd.Parameters.Add(new SqlParameter("UserName", user.UserName));
                    cmd.Parameters.Add(new SqlParameter("Name", user.Name));
                    cmd.Parameters.Add(new SqlParameter("JobPosition", user.JobPosition));
                    cmd.Parameters.Add(new SqlParameter("CompanyName", user.CompanyName));
                    cmd.Parameters.Add(new SqlParameter("PhoneNumber", user.PhoneNumber));
                    cmd.Parameters.Add(new SqlParameter("Email", Utils.EmptyString2DBNull(user.Email)));
                    cmd.Parameters.Add(new SqlParameter("EmailForInvoices", Utils.EmptyString2DBNull(user.EmailForInvoices)));
                    cmd.Parameters.Add(new SqlParameter("Address", user.Address));
                    cmd.Parameters.Add(new SqlParameter("Address2", user.Address2));
                    cmd.Parameters.Add(new SqlParameter("Address3", user.Address3));
                    cmd.Parameters.Add(new SqlParameter("City", user.City));
                    cmd.Parameters.Add(new SqlParameter("PostalCode", user.PostalCode));
                    cmd.Parameters.Add(new SqlParameter("Country", user.Country));
                    cmd.Parameters.Add(new SqlParameter("CountryID", user.CountryID));
                    cmd.Parameters.Add(new SqlParameter("DeliveryCompanyName", user.DeliveryCompanyName));
                    cmd.Parameters.Add(new SqlParameter("DeliveryPhoneNumber", user.DeliveryPhoneNumber));
                    cmd.Parameters.Add(new SqlParameter("DeliveryContactPerson", user.DeliveryContactPerson));
                    cmd.Parameters.Add(new SqlParameter("DeliveryAddress", user.DeliveryAddress));
                    cmd.Parameters.Add(new SqlParameter("DeliveryAddress2", user.DeliveryAddress2));
                    cmd.Parameters.Add(new SqlParameter("DeliveryAddress3", user.DeliveryAddress3));
                    cmd.Parameters.Add(new SqlParameter("DeliveryCity", user.DeliveryCity));
                    cmd.Parameters.Add(new SqlParameter("DeliveryPostalCode", user.DeliveryPostalCode));
                    cmd.Parameters.Add(new SqlParameter("DeliveryCountry", user.DeliveryCountry));
                    cmd.Parameters.Add(new SqlParameter("DeliveryCountryID", user.DeliveryCountryID));
                    cmd.Parameters.Add(new SqlParameter("DeliveryEmail", Utils.EmptyString2DBNull(user.DeliveryEmail)));
                    cmd.Parameters.Add(new SqlParameter("DeliveryInstructions", Utils.EmptyString2DBNull(user.DeliveryInstructions)));
                    cmd.Parameters.Add(new SqlParameter("Department", user.Department));
                    cmd.Parameters.Add(new SqlParameter("Comment", user.Comment));
                    cmd.Parameters.Add(new SqlParameter("ImageName", user.ImageName));
                    cmd.Parameters.Add(new SqlParameter("UserType", user.UserType));
                    cmd.Parameters.Add(new SqlParameter("FirstLogin", user.FirstLogin));
                    cmd.Parameters.Add(new SqlParameter("VAT", user.VAT));
                    cmd.Parameters.Add(new SqlParameter("PaymentByInvoice", user.PaymentByInvoice));
                    cmd.Parameters.Add(new SqlParameter("PaymentByCard", user.PaymentByCard));
                    cmd.Parameters.Add(new SqlParameter("CustomerID", user.CustomerID));
                    cmd.Parameters.Add(new SqlParameter("LanguageID", user.LanguageID));
                    cmd.Parameters.Add(new SqlParameter("CurrencyID", user.CurrencyID));
                    cmd.Parameters.Add(new SqlParameter("isDeleted", user.isDeleted));
                    cmd.Parameters.Add(new SqlParameter("UserID", userID));
                    cmd.Parameters.Add(new SqlParameter("RoleCode", user.RoleCode));
                    // PreviousRoleCode is sent with RoleCode, so the procedure gets both the old
                    // and the new role; createUser sends only RoleCode.
                    cmd.Parameters.Add(new SqlParameter("PreviousRoleCode", user.PreviousRoleCode));
                    cmd.Parameters.Add(new SqlParameter("isSameAsInvoiceAddress", user.isSameAsInvoiceAddress));
                    cmd.Parameters.Add(new SqlParameter("isTermsAndPolicyAccepted", (!user.isTermsAndPolicyAccepted.HasValue ? false : user.isTermsAndPolicyAccepted)));
                    cmd.Parameters.Add(new SqlParameter("IsRequireUsersApproved", user.IsRequireUsersApproved));
                    cmd.Parameters.Add(new SqlParameter("SupplierID", user.SupplierID));
                    cmd.Parameters.Add(new SqlParameter("UndersupplierID", user.UndersupplierID));
                    cmd.Parameters.Add(new SqlParameter("EANNumber", Utils.EmptyString2DBNull(user.EANNumber)));
                    cmd.Parameters.Add(new SqlParameter("DiscountPercentage", user.DiscountPercentage));
                    cmd.Parameters.Add(new SqlParameter("RewardPoints", user.RewardPoints));
                    cmd.Parameters.Add(new SqlParameter("PanImageName", user.PanImageName));
                    cmd.Parameters.Add(new SqlParameter("GSTImageName", user.GSTImageName));
                    cmd.Parameters.Add(new SqlParameter("ROCImageName", user.ROCImageName));
                    cmd.Parameters.Add(new SqlParameter("KYCStatus", user.KYCStatus));
                    cmd.Parameters.Add(new SqlParameter("FirstName", user.FirstName));
                    cmd.Parameters.Add(new SqlParameter("LastName", user.LastName));
                    cmd.Parameters.Add(new SqlParameter("Salutation", user.Salutation));
                    // @ReturnVal is bound as ReturnValue, so it receives the procedure's RETURN
                    // status, not a result column. SQL Server returns 0 when a procedure sets no
                    // status, which keeps the int cast below from meeting a null.
                    var returnParameter = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                    returnParameter.Direction = ParameterDirection.ReturnValue;
                    cmd.ExecuteNonQuery();
                    returnVal = (int)returnParameter.Value;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    CloseConnection(conn);
                }

                return returnVal == 1 || returnVal == 2 ? true : false;  //1 -Data Saved, 2-Customer or user not exists.
            }
        }

        /// <summary>
        /// Changes only the language and currency of one user. It returns true only when the
        /// procedure returns 1, and false for a null argument or any other code.
        /// </summary>
        public bool updateUserLanguageAndCurrency(UserLanguageAndCurrency userLC, int userID)
        {
            if (userLC == null)
            {
                return false;
            }
            else
            {
                int returnVal = 0;
                SqlConnection conn = OpenConnection();
                try
                {
                    SqlCommand cmd = conn.CreateCommand();
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "[dbo].[UpdateUserLanguageAndCurrency]"; // Remember to change this when you   rename the stored procedure
                    cmd.Parameters.Add(new SqlParameter("LanguageID", userLC.LanguageID));
                    cmd.Parameters.Add(new SqlParameter("CurrencyID", userLC.CurrencyID));
                    cmd.Parameters.Add(new SqlParameter("UserID", userID));

                    var returnParameter = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                    returnParameter.Direction = ParameterDirection.ReturnValue;

                    cmd.ExecuteNonQuery();
                    returnVal = (int)returnParameter.Value;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    CloseConnection(conn);
                }

                return returnVal == 1 ? true : false; //1 -Data Saved, 0- No record found in DB
            }
        }

        /// <summary>
        /// Updates one column of one user from text in the form name=value; for example
        /// "Department=Sales" sets Department to "Sales". Empty input, or input whose first '=' is
        /// at position 0 or missing, does nothing and returns false. The name has to look like an
        /// identifier and must not be UserID, Password or UserGuid in any letter case. The value is
        /// always sent as a string.
        /// </summary>
        public bool updateUserField(string field_value_pair, int userID)
        {
            bool result = false;

            string fieldName = "";
            string fieldValue = "";
            // IndexOf("=") > 0 also rejects text that starts with '=', such as "=x", which would
            // leave an empty column name.
            if (field_value_pair.Length > 0 && field_value_pair.IndexOf("=") > 0)
            {
                // Splits on every '=', so "Comment=a=b" yields three pieces. Only the second piece
                // is used, and the stored value is "a".
                String[] split = field_value_pair.Split("=".ToCharArray());
                fieldName = split[0];
                fieldValue = split[1];

                SqlConnection conn = OpenConnection();
                try
                {
                    // The three protected names are compared in lower case, so "PASSWORD" is
                    // refused as well. The regex allows only letters, digits and underscores, and
                    // not a leading digit.
                    if (fieldName.ToString().ToLower() != "userid" && fieldName.ToString().ToLower() != "password" && fieldName.ToString().ToLower() != "userguid"
                        && Regex.IsMatch(fieldName, @"^[A-Za-z_][A-Za-z0-9_]*$"))
                    {
                        // The column name is placed into the SQL text inside brackets, because a
                        // column name cannot be a parameter; the check above limits what can
                        // appear there. The value goes through a parameter named after the column.
                        using (SqlCommand command = new SqlCommand("UPDATE [Users] SET [" + fieldName + "] = " + "@" + fieldName + " WHERE UserID = @userId", conn))
                        {
                            command.Parameters.AddWithValue("@" + fieldName, fieldValue);
                            command.Parameters.AddWithValue("@userId", userID.ToString());
                            SqlDataReader reader = command.ExecuteReader();
                            // result becomes true once the statement runs, even when no row has
                            // this UserID. An unknown column name makes the server raise an error,
                            // which reaches the caller.
                            result = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }

                finally
                {
                    CloseConnection(conn);
                }
            }
            return result;
        }

        // update Passwords where length is <> 40
        public bool updatePasswords()
        {
            // Treats any stored Password whose length is not 40 as plain text and replaces it with
            // GetHash(text + UserGuid), the same recipe as createUser. The new value has 40 hex
            // characters, so a second run finds nothing left to convert. Returns true when at
            // least one row was converted. A plain-text password that happens to be exactly 40
            // characters long is left as it is.
            bool result = false;

            DataSet ds = new DataSet();
            SqlConnection conn = OpenConnection();


            try
            {
                SqlCommand cmd1 = conn.CreateCommand();
                cmd1.CommandType = CommandType.Text;
                cmd1.CommandText = @"SELECT UserID, Password, UserGuid FROM [Users] WHERE LEN(Password) <> 40";

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd1;

                // The order in which tables are added is important, this is the order in which they will be created in the DataSet
                da.TableMappings.Add("Table", "Users");
                da.Fill(ds);


                // Fill has already read every row, so each UPDATE runs on the same connection with
                // no reader still open. No transaction is used, so if one update fails, the rows
                // before it stay converted.
                foreach (DataRow dr in ds.Tables["Users"].Rows)
                {
                    int userID = Convert.ToInt32(dr["UserID"]);
                    string nonHashedPassword = Convert.ToString(dr["Password"]);
                    string guid = Convert.ToString(dr["UserGuid"]);

                    // For example, stored text pass1 and guid g become GetHash("pass1" + g), a
                    // 40-character hex string.
                    var hashedPassword = GetHash(nonHashedPassword + guid);

                    SqlCommand cmd2 = conn.CreateCommand();
                    cmd2.CommandType = CommandType.Text;
                    cmd2.CommandText = @"UPDATE [Users] SET Password = @HashedPassword WHERE UserID = @userId";
                    cmd2.Parameters.AddWithValue("@HashedPassword", hashedPassword);
                    cmd2.Parameters.AddWithValue("@userId", userID.ToString());
                    cmd2.ExecuteNonQuery();
                    // Set inside the loop, so it stays false when the SELECT returns no rows.
                    result = true;
                }
            }
            // not using the try - catch here
            finally
            {
                CloseConnection(conn);
            }

            return result;
        }

        /// <summary>
        /// Asks DeleteUser to remove the user and returns true only for return value 1. How the
        /// removal is carried out is decided inside the procedure.
        /// </summary>
        public bool deleteUser(int userID)
        {
            int returnVal = 0;
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteUser]";
                cmd.Parameters.Add(new SqlParameter("UserID", userID));

                var returnParameter = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnParameter.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();
                returnVal = (int)returnParameter.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return returnVal == 1 ? true : false; //1 -Data Saved, -1 Error
        }

        /// <summary>
        /// Adds an extra delivery address and returns the procedure's return value unchanged for
        /// the caller to interpret. Unlike createUser, no field goes through
        /// Utils.EmptyString2DBNull, so strings are sent as given.
        /// </summary>
        public int createUserDeliveryAddress(UserDeliveryAddress uda)
        {
            int returnVal = 0;
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CreateUserDeliveryAddress]";
                cmd.Parameters.Add(new SqlParameter("UserID", uda.UserID));
                cmd.Parameters.Add(new SqlParameter("DeliveryCompanyName", uda.DeliveryCompanyName));
                cmd.Parameters.Add(new SqlParameter("DeliveryContactPerson", uda.DeliveryContactPerson));
                cmd.Parameters.Add(new SqlParameter("DeliveryAddress", uda.DeliveryAddress));
                cmd.Parameters.Add(new SqlParameter("DeliveryAddress2", uda.DeliveryAddress2));
                cmd.Parameters.Add(new SqlParameter("DeliveryAddress3", uda.DeliveryAddress3));
                cmd.Parameters.Add(new SqlParameter("DeliveryCity", uda.DeliveryCity));
                cmd.Parameters.Add(new SqlParameter("DeliveryPostalCode", uda.DeliveryPostalCode));
                cmd.Parameters.Add(new SqlParameter("DeliveryCountry", uda.DeliveryCountry));
                cmd.Parameters.Add(new SqlParameter("DeliveryCountryID", uda.DeliveryCountryID));
                cmd.Parameters.Add(new SqlParameter("DeliveryPhoneNumber", uda.DeliveryPhoneNumber));
                cmd.Parameters.Add(new SqlParameter("DeliveryEmail", uda.DeliveryEmail));
                cmd.Parameters.Add(new SqlParameter("DeliveryInstructions", uda.DeliveryInstructions));
                // A null isDefaultAddress gives a parameter with no value, so the procedure's
                // default decides whether the new address becomes the default.
                cmd.Parameters.Add(new SqlParameter("isDefaultAddress", uda.isDefaultAddress));

                var returnParameter = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnParameter.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();
                returnVal = (int)returnParameter.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return returnVal;
        }

        /// <summary>
        /// Replaces the fields of one extra address found by usersDeliveryAddressID. uda.UserID is
        /// not sent, so this call cannot move an address to another user. Returns the procedure's
        /// return value unchanged.
        /// </summary>
        public int updateUserDeliveryAddress(int usersDeliveryAddressID, UserDeliveryAddress uda)
        {
            int returnVal = 0;
            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateUserDeliveryAddress]";
                cmd.Parameters.Add(new SqlParameter("UsersDeliveryAddressID", usersDeliveryAddressID));
                cmd.Parameters.Add(new SqlParameter("DeliveryCompanyName", uda.DeliveryCompanyName));
                cmd.Parameters.Add(new SqlParameter("DeliveryContactPerson", uda.DeliveryContactPerson));
                cmd.Parameters.Add(new SqlParameter("DeliveryAddress", uda.DeliveryAddress));
                cmd.Parameters.Add(new SqlParameter("DeliveryAddress2", uda.DeliveryAddress2));
                cmd.Parameters.Add(new SqlParameter("DeliveryAddress3", uda.DeliveryAddress3));
                cmd.Parameters.Add(new SqlParameter("DeliveryCity", uda.DeliveryCity));
                cmd.Parameters.Add(new SqlParameter("DeliveryPostalCode", uda.DeliveryPostalCode));
                cmd.Parameters.Add(new SqlParameter("DeliveryCountry", uda.DeliveryCountry));
                cmd.Parameters.Add(new SqlParameter("DeliveryCountryID", uda.DeliveryCountryID));
                cmd.Parameters.Add(new SqlParameter("DeliveryPhoneNumber", uda.DeliveryPhoneNumber));
                cmd.Parameters.Add(new SqlParameter("DeliveryEmail", uda.DeliveryEmail));
                cmd.Parameters.Add(new SqlParameter("DeliveryInstructions", uda.DeliveryInstructions));
                cmd.Parameters.Add(new SqlParameter("isDefaultAddress", uda.isDefaultAddress));

                var returnParameter = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnParameter.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();
                returnVal = (int)returnParameter.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return returnVal;
        }

        /// <summary>
        /// Sets only the default flag of one extra address. Any change to the user's other
        /// addresses happens inside the procedure. Returns its return value as is.
        /// </summary>
        public int updateUserDeliveryAddressDefaultStatus(int usersDeliveryAddressID, bool isDefaultAddress)
        {
            int returnVal = 0;
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateUserDeliveryAddressDefaultStatus]";
                cmd.Parameters.Add(new SqlParameter("UsersDeliveryAddressID", usersDeliveryAddressID));
                cmd.Parameters.Add(new SqlParameter("isDefaultAddress", isDefaultAddress));

                var returnParameter = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnParameter.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();
                returnVal = (int)returnParameter.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return returnVal;
        }

        /// <summary>
        /// Removes one extra address by its ID and returns the procedure's return value unchanged.
        /// </summary>
        public int deleteUserDeliveryAddress(int usersDeliveryAddressID)
        {
            int returnVal = 0;
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteUserDeliveryAddress]";
                cmd.Parameters.Add(new SqlParameter("UsersDeliveryAddressID", usersDeliveryAddressID));

                var returnParameter = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnParameter.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();
                returnVal = (int)returnParameter.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return returnVal;
        }

        /// <summary>
        /// Runs DeleteUserPersonalData for the user and returns true only for return value 1. Which
        /// columns or rows are cleared is decided in the procedure.
        /// </summary>
        public bool deleteUserPersonalData(int userID)
        {
            int returnVal = 0;
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteUserPersonalData]";
                cmd.Parameters.Add(new SqlParameter("UserID", userID));

                var returnParameter = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnParameter.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();
                returnVal = (int)returnParameter.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return returnVal == 1 ? true : false; //1 -Data Saved, -1 Error
        }

        /// <summary>
        /// Looks up one of the four admin-level role codes listed in the query for a non-deleted
        /// user with this username, across all customers. Returns an empty string when the user
        /// holds none of them. TOP 1 has no ORDER BY, so a user holding several of these roles gets
        /// whichever row the server returns first.
        /// </summary>
        public string GetRoleCode(string username)
        {
            string RoleCode = string.Empty;
            SqlConnection conn = OpenConnection();
            string query = "SELECT TOP 1 Roles.Code FROM [Users] INNER JOIN [UsersInRoles] ON UsersInRoles.UserID = Users.UserID INNER JOIN [Roles] ON UsersInRoles.RoleID = Roles.RoleID WHERE Users.Username = @Username AND Users.isDeleted = 0 AND Roles.Code IN ('EvraFen_SuperAdmin', 'EvraFen_Manager', 'EvraFen_Executive', 'Supplier_Admin')";
            try
            {
                using (SqlCommand command = new SqlCommand(query, conn))
                {
                    command.Parameters.AddWithValue("@Username", username);

                    SqlDataReader reader = command.ExecuteReader();
                    // With TOP 1 the loop runs at most once; it only skips the assignment when no
                    // row came back.
                    while (reader.Read())
                    {
                        RoleCode = Convert.ToString(reader["Code"]);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return RoleCode;
        }

        /// <summary>
        /// Runs ImportUsers with the given defaults and returns the first column of its first row
        /// as text. It returns an empty string when there is no row or the value is null.
        /// ExecuteScalar ignores any further rows and columns.
        /// </summary>
        public string importUsers(int defaultCustomerID, int defaultRoleID, int defaultLanguageID, int defaultCurrencyID, int numOfUsers, bool testData, bool onlySendEmails)
        {
            string result = string.Empty;
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[ImportUsers]";
                cmd.Parameters.Add(new SqlParameter("DefaultCustomerID", defaultCustomerID));
                cmd.Parameters.Add(new SqlParameter("DefaultRoleID", defaultRoleID));
                cmd.Parameters.Add(new SqlParameter("DefaultLanguageID", defaultLanguageID));
                cmd.Parameters.Add(new SqlParameter("DefaultCurrencyID", defaultCurrencyID));
                cmd.Parameters.Add(new SqlParameter("NumOfUsers", numOfUsers));
                cmd.Parameters.Add(new SqlParameter("TestData", testData));
                cmd.Parameters.Add(new SqlParameter("OnlySendEmails", onlySendEmails));

                object value = cmd.ExecuteScalar();
                result = (value == null || value == DBNull.Value) ? string.Empty : value.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return result;
        }

        /// <summary>
        /// Returns the UserID when the password matches the stored hash, and 0 otherwise.
        /// customerID, RoleCode and domain are added only when given. RoleCode is lower-cased
        /// first, so "Webshop_Manager" and "webshop_manager" send the same value. The procedure may
        /// return one or two result sets; both are mapped, and ProcessloginUserDataSet picks the
        /// row to check.
        /// </summary>
        public int loginUser(string username, string password, int? customerID, string RoleCode, string domain = null)
        {
            int id = 0;
            SqlConnection conn = OpenConnection();
            DataSet ds = new DataSet();
            LoginUserResponse loginUserResponse = new LoginUserResponse();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[LoginUser]";
                // AddWithValue takes the SQL type from the .NET value, so the username goes as
                // nvarchar.
                cmd.Parameters.AddWithValue("Username", username);
                if (customerID != null)
                    cmd.Parameters.AddWithValue("CustomerID", customerID);
                if (RoleCode != null)
                    cmd.Parameters.AddWithValue("RoleCode", RoleCode.ToLower());
                if (domain != null)
                    cmd.Parameters.AddWithValue("Domain", domain);

                // SqlDataAdapter's SelectCommand executes the StoredProcedure.
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                // The order in which tables are added is important, this is the order in which they will be created in the DataSet
                da.TableMappings.Add("Table", "Users");
                da.TableMappings.Add("Table1", "AdminUsers");
                da.Fill(ds);

                // All password checking happens in memory on the filled DataSet; the plain
                // password is never sent to the database.
                id = ProcessloginUserDataSet(ds, password);
            }
            catch (Exception ex)
            {
                throw ex;
                // cannot deal with it here, throw an error message
            }
            finally
            {
                CloseConnection(conn);
            }

            return id; //return 0 if invalid users
        }

        /// <summary>
        /// Chooses the row to verify. When both result sets are present, Users rows win and
        /// AdminUsers is used only if Users is empty; with a single result set, only Users is
        /// checked. If several rows come back, the loop keeps the last one. The password is then
        /// rehashed with that row's UserGuid and compared with its stored hash.
        /// </summary>
        public int ProcessloginUserDataSet(DataSet ds, string password)
        {
            int id = 0;
            LoginUserResponse loginUserResponse = new LoginUserResponse();
            // Fill creates a table only for result sets the procedure actually returned, so
            // Tables.Count is 2 only when AdminUsers came back too.
            if (ds.Tables.Count == 2)
            {
                if (ds.Tables["Users"].Rows.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables["Users"].Rows)
                    {
                        loginUserResponse.UserID = (int)dr["UserID"];
                        loginUserResponse.Password = dr["Password"].ToString();
                        loginUserResponse.UserGuid = dr["UserGuid"].ToString();
                    }
                }
                else
                {
                    foreach (DataRow dr in ds.Tables["AdminUsers"].Rows)
                    {
                        loginUserResponse.UserID = (int)dr["UserID"];
                        loginUserResponse.Password = dr["Password"].ToString();
                        loginUserResponse.UserGuid = dr["UserGuid"].ToString();
                    }
                }
            }
            else
            {
                if (ds.Tables["Users"].Rows.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables["Users"].Rows)
                    {
                        loginUserResponse.UserID = (int)dr["UserID"];
                        loginUserResponse.Password = dr["Password"].ToString();
                        loginUserResponse.UserGuid = dr["UserGuid"].ToString();
                    }
                }
            }

            // For example, password p and stored guid g give GetHash("p" + g), compared as text
            // with the stored Password. When no row was found, the compared fields still hold
            // whatever LoginUserResponse started with.
            var hashPassword = GetHash(password + loginUserResponse.UserGuid);

            // The match must be exact, including case; GetHash always yields lowercase hex, so
            // stored hashes must be lowercase too.
            if (loginUserResponse.Password == hashPassword)
            {
                id = loginUserResponse.UserID;
            }

            return id;
        }

        /// <summary>
        /// Asks IsUserInRole and reads the first column of its first row; only the value 1 counts
        /// as membership. When the procedure returns no row, ExecuteScalar gives null, which
        /// Convert.ToInt16 turns into 0, so that case reads as false.
        /// </summary>
        public bool checkRoleExist(int userID, string role)
        {
            bool isRoleExist = false;
            DataSet ds = new DataSet();
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[IsUserInRole]";
                cmd.Parameters.Add(new SqlParameter("UserID", userID));
                cmd.Parameters.Add(new SqlParameter("RoleCode", role));

                Int16 returnVal = Convert.ToInt16(cmd.ExecuteScalar());
                if (returnVal == 1)
                    isRoleExist = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return isRoleExist;
        }

        /// <summary>
        /// Replaces the password of the username on this customer with a new random one. It returns
        /// a User holding the plain new password plus Email, Name and LanguageCode from the
        /// procedure's row. The new password is a GUID string, and a second, separate GUID salts
        /// it. If the procedure does not return exactly one row, or the first column of that row is
        /// "1", the returned User is empty and never null.
        /// </summary>
        public User forgotPassword(string username, int customerID)
        {
            User user = new User();

            string nonHashedPassword = "";

            Guid guid = Guid.NewGuid();
            nonHashedPassword = Guid.NewGuid().ToString();
            // Same recipe as createUser: GetHash of the plain new password followed by the salt
            // GUID's string form.
            string hashedPassword = GetHash(nonHashedPassword + guid);

            DataSet ds = new DataSet();
            SqlConnection conn = OpenConnection();


            try
            {
                SqlCommand cmd1 = conn.CreateCommand();
                cmd1.CommandType = CommandType.StoredProcedure;
                cmd1.CommandText = "[dbo].[UpdateUserPassword]";  /* name of stored procedure */
                cmd1.Parameters.Add(new SqlParameter("hashedPassword", hashedPassword));
                cmd1.Parameters.Add(new SqlParameter("customerID", customerID));
                cmd1.Parameters.Add(new SqlParameter("username", username));
                cmd1.Parameters.Add(new SqlParameter("userGuid", guid.ToString()));

                // SqlDataAdapter's SelectCommand executes the StoredProcedure.
                SqlDataAdapter da1 = new SqlDataAdapter(cmd1);

                // Retrieve the data and map it to the table in the DataSet
                // The TableMapping object makes it easier to work with the data
                // Note the Fill method does not open the connection, so if your code
                // needs to do something different, open the connection and use the
                // ExecuteNonQuery method on the SqlCommand
                da1.Fill(ds);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            // Runs after the connection is closed, because it only reads the filled DataSet. When
            // the first column of the only row reads "1", nothing is copied. Any other value means
            // the row must carry Email, Name and Code, which are copied together with the plain
            // password generated above.
            if (ds.Tables[0].Rows.Count == 1)
            {
                if (ds.Tables[0].Rows[0][0].ToString() != "1")
                {
                    user.Email = ds.Tables[0].Rows[0]["Email"].ToString();
                    user.Name = ds.Tables[0].Rows[0]["Name"].ToString();
                    user.LanguageCode = ds.Tables[0].Rows[0]["Code"].ToString();
                    // This is the only place the plain new password leaves the method; the
                    // database holds only its hash.
                    user.Password = nonHashedPassword;
                }
            }

            return user;
        }

        /// <summary>
        /// Changes a password after checking the old one. Every account with this username is read:
        /// within the customer, or, when customerID is 0, among accounts holding one of the four
        /// admin roles. oldPassword is rehashed with each row's UserGuid, and the last row that
        /// matches is kept. The new password is then hashed with a fresh GUID and stored through
        /// UpdateUserSetPassword. Returns a User with Email, Name and LanguageCode from that
        /// procedure's row, or an empty User.
        /// </summary>
        public User recoveryPassword(string username, string password, string oldPassword, int customerID)
        {
            User user = new User();

            string nonHashedPassword_fromDB = "";
            string guid_fromDB = "";
            string hashedPassword_fromDB = "";
            string userID_fromDB = "";

            DataSet ds = new DataSet();
            SqlConnection conn = OpenConnection();
            string query = "SELECT UserID, Password, UserGuid FROM [Users] WHERE Username = @Username AND CustomerID = @CustomerID";
            // When customerID is 0, the admin query is used; @CustomerID is still added below, but
            // that query does not refer to it.
            if (customerID == 0)
            {
                query = "SELECT UserID, Password, UserGuid FROM [Users] WHERE Username = @Username AND UserID IN (SELECT UsersInRoles.UserID FROM UsersInRoles INNER JOIN Roles ON UsersInRoles.RoleID = Roles.RoleID WHERE Roles.Code IN ('evrafen_superadmin', 'evrafen_manager', 'evrafen_executive', 'supplier_admin'))";
            }
            try
            {

                using (SqlCommand command = new SqlCommand(query, conn))
                {
                    command.Parameters.AddWithValue("@Username", username);
                    command.Parameters.AddWithValue("@CustomerID", customerID);
                    SqlDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        // Holds the stored hash of the current row. It is compared with
                        // GetHash(oldPassword + guid) for that same row.
                        nonHashedPassword_fromDB = Convert.ToString(reader["Password"]);
                        guid_fromDB = Convert.ToString(reader["UserGuid"]);

                        // A later matching row overwrites the earlier one, so with several matches
                        // the update goes to the last row read.
                        if (nonHashedPassword_fromDB == GetHash(oldPassword + guid_fromDB))
                        {
                            hashedPassword_fromDB = nonHashedPassword_fromDB;
                            userID_fromDB = Convert.ToString(reader["UserID"]);
                        }
                    }
                    // The reader is closed before the update, because by default SqlClient allows
                    // only one open reader per connection.
                    reader.Close();
                }


                // An empty value means no row matched the old password. The update is then skipped
                // and ds keeps no tables, which the Tables.Count check further down relies on.
                if (hashedPassword_fromDB != "")
                {
                    // A new salt is generated on every password change, so the stored UserGuid
                    // changes along with the hash.
                    Guid guid = Guid.NewGuid();
                    string hashedPassword = GetHash(password + guid.ToString());

                    try
                    {
                        SqlCommand cmd1 = conn.CreateCommand();
                        cmd1.CommandType = CommandType.StoredProcedure;
                        cmd1.CommandText = "[dbo].[UpdateUserSetPassword]";  /* name of stored procedure */

                        cmd1.Parameters.Add(new SqlParameter("hashedPassword", hashedPassword));
                        // The UserID read from the reader is sent as a string; SQL Server converts
                        // it to the procedure's parameter type.
                        cmd1.Parameters.Add(new SqlParameter("userID", userID_fromDB));
                        cmd1.Parameters.Add(new SqlParameter("userGuid", guid.ToString()));

                        // SqlDataAdapter's SelectCommand executes the StoredProcedure.
                        SqlDataAdapter da1 = new SqlDataAdapter(cmd1);

                        // Retrieve the data and map it to the table in the DataSet
                        // The TableMapping object makes it easier to work with the data
                        // Note the Fill method does not open the connection, so if your code
                        // needs to do something different, open the connection and use the
                        // ExecuteNonQuery method on the SqlCommand
                        da1.Fill(ds);
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        CloseConnection(conn);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            // Tables.Count is 0 when the update never ran, and the empty User is returned. The
            // update's result must have exactly one row for its fields to be copied. Unlike
            // forgotPassword, its first column is not checked.
            if (ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count == 1)
                {
                    user.Email = ds.Tables[0].Rows[0]["Email"].ToString();
                    user.Name = ds.Tables[0].Rows[0]["Name"].ToString();
                    user.LanguageCode = ds.Tables[0].Rows[0]["Code"].ToString();
                }
            }

            return user;
        }

        /// <summary>
        /// Returns the SHA-1 digest of the UTF-8 bytes of inputString as lowercase hex, two
        /// characters per byte, so the result is always 40 characters long. The same input always
        /// gives the same output, which is what lets this class compare stored hashes by plain
        /// string equality. A null inputString makes GetBytes throw.
        /// </summary>
        public static string GetHash(string inputString)
        {
            HashAlgorithm algorithm = SHA1.Create();
            byte[] bytes = algorithm.ComputeHash(Encoding.UTF8.GetBytes(inputString));
            StringBuilder sb = new StringBuilder();
            // The "x2" format pads each byte to two digits, so byte 0x0A is written "0a" and 0xFF
            // is written "ff".
            for (int i = 0; i < bytes.Length; i++)
                sb.Append(bytes[i].ToString("x2"));
            return sb.ToString();
        }

        #region password Methods
        /// <summary>
        /// Returns "OK!" when the password has at least six characters and at least one digit.
        /// Otherwise it returns a multi-line message listing both rules and asking for a change. A
        /// null password makes IsMatch throw.
        /// </summary>
        public static string checkPassword(string password, string username)
        {
            string Response = "";
            // must have a minimum length of six (6), ant it must contain at least one digit (0-9)
            Regex regex = new Regex(@"(?=.{6,})(?=.*[0-9])");
            bool IsLengthDigit = false;


            // Both rules are tested by one regex made of lookaheads, so the digit can be anywhere.
            // "abcde1" and "1abcde" pass, "abc12" fails on length, and "abcdef" fails because it
            // has no digit.
            IsLengthDigit = regex.IsMatch(password);


            if (IsLengthDigit)
            {
                Response = "OK!";
            }
            else
            {
                if (!IsLengthDigit)
                {
                    Response = "Password must meet the following requirements:\n";
                    Response += "- Password is at least six (6) characters long;\n";
                    Response += "- Password must contain at least one digit (0-9);\n";                    
                }
                Response += "\n\n Please change your password!";
            }

            return Response;
        }
        /// <summary>
        /// Returns true if any three characters in a row are the same, ignoring case. "passAAa1"
        /// and "x111" give true; "aab1ab" gives false. A password shorter than three characters
        /// never enters the loop and gives false.
        /// </summary>
        public static Boolean hasConsecutiveCharacters(string password)
        {
            Boolean hasConsecutiveCharacters = false;
            // has 3 consecutive identical characters
            for (int i = 0; i < (password.Length - 2); i++)
            {
                // Each step compares positions i, i+1 and i+2. The loop bound of Length - 2 keeps
                // i + 2 inside the string.
                if (password.ToLower().Substring(i, 1) == password.ToLower().Substring(i + 1, 1) && password.ToLower().Substring(i, 1) == password.ToLower().Substring(i + 2, 1))
                {
                    hasConsecutiveCharacters = true;
                }
            }
            return hasConsecutiveCharacters;
        }
        /// <summary>
        /// Checks a password against the parts of a username, ignoring case. This happens only when
        /// the username contains a dot after its first character; any other username gives false.
        /// For "ab.cd@ef", splitting on '.' gives "ab" and "cd@ef", and splitting on '@' gives
        /// "ab.cd" and "ef". A password such as "ef99xx" therefore returns true.
        /// </summary>
        public static Boolean doesContainUserName(string password, string userName)
        {
            Boolean doesContainUserName = false;

            if (userName.Length > 0 && userName.IndexOf(".") > 0)
            {
                String[] split1 = userName.Split(".".ToCharArray());
                for (int i = 0; i < split1.Length; i++)
                {
                    if (password.ToLower().IndexOf(split1[i].ToLower()) >= 0)
                    {
                        doesContainUserName = true;
                    }
                }
                // The '@' split runs only inside the dot test, so a username like "abcd@ef" is
                // never checked at all.
                String[] split2 = userName.Split("@".ToCharArray());
                for (int i = 0; i < split2.Length; i++)
                {
                    if (password.ToLower().IndexOf(split2[i].ToLower()) >= 0)
                    {
                        doesContainUserName = true;
                    }
                }
            }
            return doesContainUserName;
        }
        #endregion

        #region UsersInRoles

        /// <summary>
        /// Lists the users in the role named roleName through UsersInRoles_GetUsersInRole.
        /// ProcessDataSet maps them into a reduced User without roles, tokens or addresses.
        /// </summary>
        public List<User> getUsersInRole(string roleName)
        {
            List<User> users = new List<User>();

            DataSet ds = new DataSet();
            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UsersInRoles_GetUsersInRole]";  // name of stored procedure
                cmd.Parameters.Add(new SqlParameter("RoleName", roleName));
                // SqlDataAdapter's SelectCommand executes the StoredProcedure.
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;

                // The order in which tables are added is important, this is the order in which they will be created in the DataSet
                da.TableMappings.Add("Table", "Users");
                da.Fill(ds);

                users = ProcessDataSet(ds);
            }
            catch (Exception ex)
            {
                throw ex;
                // cannot deal with it here, throw an error message
            }
            finally
            {
                CloseConnection(conn);
            }
            // See Chapter 4 section 2.8 Connection pooling
            return users;
        }
        /// <summary>
        /// Maps only basic profile, address and payment columns. FirstLogin must be non-null for
        /// its cast, and null text columns become empty strings. UserName and the delivery contact
        /// fields are not read, so users from this path have them unset.
        /// </summary>
        public List<User> ProcessDataSet(DataSet ds)
        {
            List<User> users = new List<User>();
            User user;

            foreach (DataRow dr in ds.Tables["Users"].Rows)
            {
                user = new User
                {
                    UserID = (int)dr["UserID"],
                    CustomerID = (int)dr["CustomerID"],
                    LanguageID = (int)dr["LanguageID"],
                    CurrencyID = (int)dr["CurrencyID"],
                    Name = dr["Name"].ToString(),
                    JobPosition = dr["JobPosition"].ToString(),
                    CompanyName = dr["CompanyName"].ToString(),
                    PhoneNumber = dr["PhoneNumber"].ToString(),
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
                    UserType = dr["UserType"].ToString(),
                    FirstLogin = (bool)dr["FirstLogin"],
                    VAT = dr["VAT"].ToString(),
                    PaymentByInvoice = dr["PaymentByInvoice"] == DBNull.Value ? default(bool?) : (bool)dr["PaymentByInvoice"],
                    PaymentByCard = dr["PaymentByCard"] == DBNull.Value ? default(bool?) : (bool)dr["PaymentByCard"],
                    isDeleted = dr["isDeleted"] == DBNull.Value ? default(bool?) : (bool)dr["isDeleted"]
                };
                users.Add(user);
            }
            return users;
        }
        #endregion

        #region Role Management

        public string getRoleCodeByRoleID(int roleID)
        {
            string roleCode = null;

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetRoleCodeByRoleID]";
                cmd.Parameters.Add(new SqlParameter("RoleID", roleID));
                // RoleCode is an output parameter of up to 256 characters; a longer value from the
                // procedure would be cut to that size.
                SqlParameter RoleParam = cmd.Parameters.Add(new SqlParameter("RoleCode", SqlDbType.NVarChar, 256));
                RoleParam.Direction = ParameterDirection.Output;
                cmd.ExecuteNonQuery();
                // A database null in the output becomes a null return instead of a cast error.
                roleCode = Convert.IsDBNull(RoleParam.Value) ? null : (string)RoleParam.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return roleCode;
        }

        #endregion

        #region Token
        //Update Token after initial
        public string UpdateToken(userToken ut)
        {
            // Returns the token, or an empty string when the procedure returns 0. The token is the
            // Security.EncryptForAngular form of the current local time, a hyphen and
            // ChildCustomerID. VerifyToken later decrypts it and takes the child ID from the part
            // after the hyphen. The same time text goes separately as TokenGeneratedTime, along
            // with the expiry taken from configuration.
            string result = "";

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateToken]";
                cmd.Parameters.Add(new SqlParameter("UserID", ut.UserID));
                cmd.Parameters.Add(new SqlParameter("CustomerID", ut.ParentCustomerID));
                // The "/" in the pattern is the current culture's date separator, so the exact
                // text depends on the server culture. This one string is used both inside the
                // token and as TokenGeneratedTime.
                string dt = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");

                result = Security.EncryptForAngular(dt + "-" + ut.ChildCustomerID.ToString());//For Token verification while clicking on Delivery Addresses
                cmd.Parameters.Add(new SqlParameter("Token", result));

                // AppSettings returns null for a missing key, so ToString throws here when
                // TokenExpiryInSeconds is not configured.
                cmd.Parameters.Add(new SqlParameter("TokenExpiryInSeconds", ConfigurationManager.AppSettings["TokenExpiryInSeconds"].ToString()));
                cmd.Parameters.Add(new SqlParameter("TokenGeneratedTime", dt));

                var returnParameter = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnParameter.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();
                int returnVal = (int)returnParameter.Value;
                // A return value of 0 replaces the token with an empty string, so the caller
                // receives nothing it could present later.
                if (returnVal == 0)
                    result = "";
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return result;
        }

        //verify the token
        public User VerifyToken(userToken ut)
        {
            // Checks a token together with the time it was issued. A positive UserID in the first
            // column means success; a null scalar converts to 0 and counts as failure. On failure
            // an empty User is returned, never null.
            User user = new User();

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[VerifyToken]";
                cmd.Parameters.Add(new SqlParameter("Token", ut.OldToken));
                cmd.Parameters.Add(new SqlParameter("TokenGeneratedTime", ut.TokenGeneratedTime));

                int userID = Convert.ToInt32(cmd.ExecuteScalar());
                if (userID > 0)
                {
                    string decryptText = Security.DecryptForAngular(ut.OldToken);
                    user.UserID = userID;
                    // The child customer ID is the part at index 1 after splitting the decrypted
                    // text on '-'. A token built from time T and child 42 decrypts to "T-42" and
                    // gives 42. Text with no hyphen throws IndexOutOfRangeException, and a
                    // non-numeric part throws FormatException.
                    user.CustomerID = Convert.ToInt32(decryptText.Split('-')[1]);
                }


            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return user;
        }


        /// <summary>
        /// Loads the user the way getUser does, but the procedure receives the parent shop user ID
        /// and the child customer ID instead of a UserID. The same five result sets are mapped, and
        /// the first user, or null, is returned.
        /// </summary>
        public User getUserAfterTokenVerified(int ParentWebshopUserID, int ChildCustomerID, bool returnAllDeliveryAddresses, int? distributorUserID = null)
        {
            User user = null;
            List<User> users = new List<User>();

            DataSet ds = new DataSet();
            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetUserAfterToken]";  // name of stored procedure
                cmd.Parameters.Add(new SqlParameter("ParentWebshopUserID", ParentWebshopUserID));
                cmd.Parameters.Add(new SqlParameter("ChildCustomerID", ChildCustomerID));
                //For distributors
                if (distributorUserID != null)
                    cmd.Parameters.Add(new SqlParameter("DistributorUserID", distributorUserID));
                // SqlDataAdapter's SelectCommand executes the StoredProcedure.
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                // The order in which tables are added is important, this is the order in which they will be created in the DataSet
                da.TableMappings.Add("Table", "Users");
                da.TableMappings.Add("Table1", "Roles");
                da.TableMappings.Add("Table2", "Tokens");
                da.TableMappings.Add("Table3", "AdditionalDeliveryAddresses");
                da.TableMappings.Add("Table4", "ProductRoles");
                da.Fill(ds);

                // Goes through the detail shape, so GetUserAfterToken must return Users, Roles,
                // Tokens, AdditionalDeliveryAddresses and ProductRoles in that order.
                users = ProcessUsersDataSet(ds, false, returnAllDeliveryAddresses);
                if (users.Count > 0)
                    user = users.First();
            }
            catch (Exception ex)
            {
                throw ex;
                // cannot deal with it here, throw an error message
            }
            finally
            {
                CloseConnection(conn);
            }
            // See Chapter 4 section 2.8 Connection pooling
            return user;
        }
        #endregion

        #region User Reward 
        /// <summary>
        /// Reads reward details for a user; CampaignId is sent as the procedure's RewardId
        /// parameter. Only the first row is used, and with no rows the returned object is empty,
        /// never null. The DataTable is filled directly, so the column names are those of the
        /// procedure's first result set.
        /// </summary>
        public GetUserRewards GetChildRewardDetails(int userID, int? CampaignId, string TemplateName)
        {
            GetUserRewards UserReward = new GetUserRewards();
            DataTable data = new DataTable();
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand sqlCommand = conn.CreateCommand();
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandText = "[dbo].[GetUserRewardDetails]";
                sqlCommand.Parameters.Add(new SqlParameter("UserID", userID));
                sqlCommand.Parameters.Add(new SqlParameter("RewardId", CampaignId));
                sqlCommand.Parameters.Add(new SqlParameter("TemplateName", TemplateName));

                using (SqlDataAdapter da = new SqlDataAdapter(sqlCommand))
                {
                    da.Fill(data);
                }
                if (data.Rows.Count > 0)
                {
                    UserReward.Name = data.Rows[0]["NAME"].ToString();
                    UserReward.CampaignName = data.Rows[0]["CampaignName"].ToString();
                    // A null BalancePoints becomes 0.00m, while null text columns become empty
                    // strings through ToString.
                    UserReward.BalanceRewards = data.Rows[0]["BalancePoints"] != DBNull.Value ? Convert.ToDecimal(data.Rows[0]["BalancePoints"]) : 0.00m;
                    UserReward.CompanyName = data.Rows[0]["CompanyName"].ToString();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
            return UserReward;
        }
        #endregion

        #region Interim Functions
        /// <summary>
        /// Sets a user's password on behalf of an admin and sends both the hash and the GUID, which
        /// is the same recipe as createUser. The only await is the scalar call, so opening the
        /// connection and hashing run on the caller's thread before the method first yields.
        /// Returns true when the first column of the result is a positive number; a null result
        /// converts to 0 and gives false.
        /// </summary>
        public async Task<bool> PasswordUpdateByAdmin(string Password, int? UserId, int AdminId)
        {
            SqlConnection connection = OpenConnection();
            bool Result = false;
            try
            {
                // A fresh GUID on each call replaces the user's stored UserGuid, so earlier hashes
                // for this user stop matching.
                string guid = Guid.NewGuid().ToString();
                string hashedPassword = GetHash(Password + guid);

                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[UpdatePasswordByAdmin]";
                command.Parameters.Add(new SqlParameter("UserId", UserId));
                command.Parameters.Add(new SqlParameter("AdminId", AdminId));
                command.Parameters.Add(new SqlParameter("Password", hashedPassword));
                command.Parameters.Add(new SqlParameter("UserGuid", guid));
                Result = Convert.ToInt32(await command.ExecuteScalarAsync()) > 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }
            return Result;
        }
        #endregion

        #region Users Efiling
        /// <summary>
        /// Returns the procedure's first result set as a raw DataTable without mapping it, so
        /// callers read its columns by name. With no rows the table is empty, never null.
        /// </summary>
        public DataTable GetKYCStatus(int UserId)
        {
            SqlConnection con = OpenConnection();
            DataTable data = new DataTable();
            try
            {
                SqlCommand command = con.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[GetKYCStatus]";
                command.Parameters.Add(new SqlParameter("UserId", UserId));
                using (SqlDataAdapter adapter = new SqlDataAdapter(command))
                {
                    adapter.Fill(data);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(con);
            }
            return data;
        }
        #endregion
    }
}
