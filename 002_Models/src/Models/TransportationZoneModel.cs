/*
 * Places a country region in a price list's zone type, with separate export and import zones.
 */
using Models.Helper;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class TransportationZone
    {
        public int? TransportationZoneID { get; set; }

        [Required]
        public int? PriceListID { get; set; }

        [Required]
        public int? TransportationZoneTypeID { get; set; }
        public int? CountryRegionId { get; set; }
        /// <summary>
        /// StringLength(2) caps the code at two characters, but null still passes.
        /// </summary>
        [StringLength(2)]
        public string CountryRegionCode2 { get; set; }
        public int? ExportZone { get; set; }
        public int? ImportZone { get; set; }
    }

   
}
