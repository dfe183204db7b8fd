/*
 * Sea freight tariff for the shared FreightRates calculation. Package volume is mass divided by
 * 500, four origins share one freight price, and DK is the only destination.
 */
using System.Collections.Generic;

namespace DataLayer.Services.TransportationCosts.DSV
{
    public class SeaRates : FreightRates, IFreightRates
    {
        public SeaRates()
        {
            WeightToVolumeRation = 500;
            // Every origin charges 275 per volume unit in currency 3 with a 275 floor, so the
            // floor only applies below volume 1. A mass of 250 gives volume 0.5 and still costs
            // 275.
            freightRatesCharges = new Dictionary<string, FreightRatesCharge>()
            {
                { "C1", new FreightRatesCharge()
                    {
                        CurrencyId = 3, 
                        LclMin = 275, 
                        Lcl = 275
                    }
                },
                { "C2", new FreightRatesCharge()
                    {
                        CurrencyId = 3,
                        LclMin = 275, 
                        Lcl = 275
                    }
                },
                { "C5", new FreightRatesCharge()
                    {
                        CurrencyId = 3,
                        LclMin = 275, 
                        Lcl = 275
                    }
                },
                { "HK", new FreightRatesCharge()
                    {
                        CurrencyId = 3,
                        LclMin = 275, 
                        Lcl = 275
                    }
                },
            };

            // DK arrival costs 217.5 per volume unit with a 600 floor, so the per-volume price
            // overtakes the floor above about 2.76 volume units. Handling of 350 and customs of
            // 295 are added, all in currency 2.
            destinationCharges = new Dictionary<string, FreightDestinationCharges>()
            {
                { "DK", new FreightDestinationCharges()
                    {
                        CurrencyId = 2,
                        OnArrivalMinimum = 600,
                        OnArrivalPerMeterCubed = 217.5f,
                        HandlingImport = 350, 
                        Fortoldning_Customs = 295
                    }
                },
            };
            
        }
    }
}
