/*
 * Decides whether an order item counts as paid: it takes the item's first state whose code is
 * "user_paid", ignoring case, and accepts it only when that state's option code names one of three
 * payment methods.
 */
using System;
using System.Dynamic;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;

using WebService.Utils;
using Models;
using DataLayer;
using System.Web.Http.Filters;
using System.Net.Http.Formatting;
using System.Linq.Expressions;

namespace WebService.Controllers
{
    public partial class ReportsController : ApiController
    {
        private bool isOrderItemPaid(Models.OrderItem oi)
        {
            if (oi.OrderItemStates != null)
            {
                // Only the first matching state is examined, so a later "user_paid" state with
                // another option never affects the result.
                var itemState = oi.OrderItemStates.Where(x => x.StateCode.ToLower() == "user_paid").FirstOrDefault();
                if (itemState != null)
                {
                    if (itemState.Properties != null)
                    {
                        // The option code is compared through ToString and lowercased, so
                        // "PAY_BY_PAYPAL" matches "pay_by_paypal" and returns true.
                        if (itemState.Properties.StateOptionCode != null &&
                            (itemState.Properties.StateOptionCode.ToString().ToLower() == "pay_by_invoice" ||
                            itemState.Properties.StateOptionCode.ToString().ToLower() == "pay_by_credit_card" ||
                            itemState.Properties.StateOptionCode.ToString().ToLower() == "pay_by_paypal")) return true;
                    }
                }
            }
            // Missing states, no "user_paid" state, missing properties or any other option code
            // all fall through to false.
            return false;
        }
    }
}
