/*
 * Shipment shape with a description, shipper number, Shippers contact, fuller to and from
 * addresses, payment information, rating options and one Packages object instead of an array.
 * ShipperNumber here and on Shippers are separate properties.
 */
namespace Models
{
    public class Shipments
    {
        public string Description { get; set; }
        public string ShipperNumber { get; set; }
        public Shippers Shipper { get; set; }
        public ShipmentTo ShipTo { get; set; }
        public ShipmentFrom ShipFrom { get; set; }
        public Service Service { get; set; }
        public PaymentInformation PaymentInformation { get; set; }
        public ShipmentRatingOptions ShipmentRatingOptions { get; set; }
        public Packages Package { get; set; }
    }
}
