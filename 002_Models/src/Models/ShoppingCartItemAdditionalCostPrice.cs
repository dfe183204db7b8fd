/*
 * Prices one additional cost on a cart item: its type, total weight, base price, an optional
 * chosen option with its price, a total and the order item options.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class ShoppingCartItemAdditionalCostPrice
    {
        /// <summary>
        /// The only member marked Required; as a non-nullable int it always holds a value, zero by
        /// default.
        /// </summary>
        [Required]
        public int ProductAdditionalCostID { get; set; }
        public string AdditionalCostName { get; set; }

        public int? ProductAdditionalCostTypeID { get; set; }
        public string AdditionalCostTypeCode { get; set; }
        public string AdditionalCostTypeName { get; set; }

        public double? TotalWeight { get; set; }

        public decimal? AdditionalCostPrice { get; set; }
        public int? ProductAdditionalCostOptionID { get; set; }
        public string AdditionalCostOptionName { get; set; }
        public decimal? AdditionalCostOptionPrice { get; set; }
        public decimal? TotalAdditionalCostPrice { get; set; }
        public List<OrderItem_ProductAdditionalCostOption> ProductAdditionalCostOptions { get; set; }
    }
}
