/*
 * Exposes currency data over Web API by reading the route's language_id and optional query-string
 * filters, passing them to a new DataLayer.Currencies instance for each call, and returning its
 * results. Lookups by id log the miss and answer 404 when nothing is found. A customer's allowed
 * currencies are read and replaced through one route, and the HTTP verb alone decides which action
 * runs. No state is kept between requests; every value comes from the current request.
 */
using DataLayer;
using Models;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using WebService.Utils;

namespace WebService.Controllers
{
    public class CurrenciesController : ApiController
    {
        /// <summary>
        /// Gets the currencies.
        /// </summary>
        /// <returns></returns>
        public List<Currency> GetCurrencies()
        {
            // language_id comes from the route; the as-cast yields null when the route holds no
            // such value or it is not a string.
            string language_id = RequestContext.RouteData.Values["language_id"] as string;
            string countryCode = null;
            if (HttpContext.Current.Request.QueryString["countryCode"] != null)
            {
                countryCode = HttpContext.Current.Request.QueryString["countryCode"].ToString();
            }
            // customerID stays null when the parameter is absent or not an integer, so
            // customerID=abc leaves it null rather than failing the request.
            int? customerID = null;
            if (HttpContext.Current.Request.QueryString["customerID"] != null)
            {
                int _customerID;
                if (Int32.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out _customerID))
                {
                    customerID = _customerID;
                }
            }

            // Only the text true, in any letter case, turns ordering by name on; a missing value
            // or a value such as 1 leaves it off.
            bool isOrderbyName = (HttpContext.Current.Request.QueryString["isOrderbyname"] != null && HttpContext.Current.Request.QueryString["isOrderbyname"].ToString().ToLower() == "true");

            var currencies = new DataLayer.Currencies().getCurrencies(countryCode, language_id, customerID, isOrderbyName);
            // An empty result is answered with a new empty list; otherwise the data layer's list
            // is returned unchanged.
            if (currencies.Count == 0)
            {
                return new List<Currency>();
            }
            else
            {
                return currencies;
            }
        }

        /// <summary>
        /// Gets the currency.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        /// <exception cref="HttpResponseException">Not Found</exception>
        public Currency GetCurrency(int id)
        {
            string language_id = RequestContext.RouteData.Values["language_id"] as string;
            Currency currency = new DataLayer.Currencies().getCurrency(id, language_id);

            if (currency == null)
            {
                // The miss is written to the error log with method, path and full URL before the
                // 404 response is thrown.
                CommonUtils.Log4NetWriteErrorLog(HttpContext.Current.Request.HttpMethod, System.Web.HttpContext.Current.Request.Path, System.Web.HttpContext.Current.Request.Url.ToString(), "Currency not found.", HttpStatusCode.NotFound);

                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Currency not found."));
            }

            return currency;
        }

        /// <summary>
        /// get all allowed currencies in all ranges based on customerid.
        /// </summary>
        /// <param name="customerID">The customer identifier.</param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/{language_id}/currencies/customer/{customerID}")]
        public List<AllowedCustomerCurrency> GetAllowedCustomerCurrencies(int customerID)
        {
            var allowedCurrencies = new DataLayer.Currencies().getAllowedCustomerCurrencies(customerID);
            return allowedCurrencies;
        }
        /// <summary>
        /// Updates the allowed currencies of the customer.
        /// </summary>
        /// <param name="customerID">The customer identifier.</param>
        /// <param name="allowedCurrencies">The allowed currencies.</param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/{language_id}/currencies/customer/{customerID}")]
        public bool GetAllowedCustomerCurrencies(int customerID, List<AllowedCustomerCurrency> allowedCurrencies)
        {
            // Shares its route with the GET above; the POST verb selects this overload, which
            // passes the posted list and the route's customerID to the data layer and returns its
            // success flag.
            return new DataLayer.Currencies().updateAllowedCustomerCurrencies(allowedCurrencies, customerID);
        }

        /// <summary>
        /// Gets the currency extensions.
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/{language_id}/currencies/getall")]
        public List<CurrencyExt> GetCurrencyExt()
        {
            // The extended list is filtered only by language; no query-string values are read
            // here.
            string language_id = RequestContext.RouteData.Values["language_id"] as string;
            return new DataLayer.Currencies().GetCurrenciesExtended(language_id);
        }
    }
}
