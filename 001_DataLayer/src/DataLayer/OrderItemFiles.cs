/*
 * Writes and removes the files attached to an order item through stored procedures, and turns
 * result rows back into OrderItemFile objects. Creation packs the whole list into one table-valued
 * parameter, so all files go to the database in a single call, and judges success from an output
 * count. Deletion reads the procedure's return value and counts exactly one removed row as
 * success. Each write method takes its own connection from OpenConnection and hands it to
 * CloseConnection in a finally block, so the connection is released whether or not the call
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using Models;

namespace DataLayer
{
    public class OrderItemFiles : BaseClass
    {
        public OrderItemFiles()
        {
        }

        /// <summary>
        /// Returns true only when the procedure reports at least one file created; an empty list
        /// still runs the procedure, sending a table with no rows.
        /// </summary>
        public bool createOrderItemFiles(int orderItemID, List<OrderItemFile> orderItemFiles)
        {
            int NumberOfOrderItemFilesCreated = 0;

            var conn = OpenConnection();

            try
            {
                var cmd = conn.CreateCommand();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CreateOrderItemFiles]";

                cmd.Parameters.Add(new SqlParameter("OrderItemID", orderItemID));

                // Rows are added by position below, so the order of these columns must match the
                // table type behind the procedure's table parameter.
                DataTable oitTable = new DataTable("OrderItemFiles");
                oitTable.Columns.Add("FileTypeID");
                oitTable.Columns.Add("FileTitle");
                oitTable.Columns.Add("FileName");

                foreach (var rowOrderItemFile in orderItemFiles)
                {
                    oitTable.Rows.Add(new object[] { rowOrderItemFile.FileTypeID,
                                                     Utils.EmptyString2DBNull(rowOrderItemFile.FileTitle),
                                                     rowOrderItemFile.FileName
                    });
                }

                SqlParameter oitTableParameter = cmd.Parameters.AddWithValue("OrderItemFilesTableParameter", oitTable);
                // Structured sends the DataTable as a table-valued parameter.
                oitTableParameter.SqlDbType = SqlDbType.Structured;

                SqlParameter numberOfOrderItemFilesCreated = cmd.Parameters.Add(new SqlParameter("NumberOfOrderItemFilesCreated", SqlDbType.Int));
                numberOfOrderItemFilesCreated.Direction = ParameterDirection.Output;

                cmd.ExecuteNonQuery();

                // A NULL output, as when the procedure never sets it, counts as zero files and so
                // as failure.
                NumberOfOrderItemFilesCreated = System.Convert.IsDBNull(numberOfOrderItemFilesCreated.Value) ? 0 : (int)numberOfOrderItemFilesCreated.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally { CloseConnection(conn); }

            return NumberOfOrderItemFilesCreated > 0;
        }

        /// <summary>
        /// Success means a return value of exactly 1; a zero, a larger count or any error during
        /// execution all give false instead of an exception.
        /// </summary>
        public bool deleteOrderItemFile(int orderItemFileID)
        {
            int numberOfDeletedRows = 0;

            var conn = OpenConnection();

            try
            {
                var cmd = conn.CreateCommand();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteOrderItemFile]";

                cmd.Parameters.Add(new SqlParameter("OrderItemFileID", orderItemFileID));
                SqlParameter retValue = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retValue.Direction = ParameterDirection.ReturnValue;

                // This inner catch swallows execution errors and a return value that will not cast
                // to int, so the outer catch only sees failures while building the command.
                try
                {
                    cmd.ExecuteNonQuery();
                    numberOfDeletedRows = (int)retValue.Value;
                }
                catch
                {
                    numberOfDeletedRows = 0;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally { CloseConnection(conn); }
            
            return numberOfDeletedRows == 1;
        }

        /// <summary>
        /// FileID and FileTypeID must be non-null ints or the cast throws. FileURL joins the
        /// FilesURL40 setting, an Orders folder and the file name, so setting B and name a.pdf give
        /// B/Orders/a.pdf; a NULL FileName leaves both FileName and FileURL null.
        /// </summary>
        public List<OrderItemFile> ProcessOrderItemDataRows(IEnumerable<DataRow> rowsOrderItemFile)
        {
            List<OrderItemFile> orderItemFiles = new List<OrderItemFile>();
            OrderItemFile orderItemFile;

            foreach (DataRow dr in rowsOrderItemFile)
            {
                orderItemFile = new OrderItemFile
                {
                    FileID = (int)dr["FileID"],
                    FileTypeID = (int)dr["FileTypeID"],
                    FileTypeName = dr["FileTypeName"].ToString(),
                    FileTitle = dr["FileTitle"] != DBNull.Value ? dr["FileTitle"].ToString() : null,
                    FileName = dr["FileName"] != DBNull.Value ? dr["FileName"].ToString() : null,
                    FileURL = dr["FileName"] == DBNull.Value ? null :
                        System.Configuration.ConfigurationManager.AppSettings["FilesURL40"] + "/" + "Orders" + "/" + (string)dr["FileName"],
                };

                orderItemFiles.Add(orderItemFile);
            }

            return orderItemFiles;
        }
    }
}
