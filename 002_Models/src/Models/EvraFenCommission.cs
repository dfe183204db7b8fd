/*
 * Describes a per-customer commission with an optional validity window and a list of rates, each
 * keyed back by EvraFenCommissionID and tied to a product price position.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
namespace Models
{
    
    public class EvraFenCommission : BaseClass
    {
        public int? EvraFenCommissionID { get; set; }
        [Required]
        public int? CustomerID { get; set; }
        public string CustomerName { get; set; }
        public DateTime? ValidFrom { get; set; }
        public DateTime? ValidTo { get; set; }
        public List<EvraFenCommissionRate> EvraFenCommissionRates { get; set; }

    }
   public  class EvraFenCommissionRate : BaseClass
   {
        public int? EvraFenCommissionRateID { get; set; }
        public int? EvraFenCommissionID { get; set; }
        [Required]
        [Range(0, double.MaxValue)]
        public double? Percentage { get; set; }
        /// <summary>
        /// Position must be 1 to 10 inclusive when validated; 0 or 11 fail, and null fails through
        /// Required.
        /// </summary>
        [Required]
        [Range(1, 10)]
        public int? ProductPricePosition { get; set; }
   }
}
