/*
 * Reports a sales order's warehouse delivery state: queue and error flags, warehouse, transporter
 * and customer, a state message, a single error-message string, dispatched quantities per item and
 * tracking URLs and numbers.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Models.WarehouseIntegration
{
    public class SalesOrderDeliveryState
    {
        /// <summary>
        /// Include overrides any serializer setting that drops default values, so false, 0 and null
        /// members are still emitted, for example "IsError": false and "TrackingUrls": null.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool IsInQueue { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool IsError { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public string WarehouseName { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int WarehouseID { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public string TransporterName { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int CustomerID { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public string StateMessage { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public string ErrorMessages { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public List<SalesOrderItemResultQuantiesDTO> SentQuantities { get; set; }

        /// <summary>
        /// Tracking URLs and numbers appear both here and on each SentQuantities item.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public List<string> TrackingUrls { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public List<string> TrackingNumbers { get; set; }
    }
}
