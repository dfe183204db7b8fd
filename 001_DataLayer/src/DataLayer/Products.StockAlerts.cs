/*
 * Reads stock alerts, product counts, sitemap products, a product's editable type and warehouse
 * product info, and runs one unpublishing update, all through stored procedures. Most methods open
 * a connection with OpenConnection, build a stored-procedure command, and close the connection in
 * a finally block through CloseConnection, so it is closed whether the call succeeds or throws.
 * ProductEditableType goes through dbaccess.FetchScalar instead. Adapter TableMappings give each
 * returned result set a name, and the Process helpers look tables up by those names, so the
 * mappings and the helpers have to agree.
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
    /// <summary>
    /// Provides functionality to fetch/modify data from/to database related to PRODUCTS table
    /// </summary>
    public partial class Products : BaseClass
    {
        #region Reads

        /// <summary>
        /// Gets the products count
        /// </summary>
        /// <param name="customerID"></param>
        /// <param name="filterBatchProducts">if only internal stock shippable products </param>
        /// <param name="userID"></param>
        /// <returns></returns>
        public int? getProductsCount(int? customerID, bool filterBatchProducts, int? userID)
        {
            // Stays null only if an exception is thrown, and in that case the exception is
            // rethrown and this value is never returned.
            int? count = null;
            SqlConnection myConnection = OpenConnection();
            try
            {
                SqlCommand myCommand = myConnection.CreateCommand();
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.CommandText = "[dbo].[GetProductsCount]";

                // A null customer is left out of the command entirely rather than being sent as a
                // DBNull parameter.
                if (customerID != null)
                    myCommand.Parameters.Add(new SqlParameter("CustomerID", customerID));

                // The flag is sent as the integer 1 or 0, not as a bool parameter.
                myCommand.Parameters.Add(new SqlParameter("FilterBatchProducts", filterBatchProducts == true? 1 : 0));
                if (userID != null) myCommand.Parameters.Add(new SqlParameter("UserID", userID));
                // This parameter has ReturnValue direction, so it receives the procedure's RETURN
                // status rather than a row. That is why ExecuteNonQuery is enough and no reader is
                // opened.
                SqlParameter retval = myCommand.Parameters.Add(
                  "@ReturnVal", SqlDbType.Int);
                retval.Direction = ParameterDirection.ReturnValue;

                myCommand.ExecuteNonQuery();

                // The return value is filled in only after the command has run, so this read has
                // to come after ExecuteNonQuery.
                count = (int?)retval.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(myConnection);
            }

            return count;
        }

        /// <summary>
        /// Get Product stock alerts
        /// </summary>
        /// <param name="languageCode"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <param name="customerID"></param>
        /// <param name="webshopID"></param>
        /// <param name="alertType"></param>
        /// <param name="includeChildCustomers"></param>
        /// <returns></returns>
        public List<StockAlert> GetStockAlerts(string languageCode, int pageSize, int pageIndex, int? customerID, int? webshopID, int? alertType = null, bool? includeChildCustomers = null)
        {
            // Starts empty so that a page with no rows can still be given an item to hold the
            // status counts further down.
            List < StockAlert > alerts = new List < StockAlert >();
            DataSet ds = new DataSet(); 
            SqlConnection myConnection = OpenConnection();
            try
            {
                SqlCommand myCommand = myConnection.CreateCommand();
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.CommandText = "[dbo].[GetStockAlerts]";
                myCommand.Parameters.Add(new SqlParameter("PageSize", pageSize));
                myCommand.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                myCommand.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                // Each optional filter is added only when it has a value, so a null filter never
                // reaches the procedure.
                if (customerID != null) myCommand.Parameters.Add(new SqlParameter("CustomerID", customerID));
                if (webshopID != null) myCommand.Parameters.Add(new SqlParameter("WebshopID", webshopID));
                if (alertType != null) myCommand.Parameters.Add(new SqlParameter("AlertType", alertType));
                if (includeChildCustomers != null) myCommand.Parameters.Add(new SqlParameter("IncludeChildCustomers", includeChildCustomers));

                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = myCommand;
                // Result sets arrive in order as Table, Table1 and Table2. ProcessStockAlerts
                // reads Products and ProductCustomers, and this method reads StatusCounts below.
                adapter.TableMappings.Add("Table", "Products");
                adapter.TableMappings.Add("Table1", "ProductCustomers");
                adapter.TableMappings.Add("Table2", "StatusCounts");
               
                adapter.Fill(ds);

               // Passing false makes each alert look up its customers in the ProductCustomers
               // table instead of reading customer columns from the product row.
               alerts = ProcessStockAlerts(ds, false);

                if (ds.Tables["StatusCounts"].Rows.Count > 0)
                {
                    DataRow dr3 = ds.Tables["StatusCounts"].Rows[0];

                    // If there are no alert rows, a blank StockAlert is added only to carry the
                    // totals. Callers then get a list of one item whose product fields are unset.
                    if (alerts.Count == 0) 
                    {
                        alerts.Add(new StockAlert());
                    }
                    // The totals are written only onto the first alert in the list, not onto every
                    // item. Only the first row of StatusCounts is read.
                    alerts[0].TotalItemsCount = (int?)dr3["TotalItemsCount"];
                    alerts[0].TotalItemsCountAllStatuses = (int?)dr3["TotalItemsCountAllStatuses"];
                    alerts[0].Status1Count = (int?)dr3["Status1Count"];
                    alerts[0].Status2Count = (int?)dr3["Status2Count"];

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(myConnection);
            }

            return alerts;
        }

        /// <summary>
        /// Gets stock alert products by orderId
        /// </summary>
        /// <param name="orderID"></param>
        /// <returns></returns>
        public List<StockAlert> GetStockAlertsByOrderID(int orderID)
        {
            List<StockAlert> alerts = new List<StockAlert>();
            DataSet ds = new DataSet();
            SqlConnection myConnection = OpenConnection();
            try
            {
                SqlCommand myCommand = myConnection.CreateCommand();
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.CommandText = "[dbo].[GetStockAlertsByOrderID]";
                myCommand.Parameters.Add(new SqlParameter("OrderID", orderID));
                
                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = myCommand;
                // Only the Products table is mapped here, because order mode never reads
                // ProductCustomers.
                adapter.TableMappings.Add("Table", "Products");

                adapter.Fill(ds);

                // With true, the customer contact details come from columns on each product row
                // instead of a separate table.
                alerts = ProcessStockAlerts(ds, true);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(myConnection);
            }

            return alerts;
        }

        /// <summary>
        /// Convert dataset to stock alert objects
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="isOrder"></param>
        /// <returns></returns>
        public List<StockAlert> ProcessStockAlerts(DataSet ds, bool isOrder)
        {
            List < StockAlert > alerts = new List < StockAlert >();

            // Produces one StockAlert per Products row and keeps the rows in their returned order.
            foreach (DataRow dr in ds.Tables["Products"].Rows)
            {
                // ImageURL is built from the FilesURL40 setting, "ProductImages/", SupplierID,
                // ProductIdManual with spaces turned into %20, and ImageName. For example,
                // supplier 12, manual ID "AB 1" and image "x.jpg" give FilesURL40 +
                // "ProductImages/12/AB%201/x.jpg". Only StockBalanceAlert and ExpiresInDays are
                // checked for DBNull. The other direct casts need their columns to be non-null,
                // because unboxing DBNull throws.
                StockAlert alert = new StockAlert
                {
                    ProductID = (int?)dr["ProductID"],
                    SupplierID = (int?)dr["SupplierID"],
                    ProductIdManual = dr["ProductIdManual"].ToString(),
                    ProductName = dr["ProductName"].ToString(),
                    ImageName = dr["ImageName"].ToString(),
                    ImageURL = ConfigurationManager.AppSettings["FilesURL40"] + "ProductImages/" + dr["SupplierID"].ToString() + "/" + dr["ProductIdManual"].ToString().Replace(" ", "%20") + "/" + (string)dr["ImageName"],
                    StockValue = (int?)dr["StockValue"],
                    StockBalanceAlert = (dr["StockBalanceAlert"] == DBNull.Value ? (int?)null : (int?)dr["StockBalanceAlert"]),
                    IsPublished = (bool?)dr["IsPublished"],
                    ExpiresInDays = (dr["ExpiresInDays"] == DBNull.Value ? (int?)null : (int?)dr["ExpiresInDays"]),
                    AlertType = (int?)dr["AlertType"],
                };

                // The order-mode columns are read only here, so the order procedure's result has
                // to include them. ToString turns a DBNull contact field into an empty string.
                if (isOrder)
                {
                    alert.CustomerID = (int?)dr["CustomerID"];
                    alert.CustomerContactEmail = dr["CustomerContactEmail"].ToString();
                    alert.CustomerName = dr["CustomerName"].ToString();
                    alert.CustomerContactNumber = dr["CustomerContactNumber"].ToString();
                    alert.CustomerImageName = dr["CustomerImageName"].ToString();
                    alert.CustomerTheme = dr["CustomerTheme"].ToString();
                    alert.CustomerSalesEmail = dr["CustomerSalesEmail"].ToString();
                    alert.CustomerSupportEmail = dr["CustomerSupportEmail"].ToString();
                }
                else {
                    // Builds a filter such as "ProductID = 42" and selects the matching
                    // ProductCustomers rows, which Customers.ProcessProductDataRows then converts.
                    // This needs a non-null ProductID and a ProductCustomers table in the DataSet.
                    alert.ProductCustomers = new Customers().ProcessProductDataRows(ds.Tables["ProductCustomers"].Select(string.Format("ProductID = {0}", (int)dr["ProductID"])));
                }

                alerts.Add(alert);
            }

            return alerts;
        }


        #endregion Reads

        #region Writes

        /// <summary>
        /// Unpublishes products placed in production
        /// </summary>
        /// <param name="productID"></param>
        /// <returns></returns>
        public int UnpublishProductionProducts(int? productID)
        {
            int count = 0;
            SqlConnection myConnection = OpenConnection();
            try
            {
                SqlCommand myCommand = myConnection.CreateCommand();
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.CommandText = "[dbo].[UnpublishProductionProducts]";
                // With no product ID, no parameter is sent and the procedure runs without a
                // product filter argument.
                if (productID != null)
                    myCommand.Parameters.Add(new SqlParameter("ProductID", productID));
                SqlParameter retval = myCommand.Parameters.Add(
                  "@ReturnVal", SqlDbType.Int);
                retval.Direction = ParameterDirection.ReturnValue;

                myCommand.ExecuteNonQuery();

                // Cast to a non-nullable int, so the procedure's return status becomes the
                // method's result directly.
                count = (int)retval.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(myConnection);
            }

            return count;
        }

        /// <summary>
        /// Get Products WithUnavailableFixedLogo
        /// </summary>
        /// <returns></returns>
        public DataSet GetProductsWithUnavailableFixedLogo()
        {
            // The raw DataSet is returned without any conversion. Callers find the rows in a table
            // named Products.
            DataSet ds = new DataSet();
            SqlConnection myConnection = OpenConnection();
            try
            {
                SqlCommand myCommand = myConnection.CreateCommand();
                myCommand.CommandType = CommandType.StoredProcedure;
                // Allows 120 seconds, instead of the SqlCommand default of 30, before this
                // procedure call times out.
                myCommand.CommandTimeout = 120;
                myCommand.CommandText = "[dbo].[GetProductsWithUnavailableFixedLogo]";
                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = myCommand;
                adapter.TableMappings.Add("Table", "Products");

                adapter.Fill(ds);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(myConnection);
            }

            return ds;
        }

        /// <summary>
        /// Products for sitemap
        /// </summary>
        /// <param name="customerID"></param>
        /// <param name="languageCode"></param>
        /// <param name="fromDate"></param>
        /// <returns></returns>
        public List<Product> getProductsForSitemap(int customerID, string languageCode, DateTime? fromDate)
        {
            List<Product> products = new List<Product>();
            DataSet ds = new DataSet();
            SqlConnection myConnection = OpenConnection();
            try
            {
                SqlCommand myCommand = myConnection.CreateCommand();
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.CommandText = "[dbo].[GetProductsforSitemap]";
                myCommand.Parameters.Add(new SqlParameter("CustomerID", customerID));
                myCommand.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                // DateFrom is sent only when a date is given; otherwise no date argument is
                // passed.
                if (fromDate != null) myCommand.Parameters.Add(new SqlParameter("DateFrom", fromDate));

                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = myCommand;
                adapter.TableMappings.Add("Table", "Products");
                // ProcessProductDataSet filters this second result set by ProductID to attach
                // categories to each product, so the mapping name must stay as it is.
                adapter.TableMappings.Add("Table1", "ProductCategories");

                adapter.Fill(ds);

                products = ProcessProductDataSet(ds);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(myConnection);
            }

            return products;
        }

        /// <summary>
        /// Convert dataset to products object
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        private List<Product> ProcessProductDataSet(DataSet ds)
        {
            List<Product> products = new List<Product>();
            // Produces one Product per row, with categories taken from ProductCategories rows that
            // share the same ProductID.
            foreach (DataRow dr in ds.Tables["Products"].Rows)
            {
                // Unlike ProcessStockAlerts, this image URL does not replace spaces in
                // ProductIdManual. The direct casts need ProductID, SupplierID and ImageName to be
                // non-null. IsUpdated always starts as false for these products.
                Product product = new Product
                {
                    ProductID = (int?)dr["ProductID"],
                    SupplierID = (int?)dr["SupplierID"],
                    ProductIdManual = dr["ProductIdManual"].ToString(),
                    // Product image url
                    ImageURL = ConfigurationManager.AppSettings["FilesURL40"] + "ProductImages/" + dr["SupplierID"].ToString() + "/" + dr["ProductIdManual"].ToString() + "/" + (string)dr["ImageName"],
                    ImageAlternativeText = dr["ImageAlternativeText"].ToString(),
                    Name = dr["ProductName"].ToString(),
                    subDomain = dr["SubDomain"].ToString(),
                    IsUpdated = false
                };

                // Product categories
                product.ProductCategories = new Categories().ProcessProductDataRows(ds.Tables["ProductCategories"].Select(string.Format("ProductID = {0}", (int)dr["ProductID"])));


                products.Add(product);
            }
            return products;
        }

        



        /// <summary>
        /// Check if product is managed
        /// managed means that any company manages the product 
        /// </summary>
        /// 
        /// <param name="loggedInCustomerId"></param>
        /// <param name="productID"></param>
        /// <param name="customerID"></param>
        /// <param name="isCustomerSelected"></param>
        /// <returns></returns> 
        public string ProductEditableType(int? loggedInCustomerId, int? productID, int? customerID, bool? isCustomerSelected)
        {
            // This method opens no connection itself; the scalar comes from dbaccess.FetchScalar,
            // and its value is returned as a string.
            string result;
            try
            {
                Dictionary<String, Object> parameters = new Dictionary<string, object>();
                // The logged-in customer and the product are always put in the dictionary, even
                // when null.
                parameters.Add("@LoggedInCustomerId", loggedInCustomerId);
                parameters.Add("@ProductID", productID);

                // The customer and the selection flag are added only when they have values, so the
                // procedure receives just the keys that were set.
                if (customerID != null)
                    parameters.Add("@CustomerID", customerID);

                if (isCustomerSelected != null)
                    parameters.Add("@IsCustomerSelected", isCustomerSelected);

                // Call the database.
                result =  dbaccess.FetchScalar<string, object>("GetProductEditableType", parameters);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Get Product info By Production Product ID
        /// </summary>
        /// <param name="productionProductId"></param>
        /// <returns></returns>
        public List<Models.WarehouseIntegration.ProductInfo> GetProductInfoByProductionProductId(int productionProductId)
        {
            // Stays null if filling fails; otherwise it becomes a list, which may be empty.
            List<Models.WarehouseIntegration.ProductInfo> productInfoList = null;
            var connection = OpenConnection();
            try
            {
                var command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[GetProductInfoByProductionProductID]";
                command.Parameters.Add(new SqlParameter("ProductionProductID", productionProductId));

                var adapter = new SqlDataAdapter();
                adapter.SelectCommand = command;

                // The adapter is filled inside this helper while the connection is still open. The
                // finally block below closes the connection only after that fill has finished.
                productInfoList = ProcessProductInfoDataSet(adapter);

            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                CloseConnection(connection);
            }

            return productInfoList;
        }

        /// <summary>
        /// Fills the DataSet from the given adapter, maps its first result set to ProductInfo, and
        /// converts each row. The adapter's command needs an open connection before this is called.
        /// ProductID and isInternalStockProduct are cast as non-nullable, so they must not be
        /// DBNull. WarehouseID may be null. ProductIdManual and Barcode become empty strings when
        /// DBNull.
        /// </summary>
        private List<Models.WarehouseIntegration.ProductInfo> ProcessProductInfoDataSet(SqlDataAdapter da)
        {
            var products = new List<Models.WarehouseIntegration.ProductInfo>();
            DataSet dataset = new DataSet();

            // The mapping is added to the adapter that was passed in. The caller here creates a
            // fresh adapter each time, so each call adds it once.
            da.TableMappings.Add("Table", "ProductInfo");

            da.Fill(dataset);

            foreach (DataRow row in dataset.Tables["ProductInfo"].Rows)
            {
                var product = new Models.WarehouseIntegration.ProductInfo()
                {
                    ProductID = (int)row["ProductID"],
                    ProductIdManual = row["ProductIdManual"].ToString(),
                    IsInternalStockProduct = (bool) row["isInternalStockProduct"],
                    WarehouseID = (row["WarehouseID"] == DBNull.Value ? (int?)null : (int?)row["WarehouseID"]),
                    Barcode = row["Barcode"].ToString()
                };
                // Rows are added in the order the procedure returns them, with no filtering or
                // deduplication.
                products.Add(product);
            }

            return products;
        }

        #endregion Writes
    }
}
