/*
 * Converts amounts between currencies for a customer, using the first rate set that the rates
 * service returns for the current moment. Each public call fetches the rates again and looks up
 * one rate for each side of the conversion. Currency 2 is treated as the base with rate 1, so it
 * needs no table entry. Failures of any kind come back as -1 instead of an exception, and callers
 * test for that value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataLayer.Services.TransportationCosts;
using Models;

namespace DataLayer.Services.TransportationCosts
{
    public class CurrencyExchanger
    {
        private CurrencyExchangeRates _currencyExchangeRates { get; }

        public CurrencyExchanger()
        {
            _currencyExchangeRates = new CurrencyExchangeRates();
        }

        /// <summary>
        /// Asks for the rates as of now and takes the rate list of the first set returned; the
        /// result is null when no set exists.
        /// </summary>
        private List<CurrencyExchangeRate> GetExchangeRates(int customerId)
        {
            var date = DateTime.Now;
            return _currencyExchangeRates.getCurrencyExchangeRates(date, false, customerId).FirstOrDefault()?.CurrencyExchangeRates;
        }

        private List<CurrencyExchangeRate> GetExchangeRates(DateTime date, int customerId)
        {
            return _currencyExchangeRates.getCurrencyExchangeRates(date, false, customerId).FirstOrDefault()?.CurrencyExchangeRates;
        }

        /// <summary>
        /// The from-side rate is divided by the to-side rate: a from rate of 7.5 and a to rate of
        /// 1.5 give 5, and currency 2 contributes 1 on whichever side it appears. Returns -1 when
        /// there is no rate list or when either non-base currency has no entry.
        /// </summary>
        public float GetExchangeRateBetweenCurrencies(int customerId, int currencyFromId, int currencyToId)
        {
            var rates = GetExchangeRates(customerId);
            if (rates == null)
            {
                return -1;
            }
            float exchangeRateFrom = 1;
            if (currencyFromId != 2) //DKK
            {
                var currencyFromEntity = rates.FirstOrDefault(x => x.CurrencyID == currencyFromId);
                if (currencyFromEntity == null)
                {
                    return -1;
                }

                exchangeRateFrom = (float)currencyFromEntity.ExchangeRate;
            }

            float exchangeRateTo = 1;
            if (currencyToId != 2) //DKK
            {
                var currencyToEntity = rates.FirstOrDefault(x => x.CurrencyID == currencyToId);
                if (currencyToEntity == null)
                {
                    return -1;
                }

                exchangeRateTo = (float)currencyToEntity.ExchangeRate;
            }

            return exchangeRateFrom / exchangeRateTo;
        }
        
        /// <summary>
        /// A negative sum is rejected with -1, while zero passes and yields 0. For example, a rate
        /// of 5 and a sum of 100 give 500.
        /// </summary>
        public float GetExchangedValue(int customerId, int currencyFromId, int currencyToId, float sum)
        {
            if (sum < 0)
            {
                return -1;
            }

            var rate = GetExchangeRateBetweenCurrencies(customerId, currencyFromId, currencyToId);
            if (rate == -1)
            {
                return -1;
            }

            return rate * sum;
        }
    }
}
