/*
 * One transportation rate: a price list, service type, zone and mass mapped to a rate in a
 * currency.
 */
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class TransportationRate
    {
        public int? TransportationRateID { get; set; }

        /// <summary>
        /// These fields are nullable so that Required can reject a missing value; a plain int or
        /// decimal would default to 0 and pass.
        /// </summary>
        [Required]
        public int? PriceListID { get; set; }

        [Required]
        public int? ShipmentServiceTypeID { get; set; }

        [Required]
        public int? Zone { get; set; }

        [Required]
        public decimal? Mass { get; set; }

        [Required]
        public decimal? Rate { get; set; }

        [Required]
        public int? CurrencyID { get; set; }
    }
}
