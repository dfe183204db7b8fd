/*
 * Computes, for one suborder of an order loaded by ID, the amount left to capture and the items
 * that are still uncaptured, and runs captures for several suborders in a row. The first endpoint
 * loads the whole order and trims it to the requested suborder. It rejects invoice and advance
 * payments. It then either totals every item plus the transport cost or, when ChkHandlingCost
 * returns false, drops the items paid by credit card or PayPal and totals the rest. The second
 * endpoint passes each transaction to CaptureAmountSubOrderWise in list order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using DataLayer;
using Models;
using System.Data;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using AltaPayApi;
using Order = Models.Order;

namespace WebService.Controllers
{
    public partial class OrdersController : BaseController<Order>
    {

        [HttpPost]
        [Route("api/{language_id}/orders/getUnCapturedItems/{suborder_id}")]
        public Suborder GetUnCapturedItemswithAmount(int suborder_id, TransactionDetails TransactionObj)
        {
            // This empty Suborder is returned unchanged when no suborder of the order matches
            // suborder_id, so the caller gets an empty object rather than null.
            Suborder soSuborderObj = new Suborder();
            var orderId = TransactionObj.OrderID;
            // The lookup always uses "en"; this method does not read the language_id route value.
            var language_id = "en";

            // calling order data service
            var ordersdataservice = new Orders();
            var orderId2 = orderId;
            // getting suborder list
            var order = ordersdataservice.getOrder(orderId2, language_id);

            // handing calling for only one suborder item
            order.Suborders.RemoveAll(x => x.SuborderID != suborder_id);

            // The check runs after the trim and throws for these two payment types before any
            // amount is computed.
            if (order.PaymentTypeID == (int) EnumPaymentType.PayByInvoice ||
                order.PaymentTypeID == (int) EnumPaymentType.PayInAdvance)
            {
                throw new Exception("This order was paid by Invoice or Payment in advance.");
            }

            // Checking whether corresponding order or suborders are qualified for capture or not
            // preparing amount for capture
            foreach (Suborder suborderObj in order.Suborders)
            {
                // This total is reset for each suborder. In the else branch it collects only items
                // whose USER_PAID state uses an option other than card or PayPal.
                decimal soOrderItemsSuborderInternalCostAndVATSum = default(decimal);
                bool chkHandlingCostAndVAT = ChkHandlingCost(suborderObj);
                if (chkHandlingCostAndVAT == true)
                {
                    soSuborderObj = suborderObj;
                    // calculating sum of individual orders amount along with VAT
                    soOrderItemsSuborderInternalCostAndVATSum =
                        suborderObj.OrderItems.Select(oi => oi.OrderItemAmountWithVAT.Value).Sum();

                    // adding external transportation cost and VAT with suborder orders amount sum.
                    if (suborderObj.SuborderTransportationHandlingCostWithVAT != null &&
                        suborderObj.SuborderTransportationHandlingCostWithVAT > 0)
                    {
                        soOrderItemsSuborderInternalCostAndVATSum +=
                            suborderObj.SuborderTransportationHandlingCostWithVAT.Value;
                    }

                    // Example: items of 10 and 20 with VAT plus a transport cost of 5 give 35.
                    soSuborderObj.SuborderAmountWithTransportationCostAndVAT =
                        soOrderItemsSuborderInternalCostAndVATSum;
                }
                else
                {
                    decimal orderItemCostAndVATSum = default(decimal);
                    // now traversing individual item for calculating amount for capture
                    bool ifSuborderCostAdded = true;
                    // ToList works on a copy, so the RemoveAll calls below can shrink
                    // suborderObj.OrderItems without breaking this enumeration.
                    foreach (OrderItem itemObj in suborderObj.OrderItems.ToList())
                    {
                        foreach (OrderItemState oisObj in itemObj.OrderItemStates)
                        {
                            if (oisObj.StateCode == EnumOrderItemStateCode.USER_PAID.ToString())
                            {
                                // ToUpper makes the match ignore case, so "pay_by_paypal" also
                                // counts.
                                if (oisObj.Properties.StateOptionCode.ToUpper().ToString() == "PAY_BY_CREDIT_CARD" ||
                                    oisObj.Properties.StateOptionCode.ToUpper().ToString() == "PAY_BY_PAYPAL")
                                {
                                    orderItemCostAndVATSum = orderItemCostAndVATSum + itemObj.OrderItemAmountWithVAT.Value;

                                    // create cost for shipping agent
                                    if (ifSuborderCostAdded)
                                    {
                                        if (suborderObj.SuborderTransportationHandlingCostWithVAT != null &&
                                            suborderObj.SuborderTransportationHandlingCostWithVAT > 0)
                                        {
                                            orderItemCostAndVATSum = orderItemCostAndVATSum +
                                                                     suborderObj
                                                                         .SuborderTransportationHandlingCostWithVAT
                                                                         .Value;
                                            // Clearing the flag keeps the transport cost from
                                            // being added again for a later card or PayPal item in
                                            // the same suborder. The flag stays true while the
                                            // cost is null or zero.
                                            ifSuborderCostAdded = false;
                                        }
                                    }

                                    // removing records from order item list by which value already included

                                    suborderObj.OrderItems.RemoveAll(x => x.OrderItemID == itemObj.OrderItemID);
                                }
                                else
                                {
                                    // Items paid with any other option stay in the list, and their
                                    // amounts form the result. Example: a card item of 10 and an
                                    // item of 20 paid another way leave only the second item and
                                    // an amount of 20.
                                    soOrderItemsSuborderInternalCostAndVATSum =
                                        soOrderItemsSuborderInternalCostAndVATSum + itemObj.OrderItemAmountWithVAT.Value;
                                }
                            }
                        }
                    }

                    soSuborderObj = suborderObj;

                    // The returned suborder is the same object held by the loaded order, now
                    // without its card and PayPal items.
                    soSuborderObj.SuborderAmountWithTransportationCostAndVAT = soOrderItemsSuborderInternalCostAndVATSum;
                }
            }

            return soSuborderObj;

        }

        #region CaptureMultipleSubOrderAmount

        /// <summary>
        /// To capture amount sub order wise
        /// </summary>
        /// <param name="transactionObjList"></param>
        /// <returns>
        /// capture result of the last sub order
        /// </returns>
        [HttpPost]
        [Route("api/{language_id}/orders/captureMultipleSubOrderAmount")]
        public string CaptureMultipleSubOrderAmount(List<TransactionDetails> transactionObjList)
        {
            // An empty list skips the loop and returns this empty string.
            string strCaptureResult = string.Empty;
            foreach (var transactionDetailsObj in transactionObjList)
            {
                // Each transaction's own SubOrderID picks the suborder to capture. Each call runs
                // in list order and overwrites the previous result.
                strCaptureResult = CaptureAmountSubOrderWise(transactionDetailsObj.SubOrderID, transactionDetailsObj);
            }
            return strCaptureResult;
        }

        #endregion
    }
}
