/*
 * Export row linking a product to one product size by ID.
 */
namespace Models
{    public class Product_ProductSizesExportModel
    {
        public int ProductID { get; set; }
        
        public int ProductSizeID { get; set; }
        
    }
}
