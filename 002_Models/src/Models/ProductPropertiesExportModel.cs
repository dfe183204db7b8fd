/*
 * Export row linking a product to one product property by ID.
 */
namespace Models
{
    public class ProductPropertiesExportModel
    {
        public int ProductID { get; set; }
        public int ProductPropertyID { get; set; }
    }
}
