/*
 * Postal address as plain strings: line, city, state/province code, postal and country codes.
 */
namespace Models
{
    public class Address
    {
        public string AddressLine { get; set; }
        public string City { get; set; }
        public string StateProvinceCode { get; set; }
        public string PostalCode { get; set; }
        public string CountryCode { get; set; }
    }
}
