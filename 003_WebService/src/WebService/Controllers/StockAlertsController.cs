/*
 * Lists stock alerts for the language taken from the route, filtered by optional customer and
 * webshop ids read from the query string. One action returns a flat list with a fixed page size of
 * 1000 at page 1. The other uses the base controller's paging and also filters by alert type and
 * child customers. The paged action copies the totals and two status counts from the first
 * returned row into the paging wrapper and empties the list when its only row has no product.
 */
using DataLayer;
using Models;
using Newtonsoft.Json;
using WebService.Utils;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Http;
using Newtonsoft.Json.Bson;

namespace WebService.Controllers
{
    public class StockAlertsController : BaseController<StockAlert>
    {
        [HttpGet]
        [Route("api/{language_id}/products/stockalerts")]
        public List<StockAlert> GetStockAlerts()
        {
            // Get the language_id
            string language_id = RequestContext.RouteData.Values["language_id"] as string;

            // Get customerId requested by user
            int? customerID = null;
            // Like webshopID below, customerID stays null when the parameter is missing or does
            // not parse as an int.
            if (HttpContext.Current.Request.QueryString["customerID"] != null)
            {
                int _customerID;
                if (Int32.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(),
                    out _customerID))
                {
                    customerID = _customerID;
                }
            }

            int? webshopID = null;
            if (HttpContext.Current.Request.QueryString["webshopID"] != null)
            {
                int _webshopID;
                if (Int32.TryParse(HttpContext.Current.Request.QueryString["webshopID"].ToString(),
                    out _webshopID))
                {
                    webshopID = _webshopID;
                }
            }
            // init product dataacces layer
            Products pdal = new Products();

            // NOTE: PAGING SETTINGS ARE CHANGED HERE !!!
            var result = pdal.GetStockAlerts(language_id, 1000, 1, customerID, webshopID);
            // The result comes from a call with page size 1000 and page index 1, fixed in code
            // rather than taken from ApplyPaging, so this action reads no paging values from the
            // request.
            return result;
        }


        [HttpGet]
        [Route("api/{language_id}/products/stockalertswithpaging")]
        public BasePagingClass<StockAlert> GetStockAlertsWithPaging()
        {
            BasePagingClass<StockAlert> bpg;
            List<StockAlert> ProductsCollection;

            // Get the language_id
            string language_id = RequestContext.RouteData.Values["language_id"] as string;

            // Get customerId requested by user
            int? customerID = null;
            if (HttpContext.Current.Request.QueryString["customerID"] != null)
            {
                int _customerID;
                if (Int32.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(),
                    out _customerID))
                {
                    customerID = _customerID;
                }
            }

            int? webshopID = null;
            if (HttpContext.Current.Request.QueryString["webshopID"] != null)
            {
                int _webshopID;
                if (Int32.TryParse(HttpContext.Current.Request.QueryString["webshopID"].ToString(),
                    out _webshopID))
                {
                    webshopID = _webshopID;
                }
            }

            // alertType follows the same rule, so an unparseable value leaves it null.
            int? alertType = null;
            if (HttpContext.Current.Request.QueryString["alertType"] != null)
            {
                int _alertType;
                if (Int32.TryParse(HttpContext.Current.Request.QueryString["alertType"].ToString(),
                    out _alertType))
                {
                    alertType = _alertType;
                }
            }

            // The value is nullable and is passed to the data layer as is.
            bool? includeChildCustomers = QueryStringHelper.GetBool(HttpContext.Current, "IncludeChildCustomers");

            // prepare base paging object
            bpg = base.ApplyPaging("StockAlerts");

            // init product dataacces layer
            Products pdal = new Products();

            // run DB data retrieval and paging
            ProductsCollection = pdal.GetStockAlerts(language_id, bpg.PageSize, bpg.PageIndex, customerID, webshopID,
                alertType, includeChildCustomers);


            // Empty Result Set from DB?
            if (ProductsCollection.Count == 0)
            {
                // With no rows there is nothing to read counts from, so all four counts are set to
                // 0.
                bpg.TotalItemsCount = 0;
                bpg.TotalItemsCountAllStatuses = 0;
                bpg.Status1Count = 0;
                bpg.Status2Count = 0;
                bpg.ItemsCollection = ProductsCollection;
            }
            else
            {
                // Each count is read from row 0 only, with null becoming 0; a first row with
                // TotalItemsCount 42, Status1Count 30 and Status2Count 12 puts those same values
                // into bpg whatever the page size.
                bpg.TotalItemsCount = ProductsCollection[0].TotalItemsCount.HasValue
                    ? ProductsCollection[0].TotalItemsCount
                    : 0;
                bpg.TotalItemsCountAllStatuses = ProductsCollection[0].TotalItemsCountAllStatuses.HasValue
                    ? ProductsCollection[0].TotalItemsCountAllStatuses
                    : 0;
                bpg.Status1Count = ProductsCollection[0].Status1Count.HasValue
                    ? ProductsCollection[0].Status1Count
                    : 0;
                bpg.Status2Count = ProductsCollection[0].Status2Count.HasValue
                    ? ProductsCollection[0].Status2Count
                    : 0;

                // A lone row with a null ProductID is removed after its counts were copied, so the
                // client gets the counts with an empty ItemsCollection.
                if (ProductsCollection.Count == 1 && ProductsCollection[0].ProductID == null)
                {
                    ProductsCollection.Remove(ProductsCollection[0]);
                }

                bpg.ItemsCollection = ProductsCollection;
            }
            return bpg;
        }
    }
}
