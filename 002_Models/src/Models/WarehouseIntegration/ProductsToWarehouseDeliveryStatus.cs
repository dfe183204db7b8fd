/*
 * Delivery states for products sent to a warehouse; FAILED is 10, so 3 to 9 have no member.
 */
namespace Models.WarehouseIntegration
{
    public enum ProductsToWarehouseDeliveryStatus
    {
        IN_QUEUE = 1,
        CREATED = 2,
        FAILED = 10
    }
}
