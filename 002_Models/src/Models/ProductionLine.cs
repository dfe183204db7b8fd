/*
 * Models one production line of a product: production and delivery dates, currency settings,
 * packing figures, quantity and discount values, lock and audit fields, notes, and child lists of
 * prices and additional costs. No validation attributes are set, so every value here, including
 * the nested lists, may be null.
 */
namespace Models
{
    #region Using Directives

    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Collections.Generic;
    #endregion

    public class ProductionLine : BaseClass
    {
        public Int32? ProductionLineID { get; set; }

        public Int32? ProductID { get; set; }

        public DateTime? ProductionDate { get; set; }

        public Int32? ProductionStartsInNumberOfDays { get; set; }

        public DateTime? DeliveryDate { get; set; }

        /// <summary>
        /// Two currency IDs are kept apart and may differ, and CurrencyCode and CurrencySymbol are
        /// plain strings that this class does not tie to either ID.
        /// </summary>
        public Int32? CurrencyID { get; set; }

        public Int32? PrintPricesCurrencyID { get; set; }

        public string CurrencyCode { get; set; }

        public string CurrencySymbol { get; set; }

        public Int32? PiecesPerUnit { get; set; }

        public Double? UnitWeight { get; set; }

        public Int32? UnitsPerCarton { get; set; }

        public Int32? Quantity { get; set; }

        public Int32? QuantityForFixedLogoProducts { get; set; }
        public Int32? QuantityForFixedLogoProducts2 { get; set; }

        public Int32? NextPriceDropPercentage { get; set; }

        public Int32? NextPriceDropQuantity { get; set; }

        public DateTime? ProductionLineCreationDate { get; set; }

        public Double? DiscountPercentage { get; set; }

        public Boolean? IsLogoDisabled { get; set; }

        public Double? VATPercentageToInclude { get; set; }

        public DateTime? LastUpdateDate { get; set; }

        public Int32? LastUpdatedByUserID { get; set; }

        public string LastUpdatedByUserName { get; set; }

        public Boolean? isLocked { get; set; }

        public String InternalNote { get; set; }

        public String ProductionStartedNote { get; set; }

        public String ProductionCompletedNote { get; set; }

        /// <summary>
        /// Neither child list is initialized here, so both stay null until assigned.
        /// </summary>
        public List<ProductionLinePrice> ProductionLinePrices { get; set; }

        public List<ProductionLine_ProductAdditionalCost> ProductionLineAdditionalCosts { get; set; }

        public Int32? TotalItemsCount { get; set; }
    }
}
