/*
 * Receives a DHL rate quote: RateResponse lists providers, each with notifications and offered
 * services, and each service gives its type, net total, charges, delivery and cutoff times. JSON
 * keys that begin with @ are bound through Json.NET [JsonProperty] attributes.
 * DHLRateResponsewithtransactionamount flattens one service's cost, type, delivery time as a
 * string, next-business-day flag and currency into a single object.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Models
{
    public class DHLRateResponse
    {
        public RateResponseDHL RateResponse { get; set; }
    }

    public class RateResponseDHL
    {
        public IList<DHLRateProvider> Provider { get; set; }
    }

    public class DHLRateProvider
    {
        [JsonProperty("@code")]
        public string code { get; set; }
        public IList<DHLRateNotification> Notification { get; set; }
        public IList<DHLRateService> Service { get; set; }


        
    }

    public class DHLRateNotification
    {
        [JsonProperty("@code")]
        public string code { get; set; }
        /// <summary>
        /// Typed as object, so a message of any JSON shape deserializes without a type mismatch.
        /// </summary>
        public object Message { get; set; }
    }

    public class DHLRateService
    {
        [JsonProperty("@type")]
        public string type { get; set; }
        public DHLRateTotalNet TotalNet { get; set; }
        public DHLRateCharges Charges { get; set; }
        /// <summary>
        /// These times are non-nullable, so when the key is absent they keep default(DateTime).
        /// </summary>
        public DateTime DeliveryTime { get; set; }
        public DateTime CutoffTime { get; set; }

        public string NextBusinessDayInd { get; set; }
    }

    public class DHLRateCharges
    {
        public string Currency { get; set; }
        /// <summary>
        /// Also typed as object, so the charge details can take any JSON shape and are left as
        /// whatever Json.NET builds for them.
        /// </summary>
        public object Charge { get; set; }
    }

    public class DHLRateTotalNet
    {
        public string Currency { get; set; }
        public double Amount { get; set; }
    }

    public class DHLRateCharge
    {
        public string ChargeType { get; set; }
        public double ChargeAmount { get; set; }
        public string ChargeCode { get; set; }
    }
    public class DHLRateResponsewithtransactionamount
    {
        public double DHLtransporationCost { get; set; }
        public string DHLtransporationType { get; set; }
        public string NextDeliveryTime { get; set; }
        public string NextBusinessDayInd { get; set; }
        public string CurrencyCode { get; set; }

    }

}
