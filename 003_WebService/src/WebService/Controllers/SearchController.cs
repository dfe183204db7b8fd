using DataLayer;
using Models;
using System.Collections.Generic;
using System.Web;
using System.Web.Http;

namespace WebService.Controllers
{
    public class SearchController : BaseController<ProductPreview>
    {
        /// <summary>
        /// Performs Search By Product Name OR Category ID AND SpecNo.
        /// </summary>
        /// <param name="search">Search by Category. Name="" for not used. If Category ID.</param>
        /// <returns>List of Product Preview.</returns>
        public BasePagingClass<ProductPreview> PostSearch(SearchRequest search)
        {
            //Get language from route
            string language_id = RequestContext.RouteData.Values["language_id"] as string;

            //get paging variables from PageRestrictions
            BasePagingClass<ProductPreview> paging = ApplyPaging("Search");

            //if category = 10519 sort by article nr and set NumberOfUnreadEmails = 1 in response
            if (search.CategoryID == 10519)
            {
                search.SortBy = 3;
                paging.NumberOfUnreadEmails = 1;
            }
            else
            {
                paging.NumberOfUnreadEmails = 0;
            }


            //Get querystring parameters
            bool? deleted = WebService.Utils.QueryStringHelper.GetBool(HttpContext.Current, "deleted");
            bool? notDeleted = WebService.Utils.QueryStringHelper.GetBool(HttpContext.Current, "notDeleted");
            bool? invisible = WebService.Utils.QueryStringHelper.GetBool(HttpContext.Current, "invisible");
            bool? visible = WebService.Utils.QueryStringHelper.GetBool(HttpContext.Current, "visible");


            //Call function to return Product Previews
            List<ProductPreview> productsPreview = new ProductsPreview().getProductsPreview(language_id, paging.PageSize, paging.PageIndex, search, deleted, notDeleted, invisible, visible);

            //Check if result is empty
            if (productsPreview.Count == 0)
            {
                paging.TotalItemsCount = 0;

                paging.ItemsCollection = productsPreview;

                return paging;  //return empty collection
            }

            paging.TotalItemsCount = productsPreview[0].TotalItemsCount ?? 0;

            //combine results in  collection
            paging.ItemsCollection = productsPreview;

            return paging;
        }

        /// <summary>
        /// Performs Search By Product Name.
        /// </summary>
        /// <param name="name">Name to be searched.</param>
        /// <returns>List of SearchProduct.</returns>
        public List<SearchProduct> GetSearchProductName(string name, int customerID)
        {
            string language_id = RequestContext.RouteData.Values["language_id"] as string;

            //Get querystring parameters
            int? userID = null;
            if (HttpContext.Current.Request.QueryString["userID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["userID"].ToString(), out int superUserID)) { userID = superUserID; }

            //Call function
            List<SearchProduct> products = new List<SearchProduct>();

            if (name != null)
            {
                products = new ProductsPreview().getSearchProductName(name, customerID, language_id, userID);
            }

            return products;
        }

        /// <summary>
        /// Performs Search By Material.
        /// </summary>
        /// <param name="material">Material to be searched.</param>
        /// <returns>List of Material.</returns>
        public List<SearchMaterial> GetSearchProductMaterial(string material, int customerID)
        {
            string language_id = RequestContext.RouteData.Values["language_id"] as string;

            //Call function
            List<SearchMaterial> materials = new List<SearchMaterial>();
            if (!string.IsNullOrWhiteSpace(material))
            {
                materials = new ProductsPreview().getSearchProductMaterial(material, customerID, language_id);
            }

            return materials;
        }
    }
}
