/*
 * Serves category data over Web API: listing, autocomplete, paged listing, webshop views, single
 * fetch, create, update, delete, company links, supplier lookups and comparison. Each action reads
 * the language from the language_id route value and its filters from the current request's query
 * string. It then hands these to a new Categories instance per call and returns that result. Paged
 * actions get PageSize and PageIndex from the inherited ApplyPaging, then move the total count
 * from the first returned row onto the paging object. Create and update run isCategoryValid first
 * and answer 400, with a logged warning, when it fails.
 */
using DataLayer;
using Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.ModelBinding;
using WebService.Utils;

namespace WebService.Controllers
{
    /// <summary>
    /// Inherits ApplyPaging with Category as the element type, so the paging objects built here are
    /// BasePagingClass&lt;Category&gt;.
    /// </summary>
    public class CategoriesController : BaseController<Category>
    {
        /// <summary>
        /// Lists categories with every filter taken from the query string, and returns the data
        /// layer's list as is, or a new empty list when it holds no items.
        /// </summary>
        public List<Category> GetCategories()
        {
            // language_id comes from the route; the as-cast gives null rather than throwing if the
            // value is missing or not a string.
            string language = RequestContext.RouteData.Values["language_id"] as string;

            // A flag is true only when its parameter equals "true" ignoring case:
            // translations=TRUE gives true, while 1, yes or an absent parameter give false. Each
            // boolean flag below is read the same way.
            bool translation = HttpContext.Current.Request.QueryString["translations"] != null &&
                              HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true" ? true : false;

            bool deleted = HttpContext.Current.Request.QueryString["deleted"] != null &&
                           HttpContext.Current.Request.QueryString["deleted"].ToString().ToLower() == "true" ? true : false;

            bool showOnlyCustomerCreatedCategories = HttpContext.Current.Request.QueryString["customerCreatedCategories"] != null &&
                           HttpContext.Current.Request.QueryString["customerCreatedCategories"].ToString().ToLower() == "true" ? true : false;

            bool include_category_wo_webshop_prod = HttpContext.Current.Request.QueryString["productsWithoutWebshop"] != null &&
                           HttpContext.Current.Request.QueryString["productsWithoutWebshop"].ToString().ToLower() == "true" ? true : false;


            bool showAssignedBatchProds = HttpContext.Current.Request.QueryString["filterBatchProducts"] != null &&
                          HttpContext.Current.Request.QueryString["filterBatchProducts"].ToString().ToLower() == "true" ? true : false;


            bool noEmptyCategories = HttpContext.Current.Request.QueryString["noEmptyCategories"] != null &&
                         HttpContext.Current.Request.QueryString["noEmptyCategories"].ToString().ToLower() == "true" ? true : false;

            // Integer filters stay null when absent or when the text is not a whole number that
            // fits in int: customerID=42 gives 42, while customerID=abc or 99999999999 gives null.
            // Bad input therefore drops the filter silently instead of failing the request.
            int? customerID = null;
            if (HttpContext.Current.Request.QueryString["customerID"] != null)
            {
                int iCustomerID;
                if (int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out iCustomerID))
                {
                    customerID = iCustomerID;
                }
            }

            int? childCustomerID = null;
            if (HttpContext.Current.Request.QueryString["childCustomerID"] != null)
            {
                int iChildCustomerID;
                if (int.TryParse(HttpContext.Current.Request.QueryString["childCustomerID"].ToString(), out iChildCustomerID))
                {
                    childCustomerID = iChildCustomerID;
                }
            }

            int? existsOnWebshopCustomerID = null;
            if (HttpContext.Current.Request.QueryString["existsOnWebshopCustomerID"] != null)
            {
                int iExistsOnWebshopCustomerID;
                if (int.TryParse(HttpContext.Current.Request.QueryString["existsOnWebshopCustomerID"].ToString(), out iExistsOnWebshopCustomerID))
                {
                    existsOnWebshopCustomerID = iExistsOnWebshopCustomerID;
                }
            }

            int? supplierID = null;
            if (HttpContext.Current.Request.QueryString["supplierID"] != null)
            {
                int iSupplierID;
                if (int.TryParse(HttpContext.Current.Request.QueryString["supplierID"].ToString(), out iSupplierID))
                {
                    supplierID = iSupplierID;
                }
            }

            int? productsWithotWebshopCustomerID = null;
            if (HttpContext.Current.Request.QueryString["productsWithoutWebshopCustomerID"] != null)
            {
                int iProductsWithotWebshopCustomerID;
                if (int.TryParse(HttpContext.Current.Request.QueryString["productsWithoutWebshopCustomerID"].ToString(), out iProductsWithotWebshopCustomerID))
                {
                    productsWithotWebshopCustomerID = iProductsWithotWebshopCustomerID;
                }
            }
            // Arguments are positional and must match getCategories' order. Flags and IDs are
            // interleaved, for example the customer-created flag sits between customerID and
            // existsOnWebshopCustomerID, so swapping two bools or two int? values would still
            // compile but filter on the wrong thing.
            List<Category> categories = new Categories().getCategories(language, 
                                                                       translation, 
                                                                       deleted, 
                                                                       customerID, 
                                                                       showOnlyCustomerCreatedCategories, 
                                                                       existsOnWebshopCustomerID, 
                                                                       childCustomerID, 
                                                                       supplierID, 
                                                                       include_category_wo_webshop_prod, 
                                                                       productsWithotWebshopCustomerID,
                                                                       showAssignedBatchProds,
                                                                       noEmptyCategories);
            // An empty result is replaced with a new empty list; a non-empty one is returned as
            // the same list instance.
            if (categories.Count == 0)
            {
                return new List<Category>();
            }
            else
            {
                return categories;
            }
        }

        /// <summary>
        /// Autocomplete uses the same query-string filters as GetCategories plus a name term. Web
        /// API binds name from the query string because it is a simple type that does not appear in
        /// the route template.
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/AutoCompleteCategories")]
        public List<Category> GetCategoriesByName(string name)
        {
            string language = RequestContext.RouteData.Values["language_id"] as string;

            bool translation = HttpContext.Current.Request.QueryString["translations"] != null &&
                              HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true" ? true : false;

            bool deleted = HttpContext.Current.Request.QueryString["deleted"] != null &&
                           HttpContext.Current.Request.QueryString["deleted"].ToString().ToLower() == "true" ? true : false;

            bool showOnlyCustomerCreatedCategories = HttpContext.Current.Request.QueryString["customerCreatedCategories"] != null &&
                           HttpContext.Current.Request.QueryString["customerCreatedCategories"].ToString().ToLower() == "true" ? true : false;

            bool include_category_wo_webshop_prod = HttpContext.Current.Request.QueryString["productsWithoutWebshop"] != null &&
                           HttpContext.Current.Request.QueryString["productsWithoutWebshop"].ToString().ToLower() == "true" ? true : false;

            bool showAssignedBatchProds = HttpContext.Current.Request.QueryString["filterBatchProducts"] != null &&
                          HttpContext.Current.Request.QueryString["filterBatchProducts"].ToString().ToLower() == "true" ? true : false;

            bool noEmptyCategories = HttpContext.Current.Request.QueryString["noEmptyCategories"] != null &&
                         HttpContext.Current.Request.QueryString["noEmptyCategories"].ToString().ToLower() == "true" ? true : false;

            int? customerID = null;
            if (HttpContext.Current.Request.QueryString["customerID"] != null)
            {
                int iCustomerID;
                if (int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out iCustomerID))
                {
                    customerID = iCustomerID;
                }
            }

            int? childCustomerID = null;
            if (HttpContext.Current.Request.QueryString["childCustomerID"] != null)
            {
                int iChildCustomerID;
                if (int.TryParse(HttpContext.Current.Request.QueryString["childCustomerID"].ToString(), out iChildCustomerID))
                {
                    childCustomerID = iChildCustomerID;
                }
            }

            int? existsOnWebshopCustomerID = null;
            if (HttpContext.Current.Request.QueryString["existsOnWebshopCustomerID"] != null)
            {
                int iExistsOnWebshopCustomerID;
                if (int.TryParse(HttpContext.Current.Request.QueryString["existsOnWebshopCustomerID"].ToString(), out iExistsOnWebshopCustomerID))
                {
                    existsOnWebshopCustomerID = iExistsOnWebshopCustomerID;
                }
            }

            int? supplierID = null;
            if (HttpContext.Current.Request.QueryString["supplierID"] != null)
            {
                int iSupplierID;
                if (int.TryParse(HttpContext.Current.Request.QueryString["supplierID"].ToString(), out iSupplierID))
                {
                    supplierID = iSupplierID;
                }
            }

            int? productsWithotWebshopCustomerID = null;
            if (HttpContext.Current.Request.QueryString["productsWithoutWebshopCustomerID"] != null)
            {
                int iProductsWithotWebshopCustomerID;
                if (int.TryParse(HttpContext.Current.Request.QueryString["productsWithoutWebshopCustomerID"].ToString(), out iProductsWithotWebshopCustomerID))
                {
                    productsWithotWebshopCustomerID = iProductsWithotWebshopCustomerID;
                }
            }
            // name goes last, after the same twelve values GetCategories sends, in the same order.
            List<Category> categories = new Categories().getCategoriesByName(language,
                                                                       translation,
                                                                       deleted,
                                                                       customerID,
                                                                       showOnlyCustomerCreatedCategories,
                                                                       existsOnWebshopCustomerID,
                                                                       childCustomerID,
                                                                       supplierID,
                                                                       include_category_wo_webshop_prod,
                                                                       productsWithotWebshopCustomerID,
                                                                       showAssignedBatchProds,
                                                                       noEmptyCategories,
                                                                       name);
            if (categories.Count == 0)
            {
                return new List<Category>();
            }
            else
            {
                return categories;
            }
        }

        /// <summary>
        /// Sends the data layer's JSON string as the body with UTF-8 and application/json. This
        /// bypasses content negotiation and the formatters, so the text reaches the client exactly
        /// as produced.
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/CategoriesWithPaginationJSON")]
        public HttpResponseMessage GetCategoriesWithPaginationJSON()
        {
            string language = RequestContext.RouteData.Values["language_id"] as string;

            bool translation = HttpContext.Current.Request.QueryString["translations"] != null &&
                              HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true" ? true : false;

            // Unlike GetCategories, the deleted flag and ParentID are read through
            // QueryStringHelper, so their parsing follows that helper rather than the "true"
            // comparison used above.
            bool deleted = QueryStringHelper.GetIncludeDeleted(HttpContext.Current);

            int? customerID = null;
            if (HttpContext.Current.Request.QueryString["customerID"] != null)
            {
                int iCustomerID;
                if (int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out iCustomerID))
                {
                    customerID = iCustomerID;
                }
            }
            int? parentID = QueryStringHelper.GetInt(HttpContext.Current, "ParentID");
            // No explicit index or size is passed, so ApplyPaging reads pageSize and pageIndex
            // from the query string, with defaults of 20 and 1.
            BasePagingClass<Category> basePagingClassObj = ApplyPaging("Category");
            string response = new Categories().getCategoriesWithPaginationJSON(language, translation, deleted, parentID, customerID, basePagingClassObj.PageSize, basePagingClassObj.PageIndex);
            var res = Request.CreateResponse(HttpStatusCode.OK);
            res.Content = new StringContent(response.ToString(), System.Text.Encoding.UTF8, "application/json");
            return res;
        }

        /// <summary>
        /// Returns one BasePagingClass&lt;Category&gt; that carries the page settings, the total
        /// count and the page's items, for Web API to serialize.
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/CategoriesWithPagination")]
        public BasePagingClass<Category> GetCategoriesWithPagination()
        {
            string language = RequestContext.RouteData.Values["language_id"] as string;

            bool translation = HttpContext.Current.Request.QueryString["translations"] != null &&
                              HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true" ? true : false;

            bool deleted = QueryStringHelper.GetIncludeDeleted(HttpContext.Current);

            int? customerID = null;
            if (HttpContext.Current.Request.QueryString["customerID"] != null)
            {
                int iCustomerID;
                if (int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out iCustomerID))
                {
                    customerID = iCustomerID;
                }
            }
            int? parentID = QueryStringHelper.GetInt(HttpContext.Current, "ParentID");
            // language_code is read apart from the language_id route value and is passed as the
            // last argument to the data layer.
            string language_code = QueryStringHelper.GetString(HttpContext.Current, "language_code");

            BasePagingClass<Category> basePagingClassObj = ApplyPaging("Category");
            List<Category> categories = new Categories().getCategoriesWithPagination(language, translation, deleted, parentID, customerID, basePagingClassObj.PageSize, basePagingClassObj.PageIndex, language_code);
            // The total row count comes from the first item's TotalItemsCount, with null read as
            // 0, and an empty page reports 0. For example, three items whose first carries 57 give
            // TotalItemsCount 57.
            if (categories.Count == 0)
            {
                basePagingClassObj.TotalItemsCount = 0;
            }
            else
            {
                basePagingClassObj.TotalItemsCount = categories[0].TotalItemsCount.HasValue ? categories[0].TotalItemsCount.Value : 0;
                // Select with ToList runs the lambda only for its side effect: it sets
                // TotalItemsCount to null on every item in place, so the count appears once on the
                // paging object and not on each item. The list that ToList builds is not kept.
                categories.Select(s => { s.TotalItemsCount = null; return s; }).ToList();
            }
            basePagingClassObj.ItemsCollection = categories;
            return basePagingClassObj;
        }

        [HttpGet]
        [Route("api/{language_id}/webshopcategories")]
        public List<Category> GetWebshopCategories()
        {
            string language = RequestContext.RouteData.Values["language_id"] as string;

            int? customerID = null;
            if (HttpContext.Current.Request.QueryString["customerID"] != null)
            {
                int iCustomerID;
                if (int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out iCustomerID))
                {
                    customerID = iCustomerID;
                }
            }
            // customerID is required here. An absent or non-numeric value ends in a 400 response
            // with a message, thrown before any data access.
            if (customerID == null)
            {
                throw new HttpResponseException(Request.CreateErrorResponse(System.Net.HttpStatusCode.BadRequest, "customerID parameter is required."));
            }

            int? userID = null;
            if (HttpContext.Current.Request.QueryString["userID"] != null)
            {
                int iUserID;
                if (int.TryParse(HttpContext.Current.Request.QueryString["userID"].ToString(), out iUserID))
                {
                    userID = iUserID;
                }
            }

            int? campaignID = null;
            // The key is written CampaignId, but the collection behind Request.QueryString
            // compares keys without regard to case, so campaignid also matches.
            if (HttpContext.Current.Request.QueryString["CampaignId"] != null)
            {
                int iCampaignId;
                if (int.TryParse(HttpContext.Current.Request.QueryString["CampaignId"].ToString(), out iCampaignId))
                {
                    campaignID = iCampaignId;
                }
            }

            // IsChildShop uses Convert.ToBoolean, which accepts only true or false in any case,
            // with surrounding spaces allowed. It throws FormatException for anything else, such
            // as 1 or yes, and an absent parameter means false.
            bool isChildShop = HttpContext.Current.Request.QueryString["IsChildShop"] != null ? Convert.ToBoolean(HttpContext.Current.Request.QueryString["IsChildShop"]) : false;
            // Passes null for the product tag list, which only the POST variant supplies.
            List<Category> categories = new Categories().getWebshopCategories(language, customerID.Value, userID, null, isChildShop, campaignID);
            if (categories.Count == 0)
            {
                return new List<Category>();
            }
            else
            {
                return categories;
            }
        }

        /// <summary>
        /// POST on the same route as GetWebshopCategories, where the HTTP verb picks the action;
        /// the product tag IDs are bound from the request body.
        /// </summary>
        [HttpPost]
        [Route("api/{language_id}/webshopcategories")]
        public List<Category> GetWebshopCategoriesWithTags(List<int> productTagIDs)
        {
            string language = RequestContext.RouteData.Values["language_id"] as string;

            int? customerID = null;
            if (HttpContext.Current.Request.QueryString["customerID"] != null)
            {
                int iCustomerID;
                if (int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out iCustomerID))
                {
                    customerID = iCustomerID;
                }
            }
            if (customerID == null)
            {
                throw new HttpResponseException(Request.CreateErrorResponse(System.Net.HttpStatusCode.BadRequest, "customerID parameter is required."));
            }

            int? userID = null;
            if (HttpContext.Current.Request.QueryString["userID"] != null)
            {
                int iUserID;
                if (int.TryParse(HttpContext.Current.Request.QueryString["userID"].ToString(), out iUserID))
                {
                    userID = iUserID;
                }
            }

            // Calls the same getWebshopCategories as the GET route, but with the body's tag IDs,
            // isChildShop fixed to false and no campaign.
            List<Category> categories = new Categories().getWebshopCategories(language, customerID.Value, userID, productTagIDs, false, null);
            if (categories.Count == 0)
            {
                return new List<Category>();
            }
            else
            {
                return categories;
            }
        }

        [HttpGet]
        [Route("api/{language_id}/categories/{id}")]
        public Category GetCategory(int id)
        {
            string language = RequestContext.RouteData.Values["language_id"] as string;

            bool translation = HttpContext.Current.Request.QueryString["translations"] != null &&
                              HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true" ? true : false;

            bool deleted = HttpContext.Current.Request.QueryString["deleted"] != null &&
                           HttpContext.Current.Request.QueryString["deleted"].ToString().ToLower() == "true" ? true : false;


            bool include_category_wo_webshop_prod = HttpContext.Current.Request.QueryString["productsWithoutWebshop"] != null &&
                           HttpContext.Current.Request.QueryString["productsWithoutWebshop"].ToString().ToLower() == "true" ? true : false;

            bool filterBatchProducts = HttpContext.Current.Request.QueryString["filterBatchProducts"] != null &&
                           HttpContext.Current.Request.QueryString["filterBatchProducts"].ToString().ToLower() == "true" ? true : false;

            int? customerID = null;
            if (HttpContext.Current.Request.QueryString["customerID"] != null)
            {
                int iCustomerID;
                if (int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out iCustomerID))
                {
                    customerID = iCustomerID;
                }
            }
            int? supplierID = null;
            if (HttpContext.Current.Request.QueryString["supplierID"] != null)
            {
                int iSupplierID;
                if (int.TryParse(HttpContext.Current.Request.QueryString["supplierID"].ToString(), out iSupplierID))
                {
                    supplierID = iSupplierID;
                }
            }

            int? productsWithotWebshopCustomerID = null;
            if (HttpContext.Current.Request.QueryString["productsWithoutWebshopCustomerID"] != null)
            {
                int iProductsWithotWebshopCustomerID;
                if (int.TryParse(HttpContext.Current.Request.QueryString["productsWithoutWebshopCustomerID"].ToString(), out iProductsWithotWebshopCustomerID))
                {
                    productsWithotWebshopCustomerID = iProductsWithotWebshopCustomerID;
                }
            }
            Category category = null;

            // An id of 0 builds a blank category marked for insert, with default translations for
            // Categories, and does not look up stored data. Any other id is fetched with the
            // query-string filters read above.
            if (id == 0)
            {
                category = new Category();

                category.Action = ActionOptions.Insert;

                category.Translations = new Translations().GetDefaultTranslations("Categories");
            }
            else
            {
                category = new Categories().getCategory(id, language, translation, deleted, customerID, supplierID, include_category_wo_webshop_prod, productsWithotWebshopCustomerID, filterBatchProducts);
            }

            // When the lookup returns null, the action throws rather than returning null.
            if (category == null)
            {
                throw new Exception("Category doesn't Exist.");
            }
            return category;
        }

        /// <summary>
        /// Validates before calling createCategory. On failure it logs the request method, path,
        /// URL and model errors at Warn level, then throws so that Web API returns 400 with the
        /// model state as the error body. Otherwise it returns createCategory's int? result
        /// unchanged.
        /// </summary>
        public int? CreateCategory(Category category)
        {
            ModelStateDictionary ms;
            if (!isCategoryValid(category, out ms))
            {
                CommonUtils.Log4NetWriteRequestLog(System.Web.HttpContext.Current.Request.HttpMethod,
                                    HttpContext.Current.Request.Path,
                                    System.Web.HttpContext.Current.Request.Url.ToString(),
                                    ms, log4net.Core.Level.Warn);
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }
            return new Categories().createCategory(category);
        }

        /// <summary>
        /// Uses the same validation, logging and 400 path as CreateCategory; the route id is passed
        /// to updateCategory separately from the body.
        /// </summary>
        [HttpPost]
        [Route("api/{language_id}/categories/{id}")]
        public bool UpdateCategory(int id, Category category)
        {
            ModelStateDictionary ms;
            if (!isCategoryValid(category, out ms))
            {
                CommonUtils.Log4NetWriteRequestLog(System.Web.HttpContext.Current.Request.HttpMethod,
                                    HttpContext.Current.Request.Path,
                                    System.Web.HttpContext.Current.Request.Url.ToString(),
                                    ms, log4net.Core.Level.Warn);
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }
            return new Categories().updateCategory(category, id);
        }

        /// <summary>
        /// Status ends true exactly when deleteCategory returns a non-empty string, which is then
        /// copied into ResponseMessage. A null or empty result leaves Status false and the message
        /// empty.
        /// </summary>
        [HttpDelete]
        [Route("api/{language_id}/categories/{id}")]
        public DeleteCategoriesResponse DeleteCategory(int id)
        {
            DeleteCategoriesResponse deleteCategoriesResponse = new DeleteCategoriesResponse { Status = false, ResponseMessage = string.Empty };
            string errMessage = string.Empty;
            try
            {
                errMessage = new Categories().deleteCategory(id);
                if (!string.IsNullOrEmpty(errMessage))
                {
                    deleteCategoriesResponse.Status = true;
                    deleteCategoriesResponse.ResponseMessage = errMessage;
                }
                else
                {
                    deleteCategoriesResponse.Status = false;
                    deleteCategoriesResponse.ResponseMessage = string.Empty;
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
            return deleteCategoriesResponse;
        }

        /// <summary>
        /// Two POST overloads differ only by route. Without a parent segment the link is added with
        /// a null parent; with it, the given parent category is passed.
        /// </summary>
        [HttpPost]
        [Route("api/{language_id}/categories/{category_id}/{customer_id}")]
        public bool AddCompanyCategory(int category_id, int customer_id)
        {
            return new Categories().addCompanyCategory(category_id, customer_id, null);
        }

        [HttpPost]
        [Route("api/{language_id}/categories/{category_id}/{customer_id}/{parentcategory_id}")]
        public bool AddCompanyCategory(int category_id, int customer_id, int parentcategory_id)
        {
            return new Categories().addCompanyCategory(category_id, customer_id, parentcategory_id);
        }

        /// <summary>
        /// DELETE on the same template as the two-segment AddCompanyCategory, so only the HTTP verb
        /// decides which of the two actions runs.
        /// </summary>
        [HttpDelete]
        [Route("api/{language_id}/categories/{category_id}/{customer_id}")]
        public bool RemoveCompanyCategory(int category_id, int customer_id)
        {
            return new Categories().removeCompanyCategory(category_id, customer_id);
        }

        /// <summary>
        /// Collects errors in a fresh ModelStateDictionary and reports valid only when none were
        /// added. Translations must be non-null and non-empty. After that, any translation with
        /// PropertyName CategoryName and LanguageCode en whose value is null, empty or whitespace
        /// adds an error. The string comparisons are exact, so a list with no en CategoryName entry
        /// at all, or one coded EN, passes. Example: [{CategoryName, en, " "}] fails, while
        /// [{CategoryName, de, "X"}] passes.
        /// </summary>
        private bool isCategoryValid(Category category, out ModelStateDictionary ms)
        {
            bool isValid = true;
            ms = new ModelStateDictionary();

            if(category.Translations == null || category.Translations.Count == 0)
                ms.AddModelError("category.Translations", "Category translations are required.");
            else
            {
                if (category.Translations.Count(x => x.PropertyName == "CategoryName" && x.LanguageCode == "en" && string.IsNullOrWhiteSpace(x.PropertyValue)) > 0)
                    ms.AddModelError("category.Translations.CategoryName", "The CategoryName field is required for English language.");
            }

            if (ms.Count > 0)
                isValid = false;

            return isValid;
        }

        /// <summary>
        /// Maps a supplier's own category code to a local category ID. It then loads that category
        /// in English with translations and deleted categories included, and no customer, supplier
        /// or batch filter, following getCategory's argument order in GetCategory. The route
        /// language_id is not used, and null is returned when no mapping exists.
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/categories/by_supplier/{supplier_id}/{supplier_category_id}")]
        public Category GetCategoryBySupplier(int supplier_id, string supplier_category_id)
        {
            Category category = null;

            int? categoryID = new Categories().getCategoryIDBySupplierCategoryID(supplier_id, supplier_category_id);

            if (categoryID.HasValue)
                category = new Categories().getCategory(categoryID.Value, "en", true, true, null, null, false, null, false);

            return category;
        }

        /// <summary>
        /// Takes a CategoriesCompare from the request body and returns the one the data layer
        /// produces for the route language.
        /// </summary>
        [HttpPost]
        [Route("api/{language_id}/comparecategories")]
        public CategoriesCompare CompareCategories(CategoriesCompare cc)
        {
            string language = RequestContext.RouteData.Values["language_id"] as string;

            return new Categories().compareCategories(language, cc);
        }

        /// <summary>
        /// Does the same lookup as GetCategoryBySupplier, except that the category is loaded in the
        /// route's language_id instead of fixed English.
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/categories/by_supplier_translation/{supplier_id}/{supplier_category_id}")]
        public Category GetCategoryBySupplierExt(int supplier_id, string supplier_category_id)
        {
            Category category = null;
            string language = RequestContext.RouteData.Values["language_id"] as string;

            int? categoryID = new Categories().getCategoryIDBySupplierCategoryID(supplier_id, supplier_category_id);

            if (categoryID.HasValue)
                category = new Categories().getCategory(categoryID.Value, language, true, true, null, null, false, null, false);

            return category;
        }

        /// <summary>
        /// Combines GetCategories' full filter set with paging and returns the same shape as
        /// GetCategoriesWithPagination.
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/FetchCategoriesWithPagination")]
        public BasePagingClass<Category> FetchCategoriesWithPagination()
        {
            string language = RequestContext.RouteData.Values["language_id"] as string;
            // Flags and IDs below are parsed exactly as in GetCategories.
            bool translation = HttpContext.Current.Request.QueryString["translations"] != null &&
                              HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true" ? true : false;

            bool deleted = HttpContext.Current.Request.QueryString["deleted"] != null &&
                           HttpContext.Current.Request.QueryString["deleted"].ToString().ToLower() == "true" ? true : false;

            bool showOnlyCustomerCreatedCategories = HttpContext.Current.Request.QueryString["customerCreatedCategories"] != null &&
                           HttpContext.Current.Request.QueryString["customerCreatedCategories"].ToString().ToLower() == "true" ? true : false;

            bool include_category_wo_webshop_prod = HttpContext.Current.Request.QueryString["productsWithoutWebshop"] != null &&
                           HttpContext.Current.Request.QueryString["productsWithoutWebshop"].ToString().ToLower() == "true" ? true : false;

            bool showAssignedBatchProds = HttpContext.Current.Request.QueryString["filterBatchProducts"] != null &&
                          HttpContext.Current.Request.QueryString["filterBatchProducts"].ToString().ToLower() == "true" ? true : false;

            bool noEmptyCategories = HttpContext.Current.Request.QueryString["noEmptyCategories"] != null &&
                         HttpContext.Current.Request.QueryString["noEmptyCategories"].ToString().ToLower() == "true" ? true : false;

            int? customerID = null;
            if (HttpContext.Current.Request.QueryString["customerID"] != null)
            {
                int iCustomerID;
                if (int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out iCustomerID))
                {
                    customerID = iCustomerID;
                }
            }

            int? childCustomerID = null;
            if (HttpContext.Current.Request.QueryString["childCustomerID"] != null)
            {
                int iChildCustomerID;
                if (int.TryParse(HttpContext.Current.Request.QueryString["childCustomerID"].ToString(), out iChildCustomerID))
                {
                    childCustomerID = iChildCustomerID;
                }
            }

            int? existsOnWebshopCustomerID = null;
            if (HttpContext.Current.Request.QueryString["existsOnWebshopCustomerID"] != null)
            {
                int iExistsOnWebshopCustomerID;
                if (int.TryParse(HttpContext.Current.Request.QueryString["existsOnWebshopCustomerID"].ToString(), out iExistsOnWebshopCustomerID))
                {
                    existsOnWebshopCustomerID = iExistsOnWebshopCustomerID;
                }
            }

            int? supplierID = null;
            if (HttpContext.Current.Request.QueryString["supplierID"] != null)
            {
                int iSupplierID;
                if (int.TryParse(HttpContext.Current.Request.QueryString["supplierID"].ToString(), out iSupplierID))
                {
                    supplierID = iSupplierID;
                }
            }

            int? productsWithotWebshopCustomerID = null;
            if (HttpContext.Current.Request.QueryString["productsWithoutWebshopCustomerID"] != null)
            {
                int iProductsWithotWebshopCustomerID;
                if (int.TryParse(HttpContext.Current.Request.QueryString["productsWithoutWebshopCustomerID"].ToString(), out iProductsWithotWebshopCustomerID))
                {
                    productsWithotWebshopCustomerID = iProductsWithotWebshopCustomerID;
                }
            }

            BasePagingClass<Category> basePagingClassObj = ApplyPaging("Category");

            // A page size of 20 is raised to 100. Since 20 is also ApplyPaging's default, this
            // covers both a missing pageSize and an explicit pageSize=20; any other value, such as
            // 50, is kept.
            if (basePagingClassObj.PageSize == 20)
            {
                basePagingClassObj.PageSize = 100;
            }

            List<Category> categories = new Categories().FetchCategoriesWithPagination(
                language,
                translation,
                deleted,
                customerID,
                showOnlyCustomerCreatedCategories,
                existsOnWebshopCustomerID,
                childCustomerID,
                supplierID,
                include_category_wo_webshop_prod,
                productsWithotWebshopCustomerID,
                showAssignedBatchProds,
                noEmptyCategories,
                basePagingClassObj.PageSize,
                basePagingClassObj.PageIndex);


            if (categories.Count == 0)
            {
                basePagingClassObj.TotalItemsCount = 0;
            }
            else
            {
                // The total comes from the first item's TotalItemsCount, with null read as 0. Each
                // item's copy is then cleared in place, as in GetCategoriesWithPagination.
                basePagingClassObj.TotalItemsCount = basePagingClassObj.TotalItemsCount = categories[0].TotalItemsCount.HasValue ? categories[0].TotalItemsCount.Value : 0;

                categories.Select(p => { p.TotalItemsCount = null; return p; }).ToList();
            }
            basePagingClassObj.ItemsCollection = categories;
            return basePagingClassObj;
        }

        /// <summary>
        /// Returns the DataTable from GetPackingInfo directly and leaves its serialization to Web
        /// API's formatters.
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/Categories/PackingType")]
        public DataTable GetPackingType()
        {
            return new Categories().GetPackingInfo();
        }
    }
}
