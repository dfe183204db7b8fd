/*
 * REST controller for governmental costs that derives directly from ApiController and has no route
 * or verb attributes on its actions. Reads pass the language and optional supplier or translation
 * flags to DataLayer.ProductGovernmentalCosts. An id of 0 instead builds an empty create template
 * with default translations. Creates and updates first run isProductGovernmentalCostValid, which
 * logs and returns 400 on failure. They then map two string codes from the data layer to 400
 * responses and return any other string as the body. Errors pass through CommonUtils logging
 * before the HttpResponseException is thrown.
 */
namespace WebService.Controllers
{
    using DataLayer;
    using log4net.Core;
    using Models;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Web;
    using System.Web.Http;
    using System.Web.Http.Cors;
    using System.Web.Http.ModelBinding;
    using WebService.Utils;

    /// <summary>
    /// Exposes ProductGovernmentalCost entity to REST requests.
    /// </summary>
    public class ProductGovernmentalCostsController : ApiController
    {
        #region Methods
        /// <summary>
        /// Get all product governmental costs.
        /// </summary>
        /// <returns></returns>
        public List<ProductGovernmentalCost> GetProductGovernmentalCosts()
        {
            string language_id = RequestContext.RouteData.Values["language_id"] as string;
            // The translations flag is true only for the text "true" in any letter case, and a
            // missing or other value gives false.
            bool translations = HttpContext.Current.Request.QueryString["translations"] != null && HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true" ? true : false;
            int? supplierID = null;
            int tempSupplierID;
            // A supplierID that is missing or does not parse leaves the filter null, so no
            // supplier restriction is passed on.
            if (HttpContext.Current.Request.QueryString["supplierID"] != null && Int32.TryParse(HttpContext.Current.Request.QueryString["supplierID"].ToString(), out tempSupplierID))
            {
                supplierID = tempSupplierID;
            }

            List<ProductGovernmentalCost> productGovernmentalCosts = new DataLayer.ProductGovernmentalCosts().getProductGovernmentalCosts(language_id, translations, supplierID);

            // A zero-count result is replaced by a new empty list, so the response is an empty
            // array either way.
            if (productGovernmentalCosts.Count == 0)
            {
                List<ProductGovernmentalCost> emptyProductGovernmentalCosts = new List<ProductGovernmentalCost>();
                return emptyProductGovernmentalCosts;
            }
            else
            {
                return productGovernmentalCosts;
            }
        }
        /// <summary>
        /// Get a specific product governmental cost.
        /// </summary>
        /// <param name="id">governmentalcost_id</param>
        /// <returns></returns>
        public ProductGovernmentalCost GetProductGovernmentalCost(int id)
        {
            string language_id = RequestContext.RouteData.Values["language_id"] as string;
            bool translations = HttpContext.Current.Request.QueryString["translations"] != null && HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true" ? true : false;
            ProductGovernmentalCost productGovernmentalCost;

            // An id of 0 does not read a record. It returns a blank object marked for creation,
            // with default translation entries that a client can fill in before posting.
            if (id == 0)
            {
                productGovernmentalCost = new ProductGovernmentalCost { Action = ActionOptions.Create};
                //Get list of languages from db.
                productGovernmentalCost.Translations = new DataLayer.Translations().GetDefaultTranslations("ProductGovernmentalCosts"); 
            }
            else
            {
                productGovernmentalCost = new DataLayer.ProductGovernmentalCosts().getProductGovernmentalCost(id, language_id, translations);
            }

            // Only a null from the data layer leads here. The method, path and URL are logged
            // before a 404 response with the same text is sent.
            if (productGovernmentalCost == null)
            {
                CommonUtils.Log4NetWriteErrorLog(System.Web.HttpContext.Current.Request.HttpMethod, System.Web.HttpContext.Current.Request.Path, System.Web.HttpContext.Current.Request.Url.ToString(), "Product governmental cost not found.", HttpStatusCode.NotFound);
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Product governmental cost not found."));
            }
            return productGovernmentalCost;
        }
        /// <summary>
        /// Create a new product governmental cost.
        /// </summary>
        /// <param name="productGovernmentalCost"></param>
        /// <returns></returns>
        public string CreateProductGovernmentalCost([FromBody]ProductGovernmentalCost productGovernmentalCost)
        {
            string returnMessage = string.Empty;
            ModelStateDictionary ms;
            // Validation runs with isInsert true. On failure, the error dictionary is logged at
            // Warn level and returned as the body of a 400 response.
            if (!isProductGovernmentalCostValid(true, productGovernmentalCost, out ms))
            {
                CommonUtils.Log4NetWriteRequestLog(System.Web.HttpContext.Current.Request.HttpMethod, System.Web.HttpContext.Current.Request.Path, System.Web.HttpContext.Current.Request.Url.ToString(), ms, Level.Warn);
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }

            // The data layer reports conflicts as string codes. Those two codes add errors to the
            // same dictionary, which is empty at this point because validation passed. Any other
            // string is returned unchanged as the result.
            returnMessage = new DataLayer.ProductGovernmentalCosts().createProductGovernmentalCost(productGovernmentalCost);
            if (returnMessage == "ErrorDuplicatePCCCO")
            {
                ms.AddModelError("ProductGovernmentalCosts", "Governmental Cost cannot be created. Because Combination of Price,Country,Currency type,Cost Type,Default Optional is a duplicate record.");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }
            if (returnMessage == "ErrorDuplicateName")
            {
                ms.AddModelError("ProductGovernmentalCosts", "Governmental Cost Name cannot be created. Because there is another Governmental Cost Name with the same Name");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }
            return returnMessage;
        }
        /// <summary>
        /// Update an existing product governmental cost.
        /// </summary>
        /// <param name="id">governmentalcost_id</param>
        /// <param name="productGovernmentalCost"></param>
        /// <returns></returns>
        public string UpdateProductGovernmentalCost(int id, [FromBody]ProductGovernmentalCost productGovernmentalCost)
        {
            string returnMessage = string.Empty;
            ModelStateDictionary ms;
            // isInsert is passed as true here as well, so updates must meet the same translation
            // rules as creates.
            if (!isProductGovernmentalCostValid(true, productGovernmentalCost, out ms))
            {
                CommonUtils.Log4NetWriteRequestLog(System.Web.HttpContext.Current.Request.HttpMethod, System.Web.HttpContext.Current.Request.Path, System.Web.HttpContext.Current.Request.Url.ToString(), ms, Level.Warn);
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }

            // The body goes first and the route id second when the update is handed to the data
            // layer.
            returnMessage = new DataLayer.ProductGovernmentalCosts().updateProductGovernmentalCost(productGovernmentalCost, id);
            if (returnMessage == "ErrorDuplicatePCCCO")
            {
                ms.AddModelError("ProductGovernmentalCosts", "Governmental Cost cannot be updated. Because Combination of Price,Country,Currency type,Cost Type,Default Optional is a duplicate record.");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }
            if (returnMessage == "ErrorDuplicateName")
            {
                ms.AddModelError("ProductGovernmentalCosts", "Governmental Cost Name cannot be updated. Because there is another Governmental Cost Name with the same Name");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }
            return returnMessage;
        }
        /// <summary>
        /// Delete an existing product governmental cost.
        /// </summary>
        /// <param name="id">governmentalcost_id</param>
        /// <returns></returns>
        public bool DeleteProductGovernmentalCost(int id)
        {
            // The data layer's boolean is returned directly, with no not-found or conflict
            // handling.
            return new DataLayer.ProductGovernmentalCosts().deleteProductGovernmentalCost(id);
        }

        /// <summary>
        /// Validate product governmental cost.
        /// </summary>
        /// <param name="isInsert"></param>
        /// <param name="productGovernmentalCost"></param>
        /// <param name="ms"></param>
        /// <returns></returns>
        private bool isProductGovernmentalCostValid(bool isInsert, ProductGovernmentalCost productGovernmentalCost, out ModelStateDictionary ms)
        {
            // Builds a fresh ModelStateDictionary through the out parameter, so callers can add
            // their own errors to it later, as both write actions do.
            bool isValid = true;

            ms = new ModelStateDictionary();

            if (isInsert)
            {
                // A null or empty Translations list fails validation with a single required-field
                // error.
                if (productGovernmentalCost.Translations == null || productGovernmentalCost.Translations.Count == 0)
                    ms.AddModelError("productGovernmentalCost.Translations", "Product governmental cost translations are required.");
                else
                {
                    // Only English GovernmentalCostName entries that are present are checked. An
                    // entry whose PropertyValue is null, empty or only spaces, such as "  ", adds
                    // an error.
                    if (productGovernmentalCost.Translations.Count(x => x.PropertyName == "GovernmentalCostName" && x.LanguageCode == "en" && string.IsNullOrWhiteSpace(x.PropertyValue)) > 0)
                        ms.AddModelError("productGovernmentalCost.Translations.GovernmentalCostName", "The GovernmentalCostName field is required for English language.");
                }
            }

            // Validity depends only on whether any errors were recorded. With isInsert false,
            // nothing is checked and the result is always true.
            if (ms.Count > 0) isValid = false;

            return isValid;
        }
        #endregion Methods
    }
}
