/*
 * Money amount as two unparsed strings: currency code and MonetaryValue.
 */
namespace Models
{
    public class Charges
    {
        public string CurrencyCode { get; set; }
        public string MonetaryValue { get; set; }
    }
}
