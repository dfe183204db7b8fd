/*
 * Links a customer to one optional SupplierID and to SupplierIDs, a Dictionary from int keys to
 * string values.
 */
using System.Collections.Generic;

namespace Models
{
    public class CustomerSupplier
    {
        public int CustomerID { get; set; }
        public int? SupplierID { get; set; }
        public Dictionary<int, string> SupplierIDs { get; set; }
    }
}
