/*
 * Cart item reference for an order, with its own shipping method.
 */
namespace Models
{
    public class PlaceOrderRequestShoppingCartItem
    {
        public int ShoppingCartItemId { get; set; }
        public string ShippingMethod { get; set; }

        public PlaceOrderRequestShoppingCartItem()
        {
        }
    }
}
