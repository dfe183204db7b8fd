/*
 * Links a product to an option with a required MOQ of 0 or more, an isDefault flag and a name.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class Product_ProductOption : BaseClass
    {
        public int? ProductID { get; set; }
        [Required]
        public int? ProductOptionID { get; set; }
        [Required]
        [Range(0, int.MaxValue)]
        public int? MOQ { get; set; }
        public bool? isDefault { get; set; }
        public string Name { get; set; }
    }
}
