/*
 * Mirrors PurchaseOrderQueueDTO but keeps State as a plain int and the faults, quantities and
 * product map as strings; the map member is named ProductsProductionToIspMap here.
 */
namespace Models.WarehouseIntegration
{
    public class WarehouseIntegrationPurchaseOrderQueue
    {
        public int Id { get; set; }
        public int DeliveryNoteId { get; set; }
        public string DeliveryNoteNumber { get; set; }
        public string WarehouseDocumentId { get; set; }
        public string SupplierOrderNumber { get; set; }
        public int CustomerId { get; set; }
        public int WarehouseId { get; set; }
        public int State { get; set; }
        public string FaultResults { get; set; }
        public string PurchaseOrderItemResultQuanties { get; set; }
        public string ProductsProductionToIspMap { get; set; }
    }
}
