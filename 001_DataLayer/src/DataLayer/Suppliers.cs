/*
 * Wraps the supplier stored procedures. These cover paged and filtered reads, a single-supplier
 * lookup, create and update with and without a supplier action, a quality-level update, delete,
 * customer-supplier links, a name check and per-supplier product counts. Each method opens a
 * connection, runs one stored procedure and calls CloseConnection in finally. Reads that return
 * full suppliers fill a DataSet whose first result set is renamed Suppliers and converted by
 * ProcessDataSet. The create and update variants share AddSupplierParameters, and they report
 * results through an output ID or the RETURN value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Models;
using System.Data.SqlClient;
using System.Data;

namespace DataLayer
{
    public class Suppliers : BaseClass
    {
        public Suppliers() { }

        public List<Supplier> getSuppliers(int pageSize, int pageIndex, string name, int? customerID, bool returnOnlyCustomerSupplier, bool forColors, bool forSizes, bool forLogoPositions, bool forLogoAreas, int? createdByCustomerID, int? loggedInCustomerID, bool? includeInterfacedSuppliers, bool? includeNotMappedSuppliers)
        {
            List<Supplier> suppliers = new List<Supplier>();
            DataSet ds = new DataSet();

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetSuppliers]";
                // PageSize and PageIndex are always sent, and Name is dropped when blank. The
                // nullable filters are added unconditionally. A null int? or bool? boxes to a null
                // Value, which SqlClient sends as an omitted parameter, so the procedure default
                // applies. For example, customerID null with loggedInCustomerID 12 leaves
                // CustomerID at its default and passes 12.
                cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                if (!string.IsNullOrWhiteSpace(name))
                    cmd.Parameters.Add(new SqlParameter("Name", name));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                cmd.Parameters.Add(new SqlParameter("ReturnOnlyCustomerSupplier", returnOnlyCustomerSupplier));
                cmd.Parameters.Add(new SqlParameter("ForColors", forColors));
                cmd.Parameters.Add(new SqlParameter("ForSizes", forSizes));
                cmd.Parameters.Add(new SqlParameter("ForLogoPositions", forLogoPositions));
                cmd.Parameters.Add(new SqlParameter("ForLogoAreas", forLogoAreas));
                cmd.Parameters.Add(new SqlParameter("CreatedByCustomerID", createdByCustomerID));
                cmd.Parameters.Add(new SqlParameter("LoggedInCustomerID", loggedInCustomerID));
                cmd.Parameters.Add(new SqlParameter("IncludeInterfacedSuppliers", includeInterfacedSuppliers));
                cmd.Parameters.Add(new SqlParameter("IncludeNotMappedSuppliers", includeNotMappedSuppliers));

                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = cmd;

                // Only one result set is mapped, and it must carry every column ProcessDataSet
                // reads. The same converter serves getSuppliers, GetSuppliersWithEdit, getSupplier
                // and getSuppliersWithCategories.
                adapter.TableMappings.Add("Table", "Suppliers");

                adapter.Fill(ds);

                suppliers = ProcessDataSet(ds);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return suppliers;
        }

        public List<Supplier> GetSuppliersWithEdit(int pageSize, int pageIndex, string name, int? customerID, int? loggedInCustomerID, bool? includeChildCustomers)
        {
            List<Supplier> suppliers = new List<Supplier>();
            DataSet ds = new DataSet();

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                // This method calls a separate procedure from getSuppliers but uses the same
                // converter. Its single result set must therefore supply the full column list,
                // including IsEditable, IsDeletable and TotalItemsCount.
                cmd.CommandText = "[dbo].[GetSuppliersWithEdit]";
                cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                if (!string.IsNullOrWhiteSpace(name))
                    cmd.Parameters.Add(new SqlParameter("Name", name));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                cmd.Parameters.Add(new SqlParameter("LoggedInCustomerID", loggedInCustomerID));
                cmd.Parameters.Add(new SqlParameter("IncludeChildCustomers", includeChildCustomers));

                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = cmd;

                adapter.TableMappings.Add("Table", "Suppliers");

                adapter.Fill(ds);

                suppliers = ProcessDataSet(ds);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return suppliers;
        }

        public Supplier getSupplier(int supplierID)
        {
            Supplier supplier = null;
            DataSet ds = new DataSet();

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetSuppliers]";
                // This reuses GetSuppliers with only SupplierID set. PageSize, PageIndex and every
                // other filter fall back to the procedure defaults, so the lookup finds the
                // supplier only if those defaults do not filter it out.
                cmd.Parameters.Add(new SqlParameter("SupplierID", supplierID));

                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = cmd;

                adapter.TableMappings.Add("Table", "Suppliers");

                adapter.Fill(ds);

                List<Supplier> suppliers = ProcessDataSet(ds);
                // If the procedure yields several rows, only the first is kept; no rows gives
                // null, which callers must handle.
                if (suppliers.Count > 0)
                    supplier = suppliers.First();
                else
                    supplier = null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return supplier;
        }

        public List<Supplier> getSuppliersWithCategories(int pageSize, int pageIndex)
        {
            List<Supplier> suppliers = new List<Supplier>();
            DataSet ds = new DataSet();

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                // Only the first result set is mapped to Suppliers and read. Any further result
                // sets would be filled under their default names and then ignored.
                cmd.CommandText = "[dbo].[GetSuppliersWithCategories]";
                cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));

                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = cmd;

                adapter.TableMappings.Add("Table", "Suppliers");

                adapter.Fill(ds);

                suppliers = ProcessDataSet(ds);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return suppliers;
        }

        public List<Supplier> ProcessDataSet(DataSet ds)
        {
            List<Supplier> suppliers = new List<Supplier>();
            Supplier supplier;

            // Each row maps to one Supplier. Plain string columns go through ToString, so a
            // database NULL becomes an empty string, while CustomerName keeps NULL as null.
            // Nullable int columns are checked for DBNull and then unboxed, which requires the SQL
            // type to be int; a smallint or bigint column throws InvalidCastException.
            foreach (DataRow dr in ds.Tables["Suppliers"].Rows)
            {
                // SupplierID and IsDeleted are unboxed with no DBNull check, so both must be
                // non-NULL even though IsDeleted targets bool?. IsEditable and IsDeletable go
                // through Convert.ToBoolean, which accepts bit or numeric values (non-zero is
                // true) but throws on NULL. A missing column throws ArgumentException.
                supplier = new Supplier { SupplierID = (int)dr["SupplierID"], Name = dr["Name"].ToString(), ContactName = dr["ContactName"].ToString(), Email = dr["Email"].ToString(), PhoneNumber = dr["PhoneNumber"].ToString(), MobileNumber = dr["MobileNumber"].ToString(), CurrencyID = dr["CurrencyID"] == DBNull.Value ? (int?)null : (int?)dr["CurrencyID"], Address = dr["Address"].ToString(), City = dr["City"].ToString(), PostalCode = dr["PostalCode"].ToString(), Country = dr["Country"].ToString(), QualityLevel = dr["QualityLevel"] == DBNull.Value ? (int?)null : (int?)dr["QualityLevel"], WebsiteURL = dr["WebsiteURL"].ToString(), CustomerID = dr["CustomerID"] == DBNull.Value ? (int?)null : (int?)dr["CustomerID"], IsDeleted = (bool?)dr["IsDeleted"], ParentSupplierID = dr["ParentSupplierID"] == DBNull.Value ? (int?)null : (int?)dr["ParentSupplierID"], CreatedByCustomerID = dr["CreatedByCustomerID"] == DBNull.Value ? (int?)null : (int?)dr["CreatedByCustomerID"], CustomerName = dr["CustomerName"] == DBNull.Value ? null : dr["CustomerName"].ToString(), IsEditable = Convert.ToBoolean(dr["IsEditable"]), IsDeletable = Convert.ToBoolean(dr["IsDeletable"]), TotalItemsCount = dr["TotalItemsCount"] == DBNull.Value ? (int?)null : (int?)dr["TotalItemsCount"] };
                suppliers.Add(supplier);
            }
            return suppliers;
        }

        /// <summary>
        /// Adds the 14 fields shared by the create and update procedures, leaving SupplierID,
        /// CustomerID and SupplierAction to callers. Stored procedure parameters bind by name, so
        /// the order here does not matter, but each procedure that uses this helper must declare
        /// all 14 names.
        /// </summary>
        private void AddSupplierParameters(SqlCommand cmd, Supplier supplier)
        {
            cmd.Parameters.Add(new SqlParameter("Name", supplier.Name));
            cmd.Parameters.Add(new SqlParameter("ContactName", supplier.ContactName));
            cmd.Parameters.Add(new SqlParameter("Email", supplier.Email));
            cmd.Parameters.Add(new SqlParameter("PhoneNumber", supplier.PhoneNumber));
            cmd.Parameters.Add(new SqlParameter("MobileNumber", supplier.MobileNumber));
            cmd.Parameters.Add(new SqlParameter("CurrencyID", supplier.CurrencyID));
            cmd.Parameters.Add(new SqlParameter("Address", supplier.Address));
            cmd.Parameters.Add(new SqlParameter("City", supplier.City));
            cmd.Parameters.Add(new SqlParameter("PostalCode", supplier.PostalCode));
            cmd.Parameters.Add(new SqlParameter("Country", supplier.Country));
            cmd.Parameters.Add(new SqlParameter("QualityLevel", supplier.QualityLevel));
            cmd.Parameters.Add(new SqlParameter("WebsiteURL", supplier.WebsiteURL));
            cmd.Parameters.Add(new SqlParameter("ParentSupplierID", supplier.ParentSupplierID));
            cmd.Parameters.Add(new SqlParameter("CreatedByCustomerID", supplier.CreatedByCustomerID));
        }

        public int? createSupplier(Supplier supplier)
        {
            if (supplier == null)
                return null;

            int? supplierID = null;

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CreateSupplier]";

                AddSupplierParameters(cmd, supplier);
                // The procedure fills the SupplierID output parameter with the new ID. No RETURN
                // code is read, so the result is that ID, or null if the procedure leaves it NULL
                // or the supplier argument is null.
                SqlParameter outputIdParam = cmd.Parameters.Add(new SqlParameter("SupplierID", SqlDbType.Int));
                outputIdParam.Direction = ParameterDirection.Output;

                cmd.ExecuteNonQuery();

                supplierID = Convert.IsDBNull(outputIdParam.Value) ? (int?)null : (int?)outputIdParam.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return supplierID;
        }

        public int? CreateSupplierWithAction(Supplier supplier)
        {
            if (supplier == null)
                return null;

            int? supplierID = null;

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CreateSupplierWithAction]";

                AddSupplierParameters(cmd, supplier);
                // On top of the shared fields, this variant sends the supplier's CustomerID and
                // SupplierAction. It otherwise behaves like createSupplier and returns the output
                // ID.
                cmd.Parameters.Add(new SqlParameter("CustomerID", supplier.CustomerID));
                cmd.Parameters.Add(new SqlParameter("SupplierAction", supplier.SupplierAction));
                SqlParameter outputIdParam = cmd.Parameters.Add(new SqlParameter("SupplierID", SqlDbType.Int));
                outputIdParam.Direction = ParameterDirection.Output;

                cmd.ExecuteNonQuery();

                supplierID = Convert.IsDBNull(outputIdParam.Value) ? (int?)null : (int?)outputIdParam.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return supplierID;
        }

        public bool updateSupplier(Supplier supplier, int supplierID)
        {
            if (supplier == null)
                return false;

            int returnCode = 0;

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateSupplier]";

                AddSupplierParameters(cmd, supplier);
                // The target ID comes from the separate supplierID argument. supplier.SupplierID
                // is never sent by this method or by AddSupplierParameters.
                cmd.Parameters.Add(new SqlParameter("SupplierID", supplierID));
                SqlParameter returnValue = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnValue.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();

                returnCode = (int)returnValue.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            // Returns true only when the procedure returns exactly 1; any other code gives false,
            // as does a null supplier, which skips the database call.
            return returnCode == 1 ? true : false;
        }

        public bool UpdateSupplierWithAction(Supplier supplier, int supplierID)
        {
            if (supplier == null)
                return false;

            int returnCode = 0;

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateSupplierWithAction]";

                AddSupplierParameters(cmd, supplier);
                cmd.Parameters.Add(new SqlParameter("SupplierID", supplierID));
                // As in CreateSupplierWithAction, CustomerID and SupplierAction are added to the
                // shared fields. Success is again a RETURN value of exactly 1.
                cmd.Parameters.Add(new SqlParameter("CustomerID", supplier.CustomerID));
                cmd.Parameters.Add(new SqlParameter("SupplierAction", supplier.SupplierAction));
                SqlParameter returnValue = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnValue.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();

                returnCode = (int)returnValue.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return returnCode == 1 ? true : false;
        }

        public bool updateSupplierQualityLevel(int supplierID, SupplierQualityLevel qualityLevel, int? customerID)
        {
            // A null qualityLevel returns false with no database call. Only its QualityLevel
            // property is sent, together with supplierID and the optional customerID, which is
            // sent as an omitted parameter when null.
            if (qualityLevel == null)
                return false;

            int returnCode = 0;

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateSupplierQualityLevel]";

                cmd.Parameters.Add(new SqlParameter("SupplierID", supplierID));
                cmd.Parameters.Add(new SqlParameter("QualityLevel", qualityLevel.QualityLevel));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                SqlParameter returnValue = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnValue.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();

                returnCode = (int)returnValue.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return returnCode == 1 ? true : false;
        }

        public bool deleteSupplier(int supplierID)
        {
            int returnCode = 0;

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteSupplier]";

                cmd.Parameters.Add(new SqlParameter("SupplierID", supplierID));
                SqlParameter returnValue = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnValue.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();

                returnCode = (int)returnValue.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            // Returns true only for a RETURN value of 1; every other code gives false.
            return returnCode == 1 ? true : false;
        }

        public List<CustomerSupplier> getCustomerSuppliers(int? customerID, bool isOrderbyname, int? loggedInCustomerID)
        {
            List<CustomerSupplier> customerSuppliers = new List<CustomerSupplier>();

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetCustomerSuppliers]";
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                cmd.Parameters.Add(new SqlParameter("IsOrderbyname", isOrderbyname));
                cmd.Parameters.Add(new SqlParameter("LoggedInCustomerID", loggedInCustomerID));

                // The rows are streamed through a data reader instead of a DataSet. Each row
                // becomes a CustomerSupplier with only CustomerID and SupplierID set.
                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // Both columns are unboxed directly, so neither may be NULL and both must be
                    // SQL int, even though SupplierID targets int?.
                    customerSuppliers.Add(new CustomerSupplier { CustomerID = (int)reader["CustomerID"], SupplierID = (int?)reader["SupplierID"] });
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return customerSuppliers;
        }

        public int createCustomerSupplier(CustomerSupplier cs, out string returnMessage)
        {
            int returnCode = 0;
            returnMessage = "";

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CreateCustomerSupplier]";

                // cs must not be null. Its CustomerID goes as a plain parameter, and its
                // SupplierIDs entries become rows of a table-valued parameter.
                cmd.Parameters.Add(new SqlParameter("CustomerID", cs.CustomerID));

                // For a stored procedure, the DataTable's columns are matched by position to the
                // table type the procedure declares, so this column order must follow that type.
                // For example, an entry with key 8 and value ABC becomes the row (8, abc).
                DataTable dtSuppliers = new DataTable("CustomerSuppliers");
                dtSuppliers.Columns.Add("SupplierID", typeof(int));
                dtSuppliers.Columns.Add("Action");
                foreach (var s in cs.SupplierIDs)
                {
                    // Every value is lowercased before sending, so an entry with a null value
                    // throws NullReferenceException before the procedure runs.
                    dtSuppliers.Rows.Add(s.Key, s.Value.ToLower());
                }
                SqlParameter parameter = cmd.Parameters.AddWithValue("SuppliersTableParameter", dtSuppliers);
                // Structured sends the DataTable as a table-valued parameter. TypeName is not set,
                // so the table type comes from the procedure's own declaration.
                parameter.SqlDbType = SqlDbType.Structured;

                // ReturnMessage is an nvarchar output of size 500 that the procedure fills. A NULL
                // result becomes an empty string after execution.
                SqlParameter messageParam = cmd.Parameters.Add(new SqlParameter("ReturnMessage", SqlDbType.NVarChar, 500));
                messageParam.Direction = ParameterDirection.Output;
                SqlParameter returnValue = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnValue.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();

                returnCode = (int)returnValue.Value;
                returnMessage = Convert.IsDBNull(messageParam.Value) ? "" : messageParam.Value.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            // The raw RETURN code is handed back unchanged for callers to interpret, and the
            // message travels through the out parameter.
            return returnCode;
        }

        public bool CheckSupplierName(string supplierName)
        {
            int returnCode = 0;

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CheckSupplierName]";

                cmd.Parameters.Add(new SqlParameter("SupplierName", supplierName));
                SqlParameter returnValue = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnValue.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();

                returnCode = (int)returnValue.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            // Returns true only when the procedure returns 1. The name is passed exactly as given,
            // without trimming.
            return returnCode == 1 ? true : false;
        }

        public List<SupplierWithProductCount> GetSupplierProductCount(SupplierProductCount supplierProduct)
        {
            List<SupplierWithProductCount> products = new List<SupplierWithProductCount>();
            // A null request returns an empty list without opening a connection.
            if (supplierProduct == null)
                return products;

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetSupplierProductCount]";

                cmd.Parameters.Add(new SqlParameter("CustomerID", supplierProduct.CustomerID));

                DataTable dtSuppliers = new DataTable("Suppliers");
                dtSuppliers.Columns.Add("SupplierID", typeof(int));
                // A null SupplierIDs still sends the table parameter, just with zero rows, so the
                // procedure always receives the SupplierIDs argument.
                if (supplierProduct.SupplierIDs != null)
                {
                    foreach (var id in supplierProduct.SupplierIDs)
                    {
                        dtSuppliers.Rows.Add(id);
                    }
                }
                SqlParameter parameter = cmd.Parameters.AddWithValue("SupplierIDs", dtSuppliers);
                parameter.SqlDbType = SqlDbType.Structured;

                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // SupplierID and ProductCount are unboxed as int, so the procedure must return
                    // them as non-NULL SQL int; a bigint count would throw. A NULL SupplierName
                    // becomes an empty string.
                    products.Add(new SupplierWithProductCount { SupplierID = (int)reader["SupplierID"], SupplierName = reader["SupplierName"].ToString(), ProductCount = (int)reader["ProductCount"] });
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return products;
        }
    }
}
