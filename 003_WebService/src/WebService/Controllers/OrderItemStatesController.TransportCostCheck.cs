/*
 * Checks earlier invoice rows to see whether a sub-order is absent from every stored
 * invoice-details JSON.
 */
using DataLayer;
using log4net;
using MimeKit;
using MimeKit.Utils;
using Models;
using Newtonsoft.Json;
using System.Data;
using System.IO.Compression;
using System.Web;
using System.Web.Http;

namespace WebService.Controllers
{
    public partial class OrderItemStatesController : ApiController
    {
        /// <summary>
        /// Returns true when no row's CurrentInvDetails lists subOrderID among its Suborders; an
        /// empty table also yields true.
        /// </summary>
        private bool CheckTransCost(int subOrderID, DataTable prevInvoices)
        {
            var isOriginal = true;
            for (var i = 0; i < prevInvoices.Rows.Count; ++i)
            {
                var json = prevInvoices.Rows[i]["CurrentInvDetails"].ToString();
                // Rows holding the JSON literal null carry no details and are skipped.
                if (json != "null")
                {
                    dynamic detailsObj = JsonConvert.DeserializeObject(json);
                    if (detailsObj.Suborders != null && detailsObj.Suborders.Count > 0)
                    {
                        foreach (var suborder in detailsObj.Suborders)
                        {
                            // One match anywhere makes the result false; later rows cannot reset
                            // it.
                            if (subOrderID == (int)suborder.SubOrderId)
                            {
                                isOriginal = false;
                            }
                        }
                    }
                }
            }
            return isOriginal;
        }
    }
}
