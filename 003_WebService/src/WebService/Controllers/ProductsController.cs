using DataLayer;
using Models;
using System.Web;
using System.Net.Http;
using System.Net;
using System.Web.Http;

namespace WebService.Controllers
{
    public class ProductsController : BaseController<Product>
    {
        /// <summary>
        /// Get product by ID.
        /// </summary>
        /// <param name="id">Product id.</param>
        /// <returns>Product.</returns>
        /// <exception cref="HttpResponseException">If no Product, not found.</exception>
        public Product GetProduct(int id)
        {
            //Get language from route
            string language_id = RequestContext.RouteData.Values["language_id"] as string;

            //Get querystring parameters
            int? currencyID = null;
            if (HttpContext.Current.Request.QueryString["currencyID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["currencyID"].ToString(), out int superCurrencyID)) { currencyID = superCurrencyID; }

            int? customerID = null;
            if (HttpContext.Current.Request.QueryString["customerID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out int superCustomerID)) { customerID = superCustomerID; }

            //Check result is null, return 404 not found
            Product product = new Products().getProduct(id, false, language_id, false, false, false, currencyID, customerID);
            if (product == null)
            {
                Utils.CommonUtils.Log4NetWriteErrorLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path, HttpContext.Current.Request.Url.ToString(), "Product not found.", HttpStatusCode.NotFound);
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Product not found."));
            }

            return product;
        }
    }
}
