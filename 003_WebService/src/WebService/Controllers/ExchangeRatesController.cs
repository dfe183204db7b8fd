/*
 * Returns currency exchange rates for one customer, optionally for a given date and with history.
 * The customer comes from the customerID query value. Failing that, it comes from a customer
 * looked up by the prefix of the request's host name, and failing that it is the fixed ID 1, so
 * the data layer always receives a value.
 */
using DataLayer;
using Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using WebService.Utils;

namespace WebService.Controllers
{
    public class ExchangeRatesController : ApiController
    {
        /// <summary>
        /// Gets the exchange rates.
        /// </summary>
        /// <returns></returns>
        public List<CurrencyExchangeRateList> GetExchangeRates()
        {
            bool history = (HttpContext.Current.Request.QueryString["history"] != null && HttpContext.Current.Request.QueryString["history"].ToString().ToLower() == "true");
            DateTime? date = null;
            if (HttpContext.Current.Request.QueryString["date"] != null)
            {
                DateTime _date;
                // An unparseable date leaves date null instead of failing the request.
                if (DateTime.TryParse(HttpContext.Current.Request.QueryString["date"].ToString(), out _date))
                {
                    date = _date;
                }
            }

            int? customerID = null;
            if (HttpContext.Current.Request.QueryString["customerID"] != null)
            {
                int _customerID;
                if (Int32.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out _customerID))
                {
                    customerID = _customerID;
                }
            }

            if (!customerID.HasValue)
            {
                string prefix = null;
                // The authority is lowercased and split on hyphens; for shop-a.example.com the
                // first part, shop, becomes the prefix, while a host with no hyphen gives one part
                // and no prefix.
                var parts = HttpContext.Current.Request.Url.Authority.ToString().ToLower().Split('-');
                if (parts != null && parts.Length > 1)
                {
                    prefix = parts[0];
                    // One specific prefix value is swapped for another fixed one before the
                    // customer lookup.
                    if (prefix == "mcs")
                        prefix = "ixnoria";
                }

                if (!string.IsNullOrEmpty(prefix))
                {
                    var customer = new DataLayer.Customers().getCustomer(null, "en", false, false, prefix);
                    if (customer != null)
                        customerID = customer.CustomerID;
                }
            }

            if (!customerID.HasValue)
            {
                // Fallback when neither the query string nor the host prefix identified a
                // customer.
                customerID = 1;
            }


            var exchangeRates = new DataLayer.CurrencyExchangeRates().getCurrencyExchangeRates(date, history, customerID.Value);
            if (exchangeRates.Count == 0)
            {
                return new List<CurrencyExchangeRateList>();
            }
            else
            {
                return exchangeRates;
            }
        }
    }
}
