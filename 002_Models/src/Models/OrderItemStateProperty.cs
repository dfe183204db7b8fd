/*
 * Holds a message, a string date and a state option code.
 */
namespace Models
{
    public class OrderItemStateProperty
    {
        public string message { get; set; }
        public string date { get; set; }
        public string StateOptionCode { get; set; }
    }
}
