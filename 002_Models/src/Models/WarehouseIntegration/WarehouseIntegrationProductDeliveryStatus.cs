/*
 * Delivery states for warehouse products: queued states are 1 and 2, sent and failure states start
 * at 10, and 13 to 16 follow without gaps.
 */
namespace Models.WarehouseIntegration
{
    public enum WarehouseIntegrationProductDeliveryStatus
    {
        NEW_IN_QUEUE = 1,
        UPDATED_IN_QUEUE = 2,
        SENT_TO_VENDOR = 10,
        FAILED = 11,
        INTERNAL_ERROR = 12,
        WaitingForProductionApprove = 13,
        ProductSentToWarehouse = 14,
        ProductSentArchived = 15,
        ProductNotSendToWarehouse = 16
    }
}
