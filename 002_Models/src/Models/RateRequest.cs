/*
 * Wraps one Shipment; UPSRateRequest nests it under a RateRequest property.
 */
namespace Models
{
    public class RateRequest
    {
        public Shipment Shipment { get; set; }
    }
}
