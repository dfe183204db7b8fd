/*
 * Links a product to a logo position with optional height and width. Range rejects negative sizes
 * but lets null through, and 0 passes.
 */
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class Product_LogoPosition : BaseClass
    {
        public int? ProductID { get; set; }
        [Required]
        public int? LogoPositionID { get; set; }
        [Range(0, double.MaxValue)]
        public double? LogoHeight { get; set; }
        [Range(0, double.MaxValue)]
        public double? LogoWidth { get; set; }
        public bool? isDefault { get; set; }
        public string Description { get; set; }
    }
}
