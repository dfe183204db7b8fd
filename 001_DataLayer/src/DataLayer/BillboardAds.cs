/*
 * Reads, creates, updates, deletes and reorders billboard ads by calling stored procedures on
 * connections taken from the base class. getBillboardAds fills a DataSet with two renamed result
 * tables and passes it to ProcessDataSet, which builds BillboardAd objects and adds product roles
 * only when one ad id was requested. Each data method opens its own connection and closes it in
 * finally, so calls share no connection state and need no set order.
 */
using CommonDLL;
using Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;

namespace DataLayer
{
    public class BillboardAds : BaseClass
    {
        public BillboardAds() : base()
        { }

        /// <summary>
        /// PageSize, PageIndex and Admin are always sent, with Admin sent as 1 or 0. The other
        /// filters are added only when they have a value, so an omitted filter is left off the
        /// command rather than sent as DBNull.
        /// </summary>
        public List<BillboardAd> getBillboardAds(int pageSize, int pageIndex, int? billboardAdId, int? customerID, bool admin, string languageCode, int? userID = null)
        {
            DataSet ds = new DataSet();
            List<BillboardAd> result = new List<BillboardAd>();
            SqlConnection cnn = OpenConnection();
            try
            {
                
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[GetBillboardAds]";
                cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                if (customerID.HasValue)
                    cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                if (billboardAdId.HasValue)
                    cmd.Parameters.Add(new SqlParameter("BillboardAdId", billboardAdId));
                if (languageCode != null)
                    cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                cmd.Parameters.Add(new SqlParameter("Admin", admin ? 1 : 0));
                if (userID != null)
                    cmd.Parameters.Add(new SqlParameter("UserID", userID));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                // The mappings rename the first and second result sets to the names ProcessDataSet
                // looks up, so renaming either one here means changing that lookup too.
                da.TableMappings.Add("Table", "BillboardsAds");
                da.TableMappings.Add("Table1", "ProductRoles");

                da.Fill(ds);    

                // Product roles are processed only when a single ad id was asked for; a paged list
                // never reads the ProductRoles table.
                result = ProcessDataSet(ds, billboardAdId != null);
            }
           catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Runs on success and on exception, so the connection is released whichever way
                // the try block ends.
                CloseConnection(cnn);
            }
            return result;
        }
        /// <summary>
        /// Builds one BillboardAd per row of the BillboardsAds table, in the table's row order.
        /// </summary>
        private List<BillboardAd> ProcessDataSet(DataSet ds, bool processProductRoles)
        {
            List<BillboardAd> result = new List<BillboardAd>();
            BillboardAd addOn;

            #region [ Billboard ads ]

            // BillboardAdID and TotalItemsCount are cast without a DBNull check, so the procedure
            // must always fill them. AdURL uses ToString, which turns DBNull into an empty string.
            // ImageURL joins the FilesURL40 app setting, "/BillBoardImages/" and the image name,
            // so a setting of X and a name of a.png give X/BillBoardImages/a.png.
            foreach (DataRow row in ds.Tables["BillboardsAds"].Rows)
            {
                addOn = new BillboardAd
                {
                    BillboardAdID = (int)row["BillboardAdID"],
                    ImageName = row["ImageName"] == DBNull.Value ? null : row["ImageName"].ToString(),
                    ImageURL = row["ImageName"] == DBNull.Value ? null : ConfigurationManager.AppSettings["FilesURL40"] + "/BillBoardImages/" + (string)row["ImageName"],
                    CreatedBySupplierID = row["SupplierID"] != DBNull.Value ? (int?)row["SupplierID"] : null,
                    CreatedByCustomerID = row["CustomerID"] != DBNull.Value ? (int?)row["CustomerID"] : null,
                    VisibleOnEvraFen = (bool?)row["VisibleOnEvraFen"],
                    AdURL = row["AdURL"].ToString(),
                    Position = row["Position"] != DBNull.Value ? (int?)row["Position"] : null,
                    LanguageID = row["LanguageID"] != DBNull.Value ? (int?)row["LanguageID"] : null,
                    LanguageCode = row["LanguageCode"] == DBNull.Value ? null : row["LanguageCode"].ToString(),
                    TotalItemsCount = (int)row["TotalItemsCount"]
                };

                if (processProductRoles)
                {
                    // Select() with no filter returns every row of ProductRoles, so each ad built
                    // here receives the whole role list. With a single ad id requested, that is
                    // one ad.
                    addOn.ProductRoles = ProcessProductRoles(ds.Tables["ProductRoles"].Select());
                }

                result.Add(addOn);
            }

            #endregion

            return result;
        }
        /// <summary>
        /// Maps each row to a role. The role name goes through ToString, so a DBNull name becomes
        /// an empty string.
        /// </summary>
        private List<BillboardAd_ProductRole> ProcessProductRoles(IEnumerable<DataRow> rows)
        {
            List<BillboardAd_ProductRole> result = new List<BillboardAd_ProductRole>();
            BillboardAd_ProductRole role;
            foreach (DataRow row in rows)
            {
                role = new BillboardAd_ProductRole
                {
                    ProductRoleID = (int)row["ProductRoleID"],
                    ProductRoleName = row["ProductRoleName"].ToString()
                };

                result.Add(role);
            }

            return result;
        }

        /// <summary>
        /// Inserts one ad per list item, each with its own command, over one shared connection. The
        /// customerId argument is used for every ad instead of the ad's own customer field. There
        /// is no transaction, so ads inserted before a failure stay. An empty list opens and closes
        /// the connection without running anything.
        /// </summary>
        public void createBillboardAds(int customerId, List<BillboardAd> ads)
        {
            SqlConnection cnn = OpenConnection();

            try
            {
                foreach (var ad in ads)
                {
                    SqlCommand cmd = cnn.CreateCommand();
                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.CommandText = "[dbo].[CreateBillboardAd]";
                    cmd.Parameters.AddWithValue("ImageName", ad.ImageName);
                    // An empty AdURL and a null AdURL are handled alike and passed on as null.
                    cmd.Parameters.AddWithValue("AdURL", !string.IsNullOrEmpty(ad.AdURL) ? ad.AdURL : null);
                    cmd.Parameters.AddWithValue("CustomerID", customerId);
                    cmd.Parameters.AddWithValue("VisibleOnEvraFen", ad.VisibleOnEvraFen);
                    cmd.Parameters.AddWithValue("LanguageID", ad.LanguageID);
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                CloseConnection(cnn);
            }
        }

        /// <summary>
        /// Returns false only for a null ad, without opening a connection. Otherwise it returns
        /// true once the procedure runs, and any exception propagates instead of producing false.
        /// The row is chosen by the id argument, not by the ad's BillboardAdID.
        /// </summary>
        public bool updateBillboardAd(BillboardAd ad, int id)
        {
            if (ad == null)
            {
                return false;
            }

            bool result = false;
            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[UpdateBillboardAd]";
                cmd.Parameters.AddWithValue("BillboardAdID", id);
                cmd.Parameters.AddWithValue("ImageName", ad.ImageName);
                cmd.Parameters.AddWithValue("AdURL", !string.IsNullOrEmpty(ad.AdURL) ? ad.AdURL : null);
                // The update sends the supplier id from the ad, while create sends the caller's
                // customer id.
                cmd.Parameters.AddWithValue("SupplierID", ad.CreatedBySupplierID);
                cmd.Parameters.AddWithValue("VisibleOnEvraFen", ad.VisibleOnEvraFen);
                cmd.Parameters.AddWithValue("LanguageID", ad.LanguageID);

                cmd.ExecuteNonQuery();
                result = true;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                CloseConnection(cnn);
            }
            return result;
        }
        /// <summary>
        /// Success is taken from the procedure's RETURN value, not from a row count. Only a return
        /// of exactly 1 gives true, so a return of 0 gives false.
        /// </summary>
        public bool deleteBillboardAd(int adID)
        {
            int result = 0;
            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[DeleteBillboardAd]";
                cmd.Parameters.Add(new SqlParameter("BillboardAdId", adID));
                SqlParameter outputParameter = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                outputParameter.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();
                // The return-value parameter is filled only after execution finishes, so it is
                // read after ExecuteNonQuery.
                result = (int)outputParameter.Value;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                CloseConnection(cnn);
            }
            return result == 1;
        }

        /// <summary>
        /// Moves the customer's ad from CurrentPosition to DesiredPosition. The procedure's integer
        /// return code is passed back unchanged, and its meaning is set by the procedure.
        /// </summary>
        public int changePosition(BillBoardPostion ad)
        {
            int result;
            SqlConnection cnn = OpenConnection();
            try
            {
                SqlCommand cmd = cnn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                

                cmd.CommandText = "[dbo].[ChangeBillBoardPosition]";
                cmd.Parameters.AddWithValue("CurrentPosition", ad.CurrentPosition);
                cmd.Parameters.AddWithValue("CustomerID", ad.CreatedByCustomerID);
                cmd.Parameters.AddWithValue("DesiredPosition", ad.DesiredPosition);
                SqlParameter outputParameter = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                outputParameter.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();
                result = (int)outputParameter.Value;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                CloseConnection(cnn);
            }
            return result;
        }

    }
}
