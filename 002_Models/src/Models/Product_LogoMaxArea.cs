/*
 * Maximum logo area on a product, with width, height, diameter and surface measures, a description
 * and a default flag. LogoMaxAreaID is required.
 */
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class Product_LogoMaxArea : BaseClass
    {
        public int? ProductID { get; set; }

        [Required]
        public  int? LogoMaxAreaID { get; set; }

        public double? Width { get; set; }

        public double? Height { get; set; }

        public double? Diameter { get; set; }

        public double? Surface { get; set; }

        public bool? isDefault { get; set; }

        public string Description { get; set; }

    }
}
