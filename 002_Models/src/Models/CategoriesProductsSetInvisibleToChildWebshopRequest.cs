/*
 * Lists categories and products to hide from a parent customer's child webshop. Both IDs are
 * nullable, so [Required] rejects a request that lacks either one.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
   public class CategoriesProductsSetInvisibleToChildWebshopRequest
    {
        [Required]
        public int? ParentCustomerID { get; set; }

        [Required]
        public int? ChildCustomerID { get; set; }

        public List<int> Categories { get; set; }

        public List<int> Products { get; set; }
    }
}
