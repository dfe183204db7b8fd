/*
 * Links a customer to a product with approval, image and publication flags; only CustomerID is
 * marked required, so a null ProductID passes validation.
 */
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class Customer_Product : BaseClass
    {
        [Required]
        public int? CustomerID { get; set; }
        public int? ProductID { get; set; }
        public string CustomerName { get; set; }
        public bool? isApproved { get; set; }
        public string ImageName { get; set; }
        public string ImageURL { get; set; }
        public string DomainName { get; set; }
        public bool? isOriginalProductPublished { get; set; }
        public bool? IsCPDataAvailable { get; set; }

    }
}
