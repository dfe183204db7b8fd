/*
 * Carries an order for the warehouse: order and customer IDs, currency code, delivery recipient,
 * address and contact data, and its items.
 */
using Models.WarehouseIntegration;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Models.WarehouseIntegration
{
    public class WhiOrderDTO
    {
        public int OrderID { get; set; }
        public int CustomerID { get; set; }
        public string CurrencyCode { get; set; }
        public string DeliveryRecipient { get; set; }
        public string DeliveryAddress { get; set; }
        public string DeliveryAddress2 { get; set; }
        public string DeliveryAddress3 { get; set; }
        public string DeliveryPostalCode { get; set; }
        public string DeliveryCity { get; set; }
        public string DeliveryCountry { get; set; }
        public string DeliveryCountryName { get; set; }
        public string DeliveryPhoneNumber { get; set; }
        public string DeliveryEmail { get; set; }

        /// <summary>
        /// Newtonsoft reads and writes this list under the key OrderItems, not WhiOrderItemsDto.
        /// </summary>
        [JsonProperty("OrderItems")]
        public List<WhiOrderItemsDTO> WhiOrderItemsDto { get; set; }

    }

}
