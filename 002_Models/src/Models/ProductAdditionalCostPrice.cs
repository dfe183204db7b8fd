/*
 * Gives an additional cost's price for one band from minimum to maximum quantity.
 */
namespace Models
{
    public class ProductAdditionalCostPrice
    {
        public int? ProductAdditionalCostID { get; set; }
        public int? MinimumQuantity { get; set; }
        public int? MaximumQuantity { get; set; }
        public decimal? Price { get; set; }
    }
}
