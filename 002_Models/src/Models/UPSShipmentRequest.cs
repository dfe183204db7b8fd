/*
 * Outer wrapper putting a ShipmentRequest under a property of that name.
 */
namespace Models
{
    public class UPSShipmentRequest
    {
        public ShipmentRequest ShipmentRequest { get; set; }
    }
}
