/*
 * Prices one governmental cost on a cart item with its name, type code and name, total weight,
 * unit price and total.
 */
namespace Models
{
    public class ShoppingCartItemGovernmentalCostPrice
    {
        public int? ProductGovernmentalCostID { get; set; }
        public string GovernmentalCostName { get; set; }

        public int? ProductAdditionalCostTypeID { get; set; }
        public string GovernmentalCostTypeCode { get; set; }
        public string GovernmentalCostTypeName { get; set; }

        public double? TotalWeight { get; set; }

        public decimal? GovernmentalCostPrice { get; set; }
        public decimal? TotalGovernmentalCostPrice { get; set; }
    }
}
