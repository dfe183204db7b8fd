/*
 * Governmental cost on an order item, with the same shape as SapProductAdditionalCost, including a
 * cost type field named ProductAdditionalCostTypeID.
 */
namespace Models
{    
    public class SapProductGovernmentalCost
    {
        public int? ProductGovernmentalCostID { get; set; }
        public decimal? Price { get; set; }
        public string Name { get; set; }
        public int? ProductAdditionalCostTypeID { get; set; }
        public string CostTypeCode { get; set; }
        public string CostTypeName { get; set; }
        public decimal? CurrentOrdPrice { get; set; }
    }  
}
