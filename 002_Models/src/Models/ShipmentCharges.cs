/*
 * Holds one TransportationCharges amount as a Charges object.
 */
namespace Models
{
    public class ShipmentCharges
    {
        public Charges TransportationCharges { get; set; }
    }
}
