using DataLayer;
using Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.ModelBinding;

namespace WebService.Controllers
{
    /// <summary>
    /// Product sizes list controller
    /// </summary>
    public class ProductSizesController : BaseController<ProductSize>
    {
        /// <summary>
        /// Gets all Product Sizes.
        /// </summary>
        /// <returns>
        /// List of Product Sizes.
        /// </returns>
        public List<ProductSize> GetProductSizes()
        {
            string language_id = RequestContext.RouteData.Values["language_id"] as string;

            //Get querystring parameters
            bool translations = HttpContext.Current.Request.QueryString["translations"] != null && HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true";
            bool deleted = WebService.Utils.QueryStringHelper.GetIncludeDeleted(HttpContext.Current);                                              //Show or hide deleted items in Application.

            int? supplierID = null;
            if (HttpContext.Current.Request.QueryString["supplierID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["supplierID"].ToString(), out int superSupplierID)) { supplierID = superSupplierID; }

            //Get search from querystring
            string search = WebService.Utils.QueryStringHelper.GetString(HttpContext.Current, "search");       //Search by keyword as parameter


            //Call function
            List<ProductSize> productSizes = new ProductSizes().getProductSizes(language_id, translations, supplierID, deleted);

            //Check if result is empty
            if (productSizes.Count == 0)
            {
                return new List<ProductSize>();  //return empty collection
            }

            productSizes.Select(c => { c.TotalItemsCount = null; return c; }).ToList();

            return productSizes;
        }

        /// <summary>
        /// Gets Product Size by provided ID. If provided ID = 0, create a new Product Size with default translations.
        /// </summary>
        /// <param name="id">Product Size ID.</param>
        /// <returns>Product Size.</returns>
        /// <exception cref="HttpResponseException">If no Product Size, not found.</exception>
        public new ProductSize GetProductSize(int id)
        {
            //Get language from route
            string language_id = RequestContext.RouteData.Values["language_id"] as string;

            //Get querystring parameters
            bool translations = HttpContext.Current.Request.QueryString["translations"] != null && HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true";

            //Get Product Size
            ProductSize productSize;
            if (id == 0)
            {
                //Create new instance of Product Size with default values
                productSize = new ProductSize();
                productSize.Action = ActionOptions.Create;

                //Get default translations
                productSize.Translations = new Translations().GetDefaultTranslations("ProductSizes");
            }
            else
            {
                productSize = new ProductSizes().getProductSize(id, language_id, translations);
            }

            //Check if result is null and return 404 not found.
            if (productSize == null)
            {
                Utils.CommonUtils.Log4NetWriteErrorLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path, HttpContext.Current.Request.Url.ToString(), "Product size not found.", HttpStatusCode.NotFound);
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Product size not found."));
            }

            return productSize;
        }

        /// <summary>
        /// Create a Product Size.
        /// </summary>
        /// <param name="productSize">Product Size.</param>
        /// <returns>ID of created Product Size.</returns>
        /// <exception cref="HttpResponseException">If invalid parameters, bad request.</exception>
        public string CreateProductSize(ProductSize productSize)
        {
            string result = string.Empty;

            //validate data
            ModelStateDictionary ms;
            if (!isProductSizeValid(productSize, out ms))
            {
                //Log4Net request error
                Utils.CommonUtils.Log4NetWriteRequestLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path, HttpContext.Current.Request.Url.ToString(), ms, log4net.Core.Level.Warn);

                throw new HttpResponseException(Request.CreateErrorResponse(
                    HttpStatusCode.BadRequest, ms));
            }

            //Create Product Size
            result = new ProductSizes().createProductSize(productSize);

            //Check whether Product Size created
            if (result == "ErrorDuplicateName")
            {
                ms.AddModelError("ProductSizes", "Size cannot be created. Because there is another size with the same Name.");

                throw new HttpResponseException(Request.CreateErrorResponse(
                HttpStatusCode.BadRequest, ms));
            }

            return result;
        }

        /// <summary>
        /// Update Product Size.
        /// </summary>
        /// <param name="id">Product size ID.</param>
        /// <param name="productSize">Product size to be updated.</param>
        /// <returns>Result of the update.</returns>
        /// <exception cref="HttpResponseException">If invalid parameters, bad request.</exception>
        public string UpdateProductSize(int id, ProductSize productSize)
        {
            string result = string.Empty;
            //validate data
            ModelStateDictionary ms;
            if (!isProductSizeValid(productSize, out ms))
            {
                //Log4Net request error
                Utils.CommonUtils.Log4NetWriteRequestLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path, HttpContext.Current.Request.Url.ToString(), ms, log4net.Core.Level.Warn);

                throw new HttpResponseException(Request.CreateErrorResponse(
                    HttpStatusCode.BadRequest, ms));
            }

            //Update product size
            result = new ProductSizes().updateProductSize(productSize, id);

            //Check whether product size updated
            if (result == "ErrorDuplicateName")
            {
                ms.AddModelError("ProductSizes", "Size cannot be updated. Because there is another size with the same Name.");

                throw new HttpResponseException(Request.CreateErrorResponse(
                    HttpStatusCode.BadRequest, ms));
            }
            if (result == "ErrorRecordNotExist")
            {
                ms.AddModelError("ProductSizes", "Size with that ProductSizeID doesn't exist in the database");

                throw new HttpResponseException(Request.CreateErrorResponse(
                    HttpStatusCode.BadRequest, ms));
            }

            return result;
        }

        /// <summary>
        /// Delete Product Size.
        /// </summary>
        /// <param name="id">ID of Product size to be deleted.</param>
        /// <returns>True if deleted, false if not.</returns>
        public bool DeleteProductSize(int id)
        {
            //Delete product size
            bool isProductSizeDeleted = new ProductSizes().deleteProductSize(id);

            return isProductSizeDeleted;
        }

        private bool isProductSizeValid(ProductSize productSize, out ModelStateDictionary ms)
        {
            //set variables
            bool isValid = true;
            ms = new ModelStateDictionary();

            //check for mandatory fields
            if (productSize.Translations == null || productSize.Translations.Count == 0)
                ms.AddModelError("productSize.Translations", "Product size translations are required.");
            else 
            { 
                if (productSize.Translations.Count(x => x.PropertyName == "ProductSizeName" && x.LanguageCode == "en"
                && string.IsNullOrWhiteSpace(x.PropertyValue) == true) > 0) 
                    ms.AddModelError("productSize.Translations.ProductSizeName", "The ProductSizeName field is required for English language."); 
            }

            if (ms.Count > 0)
                isValid = false;

            return isValid;
        }


        /// <summary>
        /// Get Product Sizes by ProductID AND optional Color filter parameter
        /// </summary> 
        /// <param name="request">An <i>object</i> containg parameters, productID and colors' ID-s.</param>
        /// <returns>List of <i>ProductBatchSize</i> objects.</returns>
        [HttpPost]
        [Route("api/{language_id}/productbatchsizes")]
        public List<ProductBatchSize> GetProductBatchSizes(ProductBatchColorsSizesRequest request)
        {
            //Get language from route
            string language_id = RequestContext.RouteData.Values["language_id"] as string;

            //Call function
            List<ProductBatchSize> productSizes = new ProductSizes().getProductBatchSizes(language_id, request);                      

            return productSizes;
        }

        [HttpGet]
        [Route("api/{language_id}/ProductSizesWithPagination")]
        public BasePagingClass<ProductSize> GetProductSizesWithPagination()
        {
            string language_id = RequestContext.RouteData.Values["language_id"] as string;

            //Get querystring parameters
            bool translations = HttpContext.Current.Request.QueryString["translations"] != null && HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true";
            bool deleted = WebService.Utils.QueryStringHelper.GetIncludeDeleted(HttpContext.Current);                                              //Show or hide deleted items in Application.

            int? supplierID = null;
            if (HttpContext.Current.Request.QueryString["supplierID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["supplierID"].ToString(), out int superSupplierID)) { supplierID = superSupplierID; }

            int? sortOrder = WebService.Utils.QueryStringHelper.GetInt(HttpContext.Current, "sortOrder");       //Sortorder. If null, default order
            string search = WebService.Utils.QueryStringHelper.GetString(HttpContext.Current, "search");       //Search by keyword as parameter

            //get paging variables from PageRestrictions
            BasePagingClass<ProductSize> paging = ApplyPaging("ProductSizes");                                                                        


            //Call function
            List<ProductSize> productSizes = new ProductSizes().getProductSizesWithPagination(language_id, translations, supplierID, paging.PageSize, paging.PageIndex, sortOrder, deleted, search);

            //Check if result is empty
            if (productSizes.Count == 0)
            {
                paging.TotalItemsCount = 0;
            }
            else
             {
                paging.TotalItemsCount = productSizes[0].TotalItemsCount ?? 0;
                productSizes.Select(s => { s.TotalItemsCount = null; return s; }).ToList();
             }

            paging.ItemsCollection = productSizes;

            return paging;
        }

        [HttpGet]
        [Route("api/{language_id}/AutoCompleteSizes")]
        public List<ProductSize> GetSizesByName(string name)
        {
            string language_id = RequestContext.RouteData.Values["language_id"] as string;

            //Get querystring parameters
            bool translations = HttpContext.Current.Request.QueryString["translations"] != null && HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true";
            bool deleted = WebService.Utils.QueryStringHelper.GetIncludeDeleted(HttpContext.Current);                                              //Show or hide deleted items in Application.

            int? supplierID = null;
            if (HttpContext.Current.Request.QueryString["supplierID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["supplierID"].ToString(), out int superSupplierID)) { supplierID = superSupplierID; }

            //Call function
            List<ProductSize> productSizes = new ProductSizes().getSizesByName(language_id, translations, supplierID, name, deleted);

            productSizes.Select(s => { s.TotalItemsCount = null; return s; }).ToList();

            return productSizes;
        }
    }
}
