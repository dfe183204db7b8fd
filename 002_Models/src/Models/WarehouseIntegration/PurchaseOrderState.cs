/*
 * Purchase order states in which each PascalCase member is an alias equal to one upper-case
 * member.
 */
namespace Models.WarehouseIntegration
{
    public enum PurchaseOrderState
    {
        IN_QUEUE = 1,
        SENT_TO_WAREHOUSE = 2,
        RECEIVED = 3,
        CANCELED = 5,
        DEFLECTED = 6,
        ARRIVED = 7,
        START_RECEIVING = 8,

        /// <summary>
        /// This member is declared after CANCELED but holds 4, so Enum.GetValues lists it before
        /// CANCELED, which holds 5.
        /// </summary>
        RECEIVED_WITH_ERROR = 4,
        ERROR = 10,

        UNSUPPORTED_WAREHOUSE = 11,
        /// <summary>
        /// Because aliases share values, Enum.ToString on a shared value may return either name.
        /// </summary>
        InState = IN_QUEUE,
        SentToWarehouse = SENT_TO_WAREHOUSE,
        Received = RECEIVED,
        ReceivedWithErrors = RECEIVED_WITH_ERROR,
        Canceled = CANCELED,
        Diferent = DEFLECTED,
        ReceivedAtLogistical = ARRIVED,
        PartialyReceived = START_RECEIVING,
        Fault = ERROR,
        WarehouseNotSupported = UNSUPPORTED_WAREHOUSE,
    }
}
