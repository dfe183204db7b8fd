/*
 * Describes one UPS shipment tracking row that ties order and suborder numbers to a GraphicImage
 * string.
 */
namespace Models
{
    public class UPSShipment
    {
        public int UPSShipmentTrackingID { get; set; }
        public string GraphicImage { get; set; }
        public string OrderNumber { get; set; }
        public string SuborderNumber { get; set; }
    }
}
