/*
 * A suborder of an exported order, tied to one SupplierID, that holds its order items and weight.
 * Its amounts are given without transportation cost, as basic and handling transportation parts,
 * with transportation cost, and with transportation cost and VAT. SuborderID, OrderID and
 * DeliveryDate are not nullable, so missing values read as 0 or DateTime.MinValue.
 */
using System;
using System.Collections.Generic;

namespace Models
{
    public class SapSuborder 
    {
        public int SuborderID { get; set; }
        public int OrderID { get; set; }
        public string SuborderNumber { get; set; }
        public DateTime DeliveryDate { get; set; }
        public int? SupplierID { get; set; }
        public string SupplierName { get; set; }
        public double? SuborderWeight { get; set; }
        public decimal? SuborderAmountWithoutTransportationCost { get; set; }
        public decimal? SuborderTransportationCost { get; set; }
        public decimal? SuborderTransportationBasicCost { get; set; }
        public decimal? SuborderTransportationHandlingCost { get; set; }
        public decimal? SuborderAmountWithTransportationCost { get; set; }
        public decimal? SuborderAmountWithTransportationCostAndVAT { get; set; }
        public List<SapOrderItem> OrderItems { get; set; }

    }  
}
