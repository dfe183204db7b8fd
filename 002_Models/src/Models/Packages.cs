/*
 * Packaging code and weight; Shipments holds one of these, not an array.
 */
namespace Models
{
    public class Packages
    {
        public Packaging Packaging { get; set; }
        public PackageWeight PackageWeight { get; set; }
    }
}
