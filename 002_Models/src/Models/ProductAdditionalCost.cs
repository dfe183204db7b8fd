/*
 * Defines a supplier's extra charge with a default currency, a default cost type and a
 * buyer-optional flag, plus lists of priced options and translations.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
#endregion

namespace Models
{
    public class ProductAdditionalCost : BaseClass
    {
        public Int32? ProductAdditionalCostID { get; set; }

        public Int32? SupplierID { get; set; }

        /// <summary>
        /// Range compares the decimal as a double: -0.01 fails, 0 passes, and null passes because
        /// Range skips null values.
        /// </summary>
        [Range(0, Double.MaxValue)]
        public Decimal? Price { get; set; }

        public Int32? DefaultCurrencyID { get; set; }

        public Int32? DefaultProductAdditionalCostTypeID { get; set; }

        public Boolean? DefaultIsOptionalForBuyer { get; set; }

        public string Name { get; set; }

        public List<ProductAdditionalCostOption> ProductAdditionalCostOptions { get; set; }

        public List<Translation> Translations { get; set; }
        public Int32? TotalItemsCount { get; set; }
    }
}
