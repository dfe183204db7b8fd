/*
 * Prices one logo on a cart item: its printing method and color count, position and maximum area,
 * print, screen, setup, handling and tool costs, totals, and the uploaded file names, comments and
 * logo colors.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class ShoppingCartItemLogoPrice
    {
        public int? PrintPriceID { get; set; }
        /// <summary>
        /// Both required members are non-nullable ints, so they always hold a value, zero when
        /// unset.
        /// </summary>
        [Required]
        public int NumberOfColors { get; set; }
        [Required]
        public int LogoTypeID { get; set; } // LogoTypeID is mapped to PrintingMethodID
        public int? ProductPrintPriceID { get; set; } // Used for order history and storing order data

        public int? ProductionLinePrintPriceID { get; set; }
        public string LogoTypeName { get; set; }
        public string PrintPriceDescription { get; set; }

        public decimal? ProductPrintPrice { get; set; }
        public decimal? TotalProductPrintPrice { get; set; }
        public decimal? ScreenChargesCost { get; set; }
        public decimal? SetupCost { get; set; }
        public decimal? HandlingCost { get; set; }
        /// <summary>
        /// The handling cost type is kept as ID, code and name side by side.
        /// </summary>
        public int? HandlingCostTypeID { get; set; }
        public string HandlingCostTypeCode { get; set; }
        public string HandlingCostTypeName { get; set; }
        public decimal? TotalHandlingCost { get; set; }
        public decimal? ToolCost { get; set; }
        public bool? isFixedLogo { get; set; }
        public decimal? TotalLogoPrice { get; set; }

        public int? LogoPositionID { get; set; }
        public string LogoPositionDescription { get; set; } // Mapped to Description of LogoPositions table

        public int? LogoMaxAreaID { get; set; }
        public string LogoMaxAreaDescription { get; set; } // Mapped to LogoSize of LogoSizes table
        /// <summary>
        /// Stored file names over 100 characters fail validation; FileNameOriginal has no such
        /// limit.
        /// </summary>
        [StringLength(100)]
        public string FileName { get; set; }
        public string FileNameOriginal { get; set; }
        public string LogoPositionComment { get; set; }
        public string Comment { get; set; }
        public List<OrderLogoColor> OrderLogoColors { get; set; }
    }
}
