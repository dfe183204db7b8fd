/*
 * Handles orders for the web API: two PUT actions and two private validators. One action deletes
 * an unauthorized order. The other sets the payment-received flag and, when it is set to paid,
 * records a USER_PAID state on each order item. Both validators collect errors in a new
 * ModelStateDictionary and return true only when nothing was added, reading products and the
 * stored order from the DataLayer as they go. The update validator also passes back the stored
 * order, with its delivered and dispatched quantities added, through an out parameter.
 */
using System;
using System.Data;
using System.Linq;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Web;
using System.Web.Http;
using System.Web.Http.ModelBinding;
using System.Web.Security;

using log4net;
using Models;
using ExcelDataReader;
using MimeKit;
using System.Web.Hosting;

namespace WebService.Controllers
{
    public partial class OrdersController : BaseController<Order>
    {
        #region additionalActions

        /// <summary>
        /// Reports the result as plain text instead of an HTTP status, so a failed delete is still
        /// an ordinary response. The language_id route segment is not bound to any parameter here.
        /// </summary>
        [HttpPut]
        [Route("api/{language_id}/orders/unauthorized/{orderid}")]
        public string DeleteUnauthorizedOrder(int orderid)
        {
            string messageText = string.Empty;
            // The bool returned by deleteOrder alone decides which message is sent back.
            var isStatusChanged = new DataLayer.Orders().deleteOrder(orderid);
            if (isStatusChanged)
            {
                messageText = "Order Deleted Successfully";
            }
            else
            {
                messageText = "Failed To Delete Order.";
            }
            return messageText;
        }

        /// <summary>
        /// Setting the flag to false only updates the flag and leaves item states alone. Item
        /// states are written only when the update succeeded and the new value is true.
        /// </summary>
        [HttpPut]
        [Route("api/{language_id}/orders/updateOrderIsPaymentReceived/{orderID}/{isPaymentReceived}")]
        public bool UpdateOrderIsPaymentReceived(int orderID, bool isPaymentReceived)
        {
            bool isStateChanged = new DataLayer.Orders().updateOrderIsIsPaymentReceived(orderID, isPaymentReceived);
            if(isStateChanged && isPaymentReceived) {
                // Reloads the order after the flag update so its current items are known.
                Order order = new DataLayer.Orders().getOrder(orderID, "en", false, false);
                if (order != null && order.OrderItems != null && order.OrderItems.Count > 0) {
                    // If no state has the code USER_PAID, no item state is written, yet the method
                    // still returns true.
                    var orderItemStateID = new DataLayer.OrderItemStates().getOrderItemStateIDByStateCode("USER_PAID");
                    if (orderItemStateID != null) {

                        // A single property object is reused for every item, so all items get the
                        // same timestamp and the option code PAY_BY_INVOICE.
                        dynamic orderItemStateProperty = new OrderItemStateProperty();
                        // Uses the server's local time as a sortable text stamp, for example 2 PM
                        // becomes "14:00:00".
                        orderItemStateProperty.date = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        orderItemStateProperty.StateOptionCode = "PAY_BY_INVOICE";

                        foreach(var orderItem in order.OrderItems) {
                            // Each item needs an OrderItemID, because .Value is read without a
                            // null check.
                            new DataLayer.OrderItemStates().enterOrderItemState(orderItem.OrderItemID.Value, orderItemStateID.Value, orderItemStateProperty);
                        }
                    }
                }
            }
            // Reflects only the flag update, not whether any item states were written.
            return isStateChanged;
        }


        #endregion


        #region private methods

        /// <summary>
        /// Error keys follow the path pattern "order.OrderItems[i].Field", so a client can match
        /// each message to the item that caused it. The method also changes the order it is given
        /// by filling in missing ProductIDs.
        /// </summary>
        bool isOrderValid(Order order, out ModelStateDictionary ms)
        {
            bool result = true;
            ms = new ModelStateDictionary();

            // Short-circuit evaluation keeps Count() from running on a null list.
            if (order.OrderItems == null || order.OrderItems.Count() == 0)
            {
                ms.AddModelError("order.OrderItems", "At least one product is required.");
            }
            else
            {
                for (int v = 0; v < order.OrderItems.Count(); v++)
                {
                    // Items that have only a ProductionLineID get the matching ProductID, so the
                    // product checks below also cover them.
                    if (order.OrderItems[v].ProductID == null && order.OrderItems[v].ProductionLineID != null)
                    {
                        order.OrderItems[v].ProductID = new DataLayer.Products().getProductIDByProductionLineID(order.OrderItems[v].ProductionLineID.Value);
                    }
                }

                /*
                Group order items by product and sum the quantities for all the items with same product
                */
                var groupedOrderedItemsByProduct = order.OrderItems.Where(x => x.ProductID != null).GroupBy(x => x.ProductID).ToList().ToDictionary(x => x.Key, x => x.Sum(y => y.OrderedQuantity));

                // Each item is checked for required fields, product options and logo positions,
                // and all errors are collected rather than stopping at the first.
                for (int i = 0; i < order.OrderItems.Count(); i++)
                {
                        // An item with a ProductionLineID passes this check even if the lookup
                        // above could not find a ProductID.
                        if (order.OrderItems[i].ProductionLineID == null && order.OrderItems[i].ProductID == null)
                        {
                            ms.AddModelError("order.OrderItems[" + i + "].ProductID", "The ProductID field is required for new orders.");
                        }

                        // A delivery date is required only for items that are not tied to a
                        // production line.
                        if (order.OrderItems[i].ProductionLineID == null && order.OrderItems[i].DeliveryDate == null)
                        {
                            ms.AddModelError("order.OrderItems[" + i + "].DeliveryDate", "The DeliveryDate field is required for new orders.");
                        }

                        if (order.OrderItems[i].ProductID != null)
                        {
                        // The product is loaded only to learn which colors, sizes and properties
                        // it offers.
                        Product product = new DataLayer.Products().getProduct(order.OrderItems[i].ProductID.Value, false, "en", false, true, true, null, null, null, false, false, false, null, null, false, null, false);

                            // Samples, with or without a logo, skip the color, size and property
                            // checks. A null flag counts as not a sample.
                            if (!(order.OrderItems[i].isSampleWithoutLogo == true || order.OrderItems[i].isSampleWithLogo == true))
                            {
                            // A color is required only when the product has batch colors. Sizes
                            // below follow the same rule.
                            if (product.ProductBatchColors != null && product.ProductBatchColors.Count > 0)
                            {
                                if (order.OrderItems[i].ProductColorID == null)
                                {
                                    ms.AddModelError("order.OrderItems[" + i + "].ProductColorID", "The ProductColorID field is required for products with colors.");
                                }
                            }

                            if (product.ProductBatchSizes != null && product.ProductBatchSizes.Count > 0)
                            {
                                if (order.OrderItems[i].ProductSizeID == null)
                                {
                                    ms.AddModelError("order.OrderItems[" + i + "].ProductSizeID", "The ProductSizeID field is required for products with sizes.");
                                }
                            }

                            // Every property the product defines must appear on the item, matched
                            // by ProductPropertyID. Each error is reported against the product's
                            // property Name.
                            if (product.ProductProperties != null && product.ProductProperties.Count > 0)
                            {
                                for (int ppi = 0; ppi < product.ProductProperties.Count; ppi++)
                                {
                                    bool productPropertyFound = false;

                                    if (order.OrderItems[i].ProductProperties != null)
                                    {
                                        for (int opi = 0; opi < order.OrderItems[i].ProductProperties.Count; opi++)
                                        {
                                            if (order.OrderItems[i].ProductProperties[opi].ProductPropertyID == product.ProductProperties[ppi].ProductPropertyID)
                                            {
                                                productPropertyFound = true;

                                                if (order.OrderItems[i].ProductProperties[opi].ProductOptions != null && order.OrderItems[i].ProductProperties[opi].ProductOptions.Count > 0)
                                                {
                                                    Product_ProductOption productOption = null;
                                                    for (int poi = 0;poi<product.ProductProperties[ppi].ProductOptions.Count; poi++)
                                                    {
                                                        // Only the first chosen option is compared with the
                                                        // product's options, so any further options on the
                                                        // item are not checked.
                                                        if(product.ProductProperties[ppi].ProductOptions[poi].ProductOptionID == order.OrderItems[i].ProductProperties[opi].ProductOptions[0].ProductOptionID)
                                                        {
                                                            productOption = product.ProductProperties[ppi].ProductOptions[poi];
                                                            break;
                                                        }
                                                    }

                                                    // An option the product does not offer gets the same
                                                    // message as a missing option.
                                                    if(productOption == null)
                                                    {
                                                        ms.AddModelError("order.OrderItems[" + i + "].ProductProperties[" + opi + "].ProductOptions", "Product option is required for product property '" + product.ProductProperties[ppi].Name + "'.");
                                                    }
                                                }
                                                else
                                                {
                                                    ms.AddModelError("order.OrderItems[" + i + "].ProductProperties[" + opi + "].ProductOptions", "Product option is required for product property '" + product.ProductProperties[ppi].Name + "'.");
                                                }

                                                // Stops at the first entry with a matching ID, so a
                                                // later duplicate of the same property is never
                                                // examined.
                                                break;
                                            }
                                        }
                                    }

                                    // Each missing property adds its own message, and all of them
                                    // use the same key.
                                    if (!productPropertyFound)
                                        ms.AddModelError("order.OrderItems[" + i + "].ProductProperties", "Product property '" + product.ProductProperties[ppi].Name + "' is required for this product.");
                                }
                            }
                            }
                        }

                    // The logo check runs for every item, including samples and items without a
                    // product.
                    if (order.OrderItems[i].OrderLogos != null)
                    {
                        for (int j = 0; j < order.OrderItems[i].OrderLogos.Count; j++)
                        {
                            // Compares every pair once (j<k). Three logos at the same position
                            // give three errors, for pairs 0-1, 0-2 and 1-2.
                            for (int k = j + 1; k < order.OrderItems[i].OrderLogos.Count; k++)
                            {
                                if (order.OrderItems[i].OrderLogos[j].LogoPositionID != null && order.OrderItems[i].OrderLogos[k].LogoPositionID != null && order.OrderItems[i].OrderLogos[j].LogoPositionID == order.OrderItems[i].OrderLogos[k].LogoPositionID)
                                {
                                    // Position 0 means no position, so several logos may share it.
                                    // For positions [0,0,3,3], only the pair at indexes 2 and 3 is
                                    // reported.
                                    if (!((order.OrderItems[i].OrderLogos[k].LogoPositionID == 0 || order.OrderItems[i].OrderLogos[k].LogoPositionID == null) && (order.OrderItems[i].OrderLogos[j].LogoPositionID == 0 || order.OrderItems[i].OrderLogos[j].LogoPositionID == null)))
                                        ms.AddModelError("order.OrderItems[" + i + "].OrderLogos", "Product cannot have more than one logo on the same logo position.");
                                }
                            }
                        }
                    }
                }
            }

            // Any error added anywhere above makes the order invalid.
            if (ms.Count > 0) result = false;

            return result;
        }


        /// <summary>
        /// oldOrder is assigned on every path, so callers always receive the stored order, or null
        /// when it was not found.
        /// </summary>
        bool isOrderUpdateValid(OrderUpdate order, int orderID, out ModelStateDictionary ms, string roleCode, out Order oldOrder)
        {
            bool result = true;
            ms = new ModelStateDictionary();

            // Invoice, delivery and contact fields are required only when the order is being
            // placed. IsNullOrEmpty lets whitespace-only values through.
            if(order.Action == ActionOptions.Place) {
                if (string.IsNullOrEmpty(order.InvoiceRecipient)) ms.AddModelError("order.InvoiceRecipient", "The InvoiceRecipient field is required.");
                if (string.IsNullOrEmpty(order.InvoiceAddress)) ms.AddModelError("order.InvoiceAddress", "The InvoiceAddress field is required.");
                if (string.IsNullOrEmpty(order.InvoiceCountry)) ms.AddModelError("order.InvoiceCountry", "The InvoiceCountry field is required.");

                if (string.IsNullOrEmpty(order.DeliveryAddress)) ms.AddModelError("order.DeliveryAddress", "The DeliveryAddress field is required.");
                if (string.IsNullOrEmpty(order.DeliveryCity)) ms.AddModelError("order.DeliveryCity", "The DeliveryCity field is required.");
                if (string.IsNullOrEmpty(order.DeliveryCountry)) ms.AddModelError("order.DeliveryCountry", "The DeliveryCountry field is required.");
                
                if (string.IsNullOrEmpty(order.Email)) ms.AddModelError("order.Email", "The Email field is required.");
                if (string.IsNullOrEmpty(order.PhoneNumber)) ms.AddModelError("order.PhoneNumber", "The PhoneNumber field is required.");
                if (order.PaymentTypeID == null) ms.AddModelError("order.PaymentTypeID", "The PaymentTypeID field is required.");
            }

            // The stored order is loaded even when field errors were already found, so every
            // problem is reported in one response.
            oldOrder = new DataLayer.Orders().getOrder(orderID, "en");
            // Adds delivered and dispatched quantities to the stored order before it is checked
            // and passed back.
            AddOrderDeliveredAndDispatchedQuantities(oldOrder);

            if (oldOrder != null)
            {
                // A single counter is shared by the top-level items and all suborder items, so the
                // limit applies to the whole update.
                int numberOfModifiedReducingItems = 0;

                if (order.OrderItems != null)
                {
                    // ms and the counter are passed by ref, so CheckOrderItems adds to the same
                    // error set and running total.
                    CheckOrderItems(orderID, order.OrderItems, oldOrder, ref ms, ref numberOfModifiedReducingItems);
                }

                if (order.Suborders != null)
                {
                    foreach (SuborderUpdate suborder in order.Suborders)
                    {
                        if (suborder.OrderItems != null)
                        {
                            CheckOrderItems(orderID, suborder.OrderItems, oldOrder, ref ms, ref numberOfModifiedReducingItems);
                        }
                    }
                }
                // For example, lowering one top-level item and one suborder item gives a count of
                // 2 and adds this error.
                if (numberOfModifiedReducingItems > 1)
                {
                    ms.AddModelError("OrderItem.OrderedQuantity", "It is not allowed to lower quantity for more than one OrderItem at once. Please lower quantity only for one OrderItem, update Order and then lower quantity for another OrderItem.");
                }
            }
            else
            {
                // The item checks are skipped when there is no stored order to compare against.
                ms.AddModelError("order", "Order not found.");
            }

            // The result depends only on whether any error was recorded.
            if (ms.Count > 0) result = false;

            return result;
        }

        #endregion
    }
}
