/*
 * Wraps the label's LabelImageFormat under the name ImageFormat.
 */
namespace Models
{
    public class ShippingLabel
    {
        public LabelImageFormat ImageFormat { get; set; }
    }
}
