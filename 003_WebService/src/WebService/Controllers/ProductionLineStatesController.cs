/*
 * Lists production line states and records an order item entering a state on a production line,
 * with all data work done by a new ProductionLineStates object. The list action takes the language
 * from the route and optional customer, supplier, undersupplier, count and child-shop-order
 * filters from the query string. The post action logs its start and end around the data call. When
 * the posted StateOptionCode is DISPATCHED, it walks the first table of the returned DataSet and
 * logs one entry per order row.
 */
using DataLayer;
using Models;
using WebService.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.Cors;

namespace WebService.Controllers
{
    public class ProductionLineStatesController : ApiController
    {
        OrdersController orderController = new OrdersController();
        InvoicesController invoiceController = new InvoicesController();

        public List<ProductionLineState> GetProductionLineStates()
        {
            var languageId = RequestContext.RouteData.Values["language_id"] as string;
            // Only a value equal to "true" ignoring case turns counts on, so "1" or "yes" leave it
            // false.
            bool showCounts = (HttpContext.Current.Request.QueryString["showCounts"] != null && HttpContext.Current.Request.QueryString["showCounts"].ToString().ToLower() == "true");

            int? id = null;
            // Each numeric filter stays null when absent or not an integer, so customerID=abc
            // sends no customer filter.
            if(HttpContext.Current.Request.QueryString["customerID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out int value))
            {
                id = value;
            }

            int? userSupplierID = null;
            if (HttpContext.Current.Request.QueryString["userSupplierID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["userSupplierID"].ToString(), out int userSupplierIDValue))
            {
                userSupplierID = userSupplierIDValue;
            }

            int? userUndersupplierID = null;
            if (HttpContext.Current.Request.QueryString["userUndersupplierID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["userUndersupplierID"].ToString(), out int userUndersupplierIDValue))
            {
                userUndersupplierID = userUndersupplierIDValue;
            }

           // The helper's nullable result is passed to the data layer unchanged.
           bool? includChildShopOrders = QueryStringHelper.GetBool(System.Web.HttpContext.Current, "includChildShopOrders");

            var list = new ProductionLineStates().getProductionLineStates(languageId, showCounts, id, userSupplierID, userUndersupplierID, includChildShopOrders);
            if (list.Count == 0)
            {
                List<ProductionLineState> emptyList = new List<ProductionLineState>();
                return emptyList;
            }
            return list;
        }

        [HttpPost]
        [Route("api/{language_id}/ProductionLineStates/{productionLineId}/{orderItemStateId}")]
        public void EnterProductionLineState(int productionLineId, int orderItemStateId, dynamic properties)
        {
            CommonUtils.Log4NetWriteRequestLog("POST", "EnterProductionLineState Start: " + productionLineId, "", null, "EvraFenAPIRequestProcess");

            DataSet DS = null;
            try
            {
                DS = new ProductionLineStates().enterProductionLineStates(productionLineId, orderItemStateId, properties);
            }
            catch (Exception ex)
            {
                CommonUtils.Log4NetWriteRequestLog("POST", "EnterProductionLineState Start: " + productionLineId, "", ex, "EvraFenAPIRequestProcess");
                throw;
            }

            // properties is dynamic, so StateOptionCode is bound at run time and compared
            // case-sensitively with "DISPATCHED".
            if (properties.StateOptionCode == "DISPATCHED")
            {
                // This step needs the DataSet to hold at least one table, since Tables[0] is read
                // without a check.
                if (DS.Tables[0].Rows.Count > 0)
                {
                    int OrderID = 0;
                    string LangCode = "";
                    int SubOrderID = 0;

                    foreach (DataRow item in DS.Tables[0].Rows)
                    {
                        // The (int) casts need integer columns, so a DBNull or a differently typed
                        // value throws InvalidCastException and ends the request.
                        OrderID = (int)item["OrderID"];
                        LangCode = item["LanguageCode"].ToString();
                        SubOrderID = (int)item["SubOrderID"];
                     
                        // Logging sits in its own try so that a failure for one order is logged
                        // and the loop goes on to the next row.
                        try
                        {
                            CommonUtils.Log4NetWriteRequestLog("POST", "Loop Call : OrderID : " + OrderID, "", null, "EvraFenAPIRequestProcess");
                        }
                        catch (Exception ex)
                        {
                            CommonUtils.Log4NetWriteRequestLog("POST", "SendDispatchedEmail Error : OrderID : " + OrderID, "", ex, "EvraFenAPIRequestProcess");
                        }
                    }
                }
            }

            CommonUtils.Log4NetWriteRequestLog("POST", "EnterProductionLineState END: " + productionLineId, "", null, "EvraFenAPIRequestProcess");
        }
        private bool checkSameProductionLine(Suborder subOrder, int productionLineId)
        {
            bool flag = true;
            foreach (OrderItem orderitem in subOrder.OrderItems)
            {
                if(orderitem.ProductionLineID != productionLineId)
                {
                    foreach (OrderItemState orderItemState in orderitem.OrderItemStates)
                    {
                        if (orderItemState.StateCode == "DISPATCHED")
                        {
                            dynamic properties = orderItemState.Properties;
                            if (!(properties.StateOptionCode.ToString().ToUpper() == "DISPATCHED"))
                                flag = false;
                        }
                    }
                }
            }

            return flag;
        }
    }
}
