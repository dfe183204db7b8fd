/*
 * Decides whether an order item counts as delivered: it needs a state coded "delivered" whose
 * properties carry a StateOptionCode of "delivered", both compared case-insensitively. Both
 * overloads repeat these checks, so a rule change belongs in each.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Http;

using Models;
using DataLayer;
using System.Net.Http;
using System.Web.Http.Description;
using System.Net.Mail;
using System.Data;

namespace WebService.Controllers
{
    public partial class ReportsController : ApiController
    {

        /// <summary>
        /// Returns false when states are null, no state matches, or the option code is absent; true
        /// needs both levels to match.
        /// </summary>
        private bool isOrderItemDelivered(OrderItem oi)
        {
            if (oi.OrderItemStates != null)
            {
                // Only the first matching state is examined, so a later duplicate with a delivered
                // option is ignored.
                var orderItemState = oi.OrderItemStates.Where(x => x.StateCode.ToLower() == "delivered").FirstOrDefault();

                if (orderItemState != null)
                {
                    if (orderItemState.Properties != null && ((dynamic)orderItemState.Properties).StateOptionCode != null)
                    {

                        var stateCodeValue = ((dynamic)orderItemState.Properties).StateOptionCode;
                        // ToString lets a non-string option value still compare, so "DELIVERED"
                        // matches.
                        if (stateCodeValue != null && stateCodeValue.ToString().ToLower() == "delivered")
                        {
                            return true;
                        }


                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same rule, applied to production line export item details.
        /// </summary>
        private bool isOrderItemDelivered(ProductionLineExportOrderItemDetails oi)
        {
            if (oi.OrderItemStates != null)
            {
                var orderItemState = oi.OrderItemStates.Where(x => x.StateCode.ToLower() == "delivered").FirstOrDefault();

                if (orderItemState != null)
                {
                    if (orderItemState.Properties != null && ((dynamic)orderItemState.Properties).StateOptionCode != null)
                    {

                        var stateCodeValue = ((dynamic)orderItemState.Properties).StateOptionCode;
                        if (stateCodeValue != null && stateCodeValue.ToString().ToLower() == "delivered")
                        {
                            return true;
                        }


                    }
                }
            }
            return false;
        }
    }
}
