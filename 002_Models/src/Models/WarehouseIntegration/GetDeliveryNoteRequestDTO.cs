/*
 * Requests delivery notes by customer ID and warehouse ID only.
 */
namespace Models.WarehouseIntegration
{
    public class GetDeliveryNoteRequestDTO
    {
        public int CustomerId { get; set; }
        public int WarehouseId { get; set; }
    }
}
