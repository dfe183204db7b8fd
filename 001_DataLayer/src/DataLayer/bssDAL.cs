/*
 * Reads and writes warehouse-integration records through SQL Server stored procedures and one
 * inline UPDATE, returning model objects, lists of ids or status values. Each database method gets
 * a connection from BaseClass, builds a command, and either executes it directly or passes a
 * SqlDataAdapter to a private helper that fills a DataSet, renames the default result table and
 * converts its rows. Rows are converted either by hand-written casts or through DataTableUtils,
 * which builds one DataTableMapper<T> per table and copies same-named columns into properties by
 * reflection. Every public database method closes its connection in a finally block. Most rethrow
 * failures, but the product status lookup and status update turn failures into return values.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Reflection;
using System.Web.Hosting;
using Models;
using Models.Helper;
using Models.WarehouseIntegration;
using Newtonsoft.Json;
using System.Linq;

namespace DataLayer
{
    /// <summary>
    /// Precomputes, for type T, the list of property-to-column pairs once per DataTable, so that
    /// each row conversion only looks up columns and converts values.
    /// </summary>
    public class DataTableMapper<T>
    {
        /// <summary>
        /// Per-property cache of the reflection data the row conversion needs.
        /// </summary>
        private class Mappings
        {
            public PropertyInfo PropertyInfo { get; set; }
            public string MappedName { get; set; }
            /// <summary>
            /// Holds the underlying type for Nullable&lt;X&gt; properties and the declared type
            /// otherwise. It is the target passed to Convert.ChangeType, which cannot convert into
            /// a Nullable&lt;X&gt; type directly.
            /// </summary>
            public Type ObjectPropertyType { get; set; }
            public bool IsObjectProprtyNullable { get; set; }
        }

        /// <summary>
        /// Filled once in the constructor and then only read for every row.
        /// </summary>
        private List<Mappings> _mappings { get; }
        public DataTableMapper(DataTable dt)
        {
            _mappings = new List<Mappings>();
            var objectMappableProperties = GetListOfMappableProperties();

            foreach (var pi in objectMappableProperties)
            {
                // The check runs at construction, before any row is read. A table whose schema
                // lacks a column for any mappable property therefore fails even when it has no
                // rows.
                if (!dt.Columns.Contains(pi.Name))
                {
                    throw new Exception("Can not map object property " + typeof(T).Name + "." + pi.Name + " to any DataTable " + dt.TableName + " column.");
                }

                Mappings m = new Mappings() { PropertyInfo = pi, MappedName = pi.Name };
                // Returns null for any property type that is not Nullable<X>, including reference
                // types such as string, so those take the else branch with their declared type.
                Type propertyType = Nullable.GetUnderlyingType(pi.PropertyType);
                if (propertyType != null)
                {
                    m.IsObjectProprtyNullable = true;
                    m.ObjectPropertyType = propertyType;
                }
                else
                {
                    m.IsObjectProprtyNullable = false;
                    m.ObjectPropertyType = pi.PropertyType;
                }

                _mappings.Add(m);
            }
        }

        /// <summary>
        /// Creates a new T and fills every mapped property from the same-named column of the row,
        /// using the types cached by the constructor.
        /// </summary>
        public T MapDataTableToObject(DataRow dr)
        {
            // T must have a public parameterless constructor, otherwise Activator throws here for
            // every row.
            T obj = Activator.CreateInstance<T>();

            foreach (Mappings m in _mappings)
            {
                // A DBNull column is written as null rather than converted, because
                // Convert.ChangeType cannot turn DBNull into a value type.
                if (dr[m.MappedName] == System.DBNull.Value)
                {
                    m.PropertyInfo.SetValue(obj, null);
                }

                else
                {
                    // Example: an int? property whose column holds a long value 7 gives
                    // ChangeType(7L, typeof(int)), which is 7 and is assigned boxed. A value that
                    // cannot be converted or does not fit, such as a long above int.MaxValue,
                    // throws here.
                    m.PropertyInfo.SetValue(obj, Convert.ChangeType(dr[m.MappedName], m.ObjectPropertyType));
                }
            }

            return obj;
        }

        /// <summary>
        /// Gets properties of the object type which do not have [PropertyNotMappedAttribute] attribute
        /// </summary>
        private List<PropertyInfo> GetListOfMappableProperties()
        {
            // Only public properties are returned, so non-public ones are never mapped or checked
            // against columns.
            var arrayOfALlProperties = typeof(T).GetProperties();
            var listOfMappableObjectProperties = new List<PropertyInfo>();

            for (int j = 0; j < arrayOfALlProperties.Length; j++)
            {
                // Passing false means only the attribute declared on the property itself excludes
                // it, and an inherited declaration is not looked up.
                if (!arrayOfALlProperties[j].IsDefined(typeof(PropertyNotMappedAttribute), false))
                    listOfMappableObjectProperties.Add(arrayOfALlProperties[j]);
            }

            return listOfMappableObjectProperties;
        }
    }

    public class DataTableUtils
    {
        /// <summary>
        /// Converts every row of the table into a T, in row order. An empty table yields an empty
        /// list, as long as the column check in the mapper passes.
        /// </summary>
        public List<T> ProcessDataTable<T>(DataTable dt)
        {
            List<T> list = new List<T>();
            // One mapper per table, so the reflection and column checks are done once, not once
            // per row.
            var mapper = new DataTableMapper<T>(dt);

            foreach (DataRow dr in dt.Rows)
            {
                var obj = mapper.MapDataTableToObject(dr);
                list.Add(obj);
            }

            return list;
        }

        /// <summary>
        /// Lets a caller that already holds a mapper for the row's table convert a single row
        /// without rebuilding it.
        /// </summary>
        public T ProcessDataRow<T>(DataRow dr, DataTableMapper<T> mapper)
        {
            return mapper.MapDataTableToObject(dr);
        }
    }

    public class WarehouseIntegrationCustomerWarehouse : BaseClass
    {
        public WarehouseIntegrationCustomerWarehouse() { }

        /// <summary>
        /// Returns the WarehouseID values the procedure lists for the customer, in result order, or
        /// an empty list when it returns no rows.
        /// </summary>
        public List<int> GetCustomerWarehouses(int customerId)
        {
            List<int> documents;
            // The connection is opened before the try, so a failure to open leaves the method
            // without entering the finally.
            SqlConnection myConnection = OpenConnection();
            try
            {
                SqlCommand cmd = myConnection.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = @"[dbo].[GetCustomerWarehouses]";
                cmd.Parameters.Add(new SqlParameter("CustomerId", customerId));
                

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;

                documents = ProcessGetCustomerWarehousesSqlDataAdapter(da);
            }
            catch (Exception e)
            {
                throw (e);
            }
            finally
            {
                CloseConnection(myConnection);
            }

            return documents;
        }

        /// <summary>
        /// Fills the first result set under the name WarehouseIds and unboxes its WarehouseID
        /// column.
        /// </summary>
        List<int> ProcessGetCustomerWarehousesSqlDataAdapter(SqlDataAdapter da)
        {
            DataSet ds = new DataSet();

            // Table is the name the adapter gives the first result set. Mapping it lets the rows
            // be read back by this name.
            da.TableMappings.Add("Table", "WarehouseIds");
            da.Fill(ds);
            List<int> warehouseIds = new List<int>();
            try
            {
                foreach (DataRow dr in ds.Tables["WarehouseIds"].Rows)
                {
                    // The unboxing cast requires a non-null int. A DBNull or another numeric type
                    // throws, and the exception is rethrown.
                    warehouseIds.Add((int)dr["WarehouseID"]);
                }
            }
            catch (Exception e)
            {
                throw (e);
            }

            return warehouseIds;
        }


    }

    public class WarehouseIntegrationSalesOrders : BaseClass
    {
        /// <summary>
        /// Queues a delivery note through the add procedure and returns the positive id value the
        /// procedure returns as its scalar result.
        /// </summary>
        public int AddSalesOrderDocument(WhiSalesOrderQueue delivery)
        {
            int response = 0;
            SqlConnection myConnection = OpenConnection();
            try
            {
                // The caller's object is changed here: MasterTrackingInfo is replaced with the
                // JSON of an empty tracking record, whatever it held before.
                delivery.MasterTrackingInfo = JsonConvert.SerializeObject(new TrackingInfo() {  TrackingUrls = new List<string>(), TransporterName = null});
                SqlCommand cmd = myConnection.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = @"[dbo].[WarehouseIntegrationAddSOToQueue]";
                cmd.Parameters.Add(new SqlParameter("DeliveryNoteId", delivery.DeliveryNoteId));
                cmd.Parameters.Add(new SqlParameter("DeliveryNoteNumber", delivery.DeliveryNoteNumber));
                cmd.Parameters.Add(new SqlParameter("DispatchDate", delivery.DispatchDate));
                // Optional proforma fields are sent as SQL NULL when null. A null value on a
                // SqlParameter would otherwise be treated as not supplied.
                cmd.Parameters.Add(new SqlParameter("ProformaInvoiceId", delivery.ProformaInvoiceId ?? (object)DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("ProformaInvoiceNumber", delivery.ProformaInvoiceNumber ?? (object)DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("MasterTrackingInfo", delivery.MasterTrackingInfo));
                cmd.Parameters.Add(new SqlParameter("WarehouseId", delivery.WarehouseId));
                cmd.Parameters.Add(new SqlParameter("CustomerId", delivery.CustomerId));
                // The state is always SentToWarehouse, regardless of any state carried by the
                // delivery object.
                cmd.Parameters.Add(new SqlParameter("State", (int)SalesOrderState.SentToWarehouse));
                // A null JSON field is sent as an empty JSON array text.
                cmd.Parameters.Add(new SqlParameter("FaultResults", delivery.FaultResults ?? "[]"));
                cmd.Parameters.Add(new SqlParameter("SalesOrderItemResultQuanties", delivery.SalesOrderItemResultQuanties ?? "[]"));

                // ExecuteScalar reads the first column of the first row. The cast throws when that
                // is not a boxed int, for example when no row comes back.
                response = (int) cmd.ExecuteScalar();

                // Zero or negative results are treated as a failed insert, so callers only ever
                // receive a positive value.
                if (response <= 0) throw new Exception("Error inserting data into WarehouseIntegrationAddSOToQueue!");
            }
            catch (Exception e)
            {
                throw (e);
            }
            finally
            {
                CloseConnection(myConnection);
            }
            return response;
        }

        /// <summary>
        /// Sends a state change for a delivery note together with JSON-serialized tracking data,
        /// fault results and item quantities, and returns the count reported by ExecuteNonQuery.
        /// </summary>
        public int UpdateSalesOrderDocument(WhiSalesOrderUpdateDTO request)
        {
            int response = 0;
            SqlConnection myConnection = OpenConnection();
            try
            {
                TrackingInfo mti = new TrackingInfo() { TrackingUrls = request.TrackingUrls, TransporterName = request.TransporterName, TrackingNumbers = request.TrackingNumbers, TransporterCode = request.TransporterCode};
                string masterTrackingInfoJSON = JsonConvert.SerializeObject(mti);

                // Unlike AddSalesOrderDocument, there is no "[]" fallback here. A null list
                // serializes to the JSON text null.
                string faultResultsJSON = JsonConvert.SerializeObject(request.FaultResults);
                string salesOrderItemResultQuantiesJSON = JsonConvert.SerializeObject(request.SalesOrderItemResultQuanties);

                SqlCommand cmd = myConnection.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = @"[dbo].[WarehouseIntegrationUpdateSOState]";
                cmd.Parameters.Add(new SqlParameter("DeliveryNoteNumber", request.DeliveryNoteNumber));
                cmd.Parameters.Add(new SqlParameter("State", (int)request.State));
                cmd.Parameters.Add(new SqlParameter("WarehouseDocumentId", Utils.EmptyString2DBNull(request.WarehouseDocumentId)));
                cmd.Parameters.Add(new SqlParameter("MasterTrackingInfo", masterTrackingInfoJSON));
                cmd.Parameters.Add(new SqlParameter("FaultResults", faultResultsJSON));
                cmd.Parameters.Add(new SqlParameter("SalesOrderItemResultQuanties", salesOrderItemResultQuantiesJSON));

                response = cmd.ExecuteNonQuery();

            }
            catch (Exception e)
            {
                throw (e);
            }
            finally
            {
                CloseConnection(myConnection);
            }

            return response;
        }

        /// <summary>
        /// Returns the first queued sales order row for the delivery note number, or null when the
        /// procedure returns none. Any further rows are ignored.
        /// </summary>
        public WhiSalesOrderQueue GetSalesOrderDocumentByDnNumber(string deliveryNoteNumber)
        {
            WhiSalesOrderQueue doc = null;
            SqlConnection myConnection = OpenConnection();
            try
            {
                SqlCommand cmd = myConnection.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = @"[dbo].[WarehouseIntegrationGetSOByDNNumber]";
                cmd.Parameters.Add(new SqlParameter("DeliveryNoteNumber", deliveryNoteNumber));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;

                doc = ProcessWarehouseIntegrationSalesOrderQueueSqlDataAdapter(da).FirstOrDefault();
            }
            catch (Exception e)
            {
                throw (e);
            }
            finally
            {
                CloseConnection(myConnection);
            }

            return doc;
        }

        /// <summary>
        /// Lists queued sales orders in the given state for one customer and warehouse, mapped by
        /// DataTableMapper. Each column name must match a mappable WhiSalesOrderQueue property.
        /// </summary>
        public List<WhiSalesOrderQueue> GetSalesOrderDocumentInState(SalesOrderState state, int customerId, int warehouseId)
        {
            List<WhiSalesOrderQueue> documents;
            SqlConnection myConnection = OpenConnection();
            try
            {
                SqlCommand cmd = myConnection.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = @"[dbo].[WarehouseIntegrationGetSOByState]";
                cmd.Parameters.Add(new SqlParameter("State", (int)state));
                cmd.Parameters.Add(new SqlParameter("CustomerId", customerId));
                cmd.Parameters.Add(new SqlParameter("WarehouseId", warehouseId));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;

                documents = ProcessWarehouseIntegrationSalesOrderQueueSqlDataAdapter(da);
            }
            catch (Exception e)
            {
                throw (e);
            }
            finally
            {
                CloseConnection(myConnection);
            }

            return documents;
        }

        /// <summary>
        /// Resets a queued sales order through its procedure and returns the ExecuteNonQuery count.
        /// </summary>
        public int ResetSalesOrderDocument(string deliveryNoteNumber, int? warehouseId = null)
        {
            int response = 0;
            SqlConnection myConnection = OpenConnection();
            try
            {
                SqlCommand cmd = myConnection.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = @"[dbo].[WarehouseIntegrationResetSOState]";

                cmd.Parameters.Add(new SqlParameter("DeliveryNoteNumber", deliveryNoteNumber));
                // When warehouseId is null, the parameter's Value is null, not DBNull. SqlClient
                // treats that as an omitted argument, so the procedure's own default for it
                // applies.
                cmd.Parameters.Add(new SqlParameter("WarehouseId", warehouseId));

                response = cmd.ExecuteNonQuery();

            }
            catch (Exception e)
            {
                throw (e);
            }
            finally
            {
                CloseConnection(myConnection);
            }

            return response;
        }

        /// <summary>
        /// Shared by both sales-order readers. It maps the first result set to DocumentIds and
        /// converts it with DataTableMapper.
        /// </summary>
        List<WhiSalesOrderQueue> ProcessWarehouseIntegrationSalesOrderQueueSqlDataAdapter(SqlDataAdapter da)
        {
            DataSet ds = new DataSet();

            // Initialize
            Dictionary<string, string> mappingsDict = new Dictionary<string, string>()
            {
                { "", "DocumentIds"}
            };

            // Add table mappings
            foreach (KeyValuePair<string, string> kp in mappingsDict)
            {
                // Each dictionary key is appended to the adapter's default name. The "" key gives
                // Table, the first result set. A key such as "1" would map Table1, the second
                // result set.
                da.TableMappings.Add("Table" + kp.Key, kp.Value);
            }

            da.Fill(ds);
            
            // The converted list is read back through the same "" key, so the table name is
            // defined in one place.
            DataTableUtils dataTableUtil = new DataTableUtils();

            // Fill data
            return dataTableUtil.ProcessDataTable<WhiSalesOrderQueue>(ds.Tables[mappingsDict[""]]);
        }

        /// <summary>
        /// Fetches invoice rows for a batch of delivery note numbers in one call and parses each
        /// row's InvoiceData JSON into its WhiOrderDto.
        /// </summary>
        public List<DeliveryNoteToWarehouse> GetDeliveryNotes(List<DeliveryNoteNumberDTO> olds)
        {
            List<DeliveryNoteToWarehouse> documents;
            SqlConnection myConnection = OpenConnection();
            try
            {
                SqlCommand cmd = myConnection.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = @"[dbo].[GetInvoicesByNumbers]";

                // Builds the table-valued parameter, with one string column that holds one row per
                // DeliveryNoteNumber, in input order, duplicates included. An empty input list
                // sends an empty table.
                DataTable dtInvoiceId = new DataTable("dtInvoiceId");
                dtInvoiceId.Columns.Add("InvoiceNumber", typeof(string));

                foreach (var old in olds)
                {
                    DataRow dtRow = dtInvoiceId.NewRow();
                    dtRow["InvoiceNumber"] = old.DeliveryNoteNumber;
                    dtInvoiceId.Rows.Add(dtRow);
                }

                var parameter = cmd.Parameters.AddWithValue("invoicesNumbers", dtInvoiceId);
                // Structured marks the DataTable as a table-valued parameter instead of a scalar
                // value.
                parameter.SqlDbType = SqlDbType.Structured;

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;

                documents = ProcessInvoicesDataDataSet(da);

                foreach(var document in documents)
                {
                    // Each InvoiceData must hold JSON for WhiOrderDTO. A parse failure propagates
                    // out of the method after the connection is closed.
                    document.WhiOrderDto = JsonConvert.DeserializeObject<WhiOrderDTO>(document.InvoiceData);
                }
            }
            catch (Exception e)
            {
                throw (e);
            }
            finally
            {
                CloseConnection(myConnection);
            }

            return documents;
        }

        /// <summary>
        /// Maps the first result set to DeliveryNoteToWarehouse and converts it with
        /// DataTableMapper, using the same key scheme as the sales-order helper.
        /// </summary>
        List<DeliveryNoteToWarehouse> ProcessInvoicesDataDataSet(SqlDataAdapter da)
        {
            DataSet ds = new DataSet();
            // Initialize
            Dictionary<string, string> mappingsDict = new Dictionary<string, string>()
            {
                { "", "DeliveryNoteToWarehouse"}
            };

            // Add table mappings
            foreach (KeyValuePair<string, string> kp in mappingsDict)
            {
                da.TableMappings.Add("Table" + kp.Key, kp.Value);
            }

            da.Fill(ds);

            DataTableUtils dataTableUtil = new DataTableUtils();

            // Fill data
            return dataTableUtil.ProcessDataTable<DeliveryNoteToWarehouse>(ds.Tables[mappingsDict[""]]);
        }
        /// <summary>
        /// Returns the geo area rows the procedure gives for a country code, mapped to
        /// GeoAreaCountry objects.
        /// </summary>
        public List<GeoAreaCountry> GetGeoAreaForCountry(string contryCode)
        {
            List<GeoAreaCountry> areasDocuments = null;
            SqlConnection myConnection = OpenConnection();
            try
            {
                SqlCommand cmd = myConnection.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = @"[dbo].[GetGeoAreaForCountry]";
                cmd.Parameters.Add(new SqlParameter("CountryCode", contryCode));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;

                areasDocuments = ProcessGeoAreaCountryAdapter(da);
                
            }
            catch (Exception e)
            {
                throw (e);
            }
            finally
            {
                CloseConnection(myConnection);
            }

            return areasDocuments;
        }

        /// <summary>
        /// Same single-table scheme as the other helpers, here naming the result set
        /// GeoAreaCountry.
        /// </summary>
        List<GeoAreaCountry> ProcessGeoAreaCountryAdapter(SqlDataAdapter da)
        {
            DataSet ds = new DataSet();
            // Initialize
            Dictionary<string, string> mappingsDict = new Dictionary<string, string>()
            {
                { "", "GeoAreaCountry"}
            };
            // Add table mappings
            foreach (var kp in mappingsDict)
            {
                da.TableMappings.Add("Table" + kp.Key, kp.Value);
            }

            da.Fill(ds);

            var dataTableUtil = new DataTableUtils();

            // Fill data
            return dataTableUtil.ProcessDataTable<GeoAreaCountry>(ds.Tables[mappingsDict[""]]);

        }

    }

    public class WarehouseIntegrationProduct : BaseClass
    {
        public WarehouseIntegrationProduct() { }

        public WarehouseIntegrationProductAddUpdateStatus AddOrUpdateWarehouseProductToVendorQueue(Models.Product product)
        {
            return WarehouseIntegrationProductAddUpdateStatus.NotImplemented;
        }

        /// <summary>
        /// Returns the product's first delivery-status row, or null when there is none. A failure
        /// after the connection opens becomes a new document with status ProductNotSendToWarehouse
        /// instead of an exception.
        /// </summary>
        public WarehouseIntegrationProductDocument GetProductSentToWarehouseStatus(int productID)
        {
            WarehouseIntegrationProductDocument doc = null;
            SqlConnection myConnection = OpenConnection();
            try
            {
                SqlCommand cmd = myConnection.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = @"[dbo].[GetProductsToWarehouseStatus]";
                cmd.Parameters.Add(new SqlParameter("ProductID", productID));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;

                // Only the first row is used if the procedure returns several for the product.
                doc = ProcessWarehouseProductDocumentAdapter(da).FirstOrDefault();
            }
            catch
            {
                // Returning from the catch still runs the finally, so the connection is closed on
                // this path too. The fallback document has only its status set.
                var doc2 = new WarehouseIntegrationProductDocument();
                doc2.ProductDeliveryStatus = WarehouseIntegrationProductDeliveryStatus.ProductNotSendToWarehouse;
                return doc2;
            }
            finally
            {
                CloseConnection(myConnection);
            }

            return doc;
        }

        /// <summary>
        /// Writes a new delivery status for a product-to-warehouse row and reports the outcome as a
        /// status value instead of throwing.
        /// </summary>
        public WarehouseIntegrationProductAddUpdateStatus UpdateWarehouseNewProductStatus(WarehouseIntegrationProductDocument whDocument)
        {
            var doc = GetProductSentToWarehouseStatus(whDocument.ProductId);

            // ProductNotFound comes back only when the lookup returns null. A failed lookup yields
            // a non-null fallback document, so the update still runs.
            if (doc == null) return WarehouseIntegrationProductAddUpdateStatus.ProductNotFound;

            SqlConnection myConnection = OpenConnection();
            try
            {
                string query = "UPDATE [dbo].[ProductsToWarehouseDeliveryStatus] SET " +
                               "[ProductDeliveryStatus] = @NewStatus " +
                               "WHERE [ProductToWarehouseId] = @ProductToWarehouseId ";
                SqlCommand cmd = new SqlCommand(query, myConnection);

                // The row is chosen by the ProductToWarehouseId carried by the argument, not by
                // the id of the document found in the lookup.
                cmd.Parameters.AddWithValue("@ProductToWarehouseId", whDocument.ProductToWarehouseId);
                cmd.Parameters.AddWithValue("@NewStatus", whDocument.ProductDeliveryStatus);

                cmd.ExecuteScalar();
            }
            catch (Exception)
            {
                // Any failure of the UPDATE is reported as FatalUpdateFail. The connection is
                // still closed by the finally.
                return WarehouseIntegrationProductAddUpdateStatus.FatalUpdateFail;
            }
            finally
            {
                CloseConnection(myConnection);
            }


            // Success does not depend on how many rows the UPDATE changed, so an id that matches
            // no row also returns Success.
            return WarehouseIntegrationProductAddUpdateStatus.Success;
        }

        /// <summary>
        /// Converts the first result set by explicit unboxing casts. Each listed column must hold a
        /// non-null value of the exact stored type, or the cast throws.
        /// </summary>
        List<WarehouseIntegrationProductDocument> ProcessWarehouseProductDocumentAdapter(SqlDataAdapter da)
        {
            List<WarehouseIntegrationProductDocument> documents = new List<WarehouseIntegrationProductDocument>();

            DataSet ds = new DataSet();

            da.TableMappings.Add("Table", "WarehouseProductDocument");
            da.Fill(ds);

            foreach (DataRow dr in ds.Tables["WarehouseProductDocument"].Rows)
            {
                // The status column value is unboxed straight to the enum, so it must be stored as
                // the enum's underlying type.
                var doc = new WarehouseIntegrationProductDocument()
                {
                    ProductToWarehouseId = (int)dr["ProductToWarehouseId"],
                    ProductId = (int)dr["ProductId"],
                    CustomerId = (int)dr["CustomerId"],
                    WarehouseId = (int)dr["WarehouseId"],
                    ProductDeliveryStatus = (WarehouseIntegrationProductDeliveryStatus)dr["ProductDeliveryStatus"]
                };

                documents.Add(doc);
            }

            return documents;
        }
        /// <summary>
        /// Lists products queued for a logistic vendor, optionally narrowed to one customer.
        /// </summary>
        public List<WarehouseIntegrationProductDocument> GetLogistciVendorQueuedProducts(int logisticVendorId, int? customerId)
        {
            List<WarehouseIntegrationProductDocument> documents = new List<WarehouseIntegrationProductDocument>();
            SqlConnection myConnection = OpenConnection();
            try
            {
                SqlCommand cmd = myConnection.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = @"[dbo].[GetLogisticVendorQueuedProducts]";
                cmd.Parameters.Add(new SqlParameter("LogisticVendorId", logisticVendorId));
                // The CustomerId parameter is added only when a value is given. Otherwise the
                // procedure's default for it decides whether the list is filtered by customer.
                if (customerId.HasValue)
                    cmd.Parameters.Add(new SqlParameter("CustomerId", customerId));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;

                documents = ProcessWarehouseProductDocumentAdapter(da);
            }
            catch (Exception e)
            {
                throw (e);
            }
            finally
            {
                CloseConnection(myConnection);
            }

            return documents;
        }

        /// <summary>
        /// Returns the ProductId values the procedure lists for a customer and warehouse. The
        /// reading is done inline rather than through a helper.
        /// </summary>
        public List<int> GetCustomerWarhouseProducts(WHIGetCustormerWarehouseProducts request)
        {
            List<int> productIDs = new List<int>();
            SqlConnection myConnection = OpenConnection();
            try
            {
                SqlCommand cmd = myConnection.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = @"[dbo].[WarehouseIntegrationGetCustomerWarehouseProducts]";
                cmd.Parameters.Add(new SqlParameter("CustormerId", request.CustomerId));
                cmd.Parameters.Add(new SqlParameter("WarehouseId", request.WarehouseId));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                DataSet ds = new DataSet();
                // The first result set is renamed to ProductIDs so the loop below can read it by
                // that name.
                da.TableMappings.Add("Table", "ProductIDs");
                da.Fill(ds);
                foreach (DataRow dr in ds.Tables["ProductIDs"].Rows)
                {
                    productIDs.Add((int)dr["ProductId"]);
                }
            }
            catch (Exception e)
            {
                throw (e);
            }
            finally
            {
                CloseConnection(myConnection);
            }

            return productIDs;
        }

        /// <summary>
        /// Turns the stored delivery status into availability: no row gives NotAvailable, waiting
        /// for approval or sent to the warehouse gives InProgress, and archived gives Available.
        /// </summary>
        public WarehouseIntegrationProductStatus GetProductWarehouseStatus(int productId)
        {
            var whoStatus = GetProductSentToWarehouseStatus(productId);

            if (whoStatus == null) return WarehouseIntegrationProductStatus.NotAvailable;

            // Example: a lookup that failed returns ProductNotSendToWarehouse. That value matches
            // neither branch and falls through to NotAvailable.
            if (whoStatus.ProductDeliveryStatus == WarehouseIntegrationProductDeliveryStatus.WaitingForProductionApprove ||
                whoStatus.ProductDeliveryStatus == WarehouseIntegrationProductDeliveryStatus.ProductSentToWarehouse)
            {
                return WarehouseIntegrationProductStatus.InProgress;
            }
            else if (whoStatus.ProductDeliveryStatus == WarehouseIntegrationProductDeliveryStatus.ProductSentArchived)
            {
                return WarehouseIntegrationProductStatus.Available;
            }

            return WarehouseIntegrationProductStatus.NotAvailable;
        }
    }
}
