/*
 * Describes a country-specific cost record derived from BaseClass, with a required Country,
 * optional defaults and a translations list.
 */
using Models.Helper;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class ProductGovernmentalCost : BaseClass
    {
        public int? ProductGovernmentalCostID { get; set; }
        public int? SupplierID { get; set; }
        [Required]
        public string Country { get; set; }
        /// <summary>
        /// Range(0, Double.MaxValue) rejects a negative DefaultPrice, and a null value passes
        /// because Range treats null as valid.
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal? DefaultPrice { get; set; }
        public int? DefaultCurrencyID { get; set; }
        public int? DefaultProductAdditionalCostTypeID { get; set; }
        public bool? DefaultIsOptionalForBuyer { get; set; }
        public string Name { get; set; }
        public List<Translation> Translations { get; set; }
    }

}
