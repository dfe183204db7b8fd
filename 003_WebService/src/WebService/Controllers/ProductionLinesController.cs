/*
 * Serves the HTTP endpoints for reading and changing production lines, and for their locked
 * variants, status flags, notes and delivery notification messages. Each action reads route values
 * and query-string values itself, then creates a new ProductionLines data-layer object for every
 * call, so no state is shared between requests. The update endpoint runs a fixed sequence: role
 * check, validation, a merge check and a snapshot taken before the write, the write itself, price
 * notifications, recalculation of arrival dates and delay emails. Most errors come back as message
 * strings or 404/400 responses, not as exceptions from the data layer.
 */
using DataLayer;
using Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net;
using System.Web.Http;
using WebService.Utils;
using System.Web;
using System.Threading.Tasks;
using System.Configuration;
using ExcelDataReader;
using Newtonsoft.Json.Linq;

namespace WebService.Controllers
{
    /// <summary>
    /// Extends BaseController&lt;ProductionLine&gt;, which supplies ApplyPaging. Every action
    /// builds its own data-layer instances, so none of its methods depends on earlier calls.
    /// </summary>
    public class ProductionLinesController : BaseController<ProductionLine>
    {
        //GET /api/productionlines/admin?customerID=17
        [HttpGet()]
        [Route("api/{language_id}/productionlines/admin")]
        public BasePagingClass<ProductionLine> GetAdminProductionLines()
        {
            // Each boolean filter is true only when its query value, lower-cased, equals "true". A
            // missing value, "1" or "yes" all give false.
            bool inactive = (HttpContext.Current.Request.QueryString["inactive"] != null && HttpContext.Current.Request.QueryString["inactive"].ToString().ToLower() == "true") ? true : false;
            bool deletedProducts = (HttpContext.Current.Request.QueryString["deletedProducts"] != null && HttpContext.Current.Request.QueryString["deletedProducts"].ToString().ToLower() == "true") ? true : false;
            bool deletedProductionLines = (HttpContext.Current.Request.QueryString["deletedProductionLines"] != null && HttpContext.Current.Request.QueryString["deletedProductionLines"].ToString().ToLower() == "true") ? true : false;
            bool sortByPrice = (HttpContext.Current.Request.QueryString["sortByPrice"] != null && HttpContext.Current.Request.QueryString["sortByPrice"].ToString().ToLower() == "true") ? true : false;
            // Numeric filters stay null when the key is missing or TryParse fails, so
            // productID=abc becomes null and the filter is silently dropped rather than rejected.
            int? productID = null;
            int parsedProductID;
            if (HttpContext.Current.Request.QueryString["productID"] != null && Int32.TryParse(HttpContext.Current.Request.QueryString["productID"].ToString(), out parsedProductID))
            {
                productID = parsedProductID;
            }
            int? currencyID = null;
            int parsedCurrencyID;
            if (HttpContext.Current.Request.QueryString["currencyID"] != null && Int32.TryParse(HttpContext.Current.Request.QueryString["currencyID"].ToString(), out parsedCurrencyID))
            {
                currencyID = parsedCurrencyID;
            }
            int? customerID = null;
            int parsedCustomerID;
            if (HttpContext.Current.Request.QueryString["customerID"] != null && Int32.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out parsedCustomerID))
            {
                customerID = parsedCustomerID;
            }

            // ApplyPaging supplies the PageSize and PageIndex passed to the data layer on the next
            // line. The same object is filled and returned as the response.
            BasePagingClass<ProductionLine> pagingResponse = ApplyPaging("ProductionLine");
            List<ProductionLine> productionLines = new ProductionLines().getProductionLinesAdmin(pagingResponse.PageSize, pagingResponse.PageIndex, productID, inactive, deletedProducts, deletedProductionLines, currencyID, customerID, sortByPrice);
            // Unlike GetProductionLines, an empty result here is not an error: the caller gets a
            // page with zero items and a total of 0.
            if (productionLines.Count == 0)
            {
                pagingResponse.TotalItemsCount = 0;
                pagingResponse.ItemsCollection = productionLines;
                return pagingResponse;
            }
            else
            {
                // The overall count is read from the first returned row's TotalItemsCount, not
                // from productionLines.Count, so the page can report more items than it holds. A
                // null count is reported as 0.
                pagingResponse.TotalItemsCount = productionLines[0].TotalItemsCount == null ? 0 : productionLines[0].TotalItemsCount;
                pagingResponse.ItemsCollection = productionLines;
                return pagingResponse;
            }
        }

        //GET /api/productionlines
        public List<ProductionLine> GetProductionLines()
        {
            // The route value is read with "as string", so a missing language_id gives null
            // instead of an exception, and null is passed on as the language code.
            string languageCode = RequestContext.RouteData.Values["language_id"] as string;
            bool inactive = (HttpContext.Current.Request.QueryString["inactive"] != null && HttpContext.Current.Request.QueryString["inactive"].ToString().ToLower() == "true") ? true : false;
            bool deletedProducts = (HttpContext.Current.Request.QueryString["deletedProducts"] != null && HttpContext.Current.Request.QueryString["deletedProducts"].ToString().ToLower() == "true") ? true : false;
            bool deletedProductionLines = (HttpContext.Current.Request.QueryString["deletedProductionLines"] != null && HttpContext.Current.Request.QueryString["deletedProductionLines"].ToString().ToLower() == "true") ? true : false;
            bool sortByPrice = (HttpContext.Current.Request.QueryString["sortByPrice"] != null && HttpContext.Current.Request.QueryString["sortByPrice"].ToString().ToLower() == "true") ? true : false;
            int? productID = null;
            int parsedProductID;
            if (HttpContext.Current.Request.QueryString["productID"] != null && Int32.TryParse(HttpContext.Current.Request.QueryString["productID"].ToString(), out parsedProductID))
            {
                productID = parsedProductID;
            }
            int? currencyID = null;
            int parsedCurrencyID;
            if (HttpContext.Current.Request.QueryString["currencyID"] != null && Int32.TryParse(HttpContext.Current.Request.QueryString["currencyID"].ToString(), out parsedCurrencyID))
            {
                currencyID = parsedCurrencyID;
            }
            int? customerID = null;
            int parsedCustomerID;
            if (HttpContext.Current.Request.QueryString["customerID"] != null && Int32.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out parsedCustomerID))
            {
                customerID = parsedCustomerID;
            }
            // userID is read only by this endpoint. The admin endpoint has no user filter.
            int? userID = null;
            int parsedUserID;
            if (HttpContext.Current.Request.QueryString["userID"] != null && Int32.TryParse(HttpContext.Current.Request.QueryString["userID"].ToString(), out parsedUserID))
            {
                userID = parsedUserID;
            }

            // Unlike the admin endpoint, this query has no paging; the data layer returns every
            // matching line for the language.
            List<ProductionLine> productionLines = new ProductionLines().getProductionLines(languageCode, productID, inactive, deletedProducts, deletedProductionLines, currencyID, customerID, sortByPrice, null, true, userID);

            // An empty list becomes an HTTP 404 with a fixed message, so clients never receive an
            // empty array from this endpoint.
            if (productionLines.Count == 0)
            {
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "No production lines found."));
            }
            else{
                return productionLines;
            }
        }

        //GET /api/productionlines/{id}
        [HttpGet()]
        [Route("api/{language_id}/productionlines/{id}")]
        public ProductionLine GetProductionLine(int id)
        {
            string languageCode = RequestContext.RouteData.Values["language_id"] as string;
            int? currencyID = null;
            int parsedCurrencyID;
            if (HttpContext.Current.Request.QueryString["currencyID"] != null && Int32.TryParse(HttpContext.Current.Request.QueryString["currencyID"].ToString(), out parsedCurrencyID))
            {
                currencyID = parsedCurrencyID;
            }
            int? customerID = null;
            int parsedCustomerID;
            if (HttpContext.Current.Request.QueryString["customerID"] != null && Int32.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out parsedCustomerID))
            {
                customerID = parsedCustomerID;
            }

            // Only currencyID and customerID come from the query string; the four trailing flags
            // are always true for this endpoint.
            ProductionLine pl = new ProductionLines().getProductionLine(languageCode, id, currencyID, customerID, true, true, true, true);
            // A missing line is written to the error log before the 404 is thrown, so lookups that
            // miss leave a trace in the log.
            if (pl == null)
            {
                CommonUtils.Log4NetWriteErrorLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path, HttpContext.Current.Request.Url.ToString(), "Production line not found.", HttpStatusCode.NotFound);
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Production line not found."));
            }
            else
            {
                return pl;
            }
        }

        //POST /api/productionlines/{productionline_id}
        [HttpPost()]
        [Route("api/{language_id}/productionlines/{productionline_id}")]
        public string UpdateProductionLine(int productionline_id, ProductionLineUpdate ProductionLine)
        {
            // Created at the start but used only in the email step near the end. It is the same
            // instance for every email sent in this request.
            AutoGeneratedEmailsController emailService = new AutoGeneratedEmailsController();
            // The empty instance is replaced by the data-layer snapshot a few steps later. It
            // matters only because the merge-email loop reads its UpdatedProductionLines.
            GetDeliveryDateUpdatedProductionLine beforeProductionLineUpdate = new GetDeliveryDateUpdatedProductionLine();
            DateTime? previousDeliveryDate = null;
            string roleCode = null;
            // roleCode is taken from the query string as given; it is trimmed and lower-cased only
            // when compared.
            if (HttpContext.Current.Request.QueryString["roleCode"] != null)
            {
                roleCode = HttpContext.Current.Request.QueryString["roleCode"].ToString();
            }
            int? customerID = null;
            int parsedCustomerID;
            if (HttpContext.Current.Request.QueryString["customerID"] != null && Int32.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out parsedCustomerID))
            {
                customerID = parsedCustomerID;
            }

            // A missing role code, or any role other than the two admin codes, is refused. The
            // refusal is returned as plain text, so the HTTP status stays 200 and callers must
            // inspect the string.
            if (roleCode == null || (roleCode.Trim().ToLower() != "webshop_admin" && roleCode.Trim().ToLower() != "evrafen_superadmin")) {
                CommonUtils.Log4NetWriteRequestLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path, HttpContext.Current.Request.Url.ToString(), "Access denied. User not allowed to update production line.", log4net.Core.Level.Warn);
                return "Access denied. User not allowed to update production line.";
            }
            else if (roleCode.Trim().ToLower() == "webshop_admin" && customerID == null)
            {
                CommonUtils.Log4NetWriteRequestLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path, HttpContext.Current.Request.Url.ToString(), "customerID parameter is required for web shop admin.", log4net.Core.Level.Warn);
                return "customerID parameter is required for web shop admin.";
            }

            System.Web.Http.ModelBinding.ModelStateDictionary ms;
            // For the super admin role the validator adds no errors, so that role always passes
            // this step.
            if (!isProductionLineUpdateValid(ProductionLine, productionline_id, out ms, roleCode, customerID))
            {
                // ModelState errors are flattened into one string. It is logged as a warning and
                // returned instead of a 400 response.
                string ErrorMessages = "";
                foreach (var value in ms.Values)
                {
                    foreach (var errorMessageObject in value.Errors)
                    {
                        ErrorMessages += ErrorMessages != "" ? " " : errorMessageObject.ErrorMessage + ".";
                    }
                }

                CommonUtils.Log4NetWriteRequestLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path, HttpContext.Current.Request.Url.ToString(), ErrorMessages, log4net.Core.Level.Warn);
                return ErrorMessages;
            }

            string result = string.Empty;
            // The merge check runs before updateProductionLine, so it sees the line and its order
            // items as they were before the write. A non-null result drives the price
            // notifications below.
            var DeliveryNotificationMessage = new ProductionLines().checkProductionLineMerge(productionline_id, ProductionLine);
            // Snapshot of the affected orders before the update. It supplies the old delivery date
            // and, after a merge, the set of order IDs that may be emailed.
            beforeProductionLineUpdate = new ProductionLines().getUpdatedByProductionLine(productionline_id);
            // The previous date comes from the first snapshot row only. With no rows it is null,
            // so any new non-null DeliveryDate later counts as a change.
            previousDeliveryDate = beforeProductionLineUpdate.UpdatedProductionLines.Select(a => a.DeliveryDate).FirstOrDefault();

            result = new ProductionLines().updateProductionLine(productionline_id, ProductionLine);
            // The data layer signals "nothing changed" with this exact text. Only then is the
            // join-orders flag updated, and on success the text is replaced, so the arrival-date
            // and email steps below are skipped for both outcomes.
            if (result == "No changes were made.")
            {
                var allowJoinStatusUpdated = false;
                allowJoinStatusUpdated = new ProductionLines().UpdateJoinOrdersStatus(productionline_id, ProductionLine);
                if (allowJoinStatusUpdated)
                {
                    result = "Allow more users to join the order status updated";
                }
            }

            // Email trigger when production line is merged
            if (DeliveryNotificationMessage != null)
            {
                // Order item IDs are collected first so that prices can be fetched in one batch
                // call instead of one call per item.
                var orderitemIds = new List<int>();
                if (DeliveryNotificationMessage.UserEmails != null && DeliveryNotificationMessage.UserEmails.Count() > 0)
                {
                    foreach (var oi in DeliveryNotificationMessage.UserEmails)
                    {
                       orderitemIds.Add(oi.OrderItemID);
                    }
                    var prices = new OrderItems().GetOrderItemsProductPrices(orderitemIds);
                    // Each user entry gets its item's current product price, and any customer
                    // entry with the same OrderItemID gets the same value. Items missing from the
                    // price list keep their existing NewPrice.
                    foreach (var oi in DeliveryNotificationMessage.UserEmails)
                    {
                        var price = prices.FirstOrDefault(x => x.OrderItemID == oi.OrderItemID);
                        if (price != null)
                        {
                            oi.NewPrice = price.ProductPrice;
                            if (DeliveryNotificationMessage.CustomerEmails != null)
                            {
                                var cust = DeliveryNotificationMessage.CustomerEmails.FirstOrDefault(x => x.OrderItemID == oi.OrderItemID);
                                if (cust != null)
                                    cust.NewPrice = price.ProductPrice;
                            }
                        }
                    }

                    // The filled notification object is handed to
                    // OrdersController.GetPriceDropStatus. The other arguments are fixed at 0,
                    // null and 0 for this call.
                    new OrdersController().GetPriceDropStatus(0, null, 0, DeliveryNotificationMessage);
                }
            }

            //Update arrival date and Update Future stock delayed mail if Delivery date changed for production line
            if (result != "No changes were made." && result != "Allow more users to join the order status updated" && result != "Production line not found.")
            {
                GetDeliveryDateUpdatedProductionLine afterProductionLineUpdate = new GetDeliveryDateUpdatedProductionLine();
                // Second snapshot, taken after the write and filtered by the requested
                // DeliveryDate. It lists the orders that may get delay emails.
                afterProductionLineUpdate = new ProductionLines().getDeliveryDateUpdatedProductionLine(productionline_id, ProductionLine.DeliveryDate);

                //Update arrival date
                if (afterProductionLineUpdate != null)
                {

                    // Arrival dates are recalculated only when the requested date differs from the
                    // date in the pre-update snapshot. Null against a value counts as different,
                    // because this is a nullable comparison.
                    if (ProductionLine.DeliveryDate != previousDeliveryDate)
                    {
                        // Three customer IDs come from app settings. A missing key makes ToString
                        // throw and non-numeric text makes Convert.ToInt32 throw, so all three
                        // keys must hold integers.
                        int UPS = Convert.ToInt32(ConfigurationManager.AppSettings["UPSCustomerID"].ToString());
                        int GN = Convert.ToInt32(ConfigurationManager.AppSettings["GNCustomerID"].ToString());
                        int BO = Convert.ToInt32(ConfigurationManager.AppSettings["BOCustomerID"].ToString());

                        //Get order/suborder list by productionline Id
                        var OrderAndsuborderList = new Orders().getOrders("en", 10000, 1, default(int?), default(int?), default(int?), default(int?), default(int?), null, default(DateTime?), false, false, false, true, null, false, false, null, null, null, default(DateTime?), null, false, null, productionline_id,
                            false, default(DateTime?), default(DateTime?), false, false, false, false, null, false, false, false, default(int?), default(int?), default(int?), default(int?), null, null, null, default(int?), null, null, true);

                        if (OrderAndsuborderList.Count > 0)
                        {
                            foreach (var item in OrderAndsuborderList)
                            {
                                // Only orders of the three configured customers get new arrival
                                // dates. Orders of other customers are left unchanged.
                                if (item.CustomerID == UPS || item.CustomerID == GN || item.CustomerID == BO)
                                {
                                    // Items are read from the order itself when it has any;
                                    // otherwise they are read from each of its suborders. The two
                                    // branches apply the same table.
                                    if (item.OrderItems != null && item.OrderItems.Count > 0)
                                    {
                                        foreach (var itemss in item.OrderItems)
                                        {
                                            // Days added to the item's own DeliveryDate: Courier
                                            // 15/10/7, Express 10/8/5, Air 20/15/10, Sea or Rail
                                            // 70/60/none. The first value applies to
                                            // non-internal-stock items with a positive custom fee,
                                            // the second to other non-internal items, the third to
                                            // internal stock. Example: Air, delivery 1 March, fee
                                            // 25, not internal gives 21 March.
                                            if (itemss.ShippingMethod == "Courier")
                                            {
                                                if (itemss.OrderitemCustomFee != null && itemss.OrderitemCustomFee > 0 && !itemss.isInternalStockProduct)
                                                {
                                                    itemss.EstimatedArrivalDate = Convert.ToDateTime(itemss.DeliveryDate).AddDays(15);
                                                }
                                                else if (!itemss.isInternalStockProduct)
                                                {
                                                    itemss.EstimatedArrivalDate = Convert.ToDateTime(itemss.DeliveryDate).AddDays(10);
                                                }
                                                else if (itemss.isInternalStockProduct)
                                                {
                                                    itemss.EstimatedArrivalDate = Convert.ToDateTime(itemss.DeliveryDate).AddDays(7);
                                                }
                                            }
                                            else if (itemss.ShippingMethod == "Express")
                                            {
                                                if (itemss.OrderitemCustomFee != null && itemss.OrderitemCustomFee > 0 && !itemss.isInternalStockProduct)
                                                {
                                                    itemss.EstimatedArrivalDate = Convert.ToDateTime(itemss.DeliveryDate).AddDays(10);
                                                }
                                                else if (!itemss.isInternalStockProduct)
                                                {
                                                    itemss.EstimatedArrivalDate = Convert.ToDateTime(itemss.DeliveryDate).AddDays(8);
                                                }
                                                else if (itemss.isInternalStockProduct){
                                                    itemss.EstimatedArrivalDate = Convert.ToDateTime(itemss.DeliveryDate).AddDays(5);
                                                }
                                            }
                                            else if (itemss.ShippingMethod == "Air")
                                            {
                                                if (itemss.OrderitemCustomFee != null && itemss.OrderitemCustomFee > 0 && !itemss.isInternalStockProduct)
                                                {
                                                    itemss.EstimatedArrivalDate = Convert.ToDateTime(itemss.DeliveryDate).AddDays(20);
                                                }
                                                else if (!itemss.isInternalStockProduct)
                                                {
                                                    itemss.EstimatedArrivalDate = Convert.ToDateTime(itemss.DeliveryDate).AddDays(15);
                                                }
                                                else if (itemss.isInternalStockProduct)
                                                {
                                                    itemss.EstimatedArrivalDate = Convert.ToDateTime(itemss.DeliveryDate).AddDays(10);
                                                }
                                            }
                                            else if (itemss.ShippingMethod == "Sea" || itemss.ShippingMethod == "Rail")
                                            {
                                                if (itemss.OrderitemCustomFee != null && itemss.OrderitemCustomFee > 0 && !itemss.isInternalStockProduct)
                                                {
                                                    itemss.EstimatedArrivalDate = Convert.ToDateTime(itemss.DeliveryDate).AddDays(70);
                                                }
                                                else if (!itemss.isInternalStockProduct)
                                                {
                                                    itemss.EstimatedArrivalDate = Convert.ToDateTime(itemss.DeliveryDate).AddDays(60);
                                                }
                                                else if (itemss.isInternalStockProduct)
                                                {
                                                    // For internal stock shipped by sea or rail no
                                                    // estimate is kept; the arrival date is stored as
                                                    // null.
                                                    itemss.EstimatedArrivalDate = null;
                                                }
                                            }
                                            // Runs for every item, including those whose shipping
                                            // method matches none of the branches. Those items
                                            // keep whatever EstimatedArrivalDate they were loaded
                                            // with, and that value is written back.
                                            new OrderItemStates().UpdateOrderItemArrivalDate(itemss.OrderItemID, itemss.EstimatedArrivalDate);
                                        }
                                    }
                                    else
                                    {
                                        // Same day offsets as the order-level branch. A change to
                                        // one table has to be copied to the other, or orders with
                                        // and without suborders will get different dates.
                                        foreach (var suborders in item.Suborders)
                                        {
                                            foreach (var itemss in suborders.OrderItems)
                                            {
                                                if (itemss.ShippingMethod == "Courier")
                                                {
                                                    if (itemss.OrderitemCustomFee != null && itemss.OrderitemCustomFee > 0 && !itemss.isInternalStockProduct)
                                                    {
                                                        itemss.EstimatedArrivalDate = Convert.ToDateTime(itemss.DeliveryDate).AddDays(15);
                                                    }
                                                    else if (!itemss.isInternalStockProduct)
                                                    {
                                                        itemss.EstimatedArrivalDate = Convert.ToDateTime(itemss.DeliveryDate).AddDays(10);
                                                    }
                                                    else if (itemss.isInternalStockProduct)
                                                    {
                                                        itemss.EstimatedArrivalDate = Convert.ToDateTime(itemss.DeliveryDate).AddDays(7);
                                                    }
                                                }
                                                else if (itemss.ShippingMethod == "Express")
                                                {
                                                    if (itemss.OrderitemCustomFee != null && itemss.OrderitemCustomFee > 0 && !itemss.isInternalStockProduct)
                                                    {
                                                        itemss.EstimatedArrivalDate = Convert.ToDateTime(itemss.DeliveryDate).AddDays(10);
                                                    }
                                                    else if (!itemss.isInternalStockProduct)
                                                    {
                                                        itemss.EstimatedArrivalDate = Convert.ToDateTime(itemss.DeliveryDate).AddDays(8);
                                                    }
                                                    else if (itemss.isInternalStockProduct)
                                                    {
                                                        itemss.EstimatedArrivalDate = Convert.ToDateTime(itemss.DeliveryDate).AddDays(5);
                                                    }
                                                }
                                                else if (itemss.ShippingMethod == "Air")
                                                {
                                                    if (itemss.OrderitemCustomFee != null && itemss.OrderitemCustomFee > 0 && !itemss.isInternalStockProduct)
                                                    {
                                                        itemss.EstimatedArrivalDate = Convert.ToDateTime(itemss.DeliveryDate).AddDays(20);
                                                    }
                                                    else if (!itemss.isInternalStockProduct)
                                                    {
                                                        itemss.EstimatedArrivalDate = Convert.ToDateTime(itemss.DeliveryDate).AddDays(15);
                                                    }
                                                    else if (itemss.isInternalStockProduct)
                                                    {
                                                        itemss.EstimatedArrivalDate = Convert.ToDateTime(itemss.DeliveryDate).AddDays(10);
                                                    }
                                                }
                                                else if (itemss.ShippingMethod == "Sea" || itemss.ShippingMethod == "Rail")
                                                {

                                                    if (itemss.OrderitemCustomFee != null && itemss.OrderitemCustomFee > 0 && !itemss.isInternalStockProduct)
                                                    {
                                                        itemss.EstimatedArrivalDate = Convert.ToDateTime(itemss.DeliveryDate).AddDays(70);
                                                    }
                                                    else if (!itemss.isInternalStockProduct)
                                                    {
                                                        itemss.EstimatedArrivalDate = Convert.ToDateTime(itemss.DeliveryDate).AddDays(60);
                                                    }
                                                    else if (itemss.isInternalStockProduct)
                                                    {
                                                        itemss.EstimatedArrivalDate = null;
                                                    }
                                                }
                                                new OrderItemStates().UpdateOrderItemArrivalDate(itemss.OrderItemID, itemss.EstimatedArrivalDate);
                                            }
                                        }
                                    }                                    
                                }
                            }
                        }
                    }

                    //Send Email
                    if (ProductionLine.IsProductionLineEmail == true)
                    {
                        // One set of emails per row of the post-update snapshot, each rendered in
                        // that row's own language.
                        foreach (var itemss in afterProductionLineUpdate.UpdatedProductionLines)
                        {
                            var getSubject = MultiLingualResource.GetText("ET_OrderDelayed", itemss.LanguageCode);
                            // Both merge result texts are matched word for word. After a merge, a
                            // row is emailed only when its Orderid also appears in the pre-update
                            // snapshot, once for each matching row there.
                            if(result == "Production line successfully updated. Another production line for this product which had same delivery date was merged with this production line and deleted." || result == "Production line successfully updated. This production line was merged with another production line for this product which has same delivery date. This production line was deleted.")
                            {
                                foreach (var merge in beforeProductionLineUpdate.UpdatedProductionLines)
                                {
                                    if(merge.Orderid == itemss.Orderid)
                                    { 
                                        // The template is given both the new delivery date and
                                        // previousDeliveryDate, so the mail can show the old and
                                        // the new date.
                                        var body = emailService.FutureStockDelayedMailTemplate(itemss.LanguageCode, null, itemss.CustomerEmail, itemss.CustomerContactNumber, itemss.CustomerImageName
                                       , itemss.DeliveryDate, itemss.PaymentTypeID, itemss.ProductName, itemss.ProductImageName, itemss.ProductDescription, itemss.SupplierID, itemss.ProductIdManual, itemss.OrderIdManual, itemss.CustomerTheme,
                                       itemss.DomainName, itemss.CustomerID, "DeliveryDateChanges", itemss.CustomerWebsite, itemss.DeliveryNotificationMessage, itemss.ChangeDeliveryDateText.Value, previousDeliveryDate);
                                        // Two copies of the body get the {UserName} placeholder
                                        // filled with different names. The original body keeps the
                                        // placeholder and is the version sent to the customer
                                        // sales address.
                                        string UserNameBody = body.Replace("{UserName}", itemss.UserName);
                                        string BuyerNameBody = body.Replace("{UserName}", itemss.BuyerName);
                                        string attachmentName = itemss.OrderIdManual + ".pdf";
                                        Byte[] bytes = null;
                                        string UserEmail = string.Empty;
                                        string DeliveryEmail = string.Empty;
                                        var invoice = new InvoicesController();

                                        // Both addresses come from app settings. The support
                                        // address is the sender; the sales setting is passed as
                                        // the last argument of the sales copy.
                                        string SupportEmail = ConfigurationManager.AppSettings["SupportEmail"].ToString();
                                        string CustomerSalesEmail = ConfigurationManager.AppSettings["SalesQuareliaEmail"].ToString();

                                        // A failed proforma PDF is logged and leaves bytes null,
                                        // which switches the send below to HTML mail without an
                                        // attachment.
                                        try
                                        {
                                            bytes = invoice.GeneratePDFonFly(itemss.Orderid, "PROFORMA_INVOICE", 0, itemss.LanguageCode, false, null, null, null, null, false, null, false);
                                        }
                                        catch (Exception ex)
                                        {
                                            CommonUtils.Log4NetWriteRequestLog("POST", "Error - PDF Generation Failed - Future stock delayed. OrderID: " + itemss.Orderid.ToString() + ". Error: " + ex, "", null, log4net.Core.Level.Error);
                                        }
                                        UserEmail = itemss.UserEmail;
                                        DeliveryEmail = itemss.DeliveryEmail;

                                        try
                                        {

                                            // With a PDF, three mails go out (user, delivery and
                                            // customer sales address). Without one, only two go
                                            // out (user and customer sales), so the delivery
                                            // address gets nothing.
                                            if (bytes != null)
                                            {
                                                // The returned tasks are not awaited, so this catch
                                                // only sees exceptions raised before each call hands
                                                // back its task.
                                                Task DeliverMessage = emailService.SendRawEmailContent(SupportEmail, itemss.UserEmail,
                                               getSubject, BuyerNameBody, attachmentName, bytes, null, null, null);

                                                Task CreateMessage = emailService.SendRawEmailContent(SupportEmail, itemss.DeliveryEmail,
                                                getSubject, UserNameBody, attachmentName, bytes, null, null, null);

                                                Task CreatetoCustSales = emailService.SendRawEmailContent(SupportEmail, itemss.CustomerSalesEmail,
                                               getSubject, body, attachmentName, bytes, null, null, CustomerSalesEmail);
                                            }
                                            else
                                            {
                                                Task DeliverMessage = emailService.SendHtmlEmail(SupportEmail, itemss.UserEmail,
                                              getSubject, BuyerNameBody, null);

                                                Task CreateMessage = emailService.SendHtmlEmail(SupportEmail, itemss.CustomerSalesEmail,
                                                getSubject, body, CustomerSalesEmail);
                                            }
                                        } catch {
                                            CommonUtils.Log4NetWriteRequestLog("POST", "Error sending email - Future stock delayed. OrderID: " +itemss.Orderid.ToString(), "", null, log4net.Core.Level.Error);
                                        }
                                    }

                                }
                            }
                            else
                            {
                                // Without a merge every post-update row is emailed directly, with
                                // no matching against the pre-update snapshot. The steps after
                                // this mirror the merge branch.
                                var body = emailService.FutureStockDelayedMailTemplate(itemss.LanguageCode, null, itemss.CustomerEmail, itemss.CustomerContactNumber, itemss.CustomerImageName
                                   , itemss.DeliveryDate, itemss.PaymentTypeID, itemss.ProductName, itemss.ProductImageName, itemss.ProductDescription, itemss.SupplierID, itemss.ProductIdManual, itemss.OrderIdManual, itemss.CustomerTheme,
                                   itemss.DomainName, itemss.CustomerID, "DeliveryDateChanges", itemss.CustomerWebsite, itemss.DeliveryNotificationMessage, itemss.ChangeDeliveryDateText.Value, previousDeliveryDate);
                                string UserNameBody = body.Replace("{UserName}", itemss.UserName);
                                string BuyerNameBody = body.Replace("{UserName}", itemss.BuyerName);
                                string attachmentName = itemss.OrderIdManual + ".pdf";
                                Byte[] bytes = null;
                                string UserEmail = string.Empty;
                                string DeliveryEmail = string.Empty;
                                var invoice = new InvoicesController();

                                string SupportEmail = ConfigurationManager.AppSettings["SupportEmail"].ToString();
                                string CustomerSalesEmail = ConfigurationManager.AppSettings["SalesQuareliaEmail"].ToString();

                                try
                                {
                                    // PDF failures are logged with the order ID and the exception
                                    // text. The send then falls back to HTML mail.
                                    bytes = invoice.GeneratePDFonFly(itemss.Orderid, "PROFORMA_INVOICE", 0, itemss.LanguageCode, false, null, null, null, null, false, null, false);
                                }
                                catch(Exception ex)
                                {
                                    CommonUtils.Log4NetWriteRequestLog("POST", "Error - PDF Generation Failed - Future stock delayed. OrderID: " + itemss.Orderid.ToString() + ". Error: " + ex, "", null, log4net.Core.Level.Error);
                                }

                                try
                                {
                                    if (bytes != null)
                                    {
                                        Task DeliverMessage = emailService.SendRawEmailContent(SupportEmail, itemss.UserEmail,
                                       getSubject, BuyerNameBody, attachmentName, bytes, null, null, null);

                                        Task CreateMessage = emailService.SendRawEmailContent(SupportEmail, itemss.DeliveryEmail,
                                        getSubject, UserNameBody, attachmentName, bytes, null, null, null);

                                        Task CreatetoCustSales = emailService.SendRawEmailContent(SupportEmail, itemss.CustomerSalesEmail,
                                       getSubject, body, attachmentName, bytes, null, null, CustomerSalesEmail);
                                    }
                                    else
                                    {
                                        Task DeliverMessage = emailService.SendHtmlEmail(SupportEmail, itemss.UserEmail,
                                      getSubject, BuyerNameBody, null);

                                        Task CreateMessage = emailService.SendHtmlEmail(SupportEmail, itemss.CustomerSalesEmail,
                                        getSubject, body, CustomerSalesEmail);
                                    }
                                } catch {
                                    CommonUtils.Log4NetWriteRequestLog("POST", "Error sending email - Future stock delayed. OrderID: " + itemss.Orderid.ToString(), "", null, log4net.Core.Level.Error);
                                }
                            }
                        }
                    }
                }
            }

            // Returns the data layer's message, or the join-status text. This string is the only
            // result the caller gets; arrival-date and email outcomes appear only in the logs.
            return result;
        }

        /// <summary>
        /// Collects problems in a ModelStateDictionary and returns false when any were added. Only
        /// web shop admins are checked. They are refused when the line is missing, or when it holds
        /// orders that were not placed on their own web shop.
        /// </summary>
        private bool isProductionLineUpdateValid(ProductionLineUpdate pl, int productionLineID, out System.Web.Http.ModelBinding.ModelStateDictionary ms, string roleCode, int? customerID)
        {
            bool result = true;
            ms = new System.Web.Http.ModelBinding.ModelStateDictionary();

            if(roleCode.Trim().ToLower() == "webshop_admin")
            {
                // The line is loaded in English only to test that it exists; its contents are not
                // used.
                var productionLine = new ProductionLines().getProductionLine("en", productionLineID, null, null, true, true, true, false);
                if(productionLine != null)
                {
                    // customerID.Value is safe here only because UpdateProductionLine returns
                    // early for a web shop admin without a customerID.
                    if(new ProductionLines().getNumberOfOrdersByProductionLineIDNotOnWebshop(productionLineID, customerID.Value) > 0)
                    {
                        ms.AddModelError("ProductionLine", "Production line contains orders which are not placed on your web shop. You are not allowed to update this production line");
                    }
                }
                else
                {
                    ms.AddModelError("ProductionLine", "Production line not found");
                }
            }

            // A dictionary with any entry means invalid; both error texts use the same
            // "ProductionLine" key.
            if (ms.Count > 0)
                result = false;
            
            return result;
        }

        /// <summary>
        /// Marks production as started or not. Setting the status to true requires a date, while
        /// false is accepted without one.
        /// </summary>
        [HttpPut()]
        [Route("api/{language_id}/productionlines_isproductionstarted/{productionline_id}")]
        public bool UpdateProductionLineIsProductionStarted(int productionline_id, ProductionLineStatus plStatus)
        {
            if (plStatus.Status == true && plStatus.Date == null)
            {
                System.Web.Http.ModelBinding.ModelStateDictionary ms = new System.Web.Http.ModelBinding.ModelStateDictionary();
                ms.AddModelError("plStatus.Date", "The Date property is required.");
                // The ModelState is returned as a 400 body, in the same shape clients get from
                // model-binding errors.
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }

            return new ProductionLines().updateProductionLineIsProductionStarted(productionline_id, plStatus.Status, plStatus.Date, plStatus.Note);
        }

        /// <summary>
        /// Mirrors the started endpoint but sets the completed flag, with the same rule that a true
        /// status needs a date.
        /// </summary>
        [HttpPut()]
        [Route("api/{language_id}/productionlines_isproductioncompleted/{productionline_id}")]
        public bool UpdateProductionLineIsProductionCompleted(int productionline_id, ProductionLineStatus plStatus)
        {
            if (plStatus.Status == true && plStatus.Date == null)
            {
                System.Web.Http.ModelBinding.ModelStateDictionary ms = new System.Web.Http.ModelBinding.ModelStateDictionary();
                ms.AddModelError("plStatus.Date", "The Date property is required.");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }

            return new ProductionLines().updateProductionLineIsProductionCompleted(productionline_id, plStatus.Status, plStatus.Date, plStatus.Note);
        }

        //DELETE /api/productionlines/{id}
        [HttpDelete()]
        [Route("api/{language_id}/productionlines/{id}")]
        public bool DeleteProductionLine(int id)
        {
            // Returns the data layer's boolean as is; a line that is not found is not turned into
            // a 404.
            return new ProductionLines().deleteProductionLine(id);
        }
        
        
        //POST /api/createlockedproductionline
        [HttpPost()]
        [Route("api/{language_id}/createlockedproductionline")]
        public StringResponse CreateLockedProductionLine(ProductionLineCreateLocked request)
        {
           // Exactly one of ProductionDate and DeliveryDate must be set. A production date must be
           // later than today's server-local date, while a delivery date has no date check.
           // Example: on the 10th, ProductionDate 10th is rejected and 11th is accepted.
           string  result = string.Empty;

            if (request.ProductionDate == null && request.DeliveryDate == null)
            {
                result = "Either Production Date or Delivery Date is required.";
            }
            else if (request.ProductionDate != null && request.DeliveryDate != null)
            {
                result = "Either Production Date or Delivery Date can be set. It is not allowed to set both dates.";
            }
            else if (request.ProductionDate != null && request.ProductionDate <= DateTime.Now.Date)
            {
                result = "Production Date is not valid. It must be a date in the future.";
            }
            else
            {
                result = new ProductionLines().createLockedProductionLine(request);
            }

            // The message is wrapped so the response is a JSON object with a Message property
            // rather than a bare string. Validation failures and data-layer results travel the
            // same way.
            StringResponse stringResponse = new StringResponse();
            stringResponse.Message = result;
            return stringResponse;
          
        }

        //DELETE /api/deletelockedproductionlines/{product_id}
        [HttpDelete()]
        [Route("api/{language_id}/deletelockedproductionlines/{product_id}")]
        public bool DeleteLockedProductionLines(int product_id)
        {
            // Deletes by product ID, not by production line ID. The data layer's boolean is
            // returned unchanged.
            return new ProductionLines().deleteLockedProductionLines(product_id);
        }

        //PUT /api/multipleproductionlines_isproductionstarted
        [HttpPut()]
        [Route("api/{language_id}/multipleproductionlines_isproductionstarted")]
        public bool UpdateMultipleProductionLineIsProductionStarted(List<ProductionLineStatusWithOrderitems> productionLineStatuses)
        {
            // Items are validated and updated one at a time. An invalid item throws a 400 after
            // earlier items were already saved, and the returned value is only the last item's
            // result. A null or empty list returns false.
            bool result = false;
            if (productionLineStatuses != null && productionLineStatuses.Count > 0)
            {
                foreach (var plStatus in productionLineStatuses)
                {
                    if (plStatus.Status == true && plStatus.Date == null)
                    {
                        System.Web.Http.ModelBinding.ModelStateDictionary ms = new System.Web.Http.ModelBinding.ModelStateDictionary();
                        ms.AddModelError("plStatus.Date", "The Date property is required.");
                        throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
                    }
                    result = new ProductionLines().updateProductionLineIsProductionStarted(plStatus.ProductionLineID, plStatus.Status, plStatus.Date, plStatus.Note);
                }
            }

            return result;
        }

        [HttpPut()]
        [Route("api/{language_id}/multipleproductionlines_isproductioncompleted")]
        public bool UpdateMultipleProductionLineIsProductionCompleted(List<ProductionLineStatusWithOrderitems> productionLineStatuses)
        {
            // Same order and rules as the started batch: partial updates before a failing item,
            // last result returned, false for a null or empty list.
            bool result = false;
            if (productionLineStatuses != null && productionLineStatuses.Count > 0)
            {
                foreach (var plStatus in productionLineStatuses)
                {
                    if (plStatus.Status == true && plStatus.Date == null)
                    {
                        System.Web.Http.ModelBinding.ModelStateDictionary ms = new System.Web.Http.ModelBinding.ModelStateDictionary();
                        ms.AddModelError("plStatus.Date", "The Date property is required.");
                        throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
                    }
                    result = new ProductionLines().updateProductionLineIsProductionCompleted(plStatus.ProductionLineID, plStatus.Status, plStatus.Date, plStatus.Note);
                }
            }

            return result;
        }

        [HttpPut()]
        [Route("api/{language_id}/productionlines/internalnote/{productionline_id}")]
        public bool UpdateProductionLineInternalNote(int productionline_id, ProductionLineInternalNote internalNote)
        {
            // Writes the note through the data layer and returns its boolean, with no validation
            // here.
            return new ProductionLines().UpdateProductionLineInternalNote(productionline_id, internalNote);
        }


        [HttpGet()]
        [Route("api/{language_id}/deliveryNotificationMessages/{productionline_id}")]
        public JArray getDeliveryNotificationMessages(int productionline_id)
        {
            // The data layer returns JSON text. An empty string gives an empty array, and
            // non-empty text must parse as a JSON array or JArray.Parse throws.
            var jsonString = new ProductionLines().getDeliveryNotificationMessages(productionline_id);
            JArray JSONData = new JArray();
            if (jsonString.Length > 0) JSONData = JArray.Parse(jsonString);
            return JSONData;
        }

        /// <summary>
        /// Wrapper for text results of CreateLockedProductionLine, so the client receives an object
        /// with a Message field.
        /// </summary>
        public class StringResponse
        {
            public string Message { get; set; }
        }
    }
}
