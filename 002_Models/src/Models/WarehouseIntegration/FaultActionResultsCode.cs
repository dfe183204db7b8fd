/*
 * Numeric fault codes for warehouse integration results, grouped in bands: 1 to 10, 96 to 99, 100
 * to 105 and 1000 to 1029. Every member has an explicit value, so reordering members changes
 * nothing, while renumbering one would change the meaning of any value already saved as a number.
 */
namespace Models.WarehouseIntegration
{
    public enum FaultActionResultCode
    {
        /// <summary>
        /// Codes 1 and 2 are sending failures, and codes 3 to 7 cover mapping and vendor data
        /// exchange.
        /// </summary>
        DN_SENDING_FAILED = 1,
        CI_SENDING_FAILED = 2,
        MAPPING_FAILED = 3,
        ERROR_GETTING_LINK_DN_DATA = 4,

        ERROR_POSTING_VENDOR_DATA = 5,

        ERROR_GETING_VENDOR_DATA = 6,
        VENDOR_UNEXPECTED_DATA_FORMAT = 7,

        /// <summary>
        /// ORDER_VERIFICATION_FAILED stands alone at 10, so 8 and 9 have no member.
        /// </summary>
        ORDER_VERIFICATION_FAILED = 10,

        /// <summary>
        /// This band sits just below 100 and holds order-level mismatches and the internal error.
        /// </summary>
        PRODUCTS_LIST_DOES_NOT_MATCH = 96,
        RECEIVED_WRONG_NUMBER_OF_ITEMS = 97,
        ORDER_VENDOR_FAULT_STATE = 98,
        INTERNAL_ERROR = 99,

        /// <summary>
        /// Codes 100 to 105 relate to stock and dispatch checks.
        /// </summary>
        NOT_ENOUGH_ITEMS_IN_WAREHOUSE = 100,
        COULD_NOT_UPDATE_STOCK = 101,
        ALREADY_DELIVERED = 102,
        NOT_DISPATCHED = 103,
        ALREADY_DISPATCHED = 104,
        DISPATCH_FAILED = 105,

        /// <summary>
        /// From 1000 on, names mix upper-case and PascalCase, but the values run without gaps and
        /// without repeats up to 1029.
        /// </summary>
        MESSAGE_DESERIALZIE_ERROR = 1000,
        QUANTITIES_DESERIALZIE_ERROR = 1001,
        COULD_NOT_MAP_ARTICLES = 1002,
        COULD_NOT_FIND_ARTICLES = 1003,
        NOT_FOUND_IN_PO = 1004,
        UPDATE_STOCK_FAIL = 1005,
        NOT_FOUND_DN = 1006,
        MasterTrackingInfoDeserializationFailed = 1007,
        GENERAL_ERROR = 1008,
        DispatchDeniedOrderItemAlreadyDispatched = 1009,
        DispatchDeniedCannotCallDispatchForOrderItem = 1010,
        Unknown = 1011,
        UPSTREAM_FAULT = 1012,
        SEND_EMAIL_FAIL = 1013,
        RES_2_UPSTREAM_ERROR = 1014,
        RES_1_BAD_REQUEST_VALIDATION_ERROR = 1015,
        RES_0_BAD_REQUEST = 1016,
        QuantitiesReceivedHasErrors = 1017,
        OrderDeliveryNoteFileNotUploaded = 1018,
        OrderCommercialInvoiceFileNotUploaded = 1019,
        NO_STOCK = 1020,
        NOT_MATCH_QUANTITIES = 1021,
        GENERAL_IN_QUEUE = 1022,
        FAILED_ORDER_DATA = 1023,
        EXCEPTION_ON_INSERT = 1024,
        ERROR_UPLOAD_DOCUMENT_INV = 1025,
        ERROR_UPLOAD_DOCUMENT_DN = 1026,
        DispatchDeniedOrderItemStockInsufficientQuantity = 1027,
        DispatchDeniedItemsReceivedNotMatchingItemsSent = 1028,
        /// <summary>
        /// At 1029, DUPLICATE_INSERT is the highest code, so the next free value in this band is
        /// 1030.
        /// </summary>
        DUPLICATE_INSERT = 1029
    }
}
