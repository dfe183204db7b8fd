/*
 * Holds one set of print charges tied to a ProductionLinePrice through ProductionLinePriceID, with
 * most of ProductPrintPrice's fields.
 */
#region Using Directives

using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
#endregion

namespace Models
{
    public class ProductionLinePrintPrice : BaseClass
    {
        public Int32? ProductionLinePrintPriceID { get; set; }

        public Int32? ProductionLinePriceID { get; set; }
        
        /// <summary>
        /// Unlike ProductPrintPrice, none of these properties carries Required or Range, so null or
        /// negative counts and charges pass validation.
        /// </summary>
        public Int32? LogoTypeID { get; set; }
        
        public string LogoTypeName { get; set; }
        
        public Int32? NumberOfColors { get; set; }
        
        public Int32? LogoPositionID { get; set; }
        
        public string LogoPositionDescription { get; set; }

        public Int32? LogoMaxAreaID { get; set; }

        public string LogoMaxAreaDescription { get; set; }

        public Decimal? Price { get; set; }
        
        public Decimal? ScreenChargesCost { get; set; }
        
        public Decimal? SetupCost { get; set; }

        public Decimal? HandlingCost { get; set; }
        /// <summary>
        /// The handling cost type comes as an ID, a code and a name, and nothing here keeps them
        /// consistent.
        /// </summary>
        public Int32? HandlingCostTypeID { get; set; }
        public string HandlingCostTypeCode { get; set; }
        public string HandlingCostTypeName { get; set; }

        public Decimal? ToolCost { get; set; }
        
        public Boolean? isFixedLogo { get; set; }
        
        public String Description { get; set; }
    }
}
