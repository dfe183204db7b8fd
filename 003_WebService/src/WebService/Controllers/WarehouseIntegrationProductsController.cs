/*
 * Serves the warehouse-integration endpoints under the transportexchanger routes. Most actions
 * hand their input straight to a WarehouseIntegrationProduct service and return its result. The
 * queued-products action also pairs each queued document with full product data from a Products
 * service. Both service objects are created in the constructor, so each controller instance has
 * its own pair.
 */
using DataLayer;
using Models.WarehouseIntegration;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Claims;
using System.Web;
using System.Web.Http;
using WebService.Filters;

namespace WebService.Controllers
{
    public class WarehouseIntegrationProductsController : ApiController
    {
        WarehouseIntegrationProduct whIntProductSvc;
        Products productServices;
        public WarehouseIntegrationProductsController()
        {
            whIntProductSvc = new WarehouseIntegrationProduct();
            productServices = new Products();
        }

        [HttpGet, Route("api/{language_id}/transportexchanger/getlogisticvendorqueuedproducts/{logisticvendorID}")]
        public List<WarehouseProduct> GetLogisticVendorQueuedProducts(int logisticvendorID)
        {
            int? customerId = null;
            int cId;

            // The customerid comes from the query string, not from the route. If it is absent or
            // not an integer, such as "?customerid=abc", customerId stays null, and null is passed
            // to both the queue lookup and each product lookup.
            var qs = HttpContext.Current.Request.QueryString;
            if (qs["customerid"] != null)
            {
                if (int.TryParse(qs["customerid"].ToString(), out cId))
                {
                    customerId = cId;
                }
            }

            var queuedWHProducts = whIntProductSvc.GetLogistciVendorQueuedProducts(logisticvendorID, customerId);
            var warehouseProducts = new List<WarehouseProduct>();

            // Each queued document makes one getProduct call, so N queued items mean N lookups.
            // The output keeps the service's order, with each document next to its product.
            foreach (var product in queuedWHProducts)
            {
                var returnProduct = productServices.getProduct(product.ProductId, false, "all", true, false, false, null, customerId, null, false, false, false, null, null, false, null, false);

                warehouseProducts.Add(new WarehouseProduct() { WarehouseProductDocument = product, Product = returnProduct });
            }

            return warehouseProducts;
        }

        [HttpGet, Route("api/{language_id}/transportexchanger/getcustomerwarehouseproducts/")]
        public List<int> GetCustomerWarhouseProducts(WHIGetCustormerWarehouseProducts request)
        {
            // The id list comes back from the service unchanged.
            return whIntProductSvc.GetCustomerWarhouseProducts(request);
        }


        [HttpPost, Route("api/{language_id}/transportexchanger/updatewarehousenewproductstatus/")]
        public WarehouseIntegrationProductAddUpdateStatus UpdateWarehouseNewProductStatus(WarehouseIntegrationProductDocument newStatus)
        {

            // The service's add/update status is returned as is.
            return whIntProductSvc.UpdateWarehouseNewProductStatus(newStatus);

        }

        [HttpGet, Route("api/{language_id}/transportexchanger/productwarhousestatus/{productId}")]
        public WarehouseIntegrationProductStatus GetProductWarehouseStatus(int productId)
        {

            return whIntProductSvc.GetProductWarehouseStatus(productId);
        }


        [HttpPost, Route("api/{language_id}/transportexchanger/product/test/")]
        [BasicAuthentication]
        public void Test()
        {
            // Behind the BasicAuthentication filter, this loads one fixed product for a fixed
            // customer id. It then adds or updates that product in the vendor queue through a new
            // service instance, not through the whIntProductSvc field.
            var prod = productServices.getProduct(23140, false, "all", true, false, false, null, 15, null, false, false, false, null, null, false, null, false);
            var wi = new WarehouseIntegrationProduct();
            wi.AddOrUpdateWarehouseProductToVendorQueue(prod);
        }




    }
}
