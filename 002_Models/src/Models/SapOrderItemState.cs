/*
 * One state of an order item, with its name and code, whether it is automatic, start, update and
 * end times, extra properties and its list of options.
 */
using System;
using System.Collections.Generic;

namespace Models
{    
    public class SapOrderItemState
    {
        public int? OrderItemID { get; set; }
        public int OrderItemStateID { get; set; }
        public string StateName { get; set; }
        public string StateCode { get; set; }        
        public bool isAutomatic { get; set; }

        public SapOrderItemStateProperties Properties { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? UpdateTime { get; set; }
        public DateTime? EndTime { get; set; }

        public List<SapOrderItemStateOption> Options { get; set; }
    }  
}
