/*
 * Holds one user's account, contact, invoice and delivery address, role, customer, supplier and
 * webshop data as a flat set of properties on top of BaseClass. Validation attributes apply only
 * to LanguageID, CurrencyID, Email and UserName; no other member carries one. Several values
 * appear both as an ID and as text, such as Country with CountryID and CountryName, and the class
 * itself does not keep such pairs consistent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class User : BaseClass
    {
        public int? UserID { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        
        public string JobPosition { get; set; }

        public string WorkSite { get; set; }
        public string CompanyName { get; set; }
        public int? CustomerID { get; set; }

        public string CustomerName { get; set; }

        /// <summary>
        /// LanguageID and CurrencyID are non-nullable ints, so an unset value is 0 rather than
        /// null.
        /// </summary>
        [Required]
        public int LanguageID { get; set; }
        [Required]
        public int CurrencyID { get; set; }
        public string PhoneNumber { get; set; }
        /// <summary>
        /// Email must be present and pass the EmailAddress format check; EmailForInvoices,
        /// DeliveryEmail and ContactEmail carry no such check.
        /// </summary>
        [Required]
        [EmailAddress]
        public string Email { get; set; }
        public string EmailForInvoices { get; set; }
        /// <summary>
        /// Required rejects an empty or whitespace-only UserName as well as null.
        /// </summary>
        [Required]
        public string UserName { get; set; }
        public string Address { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string City { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
        public int? CountryID { get; set; }
        /// <summary>
        /// The Delivery members repeat the invoice address set (company, address lines one to
        /// three, city, postal code, country text and ID) for a shipping address;
        /// isSameAsInvoiceAddress is a separate nullable flag.
        /// </summary>
        public string DeliveryCompanyName { get; set; }
        public string DeliveryContactPerson { get; set; }
        public string DeliveryAddress { get; set; }
        public string DeliveryAddress2 { get; set; }
        public string DeliveryAddress3 { get; set; }
        public string DeliveryCity { get; set; }
        public string DeliveryPostalCode { get; set; }
        public string DeliveryPhoneNumber { get; set; }
        public string DeliveryCountry { get; set; }
        public int? DeliveryCountryID { get; set; }
        public string DeliveryEmail { get; set; }
        public string DeliveryInstructions { get; set; }
        public string Department { get; set; }
        public string Comment { get; set; }
        public string ImageName { get; set; }
        public string ImageURL { get; set; }
        public string UserType { get; set; }
        /// <summary>
        /// FirstLogin is a plain bool, so it defaults to false, whereas most other flags here are
        /// bool? and can be null as a third state.
        /// </summary>
        public bool FirstLogin { get; set; }
        public string VAT { get; set; }
        public bool? PaymentByInvoice { get; set; }
        public bool? PaymentByCard { get; set; }

        public string HashKey { get; set; }
        public string CountryName { get; set; }

        public string DeliveryCountryName { get; set; }
        /// <summary>
        /// Roles is a list, while RoleId, RoleCode and PreviousRoleCode are single values; the
        /// class does not tie RoleId to an entry in Roles.
        /// </summary>
        public List<Role> Roles { get; set; }
        public int RoleId { get; set; }
        public string RoleCode { get; set; }
        public string PreviousRoleCode { get; set; }
        public string LanguageCode { get; set; }
        public string UserLanguageCode { get; set; }

        public string UserCurrencyCode { get; set; }

        /// <summary>
        /// Tokens, DeliveryAddresses and ProductRoles have no initializer, so each is null until
        /// assigned and must be null-checked before iteration.
        /// </summary>
        public List<string> Tokens { get; set; }
        public int? UserActiveBudgetID { get; set; }
        public string CustomerTheme { get; set; }
        public List<UserDeliveryAddress> DeliveryAddresses { get; set; }
        public List<User_ProductRole> ProductRoles { get; set; }
        public string CustomerImage { get; set; }
        public string DomainName { get; set; }
        public string ContactEmail { get; set; }
        public string ContactNumber { get; set; }
        public bool? isSameAsInvoiceAddress { get; set; }
        public DateTime? UserCreatedDate { get; set; }
        public DateTime? LastActivityDate { get; set; }
        public bool? isTermsAndPolicyAccepted { get; set; }
        public bool? IsRequireUsersApproved { get; set; }
        public bool? RequireUsersApproval { get; set; }
        public int? SupplierID { get; set; }
        public int? UndersupplierID { get; set; }
        public bool? isSupplierAdmin { get; set; }
        public bool? isWebshopDistributor { get; set; }
        public string EANNumber { get; set; }
        public int? TotalItemsCount { get; set; }
        public double? DiscountPercentage { get; set; }
        public bool? IsWebshopDropdownEnableStatus { get; set; }
        public bool? IsOpenBookEnableStatus { get; set; }
        public bool? IsParentAccessing { get; set; }
        public string CustomerWebsite { get; set; }
        public decimal? InactiveDays { get; set; }
        public decimal? InactiveMonths { get; set; }
        public decimal? RewardPoints { get; set; }
        public decimal? InitialReward { get; set; }
        public string InitialPointAdded { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PanNumer { get; set; }
        public string PanImageName { get; set; }
        public string PanImageUrl { get; set; }
        public string GSTImageName { get; set; }
        public string GSTImageUrl { get; set; }
        public string ROCImageName { get; set; }
        public string ROCImageUrl { get; set; }
        public bool? KYCStatus { get; set; }
        public bool? IsParentShop { get; set; }
        public string CampaignName { get; set; }
        public string Salutation { get; set; }

    }
}
