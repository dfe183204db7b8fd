/*
 * A print price tied to a supplier, adding supplier, currency, name and total count fields to
 * ProductPrintPrice.
 */
namespace Models
{
    public class SupplierPrintPrice : ProductPrintPrice
    {
        public int? SupplierPrintPriceID { get; set; }
        public int SupplierID { get; set; }
        public int CurrencyID { get; set; }
        public int? TotalItemsCount { get; set; }
        public string SupplierName { get; set; }
    }
}
