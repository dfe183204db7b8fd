/*
 * Regroups a cart's valid, non-excluded items into suborders and back again for transportation
 * costing. Internal-stock items are grouped by delivery date and warehouse into numbered
 * suborders, and other items by delivery date and normalized origin country. The grouping methods
 * move items out of cart.Items into cart.Suborders, and the shipping-method setters then work on
 * those suborders. The flatten methods append the items back to cart.Items and set Suborders to
 * null, after which the setters do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Models;
using Models.TransportationCosts;

namespace DataLayer.Services.ShoppingCart
{
    public class ShoppingCartPriceTransportationCostSuborders
    {
        public static void MoveIspItemsToSuborders(ShoppingCartPrice cart)
        {
            // Numbering restarts at 1 on each call, and only suborders created here get an ID.
            int subOrderId = 0;

            // Walks backwards so that removing an item does not shift the indexes still to be
            // visited, and inserting at position 0 keeps each suborder's items in the cart's
            // original order.
            for (int i = cart.Items.Count - 1; i >= 0; i--)
            {
                ShoppingCartItemPrice scItem = cart.Items[i];
                if (scItem.isItemValid.Value && !scItem.ExcludeItem.Value && scItem.isInternalStockProduct.Value)
                {
                    // Items with equal delivery date and warehouse share one suborder, whose
                    // shipping method comes from the item that created it, which is the last such
                    // item in the cart.
                    ShoppingCartSuborder sub = cart.Suborders.FirstOrDefault(s => s.DeliveryDate == scItem.DeliveryDate && s.WarehouseID == scItem.WarehouseID);
                    if (sub == null)
                    {
                        subOrderId++;
                        sub = new ShoppingCartSuborder()
                        {
                            SuborderID = subOrderId,
                            DeliveryDate = scItem.DeliveryDate,
                            WarehouseID = scItem.WarehouseID,
                            SuborderTransportationCost = new decimal?(0),
                            Items = new List<ShoppingCartItemPrice>(),
                            ShippingMethod = scItem.ShippingMethod
                        };
                        cart.Suborders.Add(sub);
                    }
                    sub.Items.Insert(0, scItem);
                    cart.Items.Remove(scItem);
                }
            }
        }

        public static void MoveNonIspItemsToSuborders(ShoppingCartPrice cart)
        {
            // Replaces any existing suborder list, so running this after MoveIspItemsToSuborders
            // discards the suborders that method built.
            cart.Suborders = new List<ShoppingCartSuborder>();
            for (int i = cart.Items.Count - 1; i >= 0; i--)
            {
                ShoppingCartItemPrice scItem = cart.Items[i];
                if (scItem.isItemValid.Value && !scItem.ExcludeItem.Value && !scItem.isInternalStockProduct.Value)
                {
                    // Origin codes X1 and X2 are rewritten to DK in both the match and the new
                    // suborder, so items from those origins share a suborder with DK items of the
                    // same delivery date.
                    ShoppingCartSuborder sub = cart.Suborders.FirstOrDefault(s => s.DeliveryDate == scItem.DeliveryDate &&
                                                                                    s.TransportationOriginCountry == scItem.TransportationOriginCountry.Replace("X1", "DK").Replace("X2", "DK"));
                    if (sub == null)
                    {
                        sub = new ShoppingCartSuborder()
                        {
                            DeliveryDate = scItem.DeliveryDate,
                            TransportationOriginCountry = scItem.TransportationOriginCountry.Replace("X1", "DK").Replace("X2", "DK"),
                            Items = new List<ShoppingCartItemPrice>(),
                            ShippingMethod = scItem.ShippingMethod
                        };
                        cart.Suborders.Add(sub);

                    }
                    sub.Items.Insert(0, scItem);
                    cart.Items.Remove(scItem);
                }
            }
        }

        public static void MoveIspSuborderItemsToItemsArray(ShoppingCartPrice cart)
        {
            foreach (ShoppingCartSuborder sub in cart.Suborders)
            {
                for (int i = 0; i <= sub.Items.Count - 1; i++)
                {
                    ShoppingCartItemPrice prod = sub.Items[i];
                    prod.SuborderID = sub.SuborderID;
                    // Only the last item of each suborder carries the suborder's costs, so summing
                    // item costs counts each suborder once. For example, with three items, items 0
                    // and 1 get just the SuborderID, and item 2 also gets the three costs.
                    if (i == sub.Items.Count - 1)
                    {
                        prod.SuborderTransportationCost = sub.SuborderTransportationCost;
                        prod.SuborderTransportationBasicCost = sub.SuborderTransportationBasicCost;
                        prod.SuborderTransportationHandlingCost = sub.SuborderTransportationHandlingCost;
                    }
                    cart.Items.Add(prod);
                }
            }

            // Nulling the list makes the shipping-method setters return early from now on.
            cart.Suborders = null;
        }

        public static void MoveNonIspSuborderItemsToItemsArray(ShoppingCartPrice cart)
        {
            foreach (ShoppingCartSuborder sub in cart.Suborders)
            {
                for (int i = 0; i <= sub.Items.Count - 1; i++)
                {
                    ShoppingCartItemPrice prod = sub.Items[i];
                    // Items are appended without their SuborderID or cost fields being set.
                    cart.Items.Add(prod);
                }
            }
            cart.Suborders = null;
        }

        public static void SetSubordersIspItemsShippingMethod(ShoppingCartPrice cart, List<OrderItemShippingMethods> orderItemShippingMethods)
        {
            if (!orderItemShippingMethods.Any() || cart.Suborders == null || !cart.Suborders.Any())
                return;

            foreach (ShoppingCartSuborder suborder in cart.Suborders)
            {
                // The method of the first internal-stock item with a matching entry is applied to
                // every item in the suborder. The scan stops at that match or at the first
                // non-internal-stock item.
                foreach (var scItem in suborder.Items)
                {
                    if (scItem.isInternalStockProduct.Value)
                    {
                        OrderItemShippingMethods osm = orderItemShippingMethods.FirstOrDefault(x => x.ShoppingCartItemID == scItem.ShoppingCartItemID);
                        if (osm != null)
                        {
                            SetSubordersShippingMethod(suborder, osm.ShippingMethod);
                            break;
                        }
                    }
                    else
                        break;
                }
            }
        }

        public static void SetSubordersNonIspItemsShippingMethod(ShoppingCartPrice cart, List<OrderItemShippingMethods> orderItemShippingMethods)
        {
            if (!orderItemShippingMethods.Any() || cart.Suborders == null || !cart.Suborders.Any())
                return;

            foreach (ShoppingCartSuborder suborder in cart.Suborders)
            {
                foreach (var scItem in suborder.Items)
                {
                    // Each non-internal-stock item is updated on its own, and items without a
                    // matching entry keep their current method.
                    if (!scItem.isInternalStockProduct.Value)
                    {
                        OrderItemShippingMethods osm = orderItemShippingMethods.FirstOrDefault(x => x.ShoppingCartItemID == scItem.ShoppingCartItemID);
                        if (osm != null)
                        {
                            scItem.ShippingMethod = osm.ShippingMethod;
                        }
                    }
                }
            }
        }

        static void SetSubordersShippingMethod(ShoppingCartSuborder suborder, string shippingMethod)
        {
            foreach (var scItem in suborder.Items)
            {
                scItem.ShippingMethod = shippingMethod;
            }
        }
    }
}
