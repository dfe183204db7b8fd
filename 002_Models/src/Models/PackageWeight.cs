/*
 * Weight string plus a unit code; ShipmentResults reuses it as BillingWeight.
 */
namespace Models
{
    public class PackageWeight
    {
        public UnitOfMeasurements UnitOfMeasurement { get; set; }
        public string Weight { get; set; }
    }
}
