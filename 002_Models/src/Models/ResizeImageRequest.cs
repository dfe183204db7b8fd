/*
 * Carries an image ID, a target width and height, a new name and a customer-image flag; Required
 * cannot fail on the non-nullable int and bool members, so an omitted Width reads as 0.
 */
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class ResizeImageRequest
    {
        
        [Required]
        public int ProductImageID { get; set; }

        [Required]
        public int Width { get; set; }

        [Required]
        public int Height { get; set; }

        [Required]
        public string NewImageName { get; set; }

        [Required]
        public bool isCustomerImage { get; set; }
    }
}
