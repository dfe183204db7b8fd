/*
 * Single Code string, used by LabelSpecification and by ShippingLabel's ImageFormat.
 */
namespace Models
{
    public class LabelImageFormat
    {
        public string Code { get; set; }
    }
}
