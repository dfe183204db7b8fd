/*
 * Profit totals at order level. OrderProfit holds, in one currency, the cost price and four party
 * amounts, each both without and with VAT, plus the VAT percentage. OrdersProfit extends it for
 * reports over many orders. It adds order counts split between the web shop and child shops, and a
 * report URL.
 */
using System;

namespace Models
{    
    public class OrdersProfit : OrderProfit
    {
        public int? NumberOfOrders { get; set; }
        public int? NumberOfOrdersOnWebShop { get; set; }
        public int? NumberOfOrdersOnChildShops { get; set; }
        public String ReportURL { get; set; }
    } 


    public class OrderProfit
    {
        public int? OrderID { get; set; }
        public int? CurrencyID { get; set; }
        public string CurrencyCode { get; set; }
        public double? VATPercentage { get; set; }
        public decimal? CostPriceAmount { get; set; }
        public decimal? CostPriceAmountWithVAT { get; set; }
        public decimal? SupplierProfitAmount { get; set; }
        public decimal? SupplierProfitAmountWithVAT { get; set; }
        public decimal? EvraFenCommissionAmount { get; set; }
        public decimal? EvraFenCommissionAmountWithVAT { get; set; }
        public decimal? ParentCustomerFeeAmount { get; set; }
        public decimal? ParentCustomerFeeAmountWithVAT { get; set; }
        public decimal? CustomerFeeAmount { get; set; }
        public decimal? CustomerFeeAmountWithVAT { get; set; }
        
    }
}
