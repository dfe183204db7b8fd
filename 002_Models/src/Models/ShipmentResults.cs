/*
 * Charges, billing weight and package results; BillingWeight reuses the PackageWeight shape.
 */
namespace Models
{
    public class ShipmentResults
    {
        public ShipmentCharges ShipmentCharges { get; set; }
        public PackageWeight BillingWeight { get; set; }
        public PackageResults PackageResults { get; set; }
    }
}
