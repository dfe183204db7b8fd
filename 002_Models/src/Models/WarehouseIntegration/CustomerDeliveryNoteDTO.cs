/*
 * Pairs a delivery note number with the ID of its customer.
 */
namespace Models.WarehouseIntegration
{
    public class CustomerDeliveryNoteDTO
    {
        public string DeliveryNoteNumber { get; set; }
        public int CustomerId { get; set; }
    }
}
