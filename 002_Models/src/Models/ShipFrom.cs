/*
 * Wraps one Address; the fuller ShipmentFrom adds name, attention name and phone.
 */
namespace Models
{
    public class ShipFrom
    {
        public Address Address { get; set; }
    }
}
