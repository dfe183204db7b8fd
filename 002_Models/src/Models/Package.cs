/*
 * Packaging type, dimensions and weight; Shipment holds an array of these.
 */
namespace Models
{
    public class Package
    {
        public PackagingType PackagingType { get; set; }
        public Dimensions Dimensions { get; set; }
        public PackageWeight PackageWeight { get; set; }
    }
}
