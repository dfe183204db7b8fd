/*
 * Links an order item to a chosen product option; only the option ID is required.
 */
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class OrderItem_ProductOption : BaseClass
    {
        public int? OrderItemID { get; set; }
        [Required]
        public int? ProductOptionID { get; set; }
        public string Name { get; set; }
    }
}
