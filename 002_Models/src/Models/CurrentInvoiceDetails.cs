/*
 * Nullable OrderID, a CreditNote flag defaulting to false, and SubOrdersList entries.
 */
using System.Collections.Generic;

namespace Models
{
    public class CurrentInvoiceDetails
    {
        public int? OrderID { get; set; }
        public bool CreditNote { get; set; }
        public List<SubOrdersList> Suborders { get; set; }
    }
}
