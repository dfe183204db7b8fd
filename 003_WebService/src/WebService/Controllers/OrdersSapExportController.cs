/*
 * Converts one stored order, looked up by numeric id, into an OrderSapExport tree that mirrors the
 * data-layer Order. GetSapOrder loads the order through Orders.getOrder and copies the header
 * fields. It then walks the suborders and their order items, and for each item its states (with
 * options), additional costs, governmental costs and logos, building a matching Sap* object at
 * each level. An export-side child list is created only when its source list is non-null and has
 * entries. An id of 0, or an id with no matching order, ends the request with a 404 response
 * instead of a result.
 */
using DataLayer;
using Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;

namespace WebService.Controllers
{
    public class OrdersSapExportController : BaseController<OrderSapExport>
    {
        /// <summary>
        /// Builds the export by copying values only: nothing is written back to the order, and
        /// every collection in the result is a new List rather than the source's list instance. The
        /// not-found responses are built from the controller's Request, so this method expects to
        /// run inside a Web API request.
        /// </summary>
        public OrderSapExport GetSapOrder(int id)
        {
            // Created before the id check, but only returned on the success path, because both
            // other branches throw.
            OrderSapExport SapOrder = new OrderSapExport();

            // Zero is treated as no id and answered with 404 without querying the data layer; any
            // other value, including a negative one, goes to the lookup.
            if (id != 0)
            {
                // The lookup always passes the language code "en" and the two fixed flags shown,
                // whatever the request carries; a null result is handled as order not found.
                Order order = new Orders().getOrder(id, "en", false, true);
                if (order != null) // order found by id
                {
                    //inflate all properties
                    SapOrder.OrderID = order.OrderID;
                    SapOrder.OrderCreationDate = order.OrderCreationDate;
                    // The status text is fixed to "NEW" rather than copied, while OrderStatusID,
                    // OrderStatusCode and OrderStatusDate below are taken from the source. For
                    // example, an order whose status code has moved on is still exported with
                    // OrderStatus "NEW".
                    SapOrder.OrderStatus = "NEW";
                    SapOrder.OrderStatusID = order.OrderStatusID;
                    SapOrder.OrderStatusCode = order.OrderStatusCode;
                    SapOrder.OrderStatusDate = order.OrderStatusDate;
                    SapOrder.OrderIdManual = order.OrderIdManual;
                    SapOrder.CustomerID = order.CustomerID;
                    SapOrder.CustomerName = order.CustomerName;
                    SapOrder.CustomerAddress = order.CustomerAddress;
                    SapOrder.CustomerCity = order.CustomerCity;
                    SapOrder.CustomerPostalCode = order.CustomerPostalCode;
                    SapOrder.CustomerCountry = order.CustomerCountry;
                    SapOrder.CustomerLogoURL = order.CustomerLogoURL;
                    SapOrder.CustomerContactNumber = order.CustomerContactNumber;
                    SapOrder.CustomerContactEmail = order.CustomerContactEmail;
                    SapOrder.domainName = order.domainName;
                    SapOrder.CustomerCountryName = order.CustomerCountryName;
                    SapOrder.CustomerVAT = order.CustomerVAT;
                    SapOrder.UserID = order.UserID;
                    SapOrder.UserName = order.UserName;
                    SapOrder.InvoiceRecipient = order.InvoiceRecipient;
                    SapOrder.InvoiceAddress = order.InvoiceAddress;
                    SapOrder.InvoiceCity = order.InvoiceCity;
                    SapOrder.InvoicePostalCode = order.InvoicePostalCode;
                    SapOrder.InvoiceCountry = order.InvoiceCountry;
                    SapOrder.InvoiceCountryName = order.InvoiceCountryName;
                    SapOrder.DeliveryRecipient = order.DeliveryRecipient;
                    SapOrder.DeliveryAddress = order.DeliveryAddress;
                    SapOrder.DeliveryCity = order.DeliveryCity;
                    SapOrder.DeliveryPostalCode = order.DeliveryPostalCode;
                    SapOrder.DeliveryCountry = order.DeliveryCountry;
                    SapOrder.DeliveryCountryName = order.DeliveryCountryName;
                    SapOrder.VAT = order.VAT;
                    SapOrder.Email = order.Email;
                    SapOrder.PhoneNumber = order.PhoneNumber;
                    SapOrder.Comment = order.Comment;
                    SapOrder.PaymentTypeID = order.PaymentTypeID;
                    SapOrder.PaymentTypeCode = order.PaymentTypeCode;
                    SapOrder.PaymentTypeName = order.PaymentTypeName;
                    // The amount fields are copied as stored. Nothing here recomputes totals from
                    // the suborders or from VATPercentage, so the export carries whatever the data
                    // layer returned.
                    SapOrder.OrderAmount = order.OrderAmount;
                    SapOrder.OrderCurrentAmount = order.OrderCurrentAmount;
                    SapOrder.OrderCurrentAmountWithVAT = order.OrderCurrentAmountWithVAT;
                    SapOrder.CurrencyID = order.CurrencyID;
                    SapOrder.CurrencyCode = order.CurrencyCode;
                    SapOrder.VATPercentage = order.VATPercentage;
                    SapOrder.LanguageCode = order.LanguageCode;
                    SapOrder.UserCompanyName = order.UserCompanyName;
                    SapOrder.InternalNote = order.InternalNote;
                    SapOrder.ePayTxnID = order.ePayTxnID;
                    SapOrder.ePayAmmount = order.ePayAmmount;
                    SapOrder.ePayCurrency = order.ePayCurrency;
                    SapOrder.ePayDate = order.ePayDate;

                    //Add suborders to the order
                    if (order.Suborders != null && order.Suborders.Count > 0)
                    {
                        // The list is allocated only when there is at least one suborder. With
                        // null or zero suborders this method never assigns SapOrder.Suborders, so
                        // it keeps whatever value the model gives it on construction.
                        SapOrder.Suborders = new List<SapSuborder>();
                    }
                    // The ?? fallback makes a null Suborders collection iterate as empty. As a
                    // result, the Add at the end of this loop is only reached when the list above
                    // was created.
                    foreach (Suborder suborder in order.Suborders ?? Enumerable.Empty<Suborder>())
                    {
                        // Create new suborder
                        SapSuborder sapsuborder = new SapSuborder()
                        {
                            SuborderID = suborder.SuborderID,
                            OrderID = suborder.OrderID,
                            SuborderNumber = suborder.SuborderNumber,
                            DeliveryDate = suborder.DeliveryDate,
                            SupplierID = suborder.SupplierID,
                            SupplierName = suborder.SupplierName,
                            SuborderWeight = suborder.SuborderWeight,
                            SuborderAmountWithoutTransportationCost = suborder.SuborderAmountWithoutTransportationCost,
                            SuborderTransportationCost = suborder.SuborderTransportationCost,
                            SuborderTransportationBasicCost = suborder.SuborderTransportationBasicCost,
                            SuborderTransportationHandlingCost = suborder.SuborderTransportationHandlingCost,
                            SuborderAmountWithTransportationCost = suborder.SuborderAmountWithTransportationCost,
                            SuborderAmountWithTransportationCostAndVAT = suborder.SuborderAmountWithTransportationCostAndVAT
                        };

                        //Add order items to the suborder
                        if (suborder.OrderItems != null && suborder.OrderItems.Count > 0)
                        {
                            // This follows the same rule as for suborders: OrderItems is assigned
                            // only when the source suborder has at least one item.
                            sapsuborder.OrderItems = new List<SapOrderItem>();
                        }
                        // Each item is converted fully (states, costs, logos) before it is
                        // appended to its suborder, and each suborder is appended only after all
                        // its items. The export therefore keeps the source's order at every level.
                        foreach (OrderItem orderItem in suborder.OrderItems ?? Enumerable.Empty<OrderItem>())
                        {
                            //create new order item
                            SapOrderItem sapOrderItem = new SapOrderItem()
                            {
                                OrderItemID = orderItem.OrderItemID,
                                OrderItemCreationDate = orderItem.OrderItemCreationDate,
                                OrderItemIdManual = orderItem.OrderItemIdManual,
                                OrderIdManual = orderItem.OrderIdManual,
                                SuborderID = orderItem.SuborderID,
                                SuborderNumber = orderItem.SuborderNumber,
                                SuborderTransportationCost = orderItem.SuborderTransportationCost,
                                ProductPrice = orderItem.ProductPrice,
                                OrderItemAmountWithoutTransportationCost = orderItem.OrderItemAmountWithoutTransportationCost,
                                OrderItemTransportationCost = orderItem.OrderItemTransportationCost,
                                OrderItemAmount = orderItem.OrderItemAmount,
                                OrderItemAmountWithVAT = orderItem.OrderItemAmountWithVAT,
                                SupplierID = orderItem.SupplierID,
                                SupplierName = orderItem.SupplierName,
                                ProductID = orderItem.ProductID,
                                ProductIdManual = orderItem.ProductIdManual,
                                ProductName = orderItem.ProductName,
                                ProductDescription = orderItem.ProductDescription,
                                ProductUnitName = orderItem.ProductUnitName,
                                ProductImageName = orderItem.ProductImageName,
                                ProductImageURL = orderItem.ProductImageURL,
                                ProductMinimumOrder = orderItem.ProductMinimumOrder,
                                ProductMinimumProductionOrder = orderItem.ProductMinimumProductionOrder,
                                PiecesPerUnit = orderItem.PiecesPerUnit,
                                UnitWeight = orderItem.UnitWeight,
                                isSampleOrderItem = orderItem.isSampleOrderItem,
                                isSampleWithoutLogo = orderItem.isSampleWithoutLogo,
                                SampleWithoutLogoPrice = orderItem.SampleWithoutLogoPrice,
                                isSampleWithLogo = orderItem.isSampleWithLogo,
                                OrderedQuantity = orderItem.OrderedQuantity,
                                ProductionLineId = orderItem.ProductionLineID,
                                ProductionLinePriceID = orderItem.ProductionLinePriceID,
                                ProductionDate = orderItem.ProductionDate,
                                DeliveryDate = orderItem.DeliveryDate,
                                ProductionLineOrderedQuantity = orderItem.ProductionLineOrderedQuantity,
                                Comment = orderItem.Comment,
                                ProductColorID = orderItem.ProductColorID,
                                ProductColorName = orderItem.ProductColorName,
                                ProductColorCode = orderItem.ProductColorCode,
                                IsDeleted = orderItem.isDeleted,
                                IsExpressOrder = orderItem.isExpressOrder
                            };
                            //Add item states to the order item
                            if (orderItem.OrderItemStates != null && orderItem.OrderItemStates.Count > 0)
                            {
                                // A state list is created only for items that have states; for
                                // items without any, OrderItemStates is not assigned here.
                                sapOrderItem.OrderItemStates = new List<SapOrderItemState>();
                            }
                            // The loop body creates one SapOrderItemState per source state and
                            // fills its Properties from the source's JSON properties.
                            foreach (OrderItemState itemstate in orderItem.OrderItemStates ?? Enumerable.Empty<OrderItemState>())
                            {
                                // Create new item state
                                SapOrderItemState sapItemState = new SapOrderItemState()
                                {
                                    OrderItemID = itemstate.OrderItemID,
                                    OrderItemStateID = itemstate.OrderItemStateID,
                                    StateName = itemstate.StateName,
                                    StateCode = itemstate.StateCode,
                                    isAutomatic = itemstate.isAutomatic,
                                    Properties = new SapOrderItemStateProperties()
                                };

                                // Each JSON property of the state is checked by name. Only "date"
                                // and "StateOptionCode" are copied, matched case-sensitively, so
                                // "Date" or any other name is ignored and leaves the export field
                                // at its default.
                                foreach (JProperty prop in itemstate.Properties)
                                {
                                    // The date text is read with DateTime.Parse under the server's
                                    // current culture. Text it cannot parse raises
                                    // FormatException, and this method then ends without a result.
                                    if (prop.Name == "date")
                                    {
                                        (sapItemState.Properties as SapOrderItemStateProperties).Date = DateTime.Parse(prop.Value.ToString());
                                    }
                                    // ToString on a JSON string value yields the bare text without
                                    // quotes, which is what lands in StateOptionCode.
                                    if (prop.Name == "StateOptionCode")
                                    {
                                        (sapItemState.Properties as SapOrderItemStateProperties).StateOptionCode = prop.Value.ToString();
                                    }
                                }
                                // The state's timestamps are copied directly and are independent
                                // of the property scan above.
                                sapItemState.StartTime = itemstate.StartTime;
                                sapItemState.UpdateTime = itemstate.UpdateTime;
                                sapItemState.EndTime = itemstate.EndTime;
                                //Add option to each item state
                                if (itemstate.Options != null && itemstate.Options.Count > 0)
                                {
                                    // Options are allocated only when the state has at least one,
                                    // which is the same guard used for every child list.
                                    sapItemState.Options = new List<SapOrderItemStateOption>();
                                }
                                foreach (OrderItemStateOption itemstateoption in itemstate.Options ?? Enumerable.Empty<OrderItemStateOption>())
                                {
                                    //create new option
                                    SapOrderItemStateOption sapItemStateOption = new SapOrderItemStateOption()
                                    {
                                        OrderItemStateID = itemstateoption.OrderItemStateID,
                                        OrderItemStateOptionID = itemstateoption.OrderItemStateOptionID,
                                        StateOptionName = itemstateoption.StateOptionName,
                                        StateOptionCode = itemstateoption.StateOptionCode
                                    };
                                    // This is reached only when Options had entries, so the list
                                    // allocated above exists at this point.
                                    sapItemState.Options.Add(sapItemStateOption);
                                }
                                // The state is appended after its options are collected, so it is
                                // complete when it joins the item's list.
                                sapOrderItem.OrderItemStates.Add(sapItemState);
                            }

                            //Add product additional costs to the order item
                            if (orderItem.ProductAdditionalCosts != null && orderItem.ProductAdditionalCosts.Count > 0)
                            {
                                // Additional costs follow the same rule: the list is created only
                                // when the source has at least one cost.
                                sapOrderItem.ProductAdditionalCosts = new List<SapProductAdditionalCost>();
                            }
                            foreach (OrderItem_ProductAdditionalCost productadditionalcost in orderItem.ProductAdditionalCosts ?? Enumerable.Empty<OrderItem_ProductAdditionalCost>())
                            {
                                //Create new product additional cost
                                SapProductAdditionalCost sapProductAdditionalCost = new SapProductAdditionalCost()
                                {
                                    ProductAdditionalCostID = productadditionalcost.ProductAdditionalCostID,
                                    Price = productadditionalcost.Price,
                                    Name = productadditionalcost.Name,
                                    ProductAdditionalCostTypeID = productadditionalcost.ProductAdditionalCostTypeID,
                                    CostTypeCode = productadditionalcost.CostTypeCode,
                                    CostTypeName = productadditionalcost.CostTypeName,
                                    CurrentOrdPrice = productadditionalcost.CurrentOrdPrice
                                };
                                // Each cost is copied field by field, including CurrentOrdPrice,
                                // with no price recalculation.
                                sapOrderItem.ProductAdditionalCosts.Add(sapProductAdditionalCost);
                            }

                            //Add product governmental costs to the order item
                            if (orderItem.ProductGovernmentalCosts != null && orderItem.ProductGovernmentalCosts.Count > 0)
                            {
                                // Governmental costs get their own list under the same non-empty
                                // rule.
                                sapOrderItem.ProductGovernmentalCosts = new List<SapProductGovernmentalCost>();
                            }
                            // The loop variable keeps the additional-cost name but holds a
                            // governmental cost. ProductAdditionalCostTypeID is copied onto the
                            // governmental export under that same property name.
                            foreach (OrderItem_ProductGovernmentalCost productadditionalcost in orderItem.ProductGovernmentalCosts ?? Enumerable.Empty<OrderItem_ProductGovernmentalCost>())
                            {
                                //Create new product PD cost
                                SapProductGovernmentalCost sapProductGovernmentalCost = new SapProductGovernmentalCost()
                                {
                                    ProductGovernmentalCostID = productadditionalcost.ProductGovernmentalCostID,
                                    Price = productadditionalcost.Price,
                                    Name = productadditionalcost.Name,
                                    ProductAdditionalCostTypeID = productadditionalcost.ProductAdditionalCostTypeID,
                                    CostTypeCode = productadditionalcost.CostTypeCode,
                                    CostTypeName = productadditionalcost.CostTypeName,
                                    CurrentOrdPrice = productadditionalcost.CurrentOrdPrice
                                };
                                sapOrderItem.ProductGovernmentalCosts.Add(sapProductGovernmentalCost);
                            }

                            //Add order logos to order item
                            if (orderItem.OrderLogos != null && orderItem.OrderLogos.Count > 0)
                            {
                                // Logos are collected only for items that have at least one.
                                sapOrderItem.OrderLogos = new List<SapOrderLogo>();
                            }
                            foreach (OrderLogo orderLogo in orderItem.OrderLogos ?? Enumerable.Empty<OrderLogo>())
                            {
                                // create new order logo
                                SapOrderLogo sapOrderLogo = new SapOrderLogo()
                                {
                                    OrderLogoID = orderLogo.OrderLogoID,
                                    NumberOfColors = orderLogo.NumberOfColors,
                                    LogoTypeID = orderLogo.LogoTypeID,
                                    LogoTypeName = orderLogo.LogoTypeName,
                                    PrintPriceDescription = orderLogo.PrintPriceDescription,
                                    LogoPositionID = orderLogo.LogoPositionID,
                                    ProductPrintPrice = orderLogo.ProductPrintPrice,
                                    ScreenChargesCost = orderLogo.ScreenChargesCost,
                                    SetupCost = orderLogo.SetupCost,
                                    HandlingCost = orderLogo.HandlingCost,
                                    HandlingCostTypeID = orderLogo.HandlingCostTypeID,
                                    HandlingCostTypeCode = orderLogo.HandlingCostTypeCode,
                                    HandlingCostTypeName = orderLogo.HandlingCostTypeName,
                                    TotalHandlingCost = orderLogo.TotalHandlingCost,
                                    ToolCost = orderLogo.ToolCost
                                };
                                // Cost fields such as setup, handling and tool cost are copied as
                                // stored, with no totals derived here.
                                sapOrderItem.OrderLogos.Add(sapOrderLogo);
                            }
                            // The item is added to its suborder only after all four of its child
                            // collections are built.
                            sapsuborder.OrderItems.Add(sapOrderItem);
                        }
                        // The suborder is appended once all of its items are converted.
                        SapOrder.Suborders.Add(sapsuborder);
                    }
                }
                else // order not found by id
                {
                    // Throwing HttpResponseException makes Web API send the attached 404 response
                    // and skips the return below.
                    throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Order not found."));
                }
            }
            else
            {
                // The same message is used as for an unknown id, so a caller cannot tell an id of
                // 0 from a missing order.
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Order not found."));
            }
            return SapOrder;
        }
    }
}
