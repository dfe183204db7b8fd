/*
 * Describes a supplier with contact, address and currency data, parent and creator links, and
 * flags such as IsDeleted, IsEditable and IsDeletable, on top of BaseClass. Validation caps most
 * text fields at 100 characters.
 */
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class Supplier : BaseClass
    {
        public int SupplierID { get; set; }
        /// <summary>
        /// Name is the only required member; Required with default settings rejects null, empty and
        /// whitespace-only names, and StringLength caps it at 100.
        /// </summary>
        [Required]
        [StringLength(100)]
        public string Name { get; set; }
        [StringLength(100)]
        public string ContactName { get; set; }
        [StringLength(100)]
        public string Email { get; set; }
        [StringLength(100)]
        public string PhoneNumber { get; set; }
        [StringLength(100)]
        public string MobileNumber { get; set; }
        /// <summary>
        /// CurrencyID and the Currency object are separate members, and nothing here keeps them in
        /// step.
        /// </summary>
        public int? CurrencyID { get; set; }
        public Currency Currency { get; set; }
        /// <summary>
        /// Address allows up to 500 characters, more than the other text fields.
        /// </summary>
        [StringLength(500)]
        public string Address { get; set; }
        [StringLength(100)]
        public string City { get; set; }
        [StringLength(100)]
        public string PostalCode { get; set; }
        /// <summary>
        /// Country allows at most two characters, so a longer value fails validation; null passes.
        /// </summary>
        [StringLength(2)]
        public string Country { get; set; }
        public int? QualityLevel { get; set; }
        [StringLength(100)]
        public string WebsiteURL { get; set; }
        public int? TotalItemsCount { get; set; }
        public int? CustomerID { get; set; }
        public bool? IsDeleted { get; set; }
        public int? ParentSupplierID { get; set; }
        public int? CreatedByCustomerID { get; set; }
        public string CustomerName { get; set; }
        public bool? IsEditable { get; set; }
        public string SupplierAction { get; set; }
        public bool? IsDeletable { get; set; }

    }
}
