/*
 * Groups cart items into a suborder with one delivery date, warehouse, shipping method and origin
 * country, and holds the suborder's transportation cost as total, basic and handling parts.
 */
using System;
using System.Collections.Generic;

namespace Models
{
    public class ShoppingCartSuborder
    {
        public int? SuborderID { get; set; }
        public DateTime DeliveryDate { get; set; }
        public int? WarehouseID { get; set; }
        public string ShippingMethod { get; set; }
        public string TransportationOriginCountry { get; set; }
        public decimal? SuborderTransportationCost { get; set; }
        public decimal? SuborderTransportationBasicCost { get; set; }
        public decimal? SuborderTransportationHandlingCost { get; set; }
        public List<ShoppingCartItemPrice> Items { get; set; }
    }
}
