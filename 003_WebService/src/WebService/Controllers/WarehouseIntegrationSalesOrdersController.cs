/*
 * Serves the warehouse-integration HTTP POST endpoints that follow sales-order documents, keyed by
 * delivery note number, through a queue of states. Status queries fetch the queue record and pass
 * it to CreateResponseForomQueueState, which turns the numeric state and the record's JSON fault
 * list and tracking info into a response; the legacy endpoint reduces that to a small numeric
 * code. Dispatch reads the delivery note's invoice JSON, dispatches each order item through
 * OrderItemStatesController, and counts faults in the request's fault list. It saves the request
 * back to the queue only when every item succeeded. The data-layer objects are built once in the
 * constructor and shared by every action of the instance.
 */
using AltaPayApi;
using Models;
using Models.WarehouseIntegration;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Web.Http;

namespace WebService.Controllers
{
    public class WarehouseIntegrationSalesOrdersController : ApiController
    {
        /// <summary>
        /// Data-layer services used by the actions; none is reassigned after the constructor runs.
        /// </summary>
        private DataLayer.Invoices _invoiceServices;
        private DataLayer.Products _productService;
        private DataLayer.Orders _ordersService;
        private DataLayer.OrderItemStates _orderItemStatesServices;
        private DataLayer.WarehouseIntegrationSalesOrders _whSalesOrdersIntSvc;
        private DataLayer.WarehouseIntegrationProduct _whIntProductSvc;
        private DataLayer.WarehouseIntegrationCustomerWarehouse _whIntCustomerWarehouseSvc;

        public WarehouseIntegrationSalesOrdersController()
        {
            _invoiceServices = new DataLayer.Invoices();
            _productService = new DataLayer.Products();
            _ordersService = new DataLayer.Orders();
            _orderItemStatesServices = new DataLayer.OrderItemStates();
            _whSalesOrdersIntSvc = new DataLayer.WarehouseIntegrationSalesOrders();
            _whIntProductSvc = new DataLayer.WarehouseIntegrationProduct();
            _whIntCustomerWarehouseSvc = new DataLayer.WarehouseIntegrationCustomerWarehouse();
        }

        /// <summary>
        /// Client call: 
        /// /api/{language_id}/transportexchanger/salesorders/v2/getdeliverynotestatus/
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/{language_id}/transportexchanger/salesorders/v2/getdeliverynotestatus/")]
        public SalesOrderDeliveryState GetDeliveryNoteStatusV2(DeliveryNoteNumberDTO request)
        {
            // A null result means no queue record exists for this number, so only IsInQueue is set
            // to false and every other field keeps its default.
            WhiSalesOrderQueue whisoq = _whSalesOrdersIntSvc.GetSalesOrderDocumentByDnNumber(request.DeliveryNoteNumber);
            SalesOrderDeliveryState response = new SalesOrderDeliveryState();

            //Didn't find in queu. Maybe is comming in the next sync or that sales order didn't pass validation on WH side
            if (whisoq == null)
            {
                response.IsInQueue = false;
                return response;
            }

            // Replaces the empty response built above with one that CreateResponseForomQueueState
            // fills from the record, including IsInQueue set to true.
            response = CreateResponseForomQueueState(whisoq);
            return response;
        }


        #region Deprecated

        /// <summary>
        /// Client call: 
        /// /api/{language_id}/transportexchanger/salesorders/getdeliverynotestatus/
        /// Use v2 please!
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/{language_id}/transportexchanger/salesorders/getdeliverynotestatus/")]
        public SalesOrderDeliveryStatusMessage GetDeliveryNoteStatus(DeliveryNoteNumberDTO request)
        {
            // Legacy variant that returns a numeric status instead of the full delivery state.
            WhiSalesOrderQueue whisoq = _whSalesOrdersIntSvc.GetSalesOrderDocumentByDnNumber(request.DeliveryNoteNumber);
            SalesOrderDeliveryStatusMessage response = new SalesOrderDeliveryStatusMessage();

            //Didn't find in queu. Maybe is comming in the next sync or that sales order didn't pass validation on WH side
            if (whisoq == null)
            {
                // Status 30 is what this endpoint returns for a note that is absent from the
                // queue. It is separate from the 1, 2, 3 and 15 codes that
                // ProcessSalesOrderDeliveryMessgeByStatus produces for notes that are found.
                response.Status = 30;
                response.Message = "";
                response.IsError = true;
                return response;
            }

            response = ProcessSalesOrderDeliveryMessgeByStatus(whisoq);
            return response;
        }

        /// <summary>
        /// With DefaultValueHandling.Include on each property, Newtonsoft writes a Status of 0, a
        /// null Message and an IsError of false even when the serializer settings would otherwise
        /// leave default values out.
        /// </summary>
        public class SalesOrderDeliveryStatusMessage
        {
            [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
            public int Status { get; set; }

            [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
            public string Message { get; set; }

            [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
            public bool IsError { get; set; }
        }
        #endregion 

        /// <summary>
        /// Client call: 
        /// /api/{language_id}/transportexchanger/salesorders/getinqueue/
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/{language_id}/transportexchanger/salesorders/getinqueue/")]
        public List<WhiSalesOrderQueue> GetSalesOrdersInQueue(GetDeliveryNoteRequestDTO request)
        {
            // The state is fixed to StateCreated, and only the customer and warehouse come from
            // the request.
            return _whSalesOrdersIntSvc.GetSalesOrderDocumentInState(SalesOrderState.StateCreated, request.CustomerId, request.WarehouseId);
        }

        /// <summary>
        /// Client call: 
        /// /api/{language_id}/transportexchanger/salesorders/getinstatate/
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/{language_id}/transportexchanger/salesorders/getinstatate/")]
        public List<WhiSalesOrderQueue> GetSalesOrdersInState(GetDeliveryNoteInStateRequestDTO request)
        {
            // Enum.IsDefined accepts only values that match a declared SalesOrderState member.
            // Without this check, the cast below would turn any integer into a state and pass it
            // to the query.
            if (!Enum.IsDefined(typeof(SalesOrderState), request.Status))
            {
                throw new Exception("Sales order state note not found.");
            }
            return _whSalesOrdersIntSvc.GetSalesOrderDocumentInState((SalesOrderState)request.Status, request.CustomerId, request.WarehouseId);
        }

        /// <summary>
        /// Client call: 
        /// /api/{language_id}/transportexchanger/salesorders/getsenttowarehouse/
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/{language_id}/transportexchanger/salesorders/getsenttowarehouse/")]
        public List<WhiSalesOrderQueue> GetSalesOrdersSentToWarehouse(GetDeliveryNoteRequestDTO request)
        {
            return _whSalesOrdersIntSvc.GetSalesOrderDocumentInState(SalesOrderState.StateSentToWarehouse, request.CustomerId, request.WarehouseId);
        }

        /// <summary>
        /// Client call: 
        /// /api/{language_id}/transportexchanger/salesorders/updatestate/
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/{language_id}/transportexchanger/salesorders/updatestate/")]
        public HttpResponseMessage UpdateSalesOrderState(WhiSalesOrderUpdateDTO request)
        {
            // The result is treated as the number of queue rows matched by the delivery note
            // number. Zero means no document has that number, and the caller gets 400 Bad Request.
            int inserted = _whSalesOrdersIntSvc.UpdateSalesOrderDocument(request);

            if(inserted == 0)
            {
               return Request.CreateResponse(HttpStatusCode.BadRequest, string.Format("SO document with number {0} not found.", request.DeliveryNoteNumber));
            }
            return Request.CreateResponse(HttpStatusCode.OK, string.Format("Status updated for SO document with number {0}", request.DeliveryNoteNumber));
        }


        /// <summary>
        /// Client call: 
        /// /api/{language_id}/transportexchanger/salesorders/dispatch/
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/{language_id}/transportexchanger/salesorders/dispatch/")]
        public HttpResponseMessage DispatchedDeliveryNoteItems(WhiSalesOrderUpdateDTO request)
        {
            // The queue record supplies the DeliveryNoteId, which is used to load the invoice row
            // whose JSON lists the order items to dispatch.
            WhiSalesOrderQueue qi = _whSalesOrdersIntSvc.GetSalesOrderDocumentByDnNumber((string)request.DeliveryNoteNumber);

            if (qi == null)
            {
                return Request.CreateResponse(HttpStatusCode.BadRequest, string.Format("DN {0} not found.", request.DeliveryNoteNumber));
            }

            // Expects at least one invoice row. Its InvoiceData column is parsed into a dynamic
            // object whose OrderItems entries carry SuborderID, OrderItemID and ProductIdManual.
            DataTable invoice = _invoiceServices.getNewInvoice(qi.DeliveryNoteId);
            dynamic invoiceMetadata = JsonConvert.DeserializeObject(invoice.Rows[0]["InvoiceData"].ToString());

            OrderItemStatesController itemDispatcher = new OrderItemStatesController();
            bool returnError = false;
            System.Text.StringBuilder messages = new System.Text.StringBuilder();
            // Joins the request's shipment-level tracking numbers with ", ", so ["A1","B2"]
            // becomes "A1, B2". The result is the fallback for lines that carry no tracking
            // numbers of their own, and it is an empty string when the request has none.
            string masterTrackingNumberCSV = GetMasterTrackingNumberForDispatch(request);

            // Each invoice order item gets its own dispatch list holding one entry, so every call
            // to EnterSubOrderStateAction dispatches exactly one order item. A failure on one item
            // does not stop the loop.
            foreach (var subOrder in invoiceMetadata.OrderItems)
            {
                var subOrderOrderItemsForDispatch = new List<SuborderOrderItemsDispatchDTO>();
                int subOrderId = (int)subOrder.SuborderID;
                int orderItemId = (int)subOrder.OrderItemID;
                string productIdManual = (string)subOrder.ProductIdManual;

                // check for dispatched state
                List<OrderItemState> states = _orderItemStatesServices.getOrderItemStates("en", orderItemId, "EvraFen_SuperAdmin");
                // An item counts as dispatched only when its state list has an entry with
                // OrderItemStateID 12 whose StateOptionCode equals "DISPATCHED". If that entry or
                // its Properties is missing, the null-conditional chain compares null and yields
                // false.
                bool isDispatched = states.FirstOrDefault(s => s.OrderItemStateID == 12)?.Properties?.StateOptionCode == "DISPATCHED";

                if (isDispatched)
                {
                    // An already dispatched item is not dispatched again. A fault is counted
                    // against the request and the request state becomes StateDispatchedWithErrors,
                    // but no line is added to messages for this case.
                    AddFaultResult(request.FaultResults, FaultActionResultCode.DispatchDeniedOrderItemAlreadyDispatched);
                    request.State = SalesOrderState.StateDispatchedWithErrors;
                    returnError = true;
                }
                else
                {
                    // get the order item quantities
                    SalesOrderItemResultQuantiesDTO salesOrderItemResultQuantities = request.SalesOrderItemResultQuanties?.FirstOrDefault(x => x.OrderItem.ProductIdManual == productIdManual);
                    // The quantities entry is the first one in the request whose product code
                    // equals this invoice line's ProductIdManual. It is null when the request has
                    // no quantities list or no entry matches, and that item is then skipped as a
                    // fault.
                    if (salesOrderItemResultQuantities == null)
                    {
                        messages.AppendLine($"SubOrderId {subOrderId} product {productIdManual} has no quantities.");
                        AddFaultResult(request.FaultResults, FaultActionResultCode.DispatchDeniedItemsReceivedNotMatchingItemsSent);
                        request.State = SalesOrderState.StateDispatchedWithErrors;
                        returnError = true;
                        // Skips only this order item; the loop moves on to the next one.
                        continue;
                    }
                    // Writes the invoice's order item and suborder ids into the request's own
                    // quantities entry, so the request that is saved to the queue after a fully
                    // successful dispatch carries these ids.
                    salesOrderItemResultQuantities.OrderItem.OrderItemId = orderItemId;
                    salesOrderItemResultQuantities.OrderItem.SubOrderId = subOrderId;
                    
                    // process the dispatch request
                    subOrderOrderItemsForDispatch.Add(new SuborderOrderItemsDispatchDTO()
                    {
                        OrderItemID = orderItemId,
                        ShippingCompany = request.TransporterName ?? "",
                        TrackingNumber = GetOrderLineTrackingNumberForDispatch(salesOrderItemResultQuantities, masterTrackingNumberCSV),
                        DispatchDate = salesOrderItemResultQuantities.DispatchDate.DateTime
                    });

                    // dispatch the order
                    try
                    {
                        // Exceptions are caught per item, so items dispatched earlier in the loop
                        // stay dispatched even when a later one fails and the endpoint answers
                        // 400.
                        itemDispatcher.EnterSubOrderStateAction(subOrderId, subOrderOrderItemsForDispatch, withChangeStateBack: false, skipCheckIsWarehouseActionNeeded: true);
                    }
                    catch (Exception ex)
                    {
                        messages.AppendLine($"SubOrderId {subOrderId} dispatch failed. {ex.Message}");
                        AddFaultResult(request.FaultResults, FaultActionResultCode.DispatchDeniedCannotCallDispatchForOrderItem);
                        request.State = SalesOrderState.StateDispatchedWithErrors;
                        returnError = true;
                    }

                }
            }

            // In the error branch the request, with its updated State and FaultResults, is not
            // saved to the queue. The caller gets 400 with the collected message lines, which may
            // be empty when the only fault was an already dispatched item.
            if (returnError)
            {
                return Request.CreateResponse(HttpStatusCode.BadRequest, messages.ToString());
            }
            else
            {
                // Runs only when every item was dispatched. The request, with its caller-supplied
                // state and the ids written into its quantities, is stored as the queue record.
                try
                {
                    // dispatched - save the whi state to queue
                    _whSalesOrdersIntSvc.UpdateSalesOrderDocument(request);

                    return Request.CreateResponse(HttpStatusCode.OK, qi.DeliveryNoteId);
                }
                catch (Exception)
                {
                    // By this point every item has been dispatched, so a failed save is reported
                    // as a 400 that states the order is dispatched even though its queue state was
                    // not stored.
                    return Request.CreateResponse(HttpStatusCode.BadRequest, $"Failed saving state for {qi.DeliveryNoteId}, but order is dispatched");
                }
            }
        }

        /// <summary>
        /// Client call: 
        /// /api/{language_id}/transportexchanger/salesorders/getdeliverynotes/
        /// </summary>
        /// <param name="deliveryNotes"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/{language_id}/transportexchanger/salesorders/getdeliverynotes/")]
        public List<DeliveryNoteToWarehouse> GetDeliveryNotesToWarehouseDocument(List<DeliveryNoteNumberDTO> deliveryNotes)
        {
            // Each returned note is enriched below with warehouse product ids and geographic areas
            // before it is returned.
            List<DeliveryNoteToWarehouse> orders = _whSalesOrdersIntSvc.GetDeliveryNotes(deliveryNotes);

            try
            {
                foreach (DeliveryNoteToWarehouse dnw in orders)
                {
                    // The note's InvoiceNumber is the key for its queue record, whose stored
                    // quantities JSON maps product codes to warehouse product ids.
                    WhiSalesOrderQueue qi = _whSalesOrdersIntSvc.GetSalesOrderDocumentByDnNumber((string)dnw.InvoiceNumber);
                    var itemResultQuanties = JsonConvert.DeserializeObject<List<SalesOrderItemResultQuantiesDTO>>(qi.SalesOrderItemResultQuanties);

                    foreach (var whioi in dnw.WhiOrderDto.WhiOrderItemsDto)
                    {
                        // Takes the ProductWarehouseId from the first stored entry with the same
                        // product code, or null when none matches.
                        whioi.WarehouseProductId = itemResultQuanties.FirstOrDefault(x => x.OrderItem.ProductIdManual == whioi.ProductIdManual)?.OrderItem.ProductWarehouseId;
                    }

                    // Attaches every geographic area returned for the note's delivery country, not
                    // only the first.
                    dnw.GeoAreas = _whSalesOrdersIntSvc.GetGeoAreaForCountry((string)dnw.WhiOrderDto.DeliveryCountry);
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
            return orders;
        }

        /// <summary>
        /// Returns DocumentId and DocumentNumber for created or existing customs invoice for order
        ///
        /// If deliver country is not the EU, and documents has not been created
        /// create commercial invoice document.
        /// </summary>
        /// <param name="orderID"></param>
        /// <param name="subOrders"></param>
        /// <returns></returns>
        private DocumentIdNumberPairDTO CheckAndCreateCI(int orderID, dynamic subOrders)
        {
            // Loads the order only to read its delivery country, which decides whether a
            // commercial invoice is needed.
            Order order = _ordersService.getOrder(orderID, "en");
            if (order == null)
            {
                throw new Exception($"Order {orderID} not found");
            }

            // Only the first area returned for the country is considered.
            GeoAreaCountry geoArea = _whSalesOrdersIntSvc.GetGeoAreaForCountry(order.DeliveryCountry).FirstOrDefault();

            DocumentIdNumberPairDTO invoice = new DocumentIdNumberPairDTO()
            {
                DocumentID = null,
                DocumentNumber = null
            };

            // A null area makes the left side null, and null never equals the EU id, so a country
            // with no area mapping is treated as outside the EU and gets a commercial invoice.
            if (geoArea?.AreaId != (int)LogisticsAPIAreaID.EUropeanUnion)
            {
                // send CI
                List<SuborderItems> suborders = new List<SuborderItems>();
                // Each dynamic suborder becomes a SuborderItems entry holding its SuborderID and
                // all of its OrderItemIDs, with Incoterms and AWBNo left empty.
                foreach (var subOrder in subOrders)
                {
                    int subOrderId = (int)subOrder.SuborderID;

                    SuborderItems s = new SuborderItems()
                    {
                        SuborderID = subOrderId,
                        OrderItems = new List<OrderItemIdDTO>(),
                        Incoterms = "",
                        AWBNo = ""
                    };

                    foreach (var orderitem in subOrder.OrderItems)
                    {
                        int oiid = (int)orderitem.OrderItemID;
                        s.OrderItems.Add(new OrderItemIdDTO() { OrderItemID = oiid });
                    }

                    suborders.Add(s);
                }

                try
                {
                    // Any exception from invoice creation is replaced by a generic one, so the
                    // caller sees only "Error creating commercial invoice." and not the original
                    // message.
                    invoice.DocumentID = new InvoicesController().CreatePartialProformaInvoiceForOrderMethod(orderID, suborders, false, true);
                }
                catch
                {
                    throw new Exception("Error creating commercial invoice.");
                }

                // A null id counts as a failure. Otherwise the document number is read from the
                // first row of the new invoice.
                if (invoice.DocumentID.HasValue)
                {
                    DataTable commercialInvoice = _invoiceServices.getNewInvoice(invoice.DocumentID.Value);
                    invoice.DocumentNumber = (string)commercialInvoice.Rows[0]["InvoiceNumber"];
                }
                else
                {
                    throw new Exception("Could not create commercial invoice.");
                }
            }

            // For an EU destination both DocumentID and DocumentNumber are returned as null, and
            // nothing is created.
            return invoice;
        }

        /// <summary>
        /// Checks that every product on the delivery note is an internal stock product in one of
        /// the customer's integrated warehouses, and that all of them share a single warehouse. It
        /// also appends one quantities entry per order item to the caller's
        /// salesOrderItemResultQuanties list, including items that produced faults. warehouseToSend
        /// works as a marker: 0 means no warehouse has been chosen yet, a positive value is the
        /// chosen warehouse, and -1 means a product had no warehouse, a foreign warehouse or a
        /// conflicting one.
        /// </summary>
        private ProductsOrderStateResultDTO GetProductsState(dynamic dnInvoiceData, int customerId, string deliveryNoteNumber,
            List<int> integratedWarehouses, List<SalesOrderItemResultQuantiesDTO> salesOrderItemResultQuanties)
        {
            ProductsOrderStateResultDTO result = new ProductsOrderStateResultDTO();
            result.IsFault = false;

            int warehouseToSend = 0;
            StringBuilder messages = new StringBuilder();

            if (dnInvoiceData?.OrderItems == null)
            {
                result.WarehouseID = 0;
                messages.AppendLine($"Delivery note {deliveryNoteNumber} has no order items.");
                result.IsFault = true;
                result.Message = messages.ToString();

                return result;
            }

            // for each order item
            foreach (var orderitem in dnInvoiceData.OrderItems)
            {
                // ProductID comes from dynamic JSON, so it goes through a string before int.Parse,
                // which also accepts values stored as numeric strings.
                int productId = int.Parse(Convert.ToString(orderitem.ProductID));

                // product exists and is internal stock product
                Product product = _productService.getProduct(productId, true, "en", false, false, false, null, customerId);
                // The product lookup is expected to return an object; a non-stock product is
                // recorded as a fault but is still checked and added below.
                if (product.isInternalStockProduct == false)
                {
                    messages.AppendLine($"Product: {product.ProductIdManual} is not internal stock product.");
                    result.IsFault = true;
                }

                // all products belong to the same warehouse
                if (!product.WarehouseID.HasValue)
                {
                    warehouseToSend = -1;
                    result.WarehouseID = -1;
                    messages.AppendLine($"Product: {product.ProductIdManual} does not have warehouse.");
                    result.IsFault = true;
                }
                else if (!integratedWarehouses.Contains(product.WarehouseID.Value)) // belongs to customer warehouses
                {
                    warehouseToSend = -1;
                    result.WarehouseID = -1;
                    // The Message assigned here is overwritten at the end with all collected
                    // lines; only the AppendLine copy is kept.
                    messages.AppendLine(result.Message = $"Product {product.ProductIdManual} does not belong to custormer's integrated warehouses.");
                    result.IsFault = true;
                }
                else
                {
                    // The condition also matches -1, so a valid product after a faulty one picks
                    // its own warehouse. For example, with warehouses [none, 7, 7], the marker
                    // goes -1, then 7, then 7, and the final WarehouseID is 7 while IsFault stays
                    // true.
                    if (warehouseToSend <= 0)
                    {
                        warehouseToSend = product.WarehouseID.Value;
                    }

                    // Two valid products in different integrated warehouses, such as 7 and 9, set
                    // the marker to -1. A third product in 7 would then reset it to 7 through the
                    // check above.
                    if (warehouseToSend != product.WarehouseID.Value)
                    {
                        warehouseToSend = -1;
                        result.WarehouseID = -1;
                        messages.AppendLine(result.Message = "Products have different warehouses");
                        result.IsFault = true;
                    }
                }

                SalesOrderItemResultQuantiesDTO newItem = new SalesOrderItemResultQuantiesDTO()
                {
                    OrderItem = new OrderItemInfoResultDTO
                    {
                        OrderItemId = (int)orderitem.OrderItemID,
                        ProductId = product.ProductID,
                        ProductIdManual = product.ProductIdManual,
                        ProductWarehouseId = product.BarCode, //Bar codes are used as product warehouse IDs because
                                                              //every product that is warehouse product has bar code that is its ID in warehouse.
                        SubOrderId = (int)orderitem.SuborderID
                    }
                };

                salesOrderItemResultQuanties.Add(newItem);
            }

            // A value of 0 here means no item chose a warehouse, as with an empty OrderItems
            // array. It is reported the same way as a missing list.
            if (warehouseToSend == 0)
            {
                result.WarehouseID = 0;
                messages.AppendLine($"Delivery note {deliveryNoteNumber} has no order items.");
                result.IsFault = true;
            }
            else if (warehouseToSend > 0)
            {
                result.WarehouseID = warehouseToSend;
            }

            // Collects every fault line into one newline-separated message.
            result.Message = messages.ToString();
            return result;
        }

        private SalesOrderDeliveryState CreateResponseForomQueueState(WhiSalesOrderQueue whisoq)
        {
            SalesOrderDeliveryState response = new SalesOrderDeliveryState();
            response.IsInQueue = true;

            // let's try and get serialized fails. If they are broke, reset them.
            List<FaultResultDTO> requetFaultResults;
            // If the stored fault JSON cannot be parsed, it is replaced with a single Unknown
            // fault whose count is 1, so the response still carries an error line.
            try
            {
                requetFaultResults = JsonConvert.DeserializeObject<List<FaultResultDTO>>(whisoq.FaultResults);
            }
            catch (Exception)
            {
                requetFaultResults = new List<FaultResultDTO>() { new FaultResultDTO {Result = FaultActionResultCode.Unknown, NumberOfRetry = 1}};
            }

            Warehouse warehouse = null;
            try
            {
                // A failed warehouse lookup is ignored, leaving WarehouseName null while
                // WarehouseID still comes from the queue record.
                warehouse = new DataLayer.Warehouses().GetWarehouse(whisoq.WarehouseId);
            }
            catch(Exception) { }

            response.WarehouseName = warehouse?.LogisticsVendorName;
            response.WarehouseID = whisoq.WarehouseId;
            response.CustomerID = whisoq.CustomerId;
            // SentQuantities comes straight from the stored JSON; the dispatched branches below
            // set it to null when the tracking info cannot be read.
            response.SentQuantities = JsonConvert.DeserializeObject<List<SalesOrderItemResultQuantiesDTO>>(whisoq.SalesOrderItemResultQuanties);

            // The queue stores the state as an int, so each case compares it with the enum value
            // cast to int. Any value not listed falls to the default "Unknown order status" error.
            switch (whisoq.State)
            {
                case (int)SalesOrderState.StateCreated:
                    response.IsError = false;
                    response.StateMessage = "Order is prepared for sending to logistic vendor.";
                    break;

                case (int)SalesOrderState.StateSentToWarehouse:
                    response.IsError = false;
                    response.StateMessage = "Order is sent to logistic vendor.";
                    break;

                case (int)SalesOrderState.StateReceivedErrorsFromWarehouse:
                    response.IsError = true;
                    response.StateMessage = "Order is sent to logistic vendor with errors.";
                    break;

                // Tracking fields are filled only for the two dispatched states. If the stored
                // tracking JSON fails to parse, a fault is added, quantities are dropped and the
                // response is marked as an error.
                case (int)SalesOrderState.StateDispatched:
                    response.IsError = false;
                    response.StateMessage = "Order dispatched.";

                    //This should always be here, it is just to be sure
                    try
                    {
                        TrackingInfo ti = JsonConvert.DeserializeObject<TrackingInfo>(whisoq.MasterTrackingInfo);
                        response.TransporterName = ti.TransporterName;
                        response.TrackingUrls = ti.TrackingUrls;
                        response.TrackingNumbers = ti.TrackingNumbers;
                    }
                    catch (Exception)
                    {
                        AddFaultResult(requetFaultResults, FaultActionResultCode.MasterTrackingInfoDeserializationFailed);
                        response.SentQuantities = null;
                        response.IsError = true;
                    }
                    
                    break;

                // IsError is already true for this state, so a tracking parse failure only adds
                // the fault and drops the quantities.
                case (int)SalesOrderState.StateDispatchedWithErrors:
                    response.IsError = true;
                    response.StateMessage = "Order dispatched with errors.";

                    try
                    {
                        TrackingInfo ti = JsonConvert.DeserializeObject<TrackingInfo>(whisoq.MasterTrackingInfo);
                        response.TransporterName = ti.TransporterName;
                        response.TrackingUrls = ti.TrackingUrls;
                        response.TrackingNumbers = ti.TrackingNumbers;
                    }
                    catch (Exception)
                    {
                        AddFaultResult(requetFaultResults, FaultActionResultCode.MasterTrackingInfoDeserializationFailed);
                        response.SentQuantities = null;
                    }
                    break;

                case (int)SalesOrderState.SOCreationFail:
                    response.IsError = true;
                    response.StateMessage = "Error processing order.";
                    break;

                case (int)SalesOrderState.StateCanceled:
                    response.IsError = false;
                    response.StateMessage = "Order canceled.";
                    break;

                case (int)SalesOrderState.Unsupported:
                    response.IsError = true;
                    response.StateMessage = "Warehouse is not supported.";
                    break;

                default:
                    response.IsError = true;
                    response.StateMessage = "Unknown order status. Contact support.";
                    break;
            }

            // Messages are built after the switch so that faults added inside it are included. The
            // fault list is local and is not written back to the queue.
            response.ErrorMessages = GetFaultResultMessages(requetFaultResults);

            return response;
        }

        /// <summary>
        /// Keeps one entry per fault code. The first occurrence is added with NumberOfRetry 1 and
        /// each repeat increments it, so adding the same code twice leaves one entry with a count
        /// of 2.
        /// </summary>
        private void AddFaultResult(List<FaultResultDTO> requetFaultResults, FaultActionResultCode code)
        {
            FaultResultDTO result = requetFaultResults.FirstOrDefault(x => x.Result == code);
            if (result == null)
            {
                requetFaultResults.Add(new FaultResultDTO { Result = code, NumberOfRetry = 1 });
                return;
            }
            result.NumberOfRetry++;
        }
        /// <summary>
        /// Writes one line per fault entry whatever its NumberOfRetry. Codes without a case here,
        /// such as Unknown and MasterTrackingInfoDeserializationFailed, produce "Contact
        /// administrator."
        /// </summary>
        private string GetFaultResultMessages(List<FaultResultDTO> faultResults)
        {
            StringBuilder sb = new StringBuilder();
            foreach (FaultResultDTO frDTO in faultResults)
            {
                string msg = "";

                switch (frDTO.Result)
                {
                    case FaultActionResultCode.OrderDeliveryNoteFileNotUploaded:
                        msg = "Failed uploading deivery note document.";
                        break;

                    case FaultActionResultCode.OrderCommercialInvoiceFileNotUploaded:
                        msg = "Failed uploading commercial invoice document.";
                        break;

                    case FaultActionResultCode.DispatchDeniedItemsReceivedNotMatchingItemsSent:
                        msg = "Number of items received is not correct.";
                        break;

                    case FaultActionResultCode.QuantitiesReceivedHasErrors:
                        msg = "Vendor marked order as fault.";
                        break;
                        
                    case FaultActionResultCode.DispatchDeniedOrderItemStockInsufficientQuantity:
                        msg = "One or more products does not have enough items on stock.";
                        break;

                    case FaultActionResultCode.DispatchDeniedOrderItemAlreadyDispatched:
                        msg = "One or more order items are already dispatched.";
                        break;
                        
                    case FaultActionResultCode.DispatchDeniedCannotCallDispatchForOrderItem:
                        msg = "One or more order items are could not be dispatched.";
                        break;

                    default:
                        msg = "Contact administrator.";
                        break;
                }

                sb.AppendLine(msg);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns the suborder id shared by all items, 0 when items differ, and -1 when the
        /// sequence is null or empty. A null SuborderID counts as 0. For example, [5,5] gives 5,
        /// [5,7] gives 0 and [null,5] gives 0, so "all ids missing" and "mixed ids" both give 0.
        /// </summary>
        private int GetSuborderId(dynamic orderItems)
        {
            int suborderId = -1;

            if (orderItems != null)
            {
                foreach (var orderitem in orderItems)
                {
                    if (suborderId == -1)
                    {
                        suborderId = (int?)orderitem.SuborderID ?? 0;
                    }
                    else
                    {
                        if (suborderId != ((int?)orderitem.SuborderID ?? 0))
                        {
                            return 0;
                        }
                    }
                }
            }

            return suborderId;
        }

        /// <summary>
        /// Only these three states count as errors here; every other value, including undefined
        /// ones, returns false.
        /// </summary>
        private bool IsErrorState(int state)
        {
            int[] states = new int[] { (int)SalesOrderState.StateDispatchedWithErrors, (int)SalesOrderState.SOCreationFail, (int)SalesOrderState.Unsupported };

            if (states.Contains(state))
            {
                return true;
            }

            return false;
        }

        private string GetMasterTrackingNumberForDispatch(WhiSalesOrderUpdateDTO document)
        {
            if (document.TrackingNumbers == null)
            {
                return "";
            }

            return String.Join(", ", document.TrackingNumbers);
        }

        /// <summary>
        /// Uses the line's own tracking numbers joined with ", " when it has any. Otherwise it
        /// falls back to the shipment-level string, which may be empty.
        /// </summary>
        private string GetOrderLineTrackingNumberForDispatch(SalesOrderItemResultQuantiesDTO line, string masterTrackingNumber)
        {
            if (line.TrackingNumbers == null || line.TrackingNumbers.Count == 0)
            {
                return masterTrackingNumber;
            }

            return String.Join(", ", line.TrackingNumbers);
        }

        /// <summary>
        /// Builds the full delivery state only to reuse its StateMessage. The numeric code comes
        /// from the queue state: Created gives 1, Sent gives 2 and Dispatched gives 3. Every other
        /// state, including StateCanceled, gives 15 with IsError set.
        /// </summary>
        private SalesOrderDeliveryStatusMessage ProcessSalesOrderDeliveryMessgeByStatus(WhiSalesOrderQueue whisoq)
        {
            SalesOrderDeliveryState response = CreateResponseForomQueueState(whisoq);
            SalesOrderDeliveryStatusMessage message = new SalesOrderDeliveryStatusMessage();

            switch (whisoq.State)
            {
                case (int)SalesOrderState.StateCreated:
                    message.Status = 1;
                    message.IsError = false;
                    break;

                case (int)SalesOrderState.StateSentToWarehouse:
                    message.Status = 2;
                    message.IsError = false;
                    break;

                case (int)SalesOrderState.StateDispatched:
                    message.Status = 3;
                    message.IsError = false;
                    break;

                default:
                    message.Status = 15;
                    message.IsError = true;
                    break;
            }

            message.Message = response.StateMessage;

            return message;
        }
    }
}
