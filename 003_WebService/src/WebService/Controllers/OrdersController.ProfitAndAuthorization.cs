/*
 * Serves order-profit reports and the authorization of a single order for the partial orders
 * controller. Both report actions read their filters from the raw query string rather than from
 * bound parameters, and pass the parsed values to the data layer, which returns the finished
 * OrdersProfit. AuthorizeOrder first asks the data layer to authorize the order, then, only on
 * success, runs follow-up steps in a fixed order: active-budget reduction, proforma invoice
 * saving, per-item price-drop and MPQ checks, and stock alert mail. Failures in those follow-up
 * steps are logged and swallowed, so they never change the boolean returned to the caller.
 */
using Models;
using log4net;
using log4net.Core;
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Cors;
using WebService.Utils;
using System.Threading.Tasks;
using DataLayer;
using System.Web;
using Order = Models.Order;

namespace WebService.Controllers
{
    public partial class OrdersController : BaseController<Order>
    {
        #region Reports
        [HttpGet]
        [Route("api/{language_id}/ordersprofit")]
        public OrdersProfit GetOrdersProfit()
        {
            // Starts as an empty result, which is returned unchanged when customerID is absent
            // from the query string.
            OrdersProfit oProfit = new OrdersProfit();

            // Only a missing key stops the request; a key whose value is not an integer, such as
            // customerID=abc, passes this check and reaches the data layer with customerID null.
            if (HttpContext.Current.Request.QueryString["customerID"] == null)
                return oProfit;

            int? customerID = null;
            if (HttpContext.Current.Request.QueryString["customerID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out int queried_customerID))
                customerID = queried_customerID;

            DateTime? orderPlacedFromDate = null;
            // The time of day is dropped so the range starts at midnight of the given day.
            if (HttpContext.Current.Request.QueryString["orderPlacedFromDate"] != null && DateTime.TryParse(HttpContext.Current.Request.QueryString["orderPlacedFromDate"].ToString(), out DateTime queried_orderPlacedFromDate))
                orderPlacedFromDate = queried_orderPlacedFromDate.Date;

            DateTime? orderPlacedToDate = null;
            // Extends the end day to its last second: a day D becomes D at 23:59:59, so orders
            // placed at any time on D fall inside the range.
            if (HttpContext.Current.Request.QueryString["orderPlacedToDate"] != null && DateTime.TryParse(HttpContext.Current.Request.QueryString["orderPlacedToDate"].ToString(), out DateTime queried_orderPlacedToDate))
                orderPlacedToDate = queried_orderPlacedToDate.Date.AddDays(1).AddSeconds(-1);

            int? adminCustomerID = null;
            // An unparseable value is treated the same as an absent one and left null.
            if (HttpContext.Current.Request.QueryString["adminCustomerID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["adminCustomerID"].ToString(), out int queried_adminCustomerID))
                adminCustomerID = queried_adminCustomerID;

            int? distributorUserID = null;
            if (HttpContext.Current.Request.QueryString["distributorUserID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["distributorUserID"].ToString(), out int queried_distributorUserID))
                distributorUserID = queried_distributorUserID;

            // Each flag is true only when its value is "true" in any letter case; values such as
            // "1" or "yes", and absent keys, give false.
            bool includeCostPrice = HttpContext.Current.Request.QueryString["includeCostPrice"] != null && HttpContext.Current.Request.QueryString["includeCostPrice"].ToString().ToLower() == "true";
            bool excludeISPsProfit = HttpContext.Current.Request.QueryString["excludeISPsProfit"] != null && HttpContext.Current.Request.QueryString["excludeISPsProfit"].ToString().ToLower() == "true";
            bool excludeOrderItems = HttpContext.Current.Request.QueryString["excludeOrderItems"] != null && HttpContext.Current.Request.QueryString["excludeOrderItems"].ToString().ToLower() == "true";
            bool excludeISPs = HttpContext.Current.Request.QueryString["excludeISPs"] != null && HttpContext.Current.Request.QueryString["excludeISPs"].ToString().ToLower() == "true";
            bool excludeInternalOrders = HttpContext.Current.Request.QueryString["excludeInternalOrders"] != null && HttpContext.Current.Request.QueryString["excludeInternalOrders"].ToString().ToLower() == "true";
            bool excludePPs = HttpContext.Current.Request.QueryString["excludePPs"] != null && HttpContext.Current.Request.QueryString["excludePPs"].ToString().ToLower() == "true";
            bool showPricesInEUR = HttpContext.Current.Request.QueryString["showPricesInEUR"] != null && HttpContext.Current.Request.QueryString["showPricesInEUR"].ToString().ToLower() == "true";

            // The freshly built result from the data layer replaces the empty one created above.
            oProfit = new DataLayer.Orders().getOrdersProfit(customerID, orderPlacedFromDate, orderPlacedToDate, adminCustomerID, includeCostPrice, excludeISPsProfit, excludeOrderItems, distributorUserID, excludeISPs, excludeInternalOrders, excludePPs, showPricesInEUR);
            return oProfit;
        }

        [HttpGet]
        [Route("api/{language_id}/wsaordersextraprofit_temp")]
        public OrdersProfit GetWSAOrdersExtraProfit_TEMP()
        {
            // Mirrors GetOrdersProfit, including the empty result when customerID is absent.
            OrdersProfit oProfit = new OrdersProfit();

            if (HttpContext.Current.Request.QueryString["customerID"] == null)
                return oProfit;

            int? customerID = null;
            if (HttpContext.Current.Request.QueryString["customerID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out int queried_customerID))
                customerID = queried_customerID;

            DateTime? orderPlacedFromDate = null;
            if (HttpContext.Current.Request.QueryString["orderPlacedFromDate"] != null && DateTime.TryParse(HttpContext.Current.Request.QueryString["orderPlacedFromDate"].ToString(), out DateTime queried_orderPlacedFromDate))
                orderPlacedFromDate = queried_orderPlacedFromDate.Date;

            DateTime? orderPlacedToDate = null;
            // As in GetOrdersProfit, the end day is widened to its last second so the whole day is
            // included.
            if (HttpContext.Current.Request.QueryString["orderPlacedToDate"] != null && DateTime.TryParse(HttpContext.Current.Request.QueryString["orderPlacedToDate"].ToString(), out DateTime queried_orderPlacedToDate))
                orderPlacedToDate = queried_orderPlacedToDate.Date.AddDays(1).AddSeconds(-1);

            int? adminCustomerID = null;
            if (HttpContext.Current.Request.QueryString["adminCustomerID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["adminCustomerID"].ToString(), out int queried_adminCustomerID))
                adminCustomerID = queried_adminCustomerID;

            int? distributorUserID = null;
            if (HttpContext.Current.Request.QueryString["distributorUserID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["distributorUserID"].ToString(), out int queried_distributorUserID))
                distributorUserID = queried_distributorUserID;

            bool includeCostPrice = HttpContext.Current.Request.QueryString["includeCostPrice"] != null && HttpContext.Current.Request.QueryString["includeCostPrice"].ToString().ToLower() == "true";
            bool excludeISPsProfit = HttpContext.Current.Request.QueryString["excludeISPsProfit"] != null && HttpContext.Current.Request.QueryString["excludeISPsProfit"].ToString().ToLower() == "true";
            bool excludeOrderItems = HttpContext.Current.Request.QueryString["excludeOrderItems"] != null && HttpContext.Current.Request.QueryString["excludeOrderItems"].ToString().ToLower() == "true";
            bool excludeISPs = HttpContext.Current.Request.QueryString["excludeISPs"] != null && HttpContext.Current.Request.QueryString["excludeISPs"].ToString().ToLower() == "true";
            // Unlike GetOrdersProfit, excludePPs and showPricesInEUR are neither read here nor
            // passed on.
            bool excludeInternalOrders = HttpContext.Current.Request.QueryString["excludeInternalOrders"] != null && HttpContext.Current.Request.QueryString["excludeInternalOrders"].ToString().ToLower() == "true";


            // Passes the same filters as GetOrdersProfit minus the two flags above, to a different
            // data-layer query.
            oProfit = new DataLayer.Orders().getWSAOrdersExtraProfit_TEMP(customerID, orderPlacedFromDate, orderPlacedToDate, adminCustomerID, includeCostPrice, excludeISPsProfit, excludeOrderItems, distributorUserID, excludeISPs, excludeInternalOrders);
            return oProfit;
        }
        #endregion

        #region Utils
        /// <summary>
        /// Builds a new OrderItem from the listed properties only; any property not named here,
        /// such as OrderItemID, keeps its default value in the copy. ProductProperties,
        /// ProductAdditionalCosts, ProductGovernmentalCosts and OrderLogos are assigned directly,
        /// not rebuilt element by element.
        /// </summary>
        private OrderItem CloneOrderItem(OrderItem oi)
        {
            return new OrderItem
            {
                DeliveryDate = oi.DeliveryDate,
                ProductColorID = oi.ProductColorID,
                isExpressOrder = oi.isExpressOrder,
                isSampleWithoutLogo = oi.isSampleWithoutLogo,
                isSampleWithLogo = oi.isSampleWithLogo,
                Comment = oi.Comment,
                SuborderTransportationHandlingCostWithVAT = oi.SuborderTransportationHandlingCostWithVAT,
                ShoppingCartItemID = oi.ShoppingCartItemID,
                isTransportationFree = oi.isTransportationFree,
                TransportationServiceType = oi.TransportationServiceType,

                TransportationOrganisation = oi.TransportationOrganisation,
                TransportationOriginAddress = oi.TransportationOriginAddress,
                TransportationOriginCity = oi.TransportationOriginCity,
                TransportationOriginPostalCode = oi.TransportationOriginPostalCode,
                TransportationOriginCountry = oi.TransportationOriginCountry,
                TransportationOriginPhoneNumber = oi.TransportationOriginPhoneNumber,
                TransportationOriginPersonName = oi.TransportationOriginPersonName,
                TransportationOriginCompanyName = oi.TransportationOriginCompanyName,
                IsPickupatWarehouse = oi.IsPickupatWarehouse,
                ShippingMethod = oi.ShippingMethod,
                EstimatedArrivalDate = oi.EstimatedArrivalDate,

                ProductProperties = oi.ProductProperties,
                ProductAdditionalCosts = oi.ProductAdditionalCosts,
                ProductGovernmentalCosts = oi.ProductGovernmentalCosts,
                OrderLogos = oi.OrderLogos
            };
        }

        /// <summary>
        /// The route gives PaymentTypeID a default of 0 when the last segment is omitted.
        /// </summary>
        [HttpPut]
        [Route("api/{language_id}/orders/{order_id}/{PaymentTypeID:int=0}")]
        public bool AuthorizeOrder(int order_id, ePay ePay, int? PaymentTypeID = null)
        {
            // A 0 from the route default means no payment type was given, so it is turned into
            // null before reaching the data layer.
            if (PaymentTypeID == 0)
            {
                PaymentTypeID = null;
            }
            CommonUtils.Log4NetWriteRequestLog("POST", "AuthorizeOrder-Start : " + order_id, "", null, "EvraFenAPIRequestProcess");
            // The status code returned here decides everything that follows; only OK triggers the
            // follow-up steps.
            var returned = new DataLayer.Orders().authorizeOrder(order_id, ePay, PaymentTypeID);
            // This status is the one failure reported to the client as an error; every other
            // non-OK status just makes the method return false.
            if (returned == (int)DataLayer.Orders.AuthorizeOrderStatus.ACTIVEBUDGETBEFORECARDPAYMENTTYPE)
            {
                CommonUtils.Log4NetWriteRequestLog("PUT", "AuthorizeOrder-Failed : " + order_id, "", null, "EvraFenAPIRequestProcess");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "To authorize the order, change the payment type to invoice/ payment in advance."));
            }


            // The language comes from the route values and is used for the order lookups and the
            // stock alert mail.
            string language_id = RequestContext.RouteData.Values["language_id"].ToString();
            if (returned == (int)DataLayer.Orders.AuthorizeOrderStatus.OK)
            {
                try
                {
                    // Every exception from here to the end of the try block is caught below,
                    // logged, and does not change the returned value, which stays true because the
                    // status was OK.
                    var order = new DataLayer.Orders().getOrder(order_id, language_id);

                    if (order is null)
                    {
                        // A second lookup is tried with the same arguments; if it also yields
                        // nothing, or the order is already a proforma invoice, the follow-up steps
                        // stop with an exception that the outer catch logs.
                        order = new DataLayer.Orders().getOrder(order_id, language_id);
                        if (order is null || order.OrderStatusID == (int)DataLayer.Orders.eOrderStatus.PROFORMAINVOICE)
                        {
                            throw new Exception("Order not Exist.");
                        }
                    }

                    // The budget is reduced only when the order is paid from an active budget and
                    // has a budget record attached.
                    if (order.PaymentTypeID == (int)DataLayer.Orders.eOrderPaymentTypeID.ACTIVEBUDGET && order.UserActiveBudgetID is { })
                    {
                        // The amount is read from an English-language load of the order; if
                        // OrderCurrentAmountWithVAT is null, .Value throws and the outer catch
                        // ends the follow-up steps.
                        var ord = new DataLayer.Orders().getOrder(order_id, "en");
                        new DataLayer.UserBudgets().ReduceUserBudget(order_id, ord.OrderCurrentAmountWithVAT.Value);
                    }
                    try
                    {
                        // Runs after any budget reduction, so a failure here leaves the budget
                        // already reduced.
                        SaveInvoiceData(order, "PROFORMA_INVOICE", 0, null, 0);
                        CommonUtils.Log4NetWriteRequestLog("POST", "SaveInvoiceData-Start : " + order_id, "", null, "EvraFenAPIRequestProcess");

                    }
                    catch
                    {
                        // The original error is replaced by this generic message, so the outer log
                        // shows only this text; the per-item checks and stock alerts are then
                        // skipped.
                        throw new Exception("Failed to save Invoice Details");
                    }
                    // The order is loaded again with two extra false arguments to get its items
                    // for the per-item checks.
                    foreach (var orderItem in new DataLayer.Orders().getOrder(order_id, language_id, false, false).OrderItems)
                    {
                        // Sample items and internal stock products get no price-drop or MPQ check.
                        if (!orderItem.isSampleOrderItem.Value && !orderItem.isInternalStockProduct)
                        {


                            // A null setting counts as notifications enabled, so only an explicit
                            // true skips the price-drop check.
                            if (orderItem.DisablePriceDropNotification == false || orderItem.DisablePriceDropNotification == null)
                                GetPriceDropStatus((int)orderItem.OrderItemID, order.Email, order.UserID ?? 0);

                            // Runs for every qualifying item regardless of the price-drop setting.
                            GetMPQStatus((int)orderItem.OrderItemID);


                        }
                    }
                    try
                    {
                        // A failure in loading or sending stock alerts is logged at error level
                        // here and does not abort the method.
                        var stockAlerts = new DataLayer.Products().GetStockAlertsByOrderID(order_id);
                        // The returned task is kept in a local and not awaited, so the method does
                        // not wait for the mail to be sent.
                        Task t = autoGeneratedController.SendStockAlertsMail(order_id, language_id, stockAlerts);
                    }
                    catch
                    {
                        CommonUtils.Log4NetWriteRequestLog("POST", "Error - Stock alerts email. OrderID: " + order_id, "", null, Level.Error);
                    }
                }
                catch (Exception ex)
                {
                    // Logs the inner exception's message when there is one, otherwise the outer
                    // message, followed in both cases by the outer exception's stack trace.
                    CommonUtils.Log4NetWriteRequestLog("POST", "AuthorizeOrder- : catch " + order_id, ex.InnerException is null ? ex.Message + " " + ex.StackTrace : ex.InnerException.Message + " " + ex.StackTrace, null, "EvraFenAPIRequestProcess");
                }


            }
            else
            {
                // Reached for any status other than OK and the active-budget status handled above.
                CommonUtils.Log4NetWriteRequestLog("PUT", "AuthorizeOrder-Failed : " + order_id, "", null, "EvraFenAPIRequestProcess");
            }



            // True only when the data layer reported OK, even if some follow-up steps failed and
            // were logged.
            return returned == (int)DataLayer.Orders.AuthorizeOrderStatus.OK;
        }
        #endregion


    }

}
