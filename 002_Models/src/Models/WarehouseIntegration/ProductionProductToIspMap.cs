/*
 * Maps a production product to an Isp product, giving each side its numeric ID, manual ID and
 * warehouse ID.
 */
namespace Models.WarehouseIntegration
{
    public class ProductionProductToIspMap
    {
        public string ProductionProductIdManual { get; set; }
        public int ProductionProductId { get; set; }
        public string WarehouseIdProductionProduct { get; set; }

        public string IspProductIdManual { get; set; }
        public int IspProductId { get; set; }
        public string WarehouseIspProductId { get; set; }

    }
}
