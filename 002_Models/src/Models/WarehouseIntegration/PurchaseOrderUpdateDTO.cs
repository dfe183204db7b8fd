/*
 * Carries a state change for a purchase order identified by delivery note number and warehouse
 * document ID, with fault and quantity lists shaped like PurchaseOrderQueueDTO's.
 */
using Models.WarehouseIntegration;
using System.Collections.Generic;

namespace Models.WarehouseIntegration
{
    public class PurchaseOrderUpdateDTO
    {
        public string DeliveryNoteNumber { get; set; }
        public string WarehouseDocumentId { get; set; }
        public PurchaseOrderState State{ get; set; }
        public List<FaultResultDTO> FaultResults { get; set; }
        public List<PurchaseOrderItemResultQuantiesDTO> PurchaseOrderItemResultQuanties { get; set; }
    }
}
