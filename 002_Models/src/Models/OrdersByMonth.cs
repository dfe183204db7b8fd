/*
 * One count of orders for a year and month. NumberOfOrders may be null.
 */
namespace Models
{
    public class OrdersByMonth : BaseClass
    {
        public int Year { get; set; }
        public int Month { get; set; }
        public int? NumberOfOrders { get; set; }
    }
}
