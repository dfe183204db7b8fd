/*
 * Groups order item IDs under one suborder with its Incoterms and AWBNo text; OrderItemIdDTO wraps
 * a single order item ID.
 */
using System.Collections.Generic;

namespace Models.WarehouseIntegration
{
    public class SuborderItems
    {
        public int SuborderID { get; set; }
        public List<OrderItemIdDTO> OrderItems { get; set; }
        public string Incoterms { get; set; }
        public string AWBNo { get; set; }
    }

    public class OrderItemIdDTO
    {
        public int OrderItemID { get; set; }
    }

}
