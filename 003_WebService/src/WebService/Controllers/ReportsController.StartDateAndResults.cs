/*
 * Reads when production started for an order item from its state history, and defines two result
 * shapes that carry a report file URL alongside either an invoices file URL or a list of search
 * phrases.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Models;
using Newtonsoft.Json;
using System.Web.Script.Serialization;
using System.Data.SqlClient;
using MimeKit;

namespace WebService.Controllers
{
    public partial class ReportsController : ApiController
    {
        private DateTime? orderItemProductionStartedDate(OrderItem oi)
        {
            if (oi.OrderItemStates != null)
            {
                // Matches the state code case-insensitively and uses only the first match, so any
                // later production_started states are ignored.
                var state = oi.OrderItemStates.Where(x => x.StateCode.ToLower() == "production_started").FirstOrDefault();
                if (state != null && state.Properties != null)
                {
                    dynamic properties = state.Properties;
                    if (properties != null)
                    {
                        // The date member is looked up at runtime; if it is missing or cannot be
                        // converted to a DateTime, the exception is caught and the item gets no
                        // start date.
                        try
                        {
                            return Convert.ToDateTime(properties.date);
                        }
                        catch
                        {
                            return null;
                        }
                    }
                }
            }
            return null;
        }

        public class OrdersReportResult
        {
            public string ReportFileURL { get; set; }
            public string InvoicesFileURL { get; set; }
        }


        public class SearchPhrasesResult
        {
            public string ReportFileURL { get; set; }
            public List<SearchPhrase> SearchPhrases { get; set; }
        }
    }
}
