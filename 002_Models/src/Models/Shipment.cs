/*
 * Groups shipper, ship-to, ship-from, service and rating options with an array of Package, so it
 * can hold several parcels; RateRequest wraps it.
 */
namespace Models
{
    public class Shipment
    {
        public Shipper Shipper { get; set; }
        public ShipTo ShipTo { get; set; }
        public ShipFrom ShipFrom { get; set; }
        public Service Service { get; set; }
        public Package[] Package { get; set; }
        public ShipmentRatingOptions ShipmentRatingOptions { get; set; }
    }
}
