/*
 * Single NegotiatedRatesIndicator string, shared by Shipment and Shipments.
 */
namespace Models
{
    public class ShipmentRatingOptions
    {
        public string NegotiatedRatesIndicator { get; set; }
    }
}
