/*
 * Serves export data: product ids changed after a given time for one supplier, full data for
 * chosen products and customers, all stocks, and all categories with translations. Each action
 * hands its inputs to the ProductExport instance made in the constructor and returns its result
 * unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using System;
using System.Web;
using System.Globalization;

namespace WebService.Controllers
{
    using DataLayer;
    using Models;

    public class ProductsExportController : ApiController
    {
        private ProductExport pe;

        public ProductsExportController()
        {
            pe = new ProductExport();
        }
        [HttpGet]
        [Route("api/productexport/getproductids/{supplierId}")]
        public List<ProductIdExportModel> GetProductIdsForExport(int supplierId)
        {
            // updatedAfterDate must match "dd-MM-yyyy HH:mm" under the invariant culture, with a
            // 24-hour clock; a missing parameter throws on ToString, and any other format makes
            // ParseExact throw a FormatException.
            DateTime parsedDate = DateTime.ParseExact(HttpContext.Current.Request.QueryString["updatedAfterDate"].ToString(), "dd-MM-yyyy HH:mm", System.Globalization.CultureInfo.InvariantCulture);

            var result = pe.GetProductListOfIdsForExport(supplierId, parsedDate);

            return result;
        }

        [HttpPost]
        [Route("api/productexport/getexportproduct/data")]
        public ExportDataModel GetExportProductData([FromBody]GetExportProductDataModel model)
        {
            // The body must be present with a non-null ProductIdExportModels, because that
            // collection is turned into a list before the call.
            var result = pe.GetProductsDataForExport(model.ProductIdExportModels.ToList(), model.CustomerIds);

            return result;
        }

        [HttpGet]
        [Route("api/productexport/getproductsstocks")]
        public List<ProductStocksExportModel> GetProductsStocks()
        {
            var result = pe.GetStocksForExport();

            return result;
        }

        [HttpGet]
        [Route("api/productexport/getcategoriesdata")]
        public CategoryDataExportModel GetAllCategoriesWithTranslations()
        {
            var result = pe.GetCategoriesData();

            return result;

        }
    }
}
