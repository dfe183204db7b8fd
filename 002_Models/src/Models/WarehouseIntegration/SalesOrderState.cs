/*
 * Sales order states in which the later members are aliases, and SENT_TO_WAREHOUSE has two of
 * them.
 */
namespace Models.WarehouseIntegration
{
    public enum SalesOrderState
    {
        IN_QUEUE = 1,
        SENT_TO_WAREHOUSE = 2,
        DISPATCHED = 3,
        CANCELED = 5,

        /// <summary>
        /// This member holds 4 although it is declared after CANCELED, which holds 5.
        /// </summary>
        DISPATCHED_WITH_ERROR = 4,
        ERROR = 10,

        UNSUPPORTED_WAREHOUSE = 11,
        SENT_TO_WAREHOUSE_WITH_ERROR = 12,
        /// <summary>
        /// An alias shares its value with an upper-case member, so Enum.ToString may return either
        /// name.
        /// </summary>
        StateCreated = IN_QUEUE,
        StateSentToWarehouse = SENT_TO_WAREHOUSE,
        SentToWarehouse = SENT_TO_WAREHOUSE,
        StateDispatched = DISPATCHED,
        StateDispatchedWithErrors = DISPATCHED_WITH_ERROR,
        StateCanceled = CANCELED,
        SOCreationFail = ERROR,
        Unsupported = UNSUPPORTED_WAREHOUSE,
        StateReceivedErrorsFromWarehouse = SENT_TO_WAREHOUSE_WITH_ERROR
    }
}
