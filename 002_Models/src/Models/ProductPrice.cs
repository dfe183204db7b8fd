/*
 * Defines one price tier of a product: a quantity band with a price and a fixed-price flag, plus
 * lists of print price, profit, commission and fee records, checked only through DataAnnotations.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class ProductPrice : BaseClass
    {
        public int? ProductPriceID { get; set; }
        public int? ProductID { get; set; }


        /// <summary>
        /// MinimumQuantity must be present and may be 0, while the optional MaximumQuantity must be
        /// at least 1 when given.
        /// </summary>
        [Required]
        [Range(0, Int32.MaxValue)]
        public int? MinimumQuantity { get; set; }
        [Range(1, Int32.MaxValue)]
        public int? MaximumQuantity { get; set; }

        [Required]
        [Range(0, Double.MaxValue)]
        public decimal? Price { get; set; }

        [Required]
        public bool? isFixedPrice { get; set; }

        public int? ProductPricePosition { get; set; }

        public List<ProductPrintPrice> ProductPrintPrices { get; set; }

        public List<ProductPriceSupplierProfit> ProductPriceSupplierProfits { get; set; }

        public List<ProductPriceEvraFenCommission> ProductPriceEvraFenCommissions { get; set; }

        public List<ProductPriceCustomerFee> ProductPriceCustomerFees { get; set; }
        public ProductPrice()
        {

        }
    }
}
