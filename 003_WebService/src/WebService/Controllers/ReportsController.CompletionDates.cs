/*
 * Derives two completion dates for an order item from its recorded states: when it was delivered
 * and when its production was completed. Each helper takes the first state whose code matches
 * case-insensitively and reads a date from that state's dynamically typed properties. Each returns
 * null when the state, its properties or a convertible date is missing.
 */
using DataLayer;
using Models;
using System;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using ExcelDataReader;
using WebService.Filters;
using System.Security.Cryptography;
using System.Web;
using Newtonsoft.Json;
using evohtmltopdf;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;

namespace WebService.Controllers
{
    public partial class ReportsController : ApiController
    {
        private DateTime? orderItemDeliveredDate(OrderItem oi)
        {
            if(oi.OrderItemStates != null)
            {
                // Only the first matching state counts, so any later state with the same code is
                // ignored.
                var state = oi.OrderItemStates.Where(x => x.StateCode.ToLower() == "delivered").FirstOrDefault();
                if(state != null)
                {
                    if(state.Properties != null)
                    {
                        dynamic o = state.Properties;

                        if (o.StateOptionCode != null)
                        {
                            // A delivered state also needs its option code to read "delivered", in
                            // any letter case, or no date is returned.
                            if (o.StateOptionCode.ToString().ToLower() == "delivered")
                            {
                                try
                                {
                                    // Any conversion failure, such as text that cannot be read as
                                    // a date, is caught and returned as null.
                                    return Convert.ToDateTime(o.date);
                                }
                                catch
                                {
                                    return null;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        private DateTime? orderItemProductionCompletedDate(OrderItem oi)
        {
            if (oi.OrderItemStates != null)
            {
                var state = oi.OrderItemStates.Where(x => x.StateCode.ToLower() == "production_completed").FirstOrDefault();
                if (state != null)
                {
                    if (state.Properties != null)
                    {
                        dynamic o = state.Properties;

                        if (o != null)
                        {
                            // Unlike the delivered lookup, no option code is checked here: any
                            // convertible date under this state is accepted.
                            try
                            {
                                return  Convert.ToDateTime(o.date);
                            }
                            catch
                            {
                                return null;
                            }
                        }
                    }
                }
            }
            return null;
        }
    }
}
