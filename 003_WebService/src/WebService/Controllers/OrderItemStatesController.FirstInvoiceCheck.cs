/*
 * Decides whether an order item is on its first invoice by reading each earlier invoice's JSON
 * snapshot and searching its suborders for the item ID. It returns false at the first match.
 */
using DataLayer;
using log4net;
using Models;
using Newtonsoft.Json;
using System.Web.Http;

namespace WebService.Controllers
{
    public partial class OrderItemStatesController : ApiController
    {
        private bool IsFirstInvoiceForOrderItem(int OrderItem, System.Data.DataTable prevInvoices)
        {
            for (int i = 0; i < prevInvoices.Rows.Count; i++)
            {
                string cCurrInv = prevInvoices.Rows[i]["CurrentInvDetails"].ToString();
                // Rows whose stored text is the literal "null" hold no invoice and are skipped.
                if (cCurrInv != "null")
                {
                    // The JSON is read as dynamic, so field names are resolved at run time, and
                    // malformed JSON throws.
                    dynamic invCurrent = JsonConvert.DeserializeObject(cCurrInv);
                    if (invCurrent.Suborders != null && invCurrent.Suborders.Count > 0)
                    {
                        foreach (var itemSub in invCurrent.Suborders)
                        {
                            if (itemSub.OrderItems != null)
                            {
                                foreach (dynamic itemOI in itemSub.OrderItems)
                                {
                                    int orderItemId = (int)itemOI.OrderItemID;
                                    if (orderItemId == OrderItem)
                                    {
                                        return false;
                                    }
                                }
                            }
                        }
                    }

                }
            }

            // A table with no rows also reaches this line, so an item with no invoice history
            // counts as a first invoice.
            return true;
        }
    }
}
