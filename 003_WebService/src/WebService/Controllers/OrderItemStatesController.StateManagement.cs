/*
 * Exposes HTTP endpoints that read, create, exit and enter order-item states by collecting route
 * and query-string values and passing them to the OrderItemStates data-layer class. Reads return
 * lists of OrderItemState filtered by language, plus an optional role and optional customer,
 * supplier, undersupplier and distributor IDs. Creation runs a validation step that builds the
 * ModelStateDictionary later reused for error responses. A data-layer result of "Error" becomes a
 * 400 response. The two POST routes forward their dynamic JSON bodies and flags without inspecting
 * them.
 */
using System;
using System.Collections.Generic;
using System.Web.Http;
using System.Web.Http.ModelBinding;
using System.Net;
using System.Web;
using System.Web.Http.Cors;
using System.Net.Http;
using Models;
using log4net;
using DataLayer;
using AltaPayApi;
using Newtonsoft.Json;
namespace WebService.Controllers
{
    public partial class OrderItemStatesController : ApiController
    {
        public List<OrderItemState> GetAllOrderItemStates()
        {
            // language_id comes from the route template; the as-cast yields null instead of
            // throwing when the value is missing or not a string.
            string language_id = RequestContext.RouteData.Values["language_id"] as string;
            
            string roleCode = null;
            if (HttpContext.Current.Request.QueryString["roleCode"] != null)
            {
                roleCode = (HttpContext.Current.Request.QueryString["roleCode"]).ToString();
            }
            // Flags are true only when the parameter equals "true" ignoring case; a missing value
            // or anything else, such as "1" or "yes", gives false.
            bool altaPayStates = (HttpContext.Current.Request.QueryString["altaPayStates"] != null && (HttpContext.Current.Request.QueryString["altaPayStates"]).ToString().ToLower() == "true");
            
            // Each ID stays null when its parameter is absent or not a valid Int32, so
            // customerID=abc reaches the data layer as null instead of causing an error.
            int? customerId = null;
            int customerIdNumber;
            if (HttpContext.Current.Request.QueryString["customerID"] != null && Int32.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out customerIdNumber))
            {
                customerId = customerIdNumber;
            }

            int? userSupplierId = null;
            int userSupplierIdNumber;
            if (HttpContext.Current.Request.QueryString["userSupplierID"] != null && Int32.TryParse(HttpContext.Current.Request.QueryString["userSupplierID"].ToString(), out userSupplierIdNumber))
            {
                userSupplierId = userSupplierIdNumber;
            }

            int? userUndersupplierID = null;
            int userUndersupplierIDNumber;
            if (HttpContext.Current.Request.QueryString["userUndersupplierID"] != null && Int32.TryParse(HttpContext.Current.Request.QueryString["userUndersupplierID"].ToString(), out userUndersupplierIDNumber))
            {
                userUndersupplierID = userUndersupplierIDNumber;
            }

            int? distributorUserID = null;
            int distributorUserIDNumber = 0;
            if (HttpContext.Current.Request.QueryString["distributorUserID"] != null && Int32.TryParse(HttpContext.Current.Request.QueryString["distributorUserID"].ToString(), out distributorUserIDNumber))
            {
                distributorUserID = distributorUserIDNumber;
            }

            bool isOrderbyname = (HttpContext.Current.Request.QueryString["isOrderbyname"] != null && (HttpContext.Current.Request.QueryString["isOrderbyname"]).ToString().ToLower() == "true");                     
            // All eight values are passed by position, so their order must match the parameter
            // order of getAllOrderItemStates.
            List<OrderItemState> orderItemStates = new OrderItemStates().getAllOrderItemStates(language_id, roleCode, altaPayStates, customerId, userSupplierId, userUndersupplierID, distributorUserID, isOrderbyname);
            return orderItemStates;
        }

        /// <summary>
        /// Returns the states for the given id in the route language; roleCode is optional and is
        /// passed as null when absent.
        /// </summary>
        public List<OrderItemState> GetOrderItemStates(int id)
        {
            string language_id =  RequestContext.RouteData.Values["language_id"] as string;
            
            string roleCode = null;
           
            if (HttpContext.Current.Request.QueryString["roleCode"] != null)
            {
                roleCode = (HttpContext.Current.Request.QueryString["roleCode"]).ToString();
            }
           
            List<OrderItemState> orderItemStates = new OrderItemStates().getOrderItemStates(language_id, id, roleCode);
            return orderItemStates;
        }

        /// <summary>
        /// The dynamic properties body is handed to the data layer as it arrives, together with
        /// both route IDs.
        /// </summary>
        [HttpPost, Route("api/{language_id}/orderitemstates/{orderItemId}/exit/{orderItemStateId}")]
        public void ExitOrderItemState(int orderItemId, int orderItemStateId, dynamic properties)
        {
            new OrderItemStates().exitOrderItemState(orderItemId, orderItemStateId, properties);
        }

        public string CreateOrderItemState(OrderItemState orderItemState)
        {
            string strResult = string.Empty;
            ModelStateDictionary ms;
            // ms is created here even when validation passes, so it can carry the duplicate-name
            // error added below.
            if (!isOrderItemState(orderItemState, out ms, true))
            {
                throw new System.Web.Http.HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }
            strResult = new OrderItemStates().createOrderItemState(orderItemState);

            // The data layer signals a name clash with the literal "Error"; any other string is
            // returned to the caller as the result.
            if (strResult == "Error")
            {
                ms.AddModelError("OrderItemStates", "OrderItemState cannot be created because there is another OrderItemState with the same name");
                throw new System.Web.Http.HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ms));
            }
            return strResult;
        }
        
        private bool isOrderItemState(OrderItemState orderItemState, out ModelStateDictionary ms, bool isCreate)
        {
            bool isValid = true;

            ms = new ModelStateDictionary();  
            return isValid;
        }
        [HttpPost, Route("api/{language_id}/dispatchItems/{subOrderId}/enter")]
        public void EnterSubOrderState(int subOrderId, dynamic orderItemsList)
        {
            // Both flags default to false unless they are explicitly "true". They are then passed
            // together with the posted item list and the route's subOrderId.
            bool sendEmail = (HttpContext.Current.Request.QueryString["sendEmail"] != null && (HttpContext.Current.Request.QueryString["sendEmail"]).ToString().ToLower() == "true");
            bool isShipmentInvoice = (HttpContext.Current.Request.QueryString["isShipmentInvoice"] != null && (HttpContext.Current.Request.QueryString["isShipmentInvoice"]).ToString().ToLower() == "true");
            EnterSubOrderStateAction(subOrderId, orderItemsList, sendEmail, isShipmentInvoice);
        }
    }
}
