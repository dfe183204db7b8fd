/*
 * One printed logo on an order item, with its type, colors, position and print price description.
 * Its cost parts are print price, screen charges, setup, handling and tool cost, plus a total
 * handling cost. The handling type is given as an ID, a code and a name.
 */
namespace Models
{    
    public class SapOrderLogo
    {
        public int? OrderLogoID { get; set; }
        public int? NumberOfColors { get; set; }
        public int? LogoTypeID { get; set; }
        public string LogoTypeName { get; set; }
        public string PrintPriceDescription { get; set; }
        public int? LogoPositionID { get; set; }
        public decimal? ProductPrintPrice { get; set; }
        public decimal? ScreenChargesCost { get; set; }
        public decimal? SetupCost { get; set; }
        public decimal? HandlingCost { get; set; }
        public int? HandlingCostTypeID { get; set; }
        public string HandlingCostTypeCode { get; set; }
        public string HandlingCostTypeName { get; set; }
        public decimal? TotalHandlingCost { get; set; }
        public decimal? ToolCost { get; set; }
        
    }  
}
