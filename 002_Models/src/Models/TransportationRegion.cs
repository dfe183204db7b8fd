/*
 * Country region by integer ID, name and CountryRegionCode2 string.
 */
namespace Models
{
    public class TransportationRegion
    {
        public int CountryRegionID { get; set; }
        public string CountryRegionName { get; set; }
        public string CountryRegionCode2 { get; set; }
    }
}
