using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class ProductBatchColorsSizesRequest
    {
        public int? CustomerID { get; set; } // logged in user's CustomerID
        [Required]
        public int ProductID { get; set; } // primary product
    }
}
