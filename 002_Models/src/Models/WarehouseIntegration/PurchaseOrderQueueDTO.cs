/*
 * Carries one purchase order queue entry: delivery note and warehouse document identifiers,
 * customer and warehouse, typed state, and lists of faults, received quantities and product maps.
 */
using System.Collections.Generic;

namespace Models.WarehouseIntegration
{
    public class PurchaseOrderQueueDTO
    {
        public int Id { get; set; }
        public int DeliveryNoteId { get; set; }
        public string DeliveryNoteNumber { get; set; }
        public string WarehouseDocumentId { get; set; }
        public string SupplierOrderNumber { get; set; }

        public int CustomerId { get; set; }

        public int WarehouseId { get; set; }

        public PurchaseOrderState State { get; set; }
        /// <summary>
        /// The three lists have no initializer and are null until assigned.
        /// </summary>
        public List<FaultResultDTO> FaultResults { get; set; }

        public List<PurchaseOrderItemResultQuantiesDTO> PurchaseOrderItemResultQuanties { get; set; }
        public List<ProductionProductToIspMap> ProductionProductToIspMap { get; set; }
        
    }
}
