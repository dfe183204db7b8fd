/*
 * Profit breakdown for one order item. It holds a cost price and, for each of four parties
 * (supplier, commission, parent customer and customer), a percentage for the product price, a
 * percentage for the print price and an amount.
 */
namespace Models
{    
    public class OrderItemProfit 
    {
        public int? OrderItemID { get; set; }
        public decimal? CostPriceAmount { get; set; }
        /// <summary>
        /// The percentages are doubles and the amounts are decimals, so any arithmetic that mixes
        /// them needs an explicit conversion.
        /// </summary>
        public double? ProductPriceSupplierProfitPercentage { get; set; }//Percentage
        public double? PrintPriceSupplierProfitPercentage { get; set; }//Percentage
        public decimal? SupplierProfitAmount { get; set; }
        public double? ProductPriceEvraFenCommissionPercentage { get; set; }//Percentage
        public double? PrintPriceEvraFenCommissionPercentage { get; set; }//Percentage
        public decimal? EvraFenCommissionAmount { get; set; }
        public double? ProductPriceParentCustomerFeePercentage { get; set; }//Percentage
        public double? PrintPriceParentCustomerFeePercentage { get; set; }//Percentage
        public decimal? ParentCustomerFeeAmount { get; set; }
        public double? ProductPriceCustomerFeePercentage { get; set; }//Percentage
        public double? PrintPriceCustomerFeePercentage { get; set; }//Percentage
        public decimal? CustomerFeeAmount { get; set; }
        
    }    
}
