/*
 * Wraps the claim stored procedures in SQL Server data access, turning each call into Models.Claim
 * or Models.ClaimType objects or a simple success flag. The list methods all call GetClaims with
 * exactly one mode flag set to 1 and the rest DBNull, fill a DataSet and hand it to
 * ProcessDataSet. getClaim calls GetClaim, which returns a claim table and a file table, and maps
 * them with the richer FetchData. The write methods (create, update, delete, lock, unlock, mark as
 * read) run ExecuteNonQuery and read an output or return-value parameter where the procedure
 * supplies one. Every method takes its connection from BaseClass.OpenConnection and hands it back
 * to CloseConnection in a finally block, so the connection is released on success and on failure
 * alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data.SqlClient;
using Models;
using System.Data;
using System.Configuration;

namespace DataLayer
{
    /// <summary>
    /// Holds no fields, so an instance keeps no state between calls and each method opens and
    /// releases its own connection.
    /// </summary>
    public class Claims : BaseClass
    {
        public Claims() { }

        /// <summary>
        /// Loads one page of every claim the user can see for a customer, by calling GetClaims with
        /// AllClaims = 1 and UserID and CustomerID filled in. It returns the mapped rows from
        /// ProcessDataSet, and an empty list when the procedure returns no rows.
        /// </summary>
        public List<Models.Claim> getAllUserClaims(int userID, int customerId, int pageSize, int pageIndex, string languageCode)
        {
            List<Models.Claim> claims = new List<Models.Claim>();
            DataSet ds = new DataSet();
            // The connection is opened before the try block, so a failure in OpenConnection
            // propagates without reaching the finally block and CloseConnection.
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                // GetClaims is shared by all the list methods, and the caller picks the mode
                // through the flags below. Each method passes all thirteen parameters so that the
                // argument list stays the same for every mode.
                cmd.CommandText = "[dbo].[GetClaims]";
                cmd.Parameters.Add(new SqlParameter("ClaimID", System.DBNull.Value));
                // The mode flag for this call. Only AllClaims carries 1, and the other mode flags
                // go as DBNull.
                cmd.Parameters.Add(new SqlParameter("AllClaims", 1));
                cmd.Parameters.Add(new SqlParameter("SendClaims", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Inbox", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Drafts", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Important", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Trash", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("UserID", userID));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerId));
                cmd.Parameters.Add(new SqlParameter("RelatedToClaimID", DBNull.Value));
                // PageSize and PageIndex go to the procedure unchanged, and this code adds no
                // paging of its own. Each returned row carries TotalItemsCount, which
                // ProcessDataSet copies into the claim.
                cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                // Renames the first result set from the default "Table" to "Claims", because
                // ProcessDataSet looks the table up by that name. Without this mapping,
                // ds.Tables["Claims"] returns null and the loop throws a NullReferenceException.
                da.TableMappings.Add("Table", "Claims");
                // Fill opens and closes the command's connection itself only when it is closed.
                // Here the connection is already open, so it stays open until the finally block.
                da.Fill(ds);

                // Replaces the empty list made at the top, so callers never get null back from
                // this method.
                claims = ProcessDataSet(ds);
            }
            catch (Exception ex) { throw ex; }
            finally
            {
                // Runs on both the normal path and the rethrow path, so the connection is handed
                // back even when Fill or the mapping throws.
                CloseConnection(conn);
            }
            return claims;
        }

        /// <summary>
        /// Same flow as getAllUserClaims, but with SendClaims = 1, for the claims in the user's
        /// sent view.
        /// </summary>
        public List<Models.Claim> getSentClaims(int userID, int customerId, int pageSize, int pageIndex, string languageCode)
        {
            List<Models.Claim> claims = new List<Models.Claim>();
            DataSet ds = new DataSet();
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetClaims]";
                cmd.Parameters.Add(new SqlParameter("ClaimID", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("AllClaims", System.DBNull.Value));
                // SendClaims is the only mode flag set in this call.
                cmd.Parameters.Add(new SqlParameter("SendClaims", 1));
                cmd.Parameters.Add(new SqlParameter("Inbox", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Drafts", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Important", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Trash", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("UserID", userID));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerId));
                cmd.Parameters.Add(new SqlParameter("RelatedToClaimID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                da.TableMappings.Add("Table", "Claims");
                da.Fill(ds);

                claims = ProcessDataSet(ds);
            }
            catch (Exception ex) { throw ex; }
            finally
            {
                CloseConnection(conn);
            }
            return claims;
        }

        /// <summary>
        /// Same flow as getAllUserClaims, but with Inbox = 1, for the claims in the user's inbox
        /// view.
        /// </summary>
        public List<Models.Claim> getInboxClaims(int userID, int customerId, int pageSize, int pageIndex, string languageCode)
        {
            List<Models.Claim> claims = new List<Models.Claim>();
            DataSet ds = new DataSet();
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetClaims]";
                cmd.Parameters.Add(new SqlParameter("ClaimID", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("AllClaims", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("SendClaims", System.DBNull.Value));
                // Inbox is the only mode flag set in this call.
                cmd.Parameters.Add(new SqlParameter("Inbox", 1));
                cmd.Parameters.Add(new SqlParameter("Drafts", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Important", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Trash", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("UserID", userID));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerId));
                cmd.Parameters.Add(new SqlParameter("RelatedToClaimID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                da.TableMappings.Add("Table", "Claims");
                da.Fill(ds);

                claims = ProcessDataSet(ds);
            }
            catch (Exception ex) { throw ex; }
            finally
            {
                CloseConnection(conn);
            }
            return claims;
        }

        /// <summary>
        /// Same flow as getAllUserClaims, but with Drafts = 1, for the user's draft claims.
        /// </summary>
        public List<Models.Claim> getDraftsClaims(int userID, int customerId, int pageSize, int pageIndex, string languageCode)
        {
            List<Models.Claim> claims = new List<Models.Claim>();
            DataSet ds = new DataSet();
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetClaims]";
                cmd.Parameters.Add(new SqlParameter("ClaimID", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("AllClaims", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("SendClaims", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Inbox", System.DBNull.Value));
                // Drafts is the only mode flag set in this call.
                cmd.Parameters.Add(new SqlParameter("Drafts", 1));
                cmd.Parameters.Add(new SqlParameter("Important", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Trash", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("UserID", userID));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerId));
                cmd.Parameters.Add(new SqlParameter("RelatedToClaimID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                da.TableMappings.Add("Table", "Claims");
                da.Fill(ds);

                claims = ProcessDataSet(ds);
            }
            catch (Exception ex) { throw ex; }
            finally
            {
                CloseConnection(conn);
            }
            return claims;
        }

        /// <summary>
        /// Lists the claims linked to a given claim. No mode flag is set and no user is given: the
        /// procedure is driven by RelatedToClaimID and CustomerID.
        /// </summary>
        public List<Models.Claim> getRelatedClaims(int claimID, int customerId, int pageSize, int pageIndex, string languageCode)
        {
            List<Models.Claim> claims = new List<Models.Claim>();
            DataSet ds = new DataSet();
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetClaims]";
                cmd.Parameters.Add(new SqlParameter("ClaimID", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("AllClaims", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("SendClaims", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Inbox", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Drafts", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Important", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Trash", System.DBNull.Value));
                // UserID goes as DBNull here, unlike the other list methods, so the result is not
                // limited to one user by this argument.
                cmd.Parameters.Add(new SqlParameter("UserID", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerId));
                // The claimID argument fills RelatedToClaimID, not ClaimID, which stays DBNull
                // above.
                cmd.Parameters.Add(new SqlParameter("RelatedToClaimID", claimID));
                cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                da.TableMappings.Add("Table", "Claims");
                da.Fill(ds);

                claims = ProcessDataSet(ds);
            }
            catch (Exception ex) { throw ex; }
            finally
            {
                CloseConnection(conn);
            }
            return claims;
        }

        /// <summary>
        /// Same flow as getAllUserClaims, but with Important = 1, for the claims marked important.
        /// </summary>
        public List<Models.Claim> getImportantClaims(int userID, int customerId, int pageSize, int pageIndex, string languageCode)
        {
            List<Models.Claim> claims = new List<Models.Claim>();
            DataSet ds = new DataSet();
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetClaims]";
                cmd.Parameters.Add(new SqlParameter("ClaimID", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("AllClaims", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("SendClaims", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Inbox", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Drafts", System.DBNull.Value));
                // Important is the only mode flag set in this call.
                cmd.Parameters.Add(new SqlParameter("Important", 1));
                cmd.Parameters.Add(new SqlParameter("Trash", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("UserID", userID));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerId));
                cmd.Parameters.Add(new SqlParameter("RelatedToClaimID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                da.TableMappings.Add("Table", "Claims");
                da.Fill(ds);

                claims = ProcessDataSet(ds);
            }
            catch (Exception ex) { throw ex; }
            finally
            {
                CloseConnection(conn);
            }
            return claims;
        }


        /// <summary>
        /// Same flow as getAllUserClaims, but with Trash = 1, for the claims in the user's trash
        /// view.
        /// </summary>
        public List<Models.Claim> getTrashClaims(int userID, int customerId, int pageSize, int pageIndex, string languageCode)
        {
            List<Models.Claim> claims = new List<Models.Claim>();
            DataSet ds = new DataSet();
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetClaims]";
                cmd.Parameters.Add(new SqlParameter("ClaimID", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("AllClaims", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("SendClaims", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Inbox", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Drafts", System.DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Important", System.DBNull.Value));
                // Trash is the only mode flag set in this call.
                cmd.Parameters.Add(new SqlParameter("Trash", 1));
                cmd.Parameters.Add(new SqlParameter("UserID", userID));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerId));
                cmd.Parameters.Add(new SqlParameter("RelatedToClaimID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                da.TableMappings.Add("Table", "Claims");
                da.Fill(ds);

                claims = ProcessDataSet(ds);
            }
            catch (Exception ex) { throw ex; }
            finally
            {
                CloseConnection(conn);
            }
            return claims;
        }

        /// <summary>
        /// Loads a single claim together with its attached files. The result is still a list: it is
        /// empty when no claim row comes back, and it holds one entry per returned claim row
        /// otherwise.
        /// </summary>
        public List<Models.Claim> getClaim(int claimID, string languageCode)
        {
            List<Models.Claim> claims = new List<Models.Claim>();
            DataSet ds = new DataSet();
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                // GetClaim returns two result sets, the claim rows first and the file rows second.
                // The two mappings below name them for FetchData.
                cmd.CommandText = "[dbo].[GetClaim]";
                cmd.Parameters.Add(new SqlParameter("ClaimID", claimID));
                cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                // FetchData reads the claims from the table named "Claims", so this mapping must
                // stay in place.
                da.TableMappings.Add("Table", "Claims");
                // Names the second result set "ClaimFiles". FetchData filters it per claim, and
                // without this mapping ds.Tables["ClaimFiles"] would be null and the Select call
                // would throw.
                da.TableMappings.Add("Table1", "ClaimFiles");
                da.Fill(ds);

                // Uses FetchData rather than ProcessDataSet, because this result carries the
                // product, customer and file columns and names the type column ClaimTypeName.
                claims = FetchData(ds);
            }
            catch (Exception ex) { throw ex; }
            finally
            {
                CloseConnection(conn);
            }
            return claims;
        }

        /// <summary>
        /// Maps the two-table DataSet from getClaim into claims that carry product, customer and
        /// file details. Columns cast without a DBNull check (SenderID, ReceiverID, isUnreadLink,
        /// isUnreadWebshop) must hold a value in every row, or the unboxing cast throws an
        /// InvalidCastException. The ClaimFiles lookup also casts ClaimID to int, so a row with a
        /// null ClaimID throws there, even though the ClaimID field itself allows null.
        /// </summary>
        public List<Models.Claim> FetchData(DataSet ds)
        {
            List<Models.Claim> claims = new List<Models.Claim>();
            // Iterates the rows in result-set order. An empty table yields an empty list.
            foreach (DataRow row in ds.Tables["Claims"].Rows)
            {
                // A null flag column maps to false rather than null, and a null quantity maps to
                // 0, while DiscountPercentage and the text fields stay null. ProductImageURL joins
                // the FilesURL40 setting, "ProductImages/", SupplierID, ProductIdManual and
                // ImageName. For example, base "B/", supplier 12, product "A5" and image "x.jpg"
                // give "B/ProductImages/12/A5/x.jpg". A missing setting concatenates as an empty
                // string. The files come from the ClaimFiles rows whose ClaimID equals this row's
                // ClaimID. For example, claim 42 selects the rows where "ClaimID = 42".
                Models.Claim claim = new Models.Claim()
                {
                    ClaimID = row["ClaimID"] != DBNull.Value ? (int?)row["ClaimID"] : null,
                    SenderID = (int?)row["SenderID"],
                    ReceiverID = (int?)row["ReceiverID"],
                    CustomerID = row["CustomerID"] != DBNull.Value ? (int?)row["CustomerID"] : null,
                    SendingTime = row["SendingTime"] != DBNull.Value ? (DateTime?)row["SendingTime"] : null,
                    SenderType = row["SenderType"] != DBNull.Value ? (string)row["SenderType"] : null,
                    ReceiverType = row["ReceiverType"] != DBNull.Value ? (string)row["ReceiverType"] : null,
                    ImportantForSender = row["ImportantForSender"] != DBNull.Value ? (bool?)row["ImportantForSender"] : false,
                    ImportantForReceiver = row["ImportantForReceiver"] != DBNull.Value ? (bool?)row["ImportantForReceiver"] : false,
                    Drafts = row["Drafts"] != DBNull.Value ? (bool?)row["Drafts"] : false,
                    TrashForSender = row["TrashForSender"] != DBNull.Value ? (bool?)row["TrashForSender"] : false,
                    TrashForReceiver = row["TrashForReceiver"] != DBNull.Value ? (bool?)row["TrashForReceiver"] : false,
                    isDeleted = row["isDeleted"] != DBNull.Value ? (bool?)row["isDeleted"] : false,
                    Locked = row["Locked"] != DBNull.Value ? (bool?)row["Locked"] : false,
                    LockedByAdminID = row["LockedByAdminID"] != DBNull.Value ? (int?)row["LockedByAdminID"] : null,
                    OrderNo = row["OrderNo"] != DBNull.Value ? (string)row["OrderNo"] : null,
                    DeliveryDate = row["DeliveryDate"] != DBNull.Value ? (DateTime?)row["DeliveryDate"] : null,
                    QuantityOfWholeShipment = row["QuantityOfWholeShipment"] != DBNull.Value ? (double?)row["QuantityOfWholeShipment"] : 0,
                    QuantityOfDefectGoods = row["QuantityOfDefectGoods"] != DBNull.Value ? (double?)row["QuantityOfDefectGoods"] : 0,
                    Compensation = row["Compensation"] != DBNull.Value ? (string)row["Compensation"] : null,
                    Complainment = row["Complainment"] != DBNull.Value ? (string)row["Complainment"] : null,
                    ApprovarPictureName = row["ApprovarPictureName"] != DBNull.Value ? (string)row["ApprovarPictureName"] : null,
                    RelatedToClaimID = row["RelatedToClaimID"] != DBNull.Value ? (int?)row["RelatedToClaimID"] : null,
                    Status = row["Status"] != DBNull.Value ? (string)row["Status"] : null,
                    ClaimTypeID = row["ClaimTypeID"] != DBNull.Value ? (int?)row["ClaimTypeID"] : null,
                    ClaimType = row["ClaimTypeName"] != DBNull.Value ? (string)row["ClaimTypeName"] : null,
                    DiscountPercentage = row["DiscountPercentage"] != DBNull.Value ? (double?)row["DiscountPercentage"] : null,
                    ClaimDescription = row["ClaimDescription"] != DBNull.Value ? (string)row["ClaimDescription"] : null,
                    ProductName = row["ProductName"] != DBNull.Value ? (string)row["ProductName"] : null,
                    ProductImage = row["ImageName"] != DBNull.Value ? (string)row["ImageName"] : null,
                    ProductImageURL = (row["ImageName"] == DBNull.Value) ? null : ConfigurationManager.AppSettings["FilesURL40"] + "ProductImages/" + row["SupplierID"].ToString() + "/" + row["ProductIdManual"].ToString() + "/" + (string)row["ImageName"],
                    isUnreadLink = (bool?)row["isUnreadLink"],
                    isUnreadWebshop = (bool?)row["isUnreadWebshop"],
                    ClaimFiles = new ClaimFiles().ProcessClaimDataRows(ds.Tables["ClaimFiles"].Select(string.Format("ClaimID = {0}", (int)row["ClaimID"]))),
                    Customer = new Models.Customer()
                    {
                        Name = row["Name"] != DBNull.Value ? (string)row["Name"] : null,
                        ContactEmail = row["ContactEmail"] != DBNull.Value ? (string)row["ContactEmail"] : null,
                        CompanyName = row["CompanyName"] != DBNull.Value ? (string)row["CompanyName"] : null,
                    }

                };
                // One claim is added per row, so duplicate claim rows from the procedure become
                // duplicate list entries.
                claims.Add(claim);
            }
            return claims;
        }

        /// <summary>
        /// Maps the single "Claims" table from GetClaims for the list methods. It reads the type
        /// name from a column named ClaimType, not ClaimTypeName, and it also reads
        /// TotalItemsCount. It sets no product, customer or file data. The same non-null
        /// preconditions as FetchData hold for SenderID, ReceiverID, isUnreadLink and
        /// isUnreadWebshop.
        /// </summary>
        public List<Models.Claim> ProcessDataSet(DataSet ds)
        {
            List<Models.Claim> claims = new List<Models.Claim>();
            // The table name depends on the "Table" to "Claims" mapping that every list method
            // adds before Fill.
            foreach (DataRow row in ds.Tables["Claims"].Rows)
            {
                // Null flags become false and null quantities become 0, while TotalItemsCount
                // stays null when the column is DBNull.
                Models.Claim claim = new Models.Claim()
                {
                    ClaimID = row["ClaimID"] != DBNull.Value ? (int?)row["ClaimID"] : null,
                    SenderID = (int?)row["SenderID"],
                    ReceiverID = (int?)row["ReceiverID"],
                    CustomerID = row["CustomerID"] != DBNull.Value ? (int?)row["CustomerID"] : null,
                    SendingTime = row["SendingTime"] != DBNull.Value ? (DateTime?)row["SendingTime"] : null,
                    SenderType = row["SenderType"] != DBNull.Value ? (string)row["SenderType"] : null,
                    ReceiverType = row["ReceiverType"] != DBNull.Value ? (string)row["ReceiverType"] : null,
                    ImportantForSender = row["ImportantForSender"] != DBNull.Value ? (bool?)row["ImportantForSender"] : false,
                    ImportantForReceiver = row["ImportantForReceiver"] != DBNull.Value ? (bool?)row["ImportantForReceiver"] : false,
                    Drafts = row["Drafts"] != DBNull.Value ? (bool?)row["Drafts"] : false,
                    TrashForSender = row["TrashForSender"] != DBNull.Value ? (bool?)row["TrashForSender"] : false,
                    TrashForReceiver = row["TrashForReceiver"] != DBNull.Value ? (bool?)row["TrashForReceiver"] : false,
                    isDeleted = row["isDeleted"] != DBNull.Value ? (bool?)row["isDeleted"] : false,
                    Locked = row["Locked"] != DBNull.Value ? (bool?)row["Locked"] : false,
                    LockedByAdminID = row["LockedByAdminID"] != DBNull.Value ? (int?)row["LockedByAdminID"] : null,
                    OrderNo = row["OrderNo"] != DBNull.Value ? (string)row["OrderNo"] : null,
                    DeliveryDate = row["DeliveryDate"] != DBNull.Value ? (DateTime?)row["DeliveryDate"] : null,
                    QuantityOfWholeShipment = row["QuantityOfWholeShipment"] != DBNull.Value ? (double?)row["QuantityOfWholeShipment"] : 0,
                    QuantityOfDefectGoods = row["QuantityOfDefectGoods"] != DBNull.Value ? (double?)row["QuantityOfDefectGoods"] : 0,
                    Compensation = row["Compensation"] != DBNull.Value ? (string)row["Compensation"] : null,
                    Complainment = row["Complainment"] != DBNull.Value ? (string)row["Complainment"] : null,
                    ApprovarPictureName = row["ApprovarPictureName"] != DBNull.Value ? (string)row["ApprovarPictureName"] : null,
                    RelatedToClaimID = row["RelatedToClaimID"] != DBNull.Value ? (int?)row["RelatedToClaimID"] : null,
                    Status = row["Status"] != DBNull.Value ? (string)row["Status"] : null,
                    ClaimTypeID = row["ClaimTypeID"] != DBNull.Value ? (int?)row["ClaimTypeID"] : null,
                    ClaimType = row["ClaimType"] != DBNull.Value ? (string)row["ClaimType"] : null,
                    DiscountPercentage = row["DiscountPercentage"] != DBNull.Value ? (double?)row["DiscountPercentage"] : null,
                    isUnreadLink = (bool?)row["isUnreadLink"],
                    isUnreadWebshop = (bool?)row["isUnreadWebshop"],
                    TotalItemsCount = (row["TotalItemsCount"] != DBNull.Value) ? (int?)row["TotalItemsCount"] : null

                };

                // Rows are kept in the order the procedure returned them, which is the order in
                // which the caller displays a page.
                claims.Add(claim);
            }
            return claims;
        }

        /// <summary>
        /// Inserts a claim and its file names in one CreateClaim call, and returns the new ClaimID
        /// from the output parameter. It returns null when the claim is null, and also when the
        /// procedure leaves the output as DBNull.
        /// </summary>
        public int? createClaim(Models.Claim claim)
        {
            int? claimID = null;
            // Checked before OpenConnection, so a null claim never opens a connection.
            if (claim == null) return null;

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CreateClaim]";
                cmd.Parameters.Add(new SqlParameter("SenderID", claim.SenderID));
                cmd.Parameters.Add(new SqlParameter("ReceiverID", claim.ReceiverID));
                cmd.Parameters.Add(new SqlParameter("CustomerID", claim.CustomerID));
                cmd.Parameters.Add(new SqlParameter("SenderType", claim.SenderType));
                cmd.Parameters.Add(new SqlParameter("ReceiverType", claim.ReceiverType));
                // SendingTime comes from the server's local clock at the moment of the call, and
                // any SendingTime already on the claim is ignored.
                cmd.Parameters.Add(new SqlParameter("SendingTime", DateTime.Now));
                cmd.Parameters.Add(new SqlParameter("ClaimTypeID", claim.ClaimTypeID));
                cmd.Parameters.Add(new SqlParameter("DiscountPercentage", claim.DiscountPercentage));
                cmd.Parameters.Add(new SqlParameter("ClaimDescription", claim.ClaimDescription));
                cmd.Parameters.Add(new SqlParameter("OrderNo", claim.OrderNo));
                cmd.Parameters.Add(new SqlParameter("DeliveryDate", claim.DeliveryDate));
                cmd.Parameters.Add(new SqlParameter("QuantityOfWholeShipment", claim.QuantityOfWholeShipment));
                cmd.Parameters.Add(new SqlParameter("QuantityOfDefectGoods", claim.QuantityOfDefectGoods));
                // A null Compensation is sent as an empty string, so the procedure always receives
                // a non-null text for it.
                cmd.Parameters.Add(new SqlParameter("Compensation", claim.Compensation != null ? claim.Compensation : ""));
                // A null Complainment is sent as "-" instead of null.
                if(claim.Complainment == null)
                    cmd.Parameters.Add(new SqlParameter("Complainment", "-"));
                else
                    cmd.Parameters.Add(new SqlParameter("Complainment", claim.Complainment));
                cmd.Parameters.Add(new SqlParameter("ApprovarPictureName", claim.ApprovarPictureName));

                // Builds the rows for a table-valued parameter with a single FileName column. Each
                // ClaimFile adds one row, in list order.
                DataTable tvp = new DataTable("ClaimFiles");
                // define the schema for the table
                tvp.Columns.Add("FileName");

                // The table parameter is only added when ClaimFiles is non-null. A null list omits
                // ClaimFilesTableParameter entirely, while an empty list sends an empty table.
                if (claim.ClaimFiles != null)
                {
                    foreach (ClaimFile clp in claim.ClaimFiles)
                    {
                        tvp.Rows.Add(new object[] {
                                       clp.FileName
                                   });
                    }
                    // The DataTable is passed as a table-valued parameter. Its column layout has
                    // to match the table type the procedure declares for this parameter.
                    SqlParameter t1 = cmd.Parameters.AddWithValue("ClaimFilesTableParameter", tvp);
                    // Structured is what makes SqlClient send the DataTable as a table-valued
                    // parameter rather than try to convert it to a scalar value.
                    t1.SqlDbType = System.Data.SqlDbType.Structured;
                }

                // Output parameter that the procedure fills with the new claim's ID. It is added
                // last, after all the inputs.
                SqlParameter claimIDParam = cmd.Parameters.Add(new SqlParameter("ClaimID", System.Data.SqlDbType.Int));
                claimIDParam.Direction = System.Data.ParameterDirection.Output;
                cmd.ExecuteNonQuery();
                // Output values are read only after ExecuteNonQuery has completed. DBNull maps to
                // null, and any other value is unboxed as an int.
                claimID = Convert.IsDBNull(claimIDParam.Value) ? (int?)null : (int)claimIDParam.Value;
            }
            catch (Exception ex) { throw ex; }
            finally
            {
                CloseConnection(conn);
            }
            return claimID;
        }

        /// <summary>
        /// Sends the claim's ID, flags and status to UpdateClaim, and returns true whenever the
        /// call does not throw. A return of true therefore does not confirm that a row matched
        /// ClaimID. Every nullable flag that is null is sent as a BigInt-typed parameter with no
        /// value set.
        /// </summary>
        public bool updateClaim(Models.Claim claim)
        {
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateClaim]";
                // The claim argument is used with no null check, so a null claim throws a
                // NullReferenceException inside the try block and the connection is still handed
                // back.
                cmd.Parameters.Add(new SqlParameter("ClaimID", claim.ClaimID));
                // A null ImportantForSender adds a typed parameter with no value, and a set value
                // is passed as is.
                if (claim.ImportantForSender == null)
                    cmd.Parameters.Add(new SqlParameter("ImportantForSender", System.Data.SqlDbType.BigInt));
                else
                    cmd.Parameters.Add(new SqlParameter("ImportantForSender", claim.ImportantForSender));
                if (claim.ImportantForReceiver == null)
                    cmd.Parameters.Add(new SqlParameter("ImportantForReceiver", System.Data.SqlDbType.BigInt));
                else
                    cmd.Parameters.Add(new SqlParameter("ImportantForReceiver", claim.ImportantForReceiver));
                // Drafts also decides the two lock parameters. A null Drafts sends Drafts and
                // Locked without values and LockedByAdminID as DBNull.
                if (claim.Drafts == null)
                {
                    cmd.Parameters.Add(new SqlParameter("Drafts", System.Data.SqlDbType.BigInt));
                    cmd.Parameters.Add(new SqlParameter("Locked", System.Data.SqlDbType.BigInt));
                    cmd.Parameters.Add(new SqlParameter("LockedByAdminID", DBNull.Value));
                }
                else
                {
                    cmd.Parameters.Add(new SqlParameter("Drafts", claim.Drafts));

                    // Drafts = false sends Locked without a value and LockedByAdminID as DBNull,
                    // whatever the sender type.
                    if (claim.Drafts == false)
                    {
                        cmd.Parameters.Add(new SqlParameter("Locked", System.Data.SqlDbType.BigInt));
                        cmd.Parameters.Add(new SqlParameter("LockedByAdminID", DBNull.Value));
                    }
                    else
                    {
                        // Only a draft whose SenderType is exactly "admin" (case-sensitive) sets
                        // Locked = 1 and records SenderID as the locking admin. For example,
                        // Drafts = true with SenderType "admin" and SenderID 7 sends Locked 1 and
                        // LockedByAdminID 7, while SenderType "Admin" falls to the else branch.
                        if (claim.SenderType == "admin")
                        {
                            cmd.Parameters.Add(new SqlParameter("Locked", 1));
                            cmd.Parameters.Add(new SqlParameter("LockedByAdminID", claim.SenderID));
                        }
                        else
                        {
                            cmd.Parameters.Add(new SqlParameter("Locked", System.Data.SqlDbType.BigInt));
                            cmd.Parameters.Add(new SqlParameter("LockedByAdminID", DBNull.Value));
                        }
                    }
                }
                // The trash flags follow the same null-to-untyped-parameter rule as the important
                // flags above.
                if (claim.TrashForSender == null)
                    cmd.Parameters.Add(new SqlParameter("TrashForSender", System.Data.SqlDbType.BigInt));
                else
                    cmd.Parameters.Add(new SqlParameter("TrashForSender", claim.TrashForSender));
                if (claim.TrashForReceiver == null)
                    cmd.Parameters.Add(new SqlParameter("TrashForReceiver", System.Data.SqlDbType.BigInt));
                else
                    cmd.Parameters.Add(new SqlParameter("TrashForReceiver", claim.TrashForReceiver));
                // isDeleted is always sent without a value, so this method never passes a deletion
                // flag from the claim.
                cmd.Parameters.Add(new SqlParameter("isDeleted", System.Data.SqlDbType.BigInt));
                // Status is upper-cased before it is sent, so "open" goes as "OPEN". A null Status
                // omits the parameter altogether.
                if(claim.Status != null) 
                    cmd.Parameters.Add(new SqlParameter("Status", claim.Status.ToUpper()));
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex) { throw ex; }
            finally
            {
                CloseConnection(conn);
            }
            // Reached only when ExecuteNonQuery did not throw, and there is no path that returns
            // false.
            return true;
        }

        /// <summary>
        /// Calls DeleteClaim and reports success from the procedure's RETURN value, not from a row
        /// count.
        /// </summary>
        public bool deleteClaim(int ClaimID)
        {
            int returnValue = 0;
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteClaim]";
                cmd.Parameters.Add(new SqlParameter("ClaimID", ClaimID));
                // ReturnValue direction captures the integer from the procedure's RETURN
                // statement.
                SqlParameter returnVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnVal.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();
                // Unboxed as an int. The value is read only after execution has completed.
                returnValue = (int)returnVal.Value;
            }
            catch (Exception ex) { throw ex; }
            finally
            {
                CloseConnection(conn);
            }
            // Only a return code of exactly 1 counts as success. A return of 0 or any other number
            // gives false.
            return returnValue == 1;
        }

        /// <summary>
        /// Calls LockClaim with the claim and the user, and returns true whenever the call does not
        /// throw, because the procedure reports no result here.
        /// </summary>
        public bool lockClaim(int ClaimID, int userID)
        {
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[LockClaim]";
                cmd.Parameters.Add(new SqlParameter("ClaimID", ClaimID));
                cmd.Parameters.Add(new SqlParameter("UserID", userID));
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex) { throw ex; }
            finally
            {
                CloseConnection(conn);
            }
            // True whenever LockClaim completes, with no check of whether the lock took effect.
            return true;
        }

        /// <summary>
        /// Calls LockClaim passing only ClaimID, with no UserID, and returns true whenever the call
        /// does not throw.
        /// </summary>
        public bool unlockClaim(int ClaimID)
        {
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[LockClaim]";
                cmd.Parameters.Add(new SqlParameter("ClaimID", ClaimID));
                // No other arguments are added, so any further parameters are left to the
                // procedure's own definition.
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex) { throw ex; }
            finally
            {
                CloseConnection(conn);
            }
            return true;
        }

        /// <summary>
        /// Asks GetClaimsNo for a claim count by status, user and user type, and returns it from
        /// the Num output parameter, or null when that output is DBNull.
        /// </summary>
        public int? getClaimsNo(int userID, string userType, string status)
        {
            int? num = null;
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetClaimsNo]";
                cmd.Parameters.Add(new SqlParameter("Status", status));
                cmd.Parameters.Add(new SqlParameter("UserID", userID));
                cmd.Parameters.Add(new SqlParameter("UserType", userType));
                // Num is declared as an Int output parameter. The procedure writes the count into
                // it.
                SqlParameter numParam = cmd.Parameters.Add(new SqlParameter("Num", System.Data.SqlDbType.Int));
                numParam.Direction = System.Data.ParameterDirection.Output;
                cmd.ExecuteNonQuery();
                // DBNull maps to null rather than 0, so callers can tell "no value" apart from a
                // zero count.
                num = Convert.IsDBNull(numParam.Value) ? (int?)null : (int)numParam.Value;
            }
            catch (Exception ex) { throw ex; }
            finally
            {
                CloseConnection(conn);
            }
            return num;
        }

       
        /// <summary>
        /// Reads all claim types for a language through a SqlDataReader, one ClaimType per row and
        /// in procedure order. The list is empty when the procedure returns no rows.
        /// </summary>
        public List<Models.ClaimType> getClaimTypes(string languageCode)
        {
            List<Models.ClaimType> claimTypes = new List<Models.ClaimType>();

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetClaimTypes]";
                cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                // The reader uses the same open connection and must be closed before that
                // connection can run another command.
                SqlDataReader reader = cmd.ExecuteReader();
                while(reader.Read())
                {
                    claimTypes.Add(FetchReaderClaimType(reader));
                }
                // Closed on the normal path, after the last row has been read.
                reader.Close();
            }
            catch (Exception ex) { throw ex; }
            finally
            {
                CloseConnection(conn);
            }
          
            return claimTypes;
        }

        /// <summary>
        /// Maps the current reader row. ClaimTypeID is unboxed without a DBNull check, so a null in
        /// that column throws an InvalidCastException. A null ClaimType column becomes a null name.
        /// </summary>
        public Models.ClaimType FetchReaderClaimType(SqlDataReader reader)
        {
            // Reads the "ClaimType" column of GetClaimTypes into the ClaimTypeName property.
            Models.ClaimType claimType = new Models.ClaimType()
            {
                ClaimTypeID = (int?)reader["ClaimTypeID"],
                ClaimTypeName = reader["ClaimType"] != System.DBNull.Value ? reader["ClaimType"].ToString() : null,
            };
            return claimType;
        }

        /// <summary>
        /// Calls SetClaimAsRead and returns true only when the procedure's RETURN value is 1.
        /// </summary>
        public bool updateClaimSetAsRead(int claimID, int? customerID)
        {
            int returnValue = 0;
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[SetClaimAsRead]";
                cmd.Parameters.Add(new SqlParameter("ClaimID", claimID));
                // CustomerID is added only when it has a value. A null leaves the parameter out
                // entirely, and the procedure's own handling for a missing argument applies.
                if(customerID.HasValue)
                    cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                // Captures the procedure's RETURN code, as in deleteClaim.
                SqlParameter returnVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnVal.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();
                returnValue = (int)returnVal.Value;
            }
            catch (Exception ex) { throw ex; }
            finally
            {
                CloseConnection(conn);
            }
            // A return code of 1 gives true. Any other code gives false, and a failing call throws
            // instead of returning.
            return returnValue == 1;
        }
    }
}
