/*
 * Holds one category as nullable fields. ParentID and the SubCategories list let categories form a
 * tree, with links to webshops, translations and a supplier's own category ID.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class Category : BaseClass
    {
        public int? CategoryID { get; set; }
        public int? ParentID { get; set; }
        public int? CustomerID { get; set; }
        /// <summary>
        /// StringLength caps ImageName at 100 characters only when a validator runs. A null name
        /// passes, and ImageURL has no cap.
        /// </summary>
        [StringLength(100)]
        public string ImageName { get; set; }
        public string ImageURL { get; set; }
        [StringLength(100)]
        public string IconName { get; set; }
        public string IconURL { get; set; }
        public int? Position { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string MetaDescription { get; set; }
        public int? ProductsCount { get; set; }
        public int? ProductsMainCount { get; set; }
        public bool? ExistsOnCustomerWebshop { get; set; }

        public List<Customer> Webshops { get; set; }
        public List<Category> SubCategories { get; set; }
        public List<Translation> Translations { get; set; }

        public int? SupplierID { get; set; }
        public string SupplierCategoryID { get; set; }

        public int? TotalItemsCount { get; set; }
    }
}
