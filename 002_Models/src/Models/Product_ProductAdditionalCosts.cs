/*
 * Export row for one additional cost of a product, with its price, currency and cost type.
 */
namespace Models
{
    public class Product_ProductAdditionalCostsExportModel
    {
        public int ProductAdditionalCostID { get; set; }
        public int ProductID { get; set; }
        public decimal Price { get; set; }
        public int CurrencyID { get; set; }
        public int ProductAdditionalCostTypeID { get; set; }
        /// <summary>
        /// isOptional is an int, not a bool.
        /// </summary>
        public int isOptional { get; set; }
    }
}
