/*
 * Groups DispatchOrderItems under one sub-order ID and SubOrderNumber string, between
 * DispatchOrder and its items.
 */
using System.Collections.Generic;

namespace Models
{
    public class DispatchSubOrder
    {
        public int SubOrderId { get; set; }
        public string SubOrderNumber { get; set; }
        public List<DispatchOrderItems> OrderItems { get; set; }
    }
}
