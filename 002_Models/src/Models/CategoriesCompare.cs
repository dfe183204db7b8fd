using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    /// <summary>
    /// Compares two categories, each paired with an optional customer. Both CategoryID values are
    /// non-nullable ints, so [Required] always passes on them and an omitted ID arrives as 0. The
    /// three product lists split the two categories into those in both, only in the first, and only
    /// in the second.
    /// </summary>
    public class CategoriesCompare
    {

        /// <summary>
        /// Customer That One is going to compare
        /// </summary>        
        public int? CustomerID1 { get; set; }
        public string CustomerName1 { get; set; }

        /// <summary>
        /// Category That One is going to compare
        /// </summary>        
        [Required]
        public int CategoryID1 { get; set; }
        public string CategoryName1 { get; set; }
        /// <summary>
        /// Kept separately from Category1Products; nothing here keeps the count and the list in
        /// step.
        /// </summary>
        public int? Category1NumberOfProducts { get; set; }

        /// <summary>
        /// Customer That One is going to compare with
        /// </summary>        
        public int? CustomerID2 { get; set; }
        public string CustomerName2 { get; set; }


        /// <summary>
        /// Category That One is going to compare with
        /// </summary>        
        [Required]
        public int CategoryID2 { get; set; }

        public string CategoryName2 { get; set; }
        /// <summary>
        /// Likewise independent of Category2Products.Count.
        /// </summary>
        public int? Category2NumberOfProducts { get; set; }


        /// <summary>
        /// Contains all products of CategoryID1
        /// </summary>        
        public List<ProductPreview> Category1Products { get; set; }

        /// <summary>
        /// Contains all products of CategoryID2
        /// </summary>        
        public List<ProductPreview> Category2Products { get; set; }


        /// <summary>
        /// The number of all products that are both in CategoryID1 And in CategoryID2
        /// </summary>
        public int? NumberOfProductsInBothCategories { get; set; }

        /// <summary>
        /// Products that are both in CategoryID1 And in CategoryID2
        /// </summary>
        public List<ProductPreview> ProductsInBothCategories { get; set; }


        /// <summary>
        /// The number of all products that are in CategoryID1 but are not in CategoryID2
        /// </summary>
        public int? NumberOfProductsOnlyInCategory1 { get; set; }

        /// <summary>
        /// Products that are in CategoryID1 but are not in CategoryID2
        /// </summary>
        public List<ProductPreview> ProductsOnlyInCategory1 { get; set; }


        /// <summary>
        /// The number of all products that are in CategoryID2 but are not in CategoryID1
        /// </summary>
        public int? NumberOfProductsOnlyInCategory2 { get; set; }

        /// <summary>
        /// Products that are in CategoryID2 but are not in CategoryID1
        /// </summary>
        public List<ProductPreview> ProductsOnlyInCategory2 { get; set; }

    }
}
