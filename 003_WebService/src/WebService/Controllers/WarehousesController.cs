/*
 * Exposes create, read, update and delete endpoints for warehouses, each passing straight through
 * to the Warehouses data class. The list action reads optional logisticsVendorID and customerID
 * filters and a returnAllWarehouses switch from the query string. It gets page size and index from
 * the inherited ApplyPaging and passes all of them to the data layer in one call. The page is
 * returned in that paging object along with a total count taken from the returned items.
 */
using DataLayer;
using Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;

namespace WebService.Controllers
{
    public class WarehousesController : BaseController<Models.Warehouse>
    {
        [HttpGet]
        [Route("api/{language_id}/warehouses")]
        public BasePagingClass<Models.Warehouse> GetWarehouses()
        {
            var lvID = (int?)null;

            // A missing or non-numeric logisticsVendorID leaves this filter null; customerID below
            // is handled the same way.
            if (HttpContext.Current.Request.QueryString["logisticsVendorID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["logisticsVendorID"].ToString(), out int logisticsVendorIDquery))
            {
                lvID = logisticsVendorIDquery;
            }

            var customerID = (int?)null;

            if (HttpContext.Current.Request.QueryString["customerID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out int customerIDquerystring))
            {
                customerID = customerIDquerystring;
            }

            // Only the value true, in any letter case, sets this switch; anything else passes
            // false.
            var returnAllWarehouses = HttpContext.Current.Request.QueryString["returnAllWarehouses"] != null && HttpContext.Current.Request.QueryString["returnAllWarehouses"].ToString().ToLower() == "true";

            var pagingInfo = ApplyPaging(nameof(Models.Warehouse), null, null);
            List<Models.Warehouse> ItemsCollection = new Warehouses().GetWarehouses(lvID, customerID, pagingInfo.PageSize, pagingInfo.PageIndex, returnAllWarehouses);
            if (ItemsCollection.Count == 0)
            {
                pagingInfo.TotalItemsCount = 0;
            }
            else
            {
                // The total is read from the first item, with null counting as 0. It is then
                // cleared on every item, so it appears only on the paging wrapper; the ToList
                // forces the Select to run.
                pagingInfo.TotalItemsCount = ItemsCollection[0].TotalItemsCount == null ? 0 : (int)ItemsCollection[0].TotalItemsCount;

                ItemsCollection.Select(c => { c.TotalItemsCount = null; return c; }).ToList();
            }
            pagingInfo.ItemsCollection = ItemsCollection;

            return pagingInfo;
        }

        [HttpGet]
        [Route("api/{language_id}/warehouses/{warehouse_id}")]
        public Models.Warehouse GetWarehouse(int warehouse_id)
        {
            Models.Warehouse wh = new Warehouses().GetWarehouse(warehouse_id);

            // A missing warehouse becomes an HTTP 404 response carrying a message.
            if (wh == null)
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Warehouse not found."));

            return wh;
        }

        [HttpPost]
        [Route("api/{language_id}/warehouses")]
        public int? CreateWarehouse(Models.Warehouse warehouse)
        {
            return new Warehouses().CreateWarehouse(warehouse);
        }

        [HttpPost]
        [Route("api/{language_id}/warehouses/{warehouse_id}")]
        public bool UpdateWarehouse(int warehouse_id, Models.Warehouse warehouse)
        {
            // The route ID is passed alongside the body object to the data layer.
            return new Warehouses().UpdateWarehouse(warehouse, warehouse_id);
        }

        [HttpDelete]
        [Route("api/{language_id}/warehouses/{warehouse_id}")]
        public bool DeleteWarehouse(int warehouse_id)
        {
            return new Warehouses().DeleteWarehouse(warehouse_id);
        }
    }
}
