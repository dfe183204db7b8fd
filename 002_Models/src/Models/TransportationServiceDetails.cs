/*
 * Strings for a content type and an origin address, city, postal code, country, phone, person and
 * company. The names match the content-type and origin parameters of GetDHLShipmentResponse.
 */
namespace Models
{
    public class TransportationServiceDetails
    {
        public string DHLContentType { get; set; }
        public string OriginAddress { get; set; }
        public string OriginCity { get; set; }
        public string OriginPostalCode { get; set; }
        public string OriginCountry { get; set; }
        public string OriginPhoneNumber { get; set; }
        public string OriginPersonName { get; set; }
        public string OriginCompanyName { get; set; }
    }
}
