/*
 * Wraps one RatedShipment; UPSRateResponse nests it under a RateResponse property.
 */
namespace Models
{
    public class RateResponse
    {
        public RatedShipment RatedShipment { get; set; }
    }
}
