/*
 * Integer ShipmentServiceTypeID paired with a Title string.
 */
namespace Models
{
    public class TransportationShipmentServiceType
    {
        public int ShipmentServiceTypeID { get; set; }
        public string Title { get; set; }
    }
}
