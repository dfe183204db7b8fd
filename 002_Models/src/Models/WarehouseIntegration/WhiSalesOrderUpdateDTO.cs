/*
 * Update message for a sales order that carries transporter details, tracking lists, a typed
 * state, fault results and per-item quantities.
 */
using System.Collections.Generic;

namespace Models.WarehouseIntegration
{
    public class WhiSalesOrderUpdateDTO
    {
        public string DeliveryNoteNumber { get; set; }
        public string WarehouseDocumentId { get; set; }
        public string TransporterName { get; set; }
        public string TransporterCode { get; set; }
        /// <summary>
        /// The URL and number lists are separate, so nothing here ties an entry in one list to an
        /// entry in the other.
        /// </summary>
        public List<string> TrackingUrls { get; set; }
        public List<string> TrackingNumbers { get; set; }
        /// <summary>
        /// The value 0 has no SalesOrderState member, yet it is what an unset instance holds.
        /// </summary>
        public SalesOrderState State { get; set; }
        public List<FaultResultDTO> FaultResults { get; set; }
        public List<SalesOrderItemResultQuantiesDTO> SalesOrderItemResultQuanties { get; set; }
    }
}
