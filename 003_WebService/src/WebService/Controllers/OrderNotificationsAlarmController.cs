/*
 * Returns one page of order notification alarms for a widget. Page size and index come from
 * ApplyPaging. An optional customerID and a required LoggedInCustomerID are read from the query
 * string and passed to Orders. The total count arrives on the first returned row; it is copied
 * onto the paging wrapper and then cleared from every row.
 */
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.ModelBinding;
using DataLayer;
using Models;
using WebService.Utils;

namespace WebService.Controllers
{
    public class OrderNotificationsAlarmController : BaseController<OrderNotificationAlarm>
    {
        [HttpGet]
        [Route("api/{language_id}/ordernotificationsalarmwidget")]
        public BasePagingClass<OrderNotificationAlarm> GetOrderNotificationsAlarmWidget()
        {
            BasePagingClass<OrderNotificationAlarm> orderNotificationsBasePagingClass = ApplyPaging("OrderNotificationAlarm");

            // A customerID that is missing or not a whole number is passed on as null rather than
            // rejected.
            int? customerID = null;
            int _customerID;
            if (HttpContext.Current.Request.QueryString["customerID"] != null &&
                int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out _customerID))
            {
                customerID = _customerID;
            }

            int? loggedInCustomerID = null;

            int _loggedInCustomerID;
            if (HttpContext.Current.Request.QueryString["LoggedInCustomerID"] != null &&
                int.TryParse(HttpContext.Current.Request.QueryString["LoggedInCustomerID"].ToString(), out _loggedInCustomerID))
            {
                loggedInCustomerID = _loggedInCustomerID;
            }

            // A missing or non-numeric LoggedInCustomerID yields 400 Bad Request before any data
            // access.
            if (!loggedInCustomerID.HasValue)
            {
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "LoggedInCustomerID parameter is required."));
            }

            var orderNotifications = new Orders().GetOrderNotificationsAlarmWidget(orderNotificationsBasePagingClass.PageSize, orderNotificationsBasePagingClass.PageIndex, loggedInCustomerID.Value, customerID);

            if (orderNotifications.Count == 0)
            {
                orderNotificationsBasePagingClass.TotalItemsCount = 0;
            }
            else
            {
                // Every row carries the total, so the first row is enough. For example, a first
                // row holding 37 gives 37, and null gives 0.
                orderNotificationsBasePagingClass.TotalItemsCount = orderNotifications[0].TotalItemsCount == null ? 0 : (int)orderNotifications[0].TotalItemsCount;
                // Select is lazy, so ToList forces the side effect that nulls TotalItemsCount on
                // each item. The total then appears only on the wrapper.
                orderNotifications.Select(p => { p.TotalItemsCount = null; return p; }).ToList();
            }

            orderNotificationsBasePagingClass.ItemsCollection = orderNotifications;
            return orderNotificationsBasePagingClass;
        }  
    }
}
