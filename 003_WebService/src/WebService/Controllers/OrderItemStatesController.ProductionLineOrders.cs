/*
 * Builds a dispatch-readiness report for the orders of one production line. It fetches orders
 * through DataLayer.Orders.getOrders using a fixed set of filter values. It then copies each
 * order, suborder and order item into DispatchOrder, DispatchSubOrder and DispatchOrderItems
 * objects. For each item, checkItemDispatched first decides whether it has already been
 * dispatched. If not, production states and logo sketch/sample state options can downgrade the
 * item from ready to not ready, and Comment keeps the last reason written.
 */
using Models;
using System;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Collections.Generic;
using Newtonsoft.Json;
using DataLayer;
using System.Web;
using System.Web.Configuration;

namespace WebService.Controllers
{
    public partial class OrderItemStatesController : ApiController
    {

        /// <summary>
        /// GET endpoint whose productionLineId route segment supplies productionLineID. The route's
        /// language_id is not bound to any parameter, and the language code passed to getOrders is
        /// always "en".
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/getProductionLineOrders/{productionLineId}")]
        public List<DispatchOrder> getProductionLineOrders(int productionLineID)
        {
            List<DispatchOrder> dispatchOrders = new List<DispatchOrder>();
            DataLayer.Orders o = new DataLayer.Orders();
            string language_code = "en";
            // These two values are passed unchanged to getOrders on every call, so no caller input
            // affects them.
            int _order_id = 10000;
            int _order_id_manual = 1;
            int? min_Range = null;
            int? max_Range = null;
            int? product_part_number = null;
            int? production_line_id = null;
            int? printing_press_id = null;
            string product_name_search_text = null;
            DateTime? order_Date_Range_Min = null;
            bool current_orders = false;
            bool closed_orders = false;
            bool suspended_orders = false;
            // Of all the boolean filters below, this is the only one set to true, so the query
            // asks for non-suspended orders and leaves the other flags off.
            bool not_suspended_orders = true;
            string supplier_name = null;
            bool approved_by_client = false;
            bool approved_for_production = false;
            string order_file_container_name = null;
            string order_file_name = null;
            string sku_search_text = null;
            DateTime? order_Date_Range_Max = null;
            int? client_id = null;
            bool showWarnings = false;
            List<OrderItemStatesSearchCriteria> orderItemStatesSearchCriteria = null;
            // The production line id is passed as the factory filter, while production_line_id
            // stays null; a change to the line filter belongs here.
            int? factoryID = productionLineID;
            bool getHoldOrders = false;
            DateTime? orderDispatchMinDate = null;
            DateTime? orderDispatchMaxDate = null;
            bool AllStates = false;
            bool ProductionStarted = false;
            bool ProductionCompleted = false;
            bool LogoSketchApproved = false;
            string orderItemIds = null;
            bool LogoSamplePendingApproval = false;
            bool LogoSampleApproved = false;
            bool PendingDispatch = false;
            int? product_category_id = null;
            int? chainID = null;
            int? factoryLocationID = null;
            int? productFactoryTypeID = null;
            string region = null;
            string countries = null;
            string city = null;
            int? clientAKAid = null;
            string orderItemStateIDs = null;
            string _order_itemState_Code = null;
            bool showAllOrdersSuspendedOrderItems = false;
            // Arguments are positional, so this list must stay in exactly the order of the
            // getOrders parameters; swapping two same-typed values (for example two bools) would
            // still compile but filter differently.
            var _orders = o.getOrders
                (language_code
                , _order_id
                , _order_id_manual
                , min_Range
                , max_Range
                , product_part_number
                , production_line_id
                , printing_press_id
                , product_name_search_text
                , order_Date_Range_Min
                , current_orders
                , closed_orders
                , suspended_orders
                , not_suspended_orders
                , supplier_name
                , approved_by_client
                , approved_for_production
                , order_file_container_name
                , order_file_name
                , sku_search_text
                , order_Date_Range_Max
                , client_id
                , showWarnings
                , orderItemStatesSearchCriteria
                , factoryID
                , getHoldOrders
                , orderDispatchMinDate
                , orderDispatchMaxDate
                , AllStates
                , ProductionStarted
                , ProductionCompleted
                , LogoSketchApproved
                , orderItemIds
                , LogoSamplePendingApproval
                , LogoSampleApproved
                , PendingDispatch
                , product_category_id
                , chainID
                , factoryLocationID
                , productFactoryTypeID
                , region
                , countries
                , city
                , clientAKAid
                , orderItemStateIDs
                , _order_itemState_Code
                , showAllOrdersSuspendedOrderItems
                );

            // When no orders match, the loop is skipped and an empty list (not null) is returned.
            if(_orders.Count > 0)
            {
                foreach(var order in _orders)
                {
                    DispatchOrder _dispatchOrder = new DispatchOrder();
                    // OrderID is nullable and .Value throws if it is empty, so every returned
                    // order must carry an id; the same applies to OrderItemID below.
                    _dispatchOrder.OrderId = order.OrderID.Value;
                    _dispatchOrder.OrderIdManual = order.OrderIdManual;


                    // sub orders
                    List<DispatchSubOrder> _dispatchSubOrders1 = new List<DispatchSubOrder>();

                    foreach (var suborder in order.Suborders)
                    {
                        DispatchSubOrder _dispatchSubOrder = new DispatchSubOrder();
                        _dispatchSubOrder.SubOrderId = suborder.SuborderID;
                        _dispatchSubOrder.SubOrderNumber = suborder.SuborderNumber;


                        // order items
                        List<DispatchOrderItems> _dispatchOrderItems = new List<DispatchOrderItems>();

                        foreach (var item in suborder.OrderItems)
                        {

                            // Each item starts as not dispatched and ready; every later check can
                            // only set isReadyToDispatch to "No", never back to "Yes".
                            DispatchOrderItems _ditem = new DispatchOrderItems();
                            _ditem.OrderItemId = item.OrderItemID.Value;
                            _ditem.ProductName = item.ProductName;
                            _ditem.ProductNumber = item.ProductIdManual;
                            _ditem.isDispatched = "No";
                            _ditem.isReadyToDispatch = "Yes";

                            // check if item already dispatched

                            bool _ok = checkItemDispatched(item);


                            // _ok is true when the item is already dispatched; in that case the
                            // production and logo checks are skipped and the else branch marks it.
                            if (!_ok)
                            {

                                // check production state
                                bool _productionStarted = item.OrderItemStates.FirstOrDefault(x=>x.StateCode== "PRODUCTION_STARTED") != null;
                                bool _productionCompleted = item.OrderItemStates.FirstOrDefault(x => x.StateCode == "PRODUCTION_COMPLETED") != null;

                                // Internal stock products skip the production checks entirely and
                                // can only be held back by the logo checks below.
                                if (item.isInternalStockProduct)
                                {
                                }
                               else
                                {
                                    // Proudction not completed
                                    if (!_productionCompleted)
                                    {
                                        _ditem.isReadyToDispatch = "No";
                                        _ditem.Comment = "Production Not Completed";
                                    }
                                    // This check runs after the completed check, so an item with
                                    // neither state ends with Comment "Production Not Started",
                                    // overwriting "Production Not Completed".
                                    if (!_productionStarted)
                                    {
                                        _ditem.isReadyToDispatch = "No";
                                        _ditem.Comment = "Production Not Started";
                                    }
                                }
                              

                                // Logo Sketch and Sample
                                foreach (var state in item.OrderItemStates)
                                {
                                    // Logo checks apply only to items that have at least one order
                                    // logo. They run after the production checks, so a logo reason
                                    // overwrites a production reason. Example: production not
                                    // completed plus a sketch option of "PENDING" ends with
                                    // Comment "Logo Sketch Not Approved".
                                    if(item.OrderLogos != null && item.OrderLogos.Count > 0)
                                    {
                                        if (state.StateCode == "LOGO_SKETCH_APPROVED")
                                        {
                                            // A LOGO_SKETCH_APPROVED state whose option is
                                            // "COMPLETED" passes. Any other option blocks
                                            // dispatch, unless it is ENABLE_LOGO_SAMPLE, which
                                            // defers the decision to the sample state.
                                            if (state.Properties.StateOptionCode != "COMPLETED")
                                            {
                                                if (state.Properties.StateOptionCode == "ENABLE_LOGO_SAMPLE")
                                                {
                                                    // Rescans all states of the same item for the sample
                                                    // state. If no LOGO_SAMPLE_APPROVED state exists,
                                                    // nothing is changed and the item stays ready as far
                                                    // as logos are concerned.
                                                    foreach (var stateLogoSample in item.OrderItemStates)
                                                    {

                                                        if (stateLogoSample.StateCode == "LOGO_SAMPLE_APPROVED")
                                                        {
                                                            if (stateLogoSample.Properties.StateOptionCode != "COMPLETED")
                                                            {
                                                                _ditem.isReadyToDispatch = "No";
                                                                _ditem.Comment = "Logo Sample Not Approved";

                                                            }


                                                        }
                                                    }


                                                }
                                                else
                                                {
                                                    _ditem.isReadyToDispatch = "No";
                                                    _ditem.Comment = "Logo Sketch Not Approved";

                                                }

                                            }


                                        }
                                    } // END IF

                                }
                            }else
                            {
                                // Already dispatched items are reported as dispatched and not
                                // ready, so they cannot be dispatched again.
                                _ditem.isDispatched = "Yes";
                                _ditem.isReadyToDispatch = "No";
                                _ditem.Comment = "Already Dispatched";

                            }
                            // Every item is added whatever its outcome, so the report lists all
                            // items of each suborder, not only ready ones.
                            _dispatchOrderItems.Add(_ditem);

                           
                        }

                        // Items are attached to their suborder, and suborders to their order,
                        // preserving the nesting returned by getOrders.
                        _dispatchSubOrder.OrderItems = _dispatchOrderItems;

                        _dispatchSubOrders1.Add(_dispatchSubOrder);
                    }

                    _dispatchOrder.SubOrders = _dispatchSubOrders1;

                    dispatchOrders.Add(_dispatchOrder);



                }

             

            }
            // Orders appear in the order getOrders returned them.
            return dispatchOrders;

        }

 
        /// <summary>
        /// Returns true if any state of the item has both StateCode and StateOptionCode equal to
        /// "DISPATCHED". A DISPATCHED state with a different option does not count. The loop does
        /// not stop early, but the result is the same because the flag is only ever set to true.
        /// </summary>
        private bool checkItemDispatched(OrderItem oi)
        {
            bool _dispatched = false;

            foreach (var state in oi.OrderItemStates)
            {
                if (state.StateCode == "DISPATCHED" )
                {
                    if(state.Properties.StateOptionCode == "DISPATCHED")
                    {
                        _dispatched = true;

                    }

                }

            }

            return _dispatched;

        }

    }
}
