/*
 * Provides data access for invoices, orders and suborders. Most methods run a stored procedure and
 * return the raw DataSet or DataTable it fills; a few run inline SQL against the Orders, Invoices,
 * Suborders and Customers tables. Every method opens its own connection through the base class and
 * closes it in a finally block, so calls share no state and may come in any order. Failure
 * handling differs by method: some rethrow the original exception, some wrap its full text in a
 * new Exception, and some discard it and return whatever was filled. GetSupplierIDsByProductIDs
 * instead reads rows through a data reader into the nested ProductSupplier type.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.Dynamic;
using System.Linq.Expressions;
using System.Runtime.Remoting.Contexts;
using DataLayer;
namespace DataLayer
{
    public class Invoices : BaseClass
    {
        public Invoices() { }
        /// <summary>
        /// A null subOrderID becomes a null-valued parameter, which SqlClient does not send, so the
        /// procedure falls back to its default for SubOrderID. Every result set is returned under
        /// the adapter's default names Table, Table1 and so on.
        /// </summary>
        public DataSet getInvoice(int orderID, string invoiceType, int? subOrderID)
        {

            DataSet dsType = new DataSet();

            SqlConnection connection = OpenConnection();
            try
            {
                // Prepare the Command
                SqlCommand sqlComm = connection.CreateCommand();
                sqlComm.CommandType = System.Data.CommandType.StoredProcedure;
                sqlComm.CommandText = "[dbo].[GetInvoice]";

                // Add Parameters
                sqlComm.Parameters.Add(new SqlParameter("OrderID", orderID));
                sqlComm.Parameters.Add(new SqlParameter("InvoiceType", invoiceType));
                sqlComm.Parameters.Add(new SqlParameter("SubOrderID", subOrderID));

                // Read Data from SP
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = sqlComm;
                da.Fill(dsType);
            }
            catch (Exception exp)
            {
                // The new Exception carries the original's full text, stack trace included, as its
                // message but loses the original exception type.
                throw new Exception(exp.ToString());
            }
            finally
            {
                CloseConnection(connection);
            }

            return dsType;
        }

        /// <summary>
        /// Returns whatever result sets CreateInvoice produces. IDs of zero or less are sent as
        /// null-valued parameters, while the shipment flag and dispatch date are added only when
        /// they have values.
        /// </summary>
        public System.Data.DataSet createInvoice(int orderID, string invoiceData, string invoiceType,string OrderNumber,int subOrderID, string currentInvdetails, int orderItemID, bool? isShipmentInvoice, DateTime? dispatchDate)
        {
            System.Data.DataSet returnDataSet = new System.Data.DataSet();

            // The Prefix is the text before the first hyphen: "AB-1042-3" gives "AB", and a number
            // with no hyphen is sent whole. A null OrderNumber throws here, before any connection
            // is opened.
            string[] OrderNum = OrderNumber.Split('-');
            string Prefix = OrderNum[0];

            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand sqlComm = connection.CreateCommand();
                sqlComm.CommandType = System.Data.CommandType.StoredProcedure;
                sqlComm.CommandText = "[dbo].[CreateInvoice]";

                // Add Parameters
                sqlComm.Parameters.Add(new SqlParameter("InvoiceType", invoiceType));
                sqlComm.Parameters.Add(new SqlParameter("InvoiceData", invoiceData));
                sqlComm.Parameters.Add(new SqlParameter("OrderID", orderID));
                sqlComm.Parameters.Add(new SqlParameter("OrderNumber", OrderNumber));
                sqlComm.Parameters.Add(new SqlParameter("Prefix", Prefix));
                sqlComm.Parameters.Add(new SqlParameter("CurrentINVDetails", currentInvdetails != null ? currentInvdetails : null));
                // A zero or negative subOrderID becomes a null-valued parameter that SqlClient
                // leaves unsent, so the procedure's default applies; OrderItemID below follows the
                // same rule.
                if (subOrderID > 0)
                {
                    sqlComm.Parameters.Add(new SqlParameter("SubOrderID", subOrderID));
                }
                else
                {
                    sqlComm.Parameters.Add(new SqlParameter("SubOrderID", null));
                }

                if (orderItemID>0)
                {
                    sqlComm.Parameters.Add(new SqlParameter("OrderItemID", orderItemID));
                }
                else
                {
                    sqlComm.Parameters.Add(new SqlParameter("OrderItemID", null));
                }
                // Unlike the IDs above, these two parameters are left out of the command entirely
                // when null.
                if (isShipmentInvoice != null)
                    sqlComm.Parameters.Add(new SqlParameter("IsShipmentInvoice", isShipmentInvoice));
                if (dispatchDate != null)
                    sqlComm.Parameters.Add(new SqlParameter("DispatchDate", dispatchDate));

                // Read Data from SP
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = sqlComm;
                da.Fill(returnDataSet);
            }

            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {

                CloseConnection(connection);
            }

            return returnDataSet;
        }

        /// <summary>
        /// Returns the first result set of GetDeleteOrderAmountStatus only when it has rows;
        /// otherwise it returns a new empty DataTable, so callers can test Rows.Count without a
        /// null check.
        /// </summary>
        public System.Data.DataTable getOrderItemsStatus(int? orderID, int? orderItemID)
        {

            System.Data.DataSet returnDataSet = new System.Data.DataSet();
            System.Data.DataTable returnDataTable = new System.Data.DataTable();

            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand sqlComm = connection.CreateCommand();
                sqlComm.CommandType = System.Data.CommandType.StoredProcedure;
                sqlComm.CommandText = "[dbo].[GetDeleteOrderAmountStatus]";

                // Add Parameters
                sqlComm.Parameters.Add(new SqlParameter("OrderID", orderID));
                sqlComm.Parameters.Add(new SqlParameter("OrderItemID", orderItemID));

                // Read Data from SP
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = sqlComm;
                da.Fill(returnDataSet);
            }
            catch (Exception exp)
            {

                throw exp;
            }
            finally
            {
                CloseConnection(connection);
            }
            if (returnDataSet.Tables[0].Rows.Count > 0)
            {
                returnDataTable = returnDataSet.Tables[0];
            }

            return returnDataTable;
        }

        /// <summary>
        /// Returns every order that is not deleted, has a language code and has OrderStatusID 3,
        /// leaving out the orders of one fixed email address. The result is a single table named
        /// Table.
        /// </summary>
        public DataSet getOrders()
        {


            DataSet dsOrder = new DataSet();

            SqlConnection connection = OpenConnection();
            try
            {
                // Prepare the Command
                string strSql = "Select OrderID,LanguageCode,isDeleted, Email,UserID,OrderStatusID from Orders " +
                    " where isDeleted = 0 and LanguageCode is not null AND OrderStatusID= 3 "+
                    " AND Email NOT IN ('excluded.user@mail.example')";

                // The using block disposes only the command; the connection is still closed by
                // CloseConnection in the finally block.
                using (SqlCommand sqlComm = new SqlCommand(strSql, connection))
                {

                    SqlDataAdapter da = new SqlDataAdapter(sqlComm);
                    da.Fill(dsOrder);

                }
            }
            catch (Exception exp)
            {
                throw new Exception(exp.ToString());
            }
            finally
            {
                CloseConnection(connection);
            }

            return dsOrder;
        }
        /// <summary>
        /// Loads every column of every invoice whose InvoiceTypeID is 2, with no further filter.
        /// </summary>
        public DataSet getInvoices()
        {


            DataSet dsOrder = new DataSet();

            SqlConnection connection = OpenConnection();
            try
            {
                // Prepare the Command
                string strSql = "select * from Invoices where InvoiceTypeID = 2";

                using (SqlCommand sqlComm = new SqlCommand(strSql, connection))
                {

                    SqlDataAdapter da = new SqlDataAdapter(sqlComm);
                    da.Fill(dsOrder);

                }
            }
            catch (Exception exp)
            {
                throw new Exception(exp.ToString());
            }
            finally
            {
                CloseConnection(connection);
            }

            return dsOrder;
        }

        /// <summary>
        /// Serializes invData with Json.NET, dropping null-valued properties, and overwrites
        /// InvoiceData of the given invoice. For example, an object with A = 1 and B = null is
        /// stored as {"A":1}. Returns true once the statement executes, whether or not a row
        /// matched.
        /// </summary>
        public bool updateInvoice(int InvoiceID, Object invData)
        {
            bool objResult = false;
            string updateData = Newtonsoft.Json.JsonConvert.SerializeObject(invData, Newtonsoft.Json.Formatting.None, new Newtonsoft.Json.JsonSerializerSettings { NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore });
            SqlConnection connection = OpenConnection();
            try
            {

                string strSql = "Update Invoices SET InvoiceData= @InvoiceData where InvoiceID = "+InvoiceID.ToString();

                using (SqlCommand sqlComm = new SqlCommand(strSql, connection))
                {
                    sqlComm.Parameters.Add(new SqlParameter("InvoiceData", updateData));
                    sqlComm.ExecuteNonQuery();
                    objResult = true;

                }
            }
            catch (Exception exp)
            {
                throw new Exception(exp.ToString());
            }
            finally
            {
                CloseConnection(connection);
            }

            return objResult;
        }

        /// <summary>
        /// Flags one invoice as sent to the user. Like updateInvoice, it returns true as soon as
        /// the update executes, however many rows changed.
        /// </summary>
        public bool SetInvoiceAsSentToUser(int InvoiceID)
        {
            bool objResult = false;

            SqlConnection connection = OpenConnection();
            try
            {

                string strSql = "UPDATE Invoices " +
                                "SET isSentToUser = 1 " +
                                "WHERE InvoiceID = " + InvoiceID.ToString();

                using (SqlCommand sqlComm = new SqlCommand(strSql, connection))
                {
                    sqlComm.ExecuteNonQuery();
                    objResult = true;
                }
            }
            catch (Exception exp)
            {
                throw new Exception(exp.ToString());
            }
            finally
            {
                CloseConnection(connection);
            }

            return objResult;
        }
        /// <summary>
        /// Finds the suborder with the given number and its order's language code. The left join
        /// keeps the row when the suborder has no type-2 invoice, leaving InvoiceID and InvoiceData
        /// as DBNull.
        /// </summary>
        public DataTable getOrderID(string subOrderNumber)
        {

            DataSet ds = new DataSet();
            DataTable dtOrders = new DataTable();

            SqlConnection connection = OpenConnection();
            try
            {

                string strquery = "select sb.OrderID , sb.SubOrderID ,o.LanguageCode, i.InvoiceID, i.InvoiceData from Suborders sb inner join Orders o on o.OrderId = sb.OrderID left join Invoices i on i.SubOrderID = sb.SubOrderID and i.InvoiceTypeId=2 where sb.SubOrdernumber = @SubOrderNumber";


                using (SqlCommand sqlComm = new SqlCommand(strquery, connection))
                {
                    // A null number is sent as an empty string, so the parameter always carries a
                    // value and simply matches no suborder.
                    sqlComm.Parameters.Add(new SqlParameter("SubOrderNumber", subOrderNumber ?? string.Empty));

                    SqlDataAdapter da = new SqlDataAdapter(sqlComm);
                    da.Fill(ds);

                }
            }
            catch (Exception exp)
            {
                throw new Exception(exp.ToString());
            }
            finally
            {
                CloseConnection(connection);
            }
            // Only a non-empty first table replaces the initial DataTable, so no match returns a
            // table with no columns and no rows.
            if (ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    dtOrders = ds.Tables[0];
                }
            }

            return dtOrders;
        }
        /// <summary>
        /// Joins invoices on the order rather than the suborder, so one row comes back per type-2
        /// invoice of the parent order; OrderWise holds that invoice's own SubOrderID. The inner
        /// join means an order with no such invoice returns the empty table. The left join to
        /// Customers leaves the payment-term fields DBNull when no customer matches.
        /// </summary>
        public DataTable getOrderIDWithStatus(string subOrderNumber)
        {

            DataSet ds = new DataSet();
            DataTable dtOrders = new DataTable();

            SqlConnection connection = OpenConnection();
            try
            {

                string strquery = "select i.InvoiceID,i.SubOrderID AS OrderWise, sb.OrderID , sb.SubOrderID ,o.LanguageCode, i.isShipmentInvoice, c.PaymentTermsNumberOfDays, c.ChangeDeliveryDateText from Suborders sb inner join Orders o on o.OrderId = sb.OrderID inner join Invoices i on i.orderID = o.OrderID left join Customers c on c.CustomerID = o.CustomerID where   i.InvoiceTypeId=2 AND sb.SubOrdernumber = @SubOrderNumber";

                
                using (SqlCommand sqlComm = new SqlCommand(strquery, connection))
                {
                    sqlComm.Parameters.Add(new SqlParameter("SubOrderNumber", subOrderNumber ?? string.Empty));

                    SqlDataAdapter da = new SqlDataAdapter(sqlComm);
                    da.Fill(ds);

                }
            }
            catch (Exception exp)
            {
                throw new Exception(exp.ToString());
            }
            finally
            {
                CloseConnection(connection);
            }
            if (ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    dtOrders = ds.Tables[0];
                }
            }

            return dtOrders;
        }

        /// <summary>
        /// Any exception is discarded, so a failed call returns an empty or partly filled DataSet
        /// instead of throwing. getInvoicesByOrder and getInvoiceByNumber below follow the same
        /// rule.
        /// </summary>
        public DataSet getInvoicesBySubOrder(int subOrderID, string invoiceType)
        {
            DataSet returnDataSet = new DataSet();

            SqlConnection connection = OpenConnection();
            try
            {
                // Prepare the Command
                SqlCommand sqlComm = connection.CreateCommand();
                sqlComm.CommandType = System.Data.CommandType.StoredProcedure;
                sqlComm.CommandText = "[dbo].[GetInvoicesBySubOrder]";

                // Add Parameters
                sqlComm.Parameters.Add(new SqlParameter("SubOrderID", subOrderID));
                sqlComm.Parameters.Add(new SqlParameter("InvoiceType", invoiceType));

                // Read Data from SP
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = sqlComm;
                da.Fill(returnDataSet);
            }
            catch
            { }
            finally
            {
                CloseConnection(connection);
            }


            return returnDataSet;
        }
        public DataSet getInvoicesByOrder(int orderID, string invoiceType)
        {
            DataSet returnDataSet = new DataSet();

            SqlConnection connection = OpenConnection();
            try
            {
                // Prepare the Command
                SqlCommand sqlComm = connection.CreateCommand();
                sqlComm.CommandType = System.Data.CommandType.StoredProcedure;
                sqlComm.CommandText = "[dbo].[GetInvoicesByOrder]";

                // Add Parameters
                sqlComm.Parameters.Add(new SqlParameter("OrderID", orderID));
                sqlComm.Parameters.Add(new SqlParameter("InvoiceType", invoiceType));

                // Read Data from SP
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = sqlComm;
                da.Fill(returnDataSet);
            }
            catch { }
            finally
            {
                CloseConnection(connection);
            }

            return returnDataSet;
        }
        /// <summary>
        /// A null list returns null rather than an empty DataSet. The IDs go to the same
        /// GetInvoicesByOrder procedure as getInvoicesByOrder, but as a structured parameter named
        /// OrderIDs with one row per ID. Exceptions are discarded here as well.
        /// </summary>
        public DataSet getInvoicesByOrderIDs(List<int> OrderIDs, string invoiceType)
        {
            if (OrderIDs == null)
                return null;

            DataSet returnDataSet = new DataSet();

            SqlConnection connection = OpenConnection();
            try
            {
                // Prepare the Command
                SqlCommand sqlComm = connection.CreateCommand();
                sqlComm.CommandType = System.Data.CommandType.StoredProcedure;
                sqlComm.CommandText = "[dbo].[GetInvoicesByOrder]";

                // Add Parameters
                DataTable dataTable = new DataTable("Orders");
                dataTable.Columns.Add("OrderID");

                foreach (int orderId in OrderIDs)
                {
                    dataTable.Rows.Add(orderId);
                }

                SqlParameter parameter = sqlComm.Parameters.AddWithValue("OrderIDs", dataTable);
                parameter.SqlDbType = SqlDbType.Structured;

                sqlComm.Parameters.Add(new SqlParameter("InvoiceType", invoiceType));

                // Read Data from SP
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = sqlComm;
                da.Fill(returnDataSet);
            }
            catch { }
            finally
            {
                CloseConnection(connection);
            }

            return returnDataSet;
        }

        public DataSet getInvoiceByNumber(string invoiceNumber)
        {
            DataSet returnDataSet = new DataSet();

            SqlConnection connection = OpenConnection();
            try
            {
                // Prepare the Command
                SqlCommand sqlComm = connection.CreateCommand();
                sqlComm.CommandType = System.Data.CommandType.StoredProcedure;
                sqlComm.CommandText = "[dbo].[GetInvoiceByNumber]";

                // Add Parameters
                sqlComm.Parameters.Add(new SqlParameter("InvoiceNumber", invoiceNumber));

                // Read Data from SP
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = sqlComm;
                da.Fill(returnDataSet);
            }
            catch { }
            finally
            {
                CloseConnection(connection);
            }

            return returnDataSet;
        }

        /// <summary>
        /// Returns the first result set of GetInvoiceByID when it has rows, otherwise an empty
        /// DataTable; errors are wrapped and rethrown.
        /// </summary>
        public System.Data.DataTable getNewInvoice(int InvoiceID)
        {

            System.Data.DataSet dsReOrder = new System.Data.DataSet();
            System.Data.DataTable dtReOrder = new System.Data.DataTable();

            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand sqlComm = connection.CreateCommand();
                sqlComm.CommandType = System.Data.CommandType.StoredProcedure;
                sqlComm.CommandText = "[dbo].[GetInvoiceByID]";

                // Add Parameters
                sqlComm.Parameters.Add(new SqlParameter("InvoiceID", InvoiceID));

                // Read Data from SP
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = sqlComm;
                da.Fill(dsReOrder);
            }
            catch (Exception exp)
            {

                throw new Exception(exp.ToString());
            }
            finally
            {
                CloseConnection(connection);
            }
            if (dsReOrder.Tables[0].Rows.Count > 0)
            {
                dtReOrder = dsReOrder.Tables[0];
            }

            return dtReOrder;
        }


        /// <summary>
        /// Fills a DataTable directly, so only the procedure's first result set is kept. Returns
        /// the InvoiceID of its first row, or 0 when there are no rows, so 0 doubles as the
        /// not-found value.
        /// </summary>
        public int getInvoiceIDbysuborder(int suborderID)
        {

            System.Data.DataTable returnDataSet = new System.Data.DataTable();
            int InvoiceID = 0;

            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand sqlComm = connection.CreateCommand();
                sqlComm.CommandType = System.Data.CommandType.StoredProcedure;
                sqlComm.CommandText = "[dbo].[GetInvoiceIDbysuborder]";

                // Add Parameters
                sqlComm.Parameters.Add(new SqlParameter("SubOrderID", suborderID));

                // Read Data from SP
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = sqlComm;
                da.Fill(returnDataSet);
            }
            catch (Exception exp)
            {

                throw new Exception(exp.ToString());
            }
            finally
            {
                CloseConnection(connection);
            }
            if (returnDataSet.Rows.Count != 0)
            {

                // Convert.ToInt32 accepts any numeric type the column holds, where a direct cast
                // would need exactly int.
                InvoiceID = Convert.ToInt32(returnDataSet.Rows[0]["InvoiceID"]);

            }

            return InvoiceID;
        }




        /// <summary>
        /// Reads the procedure's RETURN value after execution. The delete counts as done only when
        /// that value is exactly 1, so a return of 0 or 2 both give false.
        /// </summary>
        public bool deleteInvoice(int InvoiceID)
        {
            int updateCount = 0;

            SqlConnection connection = OpenConnection();
            try
            {
                // Prepare the Command
                SqlCommand sqlComm = connection.CreateCommand();
                sqlComm.CommandType = System.Data.CommandType.StoredProcedure;
                sqlComm.CommandText = "[dbo].[DeleteInvoice]";

                // Parameters
                sqlComm.Parameters.Add(new SqlParameter("InvoiceID", InvoiceID));
                SqlParameter returnParam = sqlComm.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnParam.Direction = ParameterDirection.ReturnValue;

                // Execute the Command
                sqlComm.ExecuteNonQuery();
                updateCount = (int)returnParam.Value;
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                CloseConnection(connection);
            }

            return updateCount == 1;
        }

        /// <summary>
        /// Any exception is discarded. The first result set is returned when it has rows, otherwise
        /// an empty DataTable.
        /// </summary>
        public DataTable GetInvoiceDocumentByNumber(string invoiceNumber, int invoiceTypeId)
        {
            DataSet returnDataSet = new DataSet();
            DataTable dtInvoice = new DataTable();

            SqlConnection connection = OpenConnection();
            try
            {
                // Prepare the Command
                SqlCommand sqlComm = connection.CreateCommand();
                sqlComm.CommandType = System.Data.CommandType.StoredProcedure;
                sqlComm.CommandText = "[dbo].[GetInvoiceDocumentByNumber]";

                // Add Parameters
                sqlComm.Parameters.Add(new SqlParameter("InvoiceNumber", invoiceNumber));
                sqlComm.Parameters.Add(new SqlParameter("InvoiceTypeID", invoiceTypeId));

                // Read Data from SP
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = sqlComm;
                da.Fill(returnDataSet);
            }
            catch { }
            finally
            {
                CloseConnection(connection);
            }

            if (returnDataSet.Tables[0].Rows.Count > 0)
                dtInvoice = returnDataSet.Tables[0];

            return dtInvoice;
        }

        /// <summary>
        /// Sends the product IDs as a one-column structured parameter and reads each returned row
        /// into a ProductSupplier. Exceptions are discarded, so a null list or a failed query
        /// returns the pairs read so far, which may be none.
        /// </summary>
        public List<ProductSupplier> GetSupplierIDsByProductIDs(List<int> ProductIDs)
        {
            List<ProductSupplier> ProductSuppliers = new List<ProductSupplier>();

            SqlConnection connection = OpenConnection();
            try
            {
                // Prepare the Command
                SqlCommand sqlComm = connection.CreateCommand();
                sqlComm.CommandType = System.Data.CommandType.StoredProcedure;
                sqlComm.CommandText = "[dbo].[GetSupplierIDsByProductIDs]";

                // The ProductID column is added by name alone, so it is string-typed; each ID
                // becomes one row.
                DataTable dataTable = new DataTable("ProductIDs");
                dataTable.Columns.Add("ProductID");

                foreach (int productID in ProductIDs)
                {
                    dataTable.Rows.Add(productID);
                }

                SqlParameter parameter = sqlComm.Parameters.AddWithValue("ProductIDs", dataTable);
                parameter.SqlDbType = SqlDbType.Structured;

                // Execute the Command
                using (SqlDataReader reader = sqlComm.ExecuteReader())
                {

                // Convert
                while (reader.Read())
                {
                    // Each row is converted while the reader is positioned on it, so
                    // FetchProductSupplierReader must be called only after Read returns true.
                    ProductSuppliers.Add(FetchProductSupplierReader(reader));
                }

                // Close the reader
                reader.Close();
                }
            }
            catch
            { }
            finally
            {
                CloseConnection(connection);
            }


            return ProductSuppliers;
        }

        /// <summary>
        /// Needs ProductID and SupplierID columns holding non-null integers; a DBNull value makes
        /// the cast throw.
        /// </summary>
        public ProductSupplier FetchProductSupplierReader(SqlDataReader reader)
        {
            ProductSupplier objProductSupplier = new ProductSupplier()
            {
                ProductID = (int)reader["ProductID"],
                SupplierID = (int)reader["SupplierID"]
            };

            return objProductSupplier;
        }
        /// <summary>
        /// Holds one product-to-supplier pair returned by GetSupplierIDsByProductIDs. Because it is
        /// nested, outside code names it Invoices.ProductSupplier.
        /// </summary>
        public class ProductSupplier
        {
            public int ProductID { get; set; }
            public int SupplierID { get; set; }
        }
    }
}
