/*
 * Bundles a Requests option, a Shipments body and a LabelSpecification.
 */
namespace Models
{
    public class ShipmentRequest
    {
        public Requests Request { get; set; }
        public Shipments Shipment { get; set; }
        public LabelSpecification LabelSpecification { get; set; }
    }
}
