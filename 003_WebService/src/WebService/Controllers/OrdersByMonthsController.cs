/*
 * Serves per-month order counts for the last no_months months, optionally filtered by supplierID
 * and customerID, padding months that lack data with zero counts and sorting the result by year
 * then month.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Models;

namespace WebService.Controllers
{
    public class OrdersByMonthsController : ApiController
    {
        [HttpGet]
        [Route("api/{language_id}/ordersbymonths/{no_months}")]
        public List<OrdersByMonth> GetOrdersByMonths(int no_months)
        {
            // Absent or non-integer values leave the filter null instead of failing.
            int? supplierID = null;
            if (System.Web.HttpContext.Current.Request.QueryString["supplierID"] != null)
            {
                int tempSupplierID;
                if (int.TryParse(System.Web.HttpContext.Current.Request.QueryString["supplierID"].ToString(), out tempSupplierID))
                {
                    supplierID = tempSupplierID;
                }
            }

            int? customerID = null;
            if (System.Web.HttpContext.Current.Request.QueryString["customerID"] != null)
            {
                int tempCustomerID;
                if (int.TryParse(System.Web.HttpContext.Current.Request.QueryString["customerID"].ToString(), out tempCustomerID))
                {
                    customerID = tempCustomerID;
                }
            }

            var os = new DataLayer.OrdersByMonths().getOrdersByMonthss(no_months, supplierID, customerID);
            // An empty result skips the zero padding, so callers get no months at all.
            if (os.Count == 0)
            {
                var ss = new List<OrdersByMonth>();
                return ss;
            }

            DateTime EndDate = DateTime.Now.ToUniversalTime().Date;
            // With no_months 3, the start is two months before today, so three months up to the
            // current UTC month are checked; zero or less adds nothing.
            DateTime StartDate = EndDate.AddMonths(-no_months + 1);

            while (StartDate <= EndDate)
            {
                if (os.Find(x => x.Year == StartDate.Year && x.Month == StartDate.Month) == null)
                {
                    os.Add(new OrdersByMonth { Year = StartDate.Year, Month = StartDate.Month, NumberOfOrders = 0 });
                }
                StartDate = StartDate.AddMonths(1);
            }

            // Padding rows are appended last, so this sort restores order.
            return os.OrderBy(x => x.Year).ThenBy(y => y.Month).ToList();
        }
    }
}
