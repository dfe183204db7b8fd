/*
 * Wraps the SQL Server stored procedures that read, enter, exit, create and delete order item
 * states, and a few procedures that update single order item fields or return order and invoice
 * data. Each public method opens its own connection through OpenConnection, runs one stored
 * procedure and releases the connection in a finally block through CloseConnection, so no
 * connection or state carries over between calls. The read methods fill a DataSet whose result
 * sets are given fixed table names, and then ProcessDataSet turns those tables into OrderItemState
 * objects. ProcessDataSet attaches options, translated names and optional order counts, and can
 * append AltaPay payment statuses. The update methods report success as a bool, which is true when
 * the procedure reports at least one affected row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Models;
using Newtonsoft.Json;
using System.Linq;

namespace DataLayer
{
    /// <summary>
    /// Holds no fields, so an instance is only a handle for calling these methods, and the helpers
    /// below create fresh instances of it freely.
    /// </summary>
    public class OrderItemStates : BaseClass
    {
        /// <summary>
        /// Loads every order item state, scoped by role and by whichever of the customer, supplier,
        /// undersupplier and distributor IDs are given, and maps it through ProcessDataSet. Passing
        /// "all" as languageCode drops the language filter and attaches every translation to each
        /// state. When altaPayStates is true, the order counts, the AltaPay statuses and the extra
        /// search options are added as well.
        /// </summary>
        public List<OrderItemState> getAllOrderItemStates(string languageCode, string roleCode, bool altaPayStates, int? customerID, int? userSupplierID, int? userUndersupplierID, int? distributorUserID,bool isOrderbyname)
        {
            List<OrderItemState> res = new List<OrderItemState>();
            DataSet ds = new DataSet();
            bool translations = false;
            System.Data.SqlClient.SqlConnection conn = OpenConnection();

            try
            {
                System.Data.SqlClient.SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[getAllOrderItemStates]";

                // The value "all" is never sent to the procedure; the LanguageCode parameter is
                // left out instead, and the same value switches on full translations further down.
                if (languageCode != "all")
                    cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                
                cmd.Parameters.Add(new SqlParameter("RoleCode", roleCode));

                // Each nullable ID is added only when it has a value, so an absent ID is not sent
                // at all rather than sent as NULL.
                if (customerID.HasValue)
                    cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));

                if (userSupplierID.HasValue)
                    cmd.Parameters.Add(new SqlParameter("UserSupplierID", userSupplierID));

                if (userUndersupplierID.HasValue)
                    cmd.Parameters.Add(new SqlParameter("UserUndersupplierID", userUndersupplierID));

                if (distributorUserID.HasValue)
                    cmd.Parameters.Add(new SqlParameter("DistributorUserID", distributorUserID));
                // Unlike the filters above, the ordering flag is sent on every call, whether true
                // or false.
                cmd.Parameters.Add(new SqlParameter("IsFrontOrderbyname", isOrderbyname));
                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = cmd;
                // These mappings name the procedure's result sets by position, and ProcessDataSet
                // looks the tables up by these names. The procedure must return them in exactly
                // this order, or rows end up read from the wrong table.
                adapter.TableMappings.Add("Table", "OrderItemStates");
                adapter.TableMappings.Add("Table1", "Translations");
                adapter.TableMappings.Add("Table2", "OrderItemStatesOptions");
                adapter.TableMappings.Add("Table3", "AltaPayPaymentAuthorizationStatuses");
                adapter.TableMappings.Add("Table4", "AltaPayPaymentAuthorizationStatusesTranslations");
                adapter.TableMappings.Add("Table5", "AdditionalStatesForOrdersSearch");
                adapter.Fill(ds);

                if (languageCode == "all")
                    translations = true;

                // The languageCode is passed on even when it is "all", because ProcessDataSet also
                // uses it to pick the display name.
                res = ProcessDataSet(ds, languageCode, translations, altaPayStates);              

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The connection is closed whether the fill and mapping succeed or throw.
                CloseConnection(conn);
            }

            return res;
        }

        /// <summary>
        /// Loads the states recorded for one order item in the given role. Only three result sets
        /// are mapped, which is enough because this path passes false for both translations and
        /// altaPayStates, so the AltaPay and search tables are never read.
        /// </summary>
        public List<OrderItemState> getOrderItemStates(string languageCode, int orderItemId, string roleCode)
        {
            List<OrderItemState> res = new List<OrderItemState>();
            DataSet ds = new DataSet();
            System.Data.SqlClient.SqlConnection conn = OpenConnection();

            try
            {
                System.Data.SqlClient.SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[getOrderItemStates]";

                if (languageCode != "all")
                    cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));

                cmd.Parameters.Add(new SqlParameter("OrderItemId", orderItemId));
                cmd.Parameters.Add(new SqlParameter("RoleCode", roleCode));

                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = cmd;
                adapter.TableMappings.Add("Table", "OrderItemStates");
                adapter.TableMappings.Add("Table1", "Translations");
                adapter.TableMappings.Add("Table2", "OrderItemStatesOptions");
                adapter.Fill(ds);

                res = ProcessDataSet(ds, languageCode, false, false);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return res;
        }

        /// <summary>
        /// Builds one OrderItemState per row of the OrderItemStates table, in row order, and joins
        /// options and translations to each row by OrderItemStateID. When altaPayStates is set, it
        /// then appends one entry per AltaPay status and inserts the extra search options into
        /// three specific states. Rows from getOrderItemStates carry an OrderItemID column and take
        /// the first branch; the catalogue rows from getAllOrderItemStates do not.
        /// </summary>
        public List<OrderItemState> ProcessDataSet(DataSet ds, string languageCode, bool translations, bool altaPayStates)
        {
            List<OrderItemState> res = new List<OrderItemState>();

            foreach (DataRow r in ds.Tables["OrderItemStates"].Rows)
            {
                OrderItemState res_all = new OrderItemState();

                // The column's presence marks whether the rows describe states recorded on an
                // order item. Only those rows carry the item ID, properties and the start, update
                // and end times.
                if (((DataRow)r).Table.Columns.Contains("OrderItemID"))
                {
                    res_all = new OrderItemState();

                    res_all.OrderItemID = (int?)r["OrderItemID"];
                    res_all.OrderItemStateID = (int)r["OrderItemStateID"];
                    res_all.isAutomatic = (bool)r["isAutomatic"];
                    res_all.isDeleted = (bool)r["isDeleted"];
                    res_all.StateCode = r["StateCode"].ToString();
                    // Properties is stored as JSON text and is deserialized by Json.NET into an
                    // untyped object graph. A database NULL yields null rather than a parse
                    // attempt.
                    res_all.Properties = (r["Properties"] != System.DBNull.Value) ? JsonConvert.DeserializeObject(r["Properties"].ToString()) : null;
                    res_all.StartTime = (r["StartTime"] == System.DBNull.Value) ? (DateTime?)null : (DateTime)r["StartTime"];
                    res_all.UpdateTime = (r["UpdateTime"] == System.DBNull.Value) ? (DateTime?)null : (DateTime)r["UpdateTime"];
                    res_all.EndTime = (r["EndTime"] == System.DBNull.Value) ? (DateTime?)null : (DateTime)r["EndTime"];
                    // Options are matched to this state with a DataTable filter on its ID, and
                    // order counts are never shown in this branch.
                    res_all.Options = new OrderItemStates().ProcessOrderItemStatesDataRows(ds.Tables["OrderItemStatesOptions"].Select(string.Format("OrderItemStateID = {0}", (int)r["OrderItemStateID"])), false);
                }
                else
                {
                    res_all = new OrderItemState();

                    res_all.OrderItemStateID = (int)r["OrderItemStateID"];
                    res_all.isAutomatic = (bool)r["isAutomatic"];
                    res_all.isDeleted = (bool)r["isDeleted"];
                    res_all.StateCode = r["StateCode"].ToString();
                    // In the catalogue branch, the altaPayStates flag also decides whether each
                    // option name gets its order count appended.
                    res_all.Options = new OrderItemStates().ProcessOrderItemStatesDataRows(ds.Tables["OrderItemStatesOptions"].Select(string.Format("OrderItemStateID = {0}", (int)r["OrderItemStateID"])), altaPayStates);
                }

                if (translations)
                {
                    // Only translations whose ObjectID equals this state's ID are attached.
                    res_all.Translations = new Translations().ProcessDataRows(ds.Tables["Translations"].Select(string.Format("ObjectID = {0}", (int)r["OrderItemStateID"])));
                }

                // The display name comes from the translation row for this state, the requested
                // language and the OrderItemStateName property. When no row matches, indexing [0]
                // throws, the empty catch absorbs it, and StateName stays null.
                if (ds.Tables["Translations"].Rows.Count > 0)
                {
                    try
                    {
                        res_all.StateName = ds.Tables["Translations"].Select(string.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'OrderItemStateName'", (int)r["OrderItemStateID"], languageCode))[0]["PropertyValue"].ToString();
                    }
                    catch { }


                    // The order count is appended only when the NumOfOrders column exists,
                    // altaPayStates is on and the state has no options. For example, a state named
                    // "Shipped" with NumOfOrders 7 becomes "Shipped (7)".
                    if (((DataRow)r).Table.Columns.Contains("NumOfOrders") & altaPayStates & res_all.Options.Count==0)
                    {
                       res_all.StateName  = res_all.StateName + " ("+ r["NumOfOrders"].ToString() + ")";          
                    }
                }

                // For the search list, each of the three production and delivery states is turned
                // into a manual state with a single option. That option carries the full counted
                // name and the state's own ID, so the state can be picked as a filter next to the
                // "not" option inserted later.
                if (!((DataRow)r).Table.Columns.Contains("OrderItemID") & altaPayStates)
                {
                    if ((res_all.StateCode == "PRODUCTION_STARTED" || 
                        res_all.StateCode == "PRODUCTION_COMPLETED") ||
                        res_all.StateCode == "DELIVERY_NOTE_GENERATED")
                    {
                        res_all.isAutomatic = false;
                        res_all.Options = new List<OrderItemStateOption>();

                        res_all.Options.Add(new OrderItemStateOption()
                        {
                            StateOptionName = res_all.StateName, OrderItemStateID = res_all.OrderItemStateID
                        });

                        // This cuts the name just before the space and the opening parenthesis, so
                        // "Production started (4)" becomes "Production started" while the option
                        // keeps "Production started (4)". It needs a "(" to be present, which the
                        // count appended above supplies only when the state had no options.
                        res_all.StateName = (res_all.StateName).Substring(0,(res_all.StateName).IndexOf("(")-1);
                    }
                }


                res.Add(res_all);
            }

            // The AltaPay statuses and the additional search states are handled only after every
            // regular state has been added, because the insertions below look states up in res.
            if (altaPayStates)
            {
                OrderItemState res_all2 = new OrderItemState();

                foreach (DataRow r2 in ds.Tables["AltaPayPaymentAuthorizationStatuses"].Rows)
                {
                    res_all2 = new OrderItemState();

                    // Status IDs are shifted by 1000 in the shared list, so payment authorization
                    // status 3 appears as OrderItemStateID 1003.
                    res_all2.OrderItemStateID = (int)r2["PaymentAuthorizationStatusID"] + 1000;
                    res_all2.isAutomatic = false;
                    res_all2.isDeleted = false;
                    res_all2.StateCode = r2["Code"].ToString();

                    if (ds.Tables["AltaPayPaymentAuthorizationStatusesTranslations"].Rows.Count > 0)
                    {
                        try
                        {
                            // The name is built as "AltaPay ", then the translated status name,
                            // then the order count in parentheses. When no translation matches,
                            // the empty catch leaves StateName null, and the status is still
                            // added.
                            res_all2.StateName = "AltaPay " +  ds.Tables["AltaPayPaymentAuthorizationStatusesTranslations"].Select(string.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'PaymentAuthorizationStatusName'", (int)r2["PaymentAuthorizationStatusID"], languageCode))[0]["PropertyValue"].ToString() + " (" + r2["NumOfOrders"].ToString() + ")";
                        }
                        catch { }
                    }
                    

                    res.Add(res_all2);
                }

                OrderItemStateOption orderitemstateoption = new OrderItemStateOption();

                // Each additional row becomes an option named with its order count, for example
                // "Not started (12)". It is then placed at the front of the option list of its
                // matching positive state.
                foreach (DataRow r3 in ds.Tables["AdditionalStatesForOrdersSearch"].Rows)
                {
                    orderitemstateoption = new OrderItemStateOption();

                    orderitemstateoption.OrderItemStateID = ((int)r3["OrderItemStateID"]);
                    orderitemstateoption.StateOptionName = r3["StateName"].ToString() + " (" + r3["NumOfOrders"].ToString() + ")";

                    // If the matching state is not in res, Find returns null, the empty catch
                    // absorbs the resulting exception, and that option is dropped. Rows with any
                    // other StateCode are ignored.
                    try
                    {
                        if (r3["StateCode"].ToString() == "PRODUCTION_NOT_STARTED")
                        {
                            // Inserting at index 0 puts the "not started" choice ahead of the
                            // single option created for PRODUCTION_STARTED above.
                            res.Find(x => x.StateCode == "PRODUCTION_STARTED").Options.Insert(0, orderitemstateoption);
                        }
                        else if (r3["StateCode"].ToString() == "PRODUCTION_NOT_COMPLETED")
                        {
                            res.Find(x => x.StateCode == "PRODUCTION_COMPLETED").Options.Insert(0, orderitemstateoption);
                        }
                        else if (r3["StateCode"].ToString() == "DELIVERY_NOTE_NOT_GENERATED")
                        {
                            res.Find(x => x.StateCode == "DELIVERY_NOTE_GENERATED").Options.Insert(0, orderitemstateoption);
                        }
                    }
                    catch { }
                }
            }

            return res;
        }

        /// <summary>
        /// Maps option rows to OrderItemStateOption objects in the order given; an empty sequence
        /// yields an empty list. An order count is appended to the name only when the caller asks
        /// for it and the row's table has a NumOfOrders column.
        /// </summary>
        public List<OrderItemStateOption> ProcessOrderItemStatesDataRows(IEnumerable<DataRow> rowsOrderItemStateOptions, bool showNumberOfOrders)
        {
            List<OrderItemStateOption> res = new List<OrderItemStateOption>();

            foreach (var r in rowsOrderItemStateOptions)
            {
                OrderItemStateOption res_all = new OrderItemStateOption()
                {
                    OrderItemStateID = (int)r["OrderItemStateID"],
                    OrderItemStateOptionID = (int)r["OrderItemStateOptionID"],
                    isDeleted = (bool)r["isDeleted"],
                    StateOptionCode = r["StateOptionCode"].ToString(),
                    StateOptionName = r["StateOptionName"].ToString()
                };

                // Both operands of & are always evaluated; the result is the same as with && here,
                // because neither side has side effects.
                if (((DataRow)r).Table.Columns.Contains("NumOfOrders") & showNumberOfOrders)
                {
                        res_all.StateOptionName = res_all.StateOptionName + " (" + r["NumOfOrders"].ToString() + ")";
                }

                res.Add(res_all);
            }

            return res;
        }

        /// <summary>
        /// Maps state rows together with their options, which are matched by OrderItemStateID using
        /// Field&lt;int&gt;. Unlike ProcessDataSet, the name is read straight from the row's
        /// StateName column and no translation lookup happens. Options never get order counts.
        /// </summary>
        public List<OrderItemState> ProcessOrderItemDataRows(IEnumerable<DataRow> rowsOrderItemStates, IEnumerable<DataRow> rowsOrderItemStateOptions)
        {
            List<OrderItemState> res = new List<OrderItemState>();

            foreach (var dr in rowsOrderItemStates)
            {
                OrderItemState res_all = new OrderItemState()
                {
                    OrderItemID = (int?)dr["OrderItemID"],
                    OrderItemStateID = (int)dr["OrderItemStateID"],
                    isAutomatic = (bool)dr["isAutomatic"],
                    isDeleted = (bool)dr["isDeleted"],
                    StateName = dr["StateName"].ToString(),
                    StateCode = dr["StateCode"].ToString(),
                    Properties = (dr["Properties"] != System.DBNull.Value) ? JsonConvert.DeserializeObject(dr["Properties"].ToString()) : null,
                    StartTime = (dr["StartTime"] == System.DBNull.Value) ? (DateTime?)null : (DateTime)dr["StartTime"],
                    UpdateTime = (dr["UpdateTime"] == System.DBNull.Value) ? (DateTime?)null : (DateTime)dr["UpdateTime"],
                    EndTime = (dr["EndTime"] == System.DBNull.Value) ? (DateTime?)null : (DateTime)dr["EndTime"],
                    Options = new OrderItemStates().ProcessOrderItemStatesDataRows(rowsOrderItemStateOptions.Where(x => x.Field<int>("OrderItemStateID") == (int)dr["OrderItemStateID"]), false)
                };

                res.Add(res_all);
            }

            return res;
        }

        /// <summary>
        /// Maps UPS shipment rows. The tracking ID is required, and each text column becomes null
        /// when the database value is NULL.
        /// </summary>
        public List<UPSShipment> ProcessUPSShipmentDataRows(IEnumerable<DataRow> rowsUPSShipment)
        {
            List<UPSShipment> res = new List<UPSShipment>();

            foreach (var dr in rowsUPSShipment)
            {

                UPSShipment res_all = new UPSShipment()
                {
                    UPSShipmentTrackingID = (int)dr["UPSShipmentTrackingID"],
                    GraphicImage = (dr["GraphicImage"] != System.DBNull.Value) ? dr["GraphicImage"].ToString() : null,
                    OrderNumber = (dr["OrderNumber"] != System.DBNull.Value) ?  dr["OrderNumber"].ToString() : null,
                    SuborderNumber = (dr["SuborderNumber"] != System.DBNull.Value) ? dr["SuborderNumber"].ToString() : null
                };

                res.Add(res_all);
            }

            return res;
        }

        /// <summary>
        /// Records that an order item entered a state, passing the properties as JSON together with
        /// the option code read from properties.StateOptionCode. The procedure returns order rows.
        /// When fixBudgets is true, the user budget of every order in those rows is recomputed from
        /// its current amount.
        /// </summary>
        public void enterOrderItemState(int orderItemId, int orderItemStateId, dynamic properties,bool fixBudgets=false)
        {
            System.Data.DataSet ds = new System.Data.DataSet();
            System.Data.SqlClient.SqlConnection conn = OpenConnection();

            try
            {
                System.Data.SqlClient.SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[enterOrderItemState]";
                cmd.Parameters.Add(new SqlParameter("OrderItemID", orderItemId));
                cmd.Parameters.Add(new SqlParameter("OrderItemStateID", orderItemStateId));
                // Null members are left out of the stored JSON, so an unset field is absent rather
                // than written as null.
                cmd.Parameters.Add(new SqlParameter("Properties", JsonConvert.SerializeObject(properties, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore })));
                // properties is dynamic, so StateOptionCode is resolved at run time and must exist
                // on the passed object and be convertible to string.
                cmd.Parameters.Add(new SqlParameter("OrderItemStateOptionCode", (string)properties.StateOptionCode));

                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = cmd;
                adapter.TableMappings.Add("Table", "Orders");

                adapter.Fill(ds);

                // The budget step runs only after the procedure has completed and only when it
                // returned at least one row.
                if (fixBudgets) //Inject fix for stuck budgets
                {
                    if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        List<int> orderIDs = new List<int>();
                        // Rows with a NULL OrderID are skipped. A repeated OrderID is kept once
                        // per row and is processed once for each occurrence.
                        foreach (DataRow r in ds.Tables["Orders"].Rows)
                        {
                            if (((DataRow)r)["OrderID"] != System.DBNull.Value)
                                orderIDs.Add((int)r["OrderID"]);
                        }
                        if (orderIDs.Count > 0)
                        {
                            decimal? orderTotalPrice = null;
                            foreach (int orderID in orderIDs)
                            {
                                // Each order is reloaded with language "en", and orders that come
                                // back null are skipped.
                                Models.Order order = new Orders().getOrder(orderID, "en");
                                if (order != null)
                                {
                                    orderTotalPrice = order.OrderCurrentAmountWithVATWithoutRejectedItems;
                                    // The budget is set from the order's current amount including
                                    // VAT, which excludes rejected items.
                                    new UserBudgets().FixUserBudget(orderID, (decimal)orderTotalPrice);
                                }
                            }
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
        }


        /// <summary>
        /// Records that an order item left a state. The properties are serialized with default
        /// settings, so null members are written as JSON nulls, unlike in enterOrderItemState.
        /// </summary>
        public void exitOrderItemState(int orderItemId, int orderItemStateId, dynamic properties)
        {
            System.Data.SqlClient.SqlConnection conn = OpenConnection();

            try
            {
                System.Data.SqlClient.SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[exitOrderItemState]";
                cmd.Parameters.Add(new SqlParameter("OrderItemID", orderItemId));
                cmd.Parameters.Add(new SqlParameter("OrderItemStateID", orderItemStateId));
                cmd.Parameters.Add(new SqlParameter("Properties", JsonConvert.SerializeObject(properties)));
                
                cmd.ExecuteNonQuery();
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

        /// <summary>
        /// Creates a state definition together with optional translations and returns a message
        /// string. null input returns null without touching the database. Return value 0 gives a
        /// success text that includes the new ID, 2 gives "Error", and any other code gives an
        /// empty string.
        /// </summary>
        public string createOrderItemState(OrderItemState orderItemState)
        {
            string ret = string.Empty;
            if (orderItemState == null)
            {
                return null;
            }

            int retVal;
            int? OrderItemStateID = null;

            System.Data.SqlClient.SqlConnection conn = OpenConnection();

            try
            {
                System.Data.SqlClient.SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CreateOrderItemStates]";
                cmd.Parameters.Add(new SqlParameter("isAutomatic", orderItemState.isAutomatic));
                cmd.Parameters.Add(new SqlParameter("StateCode", orderItemState.StateCode));

                if (orderItemState.Translations != null)
                {
                    // The column order here must match the values added per row below and the
                    // table type the procedure expects.
                    var dt = new System.Data.DataTable("Translations");
                    dt.Columns.Add("TranslationID");
                    dt.Columns.Add("LanguageID");
                    dt.Columns.Add("LanguageCode");
                    dt.Columns.Add("ObjectID");
                    dt.Columns.Add("ObjectType");
                    dt.Columns.Add("PropertyName");
                    dt.Columns.Add("PropertyValue");
                    dt.Columns.Add("ParentUID");
                    dt.Columns.Add("Action");

                    foreach (var translation in orderItemState.Translations)
                    {
                        // ObjectID is left null because the new state's ID does not exist yet.
                        // Each row is tagged with the object type "OrderItemStates" and the action
                        // "insert".
                        dt.Rows.Add(null, translation.LanguageID, translation.LanguageCode, null, "OrderItemStates", translation.PropertyName, Utils.EmptyString2DBNull(translation.PropertyValue), null, "insert");
                    }

                    var pTranslations = cmd.Parameters.AddWithValue("TranslationsTableParameter", dt);
                    // Structured marks the DataTable as a table-valued parameter; without it the
                    // table cannot be sent.
                    pTranslations.SqlDbType = SqlDbType.Structured;
                }


                // The new state's ID comes back through this output parameter. It is read after
                // execution and mapped to null when the procedure sets none.
                SqlParameter outputIdParam = cmd.Parameters.Add(new SqlParameter("OrderItemStateID", System.Data.SqlDbType.Int));
                outputIdParam.Direction = ParameterDirection.Output;

                // The procedure's RETURN code is captured separately and is what chooses the
                // message below.
                SqlParameter returnValue = cmd.Parameters.Add("@ReturnVal", System.Data.SqlDbType.Int);
                returnValue.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();


                OrderItemStateID = (Convert.IsDBNull(outputIdParam.Value)) ? (int?)null : (int?)outputIdParam.Value;
                retVal = (int)returnValue.Value;


            }
            catch (Exception ex)
            {
                ret = ex.Message;
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            if (retVal == 0)
            {
                ret = "OrderItemState successfully created (OrderItemStateID = " + OrderItemStateID.ToString() + ")";
            }
            else if (retVal == 2)
            {
                ret = "Error";
            }

            return ret;
        }

        /// <summary>
        /// Looks up a state's ID from its code. The procedure's RETURN value carries the ID, and 0
        /// is mapped to null, so an unknown code yields null.
        /// </summary>
        public int? getOrderItemStateIDByStateCode(string stateCode)
        {
            int? ret = null;
            System.Data.SqlClient.SqlConnection conn = OpenConnection();

            try
            {
                System.Data.SqlClient.SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetOrderItemStateIDByStateCode]";
                cmd.Parameters.Add(new SqlParameter("StateCode", stateCode));
                SqlParameter returnValue = cmd.Parameters.Add("@ReturnVal", System.Data.SqlDbType.Int);
                returnValue.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                ret = ((int)returnValue.Value != 0) ? (int?)returnValue.Value : null;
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
        /// Returns the raw DataSet with the item details and invoice details of one suborder, named
        /// OrderDetails and InvoiceDetails, without mapping them to objects.
        /// </summary>
        public DataSet getOrderItemsBySubOrderID(int subOrderID)
        {
            DataSet ds = new DataSet();
            System.Data.SqlClient.SqlConnection conn = OpenConnection();
                       
            try
            {
                System.Data.SqlClient.SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetOrderItemsBySuborderID]";
                cmd.Parameters.Add(new SqlParameter("SubOrderID", subOrderID));

                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = cmd;
                adapter.TableMappings.Add("Table", "OrderDetails");
                adapter.TableMappings.Add("Table1", "InvoiceDetails");
                adapter.Fill(ds);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return ds;
        }

        /// <summary>
        /// Returns the same two named tables for a whole order. InvoiceType is sent only when it is
        /// not null; otherwise the parameter is left out entirely.
        /// </summary>
        public DataSet getOrderDetailsforInvoice(int orderID, string InvoiceType = null)
        {
            DataSet ds = new DataSet();
            System.Data.SqlClient.SqlConnection conn = OpenConnection();

            try
            {
                System.Data.SqlClient.SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetOrderDetailsforInvoice]";
                cmd.Parameters.Add(new SqlParameter("OrderID", orderID));
                if (InvoiceType != null)
                    cmd.Parameters.Add(new SqlParameter("InvoiceType", InvoiceType));

                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = cmd;
                adapter.TableMappings.Add("Table", "OrderDetails");
                adapter.TableMappings.Add("Table1", "InvoiceDetails");
                adapter.Fill(ds);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return ds;
        }

        /// <summary>
        /// Removes the state with the given code from the order item; nothing is returned to show
        /// whether a row was affected.
        /// </summary>
        public void deleteOrderItemState(int orderItemId, string stateCode)
        {
            System.Data.SqlClient.SqlConnection conn = OpenConnection();

            try
            {
                System.Data.SqlClient.SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteOrderItemState]";
                cmd.Parameters.Add(new SqlParameter("OrderItemID", orderItemId));
                cmd.Parameters.Add(new SqlParameter("StateCode", stateCode));

                cmd.ExecuteNonQuery();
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




        /// <summary>
        /// Sets the shipping company and tracking number of one order item and reports whether any
        /// row changed.
        /// </summary>
        public bool UpdateTrackingNumberandCompany(TrackingNumberStatus tracking)
        {

            bool result = false;
            int retVal = 0;
            System.Data.SqlClient.SqlConnection conn = OpenConnection();

            try
            {
                System.Data.SqlClient.SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateTrackingNumberandCompany]";
                cmd.Parameters.Add(new SqlParameter("OrderItemID", tracking.OrderItemID));
                cmd.Parameters.Add(new SqlParameter("ShippingCompany", tracking.ShippingCompany));
                cmd.Parameters.Add(new SqlParameter("TrackingNumber", tracking.TrackingNumber));

                // ExecuteNonQuery returns the affected row count. When the procedure suppresses
                // row counts, it returns -1, which this maps to false, the same as zero rows.
                retVal = cmd.ExecuteNonQuery();
                if (retVal >= 1)
                {
                    result = true;

                }
                else
                {
                    result = false;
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
            return result;


        }
        /// <summary>
        /// Updates the shipment invoice details of one order item; the IsShipmentInvoice parameter
        /// is sent only when it has a value.
        /// </summary>
        public bool UpdateShipmentInvoice(ShipmentInvoice shipment)
        {

            bool result = false;
            int retVal = 0;
            System.Data.SqlClient.SqlConnection conn = OpenConnection();

            try
            {
                System.Data.SqlClient.SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateShipmentInvoice]";
                cmd.Parameters.Add(new SqlParameter("OrderItemID", shipment.OrderItemID));

                if (shipment.IsShipmentInvoice.HasValue)
                    cmd.Parameters.Add(new SqlParameter("IsShipmentInvoice", shipment.IsShipmentInvoice));
                

                retVal = cmd.ExecuteNonQuery();
                if (retVal >= 1)
                {
                    result = true;

                }
                else
                {
                    result = false;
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
            return result;


        }
        /// <summary>
        /// Sets an order item's custom fee. A null argument leaves the parameter's Value null,
        /// which ADO.NET sends as DEFAULT rather than as SQL NULL.
        /// </summary>
        public bool UpdateOrderItemCustomFee(int? OrderItemID, decimal? OrderitemCustomFee)
        {

            bool result = false;
            int retVal = 0;
            System.Data.SqlClient.SqlConnection conn = OpenConnection();

            try
            {
                System.Data.SqlClient.SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateOrderItemCustomFee]";
                cmd.Parameters.Add(new SqlParameter("OrderItemID", OrderItemID));
                cmd.Parameters.Add(new SqlParameter("OrderitemCustomFee", OrderitemCustomFee));

                retVal = cmd.ExecuteNonQuery();
                if (retVal >= 1)
                {
                    result = true;

                }
                else
                {
                    result = false;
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
            return result;


        }



        /// <summary>
        /// Sets an order item's shipping fee and reports whether at least one row was affected;
        /// null arguments are passed through the same way as in UpdateOrderItemCustomFee.
        /// </summary>
        public bool UpdateOrderItemShippingFee(int? OrderItemID, decimal? OrderitemShippingFee)
        {

            bool result = false;
            int retVal = 0;
            System.Data.SqlClient.SqlConnection conn = OpenConnection();

            try
            {
                System.Data.SqlClient.SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateOrderItemShippingFee]";
                cmd.Parameters.Add(new SqlParameter("OrderItemID", OrderItemID));
                cmd.Parameters.Add(new SqlParameter("OrderitemShippingFee", OrderitemShippingFee));

                retVal = cmd.ExecuteNonQuery();
                if (retVal >= 1)
                {
                    result = true;

                }
                else
                {
                    result = false;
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
            return result;


        }

        /// <summary>
        /// Sets an order item's estimated arrival date and returns true when the procedure reports
        /// at least one affected row.
        /// </summary>
        public bool UpdateOrderItemArrivalDate(int? OrderItemID, DateTime? EstimatedArrivalDate)
        {

            bool result = false;
            int retVal = 0;
            System.Data.SqlClient.SqlConnection conn = OpenConnection();

            try
            {
                System.Data.SqlClient.SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateOrderItemArrivalDate]";
                cmd.Parameters.Add(new SqlParameter("OrderItemID", OrderItemID));
                cmd.Parameters.Add(new SqlParameter("EstimatedArrivalDate", EstimatedArrivalDate));

                retVal = cmd.ExecuteNonQuery();
                if (retVal >= 1)
                {
                    result = true;

                }
                else
                {
                    result = false;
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
            return result;


        }
        /// <summary>
        /// Runs the payment status update for a whole order by its ID and returns true when at
        /// least one row is reported as affected.
        /// </summary>
        public bool UpdateCreditCardPaypalPaymentStatus(int orderID)
        {
            bool result = false;
            int retVal = 0;
            System.Data.SqlClient.SqlConnection conn = OpenConnection();

            try
            {
                System.Data.SqlClient.SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateCreditCardPaypalPaymentStatus]";
                cmd.Parameters.Add(new SqlParameter("OrderID", orderID));
                
                retVal = cmd.ExecuteNonQuery();
                if (retVal >= 1)
                {
                    result = true;

                }
                else
                {
                    result = false;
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
            return result;


        }


    }
}
