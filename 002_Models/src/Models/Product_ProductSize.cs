/*
 * Links a product to a size, requiring both ProductSizeID and an MOQ of 0 or more.
 */
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class Product_ProductSize : BaseClass
    {
        public int? ProductID { get; set; }
        [Required]
        public int? ProductSizeID { get; set; }
        [Required]
        [Range(0, int.MaxValue)]
        public int? MOQ { get; set; }
        public string Name { get; set; }
    }
}
