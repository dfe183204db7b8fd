/*
 * Reads and writes the SupplierPrintTechniques table with inline parameterized SQL. All three
 * queries select the same six columns and hand each row to FetchReader, which builds the model;
 * the two single-row lookups reduce their list with SingleOrDefault. Insert first calls GetByName
 * and writes nothing when the supplier already has a row with that TechniqueId, so that lookup
 * opens and releases its own connection before Insert opens another. Each method passes its
 * connection to CloseConnection in a finally block, and errors are passed on to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Models;

namespace DataLayer
{
    public class SupplierPrintTechnique : BaseClass
    {
        public SupplierPrintTechnique()
        {

        }

        /// <summary>
        /// Returns every row, unfiltered and in the order the server sends them; an empty table
        /// gives an empty list.
        /// </summary>
        public List<SupplierPrintTechniquesModel> GetAll()
        {
            List<SupplierPrintTechniquesModel> list = new List<SupplierPrintTechniquesModel>();
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand sqlComm = conn.CreateCommand();
                sqlComm.CommandType = CommandType.Text;

                sqlComm.CommandText = "SELECT [ID], [SupplierID], [TechniqueId], [TechniqueDescription], [LogoTypeID], [LogoTypeName] FROM [SupplierPrintTechniques]";

                
                SqlDataReader reader = sqlComm.ExecuteReader();
                while (reader.Read())
                {
                    list.Add(FetchReader(reader));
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

            return list;

        }
        /// <summary>
        /// Gives null when no row has this ID, and SingleOrDefault throws if more than one row
        /// does.
        /// </summary>
        public SupplierPrintTechniquesModel GetById(int id)
        {
            List<SupplierPrintTechniquesModel> list = new List<SupplierPrintTechniquesModel>();
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand sqlComm = conn.CreateCommand();
                sqlComm.CommandType = CommandType.Text;

                sqlComm.CommandText = "SELECT [ID], [SupplierID], [TechniqueId], [TechniqueDescription], [LogoTypeID], [LogoTypeName] FROM [SupplierPrintTechniques] WHERE [ID] = @ID";

                sqlComm.Parameters.AddWithValue("@ID", id);
                SqlDataReader reader = sqlComm.ExecuteReader();
                while (reader.Read())
                {
                    list.Add(FetchReader(reader));
                }
                reader.Close();
                // Returning inside try still runs the finally block, so the connection is released
                // before the caller gets the model.
                return list.SingleOrDefault();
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
        /// Matches on the SupplierID and TechniqueId text together; no row gives null and more than
        /// one row throws, so Insert relies on this pair being unique.
        /// </summary>
        public SupplierPrintTechniquesModel GetByName(int supplierId, string techniqueId)
        {
            List<SupplierPrintTechniquesModel> list = new List<SupplierPrintTechniquesModel>();
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand sqlComm = conn.CreateCommand();
                sqlComm.CommandType = CommandType.Text;

                sqlComm.CommandText = "SELECT [ID], [SupplierID], [TechniqueId], [TechniqueDescription], [LogoTypeID], [LogoTypeName] FROM [SupplierPrintTechniques] WHERE [SupplierID] = @SupplierID AND TechniqueId = @TechniqueId";

                sqlComm.Parameters.AddWithValue("@SupplierID", supplierId);
                sqlComm.Parameters.AddWithValue("@TechniqueId", techniqueId);
                SqlDataReader reader = sqlComm.ExecuteReader();
                while (reader.Read())
                {
                    list.Add(FetchReader(reader));
                }
                reader.Close();
                


                return list.SingleOrDefault();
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
        /// Expects a reader positioned on a row with all six columns; ID, LogoTypeID, SupplierID
        /// and TechniqueId are cast directly, so a NULL in any of them throws InvalidCastException,
        /// while the two text columns map NULL to null.
        /// </summary>
        public SupplierPrintTechniquesModel FetchReader(SqlDataReader reader)
        {
            SupplierPrintTechniquesModel tm = new SupplierPrintTechniquesModel
            {
                ID = (int)reader["ID"],
                LogoTypeID = (int)reader["LogoTypeID"],
                LogoTypeName = reader["LogoTypeName"] == DBNull.Value ? null : (string)reader["LogoTypeName"],
                SupplierID = (int)reader["SupplierID"],
                TechniqueDescription = reader["TechniqueDescription"] == DBNull.Value ? null : (string)reader["TechniqueDescription"],
                TechniqueId = (string)reader["TechniqueId"]
            };
            return tm;
        }
        /// <summary>
        /// Returns 0 without writing when GetByName already finds this supplier and TechniqueId,
        /// otherwise the row count from the insert, which is 1 when one row is added.
        /// </summary>
        public int Insert(SupplierPrintTechniquesModel sptm)
        {
            int rowsAffected = 0;
            SupplierPrintTechniquesModel temp = GetByName(sptm.SupplierID, sptm.TechniqueId);
            if (temp != null)
            {
                return 0;
            }

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand sqlComm = new SqlCommand("INSERT INTO SupplierPrintTechniques (LogoTypeID, LogoTypeName, SupplierID, TechniqueDescription, TechniqueId) values (@LogoTypeID, @LogoTypeName, @SupplierID, @TechniqueDescription, @TechniqueId)", conn);
                sqlComm.Parameters.AddWithValue("@LogoTypeID", sptm.LogoTypeID);
                // A parameter whose value is a C# null counts as not supplied and makes the
                // command fail, so null text is sent as DBNull instead.
                sqlComm.Parameters.AddWithValue("@LogoTypeName", (object)sptm.LogoTypeName ?? DBNull.Value);
                sqlComm.Parameters.AddWithValue("@SupplierID", sptm.SupplierID);
                sqlComm.Parameters.AddWithValue("@TechniqueDescription", (object)sptm.TechniqueDescription ?? DBNull.Value);
                sqlComm.Parameters.AddWithValue("@TechniqueId", (object)sptm.TechniqueId ?? DBNull.Value);
                rowsAffected = sqlComm.ExecuteNonQuery();
                // ExecuteNonQuery reports -1 when no row count is available; that case is turned
                // into an exception rather than returned.
                if (rowsAffected < 0)
                {
                    throw new Exception("Error inserting data into SupplierPrintTechniques!");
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
            return rowsAffected;
        }
        /// <summary>
        /// Overwrites all five data columns of the row with this ID, sending null text as DBNull;
        /// the result is true once the statement has run, even if no row had that ID, and any error
        /// is thrown rather than returned as false.
        /// </summary>
        public bool Update(SupplierPrintTechniquesModel sptm)
        {
            bool result = false;
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand sqlComm = conn.CreateCommand();
                sqlComm.CommandType = CommandType.Text;
            sqlComm.CommandText = "UPDATE [SupplierPrintTechniques]" +
                   "SET [SupplierID] = @SupplierID, [TechniqueId] = @TechniqueId, [TechniqueDescription] = @TechniqueDescription, [LogoTypeID] = @LogoTypeID, [LogoTypeName] = @LogoTypeName" +
                   " WHERE [ID] = @ID";

                // ID appears only in the WHERE clause; the other five parameters supply the new
                // column values.
                sqlComm.Parameters.AddWithValue("@ID", sptm.ID);
                sqlComm.Parameters.AddWithValue("@LogoTypeID", sptm.LogoTypeID);
                sqlComm.Parameters.AddWithValue("@SupplierID", sptm.SupplierID);
                sqlComm.Parameters.AddWithValue("@LogoTypeName", (object)sptm.LogoTypeName ?? DBNull.Value);
                sqlComm.Parameters.AddWithValue("@TechniqueDescription", (object)sptm.TechniqueDescription ?? DBNull.Value);
                sqlComm.Parameters.AddWithValue("@TechniqueId", (object)sptm.TechniqueId ?? DBNull.Value);
                sqlComm.ExecuteNonQuery();
                result = true;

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
