/*
 * Two linear scans answer presence questions over a dynamically typed list of sub-orders, where
 * each entry exposes SuborderID and an OrderItems collection.
 */
using System.Linq.Expressions;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.Cors;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using System.Data.SqlClient;
using Newtonsoft.Json.Linq;
using System.Web.Security;
using Models;
using System.Net.Mail;
using System.Net.Mime;
using Microsoft.CSharp.RuntimeBinder;
using DataLayer.Services;
using System.Web.UI;

namespace WebService.Controllers
{
    public partial class OrderItemStatesController : ApiController
    {
        private bool checkSubOrderExist(dynamic subOrderItemsList, int suboderID)
        {
            bool check = false;
            foreach (var subItem in subOrderItemsList)
            {
                // A sub-order with this ID only counts when its OrderItems is non-null and
                // non-empty, so a match with zero items yields false; the scan never breaks early,
                // so duplicate IDs change nothing.
                if ((suboderID == (int)subItem.SuborderID) && (subItem.OrderItems != null) && (subItem.OrderItems.Count > 0))
                {
                    check = true;
                }                
            }
            return check;
        }

        private bool checkSubOrderItemExist(dynamic subOrderItemsList, int orderItemID)
        {
            bool check = false;
            foreach (var subItem in subOrderItemsList)
            {
                // This inner loop reads OrderItems directly, so every sub-order must carry a
                // non-null collection here.
                foreach (var orderItem in subItem.OrderItems)
                {
                    if (orderItemID == (int)orderItem.OrderItemID)
                    {
                        check = true;
                    }
                }
            }
            return check;
        }
    }
}
