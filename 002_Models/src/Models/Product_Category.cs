/*
 * Links a product to a category, and only CategoryID is required. The names, customer and Position
 * are extra fields with no validation.
 */
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class Product_Category : BaseClass
    {
        public int? ProductID { get; set; }
        [Required]
        public int? CategoryID { get; set; }
        public string Name { get; set; }
        public string SubCategoryName { get; set; }
        public int? CustomerID { get; set; }
        public string CustomerName { get; set; }
        public int? Position { get; set; }
    }
}
