/*
 * Value types for brands: ProductBrand is the input for saving a brand and carries an IsUpdate
 * char, GetProductBrand adds the brand ID and an image path for reading, and BrandCount pairs a
 * brand with its product total. Because they are structs, they are copied on assignment and can
 * never be null.
 */
using System.ComponentModel.DataAnnotations;


namespace Models
{
    public struct ProductBrand
    {
        
        [Required]
        public string BrandName { get; set; }

        [Required]
        public string BrandDescription { get; set; }

        

        [Required]
        public bool IsActive { get; set; }
        public char IsUpdate { get; set; }

        public string ImageName { get; set; }
    }

    public struct GetProductBrand
    {
       

        public string BrandName { get; set; }

        
        public string BrandDescription { get; set; }



      
        public bool IsActive { get; set; }

        public int BrandId { get; set; }
        public string ImageName { get; set; }
        public string ImagePath { get; set; }
    }
    public struct BrandCount
    {


        public string BrandName { get; set; }


        public int TotalProducts { get; set; }

        public int BrandId { get; set; }
    }
}
