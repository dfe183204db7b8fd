/*
 * Holds an image name with a supplier ID and manual product ID.
 */
namespace Models
{
    public class ProductImageData
    {
        public string ImageName { get; set; }
        public int SupplierID { get; set; }
        public string ProductIdManual { get; set; }
    }
}
