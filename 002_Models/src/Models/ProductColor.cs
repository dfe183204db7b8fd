/*
 * Describes a supplier colour with an optional parent colour, customer and supplier display names,
 * price slider bounds and translations.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
#endregion

namespace Models
{
    public class ProductColor : BaseClass
    {
        public Int32? ProductColorID { get; set; }

        public Int32? SupplierID { get; set; }

        /// <summary>
        /// At most 65 characters; the separate ColorCodes list has no length limit and is null
        /// until assigned.
        /// </summary>
        [StringLength(65)]
        public string ColorCode { get; set; }

        /// <summary>
        /// Only the ID links the parent; ParentColorName is set on its own, and nothing here keeps
        /// the two in step.
        /// </summary>
        public Int32? ParentColorID { get; set; }

        public string Name { get; set; }

        public List<string> ColorCodes { get; set; }

        public Decimal? SliderMinPrice { get; set; }

        public Decimal? SliderMaxPrice { get; set; }

        public List<Translation> Translations { get; set; }
        public Int32? TotalItemsCount { get; set; }
        public string ParentColorName { get; set; }
        public int? CustomerID { get; set; }
        public string CustomerName { get; set; }

        public string SupplierName { get; set; }
    }
}
