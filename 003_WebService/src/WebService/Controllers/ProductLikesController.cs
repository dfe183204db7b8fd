/*
 * Serves product likes with paging. It lists likes filtered by product, user, currency and
 * customer, reads or deletes one, validates and stores a new like, returns like statistics, and
 * offers a liked-product overview either by POSTed JSON or by query string. Paged actions start
 * from ApplyPaging("ProductLikes") in the base controller and pass its page size and index to a
 * new DataLayer.ProductLikes instance. They take the total count from the first returned row.
 * Optional numeric query values become null when absent or not integers.
 */
using DataLayer;
using Models;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using WebService.Utils;

namespace WebService.Controllers
{
    public partial class ProductLikesController : BaseController<ProductLike>
    {
        /// <summary>
        /// Gets the product likes.
        /// </summary>
        /// <returns></returns>
        public BasePagingClass<ProductLike> GetProductLikes()
        {
            // Language comes from the route; filterBatchProducts is on only for the text true in
            // any letter case.
            string language_id = RequestContext.RouteData.Values["language_id"] as string;
            bool filterBatchProducts = (HttpContext.Current.Request.QueryString["filterBatchProducts"] != null && HttpContext.Current.Request.QueryString["filterBatchProducts"].ToString().ToLower() == "true");

            int? productID = null;
            if (HttpContext.Current.Request.QueryString["productID"] != null)
            {
                int _productID;
                if (Int32.TryParse(HttpContext.Current.Request.QueryString["productID"].ToString(), out _productID))
                {
                    productID = _productID;
                }
            }
            int? userID = null;
            if (HttpContext.Current.Request.QueryString["userID"] != null)
            {
                int _userID;
                if (Int32.TryParse(HttpContext.Current.Request.QueryString["userID"].ToString(), out _userID))
                {
                    userID = _userID;
                }
            }

            int? currencyID = null;
            if (HttpContext.Current.Request.QueryString["currencyID"] != null)
            {
                int _currencyID;
                if (Int32.TryParse(HttpContext.Current.Request.QueryString["currencyID"].ToString(), out _currencyID))
                {
                    currencyID = _currencyID;
                }
            }
            int? customerID = null;
            if (HttpContext.Current.Request.QueryString["customerID"] != null)
            {
                int _customerID;
                if (Int32.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out _customerID))
                {
                    customerID = _customerID;
                }
            }
            // ApplyPaging supplies the page size and index used for the query and returns the
            // model that carries the response.
            var model = ApplyPaging("ProductLikes");
            var productLikes = new DataLayer.ProductLikes().getProductLikes(model.PageSize, model.PageIndex, language_id, productID, userID, currencyID, customerID, filterBatchProducts);
            // The total comes from the first row's TotalItemsCount, with null read as 0, and an
            // empty page gives a total of 0; a page of 20 rows whose first row says 137 reports
            // 137 items overall.
            if (productLikes.Count == 0)
            {
                model.TotalItemsCount = 0;
            }
            else
            {
                model.TotalItemsCount = productLikes[0].TotalItemsCount ?? 0;
            }

            model.ItemsCollection = productLikes;
            return model;
        }

        /// <summary>
        /// Gets the product like.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        /// <exception cref="HttpResponseException">Not Found</exception>
        public ProductLike GetProductLike(int id)
        {
            string language_id = RequestContext.RouteData.Values["language_id"] as string;
            int? currencyID = null;
            if (HttpContext.Current.Request.QueryString["currencyID"] != null)
            {
                int _currencyID;
                if (Int32.TryParse(HttpContext.Current.Request.QueryString["currencyID"].ToString(), out _currencyID))
                {
                    currencyID = _currencyID;
                }
            }
            int? customerID = null;
            if (HttpContext.Current.Request.QueryString["customerID"] != null)
            {
                int _customerID;
                if (Int32.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out _customerID))
                {
                    customerID = _customerID;
                }
            }
            // A null lookup result is logged and answered with 404, as in the other single-item
            // reads.
            var productLike = new DataLayer.ProductLikes().getProductLike(id, language_id, currencyID, customerID);
            if (productLike == null)
            {
                CommonUtils.Log4NetWriteErrorLog(HttpContext.Current.Request.HttpMethod, System.Web.HttpContext.Current.Request.Path, System.Web.HttpContext.Current.Request.Url.ToString(), "Product like not found.", HttpStatusCode.NotFound);

                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Product like not found."));
            }

            return productLike;
        }

        /// <summary>
        /// Posts the product like.
        /// </summary>
        /// <param name="productLike">The product like.</param>
        /// <returns></returns>
        public bool PostProductLike(ProductLike productLike)
        {
            System.Web.Http.ModelBinding.ModelStateDictionary error;

            // Validation fills the model-state error dictionary; on failure it is logged at
            // warning level and returned in a 400 response, and nothing is stored.
            if (!this.isProductLikeValid(productLike, out error))
            {
                CommonUtils.Log4NetWriteRequestLog(HttpContext.Current.Request.HttpMethod, System.Web.HttpContext.Current.Request.Path, System.Web.HttpContext.Current.Request.Url.ToString(), error, log4net.Core.Level.Warn);

                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, error));
            }
            // Returns the data layer's success flag for the insert.
            return new DataLayer.ProductLikes().createProductLike(productLike);
        }

        /// <summary>
        /// Deletes the product like.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public bool DeleteProductLike(int id)
        {
            // Returns the data layer's flag; no not-found handling happens here.
            return new DataLayer.ProductLikes().deleteProductLike(id);
        }

        /// <summary>
        /// POST route that returns like statistics for the request body in the route's language.
        /// </summary>
        [HttpPost]
        [Route("api/{language_id}/productlikes/stats")]
        public List<ProductLikeStatsResponse> getLikeStats(ProductLikeStatsRequest req)
        {
            string language_id = RequestContext.RouteData.Values["language_id"] as string;
            return new DataLayer.ProductLikes().getProductLikeStats(req, language_id);
        }

        /// <summary>
        /// POST variant of the overview: the whole JSON body goes to the data layer, which reads
        /// its own filters from it.
        /// </summary>
        [HttpPost]
        [Route("api/{language_id}/productlikes/LikedProductOverview")]
        public BasePagingClass<ProductLike> GetLikedProductOverview(JObject jObject)
        {
            var model = ApplyPaging("ProductLikes");
            var productLikes = new DataLayer.ProductLikes().LikedProductOverview(jObject);
            // PageSize and PageIndex from the body replace the ApplyPaging values only after the
            // data call, so they change the paging reported in the response; a non-numeric value
            // makes Convert.ToInt32 throw.
            if (jObject["PageSize"] != null)
                model.PageSize = Convert.ToInt32(jObject["PageSize"]);
            if (jObject["PageIndex"] != null)
                model.PageIndex = Convert.ToInt32(jObject["PageIndex"]);
            if (productLikes.Count == 0)
            {
                model.TotalItemsCount = 0;
            }
            else
            {
                // The first item is read as a ProductPreview to take its TotalItemsCount, with
                // null meaning 0.
                model.TotalItemsCount = ((Models.ProductPreview)productLikes[0]).TotalItemsCount ?? 0;
            }

            model.ItemsCollection = productLikes;
            return model;
        }

        /// <summary>
        /// GET variant of the overview: customer, page size, page index and the raw ProductIdManual
        /// text go to the data layer as separate arguments.
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/productlikes/LikedProductOverview")]
        public BasePagingClass<ProductLike> GetLikedProductOverview()
        {
            int? customerID = null;
            if (HttpContext.Current.Request.QueryString["customerID"] != null)
            {
                int _customerID;
                if (Int32.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out _customerID))
                {
                    customerID = _customerID;
                }
            }
            // ProductIdManual is passed as raw text and is null when absent; it is not parsed
            // here.
            string ProductIdManual = HttpContext.Current.Request.QueryString["ProductIdManual"];
            var model = ApplyPaging("ProductLikes");
            var productLikes = new DataLayer.ProductLikes().LikedProductOverview(customerID, model.PageSize, model.PageIndex, ProductIdManual);

            if (productLikes.Count == 0)
            {
                model.TotalItemsCount = 0;
            }
            else
            {
                model.TotalItemsCount = ((Models.ProductPreview)productLikes[0]).TotalItemsCount ?? 0;
            }

            model.ItemsCollection = productLikes;
            return model;
        }
    }
}
