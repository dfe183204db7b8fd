/*
 * Pairs an internal note text with a remaining capturable amount.
 */
namespace Models
{
    public class OrderInternalNote
    {
        public string InternalNote { get; set; }
        public decimal RemainingCapturableAmount { get; set; }
    }
}
