/*
 * Pairs one cart item id with a shipping method string.
 */
namespace Models.TransportationCosts
{
    public class OrderItemShippingMethods
    {
        public int ShoppingCartItemID { get; set; }
        public string ShippingMethod { get; set; }
    }
}
