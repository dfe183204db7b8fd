/*
 * Carries a decimal transportation cost for one order item and product.
 */
namespace Models
{
    public class AdminTransportationcost
    {
        public int OrderItemID { get; set; }
        public decimal Transporttaioncost { get; set; }
      
        public int ProductID { get; set; }
    }
}
