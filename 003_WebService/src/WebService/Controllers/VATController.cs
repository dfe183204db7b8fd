/*
 * Returns VAT data from DataLayer.VAT, and lists and creates VAT rates. The VAT request takes
 * language_id from route data. It sets the percentage to zero for deliveries to a different
 * country. When an amount is given, it computes the VAT and gross totals in the controller.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using Models;

namespace WebService.Controllers
{
    public class VATController : ApiController
    {
        public VATResponse PostVATRequest(VATRequest request)
        {
            string language_id = RequestContext.RouteData.Values["language_id"] as string;

            var response = new DataLayer.VAT().getVAT(language_id, request);
            if (response == null)
            {
                // A null result is raised as a plain Exception, which Web API answers with a 500
                // error.
                throw new Exception("VAT information not found.");
            }

            // The country comparison ignores letter case, so DE and de count as the same country.
            if (request.CustomerCountry.ToLower() != request.DeliveryCountry.ToLower())
            {
                // if the country is not the same, then the vat will always be 0, because apparently invoicing is made in the customer's country
                response.VATPercentage = 0;
                // don't return here, because there may still be some vat / shippingCost and we want that to be calculated
            }

            if (request.Amount != null)
            {
                // VATAmount is the amount times the percentage, divided by 100. For example, an
                // Amount of 200 at 22 percent gives 44 and a TotalAmount of 244. With differing
                // countries the percentage is 0, so TotalAmount equals Amount.
                response.VATAmount = (request.Amount.Value * (decimal)response.VATPercentage.Value) / 100;
                response.TotalAmount = request.Amount + response.VATAmount;
            }

            return response;
        }

        [HttpGet]
        [Route("api/{language_id}/vatrates")]
        public List<VATRate> GetVATRates()
        {
            string language_id = RequestContext.RouteData.Values["language_id"] as string;

            bool history = System.Web.HttpContext.Current.Request.QueryString["history"] != null && System.Web.HttpContext.Current.Request.QueryString["history"].ToString().ToLower() == "true";
            string countryCode = null;
            if (System.Web.HttpContext.Current.Request.QueryString["countryCode"] != null)
            {
                countryCode = System.Web.HttpContext.Current.Request.QueryString["countryCode"].ToString();
            }

            DateTime? date = null;
            if (System.Web.HttpContext.Current.Request.QueryString["date"] != null)
            {
                DateTime tempDate;
                if (DateTime.TryParse(System.Web.HttpContext.Current.Request.QueryString["date"].ToString(), out tempDate))
                {
                    date = tempDate;
                }
            }

            var vr = new DataLayer.VAT().getVATRates(language_id, date, history, countryCode);
            // An empty result is replaced by a new empty list, so the caller receives an empty
            // array.
            if (vr.Count == 0)
            {
                var vrs = new List<VATRate>();
                return vrs;
            }

            return vr;
        }

        [HttpPost]
        [Route("api/{language_id}/vatrates")]
        public bool CreateVATRate(VATRate vatRate)
        {
            return new DataLayer.VAT().createVATRate(vatRate);
        }
    }
}
