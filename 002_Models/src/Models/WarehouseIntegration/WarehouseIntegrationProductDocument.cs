/*
 * Links a product-to-warehouse entry to its product, customer and warehouse IDs and the product's
 * delivery status.
 */
namespace Models.WarehouseIntegration
{
    public class WarehouseIntegrationProductDocument
    {
        public int ProductToWarehouseId { get; set; }
        public int ProductId { get; set; }
        public int CustomerId { get; set; }
        public int WarehouseId { get; set; }
        public WarehouseIntegrationProductDeliveryStatus ProductDeliveryStatus { get; set; }

    }
}
