using System.Collections.Generic;

namespace Models
{
    public class ProductionLine_ProductAdditionalCost : BaseClass
    {
        public int? ProductionLineID { get; set; }
        public int? ProductAdditionalCostID { get; set; }
        public int? CurrencyID { get; set; }
        public string Name { get; set; }
        public int? ProductAdditionalCostTypeID { get; set; } // For example Thread type, Embroidered Name, Labels
        public string CostTypeCode { get; set; } // Refers to the code in Lookup table of type ProductAdditionalCostType
        public string CostTypeName { get; set; } // Refers to the name (description) in Lookup table of type ProductAdditionalCostType
        public bool? isOptionalForBuyer { get; set; } // Whether the buyer can opt not to add a custom fee
        public List<ProductAdditionalCostPrice> Prices { get; set; }
        public List<ProductionLine_ProductAdditionalCostOption> ProductAdditionalCostOptions { get; set; }
    }
}
