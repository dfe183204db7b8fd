/*
 * Reads and writes campaigns, reward points and campaign–product links through SQL Server stored
 * procedures, and builds priced product previews for a campaign. Each database method opens its
 * own connection with OpenConnection from BaseClass, runs one stored procedure, either reads a
 * scalar or fills a DataTable or DataSet, maps the rows into model objects, and closes the
 * connection in a finally block with CloseConnection. The campaign product path runs
 * GetCampaignProductList(CampaignId, ...) into ProcessDataSet, then ProcessProductBlockDataRows
 * for each campaign, then ProcessProductBlockPricesDataRows for price tiers. The processing
 * methods look up tables by the names that the adapter's table mappings assign, so they need a
 * DataSet in that shape. Exceptions from the procedures are rethrown to the caller once the
 * connection is closed.
 */
using CommonDLL;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;

namespace DataLayer
{
    /// <summary>
    /// Has no fields of its own, so instances hold no state between calls and every method works on
    /// a connection it opens and closes itself.
    /// </summary>
    public class CampaignBO : BaseClass
    {
        public CampaignBO() { }

        /// <summary>
        /// Runs AddCampaign with the campaign's fields and returns the procedure's first column of
        /// the first row as an int; if the procedure returns no rows the scalar is null and
        /// Convert.ToInt32 yields 0.
        /// </summary>
        public async Task<int> CreateCampaign(Models.Campaign ObjCampaign)
        {
            SqlConnection conn = null;
            int Result = 0;
            // Opened before the try, so if opening fails there is no connection and the finally
            // block is never reached.
            conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[AddCampaign]";
                // Parameter names must match the stored procedure's parameter names, since the
                // command is a stored-procedure call bound by name.
                cmd.Parameters.Add(new SqlParameter("CampaignName", ObjCampaign.CampaignName));
                cmd.Parameters.Add(new SqlParameter("CampaignDesc", ObjCampaign.CampaignDesc));
                cmd.Parameters.Add(new SqlParameter("validFrom", ObjCampaign.validFrom));
                cmd.Parameters.Add(new SqlParameter("validTo", ObjCampaign.validTo));
                cmd.Parameters.Add(new SqlParameter("IsActive", ObjCampaign.IsActive));
                cmd.Parameters.Add(new SqlParameter("CreatedBy", ObjCampaign.CreatedBy));
                Result = Convert.ToInt32(await cmd.ExecuteScalarAsync());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on success and on exception, so the connection is released either way
                // before the result is returned or the exception leaves the method.
                CloseConnection(conn);
            }
            return Result;
        }

        /// <summary>
        /// Same parameters as CreateCampaign plus CampaignId to pick the row; the result is true
        /// only when the procedure's scalar is greater than zero.
        /// </summary>
        public async Task<bool> UpdateCampaign(Models.Campaign ObjCampaign)
        {
            SqlConnection conn = null;
            bool Result = false;
            conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateCampaign]";
                cmd.Parameters.Add(new SqlParameter("CampaignName", ObjCampaign.CampaignName));
                cmd.Parameters.Add(new SqlParameter("CampaignDesc", ObjCampaign.CampaignDesc));
                cmd.Parameters.Add(new SqlParameter("validFrom", ObjCampaign.validFrom));
                cmd.Parameters.Add(new SqlParameter("validTo", ObjCampaign.validTo));
                cmd.Parameters.Add(new SqlParameter("IsActive", ObjCampaign.IsActive));
                cmd.Parameters.Add(new SqlParameter("CampaignId", ObjCampaign.CampaignId));
                cmd.Parameters.Add(new SqlParameter("CreatedBy", ObjCampaign.CreatedBy));
                // A scalar of 1 gives true; 0, a negative number or no row at all (null converts
                // to 0) gives false.
                Result = Convert.ToInt32(await cmd.ExecuteScalarAsync()) > 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
            return Result;
        }
        /// <summary>
        /// Returns one page of campaigns; PageSize, PageIndex and IsProductMap are passed straight
        /// to the procedure, which does the paging and filtering.
        /// </summary>
        public async Task<List<Models.Campaign>> GetCampaigns(int PageSize,int PageIndex,bool IsProductMap)
        {
            SqlConnection conn = null;
            DataTable ds = new DataTable();
            List<Models.Campaign> List = new List<Models.Campaign>();
            conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetCampaigns]";
                cmd.Parameters.Add(new SqlParameter("PageSize", PageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", PageIndex));
                cmd.Parameters.Add(new SqlParameter("IsProductMap", IsProductMap));
                using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                {
                    // Fill is a synchronous call and the method has no await, so the returned task
                    // is already finished when the caller receives it; the connection is already
                    // open, so Fill leaves it open for CloseConnection.
                    da.Fill(ds);
                }
                // With no rows the loop is skipped and an empty list, not null, is returned.
                if (ds.Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Rows.Count; i++)
                    {
                        Models.Campaign ObjProduct = new Models.Campaign();
                        ObjProduct.CampaignName =ds.Rows[i]["CampaignName"].ToString() ;
                        ObjProduct.CampaignDesc = ds.Rows[i]["CampaignDesc"].ToString();
                        // Dates are turned into strings with the thread's current culture; a
                        // DBNull date becomes an empty string.
                        ObjProduct.validFrom = ds.Rows[i]["ValidFrom"].ToString();
                        ObjProduct.validTo= ds.Rows[i]["ValidTo"].ToString();
                        // IsActive has no DBNull check, so a null IsActive column makes
                        // Convert.ToBoolean throw and the whole call fails.
                        ObjProduct.IsActive = Convert.ToBoolean(ds.Rows[i]["IsActive"]);
                        // A null CampaignId is mapped to 0 instead of throwing.
                        ObjProduct.CampaignId =ds.Rows[i]["CampaignId"]==DBNull.Value?0:Convert.ToInt32( ds.Rows[i]["CampaignId"]);
                        List.Add(ObjProduct);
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

            return List;
        }
        /// <summary>
        /// Looks up one campaign id but keeps the list shape of GetCampaigns and maps each row the
        /// same way; an unknown id gives an empty list.
        /// </summary>
        public async Task<List<Models.Campaign>> GetCampaign(int Id)
        {
            SqlConnection conn = null;
            DataTable ds = new DataTable();
            List<Models.Campaign> List = new List<Models.Campaign>();
            conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetCampaignId]";
                cmd.Parameters.Add(new SqlParameter("CampaignId", Id));
                using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                {
                    da.Fill(ds);
                }
                if (ds.Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Rows.Count; i++)
                    {
                        Models.Campaign ObjProduct = new Models.Campaign();
                        ObjProduct.CampaignName = ds.Rows[i]["CampaignName"].ToString();
                        ObjProduct.CampaignDesc = ds.Rows[i]["CampaignDesc"].ToString();
                        ObjProduct.validFrom = ds.Rows[i]["ValidFrom"].ToString();
                        ObjProduct.validTo = ds.Rows[i]["ValidTo"].ToString();
                        ObjProduct.IsActive = Convert.ToBoolean(ds.Rows[i]["IsActive"]);
                        ObjProduct.CampaignId = ds.Rows[i]["CampaignId"] == DBNull.Value ? 0 : Convert.ToInt32(ds.Rows[i]["CampaignId"]);
                        List.Add(ObjProduct);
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

            return List;
        }

        /// <summary>
        /// Sends one reward entry to AddRewards and returns the procedure's scalar as an int, or 0
        /// when it returns no row.
        /// </summary>
        public async Task<int> AddRewardPoints(Models.AddRewards ObjAddRewards)
        {
            int Result = 0;
            SqlConnection conn = null;
            conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[AddRewards]";
                cmd.Parameters.Add(new SqlParameter("UserId", ObjAddRewards.UserId));
                cmd.Parameters.Add(new SqlParameter("RewardPoints", ObjAddRewards.RewardPoints));
                cmd.Parameters.Add(new SqlParameter("CampaignId", ObjAddRewards.CampaignId));
                cmd.Parameters.Add(new SqlParameter("ExpairyDate", ObjAddRewards.ExpairyDate));
                // The model's IsActive is sent under the procedure parameter name "Active", so
                // renaming one side means updating this line.
                cmd.Parameters.Add(new SqlParameter("Active", ObjAddRewards.IsActive));
                cmd.Parameters.Add(new SqlParameter("Desc", ObjAddRewards.Desc));
                cmd.Parameters.Add(new SqlParameter("Action", ObjAddRewards.Action));
                cmd.Parameters.Add(new SqlParameter("IsPointAdd", ObjAddRewards.IsPointAdd));
                Result = Convert.ToInt32(await cmd.ExecuteScalarAsync());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
            return Result;
        }

        /// <summary>
        /// Takes the same AddRewards model and sends the same eight parameters as AddRewardPoints,
        /// but to the AddExtraReward procedure.
        /// </summary>
        public async Task<int> AddExtraReward(Models.AddRewards ObjAddRewards)
        {
            int Result = 0;
            SqlConnection conn = null;
            conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[AddExtraReward]";
                cmd.Parameters.Add(new SqlParameter("UserId", ObjAddRewards.UserId));
                cmd.Parameters.Add(new SqlParameter("RewardPoints", ObjAddRewards.RewardPoints));
                cmd.Parameters.Add(new SqlParameter("CampaignId", ObjAddRewards.CampaignId));
                cmd.Parameters.Add(new SqlParameter("ExpairyDate", ObjAddRewards.ExpairyDate));
                cmd.Parameters.Add(new SqlParameter("Active", ObjAddRewards.IsActive));
                cmd.Parameters.Add(new SqlParameter("Desc", ObjAddRewards.Desc));
                cmd.Parameters.Add(new SqlParameter("Action", ObjAddRewards.Action));
                cmd.Parameters.Add(new SqlParameter("IsPointAdd", ObjAddRewards.IsPointAdd));
                Object Response = await cmd.ExecuteScalarAsync();
                Result = Convert.ToInt32(Response);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
            return Result;
        }
        /// <summary>
        /// Returns one page of reward balances for a user, with the procedure doing the paging.
        /// </summary>
        public async Task<List<Models.CampaingMappedUser>> GetMappedRewardList(int PageSize, int PageIndex, int UserId)
        {

            SqlConnection conn = null;
            DataTable ds = new DataTable();
            List<Models.CampaingMappedUser> List = new List<Models.CampaingMappedUser>();
            conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetMappedRewardList]";
                cmd.Parameters.Add(new SqlParameter("PageSize", PageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", PageIndex));
                cmd.Parameters.Add(new SqlParameter("UserId", UserId));
                using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                {
                    da.Fill(ds);
                }
                if (ds.Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Rows.Count; i++)
                    {
                        Models.CampaingMappedUser ObjProduct = new Models.CampaingMappedUser();
                        // BalancePoints, CampaignId and UserID are converted without a DBNull
                        // check, so a null in any of them makes Convert.ToInt32 throw.
                        ObjProduct.BalancePoints = Convert.ToInt32(ds.Rows[i]["BalancePoints"]);
                        ObjProduct.CampaignDesc = ds.Rows[i]["CampaignDesc"].ToString();
                        ObjProduct.RewardExpiredDate = ds.Rows[i]["RewardExpiredDate"].ToString();
                        ObjProduct.CampaignExpiredFrom = ds.Rows[i]["CampaignExpiredFrom"].ToString();
                        ObjProduct.CampaignExpiredTo = ds.Rows[i]["CampaignExpiredTo"].ToString();
                        ObjProduct.CampaignId = Convert.ToInt32(ds.Rows[i]["CampaignId"]);
                        ObjProduct.UserID =Convert.ToInt32(ds.Rows[i]["UserID"]);
                        ObjProduct.CampaignName = ds.Rows[i]["CampaignName"].ToString();
                        List.Add(ObjProduct);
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

            return List;
        }


        /// <summary>
        /// Links a product to a campaign through AddCampaignProduct, passing the acting user id,
        /// and returns the procedure's scalar as an int (0 when there is no row).
        /// </summary>
        public async Task<int> CreateCampaignProduct(int ProductId,int CampaignId,int UserId)
        {
            int Result = 0;
            SqlConnection conn = null;
            conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[AddCampaignProduct]";
                cmd.Parameters.Add(new SqlParameter("ProductId", ProductId));
                cmd.Parameters.Add(new SqlParameter("CampaignId", CampaignId));
                cmd.Parameters.Add(new SqlParameter("UserId", UserId));
                Object Response = await cmd.ExecuteScalarAsync();
                Result = Convert.ToInt32(Response);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
            return Result;
        }
        /// <summary>
        /// Removes a product–campaign link through DeleteCampaignProduct with the same three ids as
        /// CreateCampaignProduct and the same scalar-to-int result.
        /// </summary>
        public async Task<int> DeleteCampaignProduct(int ProductId, int CampaignId, int UserId)
        {
            int Result = 0;
            SqlConnection conn = null;
            conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteCampaignProduct]";
                cmd.Parameters.Add(new SqlParameter("ProductId", ProductId));
                cmd.Parameters.Add(new SqlParameter("CampaignId", CampaignId));
                cmd.Parameters.Add(new SqlParameter("UserId", UserId));
                Object Response = await cmd.ExecuteScalarAsync();
                Result = Convert.ToInt32(Response);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
            return Result;
        }
        /// <summary>
        /// Returns a paged summary of campaigns with their product counts, reusing the
        /// CampaingMappedUser model and leaving its user and balance fields unset.
        /// </summary>
        public async Task<List<Models.CampaingMappedUser>> GetCampaignProductList(int PageSize, int PageIndex)
        {

            SqlConnection conn = null;
            DataTable ds = new DataTable();
            List<Models.CampaingMappedUser> List = new List<Models.CampaingMappedUser>();
            conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CampaignProductList]";
                cmd.Parameters.Add(new SqlParameter("PageSize", PageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", PageIndex));
      
                using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                {
                    da.Fill(ds);
                }
                if (ds.Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Rows.Count; i++)
                    {
                        Models.CampaingMappedUser ObjProduct = new Models.CampaingMappedUser();
                        ObjProduct.CampaignDesc = ds.Rows[i]["CampaignDesc"].ToString();
                        // The procedure's ValidFrom and ValidTo columns are stored in
                        // CampaignExpiredFrom and CampaignExpiredTo of the model.
                        ObjProduct.CampaignExpiredFrom = ds.Rows[i]["ValidFrom"].ToString();
                        ObjProduct.CampaignExpiredTo = ds.Rows[i]["ValidTo"].ToString();
                        ObjProduct.CampaignId = Convert.ToInt32(ds.Rows[i]["CampaignId"]);
                        ObjProduct.CampaignName = ds.Rows[i]["CampaignName"].ToString();
                        // A null count becomes 0; otherwise the value goes through its string
                        // form, so a stored 12 becomes "12" and then 12.
                        ObjProduct.ProductCount = (ds.Rows[i]["ProductCount"] == DBNull.Value) ? 0 : Convert.ToInt32(ds.Rows[i]["ProductCount"].ToString());
                        List.Add(ObjProduct);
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

            return List;
        }

        /// <summary>
        /// Only CampaignId and CustomerId reach the procedure; translations, pageSize and pageIndex
        /// are used afterwards by ProcessDataSet on the loaded data.
        /// </summary>
        public async Task<List<Models.CampaignProduct>> GetCampaignProductList(int CampaignId, bool translations, int? pageSize, int? pageIndex, int CustomerId)
        {
            SqlConnection conn = null;
            DataSet ds = new DataSet();
            List<Models.CampaignProduct> List = new List<Models.CampaignProduct>();
            conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CampaignProduct]";
                cmd.Parameters.Add(new SqlParameter("CampaignId", CampaignId));
                cmd.Parameters.Add(new SqlParameter("CustomerID", CustomerId));
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                // Result sets are named by position: the first set becomes CampaignMaster, the
                // second CampaignProducts, and so on up to the twelfth as ProductDownloads. The
                // procedure must return them in this order, because later code fetches each table
                // by these names and a missing table gives null from ds.Tables and a
                // NullReferenceException on Select.
                da.TableMappings.Add("Table", "CampaignMaster");
                da.TableMappings.Add("Table1", "CampaignProducts");
                da.TableMappings.Add("Table2", "ProductPrices");
                da.TableMappings.Add("Table3", "CustomerProductFixedLogos");
                da.TableMappings.Add("Table4", "ProductPrintPrices");
                da.TableMappings.Add("Table5", "ProductionLinePrices");
                da.TableMappings.Add("Table6", "ProductionLinePrintPrices");
                da.TableMappings.Add("Table7", "Translations");
                da.TableMappings.Add("Table8", "ProductColors");
                da.TableMappings.Add("Table9", "ProductFutureStocks");
                da.TableMappings.Add("Table10", "ParentProductFutureStocks");
                da.TableMappings.Add("Table11", "ProductDownloads");
                da.Fill(ds);
                // Processing is synchronous and works only on the filled DataSet; the connection
                // is not needed after Fill.
                List = ProcessDataSet(ds, translations, pageSize, pageIndex);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return List;
        }
        /// <summary>
        /// Builds one CampaignProduct for each CampaignMaster row, taking its products and prices
        /// from the child tables by CampaignId filter expressions. The paging values are only
        /// recorded on the result; the product list itself is not sliced here.
        /// </summary>
        public List<Models.CampaignProduct> ProcessDataSet(DataSet ds, bool translations, int? pageSize, int? pageIndex)
        {
            List<Models.CampaignProduct> CampaignProductList = new List<Models.CampaignProduct>();

            foreach (DataRow drCP in ds.Tables["CampaignMaster"].Rows)
            {
                // The (int) casts need CampaignId and NumberOfProducts to be non-null int columns;
                // a null makes the unboxing cast throw.
                Models.CampaignProduct CampaignProduct = new Models.CampaignProduct()
                {
                    CampaignId=(int)drCP["CampaignId"],
                    CampaignDesc=Convert.ToString(drCP["CampaignDesc"]),
                    CampaignExpiredFrom=Convert.ToString(drCP["ValidFrom"]),
                    CampaignExpiredTo=Convert.ToString( drCP["ValidTo"]),
                    CampaignName=Convert.ToString( drCP["CampaignName"]),
                    NumberOfProducts = (int)drCP["NumberOfProducts"],
                    Products = ProcessProductBlockDataRows(ds.Tables["CampaignProducts"].Select(string.Format("CampaignId = {0}", (int)drCP["CampaignId"])),
                    ds.Tables["ProductPrices"].Select(string.Format("CampaignId = {0}", (int)drCP["CampaignId"])),
                    ds.Tables["ProductionLinePrices"].Select(string.Format("CampaignId = {0}", (int)drCP["CampaignId"])),
                    ds, (int)drCP["CampaignId"])
            };
                // Page values are stored only when both are given; if either is null both stay
                // unset on the result.
                if (pageSize != null && pageIndex != null)
                {
                    CampaignProduct.ProductsPageIndex = pageIndex;
                    CampaignProduct.ProductsPageSize = pageSize;
                }

                // Products are re-sorted by Name after they are built, so their order from the
                // procedure is not kept.
                CampaignProduct.Products = CampaignProduct.Products.OrderBy(a => a.Name).ToList();
                // The start and end values are set to 0 and 5 for every campaign, whatever
                // pageSize and pageIndex were passed.
                CampaignProduct.start = 0;
                CampaignProduct.end = 5;

                if (translations)
                {
                    // Translations are matched on ObjectID equal to the campaign id, and the table
                    // is only read when translations is true.
                    CampaignProduct.Translations = new DataLayer.Translations().ProcessDataRows(ds.Tables["Translations"].Select(string.Format("ObjectID = {0}", (int)drCP["CampaignId"])));
                }

                CampaignProductList.Add(CampaignProduct);
            }
            return CampaignProductList;
        }
        /// <summary>
        /// Turns each product row of a campaign into a ProductPreview in stages: map columns, pick
        /// the future stock source, find incoming stock, set new and discount flags, choose
        /// standard or production-line price tiers, work out the next price drop, add fixed-logo
        /// print prices, then set min and max price. ProductPrices and ProductionLinePrices are
        /// already filtered to this campaign; other lookups go through ds by ProductID.
        /// </summary>
        public List<Models.ProductPreview> ProcessProductBlockDataRows(IEnumerable<DataRow> ProductBlockProducts, IEnumerable<DataRow> ProductPrices, IEnumerable<DataRow> ProductionLinePrices, DataSet ds, int CampaignId)
        {
            List<Models.ProductPreview> productsList = new List<Models.ProductPreview>();
            // Divisor used to turn a VAT percentage into a fraction when print prices are added.
            int PercentageToCalculate = 100;
            foreach (DataRow dr in ProductBlockProducts)
            {
                // Nullable columns are read with DBNull checks; ProductID, isInternalStockProduct,
                // OrderedQuantity and isMarketingProduct are cast directly, so a DBNull in those
                // columns makes the cast throw. ImageURL joins the FilesURL40 app setting,
                // "ProductImages/", SupplierID, ProductIdManual and ImageName; with a setting of
                // "X/", supplier 7, manual id "A1" and image "p.jpg" it gives
                // "X/ProductImages/7/A1/p.jpg".
                Models.ProductPreview product = new Models.ProductPreview()
                {
                    ProductID = (int)dr["ProductID"],
                    ProductIdManual = dr["ProductIdManual"].ToString(),
                    SupplierQualityLevel = dr["SupplierQualityLevel"] != DBNull.Value ? (int?)dr["SupplierQualityLevel"] : null,
                    ParentProductID = dr["ParentProductID"] != DBNull.Value ? (int?)dr["ParentProductID"] : null,
                    StockParentProductID = dr["StockParentProductID"] != DBNull.Value ? (int?)dr["StockParentProductID"] : null,
                    StockParentProductDiscontinuedDate = dr["StockParentProductDiscontinuedDate"] != DBNull.Value ? (DateTime?)dr["StockParentProductDiscontinuedDate"] : null,
                    IsStockParentProductDiscontinued = false,
                    Name = dr["ProductName"].ToString(),
                    ImageURL = ConfigurationManager.AppSettings["FilesURL40"] + "ProductImages/" + dr["SupplierID"].ToString() + "/" + dr["ProductIdManual"].ToString() + "/" + dr["ImageName"].ToString(),
                    ProductCardLabel = dr["ProductCardLabel"].ToString(),
                    ProductUnitName = dr["ProductUnitName"].ToString(),
                    CurrencyCode = dr["CurrencyCode"].ToString(),
                    DeliveryWeeksFrom = dr["DeliveryWeeksFrom"] != DBNull.Value ? (int?)dr["DeliveryWeeksFrom"] : null,
                    DeliveryWeeksTo = dr["DeliveryWeeksTo"] != DBNull.Value ? (int?)dr["DeliveryWeeksTo"] : null,
                    MinimumOrder = dr["MinimumOrder"] != DBNull.Value ? (int?)dr["MinimumOrder"] : null,
                    isInternalStockProduct = (Boolean?)dr["isInternalStockProduct"],
                    StockBalance = dr["StockBalance"] != DBNull.Value ? (int?)dr["StockBalance"] : null,
                    isNewProduct = false,
                    isDiscountedProduct = false,
                    PriorityProductionLineID = dr["PriorityProductProductionLineID"] != DBNull.Value ? (int?)dr["PriorityProductProductionLineID"] : null,
                    ProductionDate = dr["ProductionDate"] != DBNull.Value ? (DateTime?)dr["ProductionDate"] : null,
                    DeliveryDate = dr["DeliveryDate"] != DBNull.Value ? (DateTime?)dr["DeliveryDate"] : null,
                    NearestDeliveryDate = dr["NearestDeliveryDate"] != DBNull.Value ? (DateTime?)dr["NearestDeliveryDate"] : null,
                    LastChanceToOrder = false,
                    OrderedQuantity = (int?)dr["OrderedQuantity"],
                    TransportationOriginCountryCode = dr["TransportationOriginCountryCode"].ToString(),
                    TransportationOriginCountryName = dr["TransportationOriginCountryName"].ToString(),
                    isMarketingProduct = (Boolean?)dr["isMarketingProduct"],
                    BrandId = Convert.ToInt32( dr["BrandId"]),
                    BrandName = dr["BrandName"].ToString(),
                    ProductColors = new ProductColors().ProcessProductPreviewDataRows(ds.Tables["ProductColors"].Select(string.Format("ProductID = {0}", (int)dr["ProductID"]))),
                    ProductDownloads = new DataLayer.Products().ProcessProductDownloads(ds.Tables["ProductDownloads"].Select(string.Format("ProductID = {0}", (int)dr["ProductID"])), null, null, false)
                };

       
                // A product with neither a parent nor a stock parent uses its own future stock; in
                // every other case the stock balance and on-stock date are replaced with the
                // parent's values from the same row.
                if (product.ParentProductID == null && product.StockParentProductID == null)
                {
                    product.ProductFutureStock = new ProductFutureStock().ProcessProductDataRows(ds.Tables["ProductFutureStocks"].Select(string.Format("ProductID = {0}", (int)dr["ProductID"])), null, null, false);
                }
                else
                {
                    product.StockBalance = dr["ParentStockBalance"] != DBNull.Value ? (int?)dr["ParentStockBalance"] : null;
                    product.OnStockFromDate = dr["ParentOnStockFromDate"] != DBNull.Value ? (DateTime?)dr["ParentOnStockFromDate"] : null;

                    // When both ids are set, ParentProductID wins and the stock parent's
                    // discontinued date is not checked.
                    if (product.ParentProductID != null)
                    {
                        product.ProductFutureStock = new ProductFutureStock().ProcessProductDataRows(ds.Tables["ParentProductFutureStocks"].Select(string.Format("ProductID = {0}", (int)dr["ParentProductID"])), null, null, false);
                    }
                    else
                    {

                        // The discontinued date is cut to midnight and compared with the current
                        // time, so a date of today already counts as discontinued once the day has
                        // begun; a discontinued stock parent gets an empty future stock list.
                        if (product.StockParentProductDiscontinuedDate != null && product.StockParentProductDiscontinuedDate.Value.Date < DateTime.Now)
                            product.IsStockParentProductDiscontinued = true;

                        if (product.IsStockParentProductDiscontinued != true)
                        {
                            product.ProductFutureStock = new ProductFutureStock().ProcessProductDataRows(ds.Tables["ParentProductFutureStocks"].Select(string.Format("ProductID = {0}", (int)dr["StockParentProductID"])), null, null, false);
                        }
                        else
                        {
                            product.ProductFutureStock = new List<Models.Product_FutureStock>();
                        }
                    }
                }
                // Entries dated before today are kept but moved to today and marked expired, so
                // they can still be chosen as incoming stock below.
                foreach (var FutureStock in product.ProductFutureStock)
                {
                    if (FutureStock.Date!=null && FutureStock.Date.Value.Date < DateTime.Now.Date)
                    {
                        FutureStock.Date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                        FutureStock.isExpired = true;

                    }
                }
                product.ShowIncomingStock = false;
                if (product.ProductFutureStock.Any())
                {
                    // Read only when there is future stock; the bool cast needs the column to be
                    // non-null.
                    Boolean TreatDeliveryWeeksAsDaysForISPs = (bool)dr["TreatDeliveryWeeksAsDaysForISPs"];
                    // The first entry in list order with a date and a positive quantity is used
                    // and the loop stops there.
                    foreach (var drProductFutureStock in product.ProductFutureStock)
                    {
                        if (drProductFutureStock.Date != null && drProductFutureStock.Value != null && drProductFutureStock.Value > 0)
                        {
                            product.ShowIncomingStock = true;
                            product.IncomingStockBalance = drProductFutureStock.Value;
                            // DeliveryWeeksTo is added to the stock date as weeks, or as days when
                            // the flag is set and the product is an internal stock product: with
                            // DeliveryWeeksTo 3 a stock date D gives D + 21 days, or D + 3 days in
                            // the days case. If DeliveryWeeksTo is null the balance is still shown
                            // but no delivery date is set.
                            if (product.DeliveryWeeksTo != null)
                            product.IncomingStockDeliveryDate = drProductFutureStock.Date.Value.AddDays((product.DeliveryWeeksTo.Value) * ((TreatDeliveryWeeksAsDaysForISPs == true && product.isInternalStockProduct == true) ? 1 : 7)); //Factor 7 is used to convert weeks to days
                            break;
                        }
                    }
                }
                // Cleared once the incoming stock values are taken from it, so the preview does
                // not carry the list.
                product.ProductFutureStock = null;


                // A product counts as new only while its new-end date is still in the future.
                if (dr["ProductNewEndDate"] != DBNull.Value && (DateTime)dr["ProductNewEndDate"] > DateTime.Now)
                {
                    product.isNewProduct = true;
                }

                // Discounted when a percentage exists and the end date is either null or still
                // ahead; a percentage of 15 with no end date gives a 15 percent discount, while a
                // null percentage never marks a discount.
                if ((dr["ProductDiscountEndDate"] == DBNull.Value || (dr["ProductDiscountEndDate"] != DBNull.Value && (DateTime)dr["ProductDiscountEndDate"] > DateTime.Now)) && dr["ProductDiscountPercentage"] != DBNull.Value)
                {
                    product.isDiscountedProduct = true;
                    product.DiscountPercentage = dr["ProductDiscountPercentage"] == DBNull.Value ? (int?)null : (int)dr["ProductDiscountPercentage"];
                }

                // Clearing PriorityProductionLineID here sends internal stock products down the
                // standard price path below.
                if (product.isInternalStockProduct == true)
                {
                    product.PriorityProductionLineID = null;
                    product.ProductionDate = null;
                    product.DeliveryDate = null;
                    product.NearestDeliveryDate = null;
                    product.OrderedQuantity = 0;
                }

                // Missing VAT is treated as 0; the unboxing cast needs the column to hold a
                // double, such as a SQL float.
                var VATPercentage = dr["VATPercentage"] != DBNull.Value ? (double)dr["VATPercentage"] : 00.00;

                // With no production line, prices come from the product's own tiers, or for a
                // child product from the parent's tiers whose MaximumQuantity is at least the
                // child's MinimumOrder.
                if (product.PriorityProductionLineID == null)
                {
                    if (product.ParentProductID == null)
                    {
                        product.ProductPrices = ProcessProductBlockPricesDataRows(ProductPrices.Where(x => x.Field<int>("ProductID") == product.ProductID), VATPercentage);

                    }
                    else
                    {
                        // With MinimumOrder 250 and parent tiers ending at 99, 499 and
                        // Int32.MaxValue, the 99 tier is dropped. A null MinimumOrder makes the
                        // lifted comparison false for every row, leaving no tiers.
                        product.ProductPrices = ProcessProductBlockPricesDataRows(ProductPrices.Where(x => x.Field<int>("ProductID") == product.ParentProductID && x.Field<int>("MaximumQuantity")>=product.MinimumOrder), VATPercentage);

                    }
                }
                else
                {
                    // Quantity already ordered on the production line plus this product's minimum
                    // order, with a missing minimum counted as 0; a null OrderedQuantity makes the
                    // sum null.
                    product.OrderedQuantityPlusMOQ = product.OrderedQuantity + (product.MinimumOrder ?? 0);

                    // Whole days from today to the production date, less one; a production date 10
                    // days ahead gives 9.
                    if (product.ProductionDate != null)
                        product.DaysOnlineToJoin = (product.ProductionDate.Value.Date - DateTime.Now.Date).Days - 1;


                    int NumberOfDaysForLastChanceToOrder;
                    // Runs only when the LastChanceToOrder_NumberOfDays setting exists and parses
                    // as an int; with 3 days and production 2 days away, now plus 3 days is past
                    // the production date, so LastChanceToOrder becomes true.
                    if (product.ProductionDate != null && System.Configuration.ConfigurationManager.AppSettings["LastChanceToOrder_NumberOfDays"] != null && Int32.TryParse(System.Configuration.ConfigurationManager.AppSettings["LastChanceToOrder_NumberOfDays"].ToString(), out NumberOfDaysForLastChanceToOrder))
                    {
                        var DateForLastChanceToOrder = DateTime.Now.AddDays((double)NumberOfDaysForLastChanceToOrder);

                        if (product.ProductionDate != null && DateForLastChanceToOrder > product.ProductionDate)
                        {
                            product.LastChanceToOrder = true;
                        }
                    }


                    // Production-line tiers are taken from the rows for the product's priority
                    // line and converted by the ProductPrices helper with the same VAT percentage.
                    product.ProductPrices = new DataLayer.ProductPrices().ProcessProductPreviewDataRows(ProductionLinePrices.Where(x => x.Field<int>("ProductionLineID") == product.PriorityProductionLineID), VATPercentage);

                    if (product.ProductPrices != null)
                    {
                        // Picks the tier whose range holds the combined quantity, falling back to
                        // the tier with the lowest minimum when none does.
                        var temp = product.ProductPrices.FirstOrDefault(x => x.MinimumQuantity <= product.OrderedQuantityPlusMOQ && product.OrderedQuantityPlusMOQ <= x.MaximumQuantity);

                        if (temp == null)
                            temp = product.ProductPrices.OrderBy(x => x.MinimumQuantity).FirstOrDefault();

                        if (temp != null)
                        {
                            // A tier ending at Int32.MaxValue is the last one, so there is no
                            // further drop and the progress shows 100 percent with 0 to go.
                            if (temp.MaximumQuantity == Int32.MaxValue)
                            {
                                product.NextPriceDropPercentage = 100;
                                product.NextPriceDropQuantity = 0;
                            }
                            else
                            {
                                // Progress toward the next tier's start, truncated; tiers 1–99,
                                // 100–499 and 500 upward with a quantity of 150 give 150 / 500 ×
                                // 100 = 30 percent and 500 − 150 = 350 more units. The decimal
                                // casts keep the division from truncating to 0, and .Value throws
                                // if the combined quantity is null.
                                product.NextPriceDropPercentage = (int)Math.Truncate(((decimal)product.OrderedQuantityPlusMOQ.Value / (decimal)(temp.MaximumQuantity.Value + 1)) * 100);
                                product.NextPriceDropQuantity = (temp.MaximumQuantity + 1) - product.OrderedQuantityPlusMOQ;
                            }
                        }
                    }
                }

                // Print prices are only applied when the product ended up with at least one price
                // tier.
                if (product.ProductPrices != null && product.ProductPrices.Count > 0)
                {
                    IEnumerable<DataRow> ProductPrintPrices;
                    // Print prices come from the same source as the tiers: product print prices on
                    // the standard path, production-line print prices on the production-line path.
                    if (product.PriorityProductionLineID == null)
                    {
                        ProductPrintPrices = ds.Tables["ProductPrintPrices"].Select(string.Format("ProductID = {0}", (int)dr["ProductID"]));
                    }
                    else
                    {
                        ProductPrintPrices = ds.Tables["ProductionLinePrintPrices"].Select(string.Format("ProductionLineID = {0}", product.PriorityProductionLineID));
                    }

                    Boolean IsFixedLogo = false;

                    // Fixed logos set for this campaign and product decide which print price rows
                    // apply.
                    var drsFixedLogo = ds.Tables["CustomerProductFixedLogos"].Select(string.Format("CampaignId = {0} AND ProductID = {1}", CampaignId, (int)dr["ProductID"]));

                    if (drsFixedLogo.Any())
                    {
                        List<DataRow> ProductPrintsToDisplay = new List<DataRow>();

                        foreach (var drFL in drsFixedLogo)
                        {
                            // A print row matches a fixed logo only when logo type, number of
                            // colours, position and max area are all equal; for the nullable
                            // position and area, two nulls count as equal.
                            var ProductPrintsList = ProductPrintPrices.Where(x => x.Field<int>("LogoTypeID") == drFL.Field<int>("LogoTypeID") && x.Field<int>("NumberOfColors") == drFL.Field<int>("NumberOfColors") && x.Field<int?>("LogoPositionID") == drFL.Field<int?>("LogoPositionID") && x.Field<int?>("LogoMaxAreaID") == drFL.Field<int?>("LogoMaxAreaID")).ToList();

                            if (ProductPrintsList != null)
                                ProductPrintsToDisplay.AddRange(ProductPrintsList);
                        }

                        ProductPrintPrices = ProductPrintsToDisplay;

                        IsFixedLogo = true;
                    }
                    else
                    {
                        // Without campaign-specific logos, only print rows flagged isFixedLogo on
                        // the product or line are kept, and the surcharge applies only if any
                        // remain.
                        ProductPrintPrices = ProductPrintPrices.Where(x => x.Field<bool>("isFixedLogo") == true);
                        if(ProductPrintPrices.Count()>0)
                        {
                            IsFixedLogo = true;
                        }
                    }

                    // Every matching print price is added onto its tier's price, and the total is
                    // rounded once more at the end.
                    if (IsFixedLogo == true && ProductPrintPrices.Count() > 0)
                    {
                        foreach (var pp in product.ProductPrices)
                        {
                            IEnumerable<DataRow> rowsPrintPrices;
                            if (product.PriorityProductionLineID == null)
                            {
                                // Tiers store either id in ProductPriceID, so the print rows are
                                // matched on ProductPriceID on the standard path and on
                                // ProductionLinePriceID on the production-line path.
                                rowsPrintPrices = ProductPrintPrices.Where(x => x.Field<int>("ProductPriceID") == pp.ProductPriceID).ToList();
                            }
                            else
                            {
                                rowsPrintPrices = ProductPrintPrices.Where(x => x.Field<int>("ProductionLinePriceID") == pp.ProductPriceID).ToList();
                            }

                            if (rowsPrintPrices != null)
                            {
                                foreach (DataRow drPrintPrice in rowsPrintPrices)
                                {
                                    // Each print price is rounded first and then has VAT added; a
                                    // rounded print price of 2.00 with 25 percent VAT adds 2.50 to
                                    // the tier price.
                                    var ExtraChargeLinkRounded = Utils.LinkRound(drPrintPrice.Field<decimal>("Price"));
                                    var ExtraChargeLinkRoundedVATEX = ExtraChargeLinkRounded + ((ExtraChargeLinkRounded * (decimal)VATPercentage) / (decimal)PercentageToCalculate);
                                    var ExtraChargePrice = pp.Price + ExtraChargeLinkRoundedVATEX;
                                    pp.Price = ExtraChargePrice;
                                }
                                pp.Price = Utils.LinkRound(pp.Price);
                            }
                        }
                    }
                }

                // Min and max are taken after surcharges, so they include print costs.
                if (product.ProductPrices != null && product.ProductPrices.Count > 0)
                {
                    product.MinPrice = product.ProductPrices.Min(x => x.Price);
                    product.MaxPrice = product.ProductPrices.Max(x => x.Price);
                    // The first tier in list order has its lower bound replaced by the product's
                    // minimum order, so the displayed range starts at what can actually be
                    // ordered.
                    product.ProductPrices[0].MinimumQuantity = product.MinimumOrder;
                }

                productsList.Add(product);
            }

            return productsList;
        }
        /// <summary>
        /// Maps standard price rows into ProductPrice tiers with VAT included and rounded; 8.00
        /// with 25 percent VAT becomes 10.00 before Utils.LinkRound is applied.
        /// </summary>
        public List<Models.ProductPrice> ProcessProductBlockPricesDataRows(IEnumerable<DataRow> rowsProductPrices, double VATPercentageToInclude)
        {
            int PercentageToCalculate = 100;
            List<Models.ProductPrice> ProductPrices = new List<Models.ProductPrice>();

            foreach (DataRow dr in rowsProductPrices)
            {
                Models.ProductPrice pp = new Models.ProductPrice()
                {
                    MinimumQuantity = (int)dr["MinimumQuantity"],
                    MaximumQuantity = (int)dr["MaximumQuantity"],
                    Price = (decimal)dr["Price"]
                };

                pp.Price = pp.Price + ((pp.Price * (decimal)VATPercentageToInclude) / (decimal)PercentageToCalculate);
                pp.Price = Utils.LinkRound(pp.Price);

                // The id is taken from whichever id column the row has, and failures from a
                // missing column or a null value are swallowed; if both columns exist,
                // ProductionLinePriceID overwrites ProductPriceID, and if neither does the id
                // stays at its default.
                try
                {
                    pp.ProductPriceID = (int)dr["ProductPriceID"];
                }
                catch { }

                try
                {
                    pp.ProductPriceID = (int)dr["ProductionLinePriceID"];
                }
                catch { }

                ProductPrices.Add(pp);
            }

            return ProductPrices;
        }

        /// <summary>
        /// Returns every campaign reward entry for a user without paging, mapping the same fields
        /// as GetMappedRewardList plus RewardId.
        /// </summary>
        public async Task<List<Models.CampaingMappedUser>> GetUserCampaignList(int UserId)
        {

            SqlConnection conn = null;
            DataTable ds = new DataTable();
            List<Models.CampaingMappedUser> List = new List<Models.CampaingMappedUser>();
            conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UserCampaign]";
                cmd.Parameters.Add(new SqlParameter("UserId", UserId));
                using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                {
                    da.Fill(ds);
                }
                if (ds.Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Rows.Count; i++)
                    {
                        Models.CampaingMappedUser ObjProduct = new Models.CampaingMappedUser();
                        ObjProduct.BalancePoints = Convert.ToInt32(ds.Rows[i]["BalancePoints"]);
                        ObjProduct.CampaignDesc = ds.Rows[i]["CampaignDesc"].ToString();
                        ObjProduct.RewardExpiredDate = ds.Rows[i]["RewardExpiredDate"].ToString();
                        ObjProduct.CampaignExpiredFrom = ds.Rows[i]["CampaignExpiredFrom"].ToString();
                        ObjProduct.CampaignExpiredTo = ds.Rows[i]["CampaignExpiredTo"].ToString();
                        ObjProduct.CampaignId = Convert.ToInt32(ds.Rows[i]["CampaignId"]);
                        ObjProduct.UserID =Convert.ToInt32(ds.Rows[i]["UserID"]);
                        ObjProduct.CampaignName = ds.Rows[i]["CampaignName"].ToString();
                        // RewardId goes through its string form, so a null RewardId becomes an
                        // empty string and Convert.ToInt32 throws a FormatException.
                        ObjProduct.RewardId = Convert.ToInt32(ds.Rows[i]["RewardId"].ToString()); 
                        List.Add(ObjProduct);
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

            return List;
        }
    }
}
