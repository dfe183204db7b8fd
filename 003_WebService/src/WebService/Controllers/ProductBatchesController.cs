/*
 * Exposes product batches over HTTP: a paged, filtered list, create, update and delete, plus
 * adding or removing one product in a batch. Each action builds a fresh ProductBatches data-layer
 * object and passes the request values to it. The string code that comes back becomes either a 400
 * response with a model error or the raw string returned to the caller. The list action reads its
 * filters from the query string and its page settings from the base controller's ApplyPaging, then
 * copies the total count from the first returned row into the paging wrapper.
 */
using DataLayer;
using Models;
using Newtonsoft.Json;
using WebService.Utils;
using System;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.ModelBinding;

namespace WebService.Controllers
{
    /// <summary>
    /// This controller manages product batches.
    /// </summary>
    public class ProductBatchesController : BaseController<ProductBatch>
    {
        /// <summary>
        /// Returns one page of batches wrapped with the total count across all pages; the total is
        /// read from the returned rows, not from a separate query.
        /// </summary>
        public BasePagingClass<ProductBatch> GetProductBatches()
        {
           
            // supplierID stays null when the parameter is missing or not a whole number, so a
            // value such as "abc" is ignored instead of failing the request.
            int? supplierID = null;
            if (HttpContext.Current.Request.QueryString["supplierID"] != null)
            {
                int _supplierid;
                if (Int32.TryParse(HttpContext.Current.Request.QueryString["supplierID"].ToString(),
                    out _supplierid))
                {
                    supplierID = _supplierid;
                }
            }

            bool includeDeleted = QueryStringHelper.GetIncludeDeleted(HttpContext.Current);

            int? productBatchID = QueryStringHelper.GetInt(HttpContext.Current, "");

            string productIdManual = HttpContext.Current.Request.QueryString["productIdManual"];

            string batchCode = HttpContext.Current.Request.QueryString["batchCode"];

            int? customerID = QueryStringHelper.GetInt(HttpContext.Current, "CustomerID");

            // ApplyPaging supplies the PageSize and PageIndex that are passed to the data-layer
            // call.
            var bpg = base.ApplyPaging("ProductBatches");
            var productBatchList = new ProductBatches().getProductBatchesWithPagination(bpg.PageSize, bpg.PageIndex,
                supplierID, productBatchID, productIdManual, batchCode, customerID, includeDeleted);
            // An empty page has no row to read the total from, so the total is set to 0 explicitly
            // and the empty list is still returned.
            if (productBatchList.Count == 0)
            {
                bpg.TotalItemsCount = 0;
                bpg.ItemsCollection = productBatchList;
                return bpg;
            }
            else
            {
                // The total is taken from row 0, so when 57 batches match and 10 are on this page,
                // row 0's value of 57 becomes the total; a null there becomes 0.
                bpg.TotalItemsCount = productBatchList[0].TotalItemsCount.HasValue
                    ? productBatchList[0].TotalItemsCount.Value
                    : 0;
                bpg.ItemsCollection = productBatchList;
                return bpg;

            }

        }

        /// <summary>
        /// Only "ErrorDuplicateName" is turned into an error; any other string from the data layer
        /// is returned to the client unchanged.
        /// </summary>
        [HttpPost]
        public string CreateProductBatch(ProductBatch productBatch)
        {
            string operationResult = new ProductBatches().createProductBatch(productBatch);
            ModelStateDictionary modelState = new ModelStateDictionary();

            // decode result
            if (operationResult == "ErrorDuplicateName")
            {
                modelState.AddModelError("productBatch",
                    "Product Batch cannot be created. Because there is another Product Batch with the same Name.");
                // Throwing HttpResponseException ends the action and sends a 400 whose body lists
                // the model error under the key "productBatch".
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, modelState));
            }

            return operationResult;
        }

        [HttpPut]
        public string UpdateProductBatch(ProductBatch productBatch)
        {
            // Two codes become 400 responses here: a name clash with another batch, and an ID that
            // matches no stored batch.
            string operationResult = new ProductBatches().updateProductBatch(productBatch);
            ModelStateDictionary modelState = new ModelStateDictionary();

            if (operationResult == "ErrorDuplicateName")
            {
                modelState.AddModelError("productBatch",
                    "Product Batch cannot be updated. Because there is another Product Batch with the same Name.");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, modelState));
            }
            else if (operationResult == "ErrorRecordNotExist")
            {
                modelState.AddModelError("productBatch",
                    "Product Batch with that ProductBatchID doesn't exist in the database");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, modelState));
            }

            return operationResult;
        }

        [HttpDelete]
        public bool DeleteProductBatch(int id)
        {
            // The data layer's boolean is returned as is, with no 400 raised here for an unknown
            // id.
            return new ProductBatches().deleteProductBatch(id);
        }

        [HttpPost]
        [Route("api/{language_id}/productBatches/{productBatchId}/{productId}")]
        public string AddProductToProductBatch(int productBatchId, int productId)
        {
            // Both ids come from the route; the three codes checked below reject a product already
            // in a batch and a product with more than one color or more than one size.
            string operationResult = new ProductBatches().addProductToProductBatch(productBatchId, productId);
            ModelStateDictionary modelState = new ModelStateDictionary();

            if (operationResult == "ErrorDuplicate")
            {
                modelState.AddModelError("productBatch",
                    "Product is already in a Batch. It cannot be added to more than one Batch.");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, modelState));
            }

            if (operationResult == "ErrorMultipleColors")
            {
                modelState.AddModelError("productBatch",
                    "Product has multiple colors. We cannot add multiple colors product to a Batch");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, modelState));
            }

            if (operationResult == "ErrorMultipleSizes")
            {
                modelState.AddModelError("productBatch",
                    "Product has multiple sizes. We cannot add multiple sizes product to a Batch");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, modelState));
            }

            return operationResult;
        }

        [HttpDelete]
        [Route("api/{language_id}/productBatches/{productBatchId}/{productId}")]
        public string RemoveProductFromProductBatch(int productBatchId, int productId)
        {
            // The codes are checked in the order batch, product, membership, and the first match
            // decides the message; any other string is returned as the result.
            string operationResult = new ProductBatches().removeProductFromProductBatch(productBatchId, productId);
            ModelStateDictionary modelState = new ModelStateDictionary();

            if (operationResult == "ErrorBatchNotExist")
            {
                modelState.AddModelError("productBatch",
                    "Batch does not exist.");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, modelState));
            }
            else if (operationResult == "ErrorProductNotExist")
            {
                modelState.AddModelError("productBatch",
                    "Product does not exist.");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, modelState));
            }
            else if (operationResult == "ErrorProductNotAMember")
            {
                modelState.AddModelError("productBatch",
                    "Product is not member of that Batch.");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, modelState));
            }
            return operationResult;
        }
    }
}
