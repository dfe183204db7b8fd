/*
 * Stores one customer's fee percentage for a product price; the customer and percentage are
 * required, and the percentage may not be negative.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class ProductPriceCustomerFee : BaseClass
    {
        public int? ProductPriceCustomerFeeID { get; set; }
        public int? ProductPriceID { get; set; }
        [Required]
        public int? CustomerID { get; set; }
        public string CustomerName { get; set; }
        [Required]
        [Range(0, Double.MaxValue)]
        public double? CustomerFeePercentage { get; set; }
    }


}
