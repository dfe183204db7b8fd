/*
 * Pairs a warehouse integration product document with its product; both references start as null.
 */
namespace Models.WarehouseIntegration
{
    public class WarehouseProduct
    {
        public WarehouseIntegrationProductDocument WarehouseProductDocument { get; set; }
        public Product Product { get; set; }
    }
}
