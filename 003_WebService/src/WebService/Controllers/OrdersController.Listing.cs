/*
 * Serves two Web API endpoints that return orders one page at a time. The GET endpoint filters
 * only by query-string values, and the POST endpoint also passes a list of item-state criteria
 * taken from the request body. Both handlers get a paging object from ApplyPaging and turn each
 * query-string value into a typed filter: a bool, a nullable int, a nullable DateTime or a trimmed
 * string. They pass all of these by position to Orders.getOrders in the data layer, then copy the
 * returned rows and their total count back onto that paging object. A filter that is missing or
 * fails to parse keeps its default and is passed on that way, so a malformed value does not raise
 * an error. The two handlers parse nearly the same parameters with the same rules, so a change to
 * one parsing rule has to be made in both.
 */
using DataLayer;
using Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;

namespace WebService.Controllers
{
    public partial class OrdersController : BaseController<Order>
    {
        /// <summary>
        /// Handles GET api/{language_id}/orders. Every filter comes from the query string. The
        /// item-state criteria argument of getOrders gets a typed null, and the three flags right
        /// after documentNumber and the last argument are fixed to false. The response has to exist
        /// before the query runs, because its PageSize and PageIndex are the second and third
        /// arguments of getOrders.
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/orders")]
        public BasePagingClass<Order> GetOrders()
        {
            // The name passed to ApplyPaging; the POST handler passes the same name.
            string functionName = "Orders";
            // ApplyPaging supplies the response object. This handler reads only PageSize and
            // PageIndex from it and later fills TotalItemsCount and ItemsCollection on it.
            BasePagingClass<Order> response = ApplyPaging(functionName);
            
            // The language segment of the route. The as cast gives null instead of throwing if the
            // route value is not a string.
            string language = RequestContext.RouteData.Values["language_id"] as string;
            // Each flag is true only when its parameter is present and equals "true" ignoring
            // case. "TRUE" counts, while "1", "yes" or an empty value all give false, just like
            // leaving the parameter out.
            bool ongoing = HttpContext.Current.Request.QueryString["ongoing"] != null && HttpContext.Current.Request.QueryString["ongoing"].ToString().ToLower() == "true" ? true : false;
            bool history = HttpContext.Current.Request.QueryString["history"] != null && HttpContext.Current.Request.QueryString["history"].ToString().ToLower() == "true" ? true : false;
            bool sampleOrder = HttpContext.Current.Request.QueryString["sampleorder"] != null && HttpContext.Current.Request.QueryString["sampleOrder"].ToString().ToLower() == "true" ? true : false;
            // onlySampleOrders is a separate flag from sampleOrder and goes to its own position in
            // getOrders, after orderPlacedToDate.
            bool onlySampleOrders = HttpContext.Current.Request.QueryString["onlySampleOrders"] != null && HttpContext.Current.Request.QueryString["onlySampleOrders"].ToString().ToLower() == "true" ? true : false;
            bool unfinishedOrders = HttpContext.Current.Request.QueryString["unfinishedOrders"] != null && HttpContext.Current.Request.QueryString["unfinishedOrders"].ToString().ToLower() == "true" ? true : false;
            bool finishedOrders = HttpContext.Current.Request.QueryString["finishedOrders"] != null && HttpContext.Current.Request.QueryString["finishedOrders"].ToString().ToLower() == "true" ? true : false;
            bool onlyInternalStockOrders = HttpContext.Current.Request.QueryString["onlyInternalStockOrders"] != null && HttpContext.Current.Request.QueryString["onlyInternalStockOrders"].ToString().ToLower() == "true" ? true : false;
            bool unauthorised = HttpContext.Current.Request.QueryString["onlyUnauthorisedOrders"] != null && HttpContext.Current.Request.QueryString["onlyUnauthorisedOrders"].ToString().ToLower() == "true" ? true : false;
            bool deleted = HttpContext.Current.Request.QueryString["onlyDeletedOrders"] != null && HttpContext.Current.Request.QueryString["onlyDeletedOrders"].ToString().ToLower() == "true" ? true : false;
            bool express = HttpContext.Current.Request.QueryString["onlyExpressOrders"] != null && HttpContext.Current.Request.QueryString["onlyExpressOrders"].ToString().ToLower() == "true" ? true : false;
            // The onlyOrdersWithoutTransportation parameter becomes noTransport, which is passed
            // just before documentNumber.
            bool noTransport = HttpContext.Current.Request.QueryString["onlyOrdersWithoutTransportation"] != null && HttpContext.Current.Request.QueryString["onlyOrdersWithoutTransportation"].ToString().ToLower() == "true" ? true : false;
            
            // Numeric filters all follow one pattern. The value stays null unless the parameter is
            // present and int.TryParse accepts it. So supplierID=abc, or a number beyond int
            // range, is dropped without notice and acts like an absent parameter.
            int? supplierId = null;
            int supplierParamInt;
            if (HttpContext.Current.Request.QueryString["supplierID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["supplierID"].ToString(), out supplierParamInt) == true)
                supplierId = supplierParamInt;
            //Order subsupplierUser paramerter must set underSupplier id, because it is filter for child Shops 
            int? subsupplierUser = null;
            // Reusing supplierParamInt as the out target leaves supplierId unchanged, because that
            // nullable int already holds its own value. The undersupplierID value is passed as
            // subsupplierUser, near the end of the argument list after userUndersupplierID.
            if (HttpContext.Current.Request.QueryString["undersupplierID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["undersupplierID"].ToString(), out supplierParamInt) == true)
                subsupplierUser = supplierParamInt;

            // A customerID that does not parse leaves customerId null here; this handler applies
            // no presence rule to it, unlike the POST handler.
            int? customerId = null;
            int customerParamInt;
            if (HttpContext.Current.Request.QueryString["customerID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out customerParamInt) == true)
                customerId = customerParamInt;

            // userID becomes userId, passed right after customerId.
            int? userId = null;
            int customerUserParamInt;
            if (HttpContext.Current.Request.QueryString["userID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["userID"].ToString(), out customerUserParamInt) == true)
                userId = customerUserParamInt;

            // The item state and state option IDs are passed next to each other, followed by the
            // option message and option date.
            int? orderItemStateID = null;
            int orderItemStateParamInt;
            if (HttpContext.Current.Request.QueryString["orderItemStateID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["orderItemStateID"].ToString(), out orderItemStateParamInt) == true)
                orderItemStateID = orderItemStateParamInt;

            int? orderItemStateOptionID = null;
            int orderItemStateOptionParamInt;
            if (HttpContext.Current.Request.QueryString["orderItemStateOptionID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["orderItemStateOptionID"].ToString(), out orderItemStateOptionParamInt) == true)
                orderItemStateOptionID = orderItemStateOptionParamInt;

            // Text filters are trimmed, and a value that is empty or only whitespace counts as
            // absent. So getOrders receives null, never an empty string.
            string orderItemStateOptionMessage = null;
            if (HttpContext.Current.Request.QueryString["orderItemStateOptionMessage"] != null && HttpContext.Current.Request.QueryString["orderItemStateOptionMessage"].ToString().Trim() != "")
                orderItemStateOptionMessage = HttpContext.Current.Request.QueryString["orderItemStateOptionMessage"].ToString().Trim();

            // Date filters use DateTime.TryParse, which follows the server's current culture, so
            // which text layouts are accepted depends on that culture. An unparseable value leaves
            // the filter null. This filter keeps any time part exactly as sent.
            DateTime? orderItemStateOptionDate = null;
            DateTime orderItemStateOptionDateParamDate;
            if (HttpContext.Current.Request.QueryString["orderItemStateOptionDate"] != null && DateTime.TryParse(HttpContext.Current.Request.QueryString["orderItemStateOptionDate"].ToString(), out orderItemStateOptionDateParamDate) == true)
                orderItemStateOptionDate = orderItemStateOptionDateParamDate;

            // orderIdManual is matched as text after trimming, not parsed as a number.
            string orderIdManual = null;
            if (HttpContext.Current.Request.QueryString["orderIdManual"] != null && HttpContext.Current.Request.QueryString["orderIdManual"].ToString().Trim() != "")
                orderIdManual = HttpContext.Current.Request.QueryString["orderIdManual"].ToString().Trim();

            // suborders uses the same true-only-on-"true" rule as the flags above and is passed
            // right after sampleOrder.
            bool suborders = HttpContext.Current.Request.QueryString["suborders"] != null && HttpContext.Current.Request.QueryString["suborders"].ToString().ToLower() == "true" ? true : false;

            // userName and orderRecipient are both trimmed strings passed one after the other,
            // after finishedOrders.
            string userName = null;
            if (HttpContext.Current.Request.QueryString["userName"] != null && HttpContext.Current.Request.QueryString["userName"].ToString().Trim() != "")
                userName = HttpContext.Current.Request.QueryString["userName"].ToString().Trim();

            string orderRecipient = null;
            if (HttpContext.Current.Request.QueryString["orderRecipient"] != null && HttpContext.Current.Request.QueryString["orderRecipient"].ToString().Trim() != "")
                orderRecipient = HttpContext.Current.Request.QueryString["orderRecipient"].ToString().Trim();

            // productIdManual, like orderIdManual, stays text.
            string productIdManual = null;
            if (HttpContext.Current.Request.QueryString["productIdManual"] != null && HttpContext.Current.Request.QueryString["productIdManual"].ToString().Trim() != "")
                productIdManual = HttpContext.Current.Request.QueryString["productIdManual"].ToString().Trim();

            // deliveryDate keeps its time part, unlike the order-placed range below, which is cut
            // to whole days.
            DateTime? deliveryDate = null;
            DateTime deliveryDateParamDate;
            if (HttpContext.Current.Request.QueryString["deliveryDate"] != null && DateTime.TryParse(HttpContext.Current.Request.QueryString["deliveryDate"].ToString(), out deliveryDateParamDate) == true)
                deliveryDate = deliveryDateParamDate;

            // paymentTypeID is passed just before the unauthorised flag.
            int? paymentTypeID = null;
            int paymentTypeParamInt;
            if (HttpContext.Current.Request.QueryString["paymentTypeID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["paymentTypeID"].ToString(), out paymentTypeParamInt) == true)
                paymentTypeID = paymentTypeParamInt;

            // The productionLineID parameter is stored as subproductionLine and passed right after
            // the item-state criteria argument.
            int? subproductionLine = null;
            int subproductionLineParamInt;
            if (HttpContext.Current.Request.QueryString["productionLineID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["productionLineID"].ToString(), out subproductionLineParamInt) == true)
                subproductionLine = subproductionLineParamInt;

            // Only the date part is kept, so a value sent with a time of 14:30 still starts the
            // range at midnight of that day.
            DateTime? orderPlacedFromDate = null;
            DateTime orderPlacedFromDateParamDate;
            if (HttpContext.Current.Request.QueryString["orderPlacedFromDate"] != null && DateTime.TryParse(HttpContext.Current.Request.QueryString["orderPlacedFromDate"].ToString(), out orderPlacedFromDateParamDate) == true)
                orderPlacedFromDate = orderPlacedFromDateParamDate.Date; //"2016-06-20"

            // Moving to the next midnight and stepping back one second gives an upper bound that
            // covers the whole named day. Any time part in the input is dropped first, so 14:30
            // and 00:00 give the same bound. A date on the last day DateTime can hold makes
            // AddDays(1) throw ArgumentOutOfRangeException, and nothing here catches it.
            DateTime? orderPlacedToDate = null;
            DateTime orderPlacedToDateParamDate;
            if (HttpContext.Current.Request.QueryString["orderPlacedToDate"] != null && DateTime.TryParse(HttpContext.Current.Request.QueryString["orderPlacedToDate"].ToString(), out orderPlacedToDateParamDate) == true)
                orderPlacedToDate = orderPlacedToDateParamDate.Date.AddDays(1).AddSeconds(-1); //"2016-06-20 23:59:59"

            // documentNumber is trimmed text, passed just before the three fixed false flags.
            string documentNumber = null;
            if (HttpContext.Current.Request.QueryString["documentNumber"] != null && HttpContext.Current.Request.QueryString["documentNumber"].ToString().Trim() != "")
                documentNumber = HttpContext.Current.Request.QueryString["documentNumber"].ToString().Trim();

            // userSupplierID and userUndersupplierID are separate from supplierID and
            // undersupplierID. They are passed as a pair, followed by subsupplierUser and
            // distributorUserID.
            int? userSupplierID = null;
            int userSupplierParamInt;
            if (HttpContext.Current.Request.QueryString["userSupplierID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["userSupplierID"].ToString(), out userSupplierParamInt) == true)
                userSupplierID = userSupplierParamInt;

            int? userUndersupplierID = null;
            int userUndersupplierParamInt;
            if (HttpContext.Current.Request.QueryString["userUndersupplierID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["userUndersupplierID"].ToString(), out userUndersupplierParamInt) == true)
                userUndersupplierID = userUndersupplierParamInt;

            // distributorUserID is the last of the numeric user filters before the text filters.
            int? distributorUserID = null;
            int distributorUserParamInt;
            if (HttpContext.Current.Request.QueryString["distributorUserID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["distributorUserID"].ToString(), out distributorUserParamInt) == true)
                distributorUserID = distributorUserParamInt;

            // productName is matched as trimmed text; no case change is applied here.
            string productName = null;
            if (HttpContext.Current.Request.QueryString["productName"] != null && HttpContext.Current.Request.QueryString["productName"].ToString().Trim() != "")
                productName = HttpContext.Current.Request.QueryString["productName"].ToString().Trim();

            // The trackingNumber parameter is stored as trackingNumberRecipientCode and carrier as
            // carrierRecipientCode. The variable names differ from the query keys.
            string trackingNumberRecipientCode = null;
            if (HttpContext.Current.Request.QueryString["trackingNumber"] != null && HttpContext.Current.Request.QueryString["trackingNumber"].ToString().Trim() != "")
                trackingNumberRecipientCode = HttpContext.Current.Request.QueryString["trackingNumber"].ToString().Trim();

            string carrierRecipientCode = null;
            if (HttpContext.Current.Request.QueryString["carrier"] != null && HttpContext.Current.Request.QueryString["carrier"].ToString().Trim() != "")
                carrierRecipientCode = HttpContext.Current.Request.QueryString["carrier"].ToString().Trim();

            // LoggedInCustomerID is parsed as an integer into includChildShopOrders. In this
            // handler that is a nullable int passed just before the two country codes. In the POST
            // handler the same name is a bool read from a different parameter.
            int? includChildShopOrders = null;
            int includChildShopOrdersInt;
            if (HttpContext.Current.Request.QueryString["LoggedInCustomerID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["LoggedInCustomerID"].ToString(), out includChildShopOrdersInt) == true)
                includChildShopOrders = includChildShopOrdersInt;

            // Country codes are only trimmed. Their letter case is passed through as sent.
            string invoiceCountryCode = null;
            if (HttpContext.Current.Request.QueryString["invoiceCountryCode"] != null && HttpContext.Current.Request.QueryString["invoiceCountryCode"].ToString().Trim() != "")
                invoiceCountryCode = HttpContext.Current.Request.QueryString["invoiceCountryCode"].ToString().Trim();

            // deliveryCountryCode is the last filter; after it getOrders receives one more fixed
            // false.
            string deliveryCountryCode = null;
            if (HttpContext.Current.Request.QueryString["deliveryCountryCode"] != null && HttpContext.Current.Request.QueryString["deliveryCountryCode"].ToString().Trim() != "")
                deliveryCountryCode = HttpContext.Current.Request.QueryString["deliveryCountryCode"].ToString().Trim();

            //Work with sp
            List<Order> ret = new Orders().getOrders(language, 
                response.PageSize, response.PageIndex, supplierId, customerId, userId, 
                orderItemStateID, orderItemStateOptionID, orderItemStateOptionMessage, 
                orderItemStateOptionDate, ongoing, history, sampleOrder, suborders, 
                orderIdManual, unfinishedOrders, finishedOrders, userName, orderRecipient, 
                productIdManual, deliveryDate, paymentTypeID, unauthorised, (List<OrderItemStatesSearchCriteria>)null, 
                subproductionLine, onlyInternalStockOrders, orderPlacedFromDate, 
                orderPlacedToDate, onlySampleOrders, deleted, express, noTransport, 
                documentNumber, false, false, false, userSupplierID, userUndersupplierID, 
                subsupplierUser, distributorUserID, productName, trackingNumberRecipientCode, carrierRecipientCode, includChildShopOrders, 
                invoiceCountryCode, deliveryCountryCode, false);
            // getOrders takes about fifty arguments by position, so their order must match its
            // parameter list exactly. Swapping two values of the same type, such as two nullable
            // ints, still compiles but filters on the wrong field. An empty result gives a total
            // of zero and an empty collection.
            if (ret.Count == 0)
            {
                // The total is set to zero explicitly because no row exists to read a count from.
                response.TotalItemsCount = 0;
                response.ItemsCollection = ret;
            }
            else
            {
                // The total across all pages is read from the first returned row only, and a null
                // there becomes 0. For example, a page of 20 rows whose first row carries 135
                // reports 135 total items, not 20.
                response.TotalItemsCount = ret[0].TotalItemsCount == null ? 0 : ret[0].TotalItemsCount.Value;
                // ItemsCollection gets the same list instance that getOrders returned; it is not
                // copied.
                response.ItemsCollection = ret;
            }

            // The object from ApplyPaging is returned, now holding this page's rows and the
            // overall count.
            return response;
        }

        /// <summary>
        /// Handles POST api/{language_id}/orderprocess. The statesCriteria list from the request
        /// body goes where the GET handler passes null, and every other filter still comes from the
        /// query string. Compared with the GET call, the onlySampleOrders position is fixed to
        /// false. The two flags after documentNumber come from onlyInternalOrders and
        /// includChildShopOrders, and the third flag is true.
        /// </summary>
        [HttpPost]
        [Route("api/{language_id}/orderprocess")]
        public BasePagingClass<Order> GetOrdersForOrderProcess(List<OrderItemStatesSearchCriteria> statesCriteria)
        {
            // The same name as in the GET handler is passed to ApplyPaging.
            string functionName = "Orders";
            // Paging is set up before the customer check, so even the early return carries the
            // values from ApplyPaging.
            BasePagingClass<Order> response = ApplyPaging(functionName);

            // customerID must be present. Without it the handler returns an empty page and does
            // not query. Only presence is checked: a value that fails to parse further down leaves
            // customerId null, and the query still runs.
            if (HttpContext.Current.Request.QueryString["customerID"] == null)
            {//This parameter must exist
                // The early return sets the same two fields as the normal path, so callers see one
                // response shape either way.
                response.TotalItemsCount = 0;
                // A new empty list is used here because there is no query result to reuse.
                response.ItemsCollection = new List<Order>();
                return response;
            }

            // The language route segment is read only after the customer check, so it is skipped
            // on the early return.
            string language = RequestContext.RouteData.Values["language_id"] as string;
            // These flags use the same rule as the GET handler: true only for a present value
            // equal to "true" ignoring case.
            bool ongoing = HttpContext.Current.Request.QueryString["ongoing"] != null && HttpContext.Current.Request.QueryString["ongoing"].ToString().ToLower() == "true" ? true : false;
            bool history = HttpContext.Current.Request.QueryString["history"] != null && HttpContext.Current.Request.QueryString["history"].ToString().ToLower() == "true" ? true : false;

            bool sampleOrder = HttpContext.Current.Request.QueryString["sampleorder"] != null && HttpContext.Current.Request.QueryString["sampleOrder"].ToString().ToLower() == "true" ? true : false;
            bool unfinishedOrders = HttpContext.Current.Request.QueryString["unfinishedOrders"] != null && HttpContext.Current.Request.QueryString["unfinishedOrders"].ToString().ToLower() == "true" ? true : false;
            bool finishedOrders = HttpContext.Current.Request.QueryString["finishedOrders"] != null && HttpContext.Current.Request.QueryString["finishedOrders"].ToString().ToLower() == "true" ? true : false;
            bool onlyInternalStockOrders = HttpContext.Current.Request.QueryString["onlyInternalStockOrders"] != null && HttpContext.Current.Request.QueryString["onlyInternalStockOrders"].ToString().ToLower() == "true" ? true : false;
            bool unauthorised = HttpContext.Current.Request.QueryString["onlyUnauthorisedOrders"] != null && HttpContext.Current.Request.QueryString["onlyUnauthorisedOrders"].ToString().ToLower() == "true" ? true : false;
            bool deleted = HttpContext.Current.Request.QueryString["onlyDeletedOrders"] != null && HttpContext.Current.Request.QueryString["onlyDeletedOrders"].ToString().ToLower() == "true" ? true : false;
            bool express = HttpContext.Current.Request.QueryString["onlyExpressOrders"] != null && HttpContext.Current.Request.QueryString["onlyExpressOrders"].ToString().ToLower() == "true" ? true : false;
            bool noTransport = HttpContext.Current.Request.QueryString["onlyOrdersWithoutTransportation"] != null && HttpContext.Current.Request.QueryString["onlyOrdersWithoutTransportation"].ToString().ToLower() == "true" ? true : false;
            // onlyInternalOrders exists only in this handler and fills the first position after
            // documentNumber.
            bool onlyInternalOrders = HttpContext.Current.Request.QueryString["onlyInternalOrders"] != null && HttpContext.Current.Request.QueryString["onlyInternalOrders"].ToString().ToLower() == "true" ? true : false;
            // Here includChildShopOrders is a bool from its own query parameter and fills the
            // second position after documentNumber. The LoggedInCustomerID integer is parsed
            // separately further down.
            bool includChildShopOrders = HttpContext.Current.Request.QueryString["includChildShopOrders"] != null && HttpContext.Current.Request.QueryString["includChildShopOrders"].ToString().ToLower() == "true" ? true : false;

            // The supplier filters follow the GET handler's rule: null unless present and accepted
            // by int.TryParse.
            int? supplierId = null;
            int supplierParamInt;
            if (HttpContext.Current.Request.QueryString["supplierID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["supplierID"].ToString(), out supplierParamInt) == true)
                supplierId = supplierParamInt;
            //Order subsupplierUser paramerter must set underSupplier id, because it is filter for child Shops 
            int? subsupplierUser = null;
            // Unlike the GET handler, undersupplierID gets its own out variable instead of reusing
            // supplierParamInt.
            int subsupplierUserInt;
            if (HttpContext.Current.Request.QueryString["undersupplierID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["undersupplierID"].ToString(), out subsupplierUserInt) == true)
                subsupplierUser = subsupplierUserInt;


            int? customerId = null;
            int customerParamInt;
            // customerID is known to be present here, but int.TryParse can still reject it, in
            // which case customerId stays null.
            if (HttpContext.Current.Request.QueryString["customerID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out customerParamInt) == true)
                customerId = customerParamInt;

            int? userId = null;
            int customerUserParamInt;
            if (HttpContext.Current.Request.QueryString["userID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["userID"].ToString(), out customerUserParamInt) == true)
                userId = customerUserParamInt;

            int? orderItemStateID = null;
            int orderItemStateParamInt;
            if (HttpContext.Current.Request.QueryString["orderItemStateID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["orderItemStateID"].ToString(), out orderItemStateParamInt) == true)
                orderItemStateID = orderItemStateParamInt;

            int? orderItemStateOptionID = null;
            int orderItemStateOptionParamInt;
            if (HttpContext.Current.Request.QueryString["orderItemStateOptionID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["orderItemStateOptionID"].ToString(), out orderItemStateOptionParamInt) == true)
                orderItemStateOptionID = orderItemStateOptionParamInt;

            // Text filters here are also trimmed, and blank values become null.
            string orderItemStateOptionMessage = null;
            if (HttpContext.Current.Request.QueryString["orderItemStateOptionMessage"] != null && HttpContext.Current.Request.QueryString["orderItemStateOptionMessage"].ToString().Trim() != "")
                orderItemStateOptionMessage = HttpContext.Current.Request.QueryString["orderItemStateOptionMessage"].ToString().Trim();

            DateTime? orderItemStateOptionDate = null;
            DateTime orderItemStateOptionDateParamDate;
            // Date filters use the current culture through DateTime.TryParse and keep any time
            // part; only the order-placed range is cut to whole days.
            if (HttpContext.Current.Request.QueryString["orderItemStateOptionDate"] != null && DateTime.TryParse(HttpContext.Current.Request.QueryString["orderItemStateOptionDate"].ToString(), out orderItemStateOptionDateParamDate) == true)
                orderItemStateOptionDate = orderItemStateOptionDateParamDate;

            string orderIdManual = null;
            if (HttpContext.Current.Request.QueryString["orderIdManual"] != null && HttpContext.Current.Request.QueryString["orderIdManual"].ToString().Trim() != "")
                orderIdManual = HttpContext.Current.Request.QueryString["orderIdManual"].ToString().Trim();

            bool suborders = HttpContext.Current.Request.QueryString["suborders"] != null && HttpContext.Current.Request.QueryString["suborders"].ToString().ToLower() == "true" ? true : false;

            string userName = null;
            if (HttpContext.Current.Request.QueryString["userName"] != null && HttpContext.Current.Request.QueryString["userName"].ToString().Trim() != "")
                userName = HttpContext.Current.Request.QueryString["userName"].ToString().Trim();

            string orderRecipient = null;
            if (HttpContext.Current.Request.QueryString["orderRecipient"] != null && HttpContext.Current.Request.QueryString["orderRecipient"].ToString().Trim() != "")
                orderRecipient = HttpContext.Current.Request.QueryString["orderRecipient"].ToString().Trim();

            string productIdManual = null;
            if (HttpContext.Current.Request.QueryString["productIdManual"] != null && HttpContext.Current.Request.QueryString["productIdManual"].ToString().Trim() != "")
                productIdManual = HttpContext.Current.Request.QueryString["productIdManual"].ToString().Trim();

            DateTime? deliveryDate = null;
            DateTime deliveryDateParamDate;
            if (HttpContext.Current.Request.QueryString["deliveryDate"] != null && DateTime.TryParse(HttpContext.Current.Request.QueryString["deliveryDate"].ToString(), out deliveryDateParamDate) == true)
                deliveryDate = deliveryDateParamDate;

            int? paymentTypeID = null;
            int paymentTypeParamInt;
            if (HttpContext.Current.Request.QueryString["paymentTypeID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["paymentTypeID"].ToString(), out paymentTypeParamInt) == true)
                paymentTypeID = paymentTypeParamInt;

            // productionLineID again goes into subproductionLine, which follows statesCriteria in
            // the call.
            int? subproductionLine = null;
            int subproductionLineParamInt;
            if (HttpContext.Current.Request.QueryString["productionLineID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["productionLineID"].ToString(), out subproductionLineParamInt) == true)
                subproductionLine = subproductionLineParamInt;

            DateTime? orderPlacedFromDate = null;
            DateTime orderPlacedFromDateParamDate;
            // The start of the range is cut to midnight, just as in the GET handler.
            if (HttpContext.Current.Request.QueryString["orderPlacedFromDate"] != null && DateTime.TryParse(HttpContext.Current.Request.QueryString["orderPlacedFromDate"].ToString(), out orderPlacedFromDateParamDate) == true)
                orderPlacedFromDate = orderPlacedFromDateParamDate.Date; //"2016-06-20"

            DateTime? orderPlacedToDate = null;
            DateTime orderPlacedToDateParamDate;
            // The end bound is cut to 23:59:59 of the named day, with the same AddDays overflow
            // case as in the GET handler.
            if (HttpContext.Current.Request.QueryString["orderPlacedToDate"] != null && DateTime.TryParse(HttpContext.Current.Request.QueryString["orderPlacedToDate"].ToString(), out orderPlacedToDateParamDate) == true)
                orderPlacedToDate = orderPlacedToDateParamDate.Date.AddDays(1).AddSeconds(-1); //"2016-06-20 23:59:59"

            string documentNumber = null;
            if (HttpContext.Current.Request.QueryString["documentNumber"] != null && HttpContext.Current.Request.QueryString["documentNumber"].ToString().Trim() != "")
                documentNumber = HttpContext.Current.Request.QueryString["documentNumber"].ToString().Trim();

            // The user-scoped supplier, undersupplier and distributor IDs are parsed just as in
            // the GET handler.
            int? userSupplierID = null;
            int userSupplierParamInt;
            if (HttpContext.Current.Request.QueryString["userSupplierID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["userSupplierID"].ToString(), out userSupplierParamInt) == true)
                userSupplierID = userSupplierParamInt;

            int? userUndersupplierID = null;
            int userUndersupplierParamInt;
            if (HttpContext.Current.Request.QueryString["userUndersupplierID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["userUndersupplierID"].ToString(), out userUndersupplierParamInt) == true)
                userUndersupplierID = userUndersupplierParamInt;

            int? distributorUserID = null;
            int distributorUserParamInt;
            if (HttpContext.Current.Request.QueryString["distributorUserID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["distributorUserID"].ToString(), out distributorUserParamInt) == true)
                distributorUserID = distributorUserParamInt;

            string productName = null;
            if (HttpContext.Current.Request.QueryString["productName"] != null && HttpContext.Current.Request.QueryString["productName"].ToString().Trim() != "")
                productName = HttpContext.Current.Request.QueryString["productName"].ToString().Trim();

            // The tracking number and carrier values are stored under recipient-code names but
            // read from the trackingNumber and carrier keys.
            string trackingNumberRecipientCode = null;
            if (HttpContext.Current.Request.QueryString["trackingNumber"] != null && HttpContext.Current.Request.QueryString["trackingNumber"].ToString().Trim() != "")
                trackingNumberRecipientCode = HttpContext.Current.Request.QueryString["trackingNumber"].ToString().Trim();

            string carrierRecipientCode = null;
            if (HttpContext.Current.Request.QueryString["carrier"] != null && HttpContext.Current.Request.QueryString["carrier"].ToString().Trim() != "")
                carrierRecipientCode = HttpContext.Current.Request.QueryString["carrier"].ToString().Trim();

            // LoggedInCustomerID goes into includeChildShopOrdersInt, the nullable int passed just
            // before the country codes. That is the slot the GET handler fills with its own
            // includChildShopOrders.
            int? includeChildShopOrdersInt = null;
            int includeChildShopOrdersParamInt;
            if (HttpContext.Current.Request.QueryString["LoggedInCustomerID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["LoggedInCustomerID"].ToString(), out includeChildShopOrdersParamInt) == true)
                includeChildShopOrdersInt = includeChildShopOrdersParamInt;

            string invoiceCountryCode = null;
            if (HttpContext.Current.Request.QueryString["invoiceCountryCode"] != null && HttpContext.Current.Request.QueryString["invoiceCountryCode"].ToString().Trim() != "")
                invoiceCountryCode = HttpContext.Current.Request.QueryString["invoiceCountryCode"].ToString().Trim();

            // deliveryCountryCode is the last filter; getOrders then receives a fixed false, as in
            // the GET handler.
            string deliveryCountryCode = null;
            if (HttpContext.Current.Request.QueryString["deliveryCountryCode"] != null && HttpContext.Current.Request.QueryString["deliveryCountryCode"].ToString().Trim() != "")
                deliveryCountryCode = HttpContext.Current.Request.QueryString["deliveryCountryCode"].ToString().Trim();

        //Work with sp
            List<Order> ret = new Orders().getOrders(language, 
                response.PageSize, response.PageIndex, supplierId, customerId, userId, 
                orderItemStateID, orderItemStateOptionID, orderItemStateOptionMessage, 
                orderItemStateOptionDate, ongoing, history, sampleOrder, suborders, 
                orderIdManual, unfinishedOrders, finishedOrders, userName, orderRecipient, 
                productIdManual, deliveryDate, paymentTypeID, unauthorised, statesCriteria, 
                subproductionLine, onlyInternalStockOrders, orderPlacedFromDate, orderPlacedToDate, 
                false, deleted, express, noTransport, documentNumber, 
                onlyInternalOrders, includChildShopOrders, true, 
                userSupplierID, userUndersupplierID, subsupplierUser, distributorUserID, 
                productName, trackingNumberRecipientCode, carrierRecipientCode, includeChildShopOrdersInt, invoiceCountryCode, deliveryCountryCode, false);
            
            // An empty result gives a zero total together with the empty list that getOrders
            // returned.
            if (ret.Count == 0)
            {
                response.TotalItemsCount = 0;
                response.ItemsCollection = ret;
            }
            else
            {
                // As in the GET handler, the overall count comes from the first row only, with
                // null read as 0.
                response.TotalItemsCount = ret[0].TotalItemsCount == null ? 0 : ret[0].TotalItemsCount.Value;
                response.ItemsCollection = ret;
            }
            // On the normal path, the same response object from ApplyPaging is returned, now
            // filled with this page of rows.
            return response;
        }
    }
}
