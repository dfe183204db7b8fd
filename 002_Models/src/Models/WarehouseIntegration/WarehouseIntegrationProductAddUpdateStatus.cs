/*
 * Outcomes of adding or updating a warehouse product. No member is 0, so an unset field of this
 * type holds a value outside the list, not NONE.
 */
namespace Models.WarehouseIntegration
{
    public enum WarehouseIntegrationProductAddUpdateStatus
    {
        ADDED = 1,
        UPDATED = 2,
        ALREADY_IN_LIST = 12,
        NOT_IN_LIST = 13,
        NOT_ISP = 21,
        NO_WAREHOUSE = 21,
        FAILED = 30,
        INTERNAL_ERROR = 31,
        NONE = 900,
        Success = 901,
        ProductNotFound = 902,
        NotImplemented = 903,
        FatalUpdateFail = 904
    }
}
