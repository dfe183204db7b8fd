/*
 * Decides whether an order item was dispatched within an optional date window, using the date
 * stored on its dispatched state.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Net.Http.Headers;
using System.Data;
using DataLayer;
using Models;
using Newtonsoft.Json;
using log4net;
using log4net.Config;
using System.Web;
using System.Web.Security;
using evohtmltopdf;

namespace WebService.Controllers
{
    public partial class ReportsController : ApiController
    {
        private bool isOrderItemDispatchedOnDate(OrderItem oi, DateTime? ddFrom, DateTime? ddTo)

        {
            if (oi.OrderItemStates != null)
            {
                // Only the first state whose code matches "dispatched" case-insensitively is
                // checked; later ones are ignored.
                var det = oi.OrderItemStates.Where(x => x.StateCode.ToLower() == "dispatched").FirstOrDefault();
                if (det != null)
                {
                    if (det.Properties != null)
                    {
                        var props = det.Properties;
                        // The option code must also read "dispatched" and a date must be present,
                        // or the item does not count.
                        if (props.StateOptionCode != null && props.StateOptionCode.ToString().ToLower() == "dispatched" && props.date != null)
                        {
                            DateTime date = Convert.ToDateTime(props.date);
                            // Both bounds are inclusive and a null bound leaves that side open;
                            // time of day is compared, so a ddTo at midnight excludes dispatches
                            // later that day.
                            if ((ddFrom == null || date >= (DateTime)ddFrom) && (ddTo == null || date <= (DateTime)ddTo))
                            {

                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }
    }
}
