/*
 * Declares one operation that returns a transportation cost result for a shipment between two
 * countries.
 */
namespace DataLayer.Services.TransportationCosts.DSV
{
    public interface IFreightRates
    {
        /// <summary>
        /// Mass is passed as a float; currency and customer are passed as integer ids.
        /// </summary>
        DsvTransportationCostsResult GetTransportationCost(
            string originCountryCode, 
            string destinationCountryCode, 
            float mass, 
            int currencyId, 
            int customerId
        );
    }
}
