/*
 * Serves the web API endpoints for product tag groups and product tags, and maps the results of a
 * `ProductTags` data-layer object into HTTP responses. Each action creates a new `ProductTags`
 * object, so no state is kept between requests. Read actions take `language_id` from the route and
 * filters such as `customerID` from the query string. Create and update actions first run a
 * validation helper that fills a `ModelStateDictionary`. They then check the integer result from
 * the data layer against the `ExistingKeys` and `NoKeys` enum values, and turn either match into a
 * 400 Bad Request.
 */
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
    /// Every route in this controller has a `{language_id}` segment. Only the group read actions
    /// pass it on to the data layer; the other actions ignore it.
    /// </summary>
    public class ProductTagsController : ApiController
    {
        #region PRODUCT TAGS GROUP
        /// <summary>
        ///For getting all product tag groups with product tags and products for webshop.
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/{language_id}/producttagsgroups")]
        public List<ProductTagsGroup> GetProductTagsGroups()
        {
            // Reads the language code from the matched route values, not from the query string,
            // and passes it to the data layer unchanged.
            string language_id = this.RequestContext.RouteData.Values["language_id"] as string;


            #region Read params
            // `customerID` stays null when the parameter is missing or is not an integer. For
            // example, "customerID=42" gives 42, while "customerID=abc" or "customerID=4.2" gives
            // null, and the check below then returns 400.
            int? customerID = null;
            if (HttpContext.Current.Request.QueryString["customerID"] != null)
            {
                int _customerId;
                if (Int32.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out _customerId))
                {
                    customerID = _customerId;
                }
            }
            if (customerID == null)
            {
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "customerID parameter is required."));
            }
            // A blank or whitespace-only `productIdManual`, such as "   ", becomes null so the
            // data layer gets no filter. Any other value is passed on untrimmed, so " A1 " stays "
            // A1 ".
            string productIdManual = HttpContext.Current.Request.QueryString["productIdManual"];
            if (productIdManual != null && productIdManual.Trim() == "")
                productIdManual = null;
            #endregion

            // The third argument, the group ID, is null here, so the list is filtered by customer.
            // `GetProductTagsGroup` uses the same data-layer method with the roles swapped to look
            // up a single group.
            return new ProductTags().GetProductTagsGroups(language_id, customerID, null, productIdManual);

        }
        /// <summary>
        /// For getting all product tag groups with product tags and products for webshop.
        /// </summary>
        /// <param name="ProductTagIDs"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/{language_id}/webshopproducttagsgroups")]
        public List<ProductTagsGroup> GetWebshopProductTagsGroups(List<int> ProductTagIDs)
        {
            // `ProductTagIDs` comes from the POST body, while `customerID` and `userID` come from
            // the query string of the same request.
            string language_id = this.RequestContext.RouteData.Values["language_id"] as string;


            #region Read params
            int? customerID = null;
            if (HttpContext.Current.Request.QueryString["customerID"] != null)
            {
                int _customerId;
                if (Int32.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out _customerId))
                {
                    customerID = _customerId;
                }
            }
            if (customerID == null)
            {
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "customerID parameter is required."));
            }

            // Unlike `customerID`, `userID` is optional. A missing or non-integer value leaves it
            // null without an error.
            int? userID = null;
            if (HttpContext.Current.Request.QueryString["userID"] != null)
            {
                int _userId;
                if (Int32.TryParse(HttpContext.Current.Request.QueryString["userID"].ToString(), out _userId))
                {
                    userID = _userId;
                }
            }

            #endregion
            // `.Value` cannot throw here because a null `customerID` has already caused a 400
            // response.
            return new ProductTags().GetWebshopProductTagsGroups(language_id, customerID.Value, userID, ProductTagIDs);
        }

        /// <summary>
        /// For getting single product tag group without related data
        /// </summary>
        /// <param name="id">product tag group ID</param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/{language_id}/producttagsgroups/{id}")]
        public ProductTagsGroup GetProductTagsGroup(int id)
        {
            string language_id = this.RequestContext.RouteData.Values["language_id"] as string;

            // Passes a null customer and the requested ID, and returns the first element of the
            // result. An empty list becomes 404 Not Found.
            List<ProductTagsGroup> list = new ProductTags().GetProductTagsGroups(language_id, null, id, null);
            if (list.Count > 0)
                return list[0];
            else
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Product tags group not found."));
        }

        /// <summary>
        /// For creating new product tags group
        /// </summary>
        /// <param name="productTagsGroup"></param>
        /// <returns>Returns new product tags group ID</returns>
        [HttpPost]
        [Route("api/{language_id}/producttagsgroups")]
        public int? CreateProductTagsGroup(ProductTagsGroup productTagsGroup)
        {
            #region Validations
            // The 0 is only a placeholder; the data-layer call always overwrites it before it is
            // returned.
            int? result = 0;
            ModelStateDictionary ms;
            // Validation runs before any data-layer call. When it fails, the collected model
            // errors are sent as the body of the 400 response.
            if (!isProductTagsGroupValid(productTagsGroup, out ms))
            {
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }
            #endregion

            try
            {
                result = new ProductTags().CreateProductTagsGroup(productTagsGroup);
                // The data layer returns either the new group ID or the `ExistingKeys` enum value
                // cast to int. Any result equal to that value is treated as a duplicate group
                // name.
                if (result == (int)DataLayer.ProductTags.ProductTagsGroupCreateUpdateResult.ExistingKeys)
                {
                    throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Product tags group could not be created. Probable reason: Product tags group with that name already exists for this webshop."));
                }
            }
            catch (Exception ex)
            {
                // The catch rethrows every exception, including the `HttpResponseException` raised
                // inside the try. The 400 response therefore still reaches the client.
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// For updating product tags group
        /// </summary>
        /// <param name="productTagsGroup"></param>
        /// <param name="id"></param>
        /// <returns>Returns true if product tags group is updated</returns>
        [HttpPost]
        [Route("api/{language_id}/producttagsgroups/{id}")]
        public bool UpdateProductTagsGroup(int id, ProductTagsGroup productTagsGroup)
        {
            #region Validations
            int? result = 0;
            ModelStateDictionary ms;
            if (!isProductTagsGroupValid(productTagsGroup, out ms))
            {
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }
            #endregion

            try
            {
                // The update result is a status code. `ExistingKeys` means the name is a duplicate
                // and `NoKeys` means the ID was not found, and both become 400 Bad Request. Any
                // other value counts as success.
                result = new ProductTags().UpdateProductTagsGroup(productTagsGroup, id);
                if (result == (int)DataLayer.ProductTags.ProductTagsGroupCreateUpdateResult.ExistingKeys)
                {
                    throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Product tags group could not be updated." +
                            "Probable reason: Product tags group with that name already exists for this webshop."));
                }
                if (result == (int)DataLayer.ProductTags.ProductTagsGroupCreateUpdateResult.NoKeys)
                {
                    throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Record doesn't exist"));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return true;
        }

        /// <summary>
        /// Rejects a group whose `Translations` list is null or empty. It also rejects a group that
        /// has an English (`"en"`) `ProductTagsGroupName` entry whose value is null, empty or
        /// whitespace. A list with no English name entry at all passes. For example,
        /// `[{ProductTagsGroupName, en, "  "}]` fails, while `[{ProductTagsGroupName, de, "X"}]`
        /// passes.
        /// </summary>
        bool isProductTagsGroupValid(ProductTagsGroup productTagsGroup, out ModelStateDictionary ms)
        {
            bool returnValue = true;
            ms = new ModelStateDictionary();

            if (productTagsGroup.Translations == null || productTagsGroup.Translations.Count == 0)
                ms.AddModelError("productTagsGroup.Translations", "Product tags group translations are required.");
            else
            {
                if (productTagsGroup.Translations.Count(x => x.PropertyName == "ProductTagsGroupName" && x.LanguageCode == "en" && String.IsNullOrWhiteSpace(x.PropertyValue)) > 0)
                    ms.AddModelError("productTagsGroup.Translations.ProductTagsGroupName", "The ProductTagsGroupName field is required for English language.");
            }



            // The method returns false whenever at least one model error was added above.
            if (ms.Count > 0)
                returnValue = false;

            return returnValue;
        }

        /// <summary>
        ///  For deleting product tags group
        /// </summary>
        /// <param name="id">product tag group ID</param>
        /// <returns>Returns true if product tags group is deleted</returns>
        [HttpDelete]
        [Route("api/{language_id}/producttagsgroups/{id}")]
        public bool DeleteProductTagsGroup(int id)
        {
            // The data layer's boolean result is returned as is. A false delete is not turned into
            // an error response.
            return new ProductTags().DeleteProductTagsGroup(id);
        }
        #endregion

        #region PRODUCT TAG
        /// <summary>
        /// For creating new product tag
        /// </summary>
        /// <param name="productTag"></param>
        /// <returns>Returns new product tag id</returns>
        [HttpPost]
        [Route("api/{language_id}/producttags")]
        public int? CreateProductTag(ProductTag productTag)
        {
            #region Validations
            int? result = 0;
            ModelStateDictionary ms;
            if (!isProductTagValid(productTag, out ms))
            {
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }
            #endregion

            // Unlike the group create, this call has no try/catch, but the duplicate-name check
            // against `ExistingKeys` works the same way.
            result = new ProductTags().CreateProductTag(productTag);
            if (result == (int)DataLayer.ProductTags.ProductTagCreateUpdateResult.ExistingKeys)
            {
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Product tags could not be created. Probable reason: Product tags with that name already exists for this webshop."));
            }
            return result;
        }

        /// <summary>
        /// For updating product tag
        /// </summary>
        /// <param name="productTag"></param>
        /// <param name="id"></param>
        /// <returns>Returns true if product tags is updated</returns>
        [HttpPost]
        [Route("api/{language_id}/producttags/{id}")]
        public bool UpdateProductTag(int id, ProductTag productTag)
        {
            #region Validations
            ModelStateDictionary ms;
            if (!isProductTagValid(productTag, out ms))
            {
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }
            #endregion
            // Uses the `ProductTagCreateUpdateResult` enum instead of the group enum.
            // `ExistingKeys` and `NoKeys` map to 400 here just as they do for groups.
            int? result = 0;
            result = new ProductTags().UpdateProductTag(productTag, id);
            if (result == (int)DataLayer.ProductTags.ProductTagCreateUpdateResult.ExistingKeys)
            {
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Product tags could not be updated. Probable reason: Product tags with that name already exists for this webshop."));
            }
            if (result == (int)DataLayer.ProductTags.ProductTagCreateUpdateResult.NoKeys)
            {
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Record doesn't exist"));
            }

            return true;
        }
        /// <summary>
        /// Applies the same rule as the group validator, but checks the English `ProductTagName`
        /// translation. A null or empty `Translations` list fails, and a blank English name entry
        /// fails.
        /// </summary>
        bool isProductTagValid(ProductTag productTag, out ModelStateDictionary ms)
        {
            bool returnValue = true;
            ms = new ModelStateDictionary();

            if (productTag.Translations == null || productTag.Translations.Count == 0)
                ms.AddModelError("productTag.Translations", "Product tag translations are required.");
            else
            {
                if (productTag.Translations.Count(x => x.PropertyName == "ProductTagName" && x.LanguageCode == "en" && String.IsNullOrWhiteSpace(x.PropertyValue)) > 0)
                    ms.AddModelError("productTag.Translations.ProductTagName", "The ProductTagName field is required for English language.");
            }
            if (ms.Count > 0)
                returnValue = false;

            return returnValue;
        }

        /// <summary>
        /// For deleting product tag
        /// </summary>
        /// <param name="id">product tag ID</param>
        /// <returns>Returns true if product tags is deleted</returns>
        [HttpDelete]
        [Route("api/{language_id}/producttags/{id}")]
        public bool DeleteProductTag(int id)
        {
            return new ProductTags().DeleteProductTag(id);
        }


        /// <summary>
        /// For adding product tag to product
        /// </summary>
        /// <param name="producttag_id">product tag ID</param>
        /// <param name="product_id">product ID</param>
        /// <returns>Returns true if product tag is added to product</returns>
        [HttpPost]
        [Route("api/{language_id}/producttags/product/{producttag_id}/{product_id}")]
        public bool AddProductTagToProduct(int producttag_id, int product_id)
        {

            #region Read params
            // `addBatchProducts` is true only when the query value equals "true" ignoring case,
            // such as "True" or "TRUE". Values such as "1" or "yes", or a missing parameter, leave
            // it false.
            bool addBatchProducts = false;

            if (HttpContext.Current.Request.QueryString["addBatchProducts"] != null)
            {
                if (HttpContext.Current.Request.QueryString["addBatchProducts"].ToString().ToLower() == "true")
                {
                    addBatchProducts = true;
                }
            }
            #endregion

            // The batch flag is passed to the data layer as the third argument, and the data
            // layer's boolean result goes straight back to the client.
            return new ProductTags().AddProductTagToProduct(producttag_id, product_id, addBatchProducts);

        }

        /// <summary>
        /// For deleting product tag from product
        /// </summary>
        /// <param name="producttag_id">product tag ID</param>
        /// <param name="product_id">product ID</param>
        /// <returns>Returns true if product tag is deleted from product</returns>
        [HttpDelete]
        [Route("api/{language_id}/producttags/product/{producttag_id}/{product_id}")]
        public bool RemoveProductTagFromProduct(int producttag_id, int product_id)
        {
            // Returns the data layer's boolean result directly. False is not turned into an error
            // response.
            return new ProductTags().RemoveProductTagFromProduct(producttag_id, product_id);
        }
        #endregion
    }
}
