using DataLayer;
using Models;
using System.Web;
using System.Web.Http;
using System.Net.Http;
using System.Net;
using WebService.Utils;
using System.Linq;
using System;
using System.Web.Http.ModelBinding;
using log4net.Core;

namespace WebService.Controllers
{
    public class ProductGroupsController : BaseController<ProductGroup>
    {
        /// <summary>
        /// Get Product groups, accpts page size, page number, supplier id, product id, product group id, product group name, product manual is,
        /// product name, customer id, include child shop groups as query string variables.
        /// </summary>
        /// <returns>Product group collection along with paging details.</returns>
        public BasePagingClass<ProductGroup> GetProductGroups()
        {
            int? supplierID = null;
            int p1;
            if (HttpContext.Current.Request.QueryString["supplierID"] != null &&
                Int32.TryParse(HttpContext.Current.Request.QueryString["supplierID"].ToString(), out p1))
            {
                supplierID = p1;
            }

            int? productId = null;
            int p2;
            if (HttpContext.Current.Request.QueryString["productID"] != null &&
                Int32.TryParse(HttpContext.Current.Request.QueryString["productID"].ToString(), out p2))
            {
                productId = p2;
            }

            int? productGroupId = null;
            int p3;
            if (HttpContext.Current.Request.QueryString["productGroupID"] != null && 
                Int32.TryParse(HttpContext.Current.Request.QueryString["productGroupID"].ToString(), out p3))
            {
                productGroupId = p3;
            }

            int? customerId = null;
            int p4;
            if (HttpContext.Current.Request.QueryString["customerID"] != null &&
                Int32.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out p4))
            {
                customerId = p4;
            }

            var productGroupName = HttpContext.Current.Request.QueryString["productGroupName"];
            var productIdManual = HttpContext.Current.Request.QueryString["productIdManual"];
            var productName = HttpContext.Current.Request.QueryString["productName"];
            var includeShopGroups = HttpContext.Current.Request.QueryString["includChildShopGroups"] != null &&
                                     HttpContext.Current.Request.QueryString["includChildShopGroups"].ToString().ToLower() == "true"
                                ? true : false;

            BasePagingClass<ProductGroup> basePagingClass = ApplyPaging("ProductGroups");
            var productGroups = new ProductGroups().getProductGroups(basePagingClass.PageSize, 
                                                                    basePagingClass.PageIndex, 
                                                                    supplierID, 
                                                                    productId, 
                                                                    productGroupId,
                                                                    productGroupName,
                                                                    productIdManual,
                                                                    productName,
                                                                    customerId,
                                                                    includeShopGroups);

            if (productGroups.Count == 0)
            {
                basePagingClass.TotalItemsCount = 0;
                basePagingClass.ItemsCollection = productGroups;
                return basePagingClass; 
            }
            else
            {
                basePagingClass.TotalItemsCount = productGroups[0].TotalItemsCount ?? 0;
                basePagingClass.ItemsCollection = productGroups;
                return basePagingClass;
            }
        }

        /// <summary>
        /// Get single product group against given id
        /// </summary>
        /// <param name="id">Id of the target product group</param>
        /// <returns>Product group against given id</returns>
        public ProductGroup GetProductGroup(int id)
        {

            ProductGroup productGroup = new ProductGroups().getProductGroup(id);

            if (productGroup == null)
            {
                //Log Error
                CommonUtils.Log4NetWriteErrorLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path, HttpContext.Current.Request.Url.ToString(), "Product group not found.", HttpStatusCode.NotFound);

                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound,
                    "Product group not found."));
            }

            return productGroup;
        }

        /// <summary>
        /// Create new product group for the given supplier
        /// </summary>
        /// <param name="productGroup">Product group object for create</param>
        /// <returns>Newly added product group id</returns>
        public int? CreateProductGroup(ProductGroup productGroup)
        {
            return (new ProductGroups().createProductGroup(productGroup));
        }

        /// <summary>
        /// Update product group against given id and details
        /// </summary>
        /// <param name="id">Id of the target product group to update</param>
        /// <param name="productGroup">Product group object</param>
        /// <returns>True if query successfully executed otherwise false</returns>
        public bool UpdateProductGroup(int id, ProductGroup productGroup)
        {
            return new ProductGroups().updateProductGroup(productGroup, id);
        }

        /// <summary>
        /// Delete product group against given id, if it is not associated with any product.
        /// </summary>
        /// <param name="id">Id of the target product group</param>
        public bool DeleteProductGroup(int id)
        {
            ModelStateDictionary errors = new ModelStateDictionary();
            int result = new ProductGroups().deleteProductGroup(id);
            
            if (result == 2)
            {
                errors.AddModelError("ProductGroup", "You cannot delete a group which contains product(s). ");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, errors));
            }

            return result == 1 ? true : false;
        }

        /// <summary>
        /// Add product to product group
        /// </summary>
        /// <param name="productgroup_id">Id of the product group</param>
        /// <param name="product_id">Id of the target product</param>
        /// <returns>True if query successfully executed otherwise false</returns>
        [HttpPost]
        [Route("api/{language_id}/productgroups/{productgroup_id}/{product_id}")]
        public bool AddProductToProductGroup(int productgroup_id, int product_id)
        {
            ModelStateDictionary errors = new ModelStateDictionary();
            if(new ProductGroups().isProductInGroup(product_id))
            {
                errors.AddModelError("ProductID", "Product is already in a group. It cannot be added to more than one group.");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, errors));
            }

            return new ProductGroups().addProductToProductGroup(productgroup_id, product_id);
        }

        /// <summary>
        /// Remove product from product group
        /// </summary>
        /// <param name="productgroup_id">Id of the product group</param>
        /// <param name="product_id">Id of the target product</param>
        /// <returns>True if query successfully executed otherwise false</returns>
        [HttpDelete]
        [Route("api/{language_id}/productgroups/{productgroup_id}/{product_id}")]
        public string RemoveProductFromProductGroup(int productgroup_id, int product_id)
        {
            return new ProductGroups().removeProductFromProductGroup(productgroup_id, product_id); 
        }
    }
}
