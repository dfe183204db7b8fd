/*
 * Defines one print option on a product price: logo type, colour count, position and area, the
 * print price and its extra charges, with flags and translations. Unlike ProductionLinePrintPrice,
 * it carries validation attributes on the counts and charges.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
#endregion

namespace Models
{
    public class ProductPrintPrice : BaseClass
    {
        public Int32? ProductPrintPriceID { get; set; }

        public Int32? ProductPriceID { get; set; }

        [Required]
        public Int32? LogoTypeID { get; set; }

        public string LogoTypeName { get; set; }

        public string LogoTypeCode { get; set; }

        /// <summary>
        /// Required plus Range: null fails, 0 passes as a valid count, and -1 fails.
        /// </summary>
        [Required]
        [Range(0, Int32.MaxValue)]
        public Int32? NumberOfColors { get; set; }

        public Int32? LogoPositionID { get; set; }

        public string LogoPositionDescription { get; set; }

        public Int32? LogoMaxAreaID { get; set; }

        public string LogoMaxAreaDescription { get; set; }

        /// <summary>
        /// Price is required and must be 0 or more. The charges below share the Range rule but may
        /// be null.
        /// </summary>
        [Required]
        [Range(0, Double.MaxValue)]
        public Decimal? Price { get; set; }

        [Range(0, Double.MaxValue)]
        public Decimal? ScreenChargesCost { get; set; }

        [Range(0, Double.MaxValue)]
        public Decimal? SetupCost { get; set; }

        [Range(0, Double.MaxValue)]
        public Decimal? HandlingCost { get; set; }

        /// <summary>
        /// The handling cost type is held as an ID, a code and a name, each set separately.
        /// </summary>
        public Int32? HandlingCostTypeID { get; set; }

        public string HandlingCostTypeCode { get; set; }

        public string HandlingCostTypeName { get; set; }

        [Range(0, Double.MaxValue)]
        public Decimal? ToolCost { get; set; }

        public Boolean? isFixedLogo { get; set; }

        public Boolean? isDefault { get; set; }

        public string Description { get; set; }

        public string MaxBrandingArea { get; set; }

        public Boolean? DisableLogoColors { get; set; }

        public List<Translation> Translations { get; set; }

        public Int32? SupplierPrintTechniqueID { get; set; }
    }
}
