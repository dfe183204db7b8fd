/*
 * Wraps SQL Server stored procedures to read, create, update and delete logistics vendors and
 * their warehouses, returning model objects to callers. Every public database method follows the
 * same pattern: open a connection from the base class, build a stored-procedure command, add
 * parameters, run it, and close the connection in a finally block. Reads fill a DataSet through a
 * SqlDataAdapter and hand it to one of the two row-mapping methods, which rely on the result table
 * being renamed first. Writes report their outcome either through an output ID parameter (create)
 * or through the procedure's integer return code (update, delete).
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace DataLayer
{
    /// <summary>
    /// Holds no state of its own; each call opens and closes its own connection through the
    /// inherited OpenConnection and CloseConnection, so calls do not share a connection or
    /// transaction.
    /// </summary>
    public class Warehouses : BaseClass
    {
        public Warehouses() { }

        /// <summary>
        /// Lists vendors, optionally filtered by customer and paged. A null argument is simply not
        /// sent, so the procedure falls back to its own default for that parameter.
        /// </summary>
        public List<Models.LogisticsVendor> GetLogisticsVendors(int? customerID, int? pageSize, int? pageIndex)
        {
            List<Models.LogisticsVendor> logisticsVendors = new List<Models.LogisticsVendor>();
            DataSet ds = new DataSet();
            // The connection is opened before the try block, so a failure to open propagates
            // directly and the finally block never runs with an unopened connection.
            SqlConnection Connection = OpenConnection();
            try
            {
                SqlCommand Command = Connection.CreateCommand();
                Command.CommandType = CommandType.StoredProcedure;
                Command.CommandText = "[dbo].[GetLogisticsVendors]";

                // Each filter is added only when it has a value. For example,
                // GetLogisticsVendors(7, null, null) sends CustomerID=7 alone, with no paging
                // parameters.
                if (customerID != null) Command.Parameters.Add(new SqlParameter("CustomerID", customerID));
                if (pageSize != null) Command.Parameters.Add(new SqlParameter("PageSize", pageSize));
                if (pageIndex != null) Command.Parameters.Add(new SqlParameter("PageIndex", pageIndex));

                SqlDataAdapter sda = new SqlDataAdapter();
                sda.SelectCommand = Command;
                // Fill names the first result set "Table" by default. This mapping renames it so
                // ProcessLogisticsVendorDataSet can find ds.Tables["LogisticsVendors"]; without it
                // that lookup returns null and the foreach throws.
                sda.TableMappings.Add("Table", "LogisticsVendors");
                sda.Fill(ds);
                logisticsVendors = ProcessLogisticsVendorDataSet(ds);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                CloseConnection(Connection);
            }
            return logisticsVendors;
        }

        /// <summary>
        /// Calls the same list procedure as GetLogisticsVendors, but passes only LogisticsVendorID,
        /// and keeps just the first mapped row.
        /// </summary>
        public Models.LogisticsVendor GetLogisticsVendor(int logisticsVendorID)
        {
            Models.LogisticsVendor logisticsVendor = null;
            DataSet ds = new DataSet();
            SqlConnection Connection = OpenConnection();
            try
            {
                SqlCommand Command = Connection.CreateCommand();
                Command.CommandType = CommandType.StoredProcedure;
                Command.CommandText = "[dbo].[GetLogisticsVendors]";

                Command.Parameters.Add(new SqlParameter("LogisticsVendorID", logisticsVendorID));

                SqlDataAdapter sda = new SqlDataAdapter();
                sda.SelectCommand = Command;
                sda.TableMappings.Add("Table", "LogisticsVendors");
                sda.Fill(ds);
                List<Models.LogisticsVendor> logisticsVendors = ProcessLogisticsVendorDataSet(ds);
                // If no row matches the ID, the method returns null instead of throwing. If
                // several rows come back, all but the first are ignored.
                if (logisticsVendors.Count > 0) logisticsVendor = logisticsVendors.First();
                else logisticsVendor = null;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                CloseConnection(Connection);
            }
            return logisticsVendor;
        }

        /// <summary>
        /// Turns each row of the "LogisticsVendors" table into a model in row order. The caller
        /// must have mapped the adapter's table to that name, and an empty table yields an empty
        /// list.
        /// </summary>
        public List<Models.LogisticsVendor> ProcessLogisticsVendorDataSet(DataSet ds)
        {
            List<Models.LogisticsVendor> ret = new List<Models.LogisticsVendor>();
            foreach (DataRow dr in ds.Tables["LogisticsVendors"].Rows)
            {
                // LogisticsVendorID and IsEditable are cast straight to int, so those columns must
                // be non-null integers. Text columns that are DBNull become empty strings through
                // ToString. The handling fields, however, keep DBNull as null. A row with
                // IsEditable 1 and TotalItemsCount DBNull maps to IsEditable true and
                // TotalItemsCount 0.
                Models.LogisticsVendor item = new Models.LogisticsVendor()
                {
                    LogisticsVendorID = (int)dr["LogisticsVendorID"],
                    Name = dr["Name"].ToString(),
                    Address = dr["Address"].ToString(),
                    City = dr["City"].ToString(),
                    PostalCode = dr["PostalCode"].ToString(),
                    Country = dr["Country"].ToString(),
                    ContactPerson = dr["ContactPerson"].ToString(),
                    Email = dr["Email"].ToString(),
                    PhoneNumber = dr["PhoneNumber"].ToString(),
                    HandlingPricePerOrderItem = (dr["HandlingPricePerOrderItem"] == DBNull.Value) ? null : (decimal?)dr["HandlingPricePerOrderItem"],
                    MinimumHandlingPricePerSuborder = (dr["MinimumHandlingPricePerSuborder"] == DBNull.Value) ? null : (decimal?)dr["MinimumHandlingPricePerSuborder"],
                    HandlingCurrencyID = (dr["HandlingCurrencyID"] == DBNull.Value) ? null : (int?)dr["HandlingCurrencyID"],
                    HandlingCurrencyCode = (dr["HandlingCurrencyCode"] == DBNull.Value) ? null : dr["HandlingCurrencyCode"].ToString(),
                    IsEditable = ((int) dr["IsEditable"])==1,
                    TotalItemsCount = (dr["TotalItemsCount"]!=DBNull.Value) ? (int) dr["TotalItemsCount"] : 0

                };
                ret.Add(item);
            }
            return ret;
        }

        /// <summary>
        /// Inserts a vendor and returns its new ID. It returns null without touching the database
        /// when lv is null, and also returns null when the procedure leaves the output ID as NULL.
        /// </summary>
        public int? CreateLogisticsVendor(Models.LogisticsVendor lv)
        {
            if (lv == null) return null;

            int? logisticsVendorID = null;
            SqlConnection Connection = OpenConnection();
            try
            {
                SqlCommand Command = Connection.CreateCommand();
                Command.CommandType = CommandType.StoredProcedure;
                Command.CommandText = "[dbo].[CreateLogisticsVendor]";

                Command.Parameters.Add(new SqlParameter("Name", lv.Name));
                // The optional text fields go through Utils.EmptyString2DBNull before being sent,
                // while Name is passed as is.
                Command.Parameters.Add(new SqlParameter("Address", Utils.EmptyString2DBNull(lv.Address)));
                Command.Parameters.Add(new SqlParameter("City", Utils.EmptyString2DBNull(lv.City)));
                Command.Parameters.Add(new SqlParameter("PostalCode", Utils.EmptyString2DBNull(lv.PostalCode)));
                Command.Parameters.Add(new SqlParameter("Country", Utils.EmptyString2DBNull(lv.Country)));
                Command.Parameters.Add(new SqlParameter("ContactPerson", Utils.EmptyString2DBNull(lv.ContactPerson)));
                Command.Parameters.Add(new SqlParameter("Email", Utils.EmptyString2DBNull(lv.Email)));
                Command.Parameters.Add(new SqlParameter("PhoneNumber", Utils.EmptyString2DBNull(lv.PhoneNumber)));

                Command.Parameters.Add(new SqlParameter("CustomerID", lv.CustomerID));
                // These nullable values are boxed as they are. When one is null, the parameter
                // carries a null reference rather than DBNull.Value, so SQL Server sees it as not
                // supplied and uses the procedure's default or rejects the call.
                Command.Parameters.Add(new SqlParameter("HandlingPricePerOrderItem", lv.HandlingPricePerOrderItem));
                Command.Parameters.Add(new SqlParameter("MinimumHandlingPricePerSuborder", lv.MinimumHandlingPricePerSuborder));
                Command.Parameters.Add(new SqlParameter("HandlingCurrencyID", lv.HandlingCurrencyID));

                // The parameter is typed explicitly as Int because it carries no value going in;
                // the procedure writes the new vendor's key into it.
                SqlParameter createdLogisticsVendorID = Command.Parameters.Add(new SqlParameter("LogisticsVendorID", SqlDbType.Int));
                createdLogisticsVendorID.Direction = ParameterDirection.Output;

                Command.ExecuteNonQuery();

                // The output value can only be read after ExecuteNonQuery returns.
                // Convert.IsDBNull catches the case where the procedure did not assign it.
                logisticsVendorID = (Convert.IsDBNull(createdLogisticsVendorID.Value)) ? (int?)null : (int)createdLogisticsVendorID.Value;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                CloseConnection(Connection);
            }
            return logisticsVendorID;
        }

        /// <summary>
        /// Updates the vendor identified by the logisticsVendorID argument; lv.LogisticsVendorID is
        /// not used. It returns false for a null lv without a database call, and otherwise reports
        /// whether the procedure's return code was 0.
        /// </summary>
        public bool UpdateLogisticsVendor(Models.LogisticsVendor lv, int logisticsVendorID)
        {
            if (lv == null) return false;

            int retval = 0;
            SqlConnection Connection = OpenConnection();
            try
            {
                SqlCommand Command = Connection.CreateCommand();
                Command.CommandType = CommandType.StoredProcedure;
                Command.CommandText = "[dbo].[UpdateLogisticsVendor]";

                Command.Parameters.Add(new SqlParameter("LogisticsVendorID", logisticsVendorID));                
                Command.Parameters.Add(new SqlParameter("Name", lv.Name));
                Command.Parameters.Add(new SqlParameter("Address", Utils.EmptyString2DBNull(lv.Address)));
                Command.Parameters.Add(new SqlParameter("City", Utils.EmptyString2DBNull(lv.City)));
                Command.Parameters.Add(new SqlParameter("PostalCode", Utils.EmptyString2DBNull(lv.PostalCode)));
                Command.Parameters.Add(new SqlParameter("Country", Utils.EmptyString2DBNull(lv.Country)));
                Command.Parameters.Add(new SqlParameter("ContactPerson", Utils.EmptyString2DBNull(lv.ContactPerson)));
                Command.Parameters.Add(new SqlParameter("Email", Utils.EmptyString2DBNull(lv.Email)));
                Command.Parameters.Add(new SqlParameter("PhoneNumber", Utils.EmptyString2DBNull(lv.PhoneNumber)));

                Command.Parameters.Add(new SqlParameter("HandlingPricePerOrderItem", lv.HandlingPricePerOrderItem));
                Command.Parameters.Add(new SqlParameter("MinimumHandlingPricePerSuborder", lv.MinimumHandlingPricePerSuborder));
                Command.Parameters.Add(new SqlParameter("HandlingCurrencyID", lv.HandlingCurrencyID));
                
                // With ParameterDirection.ReturnValue this parameter receives the integer from the
                // procedure's RETURN statement, whatever the parameter is named.
                SqlParameter ReturnVal = Command.Parameters.Add("@ReturnVal", SqlDbType.Int);
                ReturnVal.Direction = ParameterDirection.ReturnValue;

                Command.ExecuteNonQuery();

                retval = (int)ReturnVal.Value;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                CloseConnection(Connection);
            }
            // Only a return code of 0 counts as success here, unlike the delete methods, which
            // require 1.
            return (retval == 0);
        }

        /// <summary>
        /// Deletes one vendor by ID and reports success only when the procedure returns exactly 1.
        /// Any other code, such as 0, gives false rather than an exception.
        /// </summary>
        public bool DeleteLogisticsVendor(int logisticsVendorID)
        {
            int retval = 0;
            SqlConnection Connection = OpenConnection();
            try
            {
                SqlCommand Command = Connection.CreateCommand();
                Command.CommandType = CommandType.StoredProcedure;
                Command.CommandText = "[dbo].[DeleteLogisticsVendor]";

                Command.Parameters.Add(new SqlParameter("LogisticsVendorID", logisticsVendorID));

                SqlParameter ReturnVal = Command.Parameters.Add("@ReturnVal", SqlDbType.Int);
                ReturnVal.Direction = ParameterDirection.ReturnValue;

                Command.ExecuteNonQuery();

                retval = (int)ReturnVal.Value;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                CloseConnection(Connection);
            }
            // Delete success is return code 1, not 0 as in the update methods. A caller changing
            // either procedure must keep the two conventions apart.
            return (retval == 1);
        }

        /// <summary>
        /// Lists warehouses with optional vendor, customer and paging filters; null filters are
        /// omitted. For example, GetWarehouses(null, 5, 20, 0, false) sends CustomerID=5,
        /// PageSize=20, PageIndex=0 and ReturnAllWarehouses=0.
        /// </summary>
        public List<Models.Warehouse> GetWarehouses(int? logisticsVendorID, int? customerID, int? pageSize, int? pageIndex, bool returnAllWarehouses)
        {
            List<Models.Warehouse> warehouses = new List<Models.Warehouse>();
            DataSet ds = new DataSet();
            SqlConnection Connection = OpenConnection();
            try
            {
                SqlCommand Command = Connection.CreateCommand();
                Command.CommandType = CommandType.StoredProcedure;
                Command.CommandText = "[dbo].[GetWarehouses]";

                if (logisticsVendorID != null) Command.Parameters.Add(new SqlParameter("LogisticsVendorID", logisticsVendorID));
                if (customerID != null) Command.Parameters.Add(new SqlParameter("CustomerID", customerID));
                if (pageSize != null) Command.Parameters.Add(new SqlParameter("PageSize", pageSize));
                if (pageIndex != null) Command.Parameters.Add(new SqlParameter("PageIndex", pageIndex));

                // Unlike the nullable filters, this flag is always sent, converted from bool to 1
                // or 0.
                Command.Parameters.Add(new SqlParameter("ReturnAllWarehouses", returnAllWarehouses?1:0));

                SqlDataAdapter sda = new SqlDataAdapter();
                sda.SelectCommand = Command;
                // Renames the default "Table" result so ProcessDataSet can look up
                // ds.Tables["Warehouses"].
                sda.TableMappings.Add("Table", "Warehouses");
                sda.Fill(ds);
                warehouses = ProcessDataSet(ds);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                CloseConnection(Connection);
            }
            return warehouses;
        }

        /// <summary>
        /// Reuses the warehouse list procedure with only WarehouseID set. It returns the first
        /// mapped row, or null when nothing matches.
        /// </summary>
        public Models.Warehouse GetWarehouse(int warehouseID)
        {
            Models.Warehouse warehouse = null;
            DataSet ds = new DataSet();
            SqlConnection Connection = OpenConnection();
            try
            {
                SqlCommand Command = Connection.CreateCommand();
                Command.CommandType = CommandType.StoredProcedure;
                Command.CommandText = "[dbo].[GetWarehouses]";

                Command.Parameters.Add(new SqlParameter("WarehouseID", warehouseID));

                SqlDataAdapter sda = new SqlDataAdapter();
                sda.SelectCommand = Command;
                sda.TableMappings.Add("Table", "Warehouses");
                sda.Fill(ds);
                List<Models.Warehouse> warehouses = ProcessDataSet(ds);
                if (warehouses.Count > 0) warehouse = warehouses.First();
                else warehouse = null;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                CloseConnection(Connection);
            }
            return warehouse;
        }

        /// <summary>
        /// Maps each row of the "Warehouses" table to a Warehouse model. The table must already
        /// carry that name through the adapter's table mapping.
        /// </summary>
        public List<Models.Warehouse> ProcessDataSet(DataSet ds)
        {
            List<Models.Warehouse> ret = new List<Models.Warehouse>();
            foreach (DataRow dr in ds.Tables["Warehouses"].Rows)
            {
                // Follows the same rules as the vendor mapping: the ID columns and IsEditable must
                // be non-null ints, DBNull text becomes an empty string, DBNull handling and
                // packing values become null, and a missing TotalItemsCount becomes 0.
                Models.Warehouse item = new Models.Warehouse()
                {
                    WarehouseID = (int)dr["WarehouseID"],
                    Name = dr["Name"].ToString(),
                    LogisticsVendorID = (int)dr["LogisticsVendorID"],
                    LogisticsVendorName = dr["LogisticsVendorName"].ToString(),
                    Address = dr["Address"].ToString(),
                    City = dr["City"].ToString(),
                    PostalCode = dr["PostalCode"].ToString(),
                    Country = dr["Country"].ToString(),
                    ContactPerson = dr["ContactPerson"].ToString(),
                    Email = dr["Email"].ToString(),
                    PhoneNumber = dr["PhoneNumber"].ToString(),
                    HandlingPricePerOrderItem = (dr["HandlingPricePerOrderItem"] == DBNull.Value) ? null : (decimal?)dr["HandlingPricePerOrderItem"],
                    MinimumHandlingPricePerSuborder = (dr["MinimumHandlingPricePerSuborder"] == DBNull.Value) ? null : (decimal?)dr["MinimumHandlingPricePerSuborder"],
                    HandlingCurrencyID = (dr["HandlingCurrencyID"] == DBNull.Value) ? null : (int?)dr["HandlingCurrencyID"],
                    HandlingCurrencyCode = (dr["HandlingCurrencyCode"] == DBNull.Value) ? null : dr["HandlingCurrencyCode"].ToString(),
                    WarehousePackingCost = (dr["WarehousePackingCost"] == DBNull.Value) ? null : (decimal?)dr["WarehousePackingCost"],
                    IsEditable = ((int)dr["IsEditable"]) == 1,
                    TotalItemsCount = (dr["TotalItemsCount"] != DBNull.Value) ? (int)dr["TotalItemsCount"] : 0

                };
                ret.Add(item);
            }
            return ret;
        }

        /// <summary>
        /// Inserts a warehouse under warehouse.LogisticsVendorID and returns the new ID from the
        /// output parameter. A null warehouse returns null without any database call.
        /// </summary>
        public int? CreateWarehouse(Models.Warehouse warehouse)
        {
            if (warehouse == null) return null;

            int? warehouseID = null;
            SqlConnection Connection = OpenConnection();
            try
            {
                SqlCommand Command = Connection.CreateCommand();
                Command.CommandType = CommandType.StoredProcedure;
                Command.CommandText = "[dbo].[Createwarehouse]";

                // LogisticsVendorID is sent as a plain int, so the procedure always receives a
                // vendor key, even when the model still holds 0.
                Command.Parameters.Add(new SqlParameter("LogisticsVendorID", warehouse.LogisticsVendorID));
                Command.Parameters.Add(new SqlParameter("Name", warehouse.Name));
                Command.Parameters.Add(new SqlParameter("Address", Utils.EmptyString2DBNull(warehouse.Address)));
                Command.Parameters.Add(new SqlParameter("City", Utils.EmptyString2DBNull(warehouse.City)));
                Command.Parameters.Add(new SqlParameter("PostalCode", Utils.EmptyString2DBNull(warehouse.PostalCode)));
                Command.Parameters.Add(new SqlParameter("Country", Utils.EmptyString2DBNull(warehouse.Country)));
                Command.Parameters.Add(new SqlParameter("ContactPerson", Utils.EmptyString2DBNull(warehouse.ContactPerson)));
                Command.Parameters.Add(new SqlParameter("Email", Utils.EmptyString2DBNull(warehouse.Email)));
                Command.Parameters.Add(new SqlParameter("PhoneNumber", Utils.EmptyString2DBNull(warehouse.PhoneNumber)));
                Command.Parameters.Add(new SqlParameter("HandlingPricePerOrderItem", warehouse.HandlingPricePerOrderItem));
                Command.Parameters.Add(new SqlParameter("MinimumHandlingPricePerSuborder", warehouse.MinimumHandlingPricePerSuborder));
                Command.Parameters.Add(new SqlParameter("HandlingCurrencyID", warehouse.HandlingCurrencyID));
                // A null packing cost is boxed as a null reference, so SQL Server receives no
                // value for this parameter.
                Command.Parameters.Add(new SqlParameter("WarehousePackingCost", warehouse.WarehousePackingCost));


                SqlParameter createdWarehouseID = Command.Parameters.Add(new SqlParameter("WarehouseID", SqlDbType.Int));
                createdWarehouseID.Direction = ParameterDirection.Output;

                Command.ExecuteNonQuery();

                // Null comes back when the procedure leaves WarehouseID unassigned. Otherwise the
                // int it wrote becomes the result.
                warehouseID = (Convert.IsDBNull(createdWarehouseID.Value)) ? (int?)null : (int)createdWarehouseID.Value;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                CloseConnection(Connection);
            }
            return warehouseID;
        }

        /// <summary>
        /// The warehouseID argument, not warehouse.WarehouseID, picks the row to update. The method
        /// returns false for a null model, and otherwise true only when the procedure returns 0.
        /// </summary>
        public bool UpdateWarehouse(Models.Warehouse warehouse, int warehouseID)
        {
            if (warehouse == null) return false;

            int retval = 0;
            SqlConnection Connection = OpenConnection();
            try
            {
                SqlCommand Command = Connection.CreateCommand();
                Command.CommandType = CommandType.StoredProcedure;
                Command.CommandText = "[dbo].[UpdateWarehouse]";

                // The key parameter comes first here, but SqlClient binds stored-procedure
                // parameters by name, so their order in the collection does not matter.
                Command.Parameters.Add(new SqlParameter("WarehouseID", warehouseID));                
                Command.Parameters.Add(new SqlParameter("Name", warehouse.Name));
                Command.Parameters.Add(new SqlParameter("Address", Utils.EmptyString2DBNull(warehouse.Address)));
                Command.Parameters.Add(new SqlParameter("City", Utils.EmptyString2DBNull(warehouse.City)));
                Command.Parameters.Add(new SqlParameter("PostalCode", Utils.EmptyString2DBNull(warehouse.PostalCode)));
                Command.Parameters.Add(new SqlParameter("Country", Utils.EmptyString2DBNull(warehouse.Country)));
                Command.Parameters.Add(new SqlParameter("ContactPerson", Utils.EmptyString2DBNull(warehouse.ContactPerson)));
                Command.Parameters.Add(new SqlParameter("Email", Utils.EmptyString2DBNull(warehouse.Email)));
                Command.Parameters.Add(new SqlParameter("PhoneNumber", Utils.EmptyString2DBNull(warehouse.PhoneNumber)));

                Command.Parameters.Add(new SqlParameter("HandlingPricePerOrderItem", warehouse.HandlingPricePerOrderItem));
                Command.Parameters.Add(new SqlParameter("MinimumHandlingPricePerSuborder", warehouse.MinimumHandlingPricePerSuborder));
                Command.Parameters.Add(new SqlParameter("HandlingCurrencyID", warehouse.HandlingCurrencyID));

                Command.Parameters.Add(new SqlParameter("WarehousePackingCost", warehouse.WarehousePackingCost));

                SqlParameter ReturnVal = Command.Parameters.Add("@ReturnVal", SqlDbType.Int);
                ReturnVal.Direction = ParameterDirection.ReturnValue;

                Command.ExecuteNonQuery();

                // The cast expects the return-value parameter to hold an int after execution; a
                // procedure's RETURN value is always an integer.
                retval = (int)ReturnVal.Value;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                CloseConnection(Connection);
            }
            return (retval == 0);
        }

        /// <summary>
        /// Deletes one warehouse by ID and yields true only for return code 1, matching
        /// DeleteLogisticsVendor.
        /// </summary>
        public bool DeleteWarehouse(int warehouseID)
        {
            int retval = 0;
            SqlConnection Connection = OpenConnection();
            try
            {
                SqlCommand Command = Connection.CreateCommand();
                Command.CommandType = CommandType.StoredProcedure;
                Command.CommandText = "[dbo].[DeleteWarehouse]";

                Command.Parameters.Add(new SqlParameter("WarehouseID", warehouseID));

                SqlParameter ReturnVal = Command.Parameters.Add("@ReturnVal", SqlDbType.Int);
                ReturnVal.Direction = ParameterDirection.ReturnValue;

                Command.ExecuteNonQuery();

                retval = (int)ReturnVal.Value;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                CloseConnection(Connection);
            }
            // Any return code other than 1, including 0, is reported as false, so callers cannot
            // tell different failure codes apart from this result.
            return (retval == 1);
        }
    }
}
