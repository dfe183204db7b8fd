/*
 * Wraps one Address; the fuller ShipmentTo adds name, attention name and phone.
 */
namespace Models
{
    public class ShipTo
    {
        public Address Address { get; set; }
    }
}
