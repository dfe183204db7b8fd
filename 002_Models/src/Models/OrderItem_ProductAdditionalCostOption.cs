/*
 * Stores one chosen option of an additional cost on an order item. Only
 * ProductAdditionalCostOptionID is required, since null fails Required.
 */
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class OrderItem_ProductAdditionalCostOption : BaseClass
    {
        public int? OrderItemID { get; set; }
        [Required]
        public int? ProductAdditionalCostOptionID { get; set; }

        public decimal? CostPrice { get; set; }
        public decimal? Price { get; set; }

        public string Name { get; set; }        
    }
}
