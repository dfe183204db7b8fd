/*
 * Reports whether an order item counts as delivered: one of its state records must have the state
 * code "DELIVERED" and also a "DELIVERED" StateOptionCode in its dynamic properties.
 */
using Models;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using System.Web.Http.Cors;
using DataLayer;
using System.Net.Mail;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebService;

using System.Security.Cryptography.X509Certificates;
using System.Net.Http.Formatting;

namespace WebService.Controllers
{
    public partial class InvoicesController : BaseController<Models.Order>
    {


        public bool CheckDelivered(OrderItem orderItem)
        {
            bool answer = false;

            // A null item is treated as not delivered and returns false.
            if (orderItem != null) {

                foreach (OrderItemState oi in orderItem.OrderItemStates) {

                    if (oi.StateCode == "DELIVERED") {

                        // Properties is read dynamically, so StateOptionCode is bound at run time.
                        dynamic d = oi.Properties;

                        if (d.StateOptionCode == "DELIVERED") {

                            answer = true;

                        }

                    }

                }

            }


            // One matching state is enough to return true, because no later state resets the
            // answer.
            return answer;

        }

    }

}
