/*
 * Two linear lookups over a dynamically typed list of suborders, each carrying a SuborderID and an
 * OrderItems collection; both return true on the first match and false otherwise.
 */
using evohtmltopdf;
using Models;
using Newtonsoft.Json;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Web;
using System.Web.Http;
using log4net;
using DataLayer;
using System.Web.Http.Results;
using Newtonsoft.Json.Linq;
using System.Data.SqlClient;
using WebService.Controllers;

namespace WebService.Controllers
{
    public partial class InvoicesController : BaseController<Models.Order>
    {
        private bool checkSubOrderExist(dynamic orderItemsList, int suboderID)
        {

            foreach (var orderItem in orderItemsList)
            {
                // A suborder with a matching ID but null or empty OrderItems does not count, so
                // the scan continues past it.
                if (suboderID == ((int)orderItem.SuborderID) && orderItem.OrderItems != null && orderItem.OrderItems.Count > 0)
                {
                    return true;
                }

            }
            return false;
        }
        private bool checkSubOrderItemExist(dynamic orderItemsList, int orderItemID)
        {

            foreach (var suborder in orderItemsList)
            {
                // Item IDs are searched across every suborder, so a match in any suborder returns
                // true.
                foreach (var orderItem in suborder.OrderItems)
                {
                    if (orderItemID == ((int)orderItem.OrderItemID))
                    {
                        return true;
                    }
                }


            }
            return false;
        }
    }
}
