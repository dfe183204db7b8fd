/*
 * Identifies an order item and suborder, with the product's nullable ID, manual ID and warehouse
 * ID.
 */
namespace Models.WarehouseIntegration
{
    public class OrderItemInfoResultDTO
    {
        public int? ProductId { get; set; }
        public string ProductIdManual { get; set; }

        public string ProductWarehouseId { get; set; }
        public int OrderItemId { get; set; }
        public int SubOrderId { get; set; }
    }
}
