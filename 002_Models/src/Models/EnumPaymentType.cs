/*
 * Payment types with fixed numbers 3 and 4; casting any other int gives an unnamed value.
 */
namespace Models
{
    public enum EnumPaymentType
    {
        PayByInvoice = 3,
        PayInAdvance = 4
    }
}
