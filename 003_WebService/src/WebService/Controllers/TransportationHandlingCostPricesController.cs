/*
 * Lists and creates transportation and handling cost prices. The list is filtered by optional
 * query string values that are passed straight to DataLayer.TransportationHandlingCostPrices.
 * Boolean flags are true only for the text true in any letter case. Numbers or dates that fail to
 * parse become null rather than being rejected.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using Models;

namespace WebService.Controllers
{
    public class TransportationHandlingCostPricesController : ApiController
    {
        [HttpGet]
        [Route("api/{language_id}/transportationhandlingcostprices")]
        public List<TransportationHandlingCostPrice> GetTransportationHandlingCostPrices()
        {
            // Any other value, such as 1 or yes, leaves isWebshop false.
            bool isWebshop = System.Web.HttpContext.Current.Request.QueryString["isWebshop"] != null && System.Web.HttpContext.Current.Request.QueryString["isWebshop"].ToString().ToLower() == "true";

            bool history = System.Web.HttpContext.Current.Request.QueryString["history"] != null && System.Web.HttpContext.Current.Request.QueryString["history"].ToString().ToLower() == "true";

            int? customerId = null;
            if (System.Web.HttpContext.Current.Request.QueryString["customerID"] != null)
            {
                int tempCustomerId;
                if (int.TryParse(System.Web.HttpContext.Current.Request.QueryString["customerID"].ToString(), out tempCustomerId))
                {
                    customerId = tempCustomerId;
                }
            }

            int? currencyId = null;
            if (System.Web.HttpContext.Current.Request.QueryString["currencyID"] != null)
            {
                int tempCurrencyId;
                if (int.TryParse(System.Web.HttpContext.Current.Request.QueryString["currencyID"].ToString(), out tempCurrencyId))
                {
                    currencyId = tempCurrencyId;
                }
            }

            DateTime? date = null;
            if (System.Web.HttpContext.Current.Request.QueryString["date"] != null)
            {
                DateTime tempDate;
                // DateTime.TryParse uses the server's current culture, so the same date text can
                // parse differently, or not at all, depending on server settings.
                if (DateTime.TryParse(System.Web.HttpContext.Current.Request.QueryString["date"].ToString(), out tempDate))
                {
                    date = tempDate;
                }
            }

            int? productId = null;
            if (System.Web.HttpContext.Current.Request.QueryString["productID"] != null)
            {
                int tempProductId;
                if (int.TryParse(System.Web.HttpContext.Current.Request.QueryString["productID"].ToString(), out tempProductId))
                {
                    productId = tempProductId;
                    // A valid productID turns history off even when history=true was sent, so a
                    // product lookup always passes history false to the data layer.
                    history = false;
                }
            }

            var thcp = new DataLayer.TransportationHandlingCostPrices().GetTransportationHandlingCostPrices(customerId, currencyId, date, history, isWebshop, productId);
            return thcp;
        }

        [HttpPost]
        [Route("api/{language_id}/transportationhandlingcostprices")]
        public bool CreateTransportationHandlingCostPrices(TransportationHandlingCostPrice thcp)
        {
            // The posted price goes to the data layer without any check here, and its boolean
            // result is returned as is.
            return new DataLayer.TransportationHandlingCostPrices().CreateTransportationHandlingCostPrice(thcp);
        }
    }
}
