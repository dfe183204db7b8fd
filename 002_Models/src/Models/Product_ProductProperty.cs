/*
 * Links a product to a property and holds the product options listed under it; only
 * ProductPropertyID is marked required.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class Product_ProductProperty : BaseClass
    {
        public int? ProductID { get; set; }
        [Required]
        public int? ProductPropertyID { get; set; }

        public string Name { get; set; }

        public List<Product_ProductOption> ProductOptions { get; set; }
    }
}
