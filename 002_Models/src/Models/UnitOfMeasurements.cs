/*
 * Single Code string giving the unit for Dimensions and PackageWeight.
 */
namespace Models
{
    public class UnitOfMeasurements
    {
        public string Code { get; set; }
    }
}
