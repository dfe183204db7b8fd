/*
 * Holds an undersupplier's contact and address details for a customer and supplier, with each text
 * field capped by StringLength, plus a QualityLevel and a total count.
 */
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class Undersupplier : BaseClass
    {
        /// <summary>
        /// UndersupplierID, CustomerID and SupplierID are plain ints and default to 0 when not set.
        /// </summary>
        public int UndersupplierID { get; set; }
        public int CustomerID { get; set; }
        [StringLength(150)]
        public string Name { get; set; }
        [StringLength(100)]
        public string ContactName { get; set; }
        [StringLength(100)]
        public string Email { get; set; }
        [StringLength(100)]
        public string PhoneNumber { get; set; }
        [StringLength(100)]
        public string MobileNumber { get; set; }
        [StringLength(500)]
        public string Address { get; set; }
        [StringLength(100)]
        public string City { get; set; }
        [StringLength(100)]
        public string PostalCode { get; set; }
        /// <summary>
        /// StringLength(2) sets only a maximum, so a Country of "" or one character also passes.
        /// </summary>
        [StringLength(2)]
        public string Country { get; set; }
        public int? QualityLevel { get; set; }
        [StringLength(100)]
        public string WebsiteURL { get; set; }
        public int? TotalItemsCount { get; set; }
        public int SupplierID { get; set; }
    }
}
