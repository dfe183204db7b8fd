/*
 * Flattens the line items of a dynamically typed order's suborders into one list of OrderItem,
 * copying a few product fields and stamping each item with its parent suborder's delivery date.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using log4net;
using Models;

namespace WebService.Controllers
{
    public partial class InvoicesController : BaseController<Order>
    {
        /// <summary>
        /// Returns an empty list, not null, when the order is null or has no suborders.
        /// </summary>
        List<OrderItem> GetSubOrderItems(dynamic order)
        {
            List<OrderItem> result = new List<OrderItem>();
            if (order != null)
            {
                if (order.Suborders.Count > 0)
                {
                    foreach (dynamic sub in order.Suborders)
                    {
                        foreach (dynamic item in sub.OrderItems)
                        {
                            // DeliveryDate comes from the parent suborder, so all items of one
                            // suborder share it; the nullable cast lets a missing date pass
                            // through.
                            OrderItem newitem = new OrderItem
                            {
                                ProductIdManual = Convert.ToString(item.ProductIdManual),
                                ProductName = Convert.ToString(item.ProductName),
                                ProductImageName = Convert.ToString(item.ProductImageName),
                                ProductImageURL = Convert.ToString(item.ProductImageURL),
                                OrderItemIdManual = Convert.ToString(item.OrderItemIdManual),
                                DeliveryDate = (DateTime?)sub.DeliveryDate
                            };
                            // Items stay grouped by suborder, in suborder order.
                            result.Add(newitem);
                        }
                       
                    }
                }
            }
            return result;
        }
    }
}
