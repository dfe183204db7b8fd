/*
 * Exposes supplier reviews over ASP.NET Web API. Each action creates a new
 * DataLayer.SupplierReviews and passes its arguments straight through, so the controller keeps no
 * state between calls. The list action reads optional supplierID and userID filters from the raw
 * query string. The single-review action turns a missing row into a logged 404 response.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using Models;
using WebService.Utils;

namespace WebService.Controllers
{
    public class SupplierReviewsController : ApiController
    {
        // GET api/suppliersreview
        public List<SupplierReview> GetSupplierReviews()
        {
            // Each filter stays null unless its query value parses as an int, so '?supplierID=abc'
            // is dropped rather than rejected. A null filter is passed on to getSupplierReviews as
            // is.
            int? supplierID = null;
            {
                if (HttpContext.Current.Request.QueryString["supplierID"] != null &&
                    int.TryParse(HttpContext.Current.Request.QueryString["supplierID"].ToString(),
                        out int supplierID_temp))
                {
                    supplierID = supplierID_temp;
                }
            }
            int? userID = null;
            {
                if (HttpContext.Current.Request.QueryString["userID"] != null &&
                    int.TryParse(HttpContext.Current.Request.QueryString["userID"].ToString(), out int userID_temp))
                {
                    userID = userID_temp;
                }
            }

            var suppliersReviews = new DataLayer.SupplierReviews().getSupplierReviews(supplierID, userID);
            // An empty result is answered with a new empty list, so callers receive a JSON []
            // rather than an error.
            if (suppliersReviews.Count == 0)
            {
                var emptyList = new List<SupplierReview>();
                return emptyList;
            }

            return suppliersReviews;
        }

        // GET api/supplierreview/5
        public SupplierReview GetSupplierReview(int id)
        {
            var supplierReview = new DataLayer.SupplierReviews().getSupplierReview(id);
            if (supplierReview == null)
            {
                // The not-found case is written to the error log before the exception, because
                // throwing ends the action and nothing after it would run.
                CommonUtils.Log4NetWriteErrorLog(HttpContext.Current.Request.HttpMethod,
                 HttpContext.Current.Request.Path,
                 HttpContext.Current.Request.Url.ToString(),
                 "Supplier review not found.",
                 HttpStatusCode.NotFound);
 
 
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound,
                    "Supplier review not found."));
            }

            return supplierReview;
        }

        // POST api/supplierReview
        public bool PostSupplierReview(SupplierReview supplierReview)
        {
            return new DataLayer.SupplierReviews().createSupplierReview(supplierReview);
        }

        // DELETE api/supplierReview/5
        public bool DeleteSupplierReview(int id)
        {
            return new DataLayer.SupplierReviews().deleteSupplierReview(id);
        }
    }
}
