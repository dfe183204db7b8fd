using DataLayer;
using DataLayer.Services.ShoppingCart;
using Models;
using Models.TransportationCosts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace WebService.Controllers
{
    public partial class ShoppingCartPricesController : ApiController
    {
        /// <summary>
        /// Prices a shopping cart: checks each item against its product (and production line), prices the products, logos, additional
        /// and governmental costs, and when the delivery country is known the transportation by suborder and the VAT; returns the priced cart
        /// </summary>
        [NonAction]
        public ShoppingCartPrice GetShoppingCartPrices(ShoppingCartPrice cart, List<OrderItemShippingMethods> orderItemShippingMethods)
        {
            // Empty or null input is returned unchanged, without totals.
            if (cart == null || cart.Items == null || cart.Items.Count == 0)
                return cart;

            string languageCode = string.IsNullOrEmpty(cart.LanguageCode) ? "en" : cart.LanguageCode;

            // Products and production lines are fetched once for the distinct IDs rather than per
            // item.
            List<int> productIDs = cart.Items.Select(x => x.ProductID).Distinct().ToList();
            List<int> productionLineIDs = cart.Items.Where(x => x.ProductionLineID != null).Select(x => x.ProductionLineID.Value).Distinct().ToList();
            ProductsAndProductionLines productsAndProductionLines = new Products().getProductsForShoppingCart(languageCode, cart.CurrencyID, cart.CustomerID, cart.UserID, productIDs, productionLineIDs, cart.DeliveryCountry == null);
            List<Product> products = productsAndProductionLines.Products ?? new List<Product>();
            List<ProductionLine> productionLines = productsAndProductionLines.ProductionLines ?? new List<ProductionLine>();

            foreach (ShoppingCartItemPrice item in cart.Items)
            {
                if (item.TotalQuantity == null)
                {
                    // Filled only when not supplied. It sums over all lines sharing product,
                    // production line and sample flags, including invalid ones. For example, lines
                    // of 100 and 50 for the same product both get 150.
                    item.TotalQuantity = cart.Items.Where(x => x.ProductID == item.ProductID && x.ProductionLineID == item.ProductionLineID && x.isSampleWithLogo == item.isSampleWithLogo && x.isSampleWithoutLogo == item.isSampleWithoutLogo).Sum(x => x.OrderedQuantity);
                }
                CheckItemProductAndProductionLine(item, products, productionLines, cart.CustomerID, languageCode);
                // CheckItemProductAndProductionLine must set isItemValid; a null value throws here
                // and in the filters below.
                item.ExcludeItem = !item.isItemValid.Value;
            }

            TransportationCosts transportationCosts = new TransportationCosts();
            if (cart.DeliveryCountry != null)
            {
                // These are class members rather than locals, and they are loaded only when a
                // delivery country is given.
                thc = transportationCosts.GetTransportationHandlingCosts(cart.CurrencyID);
                thcp = new TransportationHandlingCostPrices().GetTransportationHandlingCostPrices(cart.CustomerID, cart.CurrencyID).FirstOrDefault();
                tHubCountries = transportationCosts.GetTransportationHubCountries(cart.CustomerID, true);
            }

            foreach (ShoppingCartItemPrice item in cart.Items.Where(x => x.isItemValid.Value))
            {
                ProcessShoppingCartItem(item, cart);
            }

            if (cart.DeliveryCountry != null)
            {
                // The order matters: item costs first, then grouping into suborders, then shipping
                // methods, then suborder costs on the filled suborders, and finally ISP items back
                // into Items.
                foreach (ShoppingCartItemPrice item in cart.Items.Where(x => x.isItemValid.Value))
                {
                    transportationCosts.ProcessOrderItemTransportationCost(cart.DeliveryCountry, item, cart.CurrencyID, thc, cart.CustomerID, cart.ParentCustomerID, thcp, tHubCountries);
                }

                ShoppingCartPriceTransportationCostSuborders.MoveNonIspItemsToSuborders(cart);
                ShoppingCartPriceTransportationCostSuborders.MoveIspItemsToSuborders(cart);
                // A null list skips shipping-method assignment, but an empty list still runs it.
                if (orderItemShippingMethods != null)
                {
                    ShoppingCartPriceTransportationCostSuborders.SetSubordersIspItemsShippingMethod(cart, orderItemShippingMethods);
                    ShoppingCartPriceTransportationCostSuborders.SetSubordersNonIspItemsShippingMethod(cart, orderItemShippingMethods);
                }

                foreach (ShoppingCartSuborder suborder in cart.Suborders)
                {
                    transportationCosts.ProcessSuborderTransportationCost(suborder, cart.CurrencyID, thc, cart.CustomerID, thcp);
                }

                ShoppingCartPriceTransportationCostSuborders.MoveIspSuborderItemsToItemsArray(cart);
            }

            // Totals count only valid, non-excluded items. Handling cost is summed separately and
            // not added here; for example, products 200 plus transport 30 gives 230.
            List<ShoppingCartItemPrice> validItems = cart.Items.Where(x => x.isItemValid.Value && x.ExcludeItem != true).ToList();
            cart.ProductAmount = validItems.Sum(x => x.TotalWithoutTransportationCost ?? 0);
            cart.OrderTotalTransportationCost = validItems.Sum(x => x.SuborderTransportationCost ?? 0);
            cart.OrderTotalHandlingCost = validItems.Sum(x => x.SuborderTransportationHandlingCost ?? 0);
            cart.TotalWithoutVAT = cart.ProductAmount + cart.OrderTotalTransportationCost;
            // An item with an unknown flag counts as calculated. With no delivery country, this is
            // always false.
            cart.isTransportationCalculated = cart.DeliveryCountry != null && validItems.All(x => x.isTransportationCalculated != false);

            cart.VATPercentage = 0;
            if (cart.DeliveryCountry != null && cart.CustomerCountry != null)
            {
                VATResponse vat = new VAT().getVAT(languageCode, new VATRequest { CustomerCountry = cart.CustomerCountry, DeliveryCountry = cart.DeliveryCountry, Amount = cart.TotalWithoutVAT });
                if (vat != null && vat.VATPercentage != null)
                    cart.VATPercentage = vat.VATPercentage;
            }
            // VAT is 0 unless both countries are known. Math.Round uses banker's rounding to 2
            // places; for example, 230 at 21% gives 48.30 and a grand total of 278.30.
            cart.VATAmount = Math.Round(cart.TotalWithoutVAT.Value * (decimal)cart.VATPercentage.Value / 100, 2);
            cart.GrandTotal = cart.TotalWithoutVAT + cart.VATAmount;

            // Currency and parent data come from the first product, on the assumption that all
            // products share one currency.
            Product product = products.FirstOrDefault();
            if (product != null)
            {
                cart.CurrencyCode = product.CurrencyCode;
                cart.CurrencySymbol = product.CurrencySymbol;
                cart.ParentCurrencyID = product.ParentCurrencyID;
                cart.ParentCurrencyCode = product.ParentCurrencyCode;
                cart.ParentCustomerID = product.ParentCustomerID;
            }
            ChildRewardPoints rewardPoints = transportationCosts.GetChildUserRewaredPoints(cart.UserID);
            cart.IsChildUser = rewardPoints.IsChildUser;
            cart.RewardPoints = rewardPoints.RewaredPoints;
            // Rewards must cover the full grand total, VAT included.
            cart.IsRewardPointValid = rewardPoints.RewaredPoints >= cart.GrandTotal;

            return cart;
        }
    }
}
