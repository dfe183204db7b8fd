/*
 * Links a supplier to a print technique and a logo type. TechniqueId is a string, unlike the int
 * IDs.
 */
namespace Models
{
    public class SupplierPrintTechniquesModel
    {
        public int ID { get; set; }
        public int SupplierID { get; set; }
        public string TechniqueId { get; set; }
        public string TechniqueDescription { get; set; }
        public int LogoTypeID { get; set; }
        public string LogoTypeName { get; set; }
    }
}
