/*
 * Links a product to an optional warehouse and logistics vendor, with the vendor's name carried
 * alongside.
 */
namespace Models
{
    public class ProductWarehouseOrigin
    {
        public int ProductID { get; set; }
        public string ProductIDManual { get; set; }
        public int? WarehouseID { get; set; }
        public int? LogisticsVendorID { get; set; }

        public string LogisticVendorName { get; set; }
    }
}
