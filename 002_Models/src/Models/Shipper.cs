/*
 * Shipper number and address; Shipment uses this, while Shipments uses the fuller Shippers.
 */
namespace Models
{
    public class Shipper
    {
        public string ShipperNumber { get; set; }
        public Address Address { get; set; }
    }
}
