/*
 * Holds one TotalCharge as a Charges currency code and string amount.
 */
namespace Models
{
    public class NegotiatedRateCharges
    {
        public Charges TotalCharge { get; set; }
    }
}
