/*
 * Three validated data shapes for currencies: a currency record, a customer's allowed currency,
 * and a plain transfer shape that carries translations. The string limits are DataAnnotations
 * metadata, so they only apply when a validator runs over the object.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using Models.Helper;

namespace Models
{
    public class Currency : BaseClass
    {
        public int? CurrencyID { get; set; }

        /// <summary>
        /// AllowEmptyStrings = false means null, empty and whitespace-only values all fail
        /// Required.
        /// </summary>
        [Required(AllowEmptyStrings = false), StringLength(20)]
        public string Name { get; set; }

        [Required(AllowEmptyStrings = false), StringLength(3)]
        public string Code { get; set; }

        /// <summary>
        /// Currency symbol
        /// </summary>
        [Required(AllowEmptyStrings = false), StringLength(3)]
        public string Symbol { get; set; }

        /// <summary>
        /// Nullable values, so null stands for "not supplied" rather than zero or false.
        /// </summary>
        public int? Position { get; set; }
        public int? ParentCurrencyID { get; set; }
        public string ParentCurrencyCode { get; set; }
        public bool? IsDefault { get; set; }
    }

    /// <summary>
    /// The currency name and code are copied here with the same limits as on Currency.
    /// </summary>
    public class AllowedCustomerCurrency : BaseClass
    {
        public int? CustomerID { get; set; }
        public int? CurrencyID { get; set; }

        [Required(AllowEmptyStrings = false), StringLength(20)]
        public string CurrencyName { get; set; }

        [Required(AllowEmptyStrings = false), StringLength(3)]
        public string CurrencyCode { get; set; }

        /// <summary>
        /// A plain bool, unlike IsDefault, so an unset value reads as false rather than null.
        /// </summary>
        public bool isAllowedOnWebshop { get; set; }

        /// <summary>
        /// Flag for marking this currency as a default one
        /// </summary>
        public bool? IsDefault { get; set; }

    }

    public class CurrencyExt
    {
        public int? CurrencyID { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public string Symbol { get; set; }
        public int? ParentCurrencyID { get; set; }

        /// <summary>
        /// Translations that are not mapped to SQL
        /// </summary>
        [PropertyNotMapped]
        public System.Collections.Generic.List<TranslationExportModel> Translations;

        /// <summary>
        /// Starting with an empty list lets callers add translations without checking for null
        /// first.
        /// </summary>
        public CurrencyExt()
        {
            this.Translations = new System.Collections.Generic.List<TranslationExportModel>();
        }
    }
}
