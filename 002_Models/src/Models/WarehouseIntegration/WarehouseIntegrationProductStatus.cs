namespace Models.WarehouseIntegration
{
    public enum WarehouseIntegrationProductStatus
    {
        IN_WAREHOUSE = 0,
        IN_QUEUE = 1,
        ERROR = 2
    }
}
