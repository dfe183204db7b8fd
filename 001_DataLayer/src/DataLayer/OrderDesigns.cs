/*
 * Reads, creates and deletes order designs through stored procedures. getOrderDesigns and
 * getOrderDesign both call getOrderDesigns, which returns designs and their files as two result
 * sets. They rename those sets and hand the DataSet to ProcessDataSet, which attaches each
 * design's files through OrderDesignFiles.ProcessOrderDesignDataRows. createOrderDesign sends the
 * set fields plus the file names as a table-valued parameter and returns the new ID.
 * deleteOrderDesign reports success from the procedure's return code. Each method gets its
 * connection from OpenConnection and passes it to CloseConnection in a finally block.
 */
namespace DataLayer
{
    using Models;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;

    public class OrderDesigns : BaseClass
    {
        /// <summary>
        /// Returns one page of designs for a customer. The user filter is sent only when it has a
        /// value.
        /// </summary>
        public List<OrderDesign> getOrderDesigns(int pageSize, int pageIndex, int? userID, int customerId)
        {
            List<OrderDesign> list = new List<OrderDesign>();
            System.Data.DataSet dataSet = new System.Data.DataSet();
            SqlConnection conn = base.OpenConnection();
            try
            {
                SqlCommand command = conn.CreateCommand();
                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.CommandText = "[dbo].[getOrderDesigns]";
                command.Parameters.Add(new System.Data.SqlClient.SqlParameter("PageSize", pageSize));
                command.Parameters.Add(new System.Data.SqlClient.SqlParameter("PageIndex", pageIndex));
                command.Parameters.Add(new System.Data.SqlClient.SqlParameter("CustomerID", customerId));
                if (userID.HasValue)
                {
                    command.Parameters.Add(new System.Data.SqlClient.SqlParameter("UserID", userID));
                }
                System.Data.SqlClient.SqlDataAdapter adapter = new System.Data.SqlClient.SqlDataAdapter();
                adapter.SelectCommand = command;
                // The first result set must hold designs and the second their files, because
                // ProcessDataSet reads the tables by these mapped names; without the mappings it
                // finds no table and throws.
                adapter.TableMappings.Add("Table", "OrderDesigns");
                adapter.TableMappings.Add("Table1", "OrderDesignFiles");
                adapter.Fill(dataSet);
                list = ProcessDataSet(dataSet);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                base.CloseConnection(conn);
            }
            return list;
        }
        /// <summary>
        /// Looks up one design by ID through the same paging procedure, sending only OrderDesignID.
        /// It returns the first design produced, or null when none comes back.
        /// </summary>
        public OrderDesign getOrderDesign(int OrderDesignID)
        {
            OrderDesign orderDesign = null;
            System.Data.DataSet dataSet = new System.Data.DataSet();
            SqlConnection conn = base.OpenConnection();
            try
            {
                SqlCommand command = conn.CreateCommand();
                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.CommandText = "[dbo].[getOrderDesigns]";
                command.Parameters.Add(new System.Data.SqlClient.SqlParameter("OrderDesignID", OrderDesignID));
                System.Data.SqlClient.SqlDataAdapter adapter = new System.Data.SqlClient.SqlDataAdapter();
                adapter.SelectCommand = command;

                adapter.TableMappings.Add("Table", "OrderDesigns");
                adapter.TableMappings.Add("Table1", "OrderDesignFiles");

                adapter.Fill(dataSet);

                List<OrderDesign> list = ProcessDataSet(dataSet);

                if (list.Count > 0)
                    orderDesign = list.First();
                else
                    orderDesign = null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                base.CloseConnection(conn);
            }
            return orderDesign;
        }
        public List<OrderDesign> ProcessDataSet(System.Data.DataSet ds)
        {
            List<OrderDesign> list = new List<OrderDesign>();

            // Each design row becomes one OrderDesign. OrderDesignID is unboxed directly and must
            // not be null, while every other column maps DBNull to null.
            foreach (System.Data.DataRow row in ds.Tables["OrderDesigns"].Rows)
            {
                OrderDesign orderDesign = new OrderDesign
                {
                    OrderDesignID = (int)row["OrderDesignID"],
                    UserID = row["UserID"] == DBNull.Value ? null : (int?)row["UserID"],
                    CustomerID = row["CustomerID"] == DBNull.Value ? null : (int?)row["CustomerID"],
                    CompanyName = row["CompanyName"] == DBNull.Value ? null : row["CompanyName"].ToString(),
                    UserName = row["UserName"] == DBNull.Value ? null : row["UserName"].ToString(),
                    Email = row["Email"] == DBNull.Value ? null : row["Email"].ToString(),
                    ProductName = row["ProductName"] == DBNull.Value ? null : row["ProductName"].ToString(),
                    ArtNo = row["ArtNo"] == DBNull.Value ? null : row["ArtNo"].ToString(),
                    ProductDescription = row["ProductDescription"] == DBNull.Value ? null : row["ProductDescription"].ToString(),
                    LogoPosition= row["LogoPosition"] == DBNull.Value ? null : row["LogoPosition"].ToString(),
                    OrderDesignFiles = new OrderDesignFiles().ProcessOrderDesignDataRows(ds.Tables["OrderDesignFiles"].Select(string.Format("OrderDesignID = {0}", (int)row["OrderDesignID"]))),
                    TotalItemsCount = row["TotalItemsCount"] == DBNull.Value ? null : (int?)row["TotalItemsCount"]
                };
                list.Add(orderDesign);
            }
            return list;
        }
        /// <summary>
        /// Returns the new design's ID, or null for a null design, a DBNull output value, or a
        /// failed execution.
        /// </summary>
        public int? createOrderDesign(OrderDesign orderDesign)
        {
            if (orderDesign == null)
                return null;
            int? newID = null;

            SqlConnection conn = base.OpenConnection();
            try
            {
                SqlCommand command = conn.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[CreateOrderDesign]";

                // Only the fields that are set are sent, so the procedure receives no parameter
                // for a null field.
                if (orderDesign.UserID.HasValue)
                    command.Parameters.Add(new SqlParameter("UserID", orderDesign.UserID));

                if (orderDesign.CustomerID.HasValue)
                    command.Parameters.Add(new SqlParameter("CustomerID", orderDesign.CustomerID));

                if (orderDesign.CompanyName != null)
                    command.Parameters.Add(new SqlParameter("CompanyName", orderDesign.CompanyName));

                if (orderDesign.UserName != null)
                    command.Parameters.Add(new SqlParameter("UserName", orderDesign.UserName));

                if (orderDesign.Email != null)
                    command.Parameters.Add(new SqlParameter("Email", orderDesign.Email));

                if (orderDesign.ProductName != null)
                    command.Parameters.Add(new SqlParameter("ProductName", orderDesign.ProductName));

                if (orderDesign.ArtNo != null)
                    command.Parameters.Add(new SqlParameter("ArtNo", orderDesign.ArtNo));

                if (orderDesign.ProductDescription != null)
                    command.Parameters.Add(new SqlParameter("ProductDescription", orderDesign.ProductDescription));

                if (orderDesign.LogoPosition != null)
                    command.Parameters.Add(new SqlParameter("LogoPosition", orderDesign.LogoPosition));

                if (orderDesign.OrderDesignFiles != null)
                {
                    // The four untyped columns are matched to the server's table type by position,
                    // so their order must follow that type's column order.
                    DataTable dataTableOrderDesignFiles = new DataTable("OrderDesignFiles");
                    dataTableOrderDesignFiles.Columns.Add("OrderDesignFileID");
                    dataTableOrderDesignFiles.Columns.Add("OrderDesignID");
                    dataTableOrderDesignFiles.Columns.Add("FileName");
                    dataTableOrderDesignFiles.Columns.Add("Action");

                    foreach (OrderDesignFile orderDesignFile in orderDesign.OrderDesignFiles)
                    {
                        // Both ID columns are left null for new files, and every row is tagged
                        // with the action "insert".
                        dataTableOrderDesignFiles.Rows.Add(null //OrderDesignFileID not needed
                                                       , null //OrderDesignID not needed
                                                       , orderDesignFile.FileName
                                                       , "insert");
                    }
                    SqlParameter tvpParam2 = command.Parameters.AddWithValue("OrderDesignFilesTableParameter", dataTableOrderDesignFiles);
                    // Marking the parameter Structured makes SqlClient send the DataTable as a
                    // table-valued parameter.
                    tvpParam2.SqlDbType = System.Data.SqlDbType.Structured;

                }

                // The procedure writes the new design's ID into this output parameter.
                SqlParameter @retVal = command.Parameters.Add(new SqlParameter("OrderDesignID", System.Data.SqlDbType.Int));
                @retVal.Direction = ParameterDirection.Output;
                try
                {
                    // An exception from ExecuteNonQuery is caught and discarded here, so a failed
                    // insert returns null instead of throwing.
                    command.ExecuteNonQuery();

                    newID = Convert.IsDBNull(@retVal.Value) ? null : (int?)@retVal.Value;
                }
                catch
                { }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                base.CloseConnection(conn);
            }
            return newID;
        }
        /// <summary>
        /// Deletes one design and returns true only when the procedure's return code is 1.
        /// </summary>
        public bool deleteOrderDesign(int OrderDesignID)
        {
            int retValue = 0;

            SqlConnection conn = base.OpenConnection();
            try
            {
                SqlCommand command = conn.CreateCommand();
                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.CommandText = "[dbo].[DeleteOrderDesign]";
                command.Parameters.Add(new System.Data.SqlClient.SqlParameter("OrderDesignID", OrderDesignID));
                // A ReturnValue parameter captures the integer the procedure returns; any code
                // other than 1, including 0, makes the method return false.
                System.Data.SqlClient.SqlParameter val = command.Parameters.Add("@ReturnVal", System.Data.SqlDbType.Int);
                val.Direction = System.Data.ParameterDirection.ReturnValue;
                command.ExecuteNonQuery();
                retValue = (int)val.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                base.CloseConnection(conn);
            }
            return retValue == 1;
        }
    }
}
