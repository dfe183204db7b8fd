/*
 * Reports whether an order item's logo sketch step counts as approved, by finding its
 * logo_sketch_approved state and accepting it only when that state's option code is
 * enable_logo_sample or completed.
 */
using DataLayer;
using Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Dynamic;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;

namespace WebService.Controllers
{
    public partial class ReportsController : ApiController
    {
        private bool isOrderItemLogoSketchApproved(OrderItem oi)
        {

            if (oi.OrderItemStates != null)
            {
                // Only the first matching state is checked, and lower-casing makes the code match
                // in any letter case.
                var logoState = oi.OrderItemStates.Where(x => x.StateCode.ToLower() == "logo_sketch_approved").FirstOrDefault();
                if (logoState != null && logoState.Properties != null)
                {
                    var stateOptionCode = logoState.Properties.StateOptionCode;
                    // The option code is compared as lower-cased text, so "Completed" also passes.
                    if (stateOptionCode != null && (stateOptionCode.ToString().ToLower() == "enable_logo_sample" || stateOptionCode.ToString().ToLower() == "completed"))
                    {
                        return true;
                    }
                }
            }
            // No states, no matching state, no properties or any other option code all count as
            // not approved.
            return false;
        }
    }
}
