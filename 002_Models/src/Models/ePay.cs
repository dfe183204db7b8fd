/*
 * Holds the ePay-named transaction fields plus three bool? flags that travel with them.
 */
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class ePay : BaseClass
    {
        
        [StringLength(100)]
        public string ePayTxnID { get; set; }
        [StringLength(100)]
        public string ePayOrderID { get; set; }
        /// <summary>
        /// Amount is a decimal?, while the currency, fee, payment type and fraud values are int?.
        /// </summary>
        public decimal? ePayAmmount { get; set; }
        public int? ePayCurrency { get; set; }
        /// <summary>
        /// Date and time are kept as strings of up to 100 characters, not as DateTime.
        /// </summary>
        [StringLength(100)]
        public string ePayDate { get; set; }
        [StringLength(100)]
        public string ePayTime { get; set; }
        public int? ePayTxnFee { get; set; }
        public int? ePayPaymentType { get; set; }
        [StringLength(100)]
        public string ePayCardNo { get; set; }
        public int? ePayFraud { get; set; }
        [StringLength(100)]
        public string ePayPayerCountry { get; set; }
        [StringLength(100)]
        public string ePayIssuerCountry { get; set; }
        [StringLength(100)]
        public string ePayHash { get; set; }
        /// <summary>
        /// These three flags are bool?, so each may be true, false or unset.
        /// </summary>
        public bool? changePaymentToInvoice { get; set; }
        public bool? deleteShoppingCartItems { get; set; }
        public bool? setItemsToAccepted { get; set; }
    }
}
