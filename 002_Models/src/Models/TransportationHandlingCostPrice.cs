/*
 * Per-customer handling prices: price per order item and minimum per suborder as nullable
 * decimals, a currency by ID and code, and a validity window whose bounds may each be null.
 */
using System;

namespace Models
{
    public class TransportationHandlingCostPrice
    {
        public int CustomerID { get; set; }
        public string CustomerName { get; set; }
        public decimal? PricePerOrderItem { get; set; }
        public decimal? MinimumPricePerSuborder { get; set; }
        public int CurrencyID { get; set; }
        public string CurrencyCode { get; set; }
        public DateTime? ValidFrom { get; set; }
        public DateTime? ValidTo { get; set; }
    }
}
