/*
 * Reads, creates, updates and deletes logo maximum-area records through stored procedures, and
 * maps their rows onto LogoMaxArea objects. Each data method opens a connection from the base
 * class and builds a stored-procedure command. The read methods then fill a DataSet whose first
 * result table is renamed "LogoMaxAreas" and pass it to ProcessDataSet, which finds the table by
 * that name. The write methods turn the procedure's RETURN status into a message string or a bool.
 * Every one of these methods closes its connection in a finally block. ProcessProductDataRows maps
 * rows supplied by the caller into Product_LogoMaxArea, using a differently named description
 * column.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;


namespace DataLayer
{
    public class LogoMaxAreas : BaseClass
    {
        public LogoMaxAreas()
        {

        }

        /// <summary>
        /// Returns every area, or only one supplier's areas when supplierID has a value. The result
        /// is an empty list when the procedure returns no rows.
        /// </summary>
        public List<LogoMaxArea> getLogoMaxAreas(int? supplierID)
        {
            List<LogoMaxArea> listLogoMaxArea = new List<LogoMaxArea>();
            DataSet ds = new DataSet();
            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetLogoMaxAreas]";

                // A null supplierID leaves the parameter out of the call entirely rather than
                // sending it as NULL.
                if (supplierID != null)
                    cmd.Parameters.Add(new SqlParameter("SupplierID", supplierID));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;

                // The adapter names the first result set "Table". Mapping it to "LogoMaxAreas" is
                // what lets ProcessDataSet find it, because without this mapping
                // ds.Tables["LogoMaxAreas"] is null and reading its Rows throws.
                da.TableMappings.Add("Table", "LogoMaxAreas");
                da.Fill(ds);

                listLogoMaxArea = ProcessDataSet(ds);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return listLogoMaxArea;
        }

        /// <summary>
        /// Looks up a single area by ID through the same procedure the list methods use, passing
        /// only LogoMaxAreaID.
        /// </summary>
        public LogoMaxArea getLogoMaxArea(int logoMaxAreaID)
        {
            LogoMaxArea logoMaxArea;
            List<LogoMaxArea> listLogoMaxArea = new List<LogoMaxArea>();
            DataSet ds = new DataSet();
            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetLogoMaxAreas]";

                cmd.Parameters.Add(new SqlParameter("LogoMaxAreaID", logoMaxAreaID));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;

                da.TableMappings.Add("Table", "LogoMaxAreas");
                da.Fill(ds);

                listLogoMaxArea = ProcessDataSet(ds);

                // If several rows come back, only the first is kept. An empty result yields null
                // instead of the exception First() would raise on an empty list.
                if(listLogoMaxArea.Count > 0)
                    logoMaxArea = listLogoMaxArea.First();
                else
                    logoMaxArea = null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return logoMaxArea;
        }

        /// <summary>
        /// Paged and filtered variant. Each argument is sent only when non-null, so (supplierID 5,
        /// pageSize 20, pageIndex 2, the rest null) sends exactly three parameters. Rows from this
        /// procedure may carry a TotalItemsCount column, which ProcessDataSet copies onto every
        /// item.
        /// </summary>
        public List<LogoMaxArea> getLogoMaxAreasWithPagination(int? supplierID, int? logoMaxAreaID, int? pageSize, int? pageIndex, string description)
        {
            List<LogoMaxArea> listLogoMaxArea = new List<LogoMaxArea>();
            DataSet ds = new DataSet();
            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetLogoMaxAreasWithPagination]";

                if (supplierID != null)
                    cmd.Parameters.Add(new SqlParameter("SupplierID", supplierID));

                if (logoMaxAreaID != null)
                    cmd.Parameters.Add(new SqlParameter("LogoMaxAreaID", logoMaxAreaID));

                if (pageSize != null)
                    cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));

                if (pageIndex != null)
                    cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));

                // Only null is skipped here; an empty string is still sent as a Description value.
                if (description != null)
                    cmd.Parameters.Add(new SqlParameter("Description", description));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;

                da.TableMappings.Add("Table", "LogoMaxAreas");
                da.Fill(ds);

                listLogoMaxArea = ProcessDataSet(ds);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return listLogoMaxArea;
        }

        /// <summary>
        /// Uses the same procedure as getLogoMaxAreas, but the description filter is always part of
        /// the call, whereas supplier and ID are optional.
        /// </summary>
        public List<LogoMaxArea> getLogoMaxAreasByDescription(int? supplierID, int? logoMaxAreaID, string description)
        {
            List<LogoMaxArea> listLogoMaxArea = new List<LogoMaxArea>();
            DataSet ds = new DataSet();
            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetLogoMaxAreas]";

                if (supplierID != null)
                    cmd.Parameters.Add(new SqlParameter("SupplierID", supplierID));

                if (logoMaxAreaID != null)
                    cmd.Parameters.Add(new SqlParameter("LogoMaxAreaID", logoMaxAreaID));

                // This parameter is added unconditionally, whatever value description holds,
                // unlike the two optional ones above.
                cmd.Parameters.Add(new SqlParameter("Description", description));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;

                da.TableMappings.Add("Table", "LogoMaxAreas");
                da.Fill(ds);

                listLogoMaxArea = ProcessDataSet(ds);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return listLogoMaxArea;
        }

        /// <summary>
        /// Turns each row of the table named "LogoMaxAreas" into a LogoMaxArea, in row order. A
        /// DataSet filled without that table mapping fails here, and a table with no rows gives an
        /// empty list.
        /// </summary>
        public List<LogoMaxArea> ProcessDataSet(DataSet ds)
        {
            List<LogoMaxArea> listLogoMaxArea = new List<LogoMaxArea>();
            LogoMaxArea logoMaxArea;

            foreach (DataRow dr in ds.Tables["LogoMaxAreas"].Rows)
            {
                // LogoMaxAreaID is unboxed directly, so that column must hold a non-null int. The
                // four size columns become null on DBNull, and their unboxing to double? requires
                // float columns; a decimal column would throw InvalidCastException. Description
                // goes through ToString, so a DBNull description becomes "" rather than null.
                // TotalItemsCount is read only when the column exists, as in paged results, and is
                // otherwise 0.
                logoMaxArea = new LogoMaxArea()
                {
                    LogoMaxAreaID = (int)dr["LogoMaxAreaID"],
                    SupplierID = dr["SupplierID"] != DBNull.Value ? (int?)dr["SupplierID"] : null,
                    Width = dr["Width"] != DBNull.Value ? (double?)dr["Width"] : null,
                    Height = dr["Height"] != DBNull.Value ? (double?)dr["Height"] : null,
                    Diameter = dr["Diameter"] != DBNull.Value ? (double?)dr["Diameter"] : null,
                    Surface = dr["Surface"] != DBNull.Value ? (double?)dr["Surface"] : null,
                    Description = dr["Description"].ToString(),
                    TotalItemsCount = ds.Tables["LogoMaxAreas"].Columns.Contains("TotalItemsCount") ? (int)dr["TotalItemsCount"] : 0
                };
                listLogoMaxArea.Add(logoMaxArea);
            }

            return listLogoMaxArea;
        }

        /// <summary>
        /// Inserts a new area and turns the RETURN status into text. Status 0 gives a success
        /// message carrying the new ID, 2 gives "ErrorDuplicateNameDS", 3 gives
        /// "ErrorDuplicateNameWHS", and any other status gives an empty string. A null argument
        /// returns null without opening a connection.
        /// </summary>
        public string createLogoMaxArea(LogoMaxArea logoMaxArea)
        {
            string returnText = String.Empty;
            if (logoMaxArea == null)
                return null;

            var returnValue = 0;
            int? newLogoMaxAreaID = null;

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CreateLogoMaxArea]";

                cmd.Parameters.Add(new SqlParameter("SupplierID", logoMaxArea.SupplierID));
                cmd.Parameters.Add(new SqlParameter("Width", logoMaxArea.Width));
                cmd.Parameters.Add(new SqlParameter("Height", logoMaxArea.Height));
                cmd.Parameters.Add(new SqlParameter("Diameter", logoMaxArea.Diameter));
                cmd.Parameters.Add(new SqlParameter("Surface", logoMaxArea.Surface));
                cmd.Parameters.Add(new SqlParameter("Description", logoMaxArea.Description));

                // This output parameter receives the ID of the inserted row. Its Value is only
                // filled in after ExecuteNonQuery returns.
                SqlParameter pOutput = cmd.Parameters.Add(new SqlParameter("LogoMaxAreaID", SqlDbType.Int));
                pOutput.Direction = ParameterDirection.Output;

                // The ReturnValue direction captures the procedure's RETURN status; the
                // "@ReturnVal" name is not matched against anything in the procedure.
                SqlParameter sp = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                sp.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                // A DBNull output becomes null. In that case the success message would read
                // "(LogoMaxAreaID = )", because concatenating a null int? adds empty text.
                newLogoMaxAreaID = !Convert.IsDBNull(pOutput.Value) ? (int?)pOutput.Value : null;
                returnValue = (int)sp.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            // The status is interpreted only after the connection has been closed, so the
            // message-building below does no database work.
            if (returnValue == 0)
            {
                returnText = "Logo Max Area successfully created (LogoMaxAreaID = " + newLogoMaxAreaID + ")";
            }
            else if (returnValue == 2)
            {

                returnText = "ErrorDuplicateNameDS";
            }
            else if (returnValue == 3)
            {
                returnText = "ErrorDuplicateNameWHS";
            }

            return returnText;
        }

        /// <summary>
        /// Updates the row identified by the logoMaxAreaID argument, not by
        /// logoMaxArea.LogoMaxAreaID, sending the dimensions and description. A null logoMaxArea
        /// returns null without opening a connection.
        /// </summary>
        public string updateLogoMaxArea(LogoMaxArea logoMaxArea, int logoMaxAreaID)
        {
            string returnText = String.Empty;
            if (logoMaxArea == null)
                return null;

            int returnValue = 0;

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateLogoMaxArea]";

                cmd.Parameters.Add(new SqlParameter("LogoMaxAreaID", logoMaxAreaID));
                cmd.Parameters.Add(new SqlParameter("Width", logoMaxArea.Width));
                cmd.Parameters.Add(new SqlParameter("Height", logoMaxArea.Height));
                cmd.Parameters.Add(new SqlParameter("Diameter", logoMaxArea.Diameter));
                cmd.Parameters.Add(new SqlParameter("Surface", logoMaxArea.Surface));
                cmd.Parameters.Add(new SqlParameter("Description", logoMaxArea.Description));

                SqlParameter sp = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                sp.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                returnValue = (int)sp.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            // Here success is status 1, whereas create treats 0 as success. A status of 0
            // therefore yields an empty string, and status 3, for example, yields
            // "ErrorDuplicateNameWHS".
            if (returnValue == 1)
            {
                returnText = "Logo Max Area successfully updated";
            }
            else if (returnValue == 2)
            {
                returnText = "ErrorDuplicateNameDS";
            }
            else if (returnValue == 3)
            {
                returnText = "ErrorDuplicateNameWHS";
            }

            return returnText;
        }

        /// <summary>
        /// Deletes by ID and returns true only when the procedure's RETURN status is exactly 1; 0
        /// or any other status gives false. Database errors propagate as exceptions.
        /// </summary>
        public bool deleteLogoMaxArea(int logoMaxAreaID)
        {
            int returnValue = 0;
            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteLogoMaxArea]";

                cmd.Parameters.Add(new SqlParameter("LogoMaxAreaID", logoMaxAreaID));

                SqlParameter sp = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                sp.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();

                returnValue = (int)sp.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return returnValue == 1;
        }

        /// <summary>
        /// Maps rows the caller has already selected, such as a filtered subset of a larger product
        /// result, so it needs no table name. Description comes from the LogoMaxAreaDescription
        /// column and stays null on DBNull, unlike ProcessDataSet, which would give "". isDefault
        /// must be a non-null int column: 1 maps to true and any other value to false.
        /// </summary>
        public List<Product_LogoMaxArea> ProcessProductDataRows(IEnumerable<DataRow> rows)
        {
            List<Product_LogoMaxArea> listLogoMaxArea = new List<Product_LogoMaxArea>();

            foreach (DataRow dr in rows)
            {
                listLogoMaxArea.Add(new Product_LogoMaxArea()
                {
                    LogoMaxAreaID = (int)dr["LogoMaxAreaID"],
                    Width = dr["Width"] != DBNull.Value ? (double?)dr["Width"] : null,
                    Height = dr["Height"] != DBNull.Value ? (double?)dr["Height"] : null,
                    Surface = dr["Surface"] != DBNull.Value ? (double?)dr["Surface"] : null,
                    Diameter = dr["Diameter"] != DBNull.Value ? (double?)dr["Diameter"] : null,
                    isDefault = (int)dr["isDefault"] == 1,
                    Description = dr["LogoMaxAreaDescription"] != DBNull.Value ? dr["LogoMaxAreaDescription"].ToString() : null
                });
            }
            return listLogoMaxArea;
        }        
    }
}
