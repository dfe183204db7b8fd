/*
 * Air freight tariff for the shared FreightRates calculation. Package volume is mass divided by
 * 167, and the origin and destination tables start empty, so a lookup finds no entry and the quote
 * is NOT_CALCULATED.
 */
using System.Collections.Generic;
using Models;

namespace DataLayer.Services.TransportationCosts.DSV
{
    public class AirRates : FreightRates, IFreightRates
    {
        private CurrencyExchanger _currencyExchanger;

        public AirRates()
        {
            _currencyExchanger = new CurrencyExchanger();
            WeightToVolumeRation = 167;
            freightRatesCharges = new Dictionary<string, FreightRatesCharge>()
            {
            };

            destinationCharges = new Dictionary<string, FreightDestinationCharges>()
            {
            };
            
        }
    }
}
