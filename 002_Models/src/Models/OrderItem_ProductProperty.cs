/*
 * Pairs a required product property ID with its name and a list of options for an order item.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class OrderItem_ProductProperty:BaseClass
    {
        [Required]
        public int? ProductPropertyID { get; set; }

        public string Name { get; set; }

        public List<OrderItem_ProductOption> ProductOptions { get; set; }
    }
}
