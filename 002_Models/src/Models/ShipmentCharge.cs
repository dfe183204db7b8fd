/*
 * Charge Type string paired with a BillShipper account number.
 */
namespace Models
{
    public class ShipmentCharge
    {
        public string Type { get; set; }
        public BillShipper BillShipper { get; set; }
    }
}
