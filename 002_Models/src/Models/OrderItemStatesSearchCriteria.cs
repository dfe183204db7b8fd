/*
 * Filters by a required order item state ID and an optional state option ID.
 */
namespace Models
{
    public class OrderItemStatesSearchCriteria
    {
        public int OrderItemStateID { get; set; }
        public int? OrderItemStateOptionID { get; set; }
    }
}
