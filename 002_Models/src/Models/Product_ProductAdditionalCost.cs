/*
 * Describes an additional cost attached to a product, with its type, currency, price, an
 * optional-for-buyer flag and nested lists of prices and options.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class Product_ProductAdditionalCost : BaseClass
    {
        public int? ProductID { get; set; }

        [Required]
        public int? ProductAdditionalCostID { get; set; }

        
        /// <summary>
        /// Price may be null since it lacks Required, but a set value must be zero or more.
        /// </summary>
        [Range(0, double.MaxValue)]
        public decimal? Price { get; set; }

        [Required]
        public int? CurrencyID { get; set; }

        public string Name { get; set; }

        [Required]
        public int? ProductAdditionalCostTypeID { get; set; }


        public string CostTypeCode { get; set; }
        public string CostTypeName { get; set; }

        [Required]
        public bool? isOptionalForBuyer { get; set; }

        public List<ProductAdditionalCostPrice> Prices { get; set; }
        public List<Product_ProductAdditionalCostOption> ProductAdditionalCostOptions { get; set; }
    }
}
