/*
 * Itemized charges are dynamic, so their shape is known only at run time.
 */
namespace Models
{
    public class RatedShipment
    {
        public dynamic ItemizedCharges { get; set; }
        public NegotiatedRateCharges NegotiatedRateCharges { get; set; }
    }
}
