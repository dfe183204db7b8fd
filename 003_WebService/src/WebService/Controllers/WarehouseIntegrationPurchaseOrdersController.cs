/*
 * Exposes POST endpoints through which a warehouse integration reads and updates purchase-order
 * delivery notes held in a queue. Lookups and plain state changes go straight to the
 * WarehouseIntegrationPurchaseOrder service. Delivery registrations load the stored note and parse
 * its InvoiceData JSON into an Order. They match each note item to the caller's result quantities
 * by production product manual ID and check that item's state history. For received deliveries
 * they also record a DELIVERED state and add the received quantity to stock. Faults gather in
 * request.FaultResults, and the request is saved through UpdateOrderDocumenStatus, with its state
 * switched to ReceivedWithErrors when any check failed.
 */
using DataLayer;
using Models;
using Models.WarehouseIntegration;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web.Http;

namespace WebService.Controllers
{
    public class WarehouseIntegrationPurchaseOrdersController : ApiController
    {
        /// <summary>
        /// The constructor builds these service objects directly. Web API creates a controller for
        /// each request, so no instance is shared between requests.
        /// </summary>
        private Orders _ordersService;
        private Invoices _invoiceServices;
        private Products _productService;
        private OrderItemStates _orderItemStatesServices;
        private WarehouseIntegrationPurchaseOrder _whPurchaseOrderIntSvc;
        private WarehouseIntegrationCustomerWarehouse _whIntCustomerWarehouseSvc;

        public WarehouseIntegrationPurchaseOrdersController()
        {
            _invoiceServices = new Invoices();
            _ordersService = new Orders();
            _productService = new Products();
            _orderItemStatesServices = new OrderItemStates();
            _whPurchaseOrderIntSvc = new WarehouseIntegrationPurchaseOrder();
            _whIntCustomerWarehouseSvc = new WarehouseIntegrationCustomerWarehouse();
        }


        [HttpPost]
        [Route("api/{language_id}/transportexchanger/purchaseorders/getdeliverynotestatus/")]
        public PurchaseOrderDeliveryState GetDeliveryNoteStatus(DeliveryNoteNumberDTO request)
        {
            // A null result means no queue row exists for this number. The response then carries
            // only IsInQueue = false, and every other member keeps its default.
            WarehouseIntegrationPurchaseOrderQueue whPurchaseOrderQueue = _whPurchaseOrderIntSvc.GetWarehouseDeliveryOrderDocumentByDnNumber(request.DeliveryNoteNumber);

            PurchaseOrderDeliveryState result = new PurchaseOrderDeliveryState();

            if (whPurchaseOrderQueue == null)
            {
                result.IsInQueue = false;
                return result;
            }

            // Replaces the empty result with one built from the row's stored state and fault JSON.
            result = CreateResponseForomQueueState(whPurchaseOrderQueue);

            return result;
        }



        [HttpPost]
        [Route("api/{language_id}/transportexchanger/purchaseorders/getdeliverynotes/")]
        public List<DeliveryNoteToWarehouse> GetDeliveryNotes(List<DeliveryNoteNumberDTO> deliveryNotes)
        {
            // Passes the list straight through. The same lookup, fed a one-item list, is how the
            // delivery registrations load a single note.
            List<DeliveryNoteToWarehouse> deliveryNotesToWarehouse = _whPurchaseOrderIntSvc.GetDeliveryNotes(deliveryNotes);

            return deliveryNotesToWarehouse;
        }

        [HttpPost]
        [Route("api/{language_id}/transportexchanger/purchaseorders/getinstatate/")]
        public List<WarehouseIntegrationPurchaseOrderQueue> GetDeliveryNotesInState(GetDeliveryNoteInStateRequestDTO request)
        {
            // Status arrives as a raw number, so values that no PurchaseOrderState member has are
            // rejected first. The plain Exception is not caught here, so Web API turns it into a
            // 500 response rather than a 400.
            if (!Enum.IsDefined(typeof(PurchaseOrderState), request.Status))
            {
                throw new Exception("Purchase order state note not found.");
            }

            return _whPurchaseOrderIntSvc.GetInState((PurchaseOrderState)request.Status, request.CustomerId, request.WarehouseId);
        }

        [HttpPost]
        [Route("api/{language_id}/transportexchanger/purchaseorders/getinqueue/")]
        public List<WarehouseIntegrationPurchaseOrderQueue> GetDeliveryNotesInQueue(GetDeliveryNoteRequestDTO request)
        {
            // The "in queue" view is simply the InState state, filtered by customer and warehouse.
            return _whPurchaseOrderIntSvc.GetInState(PurchaseOrderState.InState, request.CustomerId, request.WarehouseId);
        }


        [HttpPost]
        [Route("api/{language_id}/transportexchanger/purchaseorders/getsenttowarehouse/")]
        public List<WarehouseIntegrationPurchaseOrderQueue> GetDeliveryNotesSentToWarehouse(GetDeliveryNoteRequestDTO request)
        {
            return _whPurchaseOrderIntSvc.GetInState(PurchaseOrderState.SentToWarehouse, request.CustomerId, request.WarehouseId);
        }

        [HttpPost]
        [Route("api/{language_id}/transportexchanger/purchaseorders/getsenttowarehouseandstartreceiving/")]
        public List<WarehouseIntegrationPurchaseOrderQueue> GetDeliveryNotesSentToWarehouseAndStartedReceiving(GetDeliveryNoteRequestDTO request)
        {
            // Unlike the endpoints above, this uses a dedicated service call that covers two
            // states at once.
            return _whPurchaseOrderIntSvc.GetInSentToWarehouseAndStartedReceivingStates(request.CustomerId, request.WarehouseId);
        }



        [HttpPost]
        [Route("api/{language_id}/transportexchanger/purchaseorders/updatestate/")]
        public HttpResponseMessage UpdateDeliveryNoteState(PurchaseOrderUpdateDTO request)
        {
            // A result of 0 is read as no document matching DeliveryNoteNumber. Any other value
            // counts as success.
            int result = _whPurchaseOrderIntSvc.UpdateOrderDocumenStatus(request);

            if (result == 0)
            {
                return Request.CreateResponse(HttpStatusCode.BadRequest, string.Format("PO document with number {0} not found.", request.DeliveryNoteNumber));
            }

            return Request.CreateResponse(HttpStatusCode.OK, string.Format("Status updated for PO document with number {0}", request.DeliveryNoteNumber));
        }


        [HttpPost]
        [Route("api/{language_id}/transportexchanger/purchaseorders/deliveryreceived/")]
        public HttpResponseMessage RegisterReceivedDelivery(PurchaseOrderUpdateDTO request)
        {
            // Full and partial receipts share one path. The difference lies only in the State the
            // caller puts in the request, which is saved unless errors force ReceivedWithErrors.
            return RegisterDelivery(request);
        }


        [HttpPost]
        [Route("api/{language_id}/transportexchanger/purchaseorders/partialdeliveryreceived/")]
        public HttpResponseMessage RegisterReceivedPartialDelivery(PurchaseOrderUpdateDTO request)
        {
            return RegisterDelivery(request);
        }



        /// <summary>
        /// Runs the same lookup, matching and dispatch/delivery checks as RegisterDelivery. It
        /// never enters a DELIVERED state and never touches stock, so only the saved request
        /// records the outcome.
        /// </summary>
        [HttpPost]
        [Route("api/{language_id}/transportexchanger/purchaseorders/deliverydeflected/")]
        public HttpResponseMessage RegisterDeflectedDelivery(PurchaseOrderUpdateDTO request)
        {
            var errorMessages = new StringBuilder();
            bool hasErrors = false;
            // The lookup takes a list, so the single number is wrapped. Only the first match is
            // used.
            var docNumber = new List<DeliveryNoteNumberDTO> { new DeliveryNoteNumberDTO { DeliveryNoteNumber = request.DeliveryNoteNumber } };
            var dnData = _whPurchaseOrderIntSvc.GetDeliveryNotes(docNumber).FirstOrDefault();

            if (dnData == null)
            {
                var errorText = new StringBuilder();
                errorText.AppendLine(string.Format("Delivery note with id: {0} not found.", request.DeliveryNoteNumber));

                // The fault is added to the request itself so that the status update below stores
                // it with the document.
                AddFaultResult(request.FaultResults, FaultActionResultCode.NOT_FOUND_DN);

                // The caller's State is overwritten with Fault before saving. The response is 400
                // whether or not that save finds a document; a zero result just adds a second line
                // to the text.
                request.State = PurchaseOrderState.Fault;
                var updateResult = _whPurchaseOrderIntSvc.UpdateOrderDocumenStatus(request);

                if (updateResult == 0)
                {
                    errorText.AppendLine(string.Format("PO document with id: {0} not found.", request.DeliveryNoteNumber));
                }

                return Request.CreateResponse(HttpStatusCode.BadRequest, errorText.ToString());
            }

            // InvoiceData is the note's stored Order JSON. Its items decide which request entries
            // are matched and checked.
            var deliveryNote = JsonConvert.DeserializeObject<Order>(dnData.InvoiceData);

            foreach (var dnItem in deliveryNote.OrderItems)
            {
                string ppIdManual = Convert.ToString(dnItem.ProductIdManual);
                int ppId = Convert.ToInt32(dnItem.ProductID);
                int orderItemId = Convert.ToInt32(dnItem.OrderItemID);
                string orderSuffix = Convert.ToString(dnItem.SuborderNumber);

                // Matching is exact string equality on the production product manual ID, and only
                // the first request entry with that ID is taken. If two note items share an ID,
                // both resolve to the same entry, and the later item's OrderItemId wins.
                var ppItem = request.PurchaseOrderItemResultQuanties.FirstOrDefault(x => x.OrderItem.ProductionProductIdManual == ppIdManual);

                if (ppItem == null)
                {
                    // A note item absent from the request is appended with ReceivedQuantity 0 and
                    // only a comment. It gets the note's OrderItemId, so the zero-ID scan below
                    // does not flag it, and it does not set hasErrors.
                    request.PurchaseOrderItemResultQuanties.Add(new PurchaseOrderItemResultQuantiesDTO
                    {
                        OrderItem = new PurchaseOrderItemInfoResultDTO
                        {
                            IspProductIdManual = "",
                            IspProductId = 0,
                            ProductionProductIdManual = ppIdManual,
                            ProductionProductId = ppId,
                            OrderItemId = orderItemId,
                            SubOrderId = orderSuffix
                        },
                        OrderedQuantity = Convert.ToInt32(dnItem.OrderedQuantity),
                        ReceivedQuantity = 0,
                        Comment = string.Format("Product with {0} not found in received document.", ppIdManual)
                    });

                    continue;
                }


                // Stamping the OrderItemId marks the entry as matched. The scan after the loop
                // relies on incoming entries carrying OrderItemId 0, so any entry still at 0 is
                // one the note did not list.
                ppItem.OrderItem.OrderItemId = orderItemId;

                // The state history is read per order item. Only the first entry with state ID 12
                // counts, and it must carry option code DISPATCHED. A missing entry or missing
                // Properties yields false through the null-conditional chain.
                var stateHistory = _orderItemStatesServices.getOrderItemStates(null, orderItemId, "EvraFen_SuperAdmin");
                bool isDispatched = stateHistory.FirstOrDefault(s => s.OrderItemStateID == 12)?.Properties?.StateOptionCode == "DISPATCHED";

                if (!isDispatched)
                {
                    AddFaultResult(request.FaultResults, FaultActionResultCode.NOT_DISPATCHED);
                    hasErrors = true;
                    errorMessages.AppendLine(string.Format("ProductId {0} is not dispatched", dnItem.ProductID));
                    continue;
                }

                // Uses the same first-entry rule with state ID 13 and code DELIVERED. Items
                // already delivered are reported, not processed again.
                bool isDelivered = stateHistory.FirstOrDefault(s => s.OrderItemStateID == 13)?.Properties?.StateOptionCode == "DELIVERED";

                if (isDelivered)
                {
                    AddFaultResult(request.FaultResults, FaultActionResultCode.ALREADY_DELIVERED);
                    hasErrors = true;
                    errorMessages.AppendLine(string.Format("ProductId {0} is already delivered", dnItem.ProductID));
                    continue;
                }
            }

            // Request entries the note did not contain get a comment and a NOT_FOUND_IN_PO fault.
            // Several such entries raise that code's NumberOfRetry count rather than adding new
            // faults.
            foreach (var item in request.PurchaseOrderItemResultQuanties)
            {
                if (item.OrderItem.OrderItemId == 0)
                {
                    hasErrors = true;
                    item.Comment = "Was not found on Delivery note";
                    AddFaultResult(request.FaultResults, FaultActionResultCode.NOT_FOUND_IN_PO);
                    hasErrors = true;
                    errorMessages.AppendLine(string.Format("ProductId {0}: {1}", item.OrderItem.ProductionProductIdManual, item.Comment));
                }
            }

            // Without errors the State the caller sent is saved unchanged.
            if (hasErrors)
            {
                request.State = PurchaseOrderState.ReceivedWithErrors;
            }

            _whPurchaseOrderIntSvc.UpdateOrderDocumenStatus(request);

            var result = _whPurchaseOrderIntSvc.UpdateOrderDocumenStatus(request);

            // A zero update result also yields 400. If every item passed, the body is then empty,
            // because no message was added for this case.
            if (result == 0)
            {
                hasErrors = true;
            }

            if (hasErrors)
            {
                return Request.CreateResponse(HttpStatusCode.BadRequest, errorMessages.ToString());
            }

            return Request.CreateResponse(HttpStatusCode.OK, string.Format("Data saved for PO document number {0}", request.DeliveryNoteNumber));
        }


        [HttpPost]
        [Route("api/{language_id}/transportexchanger/purchaseorders/deliverycanceled/")]
        public HttpResponseMessage CanceledDelivery(PurchaseOrderUpdateDTO request)
        {
            // Saves the request exactly as sent. No note lookup or item checks happen on
            // cancellation.
            var result = _whPurchaseOrderIntSvc.UpdateOrderDocumenStatus(request);

            if (result == 0)
            {
                return Request.CreateResponse(HttpStatusCode.BadRequest, string.Format("PO document with number {0} not found.", request.DeliveryNoteNumber));
            }

            return Request.CreateResponse(HttpStatusCode.OK, string.Format("Status updated for PO document with number {0}", request.DeliveryNoteNumber));
        }


        /// <summary>
        /// Keeps at most one entry per fault code and uses NumberOfRetry as an occurrence count.
        /// Example: NOT_DISPATCHED added for three items leaves one entry with NumberOfRetry 3. A
        /// null list makes FirstOrDefault throw ArgumentNullException.
        /// </summary>
        private void AddFaultResult(List<FaultResultDTO> requetFaultResults, FaultActionResultCode code)
        {
            FaultResultDTO item = requetFaultResults.FirstOrDefault(x => x.Result == code);

            if (item == null)
            {
                requetFaultResults.Add(new FaultResultDTO { Result = code, NumberOfRetry = 1 });
            }
            else
            {
                item.NumberOfRetry++;
            }
        }

        /// <summary>
        /// Any row passed here is in the queue, so IsInQueue is always true. What varies is the
        /// message, the error flag and the fault texts derived from the stored state byte.
        /// </summary>
        private PurchaseOrderDeliveryState CreateResponseForomQueueState(WarehouseIntegrationPurchaseOrderQueue whipoq)
        {
            var result = new PurchaseOrderDeliveryState();
            result.IsInQueue = true;

            List<FaultResultDTO> faultMessages;

            try
            {
                // Any exception while parsing the stored fault JSON is replaced by a single
                // GENERAL_ERROR entry, so the response still lists a message.
                faultMessages = JsonConvert.DeserializeObject<List<FaultResultDTO>>(whipoq.FaultResults);
            }
            catch (Exception)
            {
                faultMessages = (new List<FaultResultDTO>() {
                    new FaultResultDTO {
                            Result = FaultActionResultCode.GENERAL_ERROR ,
                            NumberOfRetry = 1 }
                });

            }

            // State is stored as a byte, so each enum case is cast to byte for the comparison.
            switch (whipoq.State)
            {
                case (byte)PurchaseOrderState.InState:
                    result.IsError = false;
                    result.StateMessage = "Sending order to logistic vendor.";
                    break;
                case (byte)PurchaseOrderState.SentToWarehouse:
                    result.IsError = false;
                    result.StateMessage = "Order sent to logistic vendor.";
                    break;
                case (byte)PurchaseOrderState.Received:
                    result.IsError = false;
                    result.StateMessage = "Order received in warehouse.";

                    try
                    {
                        // Stored quantities are returned only for Received and ReceivedWithErrors.
                        // If parsing fails, a NOT_FOUND_IN_PO fault is added and the state is
                        // shown as an error.
                        result.ReceivedQuantities = JsonConvert.DeserializeObject<List<PurchaseOrderItemResultQuantiesDTO>>(whipoq.PurchaseOrderItemResultQuanties);
                    }
                    catch (Exception)
                    {
                        AddFaultResult(faultMessages, FaultActionResultCode.NOT_FOUND_IN_PO);
                        result.ReceivedQuantities = null;
                        result.IsError = true;
                    }
                    break;
                case (byte)PurchaseOrderState.PartialyReceived:
                    // This case sets no IsError value, so the response keeps the default from the
                    // constructor.
                    result.StateMessage = "Order partialy received in warehouse.";
                    break;
                case (byte)PurchaseOrderState.ReceivedWithErrors:
                    result.IsError = true;
                    result.StateMessage = "Order received with errors.";

                    try
                    {
                        // IsError is already true in this state, so a parse failure here only adds
                        // the fault and clears the quantities.
                        result.ReceivedQuantities = JsonConvert.DeserializeObject<List<PurchaseOrderItemResultQuantiesDTO>>(whipoq.PurchaseOrderItemResultQuanties);
                    }
                    catch (Exception)
                    {
                        AddFaultResult(faultMessages, FaultActionResultCode.NOT_FOUND_IN_PO);
                        result.ReceivedQuantities = null;
                    }
                    break;
                case (byte)PurchaseOrderState.Canceled:
                    result.IsError = false;
                    result.StateMessage = "Order canceled.";
                    break;
                case (byte)PurchaseOrderState.Diferent:
                    result.IsError = true;
                    result.StateMessage = "Number of items received is different then ordered.";
                    break;
                case (byte)PurchaseOrderState.ReceivedAtLogistical:
                    result.IsError = false;
                    result.StateMessage = "Shippment arrived. Logistic vendor is processing shipment.";
                    break;
                case (byte)PurchaseOrderState.Fault:
                    result.IsError = true;
                    result.StateMessage = "Error processing order.";
                    break;
                case (byte)PurchaseOrderState.WarehouseNotSupported:
                    result.IsError = true;
                    result.StateMessage = "Warehouse is not supported.";
                    break;
                // Any stored byte not matching a handled state is shown as an error, not rejected.
                default:
                    result.IsError = true;
                    result.StateMessage = "Unkown order status. Contact administrator.";
                    break;
            }
            // Runs after the switch, so faults added inside the cases above also appear in the
            // messages.
            result.ErrorMessages = GetFaultResultMessages(faultMessages);
            return result;
        }

        /// <summary>
        /// Produces one text per fault entry, in list order, and ignores NumberOfRetry. Codes
        /// without their own wording, including those listed explicitly, share the generic text.
        /// Example: [NO_STOCK, GENERAL_ERROR] gives the stock message followed by "Contact
        /// administrator.".
        /// </summary>
        private List<string> GetFaultResultMessages(List<FaultResultDTO> faultResults)
        {
            List<string> errorMessages = new List<string>();

            foreach (var item in faultResults)
            {
                string errorMessage = "";

                switch (item.Result)
                {
                    case FaultActionResultCode.ERROR_UPLOAD_DOCUMENT_DN:
                        errorMessage = "Failed uploading deivery note document.";
                        break;
                    case FaultActionResultCode.ERROR_UPLOAD_DOCUMENT_INV:
                        errorMessage = "Failed uploading commercial invoice document.";
                        break;

                    case FaultActionResultCode.FAILED_ORDER_DATA:
                        errorMessage = "One or more products was not correctly processed by vendor.";
                        break;
                    case FaultActionResultCode.NOT_MATCH_QUANTITIES:
                        errorMessage = "Number of items received is not correct.";
                        break;
                    case FaultActionResultCode.UPSTREAM_FAULT:
                        errorMessage = "Vendor marked order as fault.";
                        break;
                    case FaultActionResultCode.NO_STOCK:
                        errorMessage = "One or more products does not have enough items on stock.";
                        break;

                    case FaultActionResultCode.RES_0_BAD_REQUEST:
                    case FaultActionResultCode.RES_1_BAD_REQUEST_VALIDATION_ERROR:
                    case FaultActionResultCode.RES_2_UPSTREAM_ERROR:
                    case FaultActionResultCode.GENERAL_ERROR:
                    case FaultActionResultCode.NOT_FOUND_DN:
                    case FaultActionResultCode.UPDATE_STOCK_FAIL:
                    case FaultActionResultCode.NOT_FOUND_IN_PO:
                    case FaultActionResultCode.GENERAL_IN_QUEUE:
                    case FaultActionResultCode.SEND_EMAIL_FAIL:
                    case FaultActionResultCode.DUPLICATE_INSERT:
                    case FaultActionResultCode.EXCEPTION_ON_INSERT:
                    default:
                        errorMessage = "Contact administrator.";
                        break;
                }

                errorMessages.Add(errorMessage);
            }

            return errorMessages;

        }

        /// <summary>
        /// Maps each item of a dynamic delivery note to exactly one ISP product and checks that all
        /// items resolve to one integrated warehouse. It appends to the caller's
        /// purchaseOrderItemResultQuanties list as it goes. WarehouseID ends as 0 when no item
        /// resolved, -1 after a failed check, or the common warehouse ID.
        /// </summary>
        private ProductsOrderStateResultDTO GetProductsState(dynamic dnInvoiceData, int customerId, string deliveryNoteNumber, List<int> integratedWarehouses, List<PurchaseOrderItemResultQuantiesDTO> purchaseOrderItemResultQuanties)
        {
            var productMap = new ProductsOrderStateResultDTO()
            {
                IsFault = false,
                ProductMap = new List<ProductionProductToIspMap>()
            };

            // A sentinel for the loop: 0 means no warehouse seen yet, -1 means the last check
            // failed, and a positive value is the warehouse found so far.
            int warehouseId = 0;
            var errorText = new StringBuilder();

            if (dnInvoiceData == null || dnInvoiceData.OrderItems == null)
            {
                productMap.WarehouseID = 0;
                errorText.AppendLine(string.Format("Delivery note {0} has no order items.", deliveryNoteNumber));
                productMap.IsFault = true;
                productMap.Message = errorText.ToString();
                return productMap;
            }

            foreach (var orderItem in dnInvoiceData.OrderItems)
            {
                // ProductID goes through a string before parsing, so a non-numeric value throws
                // FormatException, and this method does not catch it.
                int productionProductId = (int)int.Parse(Convert.ToString(orderItem.ProductID));
                var productsInfo = _productService.GetProductInfoByProductionProductId(productionProductId);

                // Zero or several ISP products both count as a fault. The item is skipped and adds
                // nothing to the result lists.
                if (productsInfo == null || productsInfo.Count() != 1)
                {
                    errorText.AppendLine(string.Format("Product: {0} does not have ISP or have multiple ISPs.", orderItem?.ProductIdManual));
                    warehouseId = -1;
                    productMap.WarehouseID = -1;
                    productMap.IsFault = true;
                    continue;
                }

                var productInfo = productsInfo.First();

                // The result quantity is added before the stock and warehouse checks, so items
                // that fail those checks still appear in the caller's list.
                purchaseOrderItemResultQuanties.Add(new PurchaseOrderItemResultQuantiesDTO
                {
                    OrderedQuantity = Convert.ToInt32(Convert.ToInt32(orderItem.OrderedQuantity)),
                    OrderItem = new PurchaseOrderItemInfoResultDTO
                    {
                        IspProductIdManual = productInfo.ProductIdManual,
                    }
                });

                productMap.ProductMap.Add(new ProductionProductToIspMap
                {
                    IspProductId = productInfo.ProductID,
                    IspProductIdManual = productInfo.ProductIdManual,
                    ProductionProductId = Convert.ToInt32(Convert.ToInt32(orderItem.ProductID)),
                    ProductionProductIdManual = (string)orderItem.ProductIdManual,
                    WarehouseIspProductId = productInfo.Barcode
                });

                // Not being an internal stock product marks a fault but does not skip the item.
                // Its warehouse is still checked and can still set the common warehouse.
                if (!productInfo.IsInternalStockProduct)
                {
                    errorText.AppendLine(string.Format("ISP Product: {0} for prodcution product {1} is not internal stock product.", productInfo.ProductIdManual, orderItem?.ProductIdManual));
                    productMap.IsFault = true;
                }

                if (productInfo.WarehouseID == null)
                {
                    warehouseId = -1;
                    productMap.WarehouseID = -1;
                    errorText.AppendLine(string.Format("ISP Product: {0} for prodcution product {1} does not have warehouse.", productInfo.ProductIdManual, orderItem?.ProductIdManual));
                    productMap.IsFault = true;
                    continue;
                }

                var productWarehouseId = productInfo.WarehouseID.Value;

                if (!integratedWarehouses.Contains(productWarehouseId))
                {
                    warehouseId = -1;
                    productMap.WarehouseID = -1;
                    // Message is set here from the text so far, but the final assignment after the
                    // loop overwrites it with the full text.
                    productMap.Message = errorText.AppendLine(string.Format("Product {0} does not belong to custormer's integrated warehouses.", productInfo.ProductIdManual)).ToString();
                    productMap.IsFault = true;
                    continue;
                }


                // A value of 0 or -1 takes this product's warehouse. The first valid product
                // therefore sets the reference that later products are compared against.
                if (warehouseId <= 0)
                {
                    warehouseId = productWarehouseId;
                }

                // A mismatch sets -1 without skipping the item. Example: warehouses 5, 5, 7 give
                // 5, 5, then -1 on the third item.
                if (warehouseId != productWarehouseId)
                {
                    warehouseId = -1;
                    productMap.WarehouseID = -1;
                    productMap.Message = errorText.AppendLine(string.Format("ISP Products have different warehouses")).ToString();
                    productMap.IsFault = true;
                }

            }

            // Zero here means no item reached a warehouse check, which happens for example when
            // every product lookup failed. It is reported like an empty note.
            if (warehouseId == 0)
            {
                productMap.WarehouseID = 0;
                errorText.AppendLine(string.Format("Delivery note {0} has no order items.", deliveryNoteNumber));
                productMap.IsFault = true;
            }
            else if (warehouseId > 0)
            {
                productMap.WarehouseID = warehouseId;
            }

            productMap.Message = errorText.ToString();

            return productMap;



        }


        /// <summary>
        /// Returns the SuborderID shared by all items. It returns 0 when the items differ, when
        /// there are none, or when the shared value is null. Example: IDs 3, 3 give 3; IDs 3, 4
        /// give 0 on the second item; an empty list keeps -1, which becomes 0.
        /// </summary>
        private int GetSuborderId(dynamic orderItems)
        {
            int orderId = -1;

            foreach (var item in orderItems)
            {
                if (orderId == -1)
                {
                    // Get ID
                    orderId = (int?)item.SuborderID ?? 0;
                    continue;
                }

                // Compare ID
                if (orderId != ((int?)item.SuborderID ?? 0))
                {
                    return 0;
                }
            }

            if (orderId == -1) orderId = 0;

            return orderId;
        }

        /// <summary>
        /// Handles received and partially received deliveries. It runs the same note lookup,
        /// matching and state checks as the deflected path, and then, for each dispatched and
        /// not-yet-delivered item, records DELIVERED and raises the ISP product's stock by the
        /// received quantity.
        /// </summary>
        private HttpResponseMessage RegisterDelivery(PurchaseOrderUpdateDTO request)
        {
            var errorMessages = new StringBuilder();
            bool hasErrors = false;
            var docNumber = new List<DeliveryNoteNumberDTO> { new DeliveryNoteNumberDTO { DeliveryNoteNumber = request.DeliveryNoteNumber } };
            var dnData = _whPurchaseOrderIntSvc.GetDeliveryNotes(docNumber).FirstOrDefault();

            if (dnData == null)
            {
                var errorText = new StringBuilder();
                errorText.AppendLine(string.Format("Delivery note with id: {0} not found.", request.DeliveryNoteNumber));

                AddFaultResult(request.FaultResults, FaultActionResultCode.NOT_FOUND_DN);

                request.State = PurchaseOrderState.Fault;
                var updateResult = _whPurchaseOrderIntSvc.UpdateOrderDocumenStatus(request);

                if (updateResult == 0)
                {
                    errorText.AppendLine(string.Format("PO document with id: {0} not found.", request.DeliveryNoteNumber));
                }

                return Request.CreateResponse(HttpStatusCode.BadRequest, errorText.ToString());
            }

            var deliveryNote = JsonConvert.DeserializeObject<Order>(dnData.InvoiceData);

            foreach (var dnItem in deliveryNote.OrderItems)
            {
                string ppIdManual = Convert.ToString(dnItem.ProductIdManual);
                int ppId = Convert.ToInt32(dnItem.ProductID);
                int orderItemId = Convert.ToInt32(dnItem.OrderItemID);
                string orderSuffix = Convert.ToString(dnItem.SuborderNumber);

                var ppItem = request.PurchaseOrderItemResultQuanties.FirstOrDefault(x => x.OrderItem.ProductionProductIdManual == ppIdManual);

                if (ppItem == null)
                {
                    request.PurchaseOrderItemResultQuanties.Add(new PurchaseOrderItemResultQuantiesDTO
                    {
                        OrderItem = new PurchaseOrderItemInfoResultDTO
                        {
                            IspProductIdManual = "",
                            IspProductId = 0,
                            ProductionProductIdManual = ppIdManual,
                            ProductionProductId = ppId,
                            OrderItemId = orderItemId,
                            SubOrderId = orderSuffix
                        },
                        OrderedQuantity = Convert.ToInt32(dnItem.OrderedQuantity),
                        ReceivedQuantity = 0,
                        Comment = string.Format("Product with {0} not found in received document.", ppIdManual)
                    });

                    continue;
                }


                ppItem.OrderItem.OrderItemId = orderItemId;

                var stateHistory = _orderItemStatesServices.getOrderItemStates(null, orderItemId, "EvraFen_SuperAdmin");
                bool isDispatched = stateHistory.FirstOrDefault(s => s.OrderItemStateID == 12)?.Properties?.StateOptionCode == "DISPATCHED";

                if (!isDispatched)
                {
                    AddFaultResult(request.FaultResults, FaultActionResultCode.NOT_DISPATCHED);
                    hasErrors = true;
                    errorMessages.AppendLine(string.Format("ProductId {0} is not dispatched", dnItem.ProductID));
                    continue;
                }

                bool isDelivered = stateHistory.FirstOrDefault(s => s.OrderItemStateID == 13)?.Properties?.StateOptionCode == "DELIVERED";

                if (isDelivered)
                {
                    AddFaultResult(request.FaultResults, FaultActionResultCode.ALREADY_DELIVERED);
                    hasErrors = true;
                    errorMessages.AppendLine(string.Format("ProductId {0} is already delivered", dnItem.ProductID));
                    continue;
                }

                dynamic stateData = new System.Dynamic.ExpandoObject();
                // The date is sent as a round-trip ("O") UTC string. ToUniversalTime treats a
                // DateTime of Unspecified kind as local time, so the received date's kind affects
                // the stored value.
                stateData.date = ppItem.ReceivedUtcDate.ToUniversalTime().ToString("O");
                stateData.StateOptionCode = "DELIVERED";
                stateData.Message = "";

                // The DELIVERED state is entered before the stock update. If the product lookup or
                // the stock write then fails, the item stays marked delivered while the fault is
                // reported.
                _orderItemStatesServices.enterOrderItemState(orderItemId, 13, stateData);


                // The ISP product ID comes from the caller's request entry, not from the note. A
                // null product means stock cannot be updated for this item.
                var product = _productService.getProduct(ppItem.OrderItem.IspProductId, true, "en", false, true, true, null, null, null, false, false, false, null, null, false, null, false);

                if (product == null)
                {
                    AddFaultResult(request.FaultResults, FaultActionResultCode.UPDATE_STOCK_FAIL);
                    errorMessages.AppendLine(string.Format("ISP product for production product {0} is null", ppIdManual));
                    hasErrors = true;
                    continue;
                }

                // The new balance is the current balance, with null counted as 0, plus the
                // received quantity. Example: 10 in stock and 4 received gives 14; null and 4
                // gives 4. Future stock is copied unchanged.
                var productsForUpdate = new List<ProductStockData>();
                var stockData = new ProductStockData
                {
                    ProductID = product.ProductID,
                    StockBalance = (product.StockBalance ?? 0) + ppItem.ReceivedQuantity,
                    ProductFutureStock = product.ProductFutureStock
                };
                ((Models.BaseClass)stockData).Action = ActionOptions.Update;
                productsForUpdate.Add(stockData);

                try
                {
                    // Each item's stock write is caught separately, so one failure records
                    // UPDATE_STOCK_FAIL and the loop continues with the next item.
                    _productService.updateSupplierProducts(productsForUpdate);
                }
                catch (Exception)
                {
                    AddFaultResult(request.FaultResults, FaultActionResultCode.UPDATE_STOCK_FAIL);
                    hasErrors = true;
                    errorMessages.AppendLine(string.Format("Stock update failed for {0}", dnItem.ProductID.Value));
                }
            }

            foreach (var item in request.PurchaseOrderItemResultQuanties)
            {
                if (item.OrderItem.OrderItemId == 0)
                {
                    hasErrors = true;
                    item.Comment = "Was not found on Delivery note";
                    AddFaultResult(request.FaultResults, FaultActionResultCode.NOT_FOUND_IN_PO);
                    hasErrors = true;
                    errorMessages.AppendLine(string.Format("ProductId {0}: {1}", item.OrderItem.ProductionProductIdManual, item.Comment));
                }
            }

            if (hasErrors)
            {
                request.State = PurchaseOrderState.ReceivedWithErrors;
            }

            // This single save stores the request with its matched order item IDs, comments, fault
            // counts and possibly changed State. A zero result turns the response into 400.
            var result = _whPurchaseOrderIntSvc.UpdateOrderDocumenStatus(request);

            if (result == 0)
            {
                hasErrors = true;
            }

            if (hasErrors)
            {
                return Request.CreateResponse(HttpStatusCode.BadRequest, errorMessages.ToString());
            }

            return Request.CreateResponse(HttpStatusCode.OK, string.Format("Data saved for PO document number {0}", request.DeliveryNoteNumber));
        }

    }
}
