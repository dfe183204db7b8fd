/*
 * One origin's freight tariff: Lcl per volume unit, at least LclMin, in CurrencyId.
 */
namespace DataLayer.Services.TransportationCosts.DSV
{
    public class FreightRatesCharge
    {
        public int CurrencyId { get; set; }
        public float Lcl { get; set; }
        public float LclMin { get; set; }
    }
}
