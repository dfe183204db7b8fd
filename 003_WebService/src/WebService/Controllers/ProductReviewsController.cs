/*
 * Serves product reviews. It lists them with optional product and user filters, reads one by id
 * with a logged 404 on a miss, and creates or deletes one. Each action uses a new
 * DataLayer.ProductReviews instance and returns its result, with no paging, language or validation
 * step.
 */
using DataLayer;
using Models;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using WebService.Utils;

namespace WebService.Controllers
{
    public class ProductReviewsController : ApiController
    {
        /// <summary>
        /// Gets the product reviews.
        /// </summary>
        /// <returns></returns>
        public List<ProductReview> GetProductReviews()
        {
            // productID and userID each stay null when absent or not an integer, so either filter
            // can be left out.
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

            var productReviews = new DataLayer.ProductReviews().getProductReviews(productID, userID);
            // No reviews yields a new empty list; otherwise the data layer's list is returned.
            if (productReviews.Count == 0)
            {
                return new List<ProductReview>();
            }
            else
            {
                return productReviews;
            }
        }

        /// <summary>
        /// Gets the product review.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        /// <exception cref="HttpResponseException">Not Found</exception>
        public ProductReview GetProductReview(int id)
        {
            var productReview = new DataLayer.ProductReviews().getProductReview(id);
            if (productReview == null)
            {
                // A missing review is logged with the request method, path and URL before the 404
                // is thrown.
                CommonUtils.Log4NetWriteErrorLog(HttpContext.Current.Request.HttpMethod, System.Web.HttpContext.Current.Request.Path, System.Web.HttpContext.Current.Request.Url.ToString(), "Product review not found.", HttpStatusCode.NotFound);

                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Product review not found."));
            }

            return productReview;
        }

        /// <summary>
        /// Posts the product review.
        /// </summary>
        /// <param name="productReview">The product review.</param>
        /// <returns></returns>
        public bool PostProductReview(ProductReview productReview)
        {
            // The review is passed to the data layer as received, and its success flag becomes the
            // response.
            return new DataLayer.ProductReviews().createProductReview(productReview);
        }

        /// <summary>
        /// Deletes the product review.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public bool DeleteProductReview(int id)
        {
            // Returns the data layer's flag for the delete; no existence check happens first.
            return new DataLayer.ProductReviews().deleteProductReview(id);
        }
    }
}
