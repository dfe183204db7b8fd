/*
 * Warehouse status of a product; IN_WAREHOUSE is 0, so an unset field reads as IN_WAREHOUSE.
 */
namespace Models.WarehouseIntegration
{
    public enum WarehouseIntegrationProductStatus
    {
        IN_WAREHOUSE = 0,
        IN_QUEUE = 1,
        ERROR = 2,
        Available = 3,
        InProgress = 4,
        NotAvailable = 5
    }
}
