/*
 * Describes a supplier's profit arrangement for a customer, with an optional validity window and a
 * list of rates keyed back by SupplierProfitID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
namespace Models
{

   public class SupplierProfitRate : BaseClass
   {
       public int? SupplierProfitRateID { get; set; }
       public int? SupplierProfitID { get; set; }
       /// <summary>
       /// Percentage has no upper bound besides double.MaxValue; negative values and null fail
       /// validation.
       /// </summary>
       [Required]
       [Range(0, Double.MaxValue)]
       public double? Percentage { get; set; }
       /// <summary>
       /// Same inclusive 1 to 10 position range as the commission rates.
       /// </summary>
       [Required]
       [Range(1, 10)]
       public int? ProductPricePosition { get; set; }
   }
   public class SupplierProfit : BaseClass
    {
        public int? SupplierProfitID { get; set; }
        [Required]
        public int? SupplierID { get; set; }
        public string SupplierName { get; set; }
        [Required]
        public int? CustomerID { get; set; }
        public string CustomerName { get; set; }
        public DateTime? ValidFrom { get; set; }
        public DateTime? ValidTo { get; set; }
        public List<SupplierProfitRate> SupplierProfitRates { get; set; }

    }
}
