/*
 * Serves production line details over a Web API GET and marks each line with whether it is ready
 * to dispatch. The GET action reads the language from route data and its filters from the query
 * string. It loads the lines through ProductionLinesOverview, then runs
 * CheckProductionLineToDispatch on each one. That check loads the line's orders and copies
 * per-item dispatch, delivery, delivery note and branding flags onto the line's Orders entries. It
 * also folds the approval states of branded items into one ready flag, using three private state
 * helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using DataLayer;
using log4net;
using Models;
using Newtonsoft.Json;
using WebService.Utils;

namespace WebService.Controllers {
    public class ProductionLinesDetailsController : ApiController {
        // GET api/<controller>
        public List<ProductionLineDetails> GetProductionLinesDetails(int id) {
            // The language comes from the route values, not the query string; a value that is not
            // a string becomes null here.
            string language_id = RequestContext.RouteData.Values["language_id"] as string;
            List<ProductionLineDetails> plds = new List<ProductionLineDetails>();
            int? customerID = null;
            // An absent or non-numeric customerID leaves the filter null, so "abc" and a missing
            // key are treated alike.
            if(System.Web.HttpContext.Current.Request.QueryString["customerID"] != null && Int32.TryParse(System.Web.HttpContext.Current.Request.QueryString["customerID"].ToString(), out int ud)) {
                customerID = (int?)ud;
            }
            // Only a value equal to "true" ignoring case turns this on; "1", "yes" or an absent
            // key all give false.
            bool finishedPLs = (System.Web.HttpContext.Current.Request.QueryString["finishedPLs"] == null) ? false :
                (System.Web.HttpContext.Current.Request.QueryString["finishedPLs"].ToString().ToLower() == "true");
            int? LoggedInCustomerID = QueryStringHelper.GetInt(System.Web.HttpContext.Current, "LoggedInCustomerID");
            plds = new ProductionLinesOverview().getProductionLinesDetails(language_id, id, customerID, finishedPLs, LoggedInCustomerID);
            // An empty result skips the dispatch check, so no orders are loaded for zero lines.
            if(plds.Count == 0) {
                var refurn = new List<ProductionLineDetails>();
                return refurn;
            } else {
                // Each line is checked on its own, which loads that line's orders once per line.
                foreach(var pld in plds) {
                    pld.isReadyToDispatch = CheckProductionLineToDispatch(pld);
                }
                return plds;
            }
        }

        /// <summary>
        /// Starts from true, and any blocking item or state below sets it to false. The loops never
        /// exit early, so every matching entry in pld.Orders still gets its flags updated after the
        /// answer is known.
        /// </summary>
        public bool CheckProductionLineToDispatch(ProductionLineDetails pld) {
            bool retorn = true;
            //process to see if the production line is valid to dispatch
            var orders = new Orders().getOrders("en", 10000, 1, null, null, null, null, null, null, null, false, false, false, true, null, false, false, null, null, null, null, null, false, null, pld.ProductionLineID, false, null, null, false, false, false, false, null, false, false, false, null, null, null, null, null, null, null, null, null, null, true);
            if(orders.Count > 0) {
                foreach(var order in orders) {
                    // This runs on each order before its items and suborders are read, and the
                    // DeliveryNoteQuantity copied below is read only after it.
                    new OrdersController().AddOrderDeliveredAndDispatchedQuantities(order);
                    // Any order with items attached directly, not through a suborder, makes the
                    // whole line not ready. Its matching entries are reset to not dispatched, not
                    // delivered and no delivery note.
                    if(order.OrderItems.Count > 0) {
                        foreach(var orderitem in order.OrderItems) {
                            var oi = pld.Orders.FirstOrDefault(x => x.OrderItemID == orderitem.OrderItemID);
                            if(oi != null) {
                                oi.isDispatched = false;
                                oi.isDelivered = false;
                                oi.isDeliveryNoteGenerated = false;
                                oi.hasBrandingOption = orderitem.OrderLogos != null && orderitem.OrderLogos.Count > 0;
                            }
                        }
                        retorn = false;
                    }
                    foreach(var suborder in order.Suborders) {
                        foreach(var orderitem in suborder.OrderItems) {
                            bool isDispatched = IsOrderItemDispatched(orderitem);
                            var oi = pld.Orders.FirstOrDefault(x => x.OrderItemID == orderitem.OrderItemID);
                            if(oi != null) {
                                // An entry already set to false stays false, so one undispatched
                                // item with the same OrderItemID is enough to keep the entry
                                // undispatched.
                                if(oi.isDispatched == null || oi.isDispatched == true)
                                    oi.isDispatched = isDispatched;
                                oi.isDelivered = IsOrderItemDelivered(orderitem);
                                oi.isDeliveryNoteGenerated = IsOrderItemDeliveryNoteGenerated(orderitem);
                                oi.DeliveryNoteQuantity = orderitem.DeliveryNoteQuantity;
                                oi.hasBrandingOption = orderitem.OrderLogos != null && orderitem.OrderLogos.Count > 0;
                            }
                            // Approval states block only items that are not yet dispatched, not
                            // internal stock and that carry at least one logo. Dispatched or plain
                            // items never change the result.
                            if(isDispatched == false) {
                                if(orderitem.isInternalStockProduct == false) {
                                    foreach(var state in orderitem.OrderItemStates) {
                                        if(orderitem.OrderLogos != null && orderitem.OrderLogos.Count > 0) {
                                            // A MINIMUM_QUANTITY_REACHED state blocks unless its
                                            // option has the same code.
                                            if(state.StateCode == "MINIMUM_QUANTITY_REACHED") {
                                                if(state.Properties.StateOptionCode == "MINIMUM_QUANTITY_REACHED") {
                                                    //do nothing if its minimum quantity approved
                                                } else {
                                                    retorn = false;
                                                }
                                            }
                                            // For LOGO_SKETCH_APPROVED, COMPLETED passes and any
                                            // other option blocks, except ENABLE_LOGO_SAMPLE. That
                                            // option instead requires every LOGO_SAMPLE_APPROVED
                                            // state to be COMPLETED. For example, sketch
                                            // ENABLE_LOGO_SAMPLE plus sample PENDING gives false,
                                            // while having no sample state at all gives true.
                                            if(state.StateCode == "LOGO_SKETCH_APPROVED") {
                                                if(state.Properties.StateOptionCode == "COMPLETED") {
                                                    //do nothing here
                                                } else if(state.Properties.StateOptionCode == "ENABLE_LOGO_SAMPLE") {
                                                    foreach(var state1 in orderitem.OrderItemStates) {
                                                        if(state1.StateCode == "LOGO_SAMPLE_APPROVED") {
                                                            if(state1.Properties.StateOptionCode == "COMPLETED") {
                                                            } else {
                                                                retorn = false;
                                                            }
                                                        }
                                                    }
                                                } else {
                                                    retorn = false;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return retorn;
        }

        private bool IsOrderItemDispatched(OrderItem oi) {
            if(oi.OrderItemStates != null) {
                // The state code and option are compared ignoring case, and only the first
                // "dispatched" state is checked. A later duplicate with a matching option is
                // ignored.
                var dispatched = oi.OrderItemStates.Where(x => x.StateCode.ToLower() == "dispatched").FirstOrDefault();
                if(dispatched != null) {
                    if(dispatched.Properties != null) {
                        if(dispatched.Properties.StateOptionCode != null && dispatched.Properties.StateOptionCode.ToString().ToLower() == "dispatched") {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Works the same way as the dispatched check, but with the code and option "delivered".
        /// </summary>
        private bool IsOrderItemDelivered(OrderItem oi) {
            if(oi.OrderItemStates != null) {
                var delivered = oi.OrderItemStates.Where(x => x.StateCode.ToLower() == "delivered").FirstOrDefault();
                if(delivered != null) {
                    if(delivered.Properties != null) {
                        if(delivered.Properties.StateOptionCode != null && delivered.Properties.StateOptionCode.ToString().ToLower() == "delivered") {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private bool IsOrderItemDeliveryNoteGenerated(OrderItem oi) {
            if(oi.OrderItemStates != null) {
                // Unlike the two checks above, any state with this code counts, whatever its
                // option is or whether it has properties.
                var generated = oi.OrderItemStates.Where(x => x.StateCode.ToLower() == "delivery_note_generated").FirstOrDefault();
                if(generated != null) {
                    return true;
                }
            }
            return false;
        }
    }
}
