/*
 * Describes one order item for dispatch as flat strings. OrderedDate and both dispatch states are
 * strings, not DateTime or bool, so any parsing of them is left to callers.
 */
namespace Models
{
    public class DispatchOrderItems
    {
        public int OrderItemId { get; set; }
        public string ProductName { get; set; }
        public string ProductNumber { get; set; }
        public string ProductImage { get; set; }
        public string OrderedDate { get; set; }
        public string isDispatched { get; set; }
        public string isReadyToDispatch { get; set; }
        public string Comment { get; set; }
    }
}
