/*
 * Web API controller that serves product blocks under a language-prefixed route and hands every
 * call to a new DataLayer.ProductBlocks instance. The read actions collect optional filters from
 * the query string and pass them to the data layer by position. A flag is true only when its text
 * is "true" in any letter case. An integer filter stays null when it is absent or does not parse.
 * The write actions pass bodies and route ids through, and turn specific numeric return codes into
 * 400 responses that carry a ModelStateDictionary error.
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
    using WebService;
    using WebService.Utils;

    /// <summary>
    /// Handles all HTTP request for ProductBlocks entity.
    /// </summary>
    public class ProductBlocksController : BaseController<ProductBlock>
    {
        #region Methods
        /// <summary>
        /// Get all productblocks.
        /// </summary>
        /// <returns>productblocks</returns>
        [HttpGet]
        [Route("api/{language_id}/productblocks")]
        public List<ProductBlock> GetProductBlocks()
        {
            // The language code comes from the route template, and the `as string` cast yields
            // null rather than throwing if the route value is not a string.
            string language_id = RequestContext.RouteData.Values["language_id"] as string;
            // "?translations=TRUE" gives true, while "yes", "1" or a missing key all give false,
            // so clients must send the literal word to turn the flag on.
            bool translations = HttpContext.Current.Request.QueryString["translations"] != null && HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true" ? true : false;

            bool admin = HttpContext.Current.Request.QueryString["admin"] != null && HttpContext.Current.Request.QueryString["admin"].ToString().ToLower() == "true" ? true : false;

            bool filterBatchProducts = HttpContext.Current.Request.QueryString["filterBatchProducts"] != null && HttpContext.Current.Request.QueryString["filterBatchProducts"].ToString().ToLower() == "true" ? true : false;

            // For "?currencyID=abc", TryParse fails and currencyID stays null, so the data layer
            // gets no currency filter instead of the request failing.
            int? currencyID = null;
            int tempCurrencyID;
            if (HttpContext.Current.Request.QueryString["currencyID"] != null && Int32.TryParse(HttpContext.Current.Request.QueryString["currencyID"].ToString(), out tempCurrencyID))
            {
                currencyID = tempCurrencyID;
            }

            int? customerID = null;
            int tempCustomerID;
            if (HttpContext.Current.Request.QueryString["customerID"] != null && Int32.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out tempCustomerID))
            {
                customerID = tempCustomerID;
            }

            // No range check is applied here, so a parsed 0 or negative value reaches the data
            // layer as is, unlike pageSize and pageIndex in GetProductBlock.
            int? numOfProductsPerBlock = null;
            int tempNumOfProducts;
            if (HttpContext.Current.Request.QueryString["numOfProductsPerBlock"] != null && Int32.TryParse(HttpContext.Current.Request.QueryString["numOfProductsPerBlock"].ToString(), out tempNumOfProducts))
            {
                numOfProductsPerBlock = tempNumOfProducts;
            }

            int? userID = null;
            int tempUserID;
            if (HttpContext.Current.Request.QueryString["userID"] != null && Int32.TryParse(HttpContext.Current.Request.QueryString["userID"].ToString(), out tempUserID))
            {
                userID = tempUserID;
            }

            int? CampaignId = null;
            int tempCampaignId;
            if (HttpContext.Current.Request.QueryString["CampaignId"] != null && Int32.TryParse(HttpContext.Current.Request.QueryString["CampaignId"].ToString(), out tempCampaignId))
            {
                CampaignId = tempCampaignId;
            }

            // Convert.ToBoolean accepts "true" or "false" in any letter case but throws
            // FormatException for other text such as "1" or "yes", whereas the flags above quietly
            // become false on any value other than "true".
            var tempIsChildShop = HttpContext.Current.Request.QueryString["IsChildShop"] != null ? Convert.ToBoolean(HttpContext.Current.Request.QueryString["IsChildShop"]) : false;
            // The arguments are positional, and filterBatchProducts sits between customerID and
            // numOfProductsPerBlock here but not in getProductBlock, so keep each call matched to
            // its data-layer signature.
            List<ProductBlock> productBlocks = new DataLayer.ProductBlocks().getProductBlocks(language_id, translations, admin, currencyID, customerID, filterBatchProducts, numOfProductsPerBlock, userID, CampaignId, tempIsChildShop);

            // A zero-count result is swapped for a fresh empty list, so the client receives an
            // empty JSON array in both branches.
            if (productBlocks.Count == 0)
            {
                List<ProductBlock> emptyProductblocks = new List<ProductBlock>();
                return emptyProductblocks;
            }
            else
            {
                return productBlocks;
            }
        }
        /// <summary>
        /// Get a specific productblock.
        /// </summary>
        /// <returns>productblock</returns>
        [HttpGet]
        [Route("api/{language_id}/productblocks/{id}")]
        public ProductBlock GetProductBlock(int id)
        {
            // Uses the same parsing as GetProductBlocks, but reads no numOfProductsPerBlock,
            // CampaignId or IsChildShop values and adds paging instead.
            string language_id = RequestContext.RouteData.Values["language_id"] as string;
            bool translations = HttpContext.Current.Request.QueryString["translations"] != null && HttpContext.Current.Request.QueryString["translations"].ToString().ToLower() == "true" ? true : false;
            bool admin = HttpContext.Current.Request.QueryString["admin"] != null && HttpContext.Current.Request.QueryString["admin"].ToString().ToLower() == "true" ? true : false;
            bool filterBatchProducts = HttpContext.Current.Request.QueryString["filterBatchProducts"] != null && HttpContext.Current.Request.QueryString["filterBatchProducts"].ToString().ToLower() == "true" ? true : false;
            int? currencyID = null;
            int tempCurrencyID;
            if (HttpContext.Current.Request.QueryString["currencyID"] != null && Int32.TryParse(HttpContext.Current.Request.QueryString["currencyID"].ToString(), out tempCurrencyID))
            {
                currencyID = tempCurrencyID;
            }
            int? customerID = null;
            int tempCustomerID;
            if (HttpContext.Current.Request.QueryString["customerID"] != null && Int32.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out tempCustomerID))
            {
                customerID = tempCustomerID;
            }
            int? userID = null;
            int tempUserID;
            if (HttpContext.Current.Request.QueryString["userID"] != null && Int32.TryParse(HttpContext.Current.Request.QueryString["userID"].ToString(), out tempUserID))
            {
                userID = tempUserID;
            }
            // Paging values are kept only when they parse and are positive. "pageSize=20" gives
            // 20, while "pageIndex=0" or "pageIndex=-1" leaves null, the same as leaving the key
            // out.
            int? pageSize = null, pageIndex = null;
            int tempPageSize, tempPageIndex;
            if (HttpContext.Current.Request.QueryString["pageSize"] != null && Int32.TryParse(HttpContext.Current.Request.QueryString["pageSize"].ToString(), out tempPageSize))
            {
                if (tempPageSize > 0)
                {
                    pageSize = tempPageSize;
                }
            }
            if (HttpContext.Current.Request.QueryString["pageIndex"] != null && Int32.TryParse(HttpContext.Current.Request.QueryString["pageIndex"].ToString(), out tempPageIndex))
            {
                if (tempPageIndex > 0)
                {
                    pageIndex = tempPageIndex;
                }
            }

            // The route id goes first, then the paging pair, then the filters, which here put
            // userID after filterBatchProducts.
            ProductBlock productblock = new DataLayer.ProductBlocks().getProductBlock(id, pageSize, pageIndex, language_id, translations, admin, currencyID, customerID, filterBatchProducts, userID);
            // A missing block raises a plain Exception, not an HttpResponseException, so the
            // status the client sees depends on how the pipeline handles unhandled exceptions, not
            // on a 404 set here.
            if (productblock == null)
            {
                throw new Exception("Product block doesn't exist.");

            }
            // The paging values actually used, which are null when absent or invalid, are echoed
            // back. TotalItemsCount is copied from NumberOfProducts so a client can work out the
            // page count from one response.
            productblock.PageSize = pageSize;
            productblock.PageIndex = pageIndex;
            productblock.TotalItemsCount = productblock.NumberOfProducts;
            return productblock;
        }
        /// <summary>
        /// Create a new productblock.
        /// </summary>
        /// <param name="productBlock"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/{language_id}/productblocks")]
        public int? CreateProductBlock([FromBody]ProductBlock productBlock)
        {
            // The body goes to the data layer without any validation here, and its nullable int
            // result is returned as is.
            return new DataLayer.ProductBlocks().createProductBlock(productBlock);
        }
        /// <summary>
        /// Update an existing productblock.
        /// </summary>
        /// <param name="id">productblock ID</param>
        /// <param name="productBlock"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/{language_id}/productblocks/{id}")]
        public bool UpdateProductBlock(int id, [FromBody]ProductBlock productBlock)
        {
            // The data layer takes the body first and the route id second, the reverse of this
            // action's parameter order.
            return new DataLayer.ProductBlocks().updateProductBlock(productBlock, id);
        }
        /// <summary>
        /// Delete an existing productblock.
        /// </summary>
        /// <param name="id">productblock</param>
        /// <returns></returns>
        [HttpDelete]
        [Route("api/{language_id}/productblocks/{id}")]
        public string DeleteProductBlock(int id)
        {
            return new DataLayer.ProductBlocks().deleteProductBlock(id);
        }

        /// <summary>
        /// Add products to productblock.
        /// </summary>
        /// <param name="productblock_id"></param>
        /// <param name="product_id"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/{language_id}/productblocks/{productblock_id}/{product_id}")]
        public bool AddProductToProductBlock(int productblock_id, int product_id)
        {
            // A false result is turned into a parameterless Exception, so a successful response
            // from this action always carries true.
            bool bResult = new DataLayer.ProductBlocks().addProductToProductBlock(productblock_id, product_id);
            if (!bResult)
                throw new Exception();
            return bResult;
        }
        /// <summary>
        /// Remove products from productblock.
        /// </summary>
        /// <param name="productblock_id"></param>
        /// <param name="product_id"></param>
        /// <returns></returns>
        [HttpDelete]
        [Route("api/{language_id}/productblocks/{productblock_id}/{product_id}")]
        public bool RemoveProductFromProductBlock(int productblock_id, int product_id)
        {
            // Unlike AddProductToProductBlock, a false result is returned as the response body
            // rather than thrown.
            return new DataLayer.ProductBlocks().removeProductFromProductBlock(productblock_id, product_id);
        }

        /// <summary>
        /// Bulk add to product.
        /// </summary>
        /// <param name="productblock_id"></param>
        /// <param name="cb">CommonBulkAction</param>
        [HttpPost]
        [Route("api/{language_id}/productblocks/bulk/{productblock_id}")]
        public bool BulkAddToProductBlock(int productblock_id, CommonBulkAction cb)
        {
            ModelStateDictionary ms = new ModelStateDictionary();
            int bulkAdd = new DataLayer.ProductBlocks().bulkAddToProductBlock(productblock_id, cb);

            // The data layer signals duplicate products with -1, which becomes a 400 response. Any
            // other value maps to a boolean: 3 gives true, while 0 or -2 give false.
            if (bulkAdd == -1)
            {
                ms.AddModelError("ProductBlocks", "Product(s) cannot be added to the block due to duplicate products within the same block.");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));

            }
            else
            {
                return bulkAdd > 0 ? true : false;
            }
        }
        /// <summary>
        /// Bulk remove from product.
        /// </summary>
        /// <param name="productblock_id"></param>
        /// <param name="cb">CommonBulkAction</param>
        [HttpDelete]
        [Route("api/{language_id}/productblocks/bulk/{productblock_id}")]
        public bool BulkRemoveFromProductBlock(int productblock_id, CommonBulkAction cb)
        {
            // The boolean from the data layer is returned directly, with no mapping of error
            // codes.
            return new DataLayer.ProductBlocks().bulkRemoveProductFromProductBlock(productblock_id, cb);
        }
        /// <summary>
        /// Change Sort Order
        /// </summary>
        /// <param name="bs">BlockSortOrder</param>
        /// <returns></returns>
        [HttpPut]
        [Route("api/{language_id}/productblocks/changeSortOrder")]
        public string changePosition(BlockSortOrder bs)
        {
            ModelStateDictionary ms = new ModelStateDictionary();
            // Moving a block to the position it already holds is rejected before the database is
            // touched.
            if (bs.DesiredSortOrder == bs.CurrentSortOrder)
            {
                ms.AddModelError("productblocks", "No changes applied. Since Moving to same position."); 
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }
            else
            {
                // Result codes: -1 gives a 400 response for the same position, a positive value
                // gives the success message, and 0 gives a 400 response with the failure text.
                // Another negative value, such as -2, matches no branch, so the action returns an
                // empty string.
                int UpdateResult = new DataLayer.ProductBlocks().changeSortOrder(bs);
                string Message = string.Empty;
                if (UpdateResult == -1)
                {
                    ms.AddModelError("productblocks", "No changes applied. Since Moving to same position.");
                    throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
                }
                else if (UpdateResult > 0)
                {
                    Message = "Position changed successfully.";
                }
                else if (UpdateResult == 0)
                {
                    ms.AddModelError("productblocks", "update failed. Please Pass Valid Customer Details");
                    throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
                }
                return Message;
            }
        }
        #endregion Methods
    }
}
