/*
 * Links an additional cost option to a production line and an additional cost, with its name and
 * quantity-banded prices.
 */
using System.Collections.Generic;

namespace Models
{
    public class ProductionLine_ProductAdditionalCostOption : BaseClass
    {
        public int? ProductionLineID { get; set; }
        public int? ProductAdditionalCostID { get; set; }
        public int? ProductAdditionalCostOptionID { get; set; }
        public string Name { get; set; }
        public List<ProductAdditionalCostOptionPrice> Prices { get; set; }
    }
}
