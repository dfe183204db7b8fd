/*
 * Describes a sub-order with its order items and transport figures: whether the cost is included,
 * the current and avoided transportation costs, and the captured amount, the last three optional.
 */
using System.Collections.Generic;

namespace Models
{
    public class SubOrdersList
    {
        public int SubOrderId { get; set; }
        public string SuborderNumber { get; set; }
        public bool TransportationCostIncluded { get; set; }
        public decimal? CurrentTransportationCost { get; set; }
        public decimal? AvoidedTransportationCost { get; set; }
        public decimal? CapturedAmount { get; set; }
        public List<OrderItem> OrderItems { get; set; }
    }
}
