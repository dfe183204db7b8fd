/*
 * Serves country data over Web API: a country list filtered by the route language and optional
 * query-string flags, an extended country list per language, and a check of a postal code against
 * a per-country pattern. Each action creates a new DataLayer Countries object and passes the
 * request values to it. GetPostalRegex then tests the returned pattern against the supplied code
 * itself.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Http;
using DataLayer;

namespace WebService.Controllers
{
    public class CountriesController : ApiController
    {

        /// <summary>
        /// Get countries by language. Languages are: DA (Danish), DE (German), EN (English), FR (French), NO (Norwegian), SV (Swedish)
        /// </summary>
        public List<Models.Country> GetCountries()
        {
            // get the language_id parameter
            var language_id = RequestContext.RouteData.Values["language_id"] as string;

            // The flag is true only when the query value equals "true", ignoring case; an absent
            // value or any other text gives false.
            var IsTransportationOriginCountry = HttpContext.Current.Request.QueryString["transportationOriginCountries"] != null &&
                                          HttpContext.Current.Request.QueryString["transportationOriginCountries"].ToString().ToLower() == "true";

            var IsUserCountries = HttpContext.Current.Request.QueryString["IsUserCountries"] != null &&
                                          HttpContext.Current.Request.QueryString["IsUserCountries"].ToString().ToLower() == "true";


            // customerID stays 0 when the parameter is missing or does not parse as an int, e.g.
            // "abc" or "12.5" give 0 and "42" gives 42.
            var custID = 0;
            int rev;
            if (HttpContext.Current.Request.QueryString["customerID"] != null &&
                int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out rev))
            {
                custID = rev;
            }

            List<Models.Country> countries = new Countries().getCountries(language_id,
                IsTransportationOriginCountry, IsUserCountries, custID);
            // A zero-count result is returned as a newly created empty list, so the caller gets an
            // empty JSON array in both cases.
            if (countries.Count == 0)
            {
                List<Models.Country> countriesNull = new List<Models.Country>();
                return countriesNull;
            }
            else
            {
                return countries;
            }
        }



        /// <summary>
        /// Get countries by language. Languages are: DA (Danish), DE (German), EN (English), FR (French), NO (Norwegian), SV (Swedish)
        /// </summary>
        /// <returns>Json</returns>
        [HttpGet]
        [Route("api/{language_id}/countries/getall")]
        public List<Models.CountryExt> GetCountriesExt()
        {

            // get the language_id parameter
            var language_id = RequestContext.RouteData.Values["language_id"] as string;
            // language_id comes from the {language_id} segment of the attribute route above.
            return new Countries().GetCountriesExtended(language_id);
        }

        /// <summary>
        /// Get postalcoderegex
        /// </summary>
        [HttpGet]
        [Route("api/Countries/GetPostalRegex/{CountryCode}/{PostalCode}")]
        public Models.PostalcodeResponse GetPostalRegex(string CountryCode, string PostalCode)
        {
            Models.PostalcodeResponse PostalcodeResponse = new Models.PostalcodeResponse();
            Models.PostalRegexandPostalFormat Postalcoderegex = new Models.PostalRegexandPostalFormat();

            Postalcoderegex = new Countries().GetPostalRegex(CountryCode);
            // Starting at false means a country with no stored pattern is reported as not valid.
            PostalcodeResponse.ValidPostalRegex = false;
            if (!string.IsNullOrEmpty(Postalcoderegex.PostalRegex))
            {
                // The pattern is compiled on every call; IsMatch succeeds on a match anywhere in
                // PostalCode unless the stored pattern is anchored with ^ and $.
                Regex rx_1 = new Regex(Postalcoderegex.PostalRegex);
                if (rx_1.IsMatch(PostalCode))
                {
                    PostalcodeResponse.ValidPostalRegex = true;
                    // The format message and VaildPostalcode are copied on match and mismatch
                    // alike; only ValidPostalRegex differs between the branches.
                    PostalcodeResponse.PostalValidMessage = Postalcoderegex.PostalCodeFormat;
                    PostalcodeResponse.VaildPostalcode = Postalcoderegex.VaildPostalcode;
                }
                else
                {
                    PostalcodeResponse.ValidPostalRegex = false;
                    PostalcodeResponse.PostalValidMessage = Postalcoderegex.PostalCodeFormat;
                    PostalcodeResponse.VaildPostalcode = Postalcoderegex.VaildPostalcode;
                }
            }
            else
            {
                // A null or empty pattern gives not valid, with an empty message and an empty
                // VaildPostalcode.
                PostalcodeResponse.ValidPostalRegex = false;
                PostalcodeResponse.PostalValidMessage = string.Empty;
                PostalcodeResponse.VaildPostalcode = string.Empty;
            }
            return PostalcodeResponse;
        }
    }
}
