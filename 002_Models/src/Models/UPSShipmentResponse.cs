/*
 * Outer wrapper putting a ShipmentResponse under a property of that name.
 */
namespace Models
{
    public class UPSShipmentResponse
    {
        public ShipmentResponse ShipmentResponse { get; set; }
    }
}
