/*
 * Describes one additional cost on a cart item: its cost type, whether the buyer may skip it,
 * whether it is selected, and its price. Optional priced options come with the chosen option's ID
 * in SelectedOptionID. The cost and each option carry their own Price and isSelected, and nothing
 * keeps these in step.
 */
using System.Collections.Generic;

namespace Models
{
    public class ShoppingCartItemAdditionalCost
    {
        public int ProductAdditionalCostID { get; set; }
        public string ProductAdditionalCostName { get; set; }
        public int? ProductAdditionalCostTypeID { get; set; }
        public string CostTypeCode { get; set; }
        public string CostTypeName { get; set; }
        public bool? isOptionalForBuyer { get; set; }
        public bool? isSelected { get; set; }
        public decimal? Price { get; set; }
        public int? SelectedOptionID { get; set; }
        public List<ShoppingCartItemAdditionalCostOption> AdditionalCostOptions { get; set; }
    }
}
