/*
 * Computes and performs per-item payment captures for orders paid through AltaPay.
 * GetCaptureAmount loads the order, finds the item by ID across all suborders and builds a preview
 * string of the item's VAT-inclusive amount, adding the suborder's handling cost when
 * ChkHandlingCost allows it. CaptureAmount repeats that calculation and sends a CaptureRequest
 * through _api after calling Setup with the order's manual ID. On success it records a USER_PAID
 * state on the item, appends an internal note with the remaining capturable amount, saves a
 * CASH_RECEIPT invoice and emails the customer. Failures are logged and raised as exceptions
 * carrying the gateway's merchant message.
 */
using System;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using WebService.Utils;
using Models;
using System.Data.SqlClient;
using System.Net.Mail;
using Newtonsoft.Json;
using System.Security.Cryptography;
using DataLayer;
using System.Web.UI;
using AltaPay.Service;

namespace WebService.Controllers
{
    public partial class OrdersController : BaseController<Order>
    {
        /// <summary>
        /// Preview only: nothing is sent to the gateway or stored. If no item matches orderitem_id,
        /// the empty string is returned. Example: item 100.00 and handling 25.00 with
        /// ChkHandlingCost true give "Amount to be Captured: 125.00 EUR (Including Suborder
        /// Handling Cost with VAT: 25.00 EUR)".
        /// </summary>
        [HttpPost]
        [Route("api/{language_id}/orders/getCaptureAmount/{orderitem_id}")]
        public string GetCaptureAmount(int orderitem_id, TransactionDetails TransactionObj)
        {
            string result = string.Empty;

            int orderId = TransactionObj.OrderID;

            string languageCode = "en";

            decimal TotalCaptureAmt = 0;

            Orders obj = new Orders();

            Order response = obj.getOrder(orderId, languageCode);

            string currencyCode = response.CurrencyCode;

            // Payment types 3 and 4 are rejected here, using the stored order's type rather than
            // the one in TransactionObj.
            if (response.PaymentTypeID == 3 || response.PaymentTypeID == 4)
            {
                throw new Exception("This order was paid by Invoice or Payment in advance.");
            }
            foreach (Suborder svalue in response.Suborders)
            {
                foreach (OrderItem ovalue in svalue.OrderItems)
                {
                    if (ovalue.OrderItemID != null && ovalue.OrderItemID == orderitem_id)
                    {
                        // Handling cost is added only when it is non-zero and
                        // ChkHandlingCost(svalue) returns true.
                        if (svalue.SuborderTransportationHandlingCostWithVAT == 0.00m || !ChkHandlingCost(svalue))
                        {
                            TotalCaptureAmt = (decimal)ovalue.OrderItemAmountWithVAT;
                            result = "Amount to be Captured: " + TotalCaptureAmt + " " + currencyCode;
                        }
                        else
                        {
                            TotalCaptureAmt = (decimal)ovalue.OrderItemAmountWithVAT + (decimal)svalue.SuborderTransportationHandlingCostWithVAT;
                            result = "Amount to be Captured: " + TotalCaptureAmt + " " + currencyCode + " (Including Suborder Handling Cost with VAT: " + (decimal)svalue.SuborderTransportationHandlingCostWithVAT + " " + currencyCode + ")";
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Performs the real capture for one order item. Returns "Payment Success" only when the
        /// gateway reports a positive captured amount. It returns an empty string without
        /// contacting the gateway when TransactionObj.PaymentTypeID is not 1 or 2 or the computed
        /// amount is zero, for example when no item matches orderitem_id.
        /// </summary>
        [HttpPost]
        [Route("api/{language_id}/orders/capture/{orderitem_id}")]
        public string CaptureAmount(int orderitem_id, TransactionDetails TransactionObj)
        {
            string result = string.Empty;

            // Logged before the order is loaded, so the request is recorded even if a later step
            // throws.
            CommonUtils.Log4NetWriteRequestLog("POST", "CaptureAmount-" + orderitem_id, "", TransactionObj, "EvraFenAPIRequestProcess");

            InvoicesController Invcontroller = new InvoicesController();

            int orderId = TransactionObj.OrderID;

            string body_msg = string.Empty;

            string languageCode = "en";

            Orders obj = new Orders();

            Order response = obj.getOrder(orderId, languageCode);

            // The order's own language replaces the English default and drives the capture email
            // template and subject.
            if (response.LanguageCode != null) languageCode = response.LanguageCode;

            // Setup is called with the first element of OrderIdManual before the gateway call
            // below.
            string OrderIdManual = response.OrderIdManual.First().ToString();

            Setup(OrderIdManual);

            string currencyCode = response.CurrencyCode;

            string Product_No = string.Empty;
            string Suborder_No = string.Empty;
            decimal TotalCaptureAmt = 0;
            decimal GrandTotalCaptureAmt = 0;
            foreach (Suborder svalue in response.Suborders)
            {
                foreach (OrderItem ovalue in svalue.OrderItems)
                {
                    decimal CurrentCaptureAmt = 0;

                    if (ovalue.OrderItemID != null && ovalue.OrderItemID == orderitem_id)
                    {
                        Product_No = ovalue.ProductIdManual;
                        Suborder_No = svalue.SuborderNumber;
                        // Only a strictly positive handling cost can be added, and only when
                        // ChkHandlingCost(svalue) is true. Example: item 80.00 with handling 20.00
                        // gives 100.00, otherwise 80.00.
                        if (svalue.SuborderTransportationHandlingCostWithVAT > 0.00m)
                        {
                            bool ChkOrderSubHandlingCost = ChkHandlingCost(svalue);
                            if (ChkOrderSubHandlingCost)
                            {
                                TotalCaptureAmt = (decimal)ovalue.OrderItemAmountWithVAT + (decimal)svalue.SuborderTransportationHandlingCostWithVAT;
                            }
                            else
                            {
                                TotalCaptureAmt = (decimal)ovalue.OrderItemAmountWithVAT;
                            }
                        }
                        else
                        {
                            TotalCaptureAmt = (decimal)ovalue.OrderItemAmountWithVAT;
                        }
                    }
                    else
                    {
                        if (TransactionObj.PaymentTypeID == 1 || TransactionObj.PaymentTypeID == 2)
                        {
                            foreach (OrderItemState os in ovalue.OrderItemStates.Where(s => s.StateCode == "USER_PAID"))
                            {                                
                                if (os.Properties.StateOptionCode.ToUpper().ToString() != "PAY_BY_CREDIT_CARD" && os.Properties.StateOptionCode.ToUpper().ToString() != "PAY_BY_PAYPAL")
                                {
                                    if (svalue.SuborderTransportationHandlingCostWithVAT > 0.00m)
                                    {
                                        bool ChkOrderSubHandlingCost = ChkHandlingCost(svalue);
                                        if (ChkOrderSubHandlingCost)
                                        {
                                            CurrentCaptureAmt = (decimal)ovalue.OrderItemAmountWithVAT + (decimal)svalue.SuborderTransportationHandlingCostWithVAT;
                                        }
                                        else
                                        {
                                            CurrentCaptureAmt = (decimal)ovalue.OrderItemAmountWithVAT;
                                        }
                                    }
                                    else
                                    {
                                        CurrentCaptureAmt = (decimal)ovalue.OrderItemAmountWithVAT;
                                    }
                                }
                            }

                            GrandTotalCaptureAmt = GrandTotalCaptureAmt + CurrentCaptureAmt;
                        }
                    }
                }
            }
            // Capture happens only for payment types 1 and 2 as sent in TransactionObj, which map
            // below to PAY_BY_CREDIT_CARD and PAY_BY_PAYPAL, and only for a positive amount.
            if ((TransactionObj.PaymentTypeID == 1 || TransactionObj.PaymentTypeID == 2) && TotalCaptureAmt > 0.00m)
            {
                // The gateway payment is identified by the order's ePayTxnID, and the amount is in
                // the order's currency as parsed by Currency.FromString.
                CaptureRequest request = new CaptureRequest
                {
                    PaymentId = response.ePayTxnID,
                    Amount = Amount.Get(TotalCaptureAmt, AltaPay.Service.Currency.FromString(currencyCode))
                };

                CommonUtils.Log4NetWriteRequestLog("POST", "PaymentRequest", "PaymentRequest", request, "EvraFenAPIRequestProcess");

                // ServicePointManager.SecurityProtocol is process-wide, so this TLS 1.1/1.2
                // setting affects every later outgoing connection in the process, not just this
                // call.
                if (HttpContext.Current.Request.Url.ToString().Contains("localhost")) ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                PaymentResult captureResult = _api.Capture(request);

                CommonUtils.Log4NetWriteRequestLog("POST", "PaymentResult", "Result from AltaPay", captureResult, "EvraFenAPIRequestProcess");

                // Success requires a Payment object and no ResultMessage. Anything else goes to
                // the failure branch, which always throws.
                if (captureResult.Payment != null && captureResult.ResultMessage == null)
                {
                    // Status is compared case-insensitively. A captured status with a zero
                    // CapturedAmount is treated as a failure.
                    if (captureResult.Payment.TransactionStatus.ToLower() == "captured" && captureResult.Payment.CapturedAmount > 0.00)
                    {
                        string statecode = "";
                        if (TransactionObj.PaymentTypeID == 1)
                        {
                            statecode = "PAY_BY_CREDIT_CARD";
                        }
                        if (TransactionObj.PaymentTypeID == 2)
                        {
                            statecode = "PAY_BY_PAYPAL";
                        }

                        result = "Payment Success";
                        OrderItemStates obj_os = new OrderItemStates();
                        // .Value throws InvalidOperationException if no USER_PAID state ID is
                        // found, and by then the money has already been captured.
                        int? OrderItemstateId = obj_os.getOrderItemStateIDByStateCode("USER_PAID");
                        dynamic updatestateObj = new OrderItemStateProperty();
                        updatestateObj.date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        updatestateObj.StateOptionCode = statecode;
                        new OrderItemStates().enterOrderItemState(orderitem_id, OrderItemstateId.Value, updatestateObj);

                       
                        OrderInternalNote internalNote = new OrderInternalNote();
                        // Remaining capturable amount is OrderAmount minus the gateway's
                        // CapturedAmount, converted to decimal. Example: 500.00 and 120 give
                        // 380.00. The same figure is stored in RemainingCapturableAmount.
                        internalNote.InternalNote = DateTime.Now.ToString("dd/MM/yyyy") + "; " + Suborder_No + "; " + Product_No + ";  Captured Amount " + TotalCaptureAmt + " " + currencyCode + "; Remaining capturable amount " + (response.OrderAmount.Value - (decimal)captureResult.Payment.CapturedAmount) + " " + currencyCode + ";";
                        internalNote.RemainingCapturableAmount = response.OrderAmount.Value - (decimal)captureResult.Payment.CapturedAmount;
                        OrderInternalNote internalNotes = internalNote;
                        UpdateOrderInternalNote(response.OrderID.Value, internalNotes);

                        // The capture, item state and note are already written at this point. A
                        // failure here replaces the original exception with a generic message and
                        // undoes none of them.
                        try
                        {
                            this.SaveInvoiceData(response, "CASH_RECEIPT", orderItemID: orderitem_id);
                        }
                        catch
                        {
                            throw new Exception("Failed to save Invoice Details");
                        }
                        try
                        {
                            body_msg = autoGeneratedController.CaptureMailTemplate(languageCode, orderId, orderitem_id, 0, TransactionObj.TXNID, null, TotalCaptureAmt);
                            // The Task from SendHtmlEmail is not awaited, so this catch sees only
                            // exceptions raised while building the template or starting the send.
                            // Its message tells the caller that the capture itself succeeded.
                            Task ret_stat = autoGeneratedController.SendHtmlEmail(SenderEmail, TransactionObj.Email, MultiLingualResource.GetText("Amount_Captured", languageCode), body_msg);
                        }
                        catch
                        {
                            CommonUtils.Log4NetWriteRequestLog("POST", "Failure Reason", "Captured Amount Successfully, but Sending Email to User Failed.", null, "EvraFenAPIRequestProcess");
                            throw new Exception("Captured Amount Successfully, but Sending Email to User Failed.");
                        }
                    }
                    else
                    {
                        // The gateway replied without an error message, but the payment is not in
                        // captured status or has no captured amount. The merchant message becomes
                        // the exception text.
                        CommonUtils.Log4NetWriteRequestLog("POST", "Failure", "Failure Reason", captureResult.ResultMerchantMessage, "EvraFenAPIRequestProcess");

                        throw new Exception(captureResult.ResultMerchantMessage);
                    }
                }
                else
                {
                    CommonUtils.Log4NetWriteRequestLog("POST", "Failure", "Failure Reason", captureResult.ResultMerchantMessage, "EvraFenAPIRequestProcess");
                    // For an over-capture rejection, the attempted amount is the text between the
                    // first '(' and ')' of the merchant message. For example, "Amount (150.00) is
                    // greater than what could be captured" splits into "Amount ", "150.00", ...,
                    // so index 1 is "150.00".
                    if (captureResult.ResultMerchantMessage.Contains("greater than what could be captured"))
                    {
                        
                        OrderInternalNote internalNote = new OrderInternalNote();
                        internalNote.InternalNote = DateTime.Now.ToString("dd/MM/yyyy") + "; " + Suborder_No + "; " + Product_No + "; Could Not Capture Amount " + captureResult.ResultMerchantMessage.Split('(', ')')[1] + " " + currencyCode + "; Remaining capturable amount " + (response.OrderAmount.Value - (decimal)captureResult.Payment.CapturedAmount) + " " + currencyCode + ";";
                        internalNote.RemainingCapturableAmount = response.OrderAmount.Value - (decimal)captureResult.Payment.CapturedAmount;
                        OrderInternalNote internalNotes = internalNote;
                        UpdateOrderInternalNote(response.OrderID.Value, internalNotes);
                    }
                    throw new Exception(captureResult.ResultMerchantMessage);
                }
                
            }
            return result;
        }   
    }
}
