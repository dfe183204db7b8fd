/*
 * Wraps one LabelImageFormat; ShipmentRequest carries it beside Request and Shipment.
 */
namespace Models
{
    public class LabelSpecification
    {
        public LabelImageFormat LabelImageFormat { get; set; }
    }
}
