/*
 * Handles the POST that marks selected items of an order as dispatched. It records each requested
 * item's carrier and tracking number, books DHL shipments and saves their label PDFs for items
 * whose transport is charged, then invoices the remaining quantities and moves fully dispatched
 * items to the DISPATCHED state. The request body is a dynamic list of suborders, each holding
 * OrderItems with OrderItemID, ShippingCompany, TrackingNumber and DispatchDate, and it is matched
 * against the order loaded from the data layer. That order is pruned in place as the method runs,
 * so the invoice, the state changes and the optional mail only see suborders and items the request
 * named that still have quantity left. The query flags sendEmail and isShipmentInvoice turn on the
 * mail and the shipment-invoice marking.
 */
using DataLayer;
using ExcelDataReader;
using Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using System.Web.Script.Serialization;
using WebService.Utils;

namespace WebService.Controllers
{	
    public partial class OrderItemStatesController : ApiController
    {
        /// <summary>
        /// Returns totalWeight as a string; when the body is null or empty nothing is read or
        /// written and the result is "0". The body is bound as dynamic, so a missing property or a
        /// value that cannot be cast, such as OrderItemID, fails at run time rather than at compile
        /// time.
        /// </summary>
        [Route("api/{language_id}/dispatchOrder/{orderId}/enter")]
        [HttpPost]
        public string EnterDispatchOrderState(Int32 orderId, dynamic subOrderItemsList)
        {
            double totalWeight = 0;
            string TraceId = string.Empty;
            // Each flag is true only when the query parameter is present and equals "true"
            // ignoring case; a missing parameter or any other value gives false, so
            // ?sendEmail=TRUE sends the mail but ?sendEmail=1 does not.
            bool sendEmail = HttpContext.Current.Request.QueryString["sendEmail"] != null ? (HttpContext.Current.Request.QueryString["sendEmail"].ToString().ToLower() == "true" ? true : false) : false;
            bool isShipmentInvoice = HttpContext.Current.Request.QueryString["isShipmentInvoice"] != null ? (HttpContext.Current.Request.QueryString["isShipmentInvoice"].ToString().ToLower() == "true" ? true : false) : false;
            // These two objects are created once and reused: each matched item overwrites their
            // fields just before its update call.
            Models.TrackingNumberStatus objTrackingNumberStatus = new Models.TrackingNumberStatus();
            Models.ShipmentInvoice objShipmentInvoice = new Models.ShipmentInvoice();            
            string languageCode = "";
            bool isInvoice = false;
            if (subOrderItemsList != null && subOrderItemsList.Count > 0)
            {                
                
                 // Invoice data is read first because the order's language code and FirstInvoice
                 // flag come from the first OrderDetails row; an order with no such row makes
                 // Rows[0] throw. The InvoiceDetails table is kept for the price calculation
                 // further down.
                 DataSet ds = (new OrderItemStates()).getOrderDetailsforInvoice(orderId, null);
                languageCode = ds.Tables["OrderDetails"].Rows[0]["LanguageCode"].ToString();
                isInvoice = (bool)ds.Tables["OrderDetails"].Rows[0]["FirstInvoice"];
                var invoiceDetailDt = ds.Tables["InvoiceDetails"];

                 
                // The order is loaded in its language and then given its delivered and dispatched
                // quantities, which both the remaining-quantity step and the DISPATCHED check
                // read.
                Models.Order objOrder = (new DataLayer.Orders()).getOrder(orderId, languageCode, false, true, false, false);
                new OrdersController().AddOrderDeliveredAndDispatchedQuantities(objOrder);
                
             
                if(objOrder.Suborders.Count > 0)
                {
                    // ToList takes a copy so that suborders the request does not name can be
                    // removed from objOrder.Suborders inside this loop without breaking the
                    // enumeration.
                    foreach (Models.Suborder subOrder in objOrder.Suborders.ToList())
                    {
                        if (checkSubOrderExist(subOrderItemsList, subOrder.SuborderID))
                        {
                            // Per-suborder shipment values, reset for each selected suborder;
                            // packages are capped at maxweightforsinglepackage.
                            double TotalGram = 0;
                            double PackageWeight = 0;
                            double maxweightforsinglepackage = 70f;
                            double remainingpackageWeight = 0;
                            string strdhlcontenttype = string.Empty;
                            bool isExportInvoice = false;
                            bool blnDHL = false;
                            string strjson = string.Empty;
                            string strprint = string.Empty;
                            if (subOrder.OrderItems.Count > 0)
                            {
                                // Tracking data is matched across every suborder of the order, not
                                // only the current one, by comparing each stored item id with each
                                // requested OrderItemID. A match copies carrier and tracking
                                // number onto the in-memory item and writes them, and the
                                // shipment-invoice flag, through the data layer.
                                foreach (Models.Suborder supOrder in objOrder.Suborders)
                                {
                                    foreach (Models.OrderItem odrItem in supOrder.OrderItems)
                                    {
                                        foreach (var subOrderItems in subOrderItemsList)
                                        {
                                            foreach (var orderItem in subOrderItems.OrderItems)
                                            {
                                                if (odrItem.OrderItemID == (int)orderItem.OrderItemID)
                                                {
                                                    odrItem.ShippingCompany = (string)orderItem.ShippingCompany;
                                                    odrItem.TrackingNumber = (string)orderItem.TrackingNumber;
                                                    objShipmentInvoice.OrderItemID = (int)orderItem.OrderItemID;
                                                    objShipmentInvoice.IsShipmentInvoice = isShipmentInvoice;
                                                    (new OrderItemStates()).UpdateShipmentInvoice(objShipmentInvoice);
                                                    // The item is looked up again in the same suborder
                                                    // so the IsShipmentInvoice flag is also set on the
                                                    // in-memory order that is later priced and invoiced.
                                                    Models.OrderItem orderItemUpdate = supOrder.OrderItems.FirstOrDefault(x => x.OrderItemID == (int)orderItem.OrderItemID);                                                    
                                                    orderItemUpdate.IsShipmentInvoice = isShipmentInvoice;
                                                    if (orderItemUpdate != null)
                                                    {
                                                        objTrackingNumberStatus.OrderItemID = (int)orderItem.OrderItemID;
                                                        objTrackingNumberStatus.ShippingCompany = (string)orderItem.ShippingCompany;
                                                        objTrackingNumberStatus.TrackingNumber = (string)orderItem.TrackingNumber;
                                                        new OrderItemStates().UpdateTrackingNumberandCompany(objTrackingNumberStatus);
                                                    }
                                                }
                                            }
                                        }

                                    }
                                }

                                // The customer ids come from appSettings; a missing key makes
                                // ToString throw and a non-numeric value makes Convert.ToInt32
                                // throw, before any shipment is booked for this suborder.
                                string strCustomerid = ConfigurationManager.AppSettings["UPSCustomerID"].ToString();
                                int intupsCustomerId = Convert.ToInt32(strCustomerid);
                                int intGnCustomerid = Convert.ToInt32(ConfigurationManager.AppSettings["GNCustomerID"].ToString());
                                int intBOCustomerid = Convert.ToInt32(ConfigurationManager.AppSettings["BOCustomerID"].ToString());
                               // blnDHL is set false at the top of each suborder and only assigned
                               // inside this block, so the block is entered for every selected
                               // suborder.
                               if (!blnDHL)
                                {
                                    Models.TransportationServiceDetails objTransportationServiceDetails = new Models.TransportationServiceDetails();
                                    // Weight is counted only for items the request names, whose
                                    // transport is not free, that are not picked up at the
                                    // warehouse, and whose service details carry a DHL content
                                    // type; any other item adds nothing and so books no shipment.
                                    foreach (Models.OrderItem odiritems in subOrder.OrderItems.ToList())
                                    {
                                        bool blnSuborderItemExist = checkSubOrderItemExist(subOrderItemsList, (int)odiritems.OrderItemID);
                                        // Service details are fetched per item, so the origin
                                        // address and content type used for a booking belong to
                                        // the item being processed.
                                        objTransportationServiceDetails = new DataLayer.DHLRateResponse().DHLTransporationServiceType((int)odiritems.OrderItemID);
                                        if (odiritems.isTransportationFree == false && odiritems.IsPickupatWarehouse == false && blnSuborderItemExist)
                                        {
                                            if (!string.IsNullOrEmpty(objTransportationServiceDetails.DHLContentType))
                                            {
                                                if (odiritems.PiecesPerUnit > 0)
                                                {
                                                    // Item weight is quantity times unit weight, divided
                                                    // by pieces per unit when that is positive; the
                                                    // operands are nullable, so a null anywhere yields 0
                                                    // through ??. Example: quantity 10, unit weight 3
                                                    // and 2 pieces per unit add 15.
                                                    TotalGram = TotalGram + ((odiritems.OrderedQuantity * odiritems.UnitWeight) / (odiritems.PiecesPerUnit) ?? 0);
                                                }
                                                else
                                                {
                                                    TotalGram = TotalGram + ((odiritems.OrderedQuantity * odiritems.UnitWeight) ?? 0);
                                                }
                                                strdhlcontenttype = objTransportationServiceDetails.DHLContentType.ToString();
                                            }

                                        }
                                        else
                                        {
                                            TotalGram += 0;

                                        }
                                        // Drains TotalGram in chunks of at most
                                        // maxweightforsinglepackage, booking one DHL shipment per
                                        // chunk. Because the loop sits inside the item loop and
                                        // empties TotalGram each time, each item is packaged on
                                        // its own. Example: a weight of 150 gives bookings of 70,
                                        // 70 and 10 and leaves TotalGram at 0.
                                        while (TotalGram > 0)
                                        {
                                            
                                            PackageWeight = 0;
                                            Models.DHLShipmentResponse objDHLShipmentResponse = new Models.DHLShipmentResponse();
                                            if (TotalGram > maxweightforsinglepackage)
                                            {
                                                objDHLShipmentResponse = null;
                                                // A full package is booked at the maximum weight;
                                                // the weight is passed as a string, and
                                                // isExportInvoice is false at this point.
                                                objDHLShipmentResponse = GetDHLShipmentResponse(objOrder, maxweightforsinglepackage.ToString(), objTransportationServiceDetails.DHLContentType.ToString(), isExportInvoice, objTransportationServiceDetails.OriginCity, objTransportationServiceDetails.OriginPostalCode, objTransportationServiceDetails.OriginCountry, objTransportationServiceDetails.OriginPersonName, objTransportationServiceDetails.OriginCompanyName, objTransportationServiceDetails.OriginPhoneNumber, objTransportationServiceDetails.OriginAddress);
                                                TotalGram -= maxweightforsinglepackage;
                                            }
                                            else if (TotalGram > 0)
                                            {
                                                objDHLShipmentResponse = null;
                                                objDHLShipmentResponse = GetDHLShipmentResponse(objOrder, TotalGram.ToString(), objTransportationServiceDetails.DHLContentType.ToString(),  isExportInvoice, objTransportationServiceDetails.OriginCity, objTransportationServiceDetails.OriginPostalCode, objTransportationServiceDetails.OriginCountry, objTransportationServiceDetails.OriginPersonName, objTransportationServiceDetails.OriginCompanyName, objTransportationServiceDetails.OriginPhoneNumber, objTransportationServiceDetails.OriginAddress);
                                                // The last partial package takes whatever is left,
                                                // which ends the loop.
                                                TotalGram -= TotalGram;
                                            }
                                            // Label storage and the tracking save are wrapped so
                                            // that a failure for one package is logged and the
                                            // loop goes on to the next package instead of aborting
                                            // the dispatch.
                                            try
                                            {
                                                if (objDHLShipmentResponse != null)
                                                {
                                                    // The response and the whole order are serialized
                                                    // first so the catch block can log them if a later
                                                    // step throws.
                                                    strjson = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(objDHLShipmentResponse);
                                                    strprint = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(objOrder);
                                                   
                                                    string TraceId1 = string.Empty;
                                                    // A new trace id per package names the label file
                                                    // and goes into the tracking record; the last one
                                                    // stays in TraceId.
                                                    TraceId1 = ShoppingCartPricesController.GenerateTraceId();
                                                    TraceId = TraceId1;
                                                    string BindingFolderName = "ShipmentImage";
                                                    string strgraphicimage = string.Empty;
                                                    string pathdocument = ConfigurationManager.AppSettings["FilesPhysicalPath40"] + BindingFolderName + "/" + TraceId;
                                                    // Only the GraphicImage of the last label in the
                                                    // response is kept, and it is decoded from base64
                                                    // into the PDF bytes.
                                                    foreach (Models.DHLShipLabelImage objDHLShipLabelImage in objDHLShipmentResponse.ShipmentResponse.LabelImage)
                                                    {
                                                        strgraphicimage = objDHLShipLabelImage.GraphicImage;
                                                    }

                                                    byte[] data = Convert.FromBase64String(strgraphicimage);

                                                    string fullPath = ConfigurationManager.AppSettings["FilesPhysicalPath40"] + BindingFolderName + "/" + TraceId + "PDF.pdf";
                                                    // FileMode.CreateNew throws IOException if a file
                                                    // with this name already exists; that lands in the
                                                    // catch below and no tracking record is saved for
                                                    // that package.
                                                    FileStream objfilestream = new FileStream(fullPath, FileMode.CreateNew);
                                                    BinaryWriter binaryWriter = new BinaryWriter(objfilestream);
                                                    binaryWriter.Write(data, 0, data.Length);
                                                    binaryWriter.Close();

                                                    // The public URL mirrors the physical path on the
                                                    // FilesURL40 base, so both must use the same
                                                    // trace-id file name.
                                                    string imageurl = ConfigurationManager.AppSettings["FilesURL40"] + BindingFolderName + "/" + TraceId + "PDF.pdf";

                                                    // Stores the shipment response JSON, label URL,
                                                    // trace id and suborder number against the order;
                                                    // the result is kept in blnDHL.
                                                    blnDHL = (new DataLayer.Orders()).DHLshipmentTracking(objDHLShipmentResponse, objOrder.OrderID, objOrder.OrderIdManual, objOrder.CurrencyID, strjson, imageurl, TraceId1, subOrder.SuborderNumber);
                                                }
                                            }
                                            catch (Exception exdhlpdf)
                                            {
                                                // A failure is recorded in two places: a row through
                                                // InsertUPSException with the order's manual id and
                                                // the serialized order and response, and an entry in
                                                // the Log4Net log.
                                                new DataLayer.UPSException().InsertUPSException("GetDHLShipmentResponse", objOrder.OrderIdManual, strprint, strjson, exdhlpdf.ToString());
                                                CommonUtils.Log4NetWriteException(" objDHLShipmentResponse PDF Generation Exception", exdhlpdf, "EvraFenAPIRequestProcess");
                                            }

                                            // totalWeight is what the method returns; it grows by
                                            // PackageWeight plus remainingpackageWeight on each
                                            // pass of the package loop.
                                            PackageWeight = PackageWeight + remainingpackageWeight;
                                            totalWeight = totalWeight + PackageWeight;
                                             
                                        }

                                    }
                                }

                                // Prunes the suborder to what will be invoiced. Items not in the
                                // request are dropped, and each kept item's OrderedQuantity
                                // becomes delivery-note quantity minus dispatched quantity, with
                                // the original saved in OrderedQuantity2. Example: delivery note
                                // 10 and dispatched 4 give 6; delivery note 4 and dispatched 4
                                // give 0, and the item is removed. Iterating a ToList copy allows
                                // the removals.
                                foreach (Models.OrderItem odiritems in subOrder.OrderItems.ToList())
                                {

                                    bool blnSuborderItemExist = checkSubOrderItemExist(subOrderItemsList, (int)odiritems.OrderItemID);
                                    if (!blnSuborderItemExist)
                                    {
                                        subOrder.OrderItems.Remove(odiritems);
                                    }
                                    else
                                    {
                                        odiritems.OrderedQuantity2 = odiritems.OrderedQuantity;
                                        odiritems.OrderedQuantity = odiritems.DeliveryNoteQuantity - odiritems.DispatchedQuantity;
                                        if (odiritems.OrderedQuantity <= 0)
                                        {
                                            subOrder.OrderItems.Remove(odiritems);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Suborders the request does not name are removed, so the invoice and
                            // state steps ignore them.
                            objOrder.Suborders.Remove(subOrder);
                        }


                    }
                }
                // The invoice request mirrors the pruned order: one entry per remaining suborder
                // with its transport cost, and for each item only its id and the remaining
                // quantity worked out above. A suborder left with no items is still listed,
                // without OrderItems being assigned.
                Models.CurrentInvoiceDetails currInvoiceDetails = new Models.CurrentInvoiceDetails();
                currInvoiceDetails.OrderID = objOrder.OrderID;
                currInvoiceDetails.CreditNote = false;
                if (objOrder.Suborders.Count > 0)
                {
                    currInvoiceDetails.Suborders = new List<SubOrdersList>();
                    foreach (var item in objOrder.Suborders)
                    {
                        var objSubOrder = new Models.SubOrdersList()
                        {
                            SubOrderId = item.SuborderID,
                            AvoidedTransportationCost = item.SuborderTransportationCost
                        };
                        if (item.OrderItems.Count > 0)
                        {
                            objSubOrder.OrderItems = new List<OrderItem>();
                            foreach (var orderItem in item.OrderItems)
                            {
                                var objOrderItem = new Models.OrderItem()
                                {
                                    OrderItemID = orderItem.OrderItemID,
                                    OrderedQuantity = orderItem.OrderedQuantity,
                                };
                                objSubOrder.OrderItems.Add(objOrderItem);
                            }
                        }
                        currInvoiceDetails.Suborders.Add(objSubOrder);
                    }
                }
                // Prices are computed from the pruned order together with the FirstInvoice flag,
                // the InvoiceDetails table and currInvoiceDetails.
                var invoiceOrder = CalculateOrderWisePrices(objOrder, isInvoice, invoiceDetailDt, currInvoiceDetails);
                
                // Finds the earliest DispatchDate among all requested items. Blank values are
                // skipped, and values DateTime.Parse cannot read are swallowed by the empty catch,
                // so minDispatchDate stays null only when no item has a readable date. Example:
                // items dated the fifth and the second of one month give the second.
                DateTime? minDispatchDate = null;
                foreach (var subOrderItem in subOrderItemsList)
                {
                    if (subOrderItem.OrderItems != null && subOrderItem.OrderItems.Count > 0)
                    {
                        foreach (var orderItem in subOrderItem.OrderItems)
                        {
                            if (!string.IsNullOrEmpty(Convert.ToString(orderItem.DispatchDate)))
                            {
                                try
                                {
                                    var dispatchDate = Convert.ToDateTime(DateTime.Parse(Convert.ToString(orderItem.DispatchDate)));
                                    if (!minDispatchDate.HasValue) minDispatchDate = dispatchDate;
                                    else
                                    {
                                        if (dispatchDate < minDispatchDate.Value) minDispatchDate = dispatchDate;
                                    }
                                }
                                catch { }
                            }
                        }
                    }
                }
                
                // The invoice is saved with the earliest dispatch date; the returned DataSet is
                // used only for the mail. Quantities are then recomputed on objOrder, so the
                // DISPATCHED check below reads dispatched quantities as they stand after the save.
                DataSet invoice = (new OrdersController()).SaveInvoiceData(invoiceOrder, "INVOICE", 0, currInvoiceDetails, 0,isShipmentInvoice,minDispatchDate);
                new OrdersController().AddOrderDeliveredAndDispatchedQuantities(objOrder);
                
                
                String OrderStateCode = "DISPATCHED";
                // The state id is looked up by code once and reused for every item.
                int? OrderStateID = (new DataLayer.OrderItemStates()).getOrderItemStateIDByStateCode("DISPATCHED");
                
                // One property object is shared by all items; its date is overwritten before each
                // state entry.
                dynamic orderItemStateProperty = new Models.OrderItemStateProperty();
                orderItemStateProperty.StateOptionCode = OrderStateCode;
                foreach (var subOrderItem in subOrderItemsList)
                {
                    if (subOrderItem.OrderItems != null)
                    {
                        foreach (var orderItem in subOrderItem.OrderItems)
                        {
                            if (objOrder.Suborders != null)
                            {
                                foreach (Models.Suborder sor in objOrder.Suborders)
                                {
                                    // The requested item is searched across the pruned suborders.
                                    // Items removed earlier, because they were not selected or had
                                    // nothing left to dispatch, are not found and get no state
                                    // change. The break stops at the first suborder holding the
                                    // item.
                                    Models.OrderItem ordItem =  sor.OrderItems.FirstOrDefault(x => x.OrderItemID == (int)orderItem.OrderItemID);
                                    if (ordItem != null)
                                    {
                                        
                                        // Uses the request's DispatchDate string as given, or the
                                        // server's local time as yyyy-MM-dd HH:mm:ss when it is
                                        // blank.
                                        orderItemStateProperty.date = !string.IsNullOrEmpty(Convert.ToString(orderItem.DispatchDate)) ? Convert.ToString(orderItem.DispatchDate) : DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                        // DISPATCHED is entered only when the original ordered
                                        // quantity, saved in OrderedQuantity2, equals the
                                        // dispatched quantity, so partly dispatched items keep
                                        // their state. Example: ordered 10 and dispatched 10
                                        // enters the state; dispatched 6 does not.
                                        if (ordItem.OrderedQuantity2 == ordItem.DispatchedQuantity)
                                        {
                                            (new DataLayer.OrderItemStates()).enterOrderItemState((int)orderItem.OrderItemID, (int)OrderStateID, orderItemStateProperty);
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // The mail gets the pruned order and the saved invoice DataSet, and is sent only
                // when the sendEmail query flag is true.
                if (sendEmail)
                {
                    (new InvoicesController()).SendDispatchedMail(objOrder, "INVOICE", invoice, 0, isShipmentInvoice);
                }
               
                
            }
            string strout = totalWeight.ToString();
            return strout;
        }        
    }
}
