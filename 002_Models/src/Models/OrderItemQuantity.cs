/*
 * An order item ID with a quantity and a return transportation flag, each of them nullable.
 */
namespace Models
{
    public class OrderItemQuantity
    {
        public int? OrderItemID { get; set; }
        public int? Quantity { get; set; }
        public bool? ReturnTransportation { get; set; }
    }
}
