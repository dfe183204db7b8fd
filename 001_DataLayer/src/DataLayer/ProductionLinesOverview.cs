/*
 * Loads production-line data from SQL Server stored procedures and turns the returned result sets
 * into model objects for overview lists, per-product details, a dashboard widget and an export.
 * Each get method opens a connection, builds a stored-procedure command from its arguments and
 * fills a DataSet. Table mappings rename the result sets, and the DataSet then goes to the
 * matching Process method; the connection is closed in a finally block. The Process methods look
 * tables and columns up by name, so a mapping and its reader must change together. The details and
 * export readers also join child result sets in memory by OrderItemID, OrderID or DeliveryDate to
 * build nested order lists, totals and text summaries.
 */
using Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Web;

namespace DataLayer
{
    /// <summary>
    /// Every loader calls OpenConnection and CloseConnection, which this class does not define and
    /// which come from BaseClass.
    /// </summary>
    public class ProductionLinesOverview : BaseClass
    {
        public ProductionLinesOverview()
        {

        }

        /// <summary>
        /// Returns one page of product-level summary rows. The search object picks the procedure
        /// and supplies optional filters, and the user and customer arguments add scoping
        /// parameters. Note that the method writes back into the caller's search object: it may
        /// clear OrderItemStateID and may rewrite ProductName, so a caller reusing that object
        /// afterwards sees the changed values.
        /// </summary>
        public List<ProductionLineOverview> getProductionLinesOverview(string languageCode,
            int pageSize, int pageIndex, ProductionLinesOverviewSearchRequest search,
            int? userSupplierID, int? userUndersupplierID, bool? includChildShopOrders, int? loggedInCustomerID)
        {
            List<ProductionLineOverview> ret = new List<ProductionLineOverview>();

            DataSet ds = new DataSet();
            var conn = OpenConnection();
            try
            {

                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                // A null FinishedPLs is treated the same as false, so only an explicit true
                // switches to the finished-lines procedure; both procedures receive the same
                // parameter set.
                if (search.FinishedPLs == true)
                {
                    cmd.CommandText = "[dbo].[GetFinishedProductionLinesOverview]";
                }
                else
                {
                    cmd.CommandText = "[dbo].[GetProductionLinesOverview]";
                }

                // Paging and language are always sent; every later parameter is added only when
                // its value is present, so the procedure sees an absent parameter rather than a
                // NULL one.
                cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));

                if (search.ProductionLineID != null)
                    cmd.Parameters.Add(new SqlParameter("ProductionLineID", search.ProductionLineID));

                if (search.SupplierID != null)
                    cmd.Parameters.Add(new SqlParameter("SupplierID", search.SupplierID));

                // Only surrounding whitespace is trimmed here; an all-space value is still sent,
                // as an empty string.
                if (search.ProductIdManual != null)
                    cmd.Parameters.Add(new SqlParameter("ProductIdManual", search.ProductIdManual.Trim()));

                if (search.CustomerID != null)
                    cmd.Parameters.Add(new SqlParameter("CustomerID", search.CustomerID));

                if (search.ProductionLineStateCode != null)
                    cmd.Parameters.Add(new SqlParameter("ProductionLineStateCode", search.ProductionLineStateCode));

                // The option filter takes priority over the plain state filter: when both are set,
                // OrderItemStateID is nulled on the search object so only OrderItemStateOptionID
                // reaches the procedure.
                if (search.OrderItemStateOptionID != null)
                {
                    search.OrderItemStateID = null;
                }

                if (search.OrderItemStateID != null)
                    cmd.Parameters.Add(new SqlParameter("OrderItemStateID", search.OrderItemStateID));

                if (search.OrderItemStateOptionID != null)
                    cmd.Parameters.Add(new SqlParameter("OrderItemStateOptionID", search.OrderItemStateOptionID));


                // Blank or whitespace-only names send no ProductName parameter at all.
                if (!string.IsNullOrWhiteSpace(search.ProductName))
                {
                    search.ProductName = search.ProductName.Trim();
                    // Each literal two-character sequence @_ becomes a double quote after
                    // trimming, so an input of "  Cap @_Pro@_ " is sent as Cap "Pro". The pattern
                    // has no regex metacharacters, so it matches only that exact pair.
                    search.ProductName = Regex.Replace(search.ProductName, @"@_", "\"");
                    cmd.Parameters.Add(new SqlParameter("ProductName", search.ProductName));

                }

                if (search.SortBy != null)
                    cmd.Parameters.Add(new SqlParameter("SortBy", search.SortBy));


                // Unlike the other filters, OnlyInternalOrders is added on every call, whatever
                // the value of search.InternalOrders.
                cmd.Parameters.Add(new SqlParameter("OnlyInternalOrders", search.InternalOrders));


                if (userSupplierID != null)
                    cmd.Parameters.Add(new SqlParameter("UserSupplierID", userSupplierID));

                if (userUndersupplierID != null)
                    cmd.Parameters.Add(new SqlParameter("UserUndersupplierID", userUndersupplierID));

                if (includChildShopOrders != null)
                    cmd.Parameters.Add(new SqlParameter("IncludChildShopOrders", includChildShopOrders));

                if (loggedInCustomerID != null)
                    cmd.Parameters.Add(new SqlParameter("LoggedInCustomerID", loggedInCustomerID));


                SqlDataAdapter sda = new SqlDataAdapter();
                sda.SelectCommand = cmd;
                // The procedure's first result set arrives as "Table"; renaming it to "Products"
                // is what lets ProcessProductionLinesOverviewDataSet find it, since without the
                // mapping ds.Tables["Products"] would be null and the loop would fail.
                sda.TableMappings.Add("Table", "Products");

                sda.Fill(ds);
                ret = ProcessProductionLinesOverviewDataSet(ds);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs whether Fill or the row processing succeeds or throws, so the connection
                // opened above is released on every path.
                CloseConnection(conn);
            }

            return ret;
        }





        /// <summary>
        /// Maps each row of the "Products" table to one overview object, in the row order the
        /// procedure returned. The columns cast with (int) or (bool) must never be DBNull, or the
        /// cast throws InvalidCastException. The date columns and TotalItemsCount are read as
        /// nullable instead.
        /// </summary>
        public List<ProductionLineOverview> ProcessProductionLinesOverviewDataSet(DataSet ds)
        {
            List<ProductionLineOverview> ret = new List<ProductionLineOverview>();

            foreach (DataRow dr in ds.Tables["Products"].Rows)
            {
                ProductionLineOverview newProductionLine = new ProductionLineOverview();

                newProductionLine.ProductID = (int)dr["ProductID"];
                newProductionLine.ProductName = dr["ProductName"].ToString();
                newProductionLine.ProductIdManual = dr["ProductIdManual"].ToString();
                newProductionLine.SupplierID = (int)dr["SupplierID"];
                newProductionLine.SupplierName = dr["SupplierName"].ToString();
                // The image address is the FilesURL40 app setting followed by
                // ProductImages/{SupplierID}/{ProductIdManual}/{ImageName}. For example, supplier
                // 12, manual id AB-1 and image x.jpg give the setting's value +
                // "ProductImages/12/AB-1/x.jpg". A missing setting concatenates as an empty
                // string, and a DBNull ImageName likewise becomes an empty segment.
                newProductionLine.ImageURL = ConfigurationManager.AppSettings["FilesURL40"]
                    + "ProductImages/" + dr["SupplierID"].ToString() + "/" + dr["ProductIdManual"].ToString() + "/" + dr["ImageName"].ToString();
                newProductionLine.DeliveryWeeksFrom = (int)dr["DeliveryWeeksFrom"];
                newProductionLine.DeliveryWeeksTo = (int)dr["DeliveryWeeksTo"];
                newProductionLine.MinimumOrder = (int)dr["MinimumOrder"];
                newProductionLine.MinimumProductionOrder = (int)dr["MinimumProductionOrder"];

                newProductionLine.NumberOfProductionLines = (int)dr["NumberOfProductionLines"];
                newProductionLine.TotalOrderedQuantity = (int)dr["TotalOrderedQuantity"];

                // DBNull cannot be unboxed to DateTime?, so each optional date is checked against
                // DBNull.Value first and mapped to null.
                newProductionLine.NearestProductionDate = dr["NearestProductionDate"] != DBNull.Value
                    ? (DateTime?)dr["NearestProductionDate"]
                    : null;

                newProductionLine.LastProductionDate = dr["LastProductionDate"] != DBNull.Value
                    ? (DateTime?)dr["LastProductionDate"]
                    : null;

                newProductionLine.NearestDeliveryDate = dr["NearestDeliveryDate"] != DBNull.Value
                    ? (DateTime?)dr["NearestDeliveryDate"]
                    : null;

                newProductionLine.LastDeliveryDate = dr["LastDeliveryDate"] != DBNull.Value
                    ? (DateTime?)dr["LastDeliveryDate"]
                    : null;

                newProductionLine.isDeleted = (bool)dr["isDeleted"];

                newProductionLine.TotalItemsCount = dr["TotalItemsCount"] != DBNull.Value ? (int?)dr["TotalItemsCount"] : null;

                ret.Add(newProductionLine);
            }

            return ret;
        }





        /// <summary>
        /// Returns one details object per production line of a single product, with each line's
        /// orders, colour/size totals and property totals attached. finishedPLs is passed through
        /// to the procedure, while customerID and loggedInCustomerID are sent only when set.
        /// </summary>
        public List<ProductionLineDetails> getProductionLinesDetails(string languageCode, int productID, int? customerID, bool finishedPLs, int? loggedInCustomerID = null)
        {
            List<ProductionLineDetails> ret = new List<ProductionLineDetails>();

            DataSet ds = new DataSet();
            var conn = OpenConnection();
            try
            {

                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetProductionLinesDetails]";

                cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));

                cmd.Parameters.Add(new SqlParameter("ProductID", productID));

                if (customerID != null)
                    cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));

                // The flag is sent as the integer 1 or 0 rather than as a bool parameter.
                cmd.Parameters.Add(new SqlParameter("FinishedPLs", (finishedPLs ? 1 : 0)));

                if (loggedInCustomerID != null)
                    cmd.Parameters.Add(new SqlParameter("LoggedInCustomerID", loggedInCustomerID));

                SqlDataAdapter sda = new SqlDataAdapter();
                sda.SelectCommand = cmd;
                // The procedure must return its five result sets in exactly this order.
                // ProcessProductionLinesDetailsDataSet reads all five by these names, and a
                // missing set leaves its name null in ds.Tables.
                sda.TableMappings.Add("Table", "ProductionLines");
                sda.TableMappings.Add("Table1", "Orders");
                sda.TableMappings.Add("Table2", "OrderItems");
                sda.TableMappings.Add("Table3", "OrderItemsForGroup");
                sda.TableMappings.Add("Table4", "OrderItemsProperties");

                sda.Fill(ds);
                ret = ProcessProductionLinesDetailsDataSet(ds);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }


            return ret;
        }



        /// <summary>
        /// Builds one ProductionLineDetails per row of "ProductionLines". For each line it derives
        /// status flags from counts and dates and works out when the minimum production quantity
        /// was first reached. It then walks the order items that share the line's DeliveryDate to
        /// build the order list and the aggregated colour/size and property/option totals. Grouping
        /// is by DeliveryDate, not ProductionLineID, so two lines with the same delivery date would
        /// each collect the other's items.
        /// </summary>
        public List<ProductionLineDetails> ProcessProductionLinesDetailsDataSet(DataSet ds)
        {
            List<ProductionLineDetails> ret = new List<ProductionLineDetails>();

            foreach (DataRow dr in ds.Tables["ProductionLines"].Rows)
            {
                ProductionLineDetails newProductionLine = new ProductionLineDetails();

                newProductionLine.ProductID = (int)dr["ProductID"];
                newProductionLine.ProductName = dr["ProductName"].ToString();
                newProductionLine.ProductIdManual = dr["ProductIdManual"].ToString();
                newProductionLine.SupplierID = (int)dr["SupplierID"];
                newProductionLine.SupplierName = dr["SupplierName"].ToString();
                newProductionLine.ImageURL = ConfigurationManager.AppSettings["FilesURL40"]
                    + "ProductImages/" + dr["SupplierID"].ToString() + "/" + dr["ProductIdManual"].ToString() + "/" + dr["ImageName"].ToString();
                newProductionLine.DeliveryWeeksFrom = (int)dr["DeliveryWeeksFrom"];
                newProductionLine.DeliveryWeeksTo = (int)dr["DeliveryWeeksTo"];
                newProductionLine.MinimumOrder = (int)dr["MinimumOrder"];
                newProductionLine.MinimumProductionOrder = (int)dr["MinimumProductionOrder"];

                newProductionLine.ProductionLineID = (int)dr["ProductionLineID"];
                newProductionLine.ProductionDate = (DateTime)dr["ProductionDate"];
                newProductionLine.DeliveryDate = (DateTime)dr["DeliveryDate"];
                newProductionLine.ProductionLineCreationDate = (DateTime)dr["ProductionLineCreationDate"];
                newProductionLine.OrderedQuantity = (int)dr["OrderedQuantity"];
                newProductionLine.TotalOrderedQuantity = (int)dr["TotalOrderedQuantity"];

                // With TotalOrderedQuantity 120 and MinimumProductionOrder 100 this is true;
                // equality (100 vs 100) also counts as reached.
                newProductionLine.isProductionQuantityReached = (int)dr["TotalOrderedQuantity"] >= (int)dr["MinimumProductionOrder"];
                // Compared against the server's local clock at read time, so the same row can
                // report false on one call and true on a later one.
                newProductionLine.isProductionDateReached = DateTime.Now >= (DateTime)dr["ProductionDate"];

                newProductionLine.isProductionStarted = (bool)dr["isProductionStarted"];
                newProductionLine.ProductionStartedDate = dr["ProductionStartedDate"] != DBNull.Value
                    ? (DateTime?)dr["ProductionStartedDate"]
                    : null;

                newProductionLine.isProductionCompleted = (bool)dr["isProductionCompleted"];
                newProductionLine.ProductionCompletedDate = dr["ProductionCompletedDate"] != DBNull.Value ?
                    (DateTime?)dr["ProductionCompletedDate"] :
                    null;
                // Requires at least one order item, so a line with 0 of 0 items is not paid; with
                // 3 of 3 paid it is true, and with 2 of 3 it is false.
                newProductionLine.isPaid = (int)dr["TotalNumberOfOrderItems"] > 0 &&
                    (int)dr["NumberOfPaidOrderItems"] == (int)dr["TotalNumberOfOrderItems"];
                newProductionLine.PaidDate = dr["LastOrderItemPaidDate"] != DBNull.Value ?
                    (DateTime?)dr["LastOrderItemPaidDate"] :
                    null;
                // With 5 items, 5 dispatched gives isDispatched; 2 dispatched gives
                // isPartiallyDispatched; 0 dispatched gives neither. The two flags can never both
                // be true.
                newProductionLine.isDispatched = (int)dr["TotalNumberOfOrderItems"] > 0 &&
                    (int)dr["NumberOfDispatchedOrderItems"] == (int)dr["TotalNumberOfOrderItems"];
                newProductionLine.isPartiallyDispatched = (int)dr["TotalNumberOfOrderItems"] > 0 &&
                    (int)dr["NumberOfDispatchedOrderItems"] > 0 &&
                    (int)dr["NumberOfDispatchedOrderItems"] < (int)dr["TotalNumberOfOrderItems"];
                newProductionLine.DispatchedDate = dr["LastOrderItemDispatchedDate"] != DBNull.Value ?
                    (DateTime?)dr["LastOrderItemDispatchedDate"] :
                    null;
                // The column is unboxed straight to double?, so it must arrive as a SQL float; any
                // other numeric column type would throw here.
                newProductionLine.DiscountPercentage = dr["DiscountPercentage"] != DBNull.Value ?
                    (double?)dr["DiscountPercentage"] :
                    null; ;

                newProductionLine.isLocked = (bool)dr["isLocked"];
                // A DBNull message becomes an empty string through ToString and so maps to null; a
                // non-empty message such as abc is wrapped as [abc].
                newProductionLine.DeliveryNotificationMessage = dr["DeliveryNotificationMessage"] != null && dr["DeliveryNotificationMessage"].ToString().Length > 0
                    ? "[" + dr["DeliveryNotificationMessage"].ToString() + "]"
                    : null;
                newProductionLine.DonotAllowJoinOrders = dr["DonotAllowJoinOrders"] != DBNull.Value ? (bool?)dr["DonotAllowJoinOrders"] : null;
                newProductionLine.InternalNote = dr["InternalNote"] != DBNull.Value ? dr["InternalNote"].ToString() : null;
                newProductionLine.ProductionStartedNote = dr["ProductionStartedNote"] != DBNull.Value ? dr["ProductionStartedNote"].ToString() : null;
                newProductionLine.ProductionCompletedNote = dr["ProductionCompletedNote"] != DBNull.Value ? dr["ProductionCompletedNote"].ToString() : null;
                // This is a second reference to the same object, so every change made through
                // prodLineDetails below lands on newProductionLine.
                ProductionLineDetails prodLineDetails = newProductionLine;

                // The last paid date is kept only when every item is paid; with partial payment
                // the column may hold a date, but it is discarded.
                if ((bool)!prodLineDetails.isPaid)
                {
                    prodLineDetails.PaidDate = null;
                }

                if ((bool)!prodLineDetails.isDispatched)
                {
                    prodLineDetails.DispatchedDate = null;
                }

                // Finds the creation date of the order item that first pushed the running quantity
                // to the minimum. It walks OrderItemsForGroup rows with the same DeliveryDate,
                // oldest first, summing Quantity. With a minimum of 100 and items of 40, 30 and
                // 50, the sums are 40, 70 and 120, so the third item's creation date is used. The
                // date stays unset when the lines are not reached, or when the group's items never
                // add up to the minimum.
                if ((bool)prodLineDetails.isProductionQuantityReached)
                {
                    int totalQuantity = 0;
                    foreach (DataRow drod in ds.Tables["OrderItemsForGroup"].Select()
                        .Where(x => x.Field<DateTime>("DeliveryDate") == (DateTime)dr["DeliveryDate"])
                        .OrderBy(x => x.Field<DateTime>("OrderItemCreationDate")))
                    {
                        if (prodLineDetails.ProductionQuantityReachedDate == null)
                        {
                            totalQuantity = totalQuantity + (int)drod["Quantity"];
                            if (totalQuantity >= prodLineDetails.MinimumProductionOrder)
                            {
                                prodLineDetails.ProductionQuantityReachedDate = (DateTime)drod["OrderItemCreationDate"];
                                break;
                            }
                        }
                    }
                }

                newProductionLine.Orders = new List<ProductionLineOrderDetails>();
                newProductionLine.ColorsSizesTotals = new List<ProductionLineTotal>();
                newProductionLine.PropertiesTotals = new List<ProductionLinePropertyTotal>();
                // Items are matched to the line by DeliveryDate and taken in creation order, so
                // Orders lists them oldest first. Field<DateTime> throws if either date column is
                // DBNull.
                foreach (DataRow drod in ds.Tables["OrderItems"].Select()
                    .Where(x => x.Field<DateTime>("DeliveryDate") == (DateTime)dr["DeliveryDate"])
                    .OrderBy(x => x.Field<DateTime>("OrderItemCreationDate")))
                {
                    // The parent order is looked up with a DataTable filter expression. If the
                    // Orders result set lacks an item's OrderID, FirstOrDefault yields null and
                    // the first property read below throws NullReferenceException.
                    DataRow rowOrder = ds.Tables["Orders"].Select(string.Format("OrderID = {0}", (int)drod["OrderID"])).FirstOrDefault();

                    // One entry is added per order item, not per order, so an order with two items
                    // on this line appears twice, each with that item's quantity and
                    // ProductionLineID.
                    newProductionLine.Orders.Add(new ProductionLineOrderDetails()
                    {
                        OrderID = (int)rowOrder["OrderID"],
                        OrderItemID = (int)drod["OrderItemID"],
                        OrderCreationDate = (DateTime)rowOrder["OrderCreationDate"],
                        OrderIdManual = rowOrder["OrderIdManual"].ToString(),
                        CustomerID = (int)rowOrder["CustomerID"],
                        UserID = rowOrder["UserID"] != DBNull.Value ? (int?)rowOrder["UserID"] : null,
                        UserName = rowOrder["UserName"].ToString(),
                        WebShop = rowOrder["Webshop"].ToString(),
                        InvoiceRecipient = rowOrder["InvoiceRecipient"].ToString(),
                        DeliveryRecipient = rowOrder["DeliveryRecipient"].ToString(),
                        PaymentTypeID = (int)rowOrder["PaymentTypeID"],
                        PaymentTypeCode = rowOrder["PaymentTypeCode"].ToString(),
                        PaymentMode = rowOrder["PaymentMode"].ToString(),
                        isPaymentReceived = rowOrder["isPaymentReceived"] == DBNull.Value ? (bool?)null : (bool?)rowOrder["isPaymentReceived"],
                        isInternalOrder = (bool)rowOrder["isInternalOrder"],
                        TotalQuantity = (int)drod["Quantity"],
                        ProductionLineID = (int)drod["ProductionLineID"],
                        CompanyName = rowOrder["CompanyName"].ToString(),
                        InvoiceCountry = rowOrder["InvoiceCountry"].ToString(),
                        DeliveryCountry = rowOrder["DeliveryCountryName"].ToString()
                    });

                    // Items with neither a colour nor a size are left out of the colour/size
                    // totals but still counted in Orders and in the property totals below.
                    if (drod["ProductColorID"] != DBNull.Value || drod["ProductSizeID"] != DBNull.Value)
                    {
                        // The grouping key joins ColorName and SizeName with a slash only when
                        // both are non-empty. Red and M give Red/M, Red alone gives Red, and M
                        // alone gives M. Items with the same key share one total.
                        ProductionLineTotal prodLineTotal = newProductionLine.ColorsSizesTotals
                            .Where(x => x.Name == drod["ColorName"].ToString() + (drod["ColorName"].ToString() != "" && drod["SizeName"].ToString() != "" ? "/" : "") + drod["SizeName"].ToString())
                            .FirstOrDefault();

                        if (prodLineTotal == null)
                        {
                            List<string> colorCodes = new List<string>();
                            // Only the first item seen for a key supplies the colour codes. The
                            // comma split keeps any spaces, so "#f00, #fff" yields "#f00" and "
                            // #fff".
                            if (!String.IsNullOrWhiteSpace(drod["ColorCode"].ToString()))
                            {
                                colorCodes.AddRange(drod["ColorCode"].ToString().Split(",".ToCharArray()));
                            }

                            newProductionLine.ColorsSizesTotals.Add(new ProductionLineTotal()
                            {
                                Name = drod["ColorName"].ToString() + (drod["ColorName"].ToString() != "" && drod["SizeName"].ToString() != "" ? "/" : "") + drod["SizeName"].ToString(),
                                Quantity = (int)drod["Quantity"],
                                ColorName = drod["ColorName"].ToString(),
                                ProductSizeID = drod["ProductSizeID"] != DBNull.Value ? (int?)drod["ProductSizeID"] : null,
                                hasColor = drod["ProductColorID"] != DBNull.Value,
                                hasSize = drod["ProductSizeID"] != DBNull.Value,
                                ColorCodes = colorCodes
                            });
                        }
                        else
                        {
                            // Later items with the same colour/size key only add their quantity;
                            // name, size id and codes from the first item are kept.
                            prodLineTotal.Quantity += (int)drod["Quantity"];
                        }
                    }

                    // All property rows of this order item are combined into one key, so an item
                    // with properties Fabric and Fit, and options Cotton and Slim, is counted
                    // under property group Fabric/Fit and option Cotton/Slim. Items with no
                    // property rows add nothing here.
                    IEnumerable<DataRow> properties = ds.Tables["OrderItemsProperties"].Select(string.Format("OrderItemID = {0}", (int)drod["OrderItemID"]));
                    if ((bool)properties.Any())
                    {
                        string propertiesName = string.Join("/", properties.Select(x => x.Field<string>("PropertyName")).ToArray());
                        ProductionLinePropertyTotal prodLinePropertyTotal = newProductionLine.PropertiesTotals
                            .Where(x => x.PropertyName == propertiesName)
                            .FirstOrDefault();

                        if (prodLinePropertyTotal == null)
                        {
                            prodLinePropertyTotal = new ProductionLinePropertyTotal()
                            {
                                PropertyName = propertiesName,
                                OptionsTotals = new List<ProductionLineTotal>()
                            };
                            newProductionLine.PropertiesTotals.Add(prodLinePropertyTotal);
                        }

                        string optionsName = string.Join("/", properties.Select(x => x.Field<string>("OptionName")).ToArray());
                        ProductionLineTotal prodLineTotal = prodLinePropertyTotal.OptionsTotals
                            .Where(x => x.Name == optionsName)
                            .FirstOrDefault();

                        if (prodLineTotal == null)
                        {
                            prodLineTotal = new ProductionLineTotal()
                            {
                                Name = optionsName,
                                Quantity = (int)drod["Quantity"],
                                ProductOptionID = properties.First().Field<int?>("ProductOptionID")
                            };
                            prodLinePropertyTotal.OptionsTotals.Add(prodLineTotal);
                        }
                        else
                        {
                            prodLineTotal.Quantity += (int)drod["Quantity"];
                        }
                    }

                }

                // Final order is by colour name, then by size id; null size ids sort before any
                // number under the default comparer.
                newProductionLine.ColorsSizesTotals = newProductionLine.ColorsSizesTotals
                    .OrderBy(x => x.ColorName)
                    .ThenBy(x => x.ProductSizeID)
                    .ToList();

                if (newProductionLine.PropertiesTotals.Count > 0)
                {
                    // Select is lazy, so the trailing ToList is what actually runs the lambda. The
                    // lambda replaces each group's OptionsTotals with a list sorted by
                    // ProductOptionID; without ToList, nothing would be sorted.
                    newProductionLine.PropertiesTotals
                        .Select(x => { x.OptionsTotals = x.OptionsTotals.OrderBy(i => i.ProductOptionID).ToList(); return x; }).ToList();
                }

                // True unless some order has isPaymentReceived explicitly false; orders with a
                // null value do not count against it, and a line with no orders yields true.
                newProductionLine.areAllAdvancedPaymentsReceived = newProductionLine.Orders.FirstOrDefault(x => x.isPaymentReceived != null && ((bool)!x.isPaymentReceived)) == null;

                ret.Add(newProductionLine);

            }

            return ret;
        }




        /// <summary>
        /// Returns one page of production lines for the widget and attaches the procedure's status
        /// counts to the first element of the list. Callers therefore read the totals from ret[0].
        /// </summary>
        public List<ProductionLineWidgetDetails> getProductionLinesWidget(string languageCode, int pageSize, int pageIndex, int? customerID, int? productionLineStatusID)
        {
            List<ProductionLineWidgetDetails> ret = new List<ProductionLineWidgetDetails>();

            DataSet ds = new DataSet();
            var conn = OpenConnection();
            try
            {

                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetProductionLinesWidget]";

                cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));

                if (customerID != null)
                    cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));

                if (productionLineStatusID != null)
                    cmd.Parameters.Add(new SqlParameter("ProductionLineStatusID", productionLineStatusID));


                SqlParameter retval = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retval.Direction = ParameterDirection.ReturnValue;

                SqlDataAdapter sda = new SqlDataAdapter();
                sda.SelectCommand = cmd;
                sda.TableMappings.Add("Table", "ProductionLines");
                sda.TableMappings.Add("Table1", "StatusCounts");

                sda.Fill(ds);
                ret = ProcessProductionLinesWidgetDataSet(ds);

                // When a counts row exists but the page has no lines, an empty placeholder object
                // is added so the counts still have somewhere to live; in that case the list holds
                // one element that is not a real production line. The counts are cast with (int),
                // so these columns must not be DBNull.
                if (ds.Tables["StatusCounts"].Rows.Count > 0)
                {
                    DataRow dr = ds.Tables["StatusCounts"].Rows[0];
                    if (ret.Count == 0)
                    {
                        ret.Add(new ProductionLineWidgetDetails());
                    }

                    ret[0].TotalItemsCount = (int)dr["TotalItemsCount"];
                    ret[0].TotalItemsCountAllStatuses = (int)dr["TotalItemsCountAllStatuses"];
                    ret[0].Status1Count = (int)dr["Status1Count"];
                    ret[0].Status2Count = (int)dr["Status2Count"];
                    ret[0].Status3Count = (int)dr["Status3Count"];
                    ret[0].Status4Count = (int)dr["Status4Count"];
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

            return ret;
        }

        /// <summary>
        /// Maps each "ProductionLines" row to a widget object with the same image-address rule and
        /// quantity/date flags as the details reader. It adds the order count and status label and
        /// id but no orders or totals. Non-nullable casts require those columns to be non-null.
        /// </summary>
        public List<ProductionLineWidgetDetails> ProcessProductionLinesWidgetDataSet(DataSet ds)
        {
            List<ProductionLineWidgetDetails> ret = new List<ProductionLineWidgetDetails>();


            foreach (DataRow dr in ds.Tables["ProductionLines"].Rows)
            {
                ProductionLineWidgetDetails newProductionLine = new ProductionLineWidgetDetails();

                newProductionLine.ProductID = (int)dr["ProductID"];
                newProductionLine.ProductName = dr["ProductName"].ToString();
                newProductionLine.ProductIdManual = dr["ProductIdManual"].ToString();
                newProductionLine.SupplierID = (int)dr["SupplierID"];
                newProductionLine.SupplierName = dr["SupplierName"].ToString();
                newProductionLine.ImageURL = ConfigurationManager.AppSettings["FilesURL40"]
                    + "ProductImages/" + dr["SupplierID"].ToString() + "/" + dr["ProductIdManual"].ToString() + "/" + dr["ImageName"].ToString();
                newProductionLine.DeliveryWeeksFrom = (int)dr["DeliveryWeeksFrom"];
                newProductionLine.DeliveryWeeksTo = (int)dr["DeliveryWeeksTo"];
                newProductionLine.MinimumOrder = (int)dr["MinimumOrder"];
                newProductionLine.MinimumProductionOrder = (int)dr["MinimumProductionOrder"];

                newProductionLine.ProductionLineID = (int)dr["ProductionLineID"];
                newProductionLine.ProductionDate = (DateTime)dr["ProductionDate"];
                newProductionLine.DeliveryDate = (DateTime)dr["DeliveryDate"];
                newProductionLine.ProductionLineCreationDate = (DateTime)dr["ProductionLineCreationDate"];
                newProductionLine.OrderedQuantity = (int)dr["OrderedQuantity"];
                newProductionLine.TotalOrderedQuantity = (int)dr["TotalOrderedQuantity"];

                // Example: 80 ordered against a minimum of 100 gives false; the date flag uses the
                // local clock at read time.
                newProductionLine.isProductionQuantityReached = (int)dr["TotalOrderedQuantity"] >= (int)dr["MinimumProductionOrder"];
                newProductionLine.isProductionDateReached = DateTime.Now >= (DateTime)dr["ProductionDate"];

                newProductionLine.isProductionStarted = (bool)dr["isProductionStarted"];
                newProductionLine.ProductionStartedDate = dr["ProductionStartedDate"] != DBNull.Value
                    ? (DateTime?)dr["ProductionStartedDate"]
                    : null;

                newProductionLine.isProductionCompleted = (bool)dr["isProductionCompleted"];
                newProductionLine.ProductionCompletedDate = dr["ProductionCompletedDate"] != DBNull.Value ?
                    (DateTime?)dr["ProductionCompletedDate"] :
                    null;

                newProductionLine.NumberOfOrders = (int)dr["NumberOfOrders"];
                newProductionLine.ProductionLineStatus = dr["ProductionLineStatus"].ToString();
                newProductionLine.ProductionLineStatusID = (int)dr["ProductionLineStatusID"];

                ret.Add(newProductionLine);
            }

            return ret;
        }


        /// <summary>
        /// Gathers everything needed to export one production line's order items, scoped by the
        /// logged-in customer. Nine result sets are mapped by position and then flattened into one
        /// ProductionLineExport.
        /// </summary>
        public ProductionLineExport getProductionLineExportData(int productionLineID, int loggedInCustomerID)
        {
            ProductionLineExport ret = new ProductionLineExport();
            DataSet ds = new DataSet();
            var conn = OpenConnection();
            try
            {

                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetProductionLineExportData]";

                cmd.Parameters.Add(new SqlParameter("ProductionLineID", productionLineID));
                cmd.Parameters.Add(new SqlParameter("LoggedInCustomerID", loggedInCustomerID));


                SqlDataAdapter sda = new SqlDataAdapter();
                sda.SelectCommand = cmd;
                // The procedure must return its result sets in this order;
                // ProcessProductionLineForExportDataSet reads every one of them by these names.
                sda.TableMappings.Add("Table", "ProductionLines");
                sda.TableMappings.Add("Table1", "OrderItems");
                sda.TableMappings.Add("Table2", "OrderItemStates");
                sda.TableMappings.Add("Table3", "OrderItemStateOptions");
                sda.TableMappings.Add("Table4", "ProductAdditionalCosts");
                sda.TableMappings.Add("Table5", "ProductAdditionalCostsOptions");
                sda.TableMappings.Add("Table6", "ProductProperties");
                sda.TableMappings.Add("Table7", "ProductOptions");
                sda.TableMappings.Add("Table8", "OrderLogos");

                sda.Fill(ds);
                ret = ProcessProductionLineForExportDataSet(ds);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return ret;

        }

        /// <summary>
        /// Flattens the export DataSet. Production-line rows contribute an id list and dates. Each
        /// order-item row becomes one export entry, with its properties, additional costs and logos
        /// folded into text and its state rows attached. Related rows are found through OrderItemID
        /// filters on the child tables.
        /// </summary>
        public ProductionLineExport ProcessProductionLineForExportDataSet(DataSet ds)
        {
            ProductionLineExport ret = new ProductionLineExport()
            {
                ProductionLineIDs = "",
                Orders = new List<ProductionLineExportOrderItemDetails>()
            };

            foreach (DataRow dr in ds.Tables["ProductionLines"].Rows)
            {
                // The ids are joined with a comma and space, so rows 5 then 7 give "5, 7". The two
                // dates are overwritten on each pass, so the last row's dates win, and with no
                // rows they stay at their defaults.
                ret.ProductionLineIDs = ret.ProductionLineIDs + (ret.ProductionLineIDs != "" ? ", " : "") + dr["ProductionLineID"].ToString();
                ret.ProductionDate = (DateTime)dr["ProductionDate"];
                ret.DeliveryDate = (DateTime)dr["DeliveryDate"];
            }

            foreach (DataRow rowOrder in ds.Tables["OrderItems"].Rows)
            {
                string productProperties = "";
                // Produces text such as "Colour: Red; Size: M; ", with a trailing separator. For
                // each property, only the first matching option row is used, and First throws
                // InvalidOperationException when a property has no option row.
                DataRow[] productPropertyRows = ds.Tables["ProductProperties"].Select(string.Format("OrderItemID = {0}", (int)rowOrder["OrderItemID"]));
                for (int i = 0; i < productPropertyRows.Length; i++)
                {
                    DataRow rowProductProperty = productPropertyRows[i];

                    IEnumerable<DataRow> productOptionsRows = ds.Tables["ProductOptions"].Select()
                        .Where(x => x.Field<int>("OrderItemID") == (int)rowProductProperty["OrderItemID"]
                            && x.Field<int>("ProductPropertyID") == (int)rowProductProperty["ProductPropertyID"]);

                    productProperties += string.Format("{0}: {1}; ",
                                rowProductProperty["ProductPropertyName"].ToString(),
                                productOptionsRows.First()["ProductOptionName"].ToString());

                }

                // Each cost name is followed by "; ", so two costs give "Packing; Insurance; " and
                // no costs give an empty string.
                string AdditionalCosts = "";
                foreach (DataRow rowAdditionalCost in ds.Tables["ProductAdditionalCosts"].Select(string.Format("OrderItemID = {0}", (int)rowOrder["OrderItemID"])))
                {
                    AdditionalCosts = AdditionalCosts + rowAdditionalCost["ProductAdditionalCostName"].ToString() + "; ";
                }

                // Each logo contributes "Branding Method: …; Logo Position: …; Max Branding Area:
                // …" in the order the filter returns the rows.
                string BrandingOptions = "";
                foreach (DataRow rowLogo in ds.Tables["OrderLogos"].Select(string.Format("OrderItemID = {0}", (int)rowOrder["OrderItemID"])))
                {
                    BrandingOptions = BrandingOptions + string.Format("Branding Method: {0}; Logo Position: {1}; Max Branding Area: {2}",
                                rowLogo["PrintPriceDescription"].ToString(),
                                rowLogo["LogoPositionDescription"].ToString(),
                                rowLogo["LogoMaxAreaDescription"].ToString());

                }

                // Price and TransportationCost are unboxed to decimal? without a DBNull check, so
                // those columns must hold values. The four other cost columns map DBNull to null
                // before rounding. The order-item state and state-option rows are filtered to this
                // OrderItemID and handed to OrderItemStates.ProcessOrderItemDataRows.
                ret.Orders.Add(new ProductionLineExportOrderItemDetails()
                {
                    ProductionLineID = (int)rowOrder["ProductionLineID"],
                    ProductID = (int)rowOrder["ProductID"],
                    OrderItemID = (int)rowOrder["OrderItemID"],
                    OrderID = (int)rowOrder["OrderID"],
                    OrderIdManual = rowOrder["OrderIdManual"].ToString(),
                    CustomerID = (int)rowOrder["CustomerID"],

                    InvoiceRecipient = rowOrder["InvoiceRecipient"].ToString(),
                    InvoiceCompanyName = rowOrder["InvoiceCompanyName"].ToString(),
                    InvoiceCountryName = rowOrder["InvoiceCountryName"].ToString(),

                    DeliveryRecipient = rowOrder["DeliveryRecipient"].ToString(),
                    DeliveryCompanyName = rowOrder["DeliveryCompanyName"].ToString(),
                    DeliveryCountryName = rowOrder["DeliveryCountryName"].ToString(),

                    ProductIdManual = rowOrder["ProductIdManual"].ToString(),

                    Quantity = (int)rowOrder["Quantity"],
                    PaymentType = rowOrder["PaymentType"].ToString(),

                    Price = Utils.LinkRound((decimal?)rowOrder["Price"]),
                    CurrencyCode = rowOrder["CurrencyCode"].ToString(),

                    TransportationCost = Utils.LinkRound((decimal?)rowOrder["TransportationCost"]),
                    UpdatedTransportationCost = rowOrder["UpdatedTransportationCost"] == DBNull.Value
                        ? (decimal?)null
                        : Utils.LinkRound((decimal?)rowOrder["UpdatedTransportationCost"]),
                    AdditionalTransporationCost = rowOrder["AdditionalTransporationCost"] == DBNull.Value
                        ? (decimal?)null
                        : Utils.LinkRound((decimal?)rowOrder["AdditionalTransporationCost"]),
                    OrderItemCustomFee = rowOrder["OrderItemCustomFee"] == DBNull.Value
                        ? (decimal?)null
                        : Utils.LinkRound((decimal?)rowOrder["OrderItemCustomFee"]),
                    ShippingFee = rowOrder["ShippingFee"] == DBNull.Value
                        ? (decimal?)null
                        : Utils.LinkRound((decimal?)rowOrder["ShippingFee"]),
                    ProductProperties = productProperties,
                    AdditionalCosts = AdditionalCosts,
                    BrandingOptions = BrandingOptions,

                    OrderItemStates = new OrderItemStates().ProcessOrderItemDataRows(
                                ds.Tables["OrderItemStates"].Select()
                                    .Where(x => x.Field<int>("OrderItemID") == (int)rowOrder["OrderItemID"]),
                                ds.Tables["OrderItemStateOptions"].Select()
                                    .Where(x => x.Field<int>("OrderItemID") == (int)rowOrder["OrderItemID"])
                                )

                });
            }

            return ret;
        }


    }
}
