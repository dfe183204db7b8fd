/*
 * Records dispatch details for the posted items of one suborder and can then email an invoice for
 * the order. The action loads the order through the data layer, narrows it to that suborder's
 * posted items that still have quantity left to dispatch, and prices the result with
 * CalculateSubOrderWisePrices. It then saves each posted item's shipment-invoice flag, tracking
 * number and shipping company, keeping the tracking values in a list. When sendEmail is true, it
 * copies those values into the stored invoice JSON, builds the PDF and the mail body, sends the
 * mails and marks the invoice as sent.
 */
using DataLayer;
using Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Http;
using WebService.Utils;

namespace WebService.Controllers
{
    public partial class OrderItemStatesController : ApiController
    {
        /// <summary>
        /// Has no return value, so callers learn of failures only through the exceptions thrown
        /// while reading data, building the PDF or sending mail. The posted body is read
        /// dynamically, and each entry is expected to carry OrderItemID, ShippingCompany and
        /// TrackingNumber.
        /// </summary>
        [HttpPost, Route("api/{language_id}/suborderDispatchDetails/{subOrderId}/enter")]
        public void GetSuborderDispatchDetails(int subOrderId, dynamic orderItemsList)
        {
            // Both flags are true only when the query value equals "true" ignoring case, so a
            // missing value or any other text leaves them false.
            bool sendEmail = HttpContext.Current.Request.QueryString["sendEmail"] != null && HttpContext.Current.Request.QueryString["sendEmail"].ToString().ToLower() == "true";
            bool isShipmentInvoice = HttpContext.Current.Request.QueryString["isShipmentInvoice"] != null && HttpContext.Current.Request.QueryString["isShipmentInvoice"].ToString().ToLower() == "true";
            int orderId = 0;
            string languageCode = "";
            bool firstInvoice = false;
            List<TrackingNumberStatus> trackingNumbersList = new List<TrackingNumberStatus>();
            #region Update Order Item Dispatch Quantity
            // With an empty posted list nothing runs: no database updates and no email.
            if ((int)orderItemsList.Count > 0)
            {
                DataSet dataSet = new DataLayer.OrderItemStates().getOrderItemsBySubOrderID(subOrderId);

                #region Set Order Information
                // Order ID, language and the FirstInvoice flag come from the first row of the
                // OrderDetails table for this suborder.
                orderId = (int)dataSet.Tables["OrderDetails"].Rows[0]["OrderID"];
                languageCode = dataSet.Tables["OrderDetails"].Rows[0]["LanguageCode"].ToString();
                firstInvoice = (bool)dataSet.Tables["OrderDetails"].Rows[0]["FirstInvoice"];
                #endregion

                // The InvoiceDetails table is passed unchanged to the price calculation as its
                // settings.
                DataTable settings = dataSet.Tables["InvoiceDetails"];

                Orders objOrder = new Orders();
                Order objOrders = objOrder.getOrder(orderId, languageCode);

                //Add ordered quantity left for deliver to list
                new OrdersController().AddOrderDeliveredAndDispatchedQuantities(objOrders);

                // Keeps only the requested suborder, so the code below reads it as Suborders[0].
                objOrders.Suborders.RemoveAll(x => x.SuborderID != subOrderId);

                CurrentInvoiceDetails objCurrentInvoice = new CurrentInvoiceDetails()
                {
                    OrderID = objOrders.OrderID,
                    CreditNote = false,
                };

                // Iterates over a ToList copy so that items can be removed from the live list
                // inside the loop.
                foreach (var item in objOrders.Suborders[0].OrderItems.ToList())
                {
                    //item exists or not
                    bool exists = checkItemExist(orderItemsList, (int)item.OrderItemID);
                    if (!exists)
                    {
                        objOrders.Suborders[0].OrderItems.Remove(item);
                    }
                    else
                    {
                        // Saves the original ordered quantity in OrderedQuantity2 before the field
                        // is reused for the quantity still to dispatch.
                        item.OrderedQuantity2 = item.OrderedQuantity;
                        // The remaining quantity is the delivery-note quantity minus the already
                        // dispatched quantity. These values are read after
                        // AddOrderDeliveredAndDispatchedQuantities has run on this order. Example:
                        // delivery note 6 and dispatched 4 gives 2, so the item stays; dispatched
                        // 6 gives 0, so the item is removed below.
                        item.OrderedQuantity = item.DeliveryNoteQuantity - item.DispatchedQuantity;

                        if (item.OrderedQuantity <= 0)
                        {
                            objOrders.Suborders[0].OrderItems.Remove(item);
                        }
                    }
                }

                if (objOrders.Suborders.Count > 0)
                {
                    //update current invoice details
                    objCurrentInvoice.Suborders = new List<SubOrdersList>();
                    foreach (var suborder in objOrders.Suborders)
                    {
                        // Builds the suborder entry of the current-invoice details, with the
                        // suborder's transportation cost as AvoidedTransportationCost.
                        SubOrdersList part_list = new SubOrdersList()
                        {
                            SubOrderId = suborder.SuborderID,
                            AvoidedTransportationCost = suborder.SuborderTransportationCost
                        };

                        // When no items are left, OrderItems stays unset on this entry instead of
                        // being an empty list.
                        if (suborder.OrderItems.Count > 0)
                        {
                            part_list.OrderItems = new List<OrderItem>();
                            foreach (var part in suborder.OrderItems)
                            {
                                OrderItem part_suborder = new OrderItem()
                                {
                                    OrderItemID = part.OrderItemID,
                                    OrderedQuantity = part.OrderedQuantity
                                };

                                part_list.OrderItems.Add(part_suborder);
                            }
                        }

                        objCurrentInvoice.Suborders.Add(part_list);
                    }
                }

                // The priced order supplies the customer ID, language code and recipient addresses
                // used later for the email.
                Order objInvoicesPriceDetails = CalculateSubOrderWisePrices(objOrders, firstInvoice, settings, objCurrentInvoice);

                // Loads the order's invoices of type "INVOICE"; only the first row of the first
                // table is used later.
                DataSet ds = new DataLayer.Invoices().getInvoicesByOrder(orderId, "INVOICE");

                //Add ordered quantity left for deliver to list
                new OrdersController().AddOrderDeliveredAndDispatchedQuantities(objOrders);

                if (orderItemsList != null)
                {
                    // Each posted entry gets two separate data-layer writes: the shipment-invoice
                    // flag and the tracking data.
                    foreach (var item in orderItemsList)
                    {
                        ShipmentInvoice objShipmentInvoice = new ShipmentInvoice();
                        objShipmentInvoice.OrderItemID = (int)item.OrderItemID;
                        objShipmentInvoice.IsShipmentInvoice = isShipmentInvoice;
                        new DataLayer.OrderItemStates().UpdateShipmentInvoice(objShipmentInvoice);

                        //update tracking number and company in database
                        TrackingNumberStatus objOrderItem = new TrackingNumberStatus()
                        {
                            OrderItemID = (int)item.OrderItemID,
                            ShippingCompany = (string)item.ShippingCompany,
                            TrackingNumber = (string)item.TrackingNumber
                        };

                        new DataLayer.OrderItemStates().UpdateTrackingNumberandCompany(objOrderItem);
                        // The collected tracking values are copied into the invoice JSON before
                        // the PDF is built.
                        trackingNumbersList.Add(objOrderItem);
                    }
                }
                #endregion

                // Without sendEmail, the action ends after the database updates.
                if (sendEmail)
                {
                    if (ds.Tables.Count > 0)
                    {
                        DataTable invoiceData = ds.Tables[0];
                        bool isPaymentTermApplicable = false;
                        string invJson = string.Empty;
                        dynamic invoicedata = null;
                        byte[] cResult = null;
                        int? iInvoiceId = null;
                        dynamic objx = null;

                        string invoiceName = Convert.ToString(invoiceData.Rows[0]["InvoiceNumber"]);
                        int invoiceTypeId = int.Parse(invoiceData.Rows[0]["InvoiceTypeID"].ToString());
                        invJson = invoiceData.Rows[0]["InvoiceData"].ToString();
                        DateTime InvDate = DateTime.Parse(invoiceData.Rows[0]["InvoiceCreationDate"].ToString());
                        string strInvDate = InvDate.ToString("dd-MM-yyyy");
                        // PaymentTermsNumberOfDays and ChangeDeliveryDateText must hold parseable
                        // text, or int.Parse and bool.Parse throw here.
                        int numberofDays = int.Parse(invoiceData.Rows[0]["PaymentTermsNumberOfDays"].ToString());
                        bool changeDeliveryDateText = bool.Parse(invoiceData.Rows[0]["ChangeDeliveryDateText"].ToString());
                        iInvoiceId = int.Parse(invoiceData.Rows[0]["InvoiceID"].ToString());

                        // Replaces the substring "PRFINV" in the invoice number with "CI"; for
                        // example "PRFINV-12" becomes "CI-12". The result is used as both the
                        // document name and the attachment name.
                        string invoiceNamePRFINV = invoiceName.Replace("PRFINV", "CI");
                        invoiceName = invoiceNamePRFINV;
                        // Payment terms can apply only for invoice type 7, and then only when the
                        // invoice row has no SubOrderID. The same type check is passed separately
                        // to the PDF and mail-body builders.
                        if (invoiceTypeId == 7)
                        {
                            isPaymentTermApplicable = invoiceData.Rows[0]["SubOrderID"] == System.DBNull.Value ? true : false;

                        }
                        Order InvoicedObject = JsonConvert.DeserializeObject<Order>(invJson);
                        // From here, orderId holds the OrderID stored in the invoice JSON rather
                        // than the value read from the suborder data.
                        orderId = (int)InvoicedObject.OrderID;
                        string LanguageCode = Convert.ToString(InvoicedObject.LanguageCode);

                        int subOrderIdQuery = subOrderId;
                        bool checkToGeneratePDF = true;

                        //Update tracking number and shipping company in invoice json
                        foreach (var suborder in InvoicedObject.Suborders)
                        {
                            foreach (var part in suborder.OrderItems)
                            {
                                // Matches by OrderItemID. If the same ID was posted twice, the
                                // entry later in the list wins.
                                foreach (var item in trackingNumbersList)
                                {
                                    if (part.OrderItemID == item.OrderItemID)
                                    {
                                        part.TrackingNumber = item.TrackingNumber;
                                        part.ShippingCompany = item.ShippingCompany;
                                    }
                                }
                            }
                        }
                        // Serializing and parsing again yields an untyped Json.NET object, which
                        // is the dynamic form that the PDF and mail-body builders receive.
                        objx = JsonConvert.SerializeObject(InvoicedObject);
                        invoicedata = JsonConvert.DeserializeObject(objx);
                        InvoicesController invoiceController = new InvoicesController();

                        try
                        {
                            cResult = invoiceController.GenerateInvoicePdfData(invoicedata, invoiceName, strInvDate, isPaymentTermApplicable, isShipmentInvoice, numberofDays, changeDeliveryDateText, (invoiceTypeId == 7));

                        }
                        catch (Exception ex)
                        {
                            // The rethrown exception carries only the original message, not its
                            // type or stack trace.
                            throw new Exception(ex.Message);
                        }
                        string emailContent = autoGeneratedController.DispatchedMailBodyContent(orderId, LanguageCode, subOrderIdQuery, invoicedata, checkToGeneratePDF, false, false, null, (invoiceTypeId == 7), isShipmentInvoice);

                        try
                        {
                            string attachmentName = invoiceName + ".pdf";
                            // FOACustomerID is read from app settings. A missing or non-numeric
                            // value throws here and is reported as "Sending Email Error" by the
                            // catch below.
                            int FOACustomerID = Convert.ToInt32(ConfigurationManager.AppSettings["FOACustomerID"].ToString());
                            // Goods_Dispatched is the default subject. A non-shipment invoice for
                            // the FOACustomerID customer uses Invoice_Title alone. A shipment
                            // invoice uses ShipmentInvoice_Title in the invoice JSON's language.
                            // Any other case joins Invoice_Title and the default with " - ".
                            string emailSubject = MultiLingualResource.GetText("Goods_Dispatched", objInvoicesPriceDetails.LanguageCode);
                            if (isShipmentInvoice == false && FOACustomerID == objInvoicesPriceDetails.CustomerID)
                            {
                                emailSubject = MultiLingualResource.GetText("Invoice_Title", objInvoicesPriceDetails.LanguageCode);
                            }
                            else if (isShipmentInvoice == true)
                            {
                                emailSubject = MultiLingualResource.GetText("ShipmentInvoice_Title", LanguageCode);
                            }
                            else
                            {
                                emailSubject = MultiLingualResource.GetText("Invoice_Title", objInvoicesPriceDetails.LanguageCode) + " - " + emailSubject;
                            }
                            // A PDF result sends attachment mails and marks the invoice as sent to
                            // the user. With no PDF, HTML mails are sent and the invoice is not
                            // marked.
                            if (cResult != null)
                            {

                                // Customer recipients are the invoice-recipient and delivery
                                // addresses from the priced order, joined with a comma.
                                var content = objInvoicesPriceDetails.InvoiceRecipientEmail + "," + objInvoicesPriceDetails.DeliveryEmail;

                                //send PDF attachment to customer
                                var result = autoGeneratedController.SendRawEmailContent(SenderEmail, content, emailSubject, emailContent, attachmentName, cResult, null, null, null);

                                //send PDF attachment to Customer Sales
                                var result1 = autoGeneratedController.SendRawEmailContent(SenderEmail, objOrders.CustomerSalesEmail, emailSubject, emailContent, attachmentName, cResult, null, null, SalesQuareliaEmail);

                                //Set IsSent2Customer to true
                                new DataLayer.Invoices().SetInvoiceAsSentToUser(iInvoiceId.Value);
                            }
                            else
                            {
                                //send HTML format to customer
                                var myResult = autoGeneratedController.SendHtmlEmail(SenderEmail, objOrders.InvoiceRecipientEmail, emailSubject, emailContent, null);
                                // In the HTML branch the customer mail goes only to the order's
                                // InvoiceRecipientEmail, without the delivery address.
                                var myResult2 = autoGeneratedController.SendHtmlEmail(SenderEmail, objOrders.CustomerSalesEmail, emailSubject, emailContent, SalesQuareliaEmail);
                            }
                        }
                        catch (Exception ex)
                        {
                            // The real error is logged with the order ID, and callers receive only
                            // a generic message.
                            CommonUtils.Log4NetWriteRequestLog("POST", "SendDispatchedMail : " + objOrders.OrderID, "Sending Email Error", ex, "EvraFenAPIRequestProcess");
                            throw new Exception("Sending Email Error");
                        }
                    }
                }
            }
        }
    }
}
