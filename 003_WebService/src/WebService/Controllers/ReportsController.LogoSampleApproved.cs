/*
 * Reports whether an export order item's logo sample approval state is marked completed, and
 * treats any missing state data as not approved.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Models;


namespace WebService.Controllers
{
    public partial class ReportsController : ApiController
    {
        private bool isOrderItemLogoSampleApproved(ProductionLineExportOrderItemDetails oi)
        {
            if (oi.OrderItemStates != null)
            {
                // The codes are compared after lowercasing, so case doesn't matter; only the first
                // matching state is checked, so a later completed duplicate is ignored.
                var state = oi.OrderItemStates.Where(x => x.StateCode.ToLower() == "logo_sample_approved").FirstOrDefault();
                if (state != null)
                {
                    if (state.Properties != null && state.Properties.StateOptionCode != null && state.Properties.StateOptionCode.ToString().ToLower() == "completed")
                        return true;
                }
            }
            return false;
        }
    }
}
