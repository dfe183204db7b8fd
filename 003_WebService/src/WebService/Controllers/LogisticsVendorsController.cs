/*
 * Exposes create, read, update and delete endpoints for logistics vendors, each passing straight
 * through to the Warehouses data class. The list action reads an optional customerID filter from
 * the query string and gets page size and index from the inherited ApplyPaging. It returns that
 * paging object filled with the page and a total count.
 */
using DataLayer;
using Models;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;

namespace WebService.Controllers
{
    public class LogisticsVendorsController : BaseController<Models.LogisticsVendor>
    {
        [HttpGet]
        [Route("api/{language_id}/logisticsvendors")]
        public BasePagingClass<Models.LogisticsVendor> GetLogisticsVendors()
        {
            var customerID = (int?)null;

            // A missing or non-numeric customerID leaves the filter null.
            if (HttpContext.Current.Request.QueryString["customerID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out int targetIdFromQueryString))
            {
                customerID = targetIdFromQueryString;
            }
            var pagingInfo = ApplyPaging(nameof(Models.LogisticsVendor), null, null);
            List<Models.LogisticsVendor> ItemsCollection = new Warehouses().GetLogisticsVendors(customerID, pagingInfo.PageSize, pagingInfo.PageIndex);
            if (ItemsCollection.Count == 0)
            {
                pagingInfo.TotalItemsCount = 0;
            }
            else
            {
                // The total is read from the first returned item, with null counting as 0. It is
                // then cleared on every item, so it appears only on the paging wrapper; the ToList
                // forces the Select to run.
                pagingInfo.TotalItemsCount = ItemsCollection[0].TotalItemsCount == null ? 0 : (int)ItemsCollection[0].TotalItemsCount;

                ItemsCollection.Select(c => { c.TotalItemsCount = null; return c; }).ToList();
            }
            pagingInfo.ItemsCollection = ItemsCollection;

            return pagingInfo;
        }

        [HttpGet]
        [Route("api/{language_id}/logisticsvendors/{logisticsvendor_id}")]
        public Models.LogisticsVendor GetLogisticsVendor(int logisticsvendor_id)
        {
            Models.LogisticsVendor lv = new Warehouses().GetLogisticsVendor(logisticsvendor_id);

            // A missing vendor becomes an HTTP 404 response carrying a message.
            if (lv == null)
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Logistics vendor not found."));

            return lv;
        }
        
        [HttpPost]
        [Route("api/{language_id}/logisticsvendors")]
        public int? CreateLogisticsVendor(Models.LogisticsVendor lv)
        {
            // Returns whatever ID the data layer yields, which may be null.
            return new Warehouses().CreateLogisticsVendor(lv);
        }

        [HttpPost]
        [Route("api/{language_id}/logisticsvendors/{logisticsvendor_id}")]
        public bool UpdateLogisticsVendor(int logisticsvendor_id, Models.LogisticsVendor lv)
        {
            // The route ID is passed alongside the body object to the data layer.
            return new Warehouses().UpdateLogisticsVendor(lv, logisticsvendor_id);
        }

        [HttpDelete]
        [Route("api/{language_id}/logisticsvendors/{logisticsvendor_id}")]
        public bool DeleteLogisticsVendor(int logisticsvendor_id)
        {
            return new Warehouses().DeleteLogisticsVendor(logisticsvendor_id);
        }
    }
}
