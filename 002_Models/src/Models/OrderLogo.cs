/*
 * Carries one logo placed on an order item: the logo type, position and maximum area, each as an
 * ID plus a display text, the artwork file, comments and a set of charges. Each charge appears
 * twice, once with a Cost prefix and once without. The class only stores these values and computes
 * none of them from another. Only NumberOfColors and LogoTypeID are required.
 */
#region Using Directives

using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Generic;
#endregion

namespace Models
{
    public class OrderLogo : BaseClass
    {
        public Int32? OrderLogoID { get; set; }

        public Int32? OrderItemID { get; set; }

        /// <summary>
        /// Required rejects only null here. With no Range attribute, 0 or a negative count still
        /// passes.
        /// </summary>
        [Required]
        public Int32? NumberOfColors { get; set; }

        [Required]
        public Int32? LogoTypeID { get; set; }

        public string LogoTypeName { get; set; }

        public string PrintPriceDescription { get; set; }

        public Int32? LogoPositionID { get; set; }

        public string LogoPositionDescription { get; set; }

        public Int32? LogoMaxAreaID { get; set; }

        public string LogoMaxAreaDescription { get; set; }

        /// <summary>
        /// Limits the name to 100 characters, but without Required a null or empty name passes.
        /// </summary>
        [StringLength(100)]
        public string FileName { get; set; }

        public string FileURL { get; set; }

        public string LogoPositionComment { get; set; }

        public string Comment { get; set; }

        public Boolean? isEmailLogoLater { get; set; }

        public Decimal? CostProductPrintPrice { get; set; }

        public Decimal? ProductPrintPrice { get; set; }

        public Decimal? CostScreenChargesCost { get; set; }

        public Decimal? ScreenChargesCost { get; set; }

        public Decimal? CostSetupCost { get; set; }

        public Decimal? SetupCost { get; set; }

        public Decimal? CostHandlingCost { get; set; }

        public Decimal? HandlingCost { get; set; }

        public Int32? HandlingCostTypeID { get; set; }

        public string HandlingCostTypeCode { get; set; }

        public string HandlingCostTypeName { get; set; }

        /// <summary>
        /// Stored apart from HandlingCost; nothing here derives it from HandlingCost or the
        /// handling cost type.
        /// </summary>
        public Decimal? CostTotalHandlingCost { get; set; }
        public Decimal? TotalHandlingCost { get; set; }

        public Decimal? CostToolCost { get; set; }

        public Decimal? ToolCost { get; set; }

        /// <summary>
        /// Null until assigned, so check it before iterating.
        /// </summary>
        public List<OrderLogoColor> OrderLogoColors { get; set; }
    }
}
