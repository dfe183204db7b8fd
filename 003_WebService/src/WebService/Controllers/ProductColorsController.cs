/*
 * Serves product colours over Web API. The actions cover full and paginated lists, a single colour
 * or blank template, child colours of a parent, a search from a posted body, lookup by a
 * supplier's colour code, batch colours, a name lookup for autocomplete, and create, update and
 * delete. Each action reads language_id from the route and filters from the query string, then
 * calls a new DataLayer.ProductColors instance created inside that action. Create and update
 * validate through isProductColorValid and then turn the data layer's sentinel result strings into
 * 400 responses. Delete maps a false result to 400, and a missing single colour is logged and
 * answered with 404.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.ModelBinding;
using WebService.Utils;

namespace WebService.Controllers
{
    public partial class ProductColorsController : BaseController<Models.ProductColor>
    {
        /// <summary>
        /// Reads all list filters from the query string; nothing here comes from a request body.
        /// </summary>
        public List<Models.ProductColor> GetProductColors()
        {
            string languageIDstr = RequestContext.RouteData.Values["language_id"] == null ? null : RequestContext.RouteData.Values["language_id"] as string;

            // Each of these three flags is true only for the text true in any letter case; absence
            // or any other value gives false.
            bool onlyParentColors = HttpContext.Current.Request.QueryString["onlyParentColors"] != null && HttpContext.Current.Request.QueryString["onlyParentColors"].ToString().ToLower() == "true" ? true : false;
            bool includeTranslations = HttpContext.Current.Request.QueryString["translations"] != null && HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true" ? true : false;
            bool isWebshop = HttpContext.Current.Request.QueryString["isWebshop"] != null && HttpContext.Current.Request.QueryString["isWebshop"].ToString().ToLower() == "true" ? true : false;
            bool includeDeleted = QueryStringHelper.GetIncludeDeleted(HttpContext.Current);
            int? supplierID = null;
            // The four integer filters share one rule: a missing or non-numeric value becomes null
            // instead of failing the request, which leaves that filter off.
            if (HttpContext.Current.Request.QueryString["supplierID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["supplierID"].ToString(), out int supplierIDInt))
            {
                supplierID = supplierIDInt;
            }

            int? customerID = null;
            if (HttpContext.Current.Request.QueryString["customerID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out int customerIDInt))
            {
                customerID = customerIDInt;
            }

            int? productID = null;
            if (HttpContext.Current.Request.QueryString["productID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["productID"].ToString(), out int productIDInt))
            {
                productID = productIDInt;
            }

            int? userID = null;
            if (HttpContext.Current.Request.QueryString["userID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["userID"].ToString(), out int userIDInt))
            {
                userID = userIDInt;
            }

            //Request must not include any body.
            var taskList = new DataLayer.ProductColors().getProductColors(languageIDstr, includeTranslations, supplierID, customerID, productID, onlyParentColors, null, false, userID, isWebshop, includeDeleted);

            // An empty result becomes a new empty list. Otherwise every item's TotalItemsCount is
            // cleared, and the trailing ToList is what forces the lazy Select to run.
            if (taskList.Count == 0)
            {
                return new List<Models.ProductColor>();
            }
            else
            {
                //We do not need to return TotalItemsCount 
                taskList.Select(c => { c.TotalItemsCount = null; return c; }).ToList();
            }

            return taskList;
        }

        public Models.ProductColor GetProductColor(int id)
        {
            string languageIDstr = RequestContext.RouteData.Values["language_id"] == null ? null : RequestContext.RouteData.Values["language_id"] as string;
            bool includeTranslations = HttpContext.Current.Request.QueryString["translations"] != null && HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true" ? true : false;

            Models.ProductColor oProductColor;
            // Id 0 yields an unsaved template marked CreateOrUpdate with the default translations
            // for ProductColors, so a client can build a new colour. Language and translations
            // play no part in this branch.
            if (id == 0)
            {
                oProductColor = new Models.ProductColor { Action = Models.ActionOptions.CreateOrUpdate };
                
                oProductColor.Translations = new DataLayer.Translations().GetDefaultTranslations("ProductColors");
            }
            else
            {
                oProductColor = new DataLayer.ProductColors().getProductColor(id, languageIDstr, includeTranslations);
            }
                        
            // Only the lookup branch can give null here, and that request is logged and ends as
            // 404.
            if (oProductColor == null)
            {
                //Log.
                CommonUtils.Log4NetWriteErrorLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path, HttpContext.Current.Request.Url.ToString(), "Product color not found.", HttpStatusCode.NotFound);
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Product color not found."));
            }

            return oProductColor;
        }

        [HttpGet]
        [Route("api/{language_id}/childcolors/{id}")]
        public List<Models.ProductColor> GetChildColors(int id)
        {
            // Reuses getProductColors and passes id where the paginated call passes parentColorID.
            // Supplier, customer, product, user, webshop and deleted filters are fixed to null or
            // false, so query-string values for them have no effect here.
            string languageIDstr = RequestContext.RouteData.Values["language_id"] == null ? null : RequestContext.RouteData.Values["language_id"] as string;
            bool includeTranslations = HttpContext.Current.Request.QueryString["translations"] != null && HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true" ? true : false;

            //Request must not include any body.
            var taskList = new DataLayer.ProductColors().getProductColors(languageIDstr, includeTranslations, null, null, null, false, id, true, null, false ,false);

            if (taskList.Count == 0)
            {
                return new List<Models.ProductColor>();
            }

            return taskList;
        }

        [HttpPost]
        [Route("api/{language_id}/searchcolors")]
        public List<Models.ProductColor> PostSearchColors(Models.SearchRequest search)
        {
            // The posted search object goes straight to the data layer, and its result list is
            // returned as is.
            string languageIDstr = RequestContext.RouteData.Values["language_id"] == null ? null : RequestContext.RouteData.Values["language_id"] as string;
            return new DataLayer.ProductColors().getSearchColors
                (languageIDstr, search);
        }

        /// <summary>
        /// Insert a new product color record.
        /// </summary>
        /// <param name="productColor">Product Color model</param>
        /// <returns></returns>
        public string CreateProductColor(Models.ProductColor productColor)
        {
            // Holds the data layer's result string, which is either a sentinel error code or the
            // value sent back to the client.
            string returnVal = string.Empty;

            //Check if object is valid.
            if (!isProductColorValid(productColor, out ModelStateDictionary ms, true))
            {
                //Sending error message.
                CommonUtils.Log4NetWriteRequestLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path, HttpContext.Current.Request.Url.ToString(), ms);
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }

            returnVal = new DataLayer.ProductColors().createProductColor(productColor);

            // The data layer reports rule breaks as sentinel strings. Duplicate name and duplicate
            // colour code become 400 responses, and any other string is returned as the result.
            if (returnVal == "ErrorDuplicateName")
            {
                ms.AddModelError("ProductColor", "Color cannot be created because there is another color with the same name");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }
            else if (returnVal == "ErrorDuplicateColorCode")
            {
                // string.Format with no placeholders and an empty argument array returns the text
                // unchanged.
                ms.AddModelError("ProductColor", string.Format("Color cannot be created, because there is another color code with the same color code", new object[] { }));
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }

            return returnVal;
        }

        /// <summary>
        /// Update a product color record.
        /// </summary>
        /// <param name="productColor">Product Color model</param>
        /// <returns></returns>
        public string UpdateProductColor(int id, Models.ProductColor productColor)
        {
            //If the url path is different from the payload then use url path.
            string returnVal;

            //Check if object is valid.
            productColor.ProductColorID = id;
            // ProductColorID was overwritten with the route id just above, so validation and the
            // data layer both see the URL id even if the body carried another one. Unlike create,
            // the validator is called here without its third argument.
            if (!isProductColorValid(productColor, out ModelStateDictionary ms))
            {
                //Sending error message.
                CommonUtils.Log4NetWriteRequestLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path, HttpContext.Current.Request.Url.ToString(), ms);
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }

            returnVal = new DataLayer.ProductColors().updateProductColor(productColor, id);
            // Uses the same sentinel scheme as create plus ErrorRecordNotExist. A missing record
            // is reported as 400, not 404, and any other string is returned to the client.
            if (returnVal == "ErrorRecordNotExist")
            {
                ms.AddModelError("ProductColor", "Color with that ProductColorID doesn't exist in the database");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }
            else if (returnVal == "ErrorDuplicateName")
            {
                ms.AddModelError("ProductColor", "Color cannot be updated because there is another color with the same name");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }
            else if (returnVal == "ErrorDuplicateColorCode")
            {
                ms.AddModelError("ProductColor", string.Format("Color cannot be updated, because there is another color code with the same color code", new object[] { }));
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }
            return returnVal;
        }

        /// <summary>
        /// Delete a product color record.
        /// </summary>
        /// <param name="id">Product color id</param>
        /// <returns></returns>
        public bool? DeleteProductColor(int id)
        {
            ModelStateDictionary ms = new ModelStateDictionary();

            // The data layer signals a refused delete with false.
            bool result = new DataLayer.ProductColors().deleteProductColor(id);

            // A false result becomes 400 with a message about child colours, so this action
            // returns true whenever it returns at all, despite its nullable type.
            if (!result)
            {
                ms.AddModelError("ProductColor", "Delete was unsuccessful. Parent color cannot be deleted unless all child color(s) are deleted.");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }
            return result;
        }

        [HttpGet]
        [Route("api/{language_id}/productcolors/by_supplier/{supplier_id}/{supplier_color_id}")]
        public Models.ProductColor GetColorBySupplier(int supplier_id, string supplier_color_id)
        {
            Models.ProductColor oProductColor = null;

            // Maps the supplier id and the supplier's own colour code to an internal colour id,
            // which is null when there is no match.
            int? colorID = new DataLayer.ProductColors().getProductColorIDBySupplierColorID(supplier_id, supplier_color_id);



            // Loads with the language fixed to en and translations on, whatever language_id the
            // route holds. With no match, null is returned.
            if (colorID.HasValue) oProductColor = new DataLayer.ProductColors().getProductColor(colorID.Value, "en", true);

            return oProductColor;
        }

        /// <summary>
        /// Although the method is named Get, it answers POST because the request model comes from
        /// the body and is passed whole to the data layer.
        /// </summary>
        [HttpPost]
        [Route("api/{language_id}/productbatchcolors")]
        public List<Models.ProductBatchColor> GetProductBatchColors(Models.ProductBatchColorsSizesRequest request)
        {
            string languageIDstr = RequestContext.RouteData.Values["language_id"] == null ? null : RequestContext.RouteData.Values["language_id"] as string;

            var batchColors = new DataLayer.ProductColors().getProductBatchColors(languageIDstr, request);

            return batchColors;
        }


        #region Datatables Api - Pagination
        [HttpGet]
        [Route("api/{language_id}/ProductColorsWithPagination")]
        public Models.BasePagingClass<Models.ProductColor> GetProductColorsWithPagination()
        {
            string languageIDstr = RequestContext.RouteData.Values["language_id"] as string;

            bool onlyParentColors = HttpContext.Current.Request.QueryString["onlyParentColors"] != null && HttpContext.Current.Request.QueryString["onlyParentColors"].ToString().ToLower() == "true" ? true : false;
            bool includeTranslations = HttpContext.Current.Request.QueryString["translations"] != null && HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true" ? true : false;
            bool isWebshop = HttpContext.Current.Request.QueryString["isWebshop"] != null && HttpContext.Current.Request.QueryString["isWebshop"].ToString().ToLower() == "true" ? true : false;
            int? supplierID = null;
            if (HttpContext.Current.Request.QueryString["supplierID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["supplierID"].ToString(), out int supplierIDInt))
            {
                supplierID = supplierIDInt;
            }

            int? customerID = null;
            if (HttpContext.Current.Request.QueryString["customerID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out int customerIDInt))
            {
                customerID = customerIDInt;
            }

            int? productID = null;
            if (HttpContext.Current.Request.QueryString["productID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["productID"].ToString(), out int productIDInt))
            {
                productID = productIDInt;
            }

            int? userID = null;
            if (HttpContext.Current.Request.QueryString["userID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["userID"].ToString(), out int userIDInt))
            {
                userID = userIDInt;
            }

            // parentColorID and name are read through QueryStringHelper without a key name here,
            // while ShowAllColors is read by its key as a nullable bool.
            int? parentColorID = QueryStringHelper.GetInt(HttpContext.Current);
            bool? showAllColors = QueryStringHelper.GetBool(HttpContext.Current, "ShowAllColors");
            string name = QueryStringHelper.GetString(HttpContext.Current);
            
            string entityName = "ProductColor";
            // The entity name string is the only input given to ApplyPaging, which supplies
            // PageSize and PageIndex for the data layer and becomes the response object.
            var pagingObj = ApplyPaging(entityName);

            //Request must not include any body.
            var taskList = new DataLayer.ProductColors().getProductColorsWithPagination(languageIDstr, includeTranslations, supplierID, customerID, productID, onlyParentColors, parentColorID, false, userID, isWebshop, pagingObj.PageSize, pagingObj.PageIndex, showAllColors, name);

            // An empty page sets the total to 0. Otherwise the total comes from the first row,
            // because every row carries the same full match count.
            if (taskList.Count == 0)
            {
                pagingObj.TotalItemsCount = 0;
            }
            else
            {
                // For example, a page of 25 rows each holding 340 gives TotalItemsCount 340, and a
                // null count gives 0.
                pagingObj.TotalItemsCount = taskList[0].TotalItemsCount == null ? 0 : taskList[0].TotalItemsCount.Value;
                // Clears the per-row count so it appears only once, on the paging object; ToList
                // makes the lazy Select run.
                taskList.Select(c => { c.TotalItemsCount = null; return c; }).ToList();
            }
            pagingObj.ItemsCollection = taskList;

            return pagingObj;
        }
        #endregion


        [HttpGet]
        [Route("api/{language_id}/AutoCompleteColors")]
        public List<Models.ProductColor> GetColorsByName(string name)
        {
            
            string languageIDstr = RequestContext.RouteData.Values["language_id"] == null ? null : RequestContext.RouteData.Values["language_id"] as string;

            bool includeTranslations = HttpContext.Current.Request.QueryString["translations"] != null && HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true" ? true : false;
            bool includeDeleted = QueryStringHelper.GetIncludeDeleted(HttpContext.Current);
            int? supplierID = null;
            if (HttpContext.Current.Request.QueryString["supplierID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["supplierID"].ToString(), out int supplierIDInt))
            {
                supplierID = supplierIDInt;
            }

            // name is bound from the query string and sent with the language, translations,
            // supplierID and deleted filters.
            var taskList = new DataLayer.ProductColors().GetColorsByName(languageIDstr,includeTranslations, supplierID, name, includeDeleted);

            // Clears counts with no empty check; on an empty list the Select simply visits
            // nothing, and the list is returned as is.
            taskList.Select(c => { c.TotalItemsCount = null; return c; }).ToList();
            return taskList;
        }

    }
}
