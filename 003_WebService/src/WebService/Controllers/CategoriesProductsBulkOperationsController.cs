/*
 * Exposes POST endpoints that check bulk copy, remove, remove-check and child-webshop visibility
 * requests for categories and products, then pass each accepted request to a new
 * DataLayer.CategoriesProductsBulkOperations instance. Each endpoint starts from a response with
 * Status false and an empty Message. It runs its checks in order and returns at the first one that
 * fails, so only one message is reported. After the checks, the data layer's string decides the
 * outcome: non-empty text becomes the Message with Status true, while null or empty leaves Status
 * false with an empty Message. The batch count endpoint returns the data layer list directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Models;
using log4net;

namespace WebService.Controllers
{
    public class CategoriesProductsBulkOperationsController : ApiController
    {
        /// <summary>
        /// Copy endpoint with six rejection rules, each tested only when all earlier ones passed,
        /// so a request that breaks several rules gets the message of the first. A request reaches
        /// the data layer only when it selects something, has a destination category wherever
        /// products need one, and avoids the category shapes and LP/web shop direction the rules
        /// refuse.
        /// </summary>
        [HttpPost]
        [Route("api/{language_id}/CategoriesProductsBulkCopy")]
        public ProductsBulkCopyResponse PostCategoriesProductsBulkCopyRequest(CategoriesProductsBulkCopyRequest request)
        {
            ProductsBulkCopyResponse response = new ProductsBulkCopyResponse() { Status = false, Message = string.Empty };
            string messageSpLog = string.Empty;

            // validate request
            // no prodduct or category selected
            if ((request.Categories == null || request.Categories.Count == 0)
                && (request.Products == null || request.Products.Count == 0))
            {
                // Reached only when both lists are null or empty; a null list and an empty list
                // are treated the same.
                response.Status = false;
                response.Message = "No categories or products selected to copy.";
                return response;
            }

            // exclude categories without including sub-categories and products
            if ((request.ExcludeCategories == true) && (request.IncludeProducts == false)
                && (request.IncludeSubcategories == false))
            {
                // With the selected categories excluded and neither products nor sub-categories
                // included, the copy would have no content, so it is refused before the data layer
                // is called.
                response.Status = false;
                response.Message = "If you exclude selected categories from copying but don't include sub-categories or products, there is nothing to copy.";
                return response;
            }

            // products to be copied require destination category
            if ((!request.DestinationCategoryID.HasValue) && (request.Products != null) && (request.Products.Count > 0))
            {
                // Any explicitly selected product needs DestinationCategoryID, even when
                // categories are selected as well; for example two products and no destination
                // fail here.
                response.Status = false;
                response.Message = "Destination category to which selected products should be copied is not supplied.";
                return response;
            }

            // products from selected categories to be copied require destination category
            if ((!request.DestinationCategoryID.HasValue) && (request.ExcludeCategories == true) && (request.IncludeProducts == true)
                && (request.Categories != null) && (request.Categories.Count > 0))
            {
                // Excluding the selected categories while including their products means those
                // products must be placed somewhere else, so a destination category is required;
                // with ExcludeCategories false this rule does not apply.
                response.Status = false;
                response.Message = "Destination category to which products from selected categories should be copied is not supplied.";
                return response;
            }

            // subcategories cannot be copied to existing destination category
            if ((request.DestinationCategoryID.HasValue) && (request.ExcludeCategories == false) && (request.IncludeSubcategories == true)
                && (request.Categories != null) && (request.Categories.Count > 0))
            {
                // Copying whole categories with their sub-categories under an existing category
                // would add a third level, so this combination is refused whenever a destination
                // category is given.
                response.Status = false;
                response.Message = "Copying categories with their sub-categories to existing destination category is not supported because system supports only two levels of categories. "
                    + "Categories with their sub-categories can only be copied to the root of the web shop / Link Platform.";
                return response;
            }

            // cannot copy categories from webshop to LP
            if ((!request.DestinationCustomerID.HasValue) && (request.SourceCustomerID.HasValue) && (request.Categories != null) && (request.Categories.Count > 0))
            {
                // A missing DestinationCustomerID with a SourceCustomerID present is the web shop
                // to LP direction, which is refused for categories; product-only copies in that
                // direction are not stopped by this rule.
                response.Status = false;
                response.Message = "Copying categories from web shop to Link Platform is not supported. It is only supported to copy categories to Link Platform from Link Platform itself.";
                return response;
            }

            // validate request -- OK!
            string data = new DataLayer.CategoriesProductsBulkOperations().BulkCopyCategoriesAndProducts(request);
            // Only a non-empty string from the data layer counts as success, and that text is
            // passed back unchanged as the message.
            if (!string.IsNullOrEmpty(data))
            {
                response.Status = true;
                response.Message = data;
            }
            else
            {
                response.Status = false;
                response.Message = "";
            }

            return response;
        }

        /// <summary>
        /// Pre-check run before a remove. It returns an empty result, a confirmation prompt, or the
        /// data layer's check text. Status false with text here is a question for the user, not a
        /// validation error.
        /// </summary>
        [HttpPost]
        [Route("api/{language_id}/CategoriesProductsBulkRemoveCheckProducts")]
        public ProductsBulkRemoveResponse PostCategoriesProductsBulkRemoveCheckProductsRequest(CategoriesProductsBulkRemoveRequest request)
        {
            ProductsBulkRemoveResponse response = new ProductsBulkRemoveResponse() { Status = false, Message = string.Empty };
            string messageSpLog = string.Empty;

            // validate request
            // no prodduct or category selected
            if ((request.Categories == null || request.Categories.Count == 0)
                && (request.Products == null || request.Products.Count == 0))
            {
                response.Status = false;
                response.Message = string.Empty;
                return response;
            }

            // validate request
            // no products selected for remove or remove contains categories (do not check if customer is webshop for delete endpoint)
            if ((request.Products == null || request.Products.Count == 0) && request.CustomerID == null)
            {
                response.Status = false;
                // Category-only checks for LP (CustomerID null) end here with no message; the
                // remove endpoint rejects the same case with an explicit message.
                response.Message = string.Empty;
                return response;
            }

            // removing specific products from all categories
            if ((request.Products != null && request.Products.Count > 0) && request.CategoryID == null)
            {
                // LP or webshop
                if (request.CustomerID == null)
                {
                    // Products with no CategoryID are taken out of every category, so the caller
                    // gets a warning prompt and the data layer check is skipped; the wording
                    // depends only on LP (CustomerID null) versus web shop.
                    response.Status = false;
                    response.Message = "Product(s) which you are about to remove from LINK Platform will be removed from all LINK Platform categories and will not be available on LINK Platform any more. Are you sure you want to do this?";
                    return response;
                }
                else
                {
                    response.Status = false;
                    response.Message = "Product(s) which you are about to remove from web shop will be removed from all web shop categories and will not be available on web shop any more. Are you sure you want to do this?";
                    return response;
                }
            }

            // validate request -- OK!
            string data = new DataLayer.CategoriesProductsBulkOperations().BulkRemoveCheckProducts(request);
            // Reached only for product removals tied to a CategoryID, or for category-only checks
            // that carry a CustomerID.
            if (!string.IsNullOrEmpty(data))
            {
                response.Status = true;
                response.Message = data;
            }
            else
            {
                response.Status = false;
                response.Message = string.Empty;
            }

            return response;
        }

        /// <summary>
        /// Performs the remove after the same first two checks as the check endpoint, but with
        /// explicit messages. It has no all-categories warning, so products without a CategoryID go
        /// straight to the data layer.
        /// </summary>
        [HttpPost]
        [Route("api/{language_id}/CategoriesProductsBulkRemove")]
        public ProductsBulkRemoveResponse PostCategoriesProductsBulkRemoveRequest(CategoriesProductsBulkRemoveRequest request)
        {
            ProductsBulkRemoveResponse response = new ProductsBulkRemoveResponse() { Status = false, Message = string.Empty };
            string messageSpLog = string.Empty;

            // validate request
            // no prodduct or category selected
            if ((request.Categories == null || request.Categories.Count == 0)
                && (request.Products == null || request.Products.Count == 0))
            {
                response.Status = false;
                response.Message = "No categories or products selected to remove.";
                return response;
            }

            // validate request
            // no products selected for remove or remove contains categories (not allowed for LP)
            if ((request.Products == null || request.Products.Count == 0) && request.CustomerID == null)
            {
                response.Status = false;
                // Only web shops (non-null CustomerID) may remove categories alone; an LP request
                // must include at least one product.
                response.Message = "Removing categories from Link Platform is not supported.";
                return response;
            }

            // validate request -- OK!
            string data = new DataLayer.CategoriesProductsBulkOperations().BulkRemoveCategoriesAndProducts(request);
            if (!string.IsNullOrEmpty(data))
            {
                response.Status = true;
                response.Message = data;
            }
            else
            {
                response.Status = false;
                response.Message = string.Empty;
            }

            return response;
        }

        /// <summary>
        /// Makes the selected categories and products visible to child web shops. The only check
        /// here is that at least one list is non-empty; any further validation is left to the data
        /// layer.
        /// </summary>
        [HttpPost]
        [Route("api/{language_id}/CategoriesProductsSetVisibleToChildWebshop")]
        public ProductsSetToChildWebshop PostCategoriesProductsSetVisibleToChildWebshopRequest(CategoriesProductsSetVisibleToChildWebshopRequest request)
        {
            ProductsSetToChildWebshop response = new ProductsSetToChildWebshop() { Status = false, Message = string.Empty };
            string messageSpLog = string.Empty;

            // validate request
            // no prodduct and category selected
            if ((request.Categories == null || request.Categories.Count == 0)
                && (request.Products == null || request.Products.Count == 0))
            {
                response.Status = false;
                response.Message = "No categories or products selected.";
                return response;
            }

            // validate request -- OK!
            string data = new DataLayer.CategoriesProductsBulkOperations().SetCategoriesAndProductsVisibleToChildWebshop(request);
            if (!string.IsNullOrEmpty(data))
            {
                response.Status = true;
                response.Message = data;
            }
            else
            {
                response.Status = false;
                response.Message = string.Empty;
            }

            return response;
        }

        /// <summary>
        /// Matches the visible endpoint, with the same single check and result mapping, but calls
        /// SetCategoriesAndProductsInvisibleToChildWebshop.
        /// </summary>
        [HttpPost]
        [Route("api/{language_id}/CategoriesProductsSetInvisibleToChildWebshop")]
        public ProductsSetToChildWebshop PostCategoriesProductsSetInvisibleToChildWebshopRequest(CategoriesProductsSetInvisibleToChildWebshopRequest request)
        {
            ProductsSetToChildWebshop response = new ProductsSetToChildWebshop() { Status = false, Message = string.Empty };
            string messageSpLog = string.Empty;

            // validate request
            // no prodduct and category selected
            if ((request.Categories == null || request.Categories.Count == 0)
                && (request.Products == null || request.Products.Count == 0))
            {
                response.Status = false;
                response.Message = "No categories or products selected.";
                return response;
            }

            // validate request -- OK!
            string data = new DataLayer.CategoriesProductsBulkOperations().SetCategoriesAndProductsInvisibleToChildWebshop(request);
            if (!string.IsNullOrEmpty(data))
            {
                response.Status = true;
                response.Message = data;
            }
            else
            {
                response.Status = false;
                response.Message = string.Empty;
            }

            return response;
        }

        /// <summary>
        /// Although the method name starts with Get, this is a POST route, and the product ids come
        /// from the request body.
        /// </summary>
        [HttpPost]
        [Route("api/{language_id}/ProductBatchCount")]
        public List<Models.ProductBatchCount> GetProductBatchCount(List<int> ProductIds)
        {
            // validate request
            if (ProductIds == null || ProductIds.Count == 0)
            {
                // A plain Exception leaves the action, so Web API answers with a 500 error rather
                // than a 400 when the id list is missing or empty.
                throw new Exception("List of ProductIds not supplied.");
            }

            var batchCountList = new DataLayer.CategoriesProductsBulkOperations().GetProductBatchCount(ProductIds);

            return batchCountList;
        }
    }
}
