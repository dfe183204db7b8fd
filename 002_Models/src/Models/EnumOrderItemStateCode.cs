/*
 * Names order item state codes; its single member, USER_PAID, has the value 0.
 */
namespace Models
{
    public enum EnumOrderItemStateCode
    {
        USER_PAID
    }
}
