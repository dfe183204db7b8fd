/*
 * Name, attention name, phone and address; a fuller form than ShipTo, used by Shipments.
 */
namespace Models
{
    public class ShipmentTo
    {
        public string Name { get; set; }
        public string AttentionName { get; set; }
        public Phone Phone { get; set; }
        public Address Address { get; set; }
    }
}
