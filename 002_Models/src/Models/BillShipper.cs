/*
 * Wraps a single AccountNumber string; ShipmentCharge holds it as BillShipper.
 */
namespace Models
{
    public class BillShipper
    {
        public string AccountNumber { get; set; }
    }
}
