/*
 * Defines the customer record and its companion types as plain property bags with no behaviour of
 * their own. Customer gathers identity, address, banking, branding, email template and webshop
 * setting values, plus lists of related records. CustomerLanguage and CustomerCurrency link a
 * customer ID to a language or currency ID, with a Position and an optional default flag. Among
 * the members declared here, only Name and CompanyName carry validation attributes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    /// <summary>
    /// Every property is an auto-property with a public setter, so any caller can overwrite any
    /// value after construction, and nothing keeps related fields, such as an ID and its matching
    /// name, in step.
    /// </summary>
    public class Customer : BaseClass
    {
        /// <summary>
        /// The constructor does no work, so every List property starts as null, not empty; code
        /// that iterates Languages, Currencies or the other lists must check for null first or
        /// assign a list.
        /// </summary>
        public Customer()
        {

        }
        /// <summary>
        /// Nullable, so a Customer object can exist with no ID at all, and this reads as null
        /// rather than 0 until one is set.
        /// </summary>
        public int? CustomerID { get; set; }
        /// <summary>
        /// RequiredAttribute rejects null, an empty string and a whitespace-only string, so a Name
        /// made only of spaces fails validation just as a missing one does.
        /// </summary>
        [Required]
        public string Name { get; set; }
        [Required]
        public string CompanyName { get; set; }
        /// <summary>
        /// The ParentCustomer fields below are separate values from this customer's own fields of
        /// the same kind, such as VAT and ParentCustomerVAT, and setting one never changes the
        /// other.
        /// </summary>
        public int? ParentCustomerID { get; set; }
        public string ParentCustomerDomainName { get; set; }
        public string ParentCustomerName { get; set; }
        public string ParentCustomerAddress { get; set; }
        public string ParentCustomerCity { get; set; }
        public string ParentCustomerPostalCode { get; set; }
        public string ParentCustomerCountryName { get; set; }
        public string ParentCustomerContactNumber { get; set; }
        public string ParentCustomerContactEmail { get; set; }
        public string ParentCustomerVAT { get; set; }
        public string ParentCustomerRegistrationNumber { get; set; }
        public string ParentCustomerBankName { get; set; }
        public string ParentCustomerAccountNumber { get; set; }
        public string ParentCustomerIbanNumber { get; set; }
        public string ParentCustomerSwiftNumber { get; set; }
        public int? SupplierID { get; set; }
        public string SupplierName { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string ZipCode { get; set; }
        public string Country { get; set; }
        public string CountryName { get; set; }
        public string VAT { get; set; }
        public string LayoutColor { get; set; }
        public string FontColor { get; set; }
        public string FontType { get; set; }
        public string ImageName { get; set; }
        public string ImageURL { get; set; }
        public string BackgroundImage { get; set; }
        public string BackgroundImageURL { get; set; }
        public string SapID { get; set; }
        public string LinkFacebook { get; set; }
        public string LinkInstagram { get; set; }
        public string LinkTwitter { get; set; }
        public string LN31ID { get; set; }
        public string LinkLinkedin { get; set; }
        public string LinkGoogleplus { get; set; }
        public string RegistrationNumber { get; set; }
        public string BankName { get; set; }
        public string AccountNumber { get; set; }
        public string IFSC { get; set; }
        public string SwiftNumber { get; set; }
        public string IbanNumber { get; set; }
        /// <summary>
        /// Typed as string, so this carries text rather than a true or false value, unlike the bool
        /// and bool? flags around it.
        /// </summary>
        public string isPrivate { get; set; }
        /// <summary>
        /// These four flags are plain bool, so an unset or omitted value is false; most settings
        /// further down are bool? and can also be null, a third state that readers must decide how
        /// to treat.
        /// </summary>
        public bool ShowFixedPrices { get; set; }
        public bool ShowProductUnits { get; set; }
        public bool AllowOrderSample { get; set; }
        public bool PasswordProtected { get; set; }
        public List<Translation> Translations { get; set; }
        public string CustomersConditionText { get; set; }
        public string CustomersOrderEmailTemplateSubject { get; set; }
        public string CustomersOrderEmailTemplateBody { get; set; }
        public string CustomersFrontPageText { get; set; }
        public string CustomersNewsletter { get; set; }
        public string CustomersWelcomeEmailTemplateSubject { get; set; }
        public string CustomersWelcomeEmailTemplateBody { get; set; }
        public string CustomersMPQEmailTemplateSubject { get; set; }
        public string CustomersMPQEmailTemplateBody { get; set; }
        public string ContactPerson { get; set; }
        public string ContactNumber { get; set; }
        public string ContactEmail { get; set; }
        public int? TotalItemsCount { get; set; }
        public int? TotalClaimsCount { get; set; }
        public int? TotalOrdersCount { get; set; }
        public string DomainName { get; set; }
        /// <summary>
        /// For bool? flags, a test such as isWebShopActive == true evaluates to false when the
        /// value is null, so null and false behave alike there.
        /// </summary>
        public bool? isWebShopActive { get; set; }
        public int? DefaultLanguageID { get; set; }
        public string DefaultLanguageCode { get; set; }
        public int? DefaultCurrencyID { get; set; }
        public string DefaultCurrencyCode { get; set; }
        public int? HomePageCategoryID { get; set; }
        public string HomePageCategoryName { get; set; }
        public bool? FirstSubcategoryRule { get; set; }
        public bool? isSocialMediaSharingEnabled { get; set; }
        public bool? ShowPricesIncludingVAT { get; set; }
        public bool? ShowSupplierRating { get; set; }
        public bool? ShowAdvancedSearchBranding { get; set; }
        public bool? ShowAdvancedSearchColors { get; set; }
        public bool? ShowAdvancedSearchPrices { get; set; }
        public bool? ShowSortByFilter { get; set; }
        public bool? ShowFiltersOnHomePage { get; set; }
        public bool? RequireUsersApproval { get; set; }
        public int? PaymentTermsNumberOfDays { get; set; }
        public int? DefaultInvoiceType { get; set; }
        public bool? PDPNoBrandingConfirmation { get; set; }
        public bool? OrderConfirmationOnlyForISPs { get; set; }
        public bool? EnableProductRoles { get; set; }
        public bool? UseChildCurrencyWhenPossible { get; set; }
        public bool? ShowJoinOrdersOnHomePage { get; set; }
        public bool? UseManualIdWhenSortingByNewestOldest { get; set; }
        public bool? ShowAllProductsInSortByFilter { get; set; }
        public bool? EnableProductTags { get; set; }
        public bool? ShowCategoriesOnHomePage { get; set; }
        public bool? EnableCookiePolicy { get; set; }
        public bool? ChangeDeliveryDateText { get; set; }
        public bool? TreatDeliveryWeeksAsDaysForISPs { get; set; }
        public bool? EnableNewsletterSignupLink { get; set; }
        public bool? IsSendEmailCheckedByDefault { get; set; }
        public string ShopDetailsName { get; set; }
        public bool? IsWebshopDropdown { get; set; }
        public DateTime? CustomerUpdateDate { get; set; }
        public bool? IsOpenBook { get; set; }
        public string SalesEmail { get; set; }
        public string SupportEmail { get; set; }
        public string SalesLinkEmail { get; set; }
        public string ParentCustomerSalesEmail { get; set; }
        public string ParentCustomerSupportEmail { get; set; }
        public string ParentCustomerSalesLinkEmail { get; set; }
        public string Website { get; set; }
        public string ParentCustomerWebsite { get; set; }
        public int? OrderNotificationAlarmWeeks { get; set; }
        public string FavIcon { get; set; }
        public string FavIconURL { get; set; }
        public List<CustomerLanguage> Languages { get; set; }
        public List<CustomerCurrency> Currencies { get; set; }
        public List<Supplier> Suppliers { get; set; }
        public List<Customer_PaymentType> PaymentTypes { get; set; }
        public List<Theme> Themes { get; set; }
        /// <summary>
        /// Child customers are held as BasicCustomer entries that carry only an ID and a name, not
        /// as full Customer objects.
        /// </summary>
        public List<BasicCustomer> ChildCustomers { get; set; }
        public List<User> WebshopManager { get; set; }
        public List<ProductTagsGroup> ProductTagsGroups { get; set; }
        public List<CustomerSocialMedia> SocialMedias { get; set; }
        public List<CustomerUserGuide> UserGuides { get; set; }

    }
    /// <summary>
    /// Links one customer to one language by ID; Position has no range attribute, and IsDefault is
    /// nullable, so a row can be marked neither default nor non-default.
    /// </summary>
    public class CustomerLanguage : BaseClass
    {
        public int CustomerID { get; set; }
        public int LanguageID { get; set; }
        public int Position { get; set; }
        public bool? IsDefault { get; set; }
        public CustomerLanguage()
        {

        }

    }

    /// <summary>
    /// Same shape as CustomerLanguage, keyed on CurrencyID instead of LanguageID.
    /// </summary>
    public class CustomerCurrency : BaseClass
    {
        public int CustomerID { get; set; }
        public int CurrencyID { get; set; }
        public int Position { get; set; }
        public bool? IsDefault { get; set; }
        public CustomerCurrency()
        {

        }

    }

    /// <summary>
    /// Keeps the LanguageID beside its code and the file name beside its URL as independent
    /// strings, so nothing here keeps each pair consistent.
    /// </summary>
    public class CustomerUserGuide : BaseClass
    {
        public int CustomerID { get; set; }
        public int LanguageID { get; set; }
        public string LanguageCode { get; set; }
        public string FileName { get; set; }
        public string FileURL { get; set; }
        public CustomerUserGuide()
        {

        }
    }

    /// <summary>
    /// Unlike the other types here, it does not derive from BaseClass, and both members are
    /// optional.
    /// </summary>
    public class BasicCustomer
    {
        public int? CustomerID { get; set; }
        public string Name { get; set; }
        public BasicCustomer()
        {

        }
    }
}
