/*
 * Wraps a single delivery note number string as its only member.
 */
namespace Models.WarehouseIntegration
{
    public class DeliveryNoteNumberDTO
    {
        public string DeliveryNoteNumber { get; set; }
    }

}
