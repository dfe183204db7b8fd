/*
 * Requests delivery notes by status code, warehouse ID and customer ID.
 */
namespace Models.WarehouseIntegration
{
    public class GetDeliveryNoteInStateRequestDTO
    {
        public int Status { get; set; }
        public int WarehouseId { get; set; }
        public int CustomerId { get; set; }
    }
}
