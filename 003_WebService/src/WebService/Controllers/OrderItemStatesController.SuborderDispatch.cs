/*
 * Dispatches one suborder: for the items the caller lists, it stores shipping company and tracking
 * number, requests DHL labels by weight, invoices the part not yet dispatched and marks fully
 * dispatched items DISPATCHED. The order is read through the data layer and cut down to the one
 * suborder. That in-memory Order is then changed in place: tracking fields first, then item
 * quantities rewritten to the undispatched remainder, which CalculateSubOrderWisePrices and
 * SaveInvoiceData price and save. A delivery note still queued for the warehouse blocks the
 * dispatch with an exception, unless the caller skips that check. Label failures are logged and
 * swallowed; a failing dispatch mail can undo the DISPATCHED states and is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Web;
using System.Web.Http;
using System.Web.Http.Cors;
using System.Web.Script.Serialization;
using System.Data.SqlClient;
using System.IO;
using System.Xml.Linq;
using System.IO.Compression;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Models;

namespace WebService.Controllers
{
	public partial class OrderItemStatesController : ApiController
	{
		/// <summary>
		/// Each entry of orderItemsList is read dynamically for OrderItemID, ShippingCompany,
		/// TrackingNumber and DispatchDate, so a missing member fails only at run time.
		/// withChangeStateBack decides whether a failed mail removes the DISPATCHED states again.
		/// The suborder must have at least one row in OrderDetails, since that first row is read
		/// without a check.
		/// </summary>
		internal void EnterSubOrderStateAction(int subOrderId, dynamic orderItemsList, bool sendEmail = true, bool isShipmentInvoice = false, bool withChangeStateBack = true, bool skipCheckIsWarehouseActionNeeded = false)
        {
            int orderId = 0;
            string language = "";
            bool firstInvoice = false;
            string objDHLShipmentRequest = String.Empty;
            Boolean SEFL = false;
            // An empty list does nothing at all: no labels, no invoice, no state change and no
            // mail.
            if (orderItemsList.Count > 0)
            {
                DataSet ds = new DataLayer.OrderItemStates().getOrderItemsBySubOrderID(subOrderId);
                orderId = Convert.ToInt32(ds.Tables["OrderDetails"].Rows[0]["OrderID"]);
                language = ds.Tables["OrderDetails"].Rows[0]["LanguageCode"].ToString();
                firstInvoice = Convert.ToBoolean(ds.Tables["OrderDetails"].Rows[0]["FirstInvoice"]);
                DataTable orderItems = ds.Tables["InvoiceDetails"];

                // a suborder whose delivery note waits in the warehouse's queue is dispatched by the warehouse
                if (!skipCheckIsWarehouseActionNeeded)
                {
                    // Only delivery notes of this suborder are checked. One note found IN_QUEUE or
                    // SENT_TO_WAREHOUSE aborts the whole call before anything is written.
                    foreach (DataRow dn in new DataLayer.Invoices().getInvoicesByOrder(orderId, "DELIVERY_NOTE").Tables[0].Select("SubOrderID = " + subOrderId))
                    {
                        Models.WarehouseIntegration.WhiSalesOrderQueue so = new DataLayer.WarehouseIntegrationSalesOrders().GetSalesOrderDocumentByDnNumber(dn["InvoiceNumber"].ToString());
                        if (so != null && (so.State == (int)Models.WarehouseIntegration.SalesOrderState.IN_QUEUE || so.State == (int)Models.WarehouseIntegration.SalesOrderState.SENT_TO_WAREHOUSE))
                            throw new Exception("SubOrder " + subOrderId + " waits for the warehouse to dispatch it (delivery note " + so.DeliveryNoteNumber + ").");
                    }
                }

                Models.Order order = new DataLayer.Orders().getOrder(orderId, language, false, true, false, false);
                new OrdersController().AddOrderDeliveredAndDispatchedQuantities(order);

                // From here on, order.Suborders holds at most this suborder, which is why later
                // code can use Suborders[0].
                order.Suborders.RemoveAll(x => x.SuborderID != subOrderId);

                CurrentInvoiceDetails currentInvoice = new CurrentInvoiceDetails();
                currentInvoice.OrderID = order.OrderID;
                currentInvoice.CreditNote = false;

                Double totalWeight = 0;
                // Upper weight of one DHL package; heavier shipments are split into several labels
                // by the loop further down.
                Double maxPackageLbs = 70;

                Double totalWeightTP = 0;

                double totalLbs = 0;
                string dhlContenttype = string.Empty;
                string strOrder = string.Empty;

                if (order.Suborders.Count > 0)
                {
                    // These settings are converted here, so a missing or non-numeric value throws
                    // before any tracking data is stored.
                    string UPSCustomerId = ConfigurationManager.AppSettings["UPSCustomerID"].ToString();
                    int customerId = Convert.ToInt32(UPSCustomerId);
                    int GNCustomerId = Convert.ToInt32(ConfigurationManager.AppSettings["GNCustomerID"].ToString());
                    int BOCustomerID = Convert.ToInt32(ConfigurationManager.AppSettings["BOCustomerID"].ToString());

                    if (orderItemsList != null)
                    {
                        TrackingNumberStatus objTrackingNumberStatus = new TrackingNumberStatus();
                        ShipmentInvoice objShipmentInvoice = new ShipmentInvoice();

                        foreach (var suborder in order.Suborders)
                        {
                            foreach (var item in suborder.OrderItems)
                            {
                                // Every listed entry is compared with every suborder item.
                                // Tracking fields are copied onto the in-memory item only on an ID
                                // match, so the later label and invoice code sees the new values.
                                foreach (var orderItem in orderItemsList)
                                {
                                    if (item.OrderItemID == (int)orderItem.OrderItemID)
                                    {
                                        item.ShippingCompany = (string)orderItem.ShippingCompany;
                                        item.TrackingNumber = (string)orderItem.TrackingNumber;
                                    }
                                    // This runs for every pairing of suborder item and list entry,
                                    // so each listed item's IsShipmentInvoice flag is written once
                                    // per item in the suborder, even when the item is not found
                                    // there.
                                    objShipmentInvoice.OrderItemID = (int)orderItem.OrderItemID;
                                    objShipmentInvoice.IsShipmentInvoice = isShipmentInvoice;
                                    new DataLayer.OrderItemStates().UpdateShipmentInvoice(objShipmentInvoice);
                                    // Tracking data is saved only for listed IDs that belong to
                                    // this suborder; IDs from elsewhere are skipped.
                                    var orderItem1 = suborder.OrderItems.FirstOrDefault(x => x.OrderItemID == (int)orderItem.OrderItemID);
                                    if (orderItem1 != null)
                                    {
                                        orderItem1.IsShipmentInvoice = isShipmentInvoice;
                                        objTrackingNumberStatus.OrderItemID = (int)orderItem.OrderItemID;
                                        objTrackingNumberStatus.ShippingCompany = (string)orderItem.ShippingCompany;
                                        objTrackingNumberStatus.TrackingNumber = (string)orderItem.TrackingNumber;
                                        new DataLayer.OrderItemStates().UpdateTrackingNumberandCompany(objTrackingNumberStatus);
                                    }
                                }
                            }
                        }
                    }

                    // SEFL is set to false above and never changed in this method, so the DHL
                    // label block runs.
                    if (!SEFL)
                    {
                        foreach (var orderitem in order.Suborders[0].OrderItems.ToList())
                        {
                            TransportationServiceDetails TransportationServiceType = new TransportationServiceDetails();
                            TransportationServiceType = new DataLayer.DHLRateResponse().DHLTransporationServiceType(orderitem.OrderItemID);
                            // Both flags must be explicitly false: a null isTransportationFree or
                            // IsPickupatWarehouse counts as not false, so the item adds no weight
                            // and gets no label.
                            if ((((bool?)orderitem.isTransportationFree == false && (bool?)orderitem.IsPickupatWarehouse == false)))
                            {
                                if (!String.IsNullOrEmpty(TransportationServiceType.DHLContentType))
                                {
                                    // Weight is quantity times unit weight, divided by
                                    // PiecesPerUnit when that is positive. For example, 12 ordered
                                    // at 5 lbs with 4 pieces per unit gives 15 lbs. Any null
                                    // factor makes the product null, which counts as 0.
                                    if (orderitem.PiecesPerUnit > 0)
                                    {
                                        totalWeight = totalWeight + ((((int?)orderitem.OrderedQuantity != null ? (int?)orderitem.OrderedQuantity : (int?)null) * (double?)orderitem.UnitWeight) / (int?)orderitem.PiecesPerUnit).GetValueOrDefault();
                                    }
                                    else
                                    {
                                        totalWeight = totalWeight + (((int?)orderitem.OrderedQuantity != null ? (int?)orderitem.OrderedQuantity : (int?)null) * (double?)orderitem.UnitWeight).GetValueOrDefault();
                                    }

                                    dhlContenttype = TransportationServiceType.DHLContentType.ToString();
                                }
                            }
                            else
                            {
                                totalWeight = totalWeight + 0;
                            }

                            // totalWeight is drained to zero within the same item, so each item
                            // gets its own labels and weights are never combined across items. For
                            // example, 150 lbs gives labels of 70, 70 and 10.
                            while (totalWeight > 0)
                            {
                                totalWeightTP = 0;
                                DHLShipmentResponse objDHLShipmentResponse = new DHLShipmentResponse();
                                if (totalWeight > maxPackageLbs)
                                {


                                    objDHLShipmentResponse = null;
                                    objDHLShipmentResponse = GetDHLShipmentResponse(order, maxPackageLbs.ToString(), TransportationServiceType.DHLContentType, SEFL, TransportationServiceType.OriginCity, TransportationServiceType.OriginPostalCode,
                                                                TransportationServiceType.OriginCountry, TransportationServiceType.OriginPersonName, TransportationServiceType.OriginCompanyName, TransportationServiceType.OriginPhoneNumber, TransportationServiceType.OriginAddress);

                                    totalWeight = totalWeight - maxPackageLbs;
                                }
                                else
                                {
                                    if (totalWeight > 0)
                                    {

                                        objDHLShipmentResponse = null;

                                        // The remainder, at most maxPackageLbs, goes into a final
                                        // label, and totalWeight is then set to 0, which ends the
                                        // loop.
                                        objDHLShipmentResponse = GetDHLShipmentResponse(order, totalWeight.ToString(), TransportationServiceType.DHLContentType, SEFL, TransportationServiceType.OriginCity, TransportationServiceType.OriginPostalCode,
                                                                    TransportationServiceType.OriginCountry, TransportationServiceType.OriginPersonName, TransportationServiceType.OriginCompanyName, TransportationServiceType.OriginPhoneNumber,  TransportationServiceType.OriginAddress);

                                        totalWeight = totalWeight - totalWeight;

                                    }
                                }
                                try
                                {
                                    // objDHLShipmentResponse stays null only when neither branch
                                    // above requested a label. The JSON of the response and of the
                                    // order is kept for the exception log below.
                                    if (objDHLShipmentResponse != null)
                                    {
                                        objDHLShipmentRequest = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(objDHLShipmentResponse);
                                        strOrder = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(order);

                                        string LogImageName = string.Empty;
                                        LogImageName = ShoppingCartPricesController.GenerateTraceId();
                                        string fileName = LogImageName;

                                        string folderName = "ShipmentImage";
                                        string graphicimage = string.Empty;

                                        string path = ConfigurationManager.AppSettings["FilesPhysicalPath40"] + folderName + "/" + fileName;

                                        // When the response carries several label images, the loop
                                        // keeps only the last one; that one image is saved as the
                                        // PDF.
                                        foreach (DHLShipLabelImage GraphicImageformate in objDHLShipmentResponse.ShipmentResponse.LabelImage)
                                        {
                                            graphicimage = GraphicImageformate.GraphicImage;
                                        }


                                        byte[] bytes = Convert.FromBase64String(graphicimage);

                                        string cfilePath = ConfigurationManager.AppSettings["FilesPhysicalPath40"] + folderName + "/" + fileName + "PDF.pdf";

                                        // FileMode.CreateNew throws if the file already exists.
                                        // The trace ID used as the file name keeps repeated calls
                                        // from reusing a path.
                                        FileStream fs = new FileStream(cfilePath, FileMode.CreateNew);

                                        BinaryWriter bw = new BinaryWriter(fs);

                                        bw.Write(bytes, 0, bytes.Length);

                                        bw.Close();

                                        string fileURL = ConfigurationManager.AppSettings["FilesURL40"] + folderName + "/" + fileName + "PDF.pdf";

                                        // Stores the DHL response, the public URL of the saved
                                        // label and the trace ID against the order and this
                                        // suborder's number.
                                        Boolean ss = new DataLayer.Orders().DHLshipmentTracking(objDHLShipmentResponse, order.OrderID, order.OrderIdManual, order.CurrencyID, objDHLShipmentRequest, fileURL, LogImageName, order.Suborders[0].SuborderNumber);

                                    }
                                }
                                catch (Exception e)
                                {
                                    // A failed label, write or store is only logged, here and to
                                    // log4net. The dispatch and invoice still go ahead without
                                    // that label.
                                    new DataLayer.UPSException().InsertUPSException("GetDHLShipmentResponse", order.OrderIdManual, strOrder, objDHLShipmentRequest, e.ToString());

                                    WebService.Utils.CommonUtils.Log4NetWriteException(" objDHLShipmentResponse PDF Generation Exception", e, "EvraFenAPIRequestProcess");
                                }
                                totalLbs += totalWeightTP;
                            }
                        }
                    }

                    // ToList iterates over a copy, so items can be removed from the suborder
                    // inside the loop. Items not in the caller's list are dropped and are not
                    // invoiced.
                    foreach (Models.OrderItem item in order.Suborders[0].OrderItems.ToList())
                    {
                        bool checkFlag = (bool)this.checkItemExist(orderItemsList, item.OrderItemID.Value);

                        if (checkFlag != true)
                        {
                            order.Suborders[0].OrderItems.Remove(item);
                        }
                        else
                        {
                            item.OrderedQuantity2 = item.OrderedQuantity;
                            // The original quantity is kept in OrderedQuantity2 and
                            // OrderedQuantity becomes what is still to invoice. For example, 10 on
                            // the delivery note with 4 dispatched leaves 6. At zero or below, the
                            // item is dropped from the invoice.
                            item.OrderedQuantity = item.DeliveryNoteQuantity - item.DispatchedQuantity;
                            if (item.OrderedQuantity <= 0)
                            {
                                order.Suborders[0].OrderItems.Remove(item);
                            }

                        }
                    }

                    if (order.Suborders.Count > 0)
                    {
                        // currentInvoice gets a reduced copy of the suborder holding only item IDs
                        // and the remaining quantities, plus the suborder's transportation cost.
                        currentInvoice.Suborders = new List<SubOrdersList>();
                        foreach (var suborder in order.Suborders)
                        {
                            SubOrdersList subOrdersInfo;
                            subOrdersInfo = new SubOrdersList();
                            subOrdersInfo.SubOrderId = suborder.SuborderID;
                            // A suborder with no items left is still added, but its OrderItems
                            // list stays unset.
                            subOrdersInfo.AvoidedTransportationCost = suborder.SuborderTransportationCost;
                            if (suborder.OrderItems.Count > 0)
                            {
                                subOrdersInfo.OrderItems = new List<Models.OrderItem>();
                                OrderItem orderItemsInfo;
                                foreach (var orderitem in suborder.OrderItems)
                                {
                                    orderItemsInfo = new Models.OrderItem();
                                    orderItemsInfo.OrderItemID = orderitem.OrderItemID;
                                    orderItemsInfo.OrderedQuantity = orderitem.OrderedQuantity;
                                    subOrdersInfo.OrderItems.Add(orderItemsInfo);
                                }
                            }
                            currentInvoice.Suborders.Add(subOrdersInfo);
                        }
                    }

                    // Prices are worked out on the narrowed order, with firstInvoice and the
                    // InvoiceDetails rows read at the start.
                    Models.Order cs = CalculateSubOrderWisePrices(order, firstInvoice, orderItems, currentInvoice);

                    // Despite its name, lastDispatchDate ends up holding the earliest dispatch
                    // date given. Entries with no date are skipped, and dates that fail to parse
                    // are silently ignored. It stays null when no entry has a usable date.
                    DateTime? lastDispatchDate = null;
                    foreach (var orderItem in orderItemsList)
                    {
                        if (!String.IsNullOrEmpty(Convert.ToString(orderItem.DispatchDate)))
                        {
                            try
                            {
                                DateTime DispatchDate = DateTime.Parse(Convert.ToString(orderItem.DispatchDate));
                                if (!lastDispatchDate.HasValue)
                                    lastDispatchDate = DispatchDate;
                                else
                                {
                                    DateTime tempDispatchDate = DispatchDate;
                                    DateTime? tempLastDispatchDate = lastDispatchDate;
                                    // The date is replaced only when it is earlier than the one
                                    // held; of two dates, the earlier wins.
                                    if (tempLastDispatchDate.HasValue && tempDispatchDate < tempLastDispatchDate)
                                        lastDispatchDate = DispatchDate;
                                }
                            }
                            catch { }
                        }
                    }

                    // The invoice is saved with the reduced quantities; its DataSet is later
                    // passed to the dispatch mail.
                    DataSet invoice = oc.SaveInvoiceData(cs, "INVOICE", subOrderId, currentInvoice, 0, isShipmentInvoice, lastDispatchDate);
                    // Called again once the invoice is saved; the DispatchedQuantity checked below
                    // is read after this call.
                    new OrdersController().AddOrderDeliveredAndDispatchedQuantities(order);

                    /** Save Last Timeline with dispatched state **/
                    string stateCode = "DISPATCHED";
                    // The (int) cast further down throws if no state ID is found for DISPATCHED.
                    // The same property object is reused for every item, with only its date
                    // overwritten.
                    int? stateId = new DataLayer.OrderItemStates().getOrderItemStateIDByStateCode(stateCode);
                    OrderItemStateProperty orderItemStateProperty = new OrderItemStateProperty();
                    orderItemStateProperty.StateOptionCode = stateCode;

                    foreach (var orderItem in orderItemsList)
                    {
                        if (order.Suborders != null)
                        {
                            foreach (var suborder in order.Suborders)
                            {
                                var orderItem1 = suborder.OrderItems.FirstOrDefault(x => x.OrderItemID == (int)orderItem.OrderItemID);
                                if (orderItem1 != null)
                                {
                                    string date = Convert.ToString(orderItem.DispatchDate);
                                    // The caller's DispatchDate string is used as given; when it
                                    // is empty, the current local time is formatted instead.
                                    orderItemStateProperty.date = String.IsNullOrEmpty(date) ? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") : date;

                                    // The item becomes DISPATCHED only once its original ordered
                                    // quantity equals the quantity dispatched, so a partial
                                    // dispatch leaves the state unchanged. Items dropped from the
                                    // invoice above are not found here and get no state.
                                    if (orderItem1.OrderedQuantity2 == orderItem1.DispatchedQuantity)
                                    {
                                        new DataLayer.OrderItemStates().enterOrderItemState((int)orderItem.OrderItemID, (int)stateId, orderItemStateProperty);
                                    }
                                    // Stops at the first suborder holding the item.
                                    break;
                                }
                            }
                        }
                    }

                    if (sendEmail)
                    {
                        try
                        {
                            // The DISPATCHED states are already written before the mail is sent,
                            // so a mail failure has to remove them again.
                            ic.SendDispatchedMail(cs, "INVOICE", invoice, subOrderId, isShipmentInvoice);
                        }
                        catch
                        {
                            // the dispatch is not told to the buyer: its items' state changes back to not dispatched
                            if (withChangeStateBack)
                                foreach (var orderItem in orderItemsList)
                                    new DataLayer.OrderItemStates().deleteOrderItemState((int)orderItem.OrderItemID, stateCode);
                            // Only the DISPATCHED states are removed. The saved invoice, tracking
                            // data and labels stay, and the exception still reaches the caller.
                            throw;
                        }
                    }
                }
            }
        }

	}
}
