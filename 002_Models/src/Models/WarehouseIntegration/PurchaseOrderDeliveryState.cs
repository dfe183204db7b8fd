/*
 * Reports a purchase order's warehouse delivery state as queue and error flags, warehouse and
 * customer identifiers, a state message, error messages and received quantities per item;
 * CustomerID is a string here.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Models.WarehouseIntegration
{
    public class PurchaseOrderDeliveryState
    {
        /// <summary>
        /// DefaultValueHandling.Include makes Newtonsoft write each member even at its default, so
        /// IsInQueue = false and WarehouseID = 0 still appear in the JSON.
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
        public string CustomerID { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public string StateMessage { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public List<string> ErrorMessages { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public List<PurchaseOrderItemResultQuantiesDTO> ReceivedQuantities { get; set; }
    }
}
