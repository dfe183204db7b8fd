/*
 * Links a product to an additional cost option with a required, non-negative Price and an optional
 * list of Prices.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class Product_ProductAdditionalCostOption : BaseClass
    {
        public int? ProductID { get; set; }
        [Required]
        public int? ProductAdditionalCostOptionID { get; set; }
        [Required]
        [Range(0, double.MaxValue)]
        public decimal? Price { get; set; }
        public string Name { get; set; }
        public List<ProductAdditionalCostOptionPrice> Prices { get; set; }
    }
}
