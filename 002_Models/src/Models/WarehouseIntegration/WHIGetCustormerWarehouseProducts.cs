/*
 * Query input naming one warehouse id and one customer id; both default to 0.
 */
namespace Models.WarehouseIntegration
{
    public class WHIGetCustormerWarehouseProducts
    {
        public int WarehouseId { get; set; }
        public int CustomerId { get; set; }
    }
}
