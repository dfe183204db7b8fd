/*
 * Reads, creates, updates and deletes undersupplier records through SQL Server stored procedures.
 * Each method that touches the database gets a connection from the inherited OpenConnection and
 * passes it to CloseConnection in its finally block. Both read methods call GetUndersuppliers: the
 * list reader sends paging and filter parameters, and the single reader sends only an ID. Both
 * fill a DataSet whose first result table is renamed Undersuppliers so that ProcessDataSet can
 * turn its rows into models. The create method returns the new ID from an output parameter, while
 * update and delete turn the procedure's return value into a success flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonDLL;
using Models;
using System.Data.SqlClient;
using System.Data;

namespace DataLayer
{
    /// <summary>
    /// Each database method opens and closes its own connection, so the methods do not depend on
    /// each other and need no setup beyond construction.
    /// </summary>
    public class Undersuppliers:BaseClass
    {
        public Undersuppliers() { }

        /// <summary>
        /// Returns an empty list when the result table has no rows.
        /// </summary>
        public List<Undersupplier> getUndersuppliers(int pageSize, int pageIndex, int? customerID, string undersupplierName, int? supplierID)
        {
            List<Undersupplier> undersuppliers = new List<Undersupplier>();
            DataSet ds = new DataSet();

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetUndersuppliers]";
                cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                // CustomerID is added even when it has no value, unlike the name and supplier
                // filters below, which are left out entirely when blank or absent.
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                // A name made only of whitespace counts as no filter, e.g. "  " sends no
                // UndersupplierName parameter.
                if (!string.IsNullOrWhiteSpace(undersupplierName))
                    cmd.Parameters.Add(new SqlParameter("UndersupplierName", undersupplierName));
                if(supplierID.HasValue)
                    cmd.Parameters.Add(new SqlParameter("SupplierID", supplierID));

                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = cmd;

                // Fill names the first result table Table by default. This mapping is needed
                // because ProcessDataSet looks the table up as Undersuppliers; without it that
                // lookup returns null and the loop there throws.
                adapter.TableMappings.Add("Table", "Undersuppliers");

                adapter.Fill(ds);

                undersuppliers = ProcessDataSet(ds);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on success and on failure alike, so the connection from OpenConnection is
                // always passed back here.
                CloseConnection(conn);
            }

            return undersuppliers;
        }

        /// <summary>
        /// Calls GetUndersuppliers with only UndersupplierID and no paging or customer parameters.
        /// Returns the first mapped row, or null when the result table is empty.
        /// </summary>
        public Undersupplier getUndersupplier(int undersupplierID)
        {
            Undersupplier undersupplier = null;
            DataSet ds = new DataSet();

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetUndersuppliers]";
                cmd.Parameters.Add(new SqlParameter("UndersupplierID", undersupplierID));

                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = cmd;

                adapter.TableMappings.Add("Table", "Undersuppliers");

                adapter.Fill(ds);

                List<Undersupplier> undersuppliers = ProcessDataSet(ds);
                if (undersuppliers.Count > 0)
                    undersupplier = undersuppliers.First();
                else
                    undersupplier = null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return undersupplier;
        }

        /// <summary>
        /// Expects a table named Undersuppliers, as set by the table mapping in both read methods,
        /// and builds one model per row in row order.
        /// </summary>
        public List<Undersupplier> ProcessDataSet(DataSet ds)
        {
            List<Undersupplier> undersuppliers = new List<Undersupplier>();
            Undersupplier undersupplier;

            foreach (DataRow dr in ds.Tables["Undersuppliers"].Rows)
            {
                // Null handling differs by column. A DBNull CustomerID or SupplierID becomes 0,
                // and a DBNull QualityLevel or TotalItemsCount stays null. Text columns go through
                // ToString, so DBNull becomes an empty string. UndersupplierID is cast directly
                // and must not be null.
                undersupplier = new Undersupplier { UndersupplierID = (int)dr["UndersupplierID"], CustomerID = dr["CustomerID"] == DBNull.Value ? 0 : (int)dr["CustomerID"], Name = dr["Name"].ToString(), ContactName = dr["ContactName"].ToString(), Email = dr["Email"].ToString(), PhoneNumber = dr["PhoneNumber"].ToString(), MobileNumber = dr["MobileNumber"].ToString(), Address = dr["Address"].ToString(), City = dr["City"].ToString(), PostalCode = dr["PostalCode"].ToString(), Country = dr["Country"].ToString(), WebsiteURL = dr["WebsiteURL"].ToString(), QualityLevel = dr["QualityLevel"] == DBNull.Value ? (int?)null : (int?)dr["QualityLevel"], SupplierID = dr["SupplierID"] == DBNull.Value ? 0 : (int)dr["SupplierID"], TotalItemsCount = dr["TotalItemsCount"] == DBNull.Value ? (int?)null : (int?)dr["TotalItemsCount"]};
                undersuppliers.Add(undersupplier);
            }
            return undersuppliers;
        }

        /// <summary>
        /// A null model returns null without opening a connection. Otherwise the ID comes from the
        /// procedure's UndersupplierID output parameter, and a DBNull there also gives null.
        /// </summary>
        public int? createUndersupplier(Undersupplier undersupplier)
        {
            if (undersupplier == null)
                return null;

            int? undersupplierID = null;

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CreateUndersupplier]";

                cmd.Parameters.Add(new SqlParameter("Name", undersupplier.Name));
                cmd.Parameters.Add(new SqlParameter("ContactName", undersupplier.ContactName));
                cmd.Parameters.Add(new SqlParameter("Email", undersupplier.Email));
                cmd.Parameters.Add(new SqlParameter("PhoneNumber", undersupplier.PhoneNumber));
                cmd.Parameters.Add(new SqlParameter("MobileNumber", undersupplier.MobileNumber));
                cmd.Parameters.Add(new SqlParameter("Address", undersupplier.Address));
                cmd.Parameters.Add(new SqlParameter("City", undersupplier.City));
                cmd.Parameters.Add(new SqlParameter("PostalCode", undersupplier.PostalCode));
                cmd.Parameters.Add(new SqlParameter("Country", undersupplier.Country));
                cmd.Parameters.Add(new SqlParameter("CustomerID", undersupplier.CustomerID));
                cmd.Parameters.Add(new SqlParameter("WebsiteURL", undersupplier.WebsiteURL));
                cmd.Parameters.Add(new SqlParameter("QualityLevel", undersupplier.QualityLevel));
                cmd.Parameters.Add(new SqlParameter("SupplierID", undersupplier.SupplierID));
                // This parameter is output only: the model sends no ID into the call, and the
                // value is read only after ExecuteNonQuery returns.
                SqlParameter outputIdParam = cmd.Parameters.Add(new SqlParameter("UndersupplierID", SqlDbType.Int));
                outputIdParam.Direction = ParameterDirection.Output;

                cmd.ExecuteNonQuery();

                undersupplierID = Convert.IsDBNull(outputIdParam.Value) ? (int?)null : (int?)outputIdParam.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return undersupplierID;
        }

        /// <summary>
        /// The row to change is chosen by the undersupplierID argument, not by any ID on the model.
        /// A null model returns false without opening a connection.
        /// </summary>
        public bool updateUndersupplier(Undersupplier undersupplier, int undersupplierID)
        {
            if (undersupplier == null)
                return false;

            int returnCode = 0;

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateUndersupplier]";

                cmd.Parameters.Add(new SqlParameter("Name", undersupplier.Name));
                cmd.Parameters.Add(new SqlParameter("ContactName", undersupplier.ContactName));
                cmd.Parameters.Add(new SqlParameter("Email", undersupplier.Email));
                cmd.Parameters.Add(new SqlParameter("PhoneNumber", undersupplier.PhoneNumber));
                cmd.Parameters.Add(new SqlParameter("MobileNumber", undersupplier.MobileNumber));
                cmd.Parameters.Add(new SqlParameter("Address", undersupplier.Address));
                cmd.Parameters.Add(new SqlParameter("City", undersupplier.City));
                cmd.Parameters.Add(new SqlParameter("PostalCode", undersupplier.PostalCode));
                cmd.Parameters.Add(new SqlParameter("Country", undersupplier.Country));
                cmd.Parameters.Add(new SqlParameter("UndersupplierID", undersupplierID));
                cmd.Parameters.Add(new SqlParameter("CustomerID", undersupplier.CustomerID));
                cmd.Parameters.Add(new SqlParameter("WebsiteURL", undersupplier.WebsiteURL));
                cmd.Parameters.Add(new SqlParameter("QualityLevel", undersupplier.QualityLevel));
                cmd.Parameters.Add(new SqlParameter("SupplierID", undersupplier.SupplierID));
                // Captures the procedure's RETURN value, which is read after execution and decides
                // the result.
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

            // Only a return value of exactly 1 counts as success; 0, 2 or a negative code all give
            // false.
            return returnCode == 1 ? true : false;
        }

        /// <summary>
        /// Follows the same rule as the update: the result is true only when the procedure returns
        /// 1.
        /// </summary>
        public bool deleteUndersupplier(int undersupplierID)
        {
            int returnCode = 0;

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteUndersupplier]";

                cmd.Parameters.Add(new SqlParameter("UndersupplierID", undersupplierID));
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
    }
}
