/*
 * Entry point for a shipping quote: it turns the shipment method name into an enum value, gets the
 * matching rate calculator from the factory and hands the cost calculation to it.
 */
using System;

namespace DataLayer.Services.TransportationCosts.DSV
{
    public class DsvTransportationCosts
    {
        public DsvTransportationCosts()
        {
        }

        public DsvTransportationCostsResult GetTransportationCosts(string originCountryCode, string destinationCountryCode, float mass, int? currencyId,string selectedShipmentMethod,int customerId)
        {
            var result = new DsvTransportationCostsResult();
            // Parsing accepts enum member names and numeric strings. A null or unknown name fails
            // here, while a number that matches no calculator makes the factory return null; both
            // cases report TRANSPORTATION_METHOD_UNKNOWN.
            var transportationMethod = Enum.TryParse(selectedShipmentMethod, out TransportationMethodsEnum enmTransportationMethod);
            if (!transportationMethod)
            {
                result.ResultType = DsvTransportationCostsResultType.TRANSPORTATION_METHOD_UNKNOWN;
                return result;
            }

            var ratesService = TransportationRatesFactory.GetByShippingMethodName(enmTransportationMethod);
            if (ratesService == null)
            {
                result.ResultType = DsvTransportationCostsResultType.TRANSPORTATION_METHOD_UNKNOWN;
                return result;
            }

            // When no currency is requested, the cost stays in currency 2, which the rate code
            // uses as its base.
            var currencyIdToUse = currencyId ?? 2;
            return ratesService.GetTransportationCost(originCountryCode, destinationCountryCode, mass, currencyIdToUse, customerId);
        }
    }
}
