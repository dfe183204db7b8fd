/*
 * Decides whether a production-line export order item counts as paid: it finds the item's
 * user_paid state and accepts it only when that state's chosen option is one of three payment
 * methods.
 */
using System;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using AltaPayAPIDotNet.Models;
using DataLayer;
using ExcelDataReader;
using log4net;
using MimeKit;
using Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WebService.Controllers
{
    public partial class ReportsController : ApiController
    {
        private bool isOrderItemPaid(ProductionLineExportOrderItemDetails oi)
        {
            if (oi.OrderItemStates != null)
            {
                // Only the first state whose code lowercases to "user_paid" is checked, so any
                // later matches are ignored.
                if (oi.OrderItemStates.Where(x => x.StateCode.ToLower() == "user_paid").FirstOrDefault() is OrderItemState state)
                {
                    // The option is compared in lowercase, so "Pay_By_PayPal" passes.
                    if (state.Properties != null && state.Properties?.StateOptionCode != null && (state.Properties?.StateOptionCode?.ToString().ToLower() == "pay_by_invoice" || state.Properties?.StateOptionCode?.ToString().ToLower() == "pay_by_credit_card" || state.Properties?.StateOptionCode?.ToString().ToLower() == "pay_by_paypal"))
                    {
                        return true;
                    }
                }
            }

            // Reached when the states are null, no user_paid state exists, or its option is
            // missing or not one of the three.
            return false;
        }
    }
}
