/*
 * Reads and writes the warehouse-integration purchase-order queue and delivery-note data through
 * SQL Server stored procedures. Each public method opens a connection with OpenConnection, builds
 * a stored-procedure command on it and closes the connection in a finally block, so the connection
 * is released even when the call throws. Read methods fill a DataSet through a fresh
 * SqlDataAdapter and pass the first result set to DataTableUtils to build typed lists. The update
 * method serializes its collections to JSON before sending them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Models.WarehouseIntegration;
using System.Linq;
using System.Web;
using Newtonsoft.Json;
using Models;
using CommonDLL;

namespace DataLayer
{
    public class WarehouseIntegrationPurchaseOrder : BaseClass
    {
        /// <summary>
        /// Queues one delivery-note document and returns the integer the procedure selects as its
        /// scalar result. Any value of zero or below is treated as a failed insert and raised as an
        /// exception. If the procedure returns no row, ExecuteScalar yields null and the unboxing
        /// cast throws before that check.
        /// </summary>
        public int AddOrderDocumentToDeliveryList(WarehouseIntegrationPurchaseOrderQueue delivery)
        {
            var result = 0;
            var conn = OpenConnection();

            try
            {
                var cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[WarehouseIntegrationAddPOToQueue]";
                cmd.Parameters.Add(new SqlParameter("DeliveryNoteId", delivery.DeliveryNoteId));
                cmd.Parameters.Add(new SqlParameter("DeliveryNoteNumber", delivery.DeliveryNoteNumber));
                cmd.Parameters.Add(new SqlParameter("WarehouseId", delivery.WarehouseId));
                cmd.Parameters.Add(new SqlParameter("CustomerId", delivery.CustomerId));
                cmd.Parameters.Add(new SqlParameter("Status", delivery.State));
                cmd.Parameters.Add(new SqlParameter("FaultResults", delivery.FaultResults));
                // A null quantities value and a null supplier order number are both sent as the
                // JSON empty-array text "[]", not as null. The other fields go through as they
                // are.
                cmd.Parameters.Add(new SqlParameter("PurchaseOrderItemResultQuanties", delivery.PurchaseOrderItemResultQuanties ?? "[]"));
                cmd.Parameters.Add(new SqlParameter("SupplierOrderNumber", delivery.SupplierOrderNumber ?? "[]"));
                cmd.Parameters.Add(new SqlParameter("ProductsProductionToIspMap", delivery.ProductsProductionToIspMap));

                result = (int)cmd.ExecuteScalar();

                if (result <= 0)
                {
                    throw new Exception("Error inserting data into WarehouseIntegrationPurchaseOrderQueue!");
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                CloseConnection(conn);
            }

            return result;
        }

        /// <summary>
        /// The enum is cast to its integer value for the State parameter. The result may be empty
        /// but is passed on as whatever list the row mapping builds.
        /// </summary>
        public List<WarehouseIntegrationPurchaseOrderQueue> GetInState(PurchaseOrderState state, int customerId, int warehouseId)
        {
            List<WarehouseIntegrationPurchaseOrderQueue> result;
            var conn = OpenConnection();

            try
            {
                var cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[WarehouseIntegrationGetPOByState]";
                cmd.Parameters.Add(new SqlParameter("State", (int)state));
                cmd.Parameters.Add(new SqlParameter("CustomerId", customerId));
                cmd.Parameters.Add(new SqlParameter("WarehouseId", warehouseId));
                var da = new SqlDataAdapter();
                da.SelectCommand = cmd;

                result = ProcessWarehouseIntegrationPurchaseOrderQueueSqlDataAdapter(da);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                CloseConnection(conn);
            }

            return result;
        }

        /// <summary>
        /// Takes no state argument. The procedure itself selects which states are returned for the
        /// given customer and warehouse.
        /// </summary>
        public List<WarehouseIntegrationPurchaseOrderQueue> GetInSentToWarehouseAndStartedReceivingStates(int customerId, int warehouseId)
        {
            List<WarehouseIntegrationPurchaseOrderQueue> result;
            var conn = OpenConnection();

            try
            {
                var cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[WarehouseIntegrationGetPOBySentAndReadyState]";
                cmd.Parameters.Add(new SqlParameter("CustomerId", customerId));
                cmd.Parameters.Add(new SqlParameter("WarehouseId", warehouseId));
                var da = new SqlDataAdapter();
                da.SelectCommand = cmd;

                result = ProcessWarehouseIntegrationPurchaseOrderQueueSqlDataAdapter(da);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                CloseConnection(conn);
            }

            return result;
        }

        /// <summary>
        /// Returns the first mapped row, or null when the procedure returns no rows. Any further
        /// rows with the same number are ignored.
        /// </summary>
        public WarehouseIntegrationPurchaseOrderQueue GetWarehouseDeliveryOrderDocumentByDnNumber(string deliveryNoteNumber)
        {
            WarehouseIntegrationPurchaseOrderQueue result = null;
            var conn = OpenConnection();

            try
            {
                var cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[WarehouseIntegrationGetPOByDNNumber]";
                cmd.Parameters.Add(new SqlParameter("DeliveryNoteNumber", deliveryNoteNumber));
                var da = new SqlDataAdapter();
                da.SelectCommand = cmd;

                result = ProcessWarehouseIntegrationPurchaseOrderQueueSqlDataAdapter(da).FirstOrDefault();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                CloseConnection(conn);
            }

            return result;
        }

        /// <summary>
        /// Returns the affected-row count reported by ExecuteNonQuery. That count is -1 when the
        /// procedure suppresses row counts with SET NOCOUNT ON.
        /// </summary>
        public int UpdateOrderDocumenStatus(PurchaseOrderUpdateDTO request)
        {
            var result = 0;

            var conn = OpenConnection();

            try
            {
                // Newtonsoft serializes a null collection to the text "null", not to "[]". An
                // empty list becomes "[]", so the procedure can receive either form.
                var faultResults = JsonConvert.SerializeObject(request.FaultResults);
                var quantities = JsonConvert.SerializeObject(request.PurchaseOrderItemResultQuanties);
                var cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[WarehouseIntegrationUpdatePOState]";
                cmd.Parameters.Add(new SqlParameter("DeliveryNoteNumber", request.DeliveryNoteNumber));
                cmd.Parameters.Add(new SqlParameter("State", request.State));
                // WarehouseDocumentId is passed through Utils.EmptyString2DBNull before it becomes
                // a parameter value.
                cmd.Parameters.Add(new SqlParameter("WarehouseDocumentId", Utils.EmptyString2DBNull(request.WarehouseDocumentId)));
                cmd.Parameters.Add(new SqlParameter("FaultResults", faultResults));
                cmd.Parameters.Add(new SqlParameter("PurchaseOrderItemResultQuanties", quantities));
                result = cmd.ExecuteNonQuery();
            }
            catch(Exception e)
            {
                throw e;
            }
            finally
            {
                CloseConnection(conn);
            }

            return result;
        }

        /// <summary>
        /// Shared by the three queue readers. Only the first result set is mapped and converted,
        /// and any further result sets returned by the procedure are not read.
        /// </summary>
        private List<WarehouseIntegrationPurchaseOrderQueue> ProcessWarehouseIntegrationPurchaseOrderQueueSqlDataAdapter(SqlDataAdapter da)
        {
            var ds = new DataSet();
            // A DataAdapter names its first filled table "Table", then "Table1" and so on. The
            // empty key therefore maps the first result set to "DocumentIds", and the same key
            // later finds that table in the DataSet.
            var sectionTables = new Dictionary<string, string> { { "", "DocumentIds" } };

            foreach (var table in sectionTables)
            {
                // The adapter is created new for each call, so adding the mapping here never meets
                // an existing mapping of the same name.
                da.TableMappings.Add("Table" + table.Key, table.Value);
            }
            // The connection is already open at this point, so Fill uses it and leaves it open.
            // The caller's finally block closes it.
            da.Fill(ds);

            var util = new DataTableUtils();
            var result = util.ProcessDataTable<WarehouseIntegrationPurchaseOrderQueue>(ds.Tables[sectionTables[""]]);

            return result;
        }

        /// <summary>
        /// Looks up delivery notes by number in one call by sending all numbers as a table-valued
        /// parameter. It then parses each row's InvoiceData JSON into WhiOrderDto.
        /// </summary>
        public List<DeliveryNoteToWarehouse> GetDeliveryNotes(List<DeliveryNoteNumberDTO> deliveryNotes)
        {
            var result = new List<DeliveryNoteToWarehouse>();

            var conn = OpenConnection();

            try
            {
                var cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetInvoicesByNumbers]";

                // Table-valued parameter columns are matched to the server table type by position.
                // This single string column must line up with the type the procedure expects.
                DataTable dtDTOList = new DataTable("dtInvoiceId");
                dtDTOList.Columns.Add("InvoiceNumber", typeof(string));

                // Duplicate numbers are added as separate rows, and an empty input list sends an
                // empty table.
                foreach (DeliveryNoteNumberDTO dtDTORow in deliveryNotes)
                {
                    DataRow dtDTODR = dtDTOList.NewRow();
                    dtDTODR["InvoiceNumber"] = dtDTORow.DeliveryNoteNumber;
                    dtDTOList.Rows.Add(dtDTODR);
                }

                var sqlParameter = cmd.Parameters.AddWithValue("invoicesNumbers", dtDTOList);
                // Without SqlDbType.Structured, the DataTable would not be sent as a table-valued
                // parameter.
                sqlParameter.SqlDbType = SqlDbType.Structured;

                var da = new SqlDataAdapter();
                da.SelectCommand = cmd;

                result = ProcessInvoicesDataDataSet(da);

                foreach (var deliveryNote in result)
                {
                    // Invalid JSON in InvoiceData throws here and stops the loop. The exception
                    // reaches the caller after the finally block closes the connection.
                    deliveryNote.WhiOrderDto = JsonConvert.DeserializeObject<WhiOrderDTO>(deliveryNote.InvoiceData);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                CloseConnection(conn);
            }

            return result;
        }

        /// <summary>
        /// Works the same way as the queue reader but maps the first result set to
        /// "DeliveryNoteToWarehouse" rows. The JSON parsing is left to GetDeliveryNotes.
        /// </summary>
        private List<DeliveryNoteToWarehouse> ProcessInvoicesDataDataSet(SqlDataAdapter da)
        {
            var ds = new DataSet();
            var sectionTables = new Dictionary<string, string> { { "", "DeliveryNoteToWarehouse" } };

            foreach (var table in sectionTables)
            {
                da.TableMappings.Add("Table" + table.Key, table.Value);
            }
            da.Fill(ds);

            var util = new DataTableUtils();
            var result = util.ProcessDataTable<DeliveryNoteToWarehouse>(ds.Tables[sectionTables[""]]);

            return result;
        }
    }
}
