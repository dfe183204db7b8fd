/*
 * Integer ShipmentTypeID paired with a Title string.
 */
namespace Models
{
    public class TransportationShipmentType
    {
        public int ShipmentTypeID { get; set; }
        public string Title { get; set; }
    }
}
