/*
 * Groups a bank name with account number, IFSC, SWIFT and IBAN, all as strings.
 */
namespace Models
{
   public class BankDetails
    {
        public string BankName { get; set; }

        public string AccountNumber { get; set; }
        public string IFSC { get; set; }

        public string SwiftNumber { get; set; }

        public string IbanNumber { get; set; }
    }
}
