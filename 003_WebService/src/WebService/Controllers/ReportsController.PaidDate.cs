/*
 * Returns an order item's paid date for reports, taken from its first "user_paid" state, and only
 * when that state's option code names an invoice, credit card or PayPal payment; otherwise it
 * returns null.
 */
using System;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Models;
using ExcelDataReader;
using System.Web.UI;
using System.Net.Http.Headers;
using DataLayer;
using Newtonsoft.Json;
using log4net;

namespace WebService.Controllers
{
    public partial class ReportsController : ApiController
    {
        private DateTime? orderItemPaidDate(OrderItem oi)
        {
            if (oi.OrderItemStates != null)
            {
                // The state code is compared in lowercase, and only the first matching state is
                // used.
                var state = oi.OrderItemStates.Where(x => x.StateCode.ToLower() == "user_paid").FirstOrDefault();
                if (state != null)
                {
                    if (state.Properties != null)
                    {
                        // The option code is lowercased, so "PAY_BY_PAYPAL" also matches.
                        if (state.Properties.StateOptionCode != null && (state.Properties.StateOptionCode.ToString().ToLower() == "pay_by_invoice" || state.Properties.StateOptionCode.ToString().ToLower() == "pay_by_credit_card" || state.Properties.StateOptionCode.ToString().ToLower() == "pay_by_paypal"))
                        {
                            try
                            {
                                // If the date cannot be converted, the method returns null instead
                                // of throwing.
                                return Convert.ToDateTime(state.Properties.date);
                            }
                            catch { return null; }
                        }
                    }
                }
            }
            return null;
        }
    }
}
