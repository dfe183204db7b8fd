/*
 * Gives an additional cost option's price for one band from minimum to maximum quantity.
 */
namespace Models
{
    public class ProductAdditionalCostOptionPrice
    {
        public int? ProductAdditionalCostOptionID { get; set; }
        public int? MinimumQuantity { get; set; }
        public int? MaximumQuantity { get; set; }
        public decimal? Price { get; set; }
    }
}
