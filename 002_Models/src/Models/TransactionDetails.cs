/*
 * Holds a payment transaction's ID, amount, currency, type, email and order IDs. Amount is a
 * double, and no field has validation attributes.
 */
namespace Models
{
    public class TransactionDetails
    {
        public string TXNID { get; set; }
        public double Amount { get; set; }
        public string currencyCode { get; set; }
        public int PaymentTypeID { get; set; }
        public string Email { get; set; }
        public int OrderID { get; set; }
        public int SubOrderID { get; set; }

    }
}
