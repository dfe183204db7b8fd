/*
 * Serves a paged search over production line overview rows, combining the posted search with route
 * and query string values before calling DataLayer.ProductionLinesOverview. ApplyPaging supplies
 * the page size and index, and the route supplies language_id. Optional supplier, under-supplier
 * and child-shop values come from the query string. The total count is read from the first
 * returned row.
 */
using System.Web.Http;
using Models;
using WebService.Utils; // Required for QueryStringHelper

namespace WebService.Controllers
{
    public class ProductionLinesOverviewController : BaseController<ProductionLineOverview>
    {
        public BasePagingClass<ProductionLineOverview> PostProductsAdminSearch(ProductionLinesOverviewSearchRequest search)
        {
            string routeName = "ProductionLinesOverviewSearch";
            var paging = ApplyPaging(routeName, null, null);

            string language_id = RequestContext.RouteData.Values["language_id"] as string;

            // Validate CustomerID
            if (search.CustomerID == null)
            {
                // Without a CustomerID no query runs, and an empty page with a zero total is
                // returned.
                paging.TotalItemsCount = 0;
                paging.ItemsCollection = new System.Collections.Generic.List<ProductionLineOverview>();
                return paging;
            }

            // Get additional security parameters
            int? userSupplierID = null;
            if (System.Web.HttpContext.Current.Request.QueryString["userSupplierID"] != null)
            {
                int tempSupplierID;
                // A value that does not parse as an integer is ignored and the filter stays null,
                // the same as when the key is absent.
                if (int.TryParse(System.Web.HttpContext.Current.Request.QueryString["userSupplierID"].ToString(), out tempSupplierID))
                {
                    userSupplierID = tempSupplierID;
                }
            }

            int? userUndersupplierID = null;
            if (System.Web.HttpContext.Current.Request.QueryString["userUndersupplierID"] != null)
            {
                int tempUndersupplierID;
                if (int.TryParse(System.Web.HttpContext.Current.Request.QueryString["userUndersupplierID"].ToString(), out tempUndersupplierID))
                {
                    userUndersupplierID = tempUndersupplierID;
                }
            }

            // Optional child shop parameters
            bool? includeChildShopOrders = QueryStringHelper.GetBool(System.Web.HttpContext.Current, "IncludChildShopOrders");
            // The key names IncludChildShopOrders and LoggedInCustomerID must match the query
            // string exactly as written here.
            int? loggedInCustomerID = QueryStringHelper.GetInt(System.Web.HttpContext.Current, "LoggedInCustomerID");

            // Get the production lines overview
            var productionLinesOverview = new DataLayer.ProductionLinesOverview()
                .getProductionLinesOverview(language_id, paging.PageSize, paging.PageIndex, search,
                    userSupplierID, userUndersupplierID, includeChildShopOrders, loggedInCustomerID);

            if (productionLinesOverview.Count == 0)
            {
                paging.TotalItemsCount = 0;
                paging.ItemsCollection = productionLinesOverview;
                return paging;
            }

            // The first row's TotalItemsCount is taken as the total across all pages; for example
            // 57 matches with a page size of 20 give a page of 20 rows and a total of 57. A null
            // count becomes 0.
            paging.TotalItemsCount = productionLinesOverview[0].TotalItemsCount.HasValue ? productionLinesOverview[0].TotalItemsCount.Value : 0;
            paging.ItemsCollection = productionLinesOverview;
            return paging;
        }
    }
}
