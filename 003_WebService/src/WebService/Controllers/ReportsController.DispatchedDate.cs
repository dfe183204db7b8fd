/*
 * Finds the date on which an order item was dispatched by reading its state history, as a private
 * helper of the reports controller. The lookup is a chain of null checks that falls through to
 * null at any missing step, so callers get either a date or null and never an exception from the
 * conversion.
 */
using Models;
using Models.Helper;
using System;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Web.Http.Controllers;
using log4net;
using DataLayer;

namespace WebService.Controllers
{
    public partial class ReportsController : ApiController
    {
        #region

        /// <summary>
        /// Returns a date only when the first state coded "dispatched" (any letter case) also
        /// carries an option code of "dispatched".
        /// </summary>
        private DateTime? orderItemDispatchedDate(OrderItem oi)
        {
            DateTime? t = null;
            if (oi.OrderItemStates != null)
            {
                var dispatchedState = oi.OrderItemStates.Where(x => x.StateCode.ToLower() == "dispatched").FirstOrDefault();
                if (dispatchedState != null)
                {
                    if (dispatchedState.Properties != null)
                    {
                        var stateProperties = dispatchedState.Properties;
                        var codeProperty = stateProperties.StateOptionCode;
                        if (codeProperty != null)
                        {
                            if (codeProperty.ToString().ToLower() == "dispatched")
                            {
                                try
                                {
                                    // Any failure to convert the stored value is swallowed by the
                                    // empty catch, leaving the result null.
                                    t = Convert.ToDateTime(stateProperties.date);
                                }
                                catch
                                {

                                }
                            }
                        }
                    }
                }
            }
            return t;
        }
        #endregion
    }

}
