/*
 * A request naming a customer and a list of supplier IDs, and a result row giving one supplier's
 * name and product count.
 */
using System.Collections.Generic;

namespace Models
{
    public class SupplierProductCount
    {
        public int? CustomerID { get; set; }
        public List<int> SupplierIDs { get; set; }
    }
    public class SupplierWithProductCount
    {
        public int SupplierID { get; set; }
        public string SupplierName { get; set; }
        public int ProductCount { get; set; }
    }
}
