/*
 * Serves product previews over HTTP. The list action turns query-string flags and optional integer
 * IDs into arguments for one ProductsPreview data-layer call. It then packs the returned rows, the
 * paging state from ApplyPaging and any home-page category returned through out parameters into a
 * BasePagingClass response. The single-item action reads a smaller set of the same kinds of
 * parameters and fetches one preview by id. If nothing comes back, it logs the miss and answers
 * 404. Both actions take the language from the language_id route value and read query-string
 * values from HttpContext.Current instead of binding them as action arguments.
 */
using DataLayer;
using Models;
using System.Collections.Generic;
using System.Web;
using System.Net.Http;
using System.Net;
using System.Web.Http;

namespace WebService.Controllers
{
    /// <summary>
    /// ApplyPaging is not defined in this class, so it comes from
    /// BaseController&lt;ProductPreview&gt;; the list action calls it with the key ProductsPreview
    /// to get PageSize and PageIndex before querying.
    /// </summary>
    public class ProductsPreviewController : BaseController<ProductPreview>
    {
        /// <summary>
        /// Get products previews.
        /// </summary>
        /// <returns>Products previews list.</returns>     
        public BasePagingClass<ProductPreview> GetProductsPreview()
        {
            //Get language from route
            string language_id = RequestContext.RouteData.Values["language_id"] as string;

            //Get querystring parameters
            bool activeLinkOrders = HttpContext.Current.Request.QueryString["activeLinkOrders"] != null && HttpContext.Current.Request.QueryString["activeLinkOrders"].ToString().ToLower() == "true";
            // Each flag is true only when its key is present and its value lowercases to "true".
            // So ?featured=TRUE counts, while ?featured=1, ?featured=yes or a missing key all give
            // false. Every boolean read in this file follows the same pattern.
            bool featured = HttpContext.Current.Request.QueryString["featured"] != null && HttpContext.Current.Request.QueryString["featured"].ToString().ToLower() == "true";
            bool christmas = HttpContext.Current.Request.QueryString["christmas"] != null && HttpContext.Current.Request.QueryString["christmas"].ToString().ToLower() == "true";
            bool express = HttpContext.Current.Request.QueryString["express"] != null && HttpContext.Current.Request.QueryString["express"].ToString().ToLower() == "true";
            bool news = HttpContext.Current.Request.QueryString["news"] != null && HttpContext.Current.Request.QueryString["news"].ToString().ToLower() == "true";
            bool special = HttpContext.Current.Request.QueryString["special"] != null && HttpContext.Current.Request.QueryString["special"].ToString().ToLower() == "true";
            bool hotDeals = HttpContext.Current.Request.QueryString["hotDeals"] != null && HttpContext.Current.Request.QueryString["hotDeals"].ToString().ToLower() == "true";
            // The query key is "new", but the local name carries an underscore because new is a C#
            // keyword.
            bool _new = HttpContext.Current.Request.QueryString["new"] != null && HttpContext.Current.Request.QueryString["new"].ToString().ToLower() == "true";
            bool stockBalance = HttpContext.Current.Request.QueryString["stockBalance"] != null && HttpContext.Current.Request.QueryString["stockBalance"].ToString().ToLower() == "true";
            bool deleted = HttpContext.Current.Request.QueryString["deleted"] != null && HttpContext.Current.Request.QueryString["deleted"].ToString().ToLower() == "true";
            bool invisible = HttpContext.Current.Request.QueryString["invisible"] != null && HttpContext.Current.Request.QueryString["invisible"].ToString().ToLower() == "true";
            // This flag is read with the others but passed to getProductsPreview after
            // childCustomerID. All arguments in that call are positional, so their order there
            // must match the data-layer signature, whatever order these reads are in.
            bool filterBatchProducts = HttpContext.Current.Request.QueryString["filterBatchProducts"] != null && HttpContext.Current.Request.QueryString["filterBatchProducts"].ToString().ToLower() == "true";

            // Integer parameters stay null when the key is absent or the value does not parse as
            // an int. For example, ?categoryID=12 gives 12, while ?categoryID=abc gives null with
            // no error response.
            int? categoryID = null;
            if (HttpContext.Current.Request.QueryString["categoryID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["categoryID"].ToString(), out int superCategoryID)) { categoryID = superCategoryID; }

            int? supplierID = null;
            if (HttpContext.Current.Request.QueryString["supplierID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["supplierID"].ToString(), out int superSupplierID)) { supplierID = superSupplierID; }

            int? currencyID = null;
            if (HttpContext.Current.Request.QueryString["currencyID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["currencyID"].ToString(), out int superCurrencyID)) { currencyID = superCurrencyID; }

            int? customerID = null;
            if (HttpContext.Current.Request.QueryString["customerID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out int superCustomerID)) { customerID = superCustomerID; }

            bool admin = HttpContext.Current.Request.QueryString["admin"] != null && HttpContext.Current.Request.QueryString["admin"].ToString().ToLower() == "true";

            int? childCustomerID = null;
            if (HttpContext.Current.Request.QueryString["childCustomerID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["childCustomerID"].ToString(), out int superChildCustomerID)) { childCustomerID = superChildCustomerID; }

            bool onlyWithoutWebshop = HttpContext.Current.Request.QueryString["onlyWithoutWebshop"] != null && HttpContext.Current.Request.QueryString["onlyWithoutWebshop"].ToString().ToLower() == "true";
            // This ID is read independently of the onlyWithoutWebshop flag above. Neither value
            // requires the other here, so any rule pairing them is left to the data layer.
            int? onlyWithoutWebshopCustomerID = null;
            if (HttpContext.Current.Request.QueryString["onlyWithoutWebshopCustomerID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["onlyWithoutWebshopCustomerID"].ToString(), out int superOnlyWithoutWebshopCustomerID)) { onlyWithoutWebshopCustomerID = superOnlyWithoutWebshopCustomerID; }

            bool onlyISPs = HttpContext.Current.Request.QueryString["onlyISPs"] != null && HttpContext.Current.Request.QueryString["onlyISPs"].ToString().ToLower() == "true";

            int? sortBy = null;
            if (HttpContext.Current.Request.QueryString["sortBy"] != null && int.TryParse(HttpContext.Current.Request.QueryString["sortBy"].ToString(), out int superSortBy)) { sortBy = superSortBy; }

            int? sortByColorID = null;
            if (HttpContext.Current.Request.QueryString["sortByColorID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["sortByColorID"].ToString(), out int superSortByColorID)) { sortByColorID = superSortByColorID; }

            bool firstSubcategoryRule = HttpContext.Current.Request.QueryString["firstSubcategoryRule"] != null && HttpContext.Current.Request.QueryString["firstSubcategoryRule"].ToString().ToLower() == "true";
            bool returnHomePageCategoryProducts = HttpContext.Current.Request.QueryString["returnHomePageCategoryProducts"] != null && HttpContext.Current.Request.QueryString["returnHomePageCategoryProducts"].ToString().ToLower() == "true";
            bool isWebshop = HttpContext.Current.Request.QueryString["isWebshop"] != null && HttpContext.Current.Request.QueryString["isWebshop"].ToString().ToLower() == "true";
            int? userID = null;
            // userID is passed as the last argument, after the out parameters, so it is easy to
            // miss when changing the call.
            if (HttpContext.Current.Request.QueryString["userID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["userID"].ToString(), out int superUserID)) { userID = superUserID; }

            //get paging variables from PageRestrictions
            BasePagingClass<ProductPreview> paging = ApplyPaging("ProductsPreview");

            //Call function to return Product Previews
            List<ProductPreview> productsPreview = new ProductsPreview().getProductsPreview(language_id, paging.PageSize, paging.PageIndex, activeLinkOrders, featured, christmas, express, news, special, hotDeals, _new, stockBalance, deleted, invisible,
                categoryID, supplierID, currencyID, customerID, admin, childCustomerID, filterBatchProducts, onlyWithoutWebshop, onlyWithoutWebshopCustomerID, onlyISPs,
                sortBy, sortByColorID, firstSubcategoryRule, returnHomePageCategoryProducts, out int? homePageCategoryID, out string homePageCategoryName, out List<ProductPreview> homePageCategoryProducts, isWebshop, userID);

            //Fill HomePageCategory response
            paging.HomePageCategoryID = homePageCategoryID;
            paging.HomePageCategoryName = homePageCategoryName;
            paging.HomePageCategoryProducts = homePageCategoryProducts;
            // HomePageCategoryProductsCount is set only when both the category ID and its product
            // list came back non-null. Otherwise the ID, name and product list are still copied as
            // they are and the count is left untouched.
            if (homePageCategoryID != null && homePageCategoryProducts != null)
            {
                // An empty list gives 0 instead of indexing element 0, which would throw. For a
                // non-empty list, the first product's TotalItemsCount is copied as-is, including
                // null, with no fallback to 0.
                if (homePageCategoryProducts.Count == 0) paging.HomePageCategoryProductsCount = 0;
                else
                    paging.HomePageCategoryProductsCount = homePageCategoryProducts[0].TotalItemsCount;
            }

            //Check if result is empty
            if (productsPreview.Count == 0)
            {
                // For an empty page the total is 0, and the empty list from the data layer, not
                // null, becomes ItemsCollection.
                paging.TotalItemsCount = 0;
                
                paging.ItemsCollection = productsPreview;

                return paging;  //return empty collection
            }

            // The total across all pages is read from the first row's TotalItemsCount, with null
            // becoming 0. For example, a first row carrying 57 gives TotalItemsCount 57 even when
            // the page holds 20 rows. Unlike the size endpoints, the per-row count is not cleared,
            // so it stays on each returned item.
            paging.TotalItemsCount = productsPreview[0].TotalItemsCount ?? 0;
                        
            //combine results in  collection
            paging.ItemsCollection = productsPreview;

            return paging;
        }


        /// <summary>
        /// Get product preview by ID.
        /// </summary>
        /// <param name="id">Product id.</param>
        /// <returns>Product.</returns>
        /// <exception cref="HttpResponseException">If no Product, not found.</exception>
        public ProductPreview GetProductPreview(int id)
        {
            //Get language from route
            string language_id = RequestContext.RouteData.Values["language_id"] as string;

            //Get querystring parameters
            bool deleted = HttpContext.Current.Request.QueryString["deleted"] != null && HttpContext.Current.Request.QueryString["deleted"].ToString().ToLower() == "true";
            bool invisible = HttpContext.Current.Request.QueryString["invisible"] != null && HttpContext.Current.Request.QueryString["invisible"].ToString().ToLower() == "true";
            bool admin = HttpContext.Current.Request.QueryString["admin"] != null && HttpContext.Current.Request.QueryString["admin"].ToString().ToLower() == "true";

            // currencyID and customerID follow the list action's rule: null when absent or
            // unparsable.
            int? currencyID = null;
            if (HttpContext.Current.Request.QueryString["currencyID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["currencyID"].ToString(), out int superCurrencyID)) { currencyID = superCurrencyID; }

            int? customerID = null;
            if (HttpContext.Current.Request.QueryString["customerID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out int superCustomerID)) { customerID = superCustomerID; }

            //Check result is null, return 404 not found
            ProductPreview productPreview = new ProductsPreview().getProductPreview(id, language_id, deleted, invisible, currencyID, customerID, admin);
            // The data layer signals "no product" with null, so this check is the only path to a
            // 404. Any other result is returned unchanged.
            if (productPreview == null)
            {
                // The log entry records the HTTP method, path and full URL with status NotFound
                // before the exception is thrown. This means the miss is logged even though the
                // caller only sees the error response.
                Utils.CommonUtils.Log4NetWriteErrorLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path, HttpContext.Current.Request.Url.ToString(), "Product not found.", HttpStatusCode.NotFound);
                // Throwing HttpResponseException lets Web API send the error response built by
                // CreateErrorResponse with status 404, rather than a 200 with an empty body.
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Product not found."));
            }

            return productPreview;
        }
    }
}
