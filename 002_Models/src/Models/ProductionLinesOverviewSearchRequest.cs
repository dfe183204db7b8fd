/*
 * Carries filters and a sort choice for a production line overview search. It does not derive from
 * BaseClass.
 */
namespace Models
{
    public class ProductionLinesOverviewSearchRequest
    {
        public int? ProductionLineID { get; set; }
        public int? SupplierID { get; set; }
        public string ProductIdManual { get; set; }
        public string ProductName { get; set; }
        public int? CustomerID { get; set; }
        public string ProductionLineStateCode { get; set; }
        public int? OrderItemStateID { get; set; }
        public int? OrderItemStateOptionID { get; set; }
        public int? SortBy { get; set; }
        /// <summary>
        /// Unlike the nullable filters, these two bools cannot be left unset and default to false.
        /// </summary>
        public bool FinishedPLs { get; set; }
        public bool InternalOrders { get; set; }
    }
}
