/*
 * Links an order item to a governmental cost, with its price, name and cost type.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class OrderItem_ProductGovernmentalCost : BaseClass
    {
        public int? OrderItemID { get; set; }
        [Required]
        public int? ProductGovernmentalCostID { get; set; }
        /// <summary>
        /// A null price passes the Range check; a negative one fails validation.
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal? Price { get; set; }
        public string Name { get; set; }
        [Required]
        public int? ProductAdditionalCostTypeID { get; set; }
        public string CostTypeCode { get; set; }
        public string CostTypeName { get; set; }
        public decimal? CurrentOrdPrice { get; set; }

    }
}
