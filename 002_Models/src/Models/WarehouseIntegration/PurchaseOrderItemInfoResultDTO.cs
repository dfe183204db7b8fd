/*
 * Identifies a purchase order item by both its production and Isp product IDs; unlike
 * OrderItemInfoResultDTO, SubOrderId here is a string.
 */
namespace Models.WarehouseIntegration
{
    public class PurchaseOrderItemInfoResultDTO
    {
        public string ProductionProductIdManual { get; set; }
        public int ProductionProductId { get; set; }

        public string IspProductIdManual { get; set; }
        public int IspProductId { get; set; }
        public int OrderItemId { get; set; }
        public string SubOrderId { get; set; }
    }
}
