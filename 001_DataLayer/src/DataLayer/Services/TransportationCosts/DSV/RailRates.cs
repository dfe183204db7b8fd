/*
 * Rail freight tariff for the shared FreightRates calculation. Package volume is mass divided by
 * 1000, freight costs the same from both listed origins, and DK is the only destination.
 */
using System.Collections.Generic;
using Models;

namespace DataLayer.Services.TransportationCosts.DSV
{
    public class RailRates : FreightRates, IFreightRates
    {
        private CurrencyExchanger _currencyExchanger;

        public RailRates()
        {
            _currencyExchanger = new CurrencyExchanger();
            WeightToVolumeRation = 1000;
            // Both origins charge 450 per volume unit in currency 3 with a 900 floor, so any
            // volume up to 2 costs 900.
            freightRatesCharges = new Dictionary<string, FreightRatesCharge>()
            {
                { "C2", new FreightRatesCharge()
                    {
                        CurrencyId = 3, 
                        LclMin = 900, 
                        Lcl = 450
                    }
                },
                { "C5", new FreightRatesCharge()
                    {
                        CurrencyId = 3, 
                        LclMin = 900, 
                        Lcl = 450
                    }
                },
            };

            // DK arrival costs 275 per volume unit with a 500 floor, plus 350 handling and 295
            // customs, all in currency 2. A volume of 1 costs 500 + 645 = 1145.
            destinationCharges = new Dictionary<string, FreightDestinationCharges>()
            {
                { "DK", new FreightDestinationCharges()
                    {
                        CurrencyId = 2,
                        OnArrivalMinimum = 500,
                        OnArrivalPerMeterCubed = 275,
                        HandlingImport = 350, 
                        Fortoldning_Customs = 295
                    }
                },
            };
            
        }
    }
}
