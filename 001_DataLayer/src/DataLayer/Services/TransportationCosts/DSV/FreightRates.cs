/*
 * Computes a freight quote from a tariff that a subclass fills in: a weight-to-volume divisor and
 * two tables keyed by country code. The package volume drives an origin freight charge and a
 * destination arrival charge. Each is converted into currency 2, the two are summed, and the sum
 * is converted into the requested currency. Any missing table entry or failed conversion ends the
 * quote as NOT_CALCULATED.
 */
using System;
using System.Collections.Generic;

namespace DataLayer.Services.TransportationCosts.DSV
{
    public abstract class FreightRates : IFreightRates
    {
        protected float WeightToVolumeRation { get; set; }
        protected Dictionary<string, FreightRatesCharge> freightRatesCharges { get; set; }
        protected Dictionary<string, FreightDestinationCharges> destinationCharges { get; set; }

        private CurrencyExchanger _currencyExchanger;
        public FreightRates()
        {
            _currencyExchanger = new CurrencyExchanger();
        }
        
        /// <summary>
        /// Example with RailRates: a mass of 2000 gives volume 2. Freight from C2 is max(2 × 450,
        /// 900) = 900 in currency 3, converted to currency 2. Destination DK is max(2 × 275, 500) +
        /// 350 + 295 = 1195. The two are added and exchanged once more.
        /// </summary>
        public DsvTransportationCostsResult GetTransportationCost(string originCountryCode, string destinationCountryCode, float mass, int currencyId, int customerId)
        {
            var packageVolume = mass / WeightToVolumeRation;
            var result = new DsvTransportationCostsResult();
            var freightCharges = GetFreightCharges(originCountryCode, packageVolume, customerId);
            if (freightCharges < 0)
            {
                result.ResultType = DsvTransportationCostsResultType.NOT_CALCULATED;
                return result;
            }
            
            var destinationCharges = GetDestinationCharges(destinationCountryCode, packageVolume, customerId);
            if (destinationCharges < 0)
            {
                result.ResultType = DsvTransportationCostsResultType.NOT_CALCULATED;
                return result;
            }

            // Both parts are already in currency 2 at this point, which is why the final
            // conversion starts from it.
            var transportationCost = _currencyExchanger.GetExchangedValue(customerId, 2, currencyId, destinationCharges + freightCharges);
            if (transportationCost < 0)
            {
                result.ResultType = DsvTransportationCostsResultType.NOT_CALCULATED;
                return result;
            }

            result.ResultType = DsvTransportationCostsResultType.OK;
            result.TransportationCost = transportationCost;
            return result;
        }

        /// <summary>
        /// Country codes must match a key exactly, because the dictionary uses its default
        /// comparer. The per-volume price is raised to the tariff's minimum before it is converted
        /// from the tariff currency.
        /// </summary>
        private float GetFreightCharges(string originCountryCode, float packageVolume, int customerId)
        {
            var freightParameters = freightRatesCharges.ContainsKey(originCountryCode) ? freightRatesCharges[originCountryCode] : null;
            if (freightParameters == null)
            {
                return -1;
            }

            var charge = Math.Max(packageVolume * freightParameters.Lcl, freightParameters.LclMin);
            var chargeDkk = _currencyExchanger.GetExchangedValue(customerId, freightParameters.CurrencyId, 2, charge);
            return chargeDkk;
        }
        
        /// <summary>
        /// Only the arrival charge has a minimum; handling and customs are added as flat amounts.
        /// The whole total is converted even when the tariff is already in currency 2, so that case
        /// also needs an available rate list.
        /// </summary>
        private float GetDestinationCharges(string destinationCountryCode, float packageVolume, int customerId)
        {
            var destinationParameters = destinationCharges.ContainsKey(destinationCountryCode) ? destinationCharges[destinationCountryCode] : null;
            if (destinationParameters == null)
            {
                return -1;
            }
            
            var charge = Math.Max(packageVolume * destinationParameters.OnArrivalPerMeterCubed, destinationParameters.OnArrivalMinimum);
            var handlerFeeDkk = destinationParameters.HandlingImport;
            var customsDkk = destinationParameters.Fortoldning_Customs;
            var totalSum = charge + handlerFeeDkk + customsDkk;
            var chargeDkk = _currencyExchanger.GetExchangedValue(customerId, destinationParameters.CurrencyId, 2, totalSum);
            if (chargeDkk < 0)
            {
                return -1;
            }

            return chargeDkk;
        }
    }

}
