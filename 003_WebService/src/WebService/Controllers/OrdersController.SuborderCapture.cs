/*
 * Captures the card or PayPal payment for one sub-order of an order through the AltaPay capture
 * API. The action loads the order and walks its sub-orders. It totals the amount owed for the
 * requested sub-order and gathers that sub-order's items into a CurrentInvoiceDetails, then sends
 * one capture request for the total. When the capture is confirmed, it records a USER_PAID state,
 * an internal note and a cash receipt for each gathered item, updates the order's card/PayPal
 * payment status and e-mails the customer. Every failure path logs and then throws, so a value is
 * returned only on success.
 */
using AltaPay.Service;
using DataLayer;
using Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using System.Web.UI;
using WebService.Utils;

namespace WebService.Controllers
{
    /// <summary>
    /// controller to handle data base operations of Orders 
    /// </summary>
    /// 
    public partial class OrdersController : BaseController<Order>
    {
        /// <summary>
        /// The return statement is reached only after a confirmed capture and a sent e-mail, so the
        /// returned string is "Payment Success". Every other outcome throws: a declined capture, an
        /// order not paid by card or PayPal, and also failures that happen after the money has
        /// already been captured.
        /// </summary>
        [HttpPost]
        [Route("api/{language_id}/orders/captureSubOrder/{suborder_id}")]
        public string CaptureAmountSubOrderWise(int suborder_id, Models.TransactionDetails TransactionObj)
        {
            string Result = string.Empty;

            CommonUtils.Log4NetWriteRequestLog("POST", "CaptureSubOrderAmount--" + suborder_id, "", TransactionObj, "EvraFenAPIRequestProcess");

            InvoicesController Controller = new InvoicesController();

            int OrderId = TransactionObj.OrderID;

            string HtmlTemaplte = string.Empty;

            string DefaultLanguageResourceKey = "en";

            // The order is loaded with English first. The language key then switches to the
            // order's own code when it has one, and that key is used for the e-mail template and
            // subject, not to reload the order.
            Order objOrder = new Orders().getOrder(OrderId, DefaultLanguageResourceKey);

            if (objOrder.LanguageCode != null)
                DefaultLanguageResourceKey = objOrder.LanguageCode;

            string OrderReference = objOrder.OrderIdManual[0].ToString();

            Setup(OrderReference);

            var CurrencyCode = objOrder.CurrencyCode;
            String SelSubOrderNumber = "";
            decimal TotalCapturedAmount = 0;

            // CurrentInvoice holds only the selected sub-order and the items chosen for capture.
            // It drives both the per-item updates after a successful capture and the e-mail
            // template.
            CurrentInvoiceDetails CurrentInvoice = new CurrentInvoiceDetails();

            CurrentInvoice.OrderID = objOrder.OrderID;
            CurrentInvoice.Suborders = new List<SubOrdersList>();

            decimal CalTotalCapturedAmount = 0;
            decimal TotalupdateCapturedAmount = 0;
            foreach (var itemsubOrders in objOrder.Suborders)
            {
                CalTotalCapturedAmount = 0;

                SubOrdersList subOrders = new SubOrdersList();

                // Only the sub-order whose ID equals suborder_id feeds TotalCapturedAmount and the
                // invoice. If no sub-order matches, the total stays 0 and a card or PayPal order
                // ends in the "already captured" exception.
                if (itemsubOrders.SuborderID == suborder_id)
                {
                    subOrders.SuborderNumber = itemsubOrders.SuborderNumber;
                    SelSubOrderNumber = itemsubOrders.SuborderNumber;

                    subOrders.SubOrderId = itemsubOrders.SuborderID;
                    subOrders.OrderItems = new List<OrderItem>();

                    // When ChkHandlingCost is true, the whole sub-order is charged. That is every
                    // item's VAT-inclusive amount plus the handling cost if it is positive, so
                    // items of 40 and 60 with handling 10 give 110. All items go into the invoice.
                    bool chkSubOrderIsOnlyHandlingCost = ChkHandlingCost(itemsubOrders);
                    if (chkSubOrderIsOnlyHandlingCost)
                    {
                        TotalCapturedAmount = itemsubOrders.OrderItems.Select(oi => oi.OrderItemAmountWithVAT.Value).Sum();

                        if (itemsubOrders.SuborderTransportationHandlingCostWithVAT != null && itemsubOrders.SuborderTransportationHandlingCostWithVAT > 0)
                            TotalCapturedAmount += itemsubOrders.SuborderTransportationHandlingCostWithVAT.Value;

                        subOrders.CapturedAmount = TotalCapturedAmount;

                        foreach (var itemOrderItems in itemsubOrders.OrderItems)
                        {
                            subOrders.OrderItems.Add(itemOrderItems);
                        }
                    }
                    else
                    {
                        decimal TotalsubOrderCapturedAmount = 0;
                        bool IsSubOrderHandlingCost;
                        IsSubOrderHandlingCost = true;
                        foreach (var itemOrderItems in itemsubOrders.OrderItems)
                        {
                            // Otherwise only USER_PAID states are read. A card or PayPal option
                            // marks money as already captured, so that amount is kept out of
                            // TotalCapturedAmount. Any other option adds the item's amount to the
                            // capture total and the item to the invoice list.
                            foreach (var items in itemOrderItems.OrderItemStates)
                            {
                                if (items.StateCode == "USER_PAID")
                                {
                                    if (items.Properties.StateOptionCode.ToString().ToUpper() == "PAY_BY_CREDIT_CARD" || items.Properties.StateOptionCode.ToString().ToUpper() == "PAY_BY_PAYPAL")
                                    {
                                        TotalsubOrderCapturedAmount +=itemOrderItems.OrderItemAmountWithVAT.Value;

                                        if (IsSubOrderHandlingCost)
                                        {
                                            if (itemsubOrders.SuborderTransportationHandlingCostWithVAT != null && itemsubOrders.SuborderTransportationHandlingCostWithVAT > 0)
                                            {
                                                TotalsubOrderCapturedAmount += itemsubOrders.SuborderTransportationHandlingCostWithVAT.Value;
                                                IsSubOrderHandlingCost = false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        TotalCapturedAmount += itemOrderItems.OrderItemAmountWithVAT.Value;
                                        subOrders.OrderItems.Add(itemOrderItems);
                                    }
                                }
                            }
                            // This is overwritten after each item, so it ends up holding the
                            // running total as it stands after the last item.
                            subOrders.CapturedAmount = TotalCapturedAmount;
                        }
                    }

                    CurrentInvoice.Suborders.Add(subOrders);
                }
                else
                {
                    // For the other sub-orders of a card or PayPal order, the same two rules give
                    // a per-sub-order amount. That amount is summed into TotalupdateCapturedAmount
                    // and plays no part in the capture request below.
                    if (objOrder.PaymentTypeID == (int)Order.PaymentType.PayByCreditCard || objOrder.PaymentTypeID == (int)Order.PaymentType.PayByPayPal)
                    {
                        bool chkSubOrderIsOnlyHandlingCost = ChkHandlingCost(itemsubOrders);
                        if (chkSubOrderIsOnlyHandlingCost)
                        {
                            CalTotalCapturedAmount = itemsubOrders.OrderItems.Select(oi => oi.OrderItemAmountWithVAT.Value).Sum();

                            if (itemsubOrders.SuborderTransportationHandlingCostWithVAT != null && itemsubOrders.SuborderTransportationHandlingCostWithVAT > 0)
                                CalTotalCapturedAmount += itemsubOrders.SuborderTransportationHandlingCostWithVAT.Value;
                        }
                        else
                        {
                            foreach (OrderItem OItem in itemsubOrders.OrderItems)
                            {
                                foreach (OrderItemState Items in OItem.OrderItemStates.Where(s => s.StateCode == "USER_PAID"))
                                {
                                    if (Items.Properties.StateOptionCode.ToString().ToUpper() != "PAY_BY_CREDIT_CARD" && Items.Properties.StateOptionCode.ToString().ToUpper() != "PAY_BY_PAYPAL")
                                    {
                                        CalTotalCapturedAmount += OItem.OrderItemAmountWithVAT.Value;
                                    }
                                }
                            }
                        }

                        TotalupdateCapturedAmount += CalTotalCapturedAmount;
                    }
                }
            }

            // A capture is attempted only for card or PayPal orders with a positive total. The two
            // branches at the end turn every other case into an exception.
            if ((objOrder.PaymentTypeID == (int)Order.PaymentType.PayByCreditCard || objOrder.PaymentTypeID == (int)Order.PaymentType.PayByPayPal) && TotalCapturedAmount > 0)
            {
                CaptureRequest capture = new CaptureRequest
                {
                    PaymentId = objOrder.ePayTxnID,
                    Amount = Amount.Get(TotalCapturedAmount, AltaPay.Service.Currency.FromString(CurrencyCode))
                };

                CommonUtils.Log4NetWriteRequestLog("POST", "PaymentRequest", "PaymentRequest", capture, "EvraFenAPIRequestProcess");

                // The TLS 1.1/1.2 setting is applied only when the request URL contains
                // "localhost". ServicePointManager.SecurityProtocol is process-wide, so the
                // setting stays in force for later requests too.
                if (System.Web.HttpContext.Current.Request.Url.ToString().Contains("localhost"))
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

                PaymentResult result = _api.Capture(capture);

                CommonUtils.Log4NetWriteRequestLog("POST", "PaymentResult", "Result from AltaPay", result, "EvraFenAPIRequestProcess");

                // Success needs a payment object with no ResultMessage. After that, the
                // transaction status must equal "captured" in any letter case and the captured
                // amount must be positive.
                if (result.Payment != null && result.ResultMessage == null)
                {
                    if (result.Payment.TransactionStatus.ToLower() == "captured" && result.Payment.CapturedAmount > 0)
                    {
                        string PaymentMethodCode = "";
                        if (objOrder.PaymentTypeID == (int)Order.PaymentType.PayByCreditCard)
                        {
                            PaymentMethodCode = "PAY_BY_CREDIT_CARD";
                        }

                        if (objOrder.PaymentTypeID == (int)Order.PaymentType.PayByPayPal)
                        {
                            PaymentMethodCode = "PAY_BY_PAYPAL";
                        }

                        Result = "Payment Success";

                        // Each gathered item gets a new USER_PAID state. Its properties carry the
                        // capture timestamp and the method code chosen from the order's payment
                        // type. These are the same codes the sub-order loop above reads to decide
                        // what is already paid.
                        int? StateCode = new OrderItemStates().getOrderItemStateIDByStateCode("USER_PAID");
                        dynamic PaymentProperty = new OrderItemStateProperty();
                        PaymentProperty.date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        PaymentProperty.StateOptionCode = PaymentMethodCode;

                        var capturedAmount = objOrder.OrderAmount.Value - (objOrder.RemainingCapturableAmount ?? objOrder.OrderAmount.Value);
                        foreach (var item in CurrentInvoice.Suborders.Where(s => s.SubOrderId == suborder_id))
                        {
                            // capturedAmount starts at what was captured before this call:
                            // OrderAmount minus RemainingCapturableAmount, or 0 when that is null.
                            // Each item's amount is then added to it. Example: an order of 500
                            // with 300 remaining starts at 200, and items of 100 and 50 write
                            // notes with remaining amounts of 200 and 150.
                            capturedAmount = objOrder.OrderAmount.Value - (objOrder.RemainingCapturableAmount ?? objOrder.OrderAmount.Value);
                            foreach (var item2 in item.OrderItems)
                            {
                                OrderItemStates captureStateObj = new OrderItemStates();

                                captureStateObj.enterOrderItemState((int)item2.OrderItemID, (int)StateCode, PaymentProperty);

                                capturedAmount += item2.OrderItemAmountWithVAT.Value;

                                // log internal note
                                OrderInternalNote orderInternalNote = new OrderInternalNote
                                {
                                    InternalNote = DateTime.Now.ToString("dd/MM/yyyy") + "; " + item.SuborderNumber + "; " + item2.ProductIdManual + ";  Captured Amount " + item2.OrderItemAmountWithVAT.Value + " "
                                    + objOrder.CurrencyCode + "; Remaining capturable amount " + (objOrder.OrderAmount.Value - capturedAmount) + " " + objOrder.CurrencyCode + ";",
                                    RemainingCapturableAmount = objOrder.OrderAmount.Value - capturedAmount
                                };

                                // A note and its remaining amount are stored for each item, so the
                                // last note written carries the order's new remaining capturable
                                // amount.
                                UpdateOrderInternalNote((int)objOrder.OrderID, orderInternalNote);

                                try
                                {
                                    // A cash receipt is saved per item, after that item's state
                                    // and note are written. On failure the error is logged and
                                    // rethrown as a generic exception. The capture itself and the
                                    // records already written for earlier items stay in place.
                                    SaveInvoiceData(objOrder, "CASH_RECEIPT", 0, null, (int)item2.OrderItemID);
                                }
                                catch
                                {
                                    CommonUtils.Log4NetWriteRequestLog("POST", "Failure Reason", "Failed to save Invoice Details", null, "EvraFenAPIRequestProcess");

                                    throw new Exception("Failed to save Invoice Details");
                                }
                            }
                        }

                        OrderItemStates Items = new OrderItemStates();

                        // This runs once for the whole order, after every gathered item has
                        // received its USER_PAID state.
                        Items.UpdateCreditCardPaypalPaymentStatus((int)objOrder.OrderID);

                        try
                        {
                            // The e-mail uses the order's language, the transaction ID from the
                            // request and the captured total. If building or sending it fails, the
                            // action throws even though the capture and all database updates have
                            // already happened.
                            HtmlTemaplte = autoGeneratedController.CaptureMailTemplate(DefaultLanguageResourceKey, OrderId, 0, suborder_id, TransactionObj.TXNID, CurrentInvoice, TotalCapturedAmount);

                            var sendHtmlEmailResults = autoGeneratedController.SendHtmlEmail(SenderEmail, TransactionObj.Email, MultiLingualResource.GetText("Amount_Captured", DefaultLanguageResourceKey), HtmlTemaplte);
                        }
                        catch
                        {
                            CommonUtils.Log4NetWriteRequestLog("POST", "Failure Reason", "Captured Amount Successfully, but Sending Email to User Failed.", null, "EvraFenAPIRequestProcess");

                            throw new Exception("Captured Amount Successfully, but Sending Email to User Failed.");
                        }
                    }
                    else
                    {
                        CommonUtils.Log4NetWriteRequestLog("POST", "Failure", "Failure Reason", result.ResultMerchantMessage, "EvraFenAPIRequestProcess");
                        // A payment that comes back without "captured" status, or with a zero
                        // captured amount, is reported using AltaPay's merchant message.
                        throw new Exception(result.ResultMerchantMessage);
                    }
                }
                else
                {
                    CommonUtils.Log4NetWriteRequestLog("POST", "Failure", "Failure Reason", result.ResultMerchantMessage, "EvraFenAPIRequestProcess");

                    // When AltaPay rejects the amount as too high, an internal note is written.
                    // The attempted amount is the text after the first '(' of the message, so "...
                    // (150.00) is greater than ..." yields 150.00. The remaining amount is
                    // OrderAmount minus what AltaPay reports as captured.
                    if (result.ResultMerchantMessage.Contains("greater than what could be captured"))
                    {
                        OrderInternalNote orderInternalNote = new OrderInternalNote
                        {
                            InternalNote = DateTime.Now.ToString("dd/MM/yyyy") + "; " + SelSubOrderNumber + "; Could Not Capture Amount "
                            + result.ResultMerchantMessage.Split('(', ')')[1] + " " + CurrencyCode + "; Remaining capturable amount " + (objOrder.OrderAmount.Value - (decimal)result.Payment.CapturedAmount) + " " + CurrencyCode + ";",
                            RemainingCapturableAmount = objOrder.OrderAmount.Value - (decimal)result.Payment.CapturedAmount
                        };

                        UpdateOrderInternalNote((int)objOrder.OrderID, orderInternalNote);
                    }

                    // Every failed capture throws after logging, whether or not a note was
                    // written.
                    throw new Exception(result.ResultMerchantMessage);
                }
            }
            else if ((objOrder.PaymentTypeID == (int)Order.PaymentType.PayByCreditCard || objOrder.PaymentTypeID == (int)Order.PaymentType.PayByPayPal) && TotalCapturedAmount <= 0)
            {
                // Reached when the selected sub-order added nothing to the total. That happens
                // when all its USER_PAID items were already paid by card or PayPal, or when no
                // sub-order matched.
                throw new Exception("Sub order " + SelSubOrderNumber + " amount already captured");
            }
            else
            {
                // Orders paid by any other payment type never reach AltaPay.
                throw new Exception("This order was paid by Invoice or Advanced Payment.");
            }

            return Result;
        }
    }
}
