/*
 * Describes a shopping cart: the user, named by UserID or UserBrowserID; the customer and parent
 * customer with their currencies; the delivery address and shipping method; the items; and the
 * totals. Most fields are nullable, so any of them may be left unset, and null is distinct from
 * false or zero.
 */
using System.Collections.Generic;

namespace Models
{
    public class ShoppingCart
    {
        public int? UserID { get; set; }
        public string UserBrowserID { get; set; }
        public int? CustomerID { get; set; }
        public int? ParentCustomerID { get; set; }
        public string CustomerCountry { get; set; }
        public int? CurrencyID { get; set; }
        public string CurrencyCode { get; set; }
        public string CurrencySymbol { get; set; }
        public int? ParentCurrencyID { get; set; }
        public string ParentCurrencyCode { get; set; }

        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string AddressLine3 { get; set; }
        public string City { get; set; }
        public string PostalCode { get; set; }
        public string InitialDeliveryCountry { get; set; }
        public string DeliveryCountry { get; set; }
        public string ShippingMethod { get; set; }
        public string TransportationOrganisation { get; set; }

        /// <summary>
        /// ShoppingCartItemID and Item refer to a single item. Items and the three ID lists that
        /// follow hold many.
        /// </summary>
        public int? ShoppingCartItemID { get; set; }
        public List<int> ShoppingCartItemIDs { get; set; }
        public List<int> DeleteShoppingCartItemIDs { get; set; }
        public List<int> PickupatWarehouseItemIDs { get; set; }
        /// <summary>
        /// Two optional filters; null leaves a filter unset rather than false.
        /// </summary>
        public bool? ReturnOnlyValidCheckedVisibleCompleteItems { get; set; }
        public bool? ReturnOnlyVisibleItems { get; set; }
        public ShoppingCartItem Item { get; set; }
        public List<ShoppingCartItem> Items { get; set; }
        public ShoppingCartPrice Prices { get; set; }

        /// <summary>
        /// The money amounts are decimal while VATPercentage is double, so any arithmetic mixing
        /// them needs an explicit cast.
        /// </summary>
        public decimal? TotalWithoutVAT { get; set; }
        public double? VATPercentage { get; set; }
        public decimal? VATAmount { get; set; }
        public decimal? GrandTotal { get; set; }
        public bool? isTransportationCalculated { get; set; }
        public decimal? OrderTotalHandlingCost { get; set; }
        public decimal? OrderTotalTransportationCost { get; set; }
        public decimal? RewardPoints { get; set; }
        public decimal? ProductAmount { get; set; }
    }
}
