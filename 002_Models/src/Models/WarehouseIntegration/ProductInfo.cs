/*
 * Describes a product's identifiers, whether it is internal stock, and its optional warehouse and
 * barcode.
 */
namespace Models.WarehouseIntegration
{
    public class ProductInfo
    {
        public int ProductID { get; set; }
        public string ProductIdManual { get; set; }
        public bool IsInternalStockProduct { get; set; }
        public int? WarehouseID { get; set; }
        public string Barcode { get; set; }
        
    }

}
