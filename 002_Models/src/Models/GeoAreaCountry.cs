/*
 * Maps a country ID and its two-letter code to a geographic area ID.
 */
namespace Models
{
   public class GeoAreaCountry
    {
        public int CountryID { get; set; }
        public string Alpha2Code { get; set; }
        public int AreaId { get; set; }
    }
}
