/*
 * Pairs a suborder ID with an order item ID.
 */
namespace Models
{
    public class SuborderUpdateOrderItem
    {
        public int SuborderID { get; set; }

        public int OrderItemID { get; set; }
    }
}
