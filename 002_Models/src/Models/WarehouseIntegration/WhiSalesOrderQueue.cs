/*
 * One queued sales order row that holds delivery note, proforma invoice, customer and warehouse
 * keys, along with a state and result text.
 */
using System;

namespace Models.WarehouseIntegration
{
    public class WhiSalesOrderQueue
    {
        public int Id { get; set; }
        public int DeliveryNoteId { get; set; }
        public string DeliveryNoteNumber { get; set; }
        public DateTimeOffset DispatchDate { get; set; }
        public string WarehouseDocumentId { get; set; }
        /// <summary>
        /// This id is nullable, unlike DeliveryNoteId, so a row can exist without a proforma
        /// invoice.
        /// </summary>
        public int? ProformaInvoiceId { get; set; }
        public string ProformaInvoiceNumber { get; set; }
        public int CustomerId { get; set; }
        public int WarehouseId { get; set; }
        public string MasterTrackingInfo { get; set; }
        /// <summary>
        /// State is a plain int, so any integer is accepted without an enum check.
        /// </summary>
        public int State { get; set; }
        public string FaultResults { get; set; }
        public string SalesOrderItemResultQuanties { get; set; }
    }
}
