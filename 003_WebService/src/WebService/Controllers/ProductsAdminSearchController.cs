/*
 * Runs an admin product search, one page at a time. The paging object comes from ApplyPaging, and
 * its total item count is taken from the first row the data layer returns.
 */
using Models;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace WebService.Controllers
{
	public class ProductsAdminSearchController : BaseController<ProductPreview>
	{
		[HttpPost]
		[Route("api/{language_id}/productsadminsearch")]
		public BasePagingClass<ProductPreview> PostProductsAdminSearch(ProductsAdminSearchRequest search)
		{
			string languageID = this.RequestContext.RouteData.Values["language_id"] as string;

			string key = "ProductsAdminSearch";
			BasePagingClass<ProductPreview> paging = ApplyPaging(key);

			List<ProductPreview> productsPreview = new DataLayer.ProductsPreview().getProductsAdminSearch(
					languageID, paging.PageSize, paging.PageIndex, search);

			if (productsPreview.Count == 0)
			{
				paging.TotalItemsCount = 0;
				paging.ItemsCollection = productsPreview;
				return paging;
			}
			else
			{
				// Each row carries the overall total, so the first row supplies it, falling back
				// to 0 when null. ToList makes the lazy Select run, which clears that field on
				// each item.
				paging.TotalItemsCount = productsPreview[0].TotalItemsCount ?? 0;
				productsPreview.Select((ProductPreview p) =>
				{
					p.TotalItemsCount = null;
					return p;
				}).ToList();
				paging.ItemsCollection = productsPreview;
				return paging;
			}
		}
	}
}
