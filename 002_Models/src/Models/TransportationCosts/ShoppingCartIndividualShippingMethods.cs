/*
 * A shopping cart extended with a per-item list of shipping methods, which stays null until
 * assigned.
 */
using System.Collections.Generic;

namespace Models.TransportationCosts
{
    public class ShoppingCartIndividualShippingMethods : ShoppingCart
    {
        public List<OrderItemShippingMethods> OrderItemShippingMethods { get; set; }
    }
}
