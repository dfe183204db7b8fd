/*
 * Carries an authorisation error message with the ePay transaction ID, amount and currency ID,
 * plus an optional restoreShoppingCartItems flag.
 */
namespace Models
{
    public class OrderAuthorisationErrorMessage
    {
        public string AuthorisationErrorMessage { get; set; }
        public string ePayTxnID { get; set; }
        public decimal? ePayAmmount { get; set; }
        public int? ePayCurrency { get; set; }
        public bool? restoreShoppingCartItems { get; set; }
    }
}
