/*
 * Marks one order item as a shipment invoice or not; null leaves it unset.
 */
namespace Models
{
    public class ShipmentInvoice
    {
        public int OrderItemID { get; set; }

        public bool? IsShipmentInvoice { get; set; }
    }
}
