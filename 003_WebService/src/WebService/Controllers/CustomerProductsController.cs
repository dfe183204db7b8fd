/*
 * Exposes customer-product endpoints that build a new DataLayer.CustomerProducts for each call and
 * return its result as the response. Updates are validated into a ModelStateDictionary first; on
 * failure the request is logged as a warning and a 400 response carrying those errors is thrown,
 * so the data layer is never reached. Removing a customer from a product turns a zero result from
 * the data layer into a 400 error.
 */
using Models;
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
    public class CustomerProductsController : ApiController
    {
        [HttpGet]
        [Route("api/{language_id}/CustomerProducts/{customerID}/{productID}")]
        public CustomerProduct GetCustomerProduct(int customerID, int productID)
        {
            return new DataLayer.CustomerProducts().getCustomerProduct(customerID, productID);
        }

        /// <summary>
        /// This overload adds an includeChildCustomers segment and returns a list from
        /// getCustomersProduct instead of a single product.
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/CustomerProducts/{customerID}/{productID}/{includeChildCustomers}")]
        public List<CustomerProduct> GetCustomerProduct(int customerID, int productID, bool includeChildCustomers)
        {
            return new DataLayer.CustomerProducts().getCustomersProduct(customerID, productID, includeChildCustomers);
        }


        public bool UpdateCustomerProduct(CustomerProduct product)
        {
            ModelStateDictionary ms;
            // Validation must run before the data layer call, because the throw below is what
            // stops invalid data from being written.
            if (!isCustomerProductValid(product, out ms))
            {
                CommonUtils.Log4NetWriteRequestLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path,
                         HttpContext.Current.Request.Url.ToString(), ms, log4net.Core.Level.Warn);
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }
            return new DataLayer.CustomerProducts().updateCustomerProduct(product);
        }

        /// <summary>
        /// Collects every failure instead of stopping at the first, so one 400 response lists all
        /// problems. Translations are required, at least one image not marked delete is required,
        /// and each kept image needs translations.
        /// </summary>
        private bool isCustomerProductValid(CustomerProduct cp, out ModelStateDictionary ms)
        {
            bool b = true;
            ms = new ModelStateDictionary();

            // validate translations
            if (cp.CustomerTranslations == null || cp.CustomerTranslations.Count == 0)
                ms.AddModelError("product.CustomerTranslations", "Product translations are required.");

            //validate images
            if (cp.CustomerProductImages == null || cp.CustomerProductImages.Where(x => x.Action != ActionOptions.delete).Count() == 0)
                ms.AddModelError("product.CustomerProductImages", "At least one product image is required." );
            else
            {
                // The indexes in the error keys count only images kept here, not positions in the
                // submitted list. For example, with submitted images [delete, kept without
                // translations], the error key is CustomerProductImages[0].
                List<ProductImage> images = cp.CustomerProductImages.Where(x => x.Action != ActionOptions.delete).ToList();
                for (int i = 0; i < images.Count; i++)
                {
                    if (images[i].Translations == null || images[i].Translations.Count == 0)
                        ms.AddModelError("product.CustomerProductImages[" + i.ToString() + "].Translations", "Product image translations are required.");
                }

            }


            // Valid only when no error was added above.
            if (ms.Count > 0) b = false;
            return b;
        }

        [HttpDelete]
        [Route("api/{language_id}/CustomerProducts/{customerID}/{productID}")]
        public bool DeleteCustomerProduct(int customerID, int productID)
        {
            return new DataLayer.CustomerProducts().deleteCustomerProduct(customerID, productID);
        }

        [HttpDelete]
        [Route("api/{language_id}/CustomerFromProducts/{customerID}/{productID}")]
        public bool DeleteCustomerFromProduct(int customerID, int productID)
        {
            int result = new DataLayer.CustomerProducts().deleteCustomerFromProduct(customerID, productID);
            ModelStateDictionary modelState = new ModelStateDictionary();
            // A result of 0 from the data layer is reported as a client error ("customer not
            // mapped"), not as false.
            if(result == 0)
            {
                modelState.AddModelError("CustomerProduct", "customer not mapped to that product.");
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, modelState));
            }

            // True only for exactly 1. Any other non-zero result, for example 2, returns false
            // without an error.
            return result == 1;
        }

        [HttpPost]
        [Route("api/{language_id}/CustomersProductInfo")]
        public bool UpdateCustomersProductInfo(CustomerProductInfo cp)
        {
            return new DataLayer.CustomerProducts().updateCustomersProductInfo(cp);
        }
    }
}
