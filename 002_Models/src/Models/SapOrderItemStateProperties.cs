/*
 * Date and option code attached to an order item state. Date is not nullable.
 */
using System;

namespace Models
{    
    public class SapOrderItemStateProperties
    {
        public DateTime Date { get; set; }
        public string StateOptionCode { get; set; }
    }  
}
