/*
 * Records one additional cost on an order item, with cost and sale prices, its cost type and a
 * nested list of chosen options.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class OrderItem_ProductAdditionalCost : BaseClass
    {
        public int? OrderItemID { get; set; }
        /// <summary>
        /// Both IDs are int?, so Required can reject a missing value. The prices carry no check.
        /// </summary>
        [Required]
        public int? ProductAdditionalCostID { get; set; }

        public decimal? CostPrice { get; set; }
        public decimal? Price { get; set; }


        public string Name { get; set; }
        [Required]
        public int? ProductAdditionalCostTypeID { get; set; }
        public string CostTypeCode { get; set; }
        public string CostTypeName { get; set; }


        public decimal? CurrentOrdPrice { get; set; }

        public List<OrderItem_ProductAdditionalCostOption> ProductAdditionalCostOptions { get; set; }
    }
}
