/*
 * Wraps one ShippingLabel; ShipmentResults holds it as PackageResults.
 */
namespace Models
{
    public class PackageResults
    {
        public ShippingLabel ShippingLabel { get; set; }
    }
}
