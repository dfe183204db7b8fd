/*
 * Carries updates for one suborder: its required ID and the order item updates within it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class SuborderUpdate : BaseClass
    {
        [Required]
        public int SuborderID { get; set; }
        public List<OrderItemUpdate> OrderItems { get; set; }
    }
}
