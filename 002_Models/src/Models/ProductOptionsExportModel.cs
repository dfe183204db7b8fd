/*
 * Export row linking a product to one product option by ID.
 */
namespace Models
{
    public class ProductOptionsExportModel
    {
        public int ProductID { get; set; }
        public int ProductOptionID { get; set; }
    }
}
