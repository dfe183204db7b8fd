/*
 * Export row pricing one option of a product's additional cost, keyed to the cost row.
 */
namespace Models
{
    public class Product_ProductAdditionalCostOptionsExportModel
    {
        public int ProductAdditionalCostOptionID { get; set; }
        public int ProductAdditionalCostID { get; set; }
        public int ProductID { get; set; }
        public decimal Price { get; set; }
       
    }
}
