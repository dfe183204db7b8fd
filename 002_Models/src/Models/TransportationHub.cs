/*
 * Describes a transportation hub: its address and contacts, an average custom fee percentage, and
 * lists of origin and destination countries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class TransportationHubCountries
    {
        public string TransportationHubAddress { get; set; }
        public string TransportationHubCity { get; set; }
        public string TransportationHubPostalCode { get; set; }
        public string TransportationHubCountry { get; set; }
        public string TransportationHubContactPerson { get; set; }
        public string TransportationHubEmail { get; set; }
        public string TransportationHubPhoneNumber { get; set; }
        public string TransportationHubCompanyName { get; set; }
        /// <summary>
        /// Range rejects negative percentages, but a null value passes because Range skips null.
        /// </summary>
        [Range(0, Double.MaxValue)]
        public double? TransportationHubAverageCustomFeePercentage { get; set; }

        /// <summary>
        /// Both country lists start null.
        /// </summary>
        public List<Country> TransportationOriginCountries { get; set; }
        public List<Country> DestinationCountries { get; set; }
    }
}
