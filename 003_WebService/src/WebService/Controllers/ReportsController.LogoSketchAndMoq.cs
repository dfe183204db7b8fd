/*
 * Three private predicates look up an order item's state list for a given state code and return
 * false when the list is null or holds no match. The logo-sketch check also requires that state's
 * option code to be one of two accepted values. The two minimum-quantity overloads only test that
 * the state is present, one for stored order items and one for production-line export details.
 */
using Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;

namespace WebService.Controllers
{
    public partial class ReportsController : ApiController
    {
        private bool isOrderItemLogoSketchApproved(ProductionLineExportOrderItemDetails oi)
        {
            if (oi.OrderItemStates != null)
            {
                var os = oi.OrderItemStates.Where(x => x.StateCode.ToLower() == "logo_sketch_approved").FirstOrDefault();

                if (os != null && os.Properties != null)
                {
                    // check the status
                    var stateOptionsCode = os.Properties.StateOptionCode;

                    // Both sides are lowercased, so "Completed" counts. A missing Properties or
                    // option code leaves the result false.
                    if (stateOptionsCode != null && (stateOptionsCode.ToString().ToLower() == "enable_logo_sample" || stateOptionsCode.ToString().ToLower() == "completed"))
                    {
                        return true;
                    }
                }
            }


            return false;
        }

        private bool isMoQReached(OrderItem oi)
        {
            if (oi.OrderItemStates != null)
            {
                // Only the presence of this state counts. Its properties are never examined.
                var os = oi.OrderItemStates.Where(x => x.StateCode.ToLower() == "minimum_quantity_reached").FirstOrDefault();

                if (os != null)
                {
                    return true;
                }
            }


            return false;
        }

        private bool isMoQReached(ProductionLineExportOrderItemDetails oi)
        {
            if (oi.OrderItemStates != null)
            {
                var os = oi.OrderItemStates.Where(x => x.StateCode.ToLower() == "minimum_quantity_reached").FirstOrDefault();

                if (os != null)
                {
                    return true;
                }
            }


            return false;
        }



    }
}
