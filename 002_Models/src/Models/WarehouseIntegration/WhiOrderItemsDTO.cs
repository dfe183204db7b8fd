/*
 * Describes one order line for the warehouse: IDs, delivery date, product and supplier data,
 * quantity, price and comment.
 */
using System;

namespace Models.WarehouseIntegration
{
    public class WhiOrderItemsDTO
    {
        public int OrderItemID { get; set; }
        public int OrderID { get; set; }
        public int ProductID { get; set; }
        public DateTime? DeliveryDate { get; set; }
        public string ProductIdManual { get; set; }
        public string ProductName { get; set; }
        /// <summary>
        /// In JSON this member is named Barcode; WarehouseProductId is only the C# name.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("Barcode")]
        public string WarehouseProductId { get; set; }
        public int? SupplierID { get; set; }
        public string SupplierName { get; set; }
        public int? OrderedQuantity { get; set; }
        public decimal? ProductPrice { get; set; }
        public string Comment { get; set; }
    }
}
