/*
 * Ties a product to a governmental cost for a country, with a required non-negative Price,
 * currency, cost type and buyer-optional flag.
 */
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class Product_ProductGovernmentalCost : BaseClass
    {
        public int? ProductID { get; set; }
        
        [Required]
        public int? ProductGovernmentalCostID { get; set; }
        public string CountryName { get; set; }
        public string CountryAlpha2Code { get; set; }
        public string CountryAlpha3Code { get; set; }
        [Required]
        [Range(0, double.MaxValue)]
        public decimal? Price { get; set; }
        [Required]
        public int? CurrencyID { get; set; }
        public string Name { get; set; }
        [Required]
        public int? ProductAdditionalCostTypeID { get; set; }
        public string CostTypeCode { get; set; }
        public string CostTypeName { get; set; }
        /// <summary>
        /// As a bool?, isOptionalForBuyer fails Required only when null, and false is an accepted
        /// value.
        /// </summary>
        [Required]
        public bool? isOptionalForBuyer { get; set; }

    }
}
