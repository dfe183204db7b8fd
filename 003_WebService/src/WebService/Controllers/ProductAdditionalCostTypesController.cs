/*
 * Returns the additional cost types for the route's language_id. An optional nokg query flag
 * counts as true only for the value "true" in any letter case.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using DataLayer;
using Models;

namespace WebService.Controllers
{
    public class ProductAdditionalCostTypesController : ApiController
    {
        public List<ProductAdditionalCostType> GetProductAdditionalCostTypes()
        {
            String languageId = RequestContext.RouteData.Values["language_id"] as string;

            bool reqNokg = HttpContext.Current.Request.QueryString["nokg"] != null && HttpContext.Current.Request.QueryString["nokg"].ToString().ToLower() == "true";

            List<ProductAdditionalCostType> productAdditionalCostTypes = new ProductAdditionalCostTypes().getProductAdditionalCostTypes(languageId, reqNokg);
            // An empty result is swapped for a new empty list, so callers get an empty collection
            // from this action rather than the data layer's own instance.
            if (productAdditionalCostTypes.Count == 0)
            {
                List<ProductAdditionalCostType> list = new List<ProductAdditionalCostType>();
                return list;
            }
            else
            {
                return productAdditionalCostTypes;
            }
        }
    }
}
