/*
 * Serves product properties and their options over HTTP. Each read action takes the language id
 * from the route and its filters from the query string, passes them to a new ProductProperties
 * data object, and shapes the result as a list, a single item or a paged wrapper. Create and
 * update first run isProductPropertyValid, which gathers every problem into a
 * ModelStateDictionary. The data layer then returns a string result, and known error codes in it
 * are turned into 400 responses. No state is kept between calls; everything comes from the current
 * request's HttpContext.
 */
using DataLayer;
using Models;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;
using WebService.Utils;
using System.Net;
using System.Net.Http;
using log4net;
using System.Web.Http.ModelBinding;
using log4net.Core;

namespace WebService.Controllers
{
    /// <summary>
    /// Paging setup comes from the base class through ApplyPaging, which the paginated action uses.
    /// </summary>
    public class ProductPropertiesController : BaseController<ProductProperty>
    {
        // GET: api/ProductProperties
        public List<ProductProperty> GetProductProperties()
        {
            // The `as string` cast gives null when the route has no language_id value, and that
            // null is passed on to the data layer unchanged.
            string languageID = RequestContext.RouteData.Values["language_id"] as string;
            // The flag is true only when the value lowercases to exactly "true", so "True" counts
            // but "1" or "yes" gives false, and so does leaving the parameter out.
            bool isTranslationsIncluded = HttpContext.Current.Request.QueryString["translations"] != null && HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true";
            bool includeDeleted = QueryStringHelper.GetIncludeDeleted(HttpContext.Current);
            int? supplierID = null;
            // A supplierID that is not an integer, such as "abc", fails TryParse and leaves the
            // filter null, exactly as if the parameter were left out.
            if (HttpContext.Current.Request.QueryString["supplierID"] != null)
            {
                int tempSupplierID;
                if (int.TryParse(HttpContext.Current.Request.QueryString["supplierID"].ToString(), out tempSupplierID))
                {
                    supplierID = tempSupplierID;
                }
            }
            int? productID = null;
            // productID is parsed the same lenient way as supplierID.
            if (HttpContext.Current.Request.QueryString["productID"] != null)
            {
                int tempProductID;
                if (int.TryParse(HttpContext.Current.Request.QueryString["productID"].ToString(), out tempProductID))
                {
                    productID = tempProductID;
                }
            }

            // All filters are passed positionally, so the argument order must match the data layer
            // method's parameter order.
            List<ProductProperty> lstProductProperty = new ProductProperties().getProductProperties(languageID, isTranslationsIncluded, supplierID, productID, includeDeleted);

            // An empty result is replaced by a fresh empty list, so the client receives [] in
            // either case.
            if (lstProductProperty.Count == 0)
            {
                List<ProductProperty> lstEmptyProductProperty = new List<ProductProperty>();
                return lstEmptyProductProperty;
            }

            else
            {
                return lstProductProperty;
            }
        }





        // GET: api/ProductProperties/5
        public ProductProperty GetProductProperty(int id)
        {
            // Unlike the list action, this lookup takes neither includeDeleted nor supplierID.
            string languageID = RequestContext.RouteData.Values["language_id"] as string;
            bool isTranslationsIncluded = HttpContext.Current.Request.QueryString["translations"] != null && HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true";
            int? productID = null;
            if (HttpContext.Current.Request.QueryString["productID"] != null)
            {
                int tempProductID;
                if (int.TryParse(HttpContext.Current.Request.QueryString["productID"].ToString(), out tempProductID))
                {
                    productID = tempProductID;
                }
            }
            #region If request has id=0
            ProductProperty productProperty;
            // An id of 0 skips the database and returns a blank property with Action None and the
            // default "ProductProperties" translations, as an empty object for the client to fill
            // in.
            if (id == 0)
            {
                productProperty = new ProductProperty();
                productProperty.Action = ActionOptions.None;
                productProperty.Translations = new Translations().GetDefaultTranslations("ProductProperties");
            }
            else
            {
                productProperty = new ProductProperties().getProductProperty(id, languageID, isTranslationsIncluded, productID);
            }
            #endregion
            #region productProperty not found
            // A null from the data layer is logged at error level with the method, path and URL,
            // and then answered with 404.
            if (productProperty == null)
            {
                CommonUtils.Log4NetWriteErrorLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path, HttpContext.Current.Request.Url.ToString(), "Product property not found.", HttpStatusCode.NotFound);
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Product property not found."));
            }
            #endregion      
            return productProperty;            
        }


        /// <summary>
        /// Attribute route, so the language id is a path segment, and name binds from the query
        /// string, e.g. api/en/AutoCompleteProductProperties?name=col.
        /// </summary>
        [HttpGet, Route("api/{language_id}/AutoCompleteProductProperties")]
        public List<ProductProperty> GetProductPropertiesByName(string name)
        {
            string languageID = RequestContext.RouteData.Values["language_id"] as string;
            bool isTranslationsIncluded = HttpContext.Current.Request.QueryString["translations"] != null && HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true";
            bool includeDeleted = QueryStringHelper.GetIncludeDeleted(HttpContext.Current);
            int? supplierID = null;
            if (HttpContext.Current.Request.QueryString["supplierID"] != null)
            {
                int tempSupplierID;
                if (int.TryParse(HttpContext.Current.Request.QueryString["supplierID"].ToString(), out tempSupplierID))
                {
                    supplierID = tempSupplierID;
                }
            }
            int? productID = null;
            if (HttpContext.Current.Request.QueryString["productID"] != null)
            {
                int tempProductID;
                if (int.TryParse(HttpContext.Current.Request.QueryString["productID"].ToString(), out tempProductID))
                {
                    productID = tempProductID;
                }
            }

            // Same filters as the plain list, with the search name added before includeDeleted.
            List<ProductProperty> lstProductProperty = new ProductProperties().getProductPropertiesByName(languageID, isTranslationsIncluded, supplierID, productID, name, includeDeleted);

            if (lstProductProperty.Count == 0)
            {
                List<ProductProperty> lstEmptyProductProperty = new List<ProductProperty>();
                return lstEmptyProductProperty;
            }

            else
            {
                return lstProductProperty;
            }
        }

        /// <summary>
        /// Returns one page of items plus the total count, wrapped in a BasePagingClass.
        /// </summary>
        [HttpGet, Route("api/{language_id}/ProductPropertiesWithPagination")]
        public BasePagingClass<ProductProperty> GetProductPropertiesWithPagination()
        {
            string languageID = RequestContext.RouteData.Values["language_id"] as string;
            bool isTranslationsIncluded = HttpContext.Current.Request.QueryString["translations"] != null && HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true";
            bool includeDeleted = QueryStringHelper.GetIncludeDeleted(HttpContext.Current);
            int? supplierID = null;
            if (HttpContext.Current.Request.QueryString["supplierID"] != null)
            {
                int tempSupplierID;
                if (int.TryParse(HttpContext.Current.Request.QueryString["supplierID"].ToString(), out tempSupplierID))
                {
                    supplierID = tempSupplierID;
                }
            }
            int? productID = null;
            if (HttpContext.Current.Request.QueryString["productID"] != null)
            {
                int tempProductID;
                if (int.TryParse(HttpContext.Current.Request.QueryString["productID"].ToString(), out tempProductID))
                {
                    productID = tempProductID;
                }
            }
            // The optional id and name filters are read through helper methods rather than parsed
            // inline here.
            int? id = QueryStringHelper.GetInt(HttpContext.Current);
            string name = QueryStringHelper.GetString(HttpContext.Current);
            // The wrapper supplies PageSize and PageIndex for the query, and it is also the object
            // returned to the client.
            BasePagingClass<ProductProperty> basePagingClass = ApplyPaging("ProductProperty");
            
            // Argument order differs from the other list calls: id and the paging values come
            // before includeDeleted, and name comes last.
            List<ProductProperty> lstProductProperty = new ProductProperties().getProductPropertiesWithPagination(languageID, isTranslationsIncluded, supplierID, productID, id, basePagingClass.PageSize, basePagingClass.PageIndex, includeDeleted,name);

            if (lstProductProperty.Count == 0)
            {
                basePagingClass.TotalItemsCount = 0;
            }
            else
            {

                // The total is read from the first row only, and a null counts as 0. For example,
                // a page of 10 rows with TotalItemsCount 37 gives TotalItemsCount 37 on the
                // wrapper.
                basePagingClass.TotalItemsCount = lstProductProperty[0].TotalItemsCount == null ? 0 : lstProductProperty[0].TotalItemsCount.Value;
                // Select is used for its side effect, and ToList forces it to run over every item.
                // Clearing each row's TotalItemsCount means the count appears only on the wrapper;
                // the list ToList builds is discarded because the same objects are changed in
                // place.
                lstProductProperty.Select(s => { s.TotalItemsCount = null; return s; }).ToList();
            }
            basePagingClass.ItemsCollection = lstProductProperty;
            return basePagingClass;
        }

        // POST: api/ProductProperties
        public string CreateProductProperty(ProductProperty productProperty)
        {
            string result = string.Empty;
            // isInsert true turns on the English PropertyName translation check as well as the
            // option checks.
            if (!isProductPropertyValid(true, productProperty, out var ms))
            {
                // Validation failures are logged at warning level with the whole model state
                // before the 400 is thrown.
                CommonUtils.Log4NetWriteRequestLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path, HttpContext.Current.Request.Url.ToString(), ms, Level.Warn);
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }


            // The data layer reports outcomes as strings. "ErrorDuplicateName" becomes a 400, and
            // any other string is returned as the response body.
            result = new ProductProperties().createProductProperty(productProperty);

            if (result == "ErrorDuplicateName")
            {
                // ms passed validation and so is empty here, which makes the duplicate-name
                // message the only error in the response.
                ms.AddModelError("productProperty", "Product Property cannot be created. Because there is another Product Property with the same Name.");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }

            return result;
        }

        // PUT: api/ProductProperties/5
        public string UpdateProductProperty(int id, ProductProperty productProperty)
        {
            string result = string.Empty;
            // isInsert false skips the property translation checks, so an update is validated only
            // on its options.
            if (!isProductPropertyValid(false, productProperty, out var ms))
            {
                CommonUtils.Log4NetWriteRequestLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path, HttpContext.Current.Request.Url.ToString(), ms, Level.Warn);
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }
            // The id comes from the route and the property from the request body; they are passed
            // separately.
            result = new ProductProperties().updateProductProperty(productProperty, id);
            if (result == "ErrorDuplicateName")
            {
                ms.AddModelError("productProperty", "Product Property cannot be updated. Because there is another Product Property with the same Name.");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }
            else if (result == "ErrorRecordNotExist")
            {
                // A missing record is also answered with 400, carrying this model error.
                ms.AddModelError("productProperty", "Product Property with that ProductPropertyID doesn't exist in the database");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }
           


            return result;
        }

        // DELETE: api/ProductProperties/5
        public bool DeleteProductProperty(int id)
        {
            // The data layer's boolean is returned directly; no validation or not-found response
            // happens here.
            return new ProductProperties().deleteProductProperty(id);
        }

        /// <summary>
        /// Collects all errors, except that the duplicate-name scan stops at the first duplicate it
        /// finds. The return value is simply whether ms ended up empty.
        /// </summary>
        private bool isProductPropertyValid(bool isInsert, ProductProperty productProperty, out ModelStateDictionary ms)
        {
            var isValid = true;
            ms = new ModelStateDictionary();

            if (isInsert)
            {
                if (productProperty.Translations == null || productProperty.Translations.Count == 0)
                    ms.AddModelError("productProperty.Translations", "Product property translations are required.");
                else
                {
                    // Only English PropertyName entries with a blank or whitespace value fail. If
                    // there is no "en" PropertyName entry at all, the count is 0 and this check
                    // passes.
                    int countOfEnglistTranslationPropertyNameWhichIsEmptyValue = productProperty.Translations.Count(x => x.PropertyName == "PropertyName" && x.LanguageCode=="en" && string.IsNullOrWhiteSpace(x.PropertyValue));

                    if (countOfEnglistTranslationPropertyNameWhichIsEmptyValue > 0)
                        ms.AddModelError("productProperty.Translations.PropertyName", "The PropertyName field is required for English language.");
                }
            }

            // A null option collection gets the same message as a collection whose options are all
            // marked for deletion.
            if (productProperty.ProductOptions == null)
                ms.AddModelError("productProperty.ProductOptions", "At least one option is required.");
            else
            {
                //exclude deleted options from list in order to make below validation
                List<ProductOption> lstProductOption = productProperty.ProductOptions.Where(x => x.Action != ActionOptions.Delete).ToList();
                // The checks below run on this filtered list, so the index i in error keys refers
                // to the filtered list, not the posted one. For example, if option 0 is deleted,
                // posted option 1 is reported as ProductOptions[0].
                if (lstProductOption.Count == 0)
                    ms.AddModelError("productProperty.ProductOptions", "At least one option is required.");
                else
                {

                    #region ProductPropertyOption
                    for (int i = 0; i < lstProductOption.Count; i++)
                    {
                        if (lstProductOption[i].Translations == null || lstProductOption[i].Translations.Count == 0)
                            ms.AddModelError("productProperty.ProductOptions[" + i + "].Translations", "Product option translations are required.");
                        else
                        {
                            // Same English-name rule as the property check, applied to each
                            // option's OptionName entries.
                            int countOfEnglistTranslationOptionNameWhichIsEmptyValue = lstProductOption[i].Translations.Count(x => x.PropertyName == "OptionName" && x.LanguageCode == "en" && string.IsNullOrWhiteSpace(x.PropertyValue));

                            if (countOfEnglistTranslationOptionNameWhichIsEmptyValue > 0)
                                ms.AddModelError("productProperty.ProductOptions[" + i + "].Translations.OptionName", "The OptionName field is required for English language.");
                        }
                    }
                    #endregion
                    #region ProductPropertyOption must distinct
                    // Languages are loaded from the data layer on every validation, so the
                    // duplicate check covers each language it returns.
                    List<Language> lstLanguage = new List<Language>();
                    lstLanguage = new Languages().getLanguages();

                    // Set on the first duplicate; the language and option loops check it so all
                    // three loops stop.
                    bool isBreak = false;

                    string lstDistinctRProductPropertyOption1 = "";
                    string lstDistinctRProductPropertyOption2 = "";
                    for (int j = 0; j < lstLanguage.Count; j++)
                    {
                        if (!isBreak) {

                            for (int i = 0; i < lstProductOption.Count; i++)
                            {
                                if (!isBreak)
                                {

                                    // Compares each unordered pair once by starting k after i.
                                    // With n options and L languages, at most L·n(n−1)/2
                                    // comparisons are made.
                                    for (int k = i + 1; k < lstProductOption.Count; k++)
                                    {
                                        // Options with no translations are skipped here, because
                                        // the loop above already recorded their error.
                                        if (lstProductOption[i].Translations == null || lstProductOption[k].Translations == null)
                                            continue;
                                        // Takes the first OptionName for this language whose value
                                        // is not null and not "". A whitespace-only value still
                                        // counts as a name in this comparison.
                                        lstDistinctRProductPropertyOption1 = lstProductOption[i].Translations.Where(x => x.PropertyName == "OptionName" && x.LanguageCode == lstLanguage[j].Code && x.PropertyValue != null && x.PropertyValue != "").Select(x => x.PropertyValue).FirstOrDefault();
                                        lstDistinctRProductPropertyOption2 = lstProductOption[k].Translations.Where(x => x.PropertyName == "OptionName" && x.LanguageCode == lstLanguage[j].Code && x.PropertyValue != null && x.PropertyValue != "").Select(x => x.PropertyValue).FirstOrDefault();

                                        // A pair is compared only when both options have a name in
                                        // this language. For example, "Red"/"Red" in en is a
                                        // duplicate, while "Rot" against a missing de name is
                                        // skipped.
                                        if (lstDistinctRProductPropertyOption1 != null && lstDistinctRProductPropertyOption2 != null)
                                        {
                                            // The check uses string equality, which is
                                            // case-sensitive, so "Red" and "red" are not treated
                                            // as duplicates.
                                            if (lstDistinctRProductPropertyOption1 == lstDistinctRProductPropertyOption2)
                                            {
                                                ms.AddModelError("ProductOptions", "Property Option contains more than one same Property Option Name.");
                                                isBreak = true;
                                                // Leaves only the k loop; the outer loops exit
                                                // through their isBreak checks.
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
                     #endregion
                }
            }

            // Any error recorded above, on any path, makes the result false.
            if (ms.Count > 0) isValid = false;

            return isValid;
        }

    }
}
