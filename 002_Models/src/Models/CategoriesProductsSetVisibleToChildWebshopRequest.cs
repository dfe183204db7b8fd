/*
 * Lists categories and products to show in a parent customer's child webshop. The flags for also
 * including subcategories and products both default to false when they are omitted.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class CategoriesProductsSetVisibleToChildWebshopRequest
    {
        [Required]
        public int ParentCustomerID { get; set; }

        [Required]
        public int ChildCustomerID { get; set; }

        public bool IncludeSubcategories { get; set; }

        public bool IncludeProducts { get; set; }

        public List<int> Categories { get; set; }

        public List<int> Products { get; set; }
    }
}
