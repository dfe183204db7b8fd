/*
 * A Code and Description pair, used by both Shipment and Shipments.
 */
namespace Models
{
    public class Service
    {
        public string Code { get; set; }
        public string Description { get; set; }
    }
}
