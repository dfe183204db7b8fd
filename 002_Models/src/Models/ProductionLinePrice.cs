/*
 * Holds one quantity-tier price for a production line, with a fixed-price flag and a position. It
 * also holds child lists of supplier profits, commissions, customer fees and print prices.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
#endregion

namespace Models
{
    public class ProductionLinePrice : BaseClass
    {
        public Int32? ProductionLinePriceID { get; set; }

        public Int32? ProductionLineID { get; set; }

        /// <summary>
        /// The bounds carry no validation attributes, so null, negative or reversed values all
        /// pass, and no code here checks MinimumQuantity against MaximumQuantity.
        /// </summary>
        public Int32? MinimumQuantity { get; set; }

        public Int32? MaximumQuantity { get; set; }

        public Decimal? Price { get; set; }

        public Boolean? isFixedPrice { get; set; }

        public Int32? ProductPricePosition { get; set; }

        public List<ProductionLinePriceSupplierProfit> ProductionLinePriceSupplierProfits { get; set; }

        public List<ProductionLinePriceEvraFenCommission> ProductionLinePriceEvraFenCommissions { get; set; }

        public List<ProductionLinePriceCustomerFee> ProductionLinePriceCustomerFees { get; set; }

        public List<ProductionLinePrintPrice> ProductionLinePrintPrices { get; set; }
    }
}
