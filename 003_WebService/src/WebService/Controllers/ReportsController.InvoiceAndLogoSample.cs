/*
 * Private checks on an order item's state list: one decides whether the item was paid by invoice,
 * the other whether its logo sample was approved as completed. Both pick the first state whose
 * code matches case-insensitively, then compare its option code, also lowercased. They return
 * false when the state list, the matching state, its properties or its option code is null.
 */
using DataLayer;
using Models;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using System.Web.Http.Cors;
using ExcelDataReader;

namespace WebService.Controllers
{
    public partial class ReportsController : ApiController
    {
        private bool isOrderItemPaidByInvoice(OrderItem oi) {
            if (oi.OrderItemStates != null){
                // If several "user_paid" states exist, only the first in list order decides the
                // result.
                var orderItemPaidState = oi.OrderItemStates
                    .Where(x => x.StateCode.ToLower() == "user_paid").FirstOrDefault();

                // The option code goes through ToString and ToLower, so "Pay_By_Invoice" also
                // counts as true.
                if (orderItemPaidState != null && orderItemPaidState.Properties != null && orderItemPaidState.Properties.StateOptionCode != null && orderItemPaidState.Properties.StateOptionCode.ToString().ToLower() == "pay_by_invoice")
                {
                    return true;
                }
            }

            return false;
        }

        private bool isOrderItemLogoSampleApproved(OrderItem oi)
        {
            if (oi.OrderItemStates != null)
            {
                var orderItemLogoSampleApprovedState = oi.OrderItemStates
                    .Where(x => x.StateCode.ToLower() == "logo_sample_approved").FirstOrDefault();

                // Same rule as the invoice check, but the option code must be "completed" in any
                // letter case.
                if (orderItemLogoSampleApprovedState != null && orderItemLogoSampleApprovedState.Properties != null && orderItemLogoSampleApprovedState.Properties.StateOptionCode != null && orderItemLogoSampleApprovedState.Properties.StateOptionCode.ToString().ToLower() == "completed")
                {
                    return true;
                }
            }
            
            return false;
        }
    }
}
