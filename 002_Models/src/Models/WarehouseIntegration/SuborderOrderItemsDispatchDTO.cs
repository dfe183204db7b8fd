/*
 * Records one order item's dispatch: shipping company, tracking number and a non-nullable dispatch
 * date.
 */
using System;

namespace Models.WarehouseIntegration
{
    public class SuborderOrderItemsDispatchDTO
    {
        public int OrderItemID { get; set; }
        public string ShippingCompany { get; set; }
        public string TrackingNumber { get; set; }
        public DateTime DispatchDate { get; set; }
    }
}
