/*
 * Shipper with name, attention name, phone, shipper number and address, as Shipments uses it.
 */
namespace Models
{
    public class Shippers
    {
        public string Name { get; set; }
        public string AttentionName { get; set; }
        public Phone Phone { get; set; }
        public string ShipperNumber { get; set; }
        public Address Address { get; set; }
    }
}
