/*
 * Export row linking a product to a category, with its own ID.
 */
namespace Models
{
    public class ProductCategoryExportModel
    {
        public int ID { get; set; }
        public int ProductID { get; set; }
        public int CategoryID { get; set; }
    }
}
