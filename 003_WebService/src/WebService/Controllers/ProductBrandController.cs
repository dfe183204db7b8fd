/*
 * Handles product brands through the ProductBrands data layer: creating a brand, listing brands
 * page by page, fetching one by Id and counting by user and customer. PostBrand turns the numeric
 * status from CreateBrand into a boolean or an HTTP 400.
 */
using System.Collections.Generic;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.ModelBinding;
using DataLayer;
using log4net.Core;
using Models;
using WebService.Utils;

namespace WebService.Controllers
{
    public class ProductBrandController : BaseController<ProductBrand>
    {
        public bool PostBrand(ProductBrand ProductBrand)
        {
            int result = new ProductBrands().CreateBrand(ProductBrand);
            // Status 1 or 3 gives true, 2 and 4 give 400 with different messages, and any other
            // value gives false.
            if (result == 1 || result == 3)
                return true;
            else if (result == 2)
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Brand Name not available."));
            else if (result == 4)
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Brand Name already available."));

            return false;
        }

        public List<GetProductBrand> GetBrands()
        {
            BasePagingClass<ProductBrand> ProductBrand = ApplyPaging("ProductBrand");
            // Only PageIndex and PageSize are used, passed index first. The Orders widget call
            // takes size first.
            return new DataLayer.ProductBrands().GetProductBrands(ProductBrand.PageIndex, ProductBrand.PageSize);
        }

        public GetProductBrand GetBrand(int Id)
        {
            return new DataLayer.ProductBrands().GetProductBrand(Id);
        }

		public List<BrandCount> GetBrandCount(int UserId, int CustomerId)
		{
			return new DataLayer.ProductBrands().GetBrandCount(UserId, CustomerId);
		}

    }
}
