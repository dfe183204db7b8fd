/*
 * Serves product additional costs over Web API. Each action reads the language from the route and
 * flags such as translations, supplierID and include-deleted from the current request's query
 * string, then creates a new ProductAdditionalCosts data-layer object for that one call. The read
 * actions return a list, a single record, an autocomplete list or a paging wrapper. Create and
 * update first run isProductAdditionalCostValid. They then call the data layer and turn its
 * duplicate status strings into 400 responses that reuse the validator's ModelStateDictionary.
 */
using DataLayer;
using log4net.Core;
using Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Text;
using System.Web;
using System.Web.Http;
using System.Web.Http.ModelBinding;
using WebService.Utils;

namespace WebService.Controllers
{    
    /// <summary>
    /// Request, RequestContext and ApplyPaging come from
    /// BaseController&lt;ProductAdditionalCost&gt;.
    /// </summary>
    public class ProductAdditionalCostsController : BaseController<ProductAdditionalCost>
    {
        #region Get Methods

        /// <summary>
        /// Method to get all product additional costs.
        /// </summary>
        /// <returns>List of Product Additional Cost</returns>
        public List<ProductAdditionalCost> GetProductAdditionalCosts()
        {
            // The "as" cast gives null when the route has no language_id value, and that null is
            // passed on to the data layer.
            string strLanguageId = RequestContext.RouteData.Values["language_id"] as string;
            // Translations are requested only when the query value equals "true"
            // case-insensitively. For example, "TRUE" gives true, while "1" or a missing key gives
            // false.
            bool bTranslations = HttpContext.Current.Request.QueryString["translations"] != null && HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true" ? true : false;
            bool bIncludeDeleted = QueryStringHelper.GetIncludeDeleted(HttpContext.Current);

            int? iSupplierId = null;

            // TryParse guards the Parse call, so a non-numeric supplierID does not throw. For
            // example, "12" becomes 12 and "abc" leaves the filter null.
            if (HttpContext.Current.Request.QueryString["supplierID"] != null && Int32.TryParse(HttpContext.Current.Request.QueryString["supplierID"].ToString(), out int _))
            {
                iSupplierId = Int32.Parse(HttpContext.Current.Request.QueryString["supplierID"].ToString());
            }

            List<ProductAdditionalCost> lstProductAdditionalCosts = new ProductAdditionalCosts().getProductAdditionalCosts(strLanguageId, bTranslations, iSupplierId, bIncludeDeleted);

            // When the data layer returns no rows, a new empty list is returned. The caller gets
            // an empty list in either case.
            if (lstProductAdditionalCosts.Count == 0)
            {
                List<ProductAdditionalCost> lst = new List<ProductAdditionalCost>();
                return lst;
            }
            else
                return lstProductAdditionalCosts;
        }

        /// <summary>
        /// Method to get details of specific product additional cost.
        /// </summary>
        /// <param name="id">id</param>
        /// <returns>Product Additional Cost</returns>
        public ProductAdditionalCost GetProductAdditionalCost(int id)
        {
            string strLanguageId = RequestContext.RouteData.Values["language_id"] as string;
            bool bTranslations = HttpContext.Current.Request.QueryString["translations"] != null && HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true" ? true : false;

            ProductAdditionalCost productadditionalcost;

            // An id of 0 does not query stored data. It returns a blank record marked Insert, with
            // the default translations for the "ProductAdditionalCosts" key, for a client to fill
            // in before creating.
            if (id == 0)
            {
                productadditionalcost = new ProductAdditionalCost
                {
                    Action = ActionOptions.Insert,
                    Translations = new Translations().GetDefaultTranslations("ProductAdditionalCosts")
                };
            }
            else
            {
                productadditionalcost = new ProductAdditionalCosts().getProductAdditionalCost(id, strLanguageId, bTranslations);
            }

            // A lookup that finds nothing is logged as an error and answered with 404 and a fixed
            // message.
            if (productadditionalcost == null)
            {
                CommonUtils.Log4NetWriteErrorLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path, HttpContext.Current.Request.Url.ToString(), "Product additional cost not found.", HttpStatusCode.NotFound);
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Product additional cost not found."));
            }

            return productadditionalcost;
        }

        /// <summary>
        /// This action uses an attribute route that carries the language in the path, so it does
        /// not depend on convention-based routing.
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/ProductAdditionalCostsWithPagination")]
        public BasePagingClass<ProductAdditionalCost> GetProductAdditionalCostsWithPagination()
        {
            string strLanguageId = RequestContext.RouteData.Values["language_id"] as string;
            bool bTranslations = HttpContext.Current.Request.QueryString["translations"] != null && HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true" ? true : false;
            bool bIncludeDeleted = QueryStringHelper.GetIncludeDeleted(HttpContext.Current);

            int? iSupplierId = null;

            if (HttpContext.Current.Request.QueryString["supplierID"] != null && Int32.TryParse(HttpContext.Current.Request.QueryString["supplierID"].ToString(), out int _))
            {
                iSupplierId = Int32.Parse(HttpContext.Current.Request.QueryString["supplierID"].ToString());
            }


            // These values come from helpers that receive only the HTTP context, so
            // QueryStringHelper decides which query keys are read. Both are passed unchanged to
            // the paged query.
            int? iTotalCount = QueryStringHelper.GetInt(HttpContext.Current);
            string searchText = QueryStringHelper.GetString(HttpContext.Current);
            // ApplyPaging receives this default sort column and returns the wrapper whose PageSize
            // and PageIndex drive the query.
            string strDefaultSortColumn = "ProductAdditionalCost";
            
            BasePagingClass<ProductAdditionalCost> pagingSetting = ApplyPaging(strDefaultSortColumn, null, null);
            List<ProductAdditionalCost> lstProductAdditionalCoss = new ProductAdditionalCosts().getProductAdditionalCostsWithPagination(strLanguageId, bTranslations, iSupplierId, iTotalCount, pagingSetting.PageSize, pagingSetting.PageIndex, bIncludeDeleted, searchText);

            // The data layer repeats the overall match count on each row, so the count is read
            // from the first row and a null count becomes 0. For example, a page of 10 rows whose
            // first row carries 57 reports TotalItemsCount 57. An empty page reports 0.
            if (lstProductAdditionalCoss.Count == 0)
            {
                pagingSetting.TotalItemsCount = 0;
            }
            else
            {
                //get total count for search return from any one record
                pagingSetting.TotalItemsCount = lstProductAdditionalCoss[0].TotalItemsCount == null ? 0 : (int)lstProductAdditionalCoss[0].TotalItemsCount;
            }

            // The page's rows are attached after the total is set, and the whole wrapper is
            // returned.
            pagingSetting.ItemsCollection = lstProductAdditionalCoss;
            return pagingSetting;
        }

        /// <summary>
        /// Method to get product additional costs by name.
        /// </summary>
        /// <param name="name">name</param>
        /// <returns>List of Product Additional Cost</returns>
        [HttpGet]
        [Route("api/{language_id}/AutoCompleteAdditionCosts")]
        public List<ProductAdditionalCost> GetProductAdditionalCostsByName(string name)
        {
            // Query parsing here is the same as in the plain list action. The name argument is
            // also passed to the data layer as the autocomplete filter.
            string strLanguageId = RequestContext.RouteData.Values["language_id"] as string;
            bool bTranslations = HttpContext.Current.Request.QueryString["translations"] != null && HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true" ? true : false;
            bool bIncludeDeleted = QueryStringHelper.GetIncludeDeleted(HttpContext.Current);

            int? iSupplierId = null;
            if (HttpContext.Current.Request.QueryString["supplierID"] != null && Int32.TryParse(HttpContext.Current.Request.QueryString["supplierID"].ToString(), out int _))
            {
                iSupplierId = Int32.Parse(HttpContext.Current.Request.QueryString["supplierID"].ToString());
            }

            List<ProductAdditionalCost> lstProductAdditionalCosts = new ProductAdditionalCosts().getProductAdditionalCostsByName(strLanguageId, bTranslations, iSupplierId, name, bIncludeDeleted);

            if (lstProductAdditionalCosts.Count == 0)
            {
                List<ProductAdditionalCost> lst = new List<ProductAdditionalCost>();
                return lst;
            }
            else
                return lstProductAdditionalCosts;
        }

        #endregion

        #region INSERT UPDATE DELETE

        /// <summary>
        /// Method to create product additional cost.
        /// </summary>
        /// <param name="productAdditionalCost">productAdditionalCost</param>
        /// <returns>Message</returns>
        public string CreateProductAdditionalCost(ProductAdditionalCost productAdditionalCost)
        {
            string strMessage = string.Empty;
            // A validation failure is logged at Warn level and answered with 400 carrying every
            // collected error.
            if (!isProductAdditionalCostValid(true, productAdditionalCost, out ModelStateDictionary ms))
            {
                CommonUtils.Log4NetWriteRequestLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path, HttpContext.Current.Request.Url.ToString(), ms, Level.Warn);
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }

            // The data layer answers with a string. Only the two duplicate codes below become
            // errors, and any other string is returned to the client unchanged.
            strMessage = new ProductAdditionalCosts().createProductAdditionalCost(productAdditionalCost);

            // At this point ms holds no errors because validation passed, so the 400 response
            // carries only this duplicate message.
            if (strMessage == "ErrorDuplicatePCCO")
            {
                ms.AddModelError("ProductAdditionalCosts", "Additional Cost cannot be created. Because Combination of Price, Currency type, Cost Type, Default Optional is a duplicate record.");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }

            if (strMessage == "ErrorDuplicateName")
            {
                ms.AddModelError("ProductAdditionalCosts", "Additional Cost Name cannot be created. Because there is another Additional Cost Name with the same Name");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }

            return strMessage;
        }

        /// <summary>
        /// Method to update product additional cost.
        /// </summary>
        /// <param name="id">id</param>
        /// <param name="productAdditionalCost">productAdditionalCost</param>
        /// <returns>Message</returns>
        public string UpdateProductAdditionalCost(int id, ProductAdditionalCost productAdditionalCost)
        {
            string strMessage = string.Empty;
            // Update also passes true for isInsert, so the English-name translation checks apply
            // to updates as well.
            if (!isProductAdditionalCostValid(true, productAdditionalCost, out ModelStateDictionary ms))
            {
                CommonUtils.Log4NetWriteRequestLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path, HttpContext.Current.Request.Url.ToString(), ms, Level.Warn);
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }

            // The route id is passed separately from the body, so the body's own id is not used to
            // choose the record here.
            strMessage = new ProductAdditionalCosts().updateProductAdditionalCost(productAdditionalCost, id);

            if (strMessage == "ErrorDuplicatePCCO")
            {
                ms.AddModelError("ProductAdditionalCosts", "Additional Cost cannot be updated. Because Combination of Price, Currency type, Cost Type, Default Optional is a duplicate record.");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }


            if (strMessage == "ErrorDuplicateName")
            {
                ms.AddModelError("ProductAdditionalCosts", "Additional Cost Name cannot be updated. Because there is another Additional Cost Name with the same Name");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }

            return strMessage;
        }

        /// <summary>
        /// Method to delete product additional cost.
        /// </summary>
        /// <param name="id">id</param>
        /// <returns>bool</returns>
        public bool DeleteProductAdditionalCost(int id)
        {
            // The data layer's result is returned directly, and no not-found response is produced.
            bool bl = new ProductAdditionalCosts().deleteProductAdditionalCost(id);
            return bl;
        }

        #endregion

        #region "Validation Check"

        /// <summary>
        /// Method to check validation.
        /// </summary>
        /// <param name="isInsert">isInsert</param>
        /// <param name="productAdditionalCost">productAdditionalCost</param>
        /// <param name="ms">ms</param>
        /// <returns>bool</returns>
        private bool isProductAdditionalCostValid(bool isInsert, ProductAdditionalCost productAdditionalCost, out ModelStateDictionary ms)
        {
            // The validator collects every error into ms instead of stopping at the first one. The
            // result is valid only when ms ends up empty.
            bool blnIsValid = true;
            ms = new ModelStateDictionary();
            if (isInsert)
            {
                // When isInsert is true, a missing or empty translation list is rejected. A
                // present English AdditionalCostName that is blank is also rejected. If no English
                // name entry exists at all, no error is added here.
                if (productAdditionalCost.Translations == null || productAdditionalCost.Translations.Count == 0)
                    ms.AddModelError("productAdditionalCost.Translations", "Product additional cost translations are required.");
                else
                {
                    if (productAdditionalCost.Translations.Count(x => x.PropertyName == "AdditionalCostName" && x.LanguageCode == "en" && string.IsNullOrWhiteSpace(x.PropertyValue)) > 0)
                        ms.AddModelError("productAdditionalCost.Translations.AdditionalCostName", $"The AdditionalCostName field is required for English language.");
                }
            }

            // When the options list is null, every option check is skipped.
            if (productAdditionalCost.ProductAdditionalCostOptions != null)
            {
                // Options marked Delete are filtered out first, so the index in each error key
                // refers to this filtered list. For example, with options [Delete, Insert], the
                // Insert option is reported as [0].
                var lstProductAdditionalOptions = productAdditionalCost.ProductAdditionalCostOptions.Where(x => x.Action != ActionOptions.Delete).ToList();
                for (int i = 0; i < lstProductAdditionalOptions.Count; i++)
                {
                    if (lstProductAdditionalOptions[i].Translations == null || lstProductAdditionalOptions[i].Translations.Count == 0)
                        ms.AddModelError("productAdditionalCost.ProductAdditionalCostOptions[" + i + "].Translations", "Product additional cost option translations are required.");
                    else
                    {
                        // The blank-English-name rule is applied to each remaining option in the
                        // same way as to the cost itself.
                        if (lstProductAdditionalOptions[i].Translations.Count(x => x.PropertyName == "AdditionalCostOptionName" && x.LanguageCode == "en" && string.IsNullOrWhiteSpace(x.PropertyValue)) > 0)
                            ms.AddModelError("productAdditionalCost.ProductAdditionalCostOptions[" + i + "].Translations.AdditionalCostOptionName", $"The AdditionalCostOptionName field is required for English language.");
                    }

                }

                var lstLanguage = new List<Language>();
                // The language list from the data layer sets which language codes the
                // duplicate-name scan compares.
                lstLanguage = new Languages().getLanguages(false);
                bool dupl = false;
                string first = "";
                string second = "";


                // For each language, every pair of options x<y is compared on its first non-empty
                // AdditionalCostOptionName in that language, using exact, case-sensitive equality.
                // A pair is skipped when either option lacks a name in that language. For example,
                // "Wifi" and "Wifi" in "en" are flagged, but "Wifi" and "wifi" are not.
                for (int z = 0; z < lstLanguage.Count; z++)
                {
                    if (!dupl)
                    {
                        for (int x = 0; x < lstProductAdditionalOptions.Count; x++)
                        {
                            if (!dupl)
                            {
                                for (int y = x + 1; y < lstProductAdditionalOptions.Count; y++)
                                {
                                    first = lstProductAdditionalOptions[x].Translations?.Where(t => t.PropertyName == "AdditionalCostOptionName" && t.LanguageCode == lstLanguage[z].Code && t.PropertyValue != null && t.PropertyValue != "").Select(t => t.PropertyValue).FirstOrDefault();
                                    second = lstProductAdditionalOptions[y].Translations?.Where(t => t.PropertyName == "AdditionalCostOptionName" && t.LanguageCode == lstLanguage[z].Code && t.PropertyValue != null && t.PropertyValue != "").Select(t => t.PropertyValue).FirstOrDefault();

                                    if (first != null && second != null)
                                    {
                                        if (first == second)
                                        {
                                            ms.AddModelError("ProductAdditionalCostOptions", "Additional Cost Option contains more than one Additional Cost Option Name.");
                                            dupl = true;
                                            // This break leaves only the innermost loop. The dupl
                                            // flag then breaks the two outer loops, so at most one
                                            // duplicate-name error is ever added.
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                break;
                            }   
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }


            // ModelStateDictionary.Count counts keys that have entries, and every entry added
            // above is an error.
            if (ms.Count > 0)
                blnIsValid = false;

            return blnIsValid;
        }
        #endregion
    }
}
