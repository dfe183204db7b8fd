/*
 * Scans a suborder's items and their states for a user payment made by credit card or PayPal,
 * returning false on the first match and true otherwise.
 */
using DataLayer;
using Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Deployment.Internal;
using System.Dynamic;
using System.IO.Compression;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.Results;
using Formatting = Newtonsoft.Json.Formatting;

namespace WebService.Controllers
{
    public partial class OrdersController : BaseController<Models.Order>
    {
         
        /// <summary>
        /// A suborder with no items, or with no matching state, yields true.
        /// </summary>
        private bool ChkHandlingCost(Suborder subOrder)
        {
            bool flag = true;
            foreach (OrderItem it in subOrder.OrderItems)
            {
                foreach (var state in it.OrderItemStates)
                {
                  
                    if (state.StateCode == "USER_PAID")
                    {
                        dynamic obj = state.Properties;
                        // Upper-casing ignores the case of the option code, so "pay_by_paypal"
                        // also matches; the USER_PAID check itself is case-sensitive.
                        if (obj.StateOptionCode.ToString().ToUpper() == "PAY_BY_CREDIT_CARD" || obj.StateOptionCode.ToString().ToUpper() == "PAY_BY_PAYPAL")
                        {
                            return false;
                        }
                    }


                }

            }

            // Reached only when no item has a matching paid state.
            return flag;

        }
    }
}
