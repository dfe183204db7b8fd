using DataLayer;
using Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;

namespace WebService.Controllers
{
    /// <summary>
    /// Thin HTTP layer over DataLayer.ProductRoles. Each action creates a new data-layer instance
    /// per call and turns failure results into error responses.
    /// </summary>
    public class ProductRolesController : ApiController
    {
        /// <summary>
        /// For getting all product roles for webshop
        /// </summary>
        /// <returns></returns>
        public List<ProductRole> GetProductRoles()
        {

            #region Read params
            // customerID is required. A missing value and one that does not parse as Int32 both
            // leave it null and end in 400, so "customerID=abc" is rejected the same way as no
            // parameter at all.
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

            // distributorUserID is optional. A value that fails to parse is dropped silently, and
            // the query runs as if it were absent.
            int? distributorUserID = null;
            if (HttpContext.Current.Request.QueryString["distributorUserID"] != null)
            {
                int _du;
                if (Int32.TryParse(HttpContext.Current.Request.QueryString["distributorUserID"].ToString(), out _du))
                {
                    distributorUserID = _du;
                }
            }
            // A blank or whitespace-only productIdManual counts as absent. Any other value is
            // passed on untrimmed, so " A1 " stays " A1 ".
            string productIdManual = HttpContext.Current.Request.QueryString["productIdManual"];
            if (productIdManual != null && productIdManual.Trim() == "")
                productIdManual = null;
            #endregion
            // The second argument is the role-id filter. It is left null, so the list is scoped by
            // customer only.
            return new ProductRoles().GetProductRoles(customerID, null, productIdManual, distributorUserID);
        }

        /// <summary>
        /// For getting product role by id
        /// </summary>
        /// <param name="id"></param>
        /// <returns>Returns product role</returns>
        public ProductRole GetProductRole(int id)
        {
            // Looks up by id alone, with no customer scope. Only the first match is returned, and
            // an empty result becomes 404.
            List<ProductRole> list = new ProductRoles().GetProductRoles(null, id, null, null);
            if (list.Count > 0)
                return list[0];
            else
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Product role not found."));
        }

        /// <summary>
        /// For creating new product role
        /// </summary>
        /// <param name="productRole"></param>
        /// <returns>Returns new product role Id</returns>
        public int? CreateProductRole(ProductRole productRole)
        {
            // The data layer signals failure with null rather than an exception. The
            // duplicate-name reason in the message is a guess and is not checked here.
            int? result = new ProductRoles().CreateProductRole(productRole);
            if (result == null)
            {
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Product role could not be created. Probable reason: role with that name already exists for this webshop."));
            }
            else
            {
                return result;
            }
        }

        /// <summary>
        /// For updating product role
        /// </summary>
        /// <param name="id"></param>
        /// <param name="productRole"></param>
        /// <returns>Returns true if product role is updated</returns>
        public bool UpdateProductRole(int id, ProductRole productRole)
        {
            bool isModified = new ProductRoles().UpdateProductRole(productRole, id);
            // A false result becomes 400, so a call that returns always returns true.
            if (isModified == false)
            {
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Product role could not be updated. Probable reason: role with that name already exists for this webshop or role already deleted."));
            }
            else
            {
                return isModified;
            }
        }

        /// <summary>
        /// For deleting product role
        /// </summary>
        /// <param name="id"></param>
        /// <returns>Returns true if product role is deleted</returns>
        public bool DeleteProductRole(int id)
        {
            // The data layer result is returned as is. False is not turned into an error status.
            return new ProductRoles().DeleteProductRole(id);
        }


        /// <summary>
        /// For adding product role to product
        /// </summary>
        /// <param name="productrole_id">product role ID</param>
        /// <param name="product_id">product ID</param>
        /// <returns>Returns true if product role is added to product</returns>
        [HttpPost]
        [Route("api/{language_id}/productroles/product/{productrole_id}/{product_id}")]
        public bool AddProductRoleToProduct(int productrole_id, int product_id)
        {
            #region Read params
            // Only a case-insensitive "true" enables batch mode. "1", "yes" or an empty value
            // leave it false.
            bool addBatchProducts = false;

            if (HttpContext.Current.Request.QueryString["addBatchProducts"] != null)
            {
                if (HttpContext.Current.Request.QueryString["addBatchProducts"].ToString().ToLower() == "true")
                {
                    addBatchProducts = true;
                }
            }
            #endregion

            return new ProductRoles().AddProductRoleToProduct(productrole_id, product_id, addBatchProducts);

        }

        /// <summary>
        /// For deleting product role from product
        /// </summary>
        /// <param name="productrole_id">product role ID</param>
        /// <param name="product_id">product ID</param>
        /// <returns>Returns true if product role is deleted from product</returns>
        [HttpDelete]
        [Route("api/{language_id}/productroles/product/{productrole_id}/{product_id}")]
        public bool RemoveProductRoleFromProduct(int productrole_id, int product_id)
        {
            return new ProductRoles().RemoveProductRoleFromProduct(productrole_id, product_id);

        }

        /// <summary>
        /// For adding product role to user
        /// </summary>
        /// <param name="productrole_id">product role ID</param>
        /// <param name="user_id">user ID</param>
        /// <returns>Returns true if product role is added to user</returns>
        [HttpPost]
        [Route("api/{language_id}/productroles/user/{productrole_id}/{user_id}")]
        public bool AddProductRoleToUser(int productrole_id, int user_id)
        {
            return new ProductRoles().AddProductRoleToUser(productrole_id, user_id);
        }

        /// <summary>
        /// For deleting product role from user
        /// </summary>
        /// <param name="productrole_id">product role ID</param>
        /// <param name="user_id">user ID</param>
        /// <returns>Returns true if product role is deleted from user</returns>
        [HttpDelete]
        [Route("api/{language_id}/productroles/user/{productrole_id}/{user_id}")]
        public bool RemoveProductRoleFromUser(int productrole_id, int user_id)
        {
            return new ProductRoles().RemoveProductRoleFromUser(productrole_id, user_id);
        }
    
        /// <summary>
        /// For adding product role to billboard ad
        /// </summary>
        /// <param name="productrole_id">product role ID</param>
        /// <param name="billboardad_id">billboard ad ID</param>
        /// <returns>Returns true if product role is added to billboard ad</returns>
        [HttpPost]
        [Route("api/{language_id}/productroles/billboardad/{productrole_id}/{billboardad_id}")]
        public bool AddProductRoleToBillboardAd(int productrole_id, int billboardad_id)
        {
            return new ProductRoles().AddProductRoleToBillboardAd(productrole_id, billboardad_id);
        }

        /// <summary>
        /// For deleting product role from billboard ad
        /// </summary>
        /// <param name="productrole_id">product role ID</param>
        /// <param name="billboardad_id">billboard ad ID</param>
        /// <returns>Returns true if product role is deleted from billboard ad</returns>
        [HttpDelete]
        [Route("api/{language_id}/productroles/billboardad/{productrole_id}/{billboardad_id}")]
        public bool RemoveProductRoleFromBillboardAd(int productrole_id, int billboardad_id)
        {
            return new ProductRoles().RemoveProductRoleFromBillboardAd(productrole_id, billboardad_id);
        }
    }
}
