/*
 * Records, for one purchase order item, the ordered, received and in-warehouse quantities with a
 * comment and an offset-aware receipt time.
 */
using System;

namespace Models.WarehouseIntegration
{
    public class PurchaseOrderItemResultQuantiesDTO
    {
        public PurchaseOrderItemInfoResultDTO OrderItem { get; set; }
        public int OrderedQuantity { get; set; }
        public int ReceivedQuantity { get; set; }
        public int InWarehouseQuanty { get; set; }
        public string Comment { get; set; }
        public DateTimeOffset ReceivedUtcDate { get; set; }
    }
}
