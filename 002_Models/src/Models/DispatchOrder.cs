/*
 * Describes one order for dispatch by its numeric ID, OrderIdManual string and comment. Its
 * DispatchSubOrder list holds the items in turn.
 */
using System.Collections.Generic;

namespace Models
{
    public class DispatchOrder
    {
        public int OrderId { get; set; }
        public string OrderIdManual { get; set; }
        public string Comment { get; set; }
        public List<DispatchSubOrder> SubOrders { get; set; }
    }
}
