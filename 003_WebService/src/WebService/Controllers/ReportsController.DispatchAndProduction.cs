/*
 * Checks an order item's state list for the dispatched, production-completed and
 * production-started stages. Each check has two overloads with identical logic, one for OrderItem
 * and one for ProductionLineExportOrderItemDetails. State codes are lowercased before comparing,
 * so they match regardless of case. A null state list always yields false.
 */
namespace WebService.Controllers
{
    using Models;
    using System;
    using System.Linq;
    using System.Net.Http;
    using System.Web.Http;

    public partial class ReportsController : ApiController
    {
        /// <summary>
        /// Returns true only when a state coded "dispatched" exists and its option code, converted
        /// to text, also reads "dispatched"; a dispatched state with no properties or another
        /// option yields false.
        /// </summary>
        private bool isOrderItemDispatched(OrderItem oi)
        {
            // A missing state list counts as not dispatched rather than raising an error.
            if (oi.OrderItemStates != null)
            {
                // Only the first matching state is examined, so a later "dispatched" state
                // carrying the right option is never consulted.
                var dispatchedState = oi.OrderItemStates.Where(x => x.StateCode.ToLower() == "dispatched").FirstOrDefault();
                if (dispatchedState != null)
                {
                    if (dispatchedState.Properties != null && dispatchedState.Properties.StateOptionCode != null && dispatchedState.Properties.StateOptionCode.ToString().ToLower() == "dispatched")
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same rule as the OrderItem overload, applied to export detail rows.
        /// </summary>
        private bool isOrderItemDispatched(ProductionLineExportOrderItemDetails oi)
        {
            if (oi.OrderItemStates != null)
            {
                var dispatchedState = oi.OrderItemStates.Where(x => x.StateCode.ToLower() == "dispatched").FirstOrDefault();
                if (dispatchedState != null)
                {
                    if (dispatchedState.Properties != null && dispatchedState.Properties.StateOptionCode != null && dispatchedState.Properties.StateOptionCode.ToString().ToLower() == "dispatched")
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Presence alone decides: any state coded "production_completed" makes this true, whatever
        /// its properties hold.
        /// </summary>
        private bool isProductionCompleted(OrderItem oi)
        {
            if (oi.OrderItemStates != null)
            {
                var productionCompleted = oi.OrderItemStates.Where(x => x.StateCode.ToLower() == "production_completed").FirstOrDefault();
                if (productionCompleted != null)
                {
                    return true;
                }
            }
            return false;
        }

        private bool isProductionCompleted(ProductionLineExportOrderItemDetails oi)
        {
            if (oi.OrderItemStates != null)
            {
                var productionCompleted = oi.OrderItemStates.Where(x => x.StateCode.ToLower() == "production_completed").FirstOrDefault();
                if (productionCompleted != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// One "production_started" state is enough; whether production has also completed is not
        /// checked.
        /// </summary>
        private bool isProductionStarted(OrderItem oi)
        {
            if (oi.OrderItemStates != null)
            {
                var productionStarted = oi.OrderItemStates.Where(x => x.StateCode.ToLower() == "production_started").FirstOrDefault();
                if (productionStarted != null)
                {
                    return true;
                }
            }
            return false;
        }

        private bool isProductionStarted(ProductionLineExportOrderItemDetails oi)
        {
            if (oi.OrderItemStates != null)
            {
                var productionStarted = oi.OrderItemStates.Where(x => x.StateCode.ToLower() == "production_started").FirstOrDefault();
                if (productionStarted != null)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
