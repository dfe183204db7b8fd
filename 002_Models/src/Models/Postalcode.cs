/*
 * Two holders for postal code checks: a response with a nullable validity flag and a message, and
 * a regex and format pair with a postal code.
 */
namespace Models
{
    public class PostalcodeResponse
    {
        public bool? ValidPostalRegex { get; set; }

        public string PostalValidMessage { get; set; }
        public string VaildPostalcode { get; set; }

    }

    public class PostalRegexandPostalFormat
    {
        public string PostalRegex { get; set; }
        public string PostalCodeFormat { get; set; }
        public string VaildPostalcode { get; set; }
    }
}
