/*
 * Wraps one ShipmentCharge made of a Type and a BillShipper account.
 */
namespace Models
{
    public class PaymentInformation
    {
        public ShipmentCharge ShipmentCharge { get; set; }
    }
}
