/*
 * Collects models for users, VAT, countries, customer fees and newsletter subscriptions. A
 * VATRequest carries two two-letter country codes, an amount and a date, and a VATResponse holds a
 * country, percentage, VAT amount and total. VATRate rows hold a percentage per two-letter country
 * code with optional validity dates. CustomerFee owns a list of CustomerFeeRate entries, each
 * placing a percentage at one of ten price positions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Models.Helper;
using Newtonsoft.Json;

namespace Models
{
    #region User
    /// <summary>
    /// Contact person, first address line, city, phone, email and the default flag are required, so
    /// null or blank strings and a null isDefaultAddress fail; DeliveryEmail has no format check.
    /// </summary>
    public class UserDeliveryAddress
    {
        //Properties
        public int? UsersDeliveryAddressID { get; set; }
        public int? UserID { get; set; }
        public string DeliveryCompanyName { get; set; }
        [Required]
        public string DeliveryContactPerson { get; set; }
        [Required]
        public string DeliveryAddress { get; set; }
        public string DeliveryAddress2 { get; set; }
        public string DeliveryAddress3 { get; set; }
        [Required]
        public string DeliveryCity { get; set; }
        public string DeliveryPostalCode { get; set; }
        /// <summary>
        /// The country appears three ways, as free text, an ID and a name, and nothing here keeps
        /// them in agreement.
        /// </summary>
        public string DeliveryCountry { get; set; }
        public int? DeliveryCountryID { get; set; }
        public string DeliveryCountryName { get; set; }
        [Required]
        public string DeliveryPhoneNumber { get; set; }
        [Required]
        public string DeliveryEmail { get; set; }
        public string DeliveryInstructions { get; set; }
        public bool? isAdditionalAddress { get; set; }
        [Required]
        public bool? isDefaultAddress { get; set; }
    }

    public class UserLanguageAndCurrency
    {

        [Required]
        public int LanguageID { get; set; }

        [Required]
        public int CurrencyID { get; set; }

    }



    /// <summary>
    /// User, currency, AmountTotal and both validity dates are required, while AmountLeft and
    /// AmountSpent are optional and set independently; this class does not derive one amount from
    /// the others.
    /// </summary>
    public class UserBudget : BaseClass
    {
        public int? UserBudgetID { get; set; }
        [Required]
        public int? UserID { get; set; }
        [Required]
        public int? CurrencyID { get; set; }
        public string CurrencyCode { get; set; }
        [Required]
        public decimal? AmountTotal { get; set; }
        public decimal? AmountLeft { get; set; }
        public decimal? AmountSpent { get; set; }
        [Required]
        public DateTime? ValidFrom { get; set; }
        [Required]
        public DateTime? ValidTo { get; set; }
        public bool? isEnabled { get; set; }
        public List<Order> Orders { get; set; }
    }

    #endregion

    #region VAT
    public class VATRate
    {
        //Properties
        public int? VATRateID { get; set; }
        /// <summary>
        /// The code must be exactly two characters, such as FR. A null or whitespace value fails
        /// Required, and any other length fails StringLength.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        [StringLength(2, MinimumLength = 2)]
        public string CountryAlpha2Code { get; set; }
        public string CountryName { get; set; }
        [Required]
        [Range(0, Double.MaxValue)]
        public double? Percentage { get; set; }
        public DateTime? ValidFrom { get; set; }
        public DateTime? ValidTo { get; set; }
    }

    public class VATResponse
    {
        public string VATCountry { get; set; }
        public double? VATPercentage { get; set; }
        public decimal? VATAmount { get; set; }
        public decimal? TotalAmount { get; set; }
    }

    public class VATRequest
    {

        /// <summary>
        /// Both country codes must be exactly two characters; Amount and Date are optional and
        /// unvalidated.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        [StringLength(2, MinimumLength = 2)]
        public string CustomerCountry { get; set; }

        [Required(AllowEmptyStrings = false)]
        [StringLength(2, MinimumLength = 2)]
        public string DeliveryCountry { get; set; }

        public decimal? Amount { get; set; }

        public DateTime? Date { get; set; }
    }
    #endregion VAT

    #region Country

    /// <summary>
    /// Country represents the countries eg:alpha2code and alpha3code
    /// </summary>
    public class Country : BaseClass
    {
        //Properties

        /// <summary>
        /// Country ID
        /// </summary>
        public int? CountryID { get; set; }
        /// <summary>
        /// Name of the country
        /// </summary>
        [StringLength(250)]
        public string Name { get; set; }
        /// <summary>
        /// Alpha2Code eg: FR-France
        /// </summary>
        [StringLength(2)]
        public string Alpha2Code { get; set; }
        /// <summary>
        /// Alpha3Code eg:France-FRA
        /// </summary>
        [StringLength(3)]
        public string Alpha3Code { get; set; }
        public bool? isVATNumberMandatory { get; set; }
        public bool? isSelected { get; set; }
    }

    /// <summary>
    /// Flat variant of Country with a non-nullable CountryID, no name, and a Translations list that
    /// is a public field rather than a property, so reflection over properties alone does not see
    /// it.
    /// </summary>
    public class CountryExt
    {
        public int CountryID { get; set; }
        public string Alpha2Code { get; set; }
        public string Alpha3Code { get; set; }
        public bool? isVATNumberMandatory { get; set; }
        [PropertyNotMapped]
        public List<TranslationExportModel> Translations;
        public bool? isCountry { get; set; }
       
        /// <summary>
        /// The constructor starts Translations as an empty list, so entries can be added to a new
        /// instance without a null check.
        /// </summary>
        public CountryExt()
        {
            this.Translations = new List<TranslationExportModel>();
        }
    }
    #endregion Country

    #region Customer Fee
    #region CustomerFeeRate
    public class CustomerFeeRate : BaseClass
    {
        //Properties
        public int? CustomerFeeRateID { get; set; }
        public int? CustomerFeeID { get; set; }
        [Required]
        [Range(0, Double.MaxValue)]
        public double? Percentage { get; set; }

        /// <summary>
        /// The position must lie in the range 1 to 10 inclusive: 0 or 11 fail validation, and null
        /// fails Required.
        /// </summary>
        [Required]
        [Range(1, 10)]
        public int? ProductPricePosition { get; set; }
    }
    #endregion CustomerFeeRate
    #region CustomerFee
    /// <summary>
    /// Only CustomerID is required; ChildCustomerID, the validity dates and the rate list are
    /// optional, and the list is not initialized here.
    /// </summary>
    public class CustomerFee : BaseClass
    {
        //Properties
        public int? CustomerFeeID { get; set; }
        [Required]
        public int? CustomerID { get; set; }
        public int? ChildCustomerID { get; set; }
        public DateTime? ValidFrom { get; set; }
        public DateTime? ValidTo { get; set; }
        public List<CustomerFeeRate> CustomerFeeRates { get; set; }
    }
    #endregion CustomerFee
    #endregion Customer Fee

    #region NewsLetter

    /// <summary>
    /// Name, a well-formed Email, CustomerID and CompanyName are required, while PhoneNumber and
    /// LanguageCode are unchecked.
    /// </summary>
    public class NewsSubcription : BaseClass
    {
        public int? NewsLetterID { get; set; }
        [Required]
        public string Name { get; set; }
        [Required]
        [EmailAddress]
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        [Required]
        public int? CustomerID { get; set; }
        [Required]
        public string CompanyName { get; set; }
        public bool? Subscription { get; set; }
        public DateTime? SubscribeDate { get; set; }
        public DateTime? UnSubscribeDate { get; set; }
        public string LanguageCode { get; set; }
    }
    #endregion NewsLetter
}
