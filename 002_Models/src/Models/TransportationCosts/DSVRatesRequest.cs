/*
 * A plain property bag for a rates request: a cart suborder, hub countries, a delivery country
 * string, a currency id and four boolean switches, all starting as null, zero or false.
 */
namespace Models.TransportationCosts
{
    public class DSVRatesRequest
    {
        public ShoppingCartSuborder Suborder { get; set; }
        public TransportationHubCountries TransportationHubCountries { get; set; }
        public string DeliveryCountry { get; set; }
        public int CurrencyID { get; set; }
        public bool IsISPs { get; set; }
        public bool IsTransportationThroughHub { get; set; }
        public bool IsHubFirstPart { get; set; }
        public bool ApplyWeightLimit { get; set; }
    }
}
