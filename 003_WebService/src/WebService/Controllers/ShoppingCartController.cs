/*
 * Exposes Web API endpoints that read, add, update and delete shopping cart items through
 * DataLayer.ShoppingCart and then price the cart when a currency and a delivery country are known.
 * Pricing runs through SetShoppingCartPrices. It turns each cart item into a ShoppingCartItemPrice
 * request and hands the whole ShoppingCartPrice to
 * ShoppingCartPricesController.GetShoppingCartPrices. It then copies per-item prices and order
 * totals back onto the cart. The language code is read from the language_id route value and passed
 * to both data and pricing calls. AdminTransportationCostCalculations builds the same kind of
 * pricing request from an existing order instead of stored cart items.
 */
using DataLayer;
using Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web;
using Models.TransportationCosts;
using Newtonsoft.Json.Linq;
using WebService.Utils;
using System.Configuration;
using ShoppingCart = Models.ShoppingCart;

namespace WebService.Controllers
{
	public class ShoppingCartController : ApiController
	{
		#region Public Methods

		[System.Web.Http.Route("api/{language_id}/GetShoppingCart")]
		[HttpPost]
		public ShoppingCart GetShoppingCart([FromBody] ShoppingCart cart)
		{
			// Passes an empty per-item shipping method list, unlike
			// GetShopingCartTransportationCosts, which forwards the list sent by the client.
			var response = GetShoppingCartMethod(cart, new List<Models.TransportationCosts.OrderItemShippingMethods>());
			return response;
		}

		[System.Web.Http.Route("api/{language_id}/AddUpdateShoppingCartItems")]
		[HttpPost]
		public ShoppingCart AddUpdateShoppingCartItems([FromBody] ShoppingCart cart)
		{
			// A null or empty Items list is rejected with 400 before any database call.
			if (cart.Items == null || cart.Items.Count == 0)
				throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "At least one shopping cart item is required."));

			// Each item needs at least one of the three identifiers; a single item lacking all
			// three fails the whole request.
			foreach (var cartItem in cart.Items)
				if (!cartItem.ShoppingCartItemID.HasValue && !cartItem.UserID.HasValue && cartItem.UserBrowserID == null)
					throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "One of the following fields is required for shopping cart item: ShoppingCartItemID, UserID, UserBrowserID."));


			string language_idParam = Request.GetRouteData().Values["language_id"] as string;
			
			// The third argument is true only when DeliveryCountry is null; the same flag is
			// passed to the other data-layer cart calls. The returned list replaces the client's
			// Items.
			cart.Items = new DataLayer.ShoppingCart().AddUpdateShoppingCartItems(language_idParam, cart, cart.DeliveryCountry == null);

			// Pricing runs only when a currency and an initial or chosen delivery country are set
			// and the returned list has items; otherwise items come back without prices.
			// SetShoppingCartPrices casts CurrencyID to int, which this null check guards.
			if(cart.CurrencyID != null && (cart.InitialDeliveryCountry != null || cart.DeliveryCountry != null) && cart.Items != null && cart.Items.Count > 0)
			{
				GetShoppingCartPrices(cart, language_idParam);				
			}
			// Totals and item prices have already been copied onto the cart and its items, so the
			// pricing request object is dropped from the response.
			cart.Prices = null;
			return cart;
		}

		[System.Web.Http.Route("api/{language_id}/AddUpdateShoppingCartItem")]
		[HttpPost]
		public ShoppingCart AddUpdateShoppingCartItem([FromBody] ShoppingCart cart)
		{
			if (cart.Item == null)
				throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Shopping cart item is required."));

			if (!cart.Item.ShoppingCartItemID.HasValue && !cart.Item.UserID.HasValue && cart.Item.UserBrowserID == null)
				throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "One of the following fields is required for shopping cart item: ShoppingCartItemID, UserID, UserBrowserID."));
			
			string language_idParam = Request.GetRouteData().Values["language_id"] as string;

			// The single item is wrapped in a one-element list so the same bulk data-layer call
			// serves both add/update endpoints.
			cart.Items = new List<ShoppingCartItem>();
			cart.Items.Add(cart.Item);
			
			// Copies the item's ID to cart level for the data call; it is null when the item is
			// new.
			cart.ShoppingCartItemID = cart.Item.ShoppingCartItemID;
			cart.Items = new DataLayer.ShoppingCart().AddUpdateShoppingCartItems(language_idParam, cart, cart.DeliveryCountry == null);

			// The data call replaces Items, so the sent item is found again: by ID when it had
			// one, otherwise as the last element of the returned list. FirstOrDefault yields null
			// when the ID is not in the list.
			if (cart.Item.ShoppingCartItemID.HasValue)
				cart.Item = cart.Items.FirstOrDefault(x => x.ShoppingCartItemID == cart.Item.ShoppingCartItemID);
			else
				try
				{
					// An empty list gives index -1 and a null list throws; either exception is
					// swallowed, leaving cart.Item as sent.
					cart.Item = cart.Items[cart.Items.Count - 1];
				}
				catch { }

			if (cart.CurrencyID != null && (cart.InitialDeliveryCountry != null || cart.DeliveryCountry != null) && cart.Items != null && cart.Items.Count > 0)
			{
				GetShoppingCartPrices(cart, language_idParam);
				
				// Looks up the item's price by ShoppingCartItemID in the priced list, which also
				// covers a cart.Item that is not one of the priced Items objects.
				if (cart.Prices != null && cart.Prices.Items != null && cart.Item != null)
				{
					ShoppingCartItemPrice shoppingCartItemPrice = cart.Prices.Items.FirstOrDefault(x => x.ShoppingCartItemID == cart.Item.ShoppingCartItemID);
					if (shoppingCartItemPrice != null)
					{
						cart.Item.Price = shoppingCartItemPrice;
					}
				}
			}
			// Only the single Item is returned; the full list and the pricing request are cleared.
			cart.Items = null;
			
			cart.Prices = null;
			
			return cart;
		}

		/// <summary>
		/// Prices the cart in place with an empty per-item shipping method list; the add, update
		/// and delete endpoints call it after saving.
		/// </summary>
		public void GetShoppingCartPrices(ShoppingCart cart, string languageCode)
		{
			SetShoppingCartPrices(cart, languageCode, new List<Models.TransportationCosts.OrderItemShippingMethods>());
		}

		[System.Web.Http.Route("api/{language_id}/DeleteShoppingCartItems")]
		[HttpPost]
		public ShoppingCart DeleteShoppingCartItems([FromBody] ShoppingCart cart)
		{
			// At least one ID to delete is required; a null or empty list gets 400.
			if (cart.DeleteShoppingCartItemIDs == null || cart.DeleteShoppingCartItemIDs.Count == 0)
				throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "At least one shopping cart item ID is required."));

			string language_idParam = Request.GetRouteData().Values["language_id"] as string;
			
			// The returned list replaces cart.Items and is what gets priced below.
			cart.Items = new DataLayer.ShoppingCart().DeleteShoppingCartItems(language_idParam, cart, cart.DeliveryCountry == null);

			if (cart.CurrencyID != null && (cart.InitialDeliveryCountry != null || cart.DeliveryCountry != null) && cart.Items != null && cart.Items.Count > 0)
				{
					GetShoppingCartPrices(cart, language_idParam);
				}
			// The delete ID list is cleared so the response does not echo it back.
			cart.DeleteShoppingCartItemIDs = null;
			
			cart.Prices = null;
			
			return cart;
		}

		[System.Web.Http.Route("api/{language_id}/DeleteExpiredDraftShoppingCartItems")]
		[HttpGet]
		public int DeleteExpiredDraftShoppingCartItems()
		{
			// Returns the data layer's int result as is; the language_id route value is not read.
			return new DataLayer.ShoppingCart().DeleteExpiredDraftShoppingCartItems();
		}

		/// <summary>
		/// Prices an existing order rather than a stored cart. Order items are copied into cart
		/// items with OrderItemID as ShoppingCartItemID, and also into price requests, which are
		/// priced with an empty shipping method list. Nothing is read from the data layer, and
		/// cart.Prices is left set on the result.
		/// </summary>
		public ShoppingCart AdminTransportationCostCalculations(OrderInvoiceJson order)
		{
			
			// InitialDeliveryCountry and DeliveryCountry both take the order's DeliveryCountry.
			// Only Prices gets the customer country and delivery country; the cart's own
			// CustomerCountry and DeliveryCountry stay null, so the reordering at the end is
			// skipped.
			ShoppingCart cart = new ShoppingCart { Prices = new Models.ShoppingCartPrice { LanguageCode = order.LanguageCode, CustomerID = order.CustomerID, CustomerCountry = order.CustomerCountry, UserID = order.UserID, CurrencyID = order.CurrencyID, AddressLine1 = order.DeliveryAddress, AddressLine2 = order.DeliveryAddress2, AddressLine3 = order.DeliveryAddress3, City = order.DeliveryCity, PostalCode = order.DeliveryPostalCode, InitialDeliveryCountry = order.DeliveryCountry, DeliveryCountry = order.DeliveryCountry } };
			
			//Add order items in the cart
			cart.Items = new List<ShoppingCartItem>();
			cart.Prices.Items = new List<ShoppingCartItemPrice>();
			foreach (OrderItem orderItem in order.OrderItems)
			{
				// isProceedWithoutLogo is always true here, and StockParentProductID takes
				// ProductID rather than ParentProductID. After the loop, cart.Item holds the last
				// order item.
				cart.Item = new Models.ShoppingCartItem
				{
					UserID = order.UserID,
					ShoppingCartItemID = orderItem.OrderItemID,
					ProductID = orderItem.ProductID,
					SupplierID = orderItem.SupplierID,
					ParentProductID = orderItem.ParentProductID,
					StockParentProductID = orderItem.ProductID,
					DeliveryDate = orderItem.DeliveryDate,
					OrderedQuantity = orderItem.OrderedQuantity,
					ProductionLineOrderedQuantity = orderItem.ProductionLineOrderedQuantity,
					ProductColorID = orderItem.ProductColorID,
					isExpressOrder = orderItem.isExpressOrder,
					isSampleWithoutLogo = orderItem.isSampleWithoutLogo,
					isSampleWithLogo = orderItem.isSampleWithLogo,
					isProceedWithoutLogo = true,
					Comment = orderItem.Comment,
					ProductIdManual = orderItem.ProductIdManual,
					ProductName = orderItem.ProductName,
					ProductUnitName = orderItem.ProductUnitName,
					ProductImageURL = orderItem.ProductImageURL,
					isInternalStockProduct = orderItem.isInternalStockProduct,
					PiecesPerUnit = orderItem.PiecesPerUnit,
					FixedUnits = orderItem.FixedUnits,
					UnitsPerCarton = orderItem.UnitsPerCarton,
					ProductColorCode = orderItem.ProductColorCode,
					ProductColorName = orderItem.ProductColorName,
					IsPickupatWarehouse = orderItem.IsPickupatWarehouse
				};
				cart.Items.Add(cart.Item);
			}

			//Params pricing
			foreach (OrderItem orderItem in order.OrderItems)
			{
				// Each .Value throws InvalidOperationException if the order item lacks ProductID,
				// a sample flag, DeliveryDate, OrderedQuantity or IsPickupatWarehouse.
				ShoppingCartItemPrice itemPrice = new ShoppingCartItemPrice
				{
					ShoppingCartItemID = orderItem.OrderItemID,
					ProductID = orderItem.ProductID.Value,
					isSampleWithoutLogo = orderItem.isSampleWithoutLogo.Value,
					isSampleWithLogo = orderItem.isSampleWithLogo.Value,
					DeliveryDate = orderItem.DeliveryDate.Value,
					ProductionLineID = orderItem.ProductionLineID,
					OrderedQuantity = orderItem.OrderedQuantity.Value,
					IsPickupatWarehouse =   orderItem.IsPickupatWarehouse.Value
				};

				//Logos
				if (orderItem.OrderLogos != null && orderItem.OrderLogos.Count > 0)
				{
					itemPrice.Logos = new List<ShoppingCartItemLogoPrice>();
					foreach (OrderLogo orderItemLogo in orderItem.OrderLogos)
					{
						ShoppingCartItemLogoPrice itemLogoPrice = new ShoppingCartItemLogoPrice
						{
							NumberOfColors = orderItemLogo.NumberOfColors.Value,
							LogoTypeID = orderItemLogo.LogoTypeID.Value,
							LogoPositionID = orderItemLogo.LogoPositionID,
							LogoPositionDescription = orderItemLogo.LogoPositionDescription,
							LogoMaxAreaID = orderItemLogo.LogoMaxAreaID,
							LogoMaxAreaDescription = orderItemLogo.LogoMaxAreaDescription,
							FileName = orderItemLogo.FileName,
							LogoPositionComment = orderItemLogo.LogoPositionComment,
							Comment = orderItemLogo.Comment
						};


						// Colors are copied into new OrderLogoColor objects holding only Color.
						if (orderItemLogo.OrderLogoColors != null && orderItemLogo.OrderLogoColors.Count > 0)
						{
							itemLogoPrice.OrderLogoColors = new List<OrderLogoColor>();
							foreach (OrderLogoColor logoColor in orderItemLogo.OrderLogoColors)
							{
								itemLogoPrice.OrderLogoColors.Add(new OrderLogoColor { Color = logoColor.Color });
							}
						}

						itemPrice.Logos.Add(itemLogoPrice);
					}
				}
				//AdditionalCosts
				if (orderItem.ProductAdditionalCosts != null && orderItem.ProductAdditionalCosts.Count > 0)
				{
					itemPrice.AdditionalCosts = new List<ShoppingCartItemAdditionalCostPrice>();
					foreach (OrderItem_ProductAdditionalCost item in orderItem.ProductAdditionalCosts)
					{
						ShoppingCartItemAdditionalCostPrice shoppingCartItemAdditionalCostPrice = new ShoppingCartItemAdditionalCostPrice
						{
							ProductAdditionalCostID = item.ProductAdditionalCostID.Value
						};
						if (item.ProductAdditionalCostOptions != null && item.ProductAdditionalCostOptions.Count > 0)
						{
							// Only the first option of each additional cost is sent; any further
							// options are not priced.
							shoppingCartItemAdditionalCostPrice.ProductAdditionalCostOptionID = item.ProductAdditionalCostOptions[0].ProductAdditionalCostOptionID;
						}
						itemPrice.AdditionalCosts.Add(shoppingCartItemAdditionalCostPrice);
					}
				}
				
				cart.Prices.Items.Add(itemPrice);
			}
			// The returned object replaces the request, so every later read of Prices uses the
			// priced response.
			cart.Prices = new ShoppingCartPricesController().GetShoppingCartPrices(cart.Prices, new List<Models.TransportationCosts.OrderItemShippingMethods>());
			foreach (ShoppingCartItem item in cart.Items)
			{
				// Prices are matched back by ShoppingCartItemID, here the OrderItemID; an item
				// with no match keeps its Price unset.
				var itemPrice = cart.Prices.Items.FirstOrDefault(x => x.ShoppingCartItemID == item.ShoppingCartItemID);
				if (itemPrice != null)
				{
					item.Price = itemPrice;
				}
			}

			// Unlike SetShoppingCartPrices, ParentCustomerID, RewardPoints and ProductAmount are
			// not copied here.
			cart.CurrencyCode = cart.Prices.CurrencyCode;
			cart.CurrencySymbol = cart.Prices.CurrencySymbol;
			cart.ParentCurrencyID = cart.Prices.ParentCurrencyID;
			cart.ParentCurrencyCode = cart.Prices.ParentCurrencyCode;
			cart.TotalWithoutVAT = cart.Prices.TotalWithoutVAT;
			cart.VATPercentage = cart.Prices.VATPercentage;
			cart.VATAmount = cart.Prices.VATAmount;
			cart.GrandTotal = cart.Prices.GrandTotal;
			cart.isTransportationCalculated = cart.Prices.isTransportationCalculated;
			cart.OrderTotalHandlingCost = cart.Prices.OrderTotalHandlingCost;
			cart.OrderTotalTransportationCost = cart.Prices.OrderTotalTransportationCost;
			
			// Sorts cart items into the order of the priced items; see the same step in
			// SetShoppingCartPrices for a worked example.
			if (cart.CustomerCountry != null && cart.DeliveryCountry != null)
				cart.Items = cart.Items.OrderBy(x => cart.Prices.Items.Select(y => y.ShoppingCartItemID).ToList().IndexOf(x.ShoppingCartItemID)).ToList();
			return cart;
		}
		
		[System.Web.Http.Route("api/{language_id}/GetShippingMethod")]
		[HttpGet]
		public List<ShippingMethod> GetShippingMethod()
		{
			List<ShippingMethod> response = new List<ShippingMethod>();

			try
			{
				// Any exception from the data layer is rethrown to the caller; the route language
				// is not used.
				response = new DataLayer.ShoppingCart().GetShippingMethods();
			}
			catch (Exception ex)
			{
				throw ex;
			}
			
			return response;
		}

		/// <summary>
		/// Send email to the Logistics user to send estimated delivery cost
		/// </summary>
		[System.Web.Http.Route("api/{language_id}/SendShippingPricemail")]
		[HttpPost]
		public bool SendShippingPricemail(ShippingPriceRequest shippingPriceRequest)
		{
			AutoGeneratedEmailsController controller = new AutoGeneratedEmailsController();

			
			var language_idParam = Request.GetRouteData().Values["language_id"] as string;
			// All four settings are read before the null check; a missing key makes ToString throw
			// NullReferenceException.
			string supportEmail = ConfigurationManager.AppSettings["SupportEmail"].ToString();
			string salesQuareliaEmail = ConfigurationManager.AppSettings["SalesQuareliaEmail"].ToString();
			string salesLinkEmail = ConfigurationManager.AppSettings["SalesLinkEmail"].ToString();
			string logisticsEmail = ConfigurationManager.AppSettings["LogisticsEmail"].ToString();
			bool response = true;
			string message = string.Empty;
			if (shippingPriceRequest != null)
			{
				// The body is built with the raw route language, which may still be null; the
				// fallback to en applies only to the subject.
				message = controller.SendShippingRequestMail(shippingPriceRequest, language_idParam);

				if (language_idParam == null)
				{
					language_idParam = "en";
				}
				// The subject comes from resource ET_ShipmentSubject, with {ShipmentType} replaced
				// by the request's ShipmentType.
				String emailSubject = MultiLingualResource.GetText("ET_ShipmentSubject", language_idParam).Replace("{ShipmentType}", shippingPriceRequest.ShipmentType);
				try
				{
					// The return value of SendHtmlEmail is not checked. Only an exception counts
					// as a failure, and it is replaced by one with a fixed message.
					var sendEmail = controller.SendHtmlEmail(supportEmail, logisticsEmail, emailSubject, message, salesQuareliaEmail);
				}
				catch
				{
					throw new Exception("Sending email to logistics failed.");
				}
			}
			else
			{
				// A null request returns false without sending anything.
				response = false;
			}

			

			return response;
		}

		[System.Web.Http.Route("api/{language_id}/GetShopingCartItemTransportationCost/")]
		[HttpPost]
		public ShoppingCart GetShopingCartTransportationCosts([FromBody] ShoppingCartIndividualShippingMethods shoppingCartExtended)
		{

			// Forwards the client's per-item shipping methods to pricing; the derived request type
			// carries them alongside the cart fields.
			var response = GetShoppingCartMethod(shoppingCartExtended, shoppingCartExtended.OrderItemShippingMethods);
			return response;
		}

		/// <summary>
		/// Shared by GetShoppingCart and GetShopingCartTransportationCosts. It validates identity,
		/// loads the stored items from the data layer and prices them when possible. It rejects a
		/// child user whose reward points are not valid for the order. A null body returns null
		/// without validation.
		/// </summary>
		private ShoppingCart GetShoppingCartMethod(ShoppingCart cart, List<OrderItemShippingMethods> orderItemShippingMethods)
		{
			if (cart == null)
				return null;

			if (string.IsNullOrWhiteSpace(cart.UserBrowserID) && !cart.UserID.HasValue)
				throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Either UserID or UserBrowserID field is required."));

			if (!cart.CustomerID.HasValue)
				throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "The CustomerID field is required."));

			string language_idParam = Request.GetRouteData().Values["language_id"] as string;

			// Items always come from the data layer, so any items in the request body are
			// discarded; the item ID filters and the two Return flags are passed through as given.
			cart.Items = new DataLayer.ShoppingCart().GetShoppingCartItems(language_idParam, cart.UserID, cart.UserBrowserID, cart.CustomerID.Value, cart.CurrencyID, cart.ShoppingCartItemID, cart.ShoppingCartItemIDs, cart.DeliveryCountry == null, cart.ReturnOnlyValidCheckedVisibleCompleteItems, cart.ReturnOnlyVisibleItems);

			if (cart.CurrencyID != null && (cart.InitialDeliveryCountry != null || cart.DeliveryCountry != null) && cart.Items != null && cart.Items.Count > 0)
			{
				SetShoppingCartPrices(cart, language_idParam, orderItemShippingMethods);
				// The 400 needs IsChildUser true and IsRewardPointValid false. It is thrown after
				// pricing, so no cart is returned in that case.
				if(cart.Prices.IsChildUser == true && cart.Prices.IsRewardPointValid == false)
				{
					throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Reward Points are not enough to buy this order"));
				}
			}

			cart.Prices = null;
			return cart;
		}

		/// <summary>
		/// Builds the pricing request from cart fields and cart.Items, calls the pricing
		/// controller, then writes item prices and totals back. It changes cart.Items in place
		/// (IsPickupatWarehouse, Price) and leaves cart.Prices set for callers to read or clear.
		/// The casts throw InvalidOperationException if CustomerID, CurrencyID, or an item's
		/// ProductID, sample flags, DeliveryDate or OrderedQuantity is null.
		/// </summary>
		private void SetShoppingCartPrices(ShoppingCart cart, string languageCode, List<OrderItemShippingMethods> orderItemShippingMethods)
		{
			cart.Prices = new Models.ShoppingCartPrice { LanguageCode = languageCode, CustomerID = (int)cart.CustomerID, CustomerCountry = cart.CustomerCountry, UserID = cart.UserID, CurrencyID = (int)cart.CurrencyID, AddressLine1 = cart.AddressLine1, AddressLine2 = cart.AddressLine2, AddressLine3 = cart.AddressLine3, City = cart.City, PostalCode = cart.PostalCode, InitialDeliveryCountry = cart.InitialDeliveryCountry, DeliveryCountry = cart.DeliveryCountry, ShippingMethod = cart.ShippingMethod, TransportationOrganisation = cart.TransportationOrganisation };
			cart.Prices.Items = new List<ShoppingCartItemPrice>();
			foreach (var item in cart.Items)
			{
				// ExcludeItem is the inverse of isChecked, so unchecked items are sent as
				// excluded; a null isChecked stays null.
				var itemPrice = new ShoppingCartItemPrice { ShoppingCartItemID = item.ShoppingCartItemID, ProductID = (int)item.ProductID, isSampleWithoutLogo = (bool)item.isSampleWithoutLogo, isSampleWithLogo = (bool)item.isSampleWithLogo, DeliveryDate = (DateTime)item.DeliveryDate, ProductionLineID = item.ProductionLineID, OrderedQuantity = (int)item.OrderedQuantity, ExcludeItem = item.isChecked != null ? !(bool)item.isChecked : (bool?)null, isVisible = item.isVisible };
				// The pickup flag is set only from the request's PickupatWarehouseItemIDs and
				// overwrites the stored value. For example, IDs {4} make item 4 true and every
				// other item false, and a null or empty list makes all items false.
				if (cart.PickupatWarehouseItemIDs != null && cart.PickupatWarehouseItemIDs.Count > 0)
				{
					if (cart.PickupatWarehouseItemIDs.Contains((int)item.ShoppingCartItemID))
					{
						item.IsPickupatWarehouse = true;
						itemPrice.IsPickupatWarehouse = (bool)item.IsPickupatWarehouse;
					}
					else
					{
						item.IsPickupatWarehouse = false;
						itemPrice.IsPickupatWarehouse = (bool)item.IsPickupatWarehouse;
					}
					
				}
				else
				{
					item.IsPickupatWarehouse = false;
					itemPrice.IsPickupatWarehouse = false;
				}

				if (cart.ShippingMethod != null)
				{
					// The cart-level shipping method is copied onto every item as a string.
					itemPrice.ShippingMethod = cart.ShippingMethod.ToString();
				}
				//Logos
				if (item.Logos != null && item.Logos.Count > 0)
				{
					itemPrice.Logos = new List<ShoppingCartItemLogoPrice>();
					foreach (ShoppingCartItemLogo itemLogo in item.Logos)
					{
						// A logo missing NumberOfColors or LogoTypeID is skipped, so Logos can end
						// up empty but not null.
						if (itemLogo.NumberOfColors != null && itemLogo.LogoTypeID != null)
						{
							ShoppingCartItemLogoPrice itemLogoPrice = new ShoppingCartItemLogoPrice
							{
								PrintPriceID = itemLogo.PrintPriceID,
								NumberOfColors = (int)itemLogo.NumberOfColors,
								LogoTypeID = (int)itemLogo.LogoTypeID,
								LogoPositionID = itemLogo.LogoPositionID,
								LogoPositionDescription = itemLogo.LogoPositionDescription,
								LogoMaxAreaID = itemLogo.LogoMaxAreaID,
								LogoMaxAreaDescription = itemLogo.LogoMaxAreaDescription,
								FileName = itemLogo.FileName,
								FileNameOriginal = itemLogo.FileNameOriginal,
								LogoPositionComment = itemLogo.LogoPositionComment,
								Comment = itemLogo.Comment
							};
							if (itemLogo.OrderLogoColors != null && itemLogo.OrderLogoColors.Count > 0)
							{
								itemLogoPrice.OrderLogoColors = new List<OrderLogoColor>();
								foreach (string color in itemLogo.OrderLogoColors)
								{
									itemLogoPrice.OrderLogoColors.Add(new OrderLogoColor { Color = color });
								}
							}
							itemPrice.Logos.Add(itemLogoPrice);
						}
					}
				}

				//AdditionalCosts
				if (item.AdditionalCosts != null && item.AdditionalCosts.Count > 0)
				{
					itemPrice.AdditionalCosts = new List<ShoppingCartItemAdditionalCostPrice>();
					foreach (ShoppingCartItemAdditionalCost item_ProductAdditionalCost in item.AdditionalCosts)
					{
						// A cost is sent only if it is selected and, when it has options, one is
						// chosen. For example, a selected cost with options but a null
						// SelectedOptionID is left out.
						if (item_ProductAdditionalCost.isSelected == true && (item_ProductAdditionalCost.AdditionalCostOptions == null || item_ProductAdditionalCost.SelectedOptionID != null))
						{
							var shoppingCartItemAdditionalCostPrice = new ShoppingCartItemAdditionalCostPrice { ProductAdditionalCostID = item_ProductAdditionalCost.ProductAdditionalCostID };
							if (item_ProductAdditionalCost.AdditionalCostOptions != null)
							{
								shoppingCartItemAdditionalCostPrice.ProductAdditionalCostOptionID = item_ProductAdditionalCost.SelectedOptionID;
							}
							itemPrice.AdditionalCosts.Add(shoppingCartItemAdditionalCostPrice);
						}
					}
				}

				cart.Prices.Items.Add(itemPrice);
			}

			// The priced response replaces the request; item prices and totals below are read from
			// it.
			cart.Prices = new ShoppingCartPricesController().GetShoppingCartPrices(cart.Prices, orderItemShippingMethods);

			foreach (var item in cart.Items)
			{
				// Items with no matching priced entry keep whatever Price they already had.
				var itemPrice = cart.Prices.Items.FirstOrDefault(x => x.ShoppingCartItemID == item.ShoppingCartItemID);
				if (itemPrice != null)
				{
					item.Price = itemPrice;
				}
			}

			cart.ParentCustomerID = cart.Prices.ParentCustomerID;
			cart.CurrencyCode = cart.Prices.CurrencyCode;
			cart.CurrencySymbol = cart.Prices.CurrencySymbol;
			cart.ParentCurrencyID = cart.Prices.ParentCurrencyID;
			cart.ParentCurrencyCode = cart.Prices.ParentCurrencyCode;
			cart.TotalWithoutVAT = cart.Prices.TotalWithoutVAT;
			cart.VATPercentage = cart.Prices.VATPercentage;
			cart.VATAmount = cart.Prices.VATAmount;
			cart.GrandTotal = cart.Prices.GrandTotal;
			cart.isTransportationCalculated = cart.Prices.isTransportationCalculated;
			cart.OrderTotalHandlingCost = cart.Prices.OrderTotalHandlingCost;
			cart.OrderTotalTransportationCost = cart.Prices.OrderTotalTransportationCost;
			cart.RewardPoints = cart.Prices.RewardPoints;
			cart.ProductAmount = cart.Prices.ProductAmount;

			// Each item is keyed by its ID's position in the priced list. For example, with priced
			// IDs 7, 3, 5, item 3 gets key 1 and comes second. An ID missing from that list gets
			// -1 and moves to the front, and OrderBy keeps equal keys in their existing order.
			if (cart.CustomerCountry != null && cart.DeliveryCountry != null)
				cart.Items = cart.Items.OrderBy(x => cart.Prices.Items.Select(y => y.ShoppingCartItemID).ToList().IndexOf(x.ShoppingCartItemID)).ToList();
		}

		/// <summary>
		/// Uses the item's own entry from the per-item list, matched by ShoppingCartItemID, and
		/// falls back to the cart-level shipping method when none matches.
		/// </summary>
		private void UpdateShoppingCartItemsShippingMethods(ShoppingCartIndividualShippingMethods shoppingCartExtended, ShoppingCartItemPrice itemPrice)
		{
			var itemShippingMethod = shoppingCartExtended.OrderItemShippingMethods.FirstOrDefault(x =>
				x.ShoppingCartItemID == itemPrice.ShoppingCartItemID);

			if (itemShippingMethod != null)
			{
				itemPrice.ShippingMethod = itemShippingMethod?.ShippingMethod;
			}
			else
			{
				itemPrice.ShippingMethod = shoppingCartExtended?.ShippingMethod;
			}
		}

		/// <summary>
		/// Copies the cart-level shipping method onto one price item, without looking at any
		/// per-item list.
		/// </summary>
		private void SetShoppingCartItemsShippingMethods(ShoppingCart shoppingCart, ShoppingCartItemPrice itemPrice)
		{
			itemPrice.ShippingMethod = shoppingCart.ShippingMethod;
		}
		#endregion
	}
}
