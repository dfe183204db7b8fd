/*
 * Describes an exchange-rate list, with optional validity dates and customer, holding per-currency
 * rates that point back to it through CurrencyExchangeRateListID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;


namespace Models
{
    public class CurrencyExchangeRateList : BaseClass
    {
        public int? CurrencyExchangeRateListID { get; set; }
        public DateTime? ValidFrom { get; set; }
        public DateTime? ValidTo { get; set; }
        public int? CustomerID { get; set; }
        public List< CurrencyExchangeRate> CurrencyExchangeRates { get; set; }
    }
    public class CurrencyExchangeRate : BaseClass
    {
        public int? CurrencyExchangeRateID { get; set; }
        public int? CurrencyExchangeRateListID { get; set; }
        [Required]
        public int? CurrencyID { get; set; }
        public string CurrencyCode { get; set; }
        /// <summary>
        /// Validation rejects a null or negative rate; zero passes because the range is inclusive.
        /// </summary>
        [Required]
        [Range(0,double.MaxValue)]
        public decimal? ExchangeRate { get; set; }
    }
}
