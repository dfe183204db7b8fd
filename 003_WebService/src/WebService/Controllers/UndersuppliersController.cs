/*
 * Exposes list, single-item, create, update and delete actions for undersuppliers, each delegating
 * to a new DataLayer.Undersuppliers instance. The list action checks the paging query parameters,
 * reads the filter values, passes paging through ApplyPaging from the base controller, and fills
 * the returned paging object with the items and a total count taken from the first row.
 */
using System.Net.Http;
using System.Web.Http;
using Models;
using WebService.Utils;

namespace WebService.Controllers
{
    public class UndersuppliersController : BaseController<Undersupplier>
    {
        public BasePagingClass<Undersupplier> GetUndersuppliers()
        {
            int? pageSize = null;
            int? pageIndex = null;

            // These fixed values are used only when both paging parameters are missing; otherwise
            // both are passed to ApplyPaging as null.
            if (System.Web.HttpContext.Current.Request.QueryString["pageSize"] == null &&
                System.Web.HttpContext.Current.Request.QueryString["pageIndex"] == null)
            {
                pageSize = 1;
                pageIndex = 1000;
            }

            int? customerID = null;
            // A non-numeric customer ID leaves the filter null.
            if (System.Web.HttpContext.Current.Request.QueryString["CustomerID"] != null)
            {
                int tempCustomerID;
                if (int.TryParse(System.Web.HttpContext.Current.Request.QueryString["customerID"].ToString(), out tempCustomerID))
                {
                    customerID = tempCustomerID;
                }
            }

            string undersupplierName = System.Web.HttpContext.Current.Request.QueryString["undersupplierName"];

            int? supplierID = QueryStringHelper.GetInt(System.Web.HttpContext.Current, "SupplierID");

            var paging = ApplyPaging("Undersuppliers", pageSize, pageIndex);

            var undersuppliers = new DataLayer.Undersuppliers().getUndersuppliers(paging.PageSize, paging.PageIndex, customerID, undersupplierName, supplierID);
            // With no rows there is no total to read, so the count is set to zero explicitly.
            if (undersuppliers.Count == 0)
            {
                paging.TotalItemsCount = 0;
                paging.ItemsCollection = undersuppliers;
                return paging;
            }

            // The total count is read from the first row, and a null value becomes zero.
            paging.TotalItemsCount = undersuppliers[0].TotalItemsCount.HasValue ? undersuppliers[0].TotalItemsCount.Value : 0;
            paging.ItemsCollection = undersuppliers;
            return paging;
        }

        public Undersupplier GetUndersupplier(int id)
        {
            Undersupplier undersupplier = new DataLayer.Undersuppliers().getUndersupplier(id);
            if (undersupplier == null)
            {
                // A missing record becomes an HTTP 404 response instead of a null body.
                throw new HttpResponseException(Request.CreateErrorResponse(System.Net.HttpStatusCode.NotFound, "Undersupplier not found."));
            }
            return undersupplier;
        }

        public int? CreateUndersupplier(Undersupplier undersupplier)
        {
            return new DataLayer.Undersuppliers().createUndersupplier(undersupplier);
        }

        public bool UpdateUndersupplier(int id, Undersupplier undersupplier)
        {
            return new DataLayer.Undersuppliers().updateUndersupplier(undersupplier, id);
        }

        public bool DeleteUndersupplier(int id)
        {
            return new DataLayer.Undersuppliers().deleteUndersupplier(id);
        }
    }
}
