/*
 * Serves stored invoice records, whose content is kept as JSON in an InvoiceData column.
 * GetInvoiceData returns that JSON parsed. DeleteInvoice removes an invoice only when its row
 * allows it, then records a new state for every order item listed in the removed JSON.
 * SaveOldInvoices walks orders from the data layer and saves one INVOICE record per suborder
 * through OrdersController.SaveInvoiceData. ChangeInvoicesData reparses each suborder invoice,
 * passes it to UpdatePrices and writes back those reported as changed.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Runtime.Serialization.Json;
using System.Web.Http;
using Newtonsoft.Json;

namespace WebService.Controllers
{
    public partial class InvoicesController : BaseController<Order>
    {

        /// <summary>
        /// Get invoice data
        /// </summary>
        /// <param name="invoiceNumber"> invoice number</param>
        [HttpGet]
        [Route("api/{language_id}/invoices/{invoiceNumber}")]
        public dynamic GetInvoiceData(string invoiceNumber)
        {
            string strOrderData = null;
            dynamic result = null;
            var ds = new DataLayer.Invoices().getInvoiceByNumber(invoiceNumber);
            // Only the first row of the first table is read; when no invoice matches, the action
            // returns null.
            if (ds.Tables[0].Rows.Count > 0)
            {
                strOrderData = ds.Tables[0].Rows[0]["InvoiceData"].ToString();
                // The untyped DeserializeObject yields a JSON token tree rather than an Order, so
                // the stored JSON goes back as it was saved.
                result = Newtonsoft.Json.JsonConvert.DeserializeObject(strOrderData);
            }

            return result;
        }

        /// <summary>
        /// Delete the invoice
        /// </summary>
        /// <param name="invoiceID">The invoice identifier.</param>
        [HttpDelete]
        [Route("api/{language_id}/invoices/{invoiceID}")]
        public string DeleteInvoice(int invoiceID)
        {
            var invoice = new DataLayer.Invoices().getNewInvoice(invoiceID);
            if (invoice.Rows.Count == 0)
            {
                return "Invoice not found.";
            }

            // A SQL NULL arrives as DBNull, which cannot be cast to bool?, so it is mapped to null
            // first.
            bool? isShipmentInvoice = (invoice.Rows[0]["isShipmentInvoice"] != DBNull.Value) ? (bool?)invoice.Rows[0]["isShipmentInvoice"] : null;
            // Deletion is allowed when isShipmentInvoice is true or InvoiceTypeID reads "7". For
            // example, NULL with type 7 passes, while false with type 3 is refused.
            if ((isShipmentInvoice == null || isShipmentInvoice == false) && invoice.Rows[0]["InvoiceTypeID"].ToString() != "7")
            {
                return "Invoice cannot be deleted.";
            }

            var invoiceData = new DataLayer.Invoices().deleteInvoice(invoiceID);
            if (invoiceData)
            {

                string orderItemState = "NOT_DISPATCHED";
                // The state row entered is the one coded DISPATCHED, with NOT_DISPATCHED carried
                // as its option code in the properties below.
                int? orderItemStateID = new DataLayer.OrderItemStates().getOrderItemStateIDByStateCode("DISPATCHED");
                dynamic orderItemStateProperty = new OrderItemStateProperty();
                // One timestamp, taken once, is shared by every item state written in the loop.
                orderItemStateProperty.date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                orderItemStateProperty.StateOptionCode = orderItemState;

                // The JSON comes from the row fetched before the delete, so the item IDs are still
                // available after the invoice is gone.
                var jsonObject = Newtonsoft.Json.JsonConvert.DeserializeObject<Order>(invoice.Rows[0]["InvoiceData"].ToString());

                if (jsonObject.Suborders != null)
                {

                    foreach (var suborderItem in jsonObject.Suborders)
                    {
                        foreach (var orderItem in suborderItem.OrderItems)
                        {
                            // OrderItemID and the looked-up state ID are read with .Value, so a
                            // missing value throws InvalidOperationException here.
                            new DataLayer.OrderItemStates().enterOrderItemState(orderItem.OrderItemID.Value, orderItemStateID.Value, orderItemStateProperty);
                        }
                    }
                }


                return "Invoice successfully deleted.";

            }
            else
            {
                return "Invoice could not be deleted.";
            }
        }

        /// <summary>
        /// Save the invoice json in invoice table
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/invoices/oldorders")]
        public DataSet SaveOldInvoices()
        {
            DataSet oldinvoices = null;
            // One OrdersController instance is reused for every save in the loop.
            OrdersController ord = new OrdersController();
            oldinvoices = new DataLayer.Invoices().getOrders();
            if (oldinvoices.Tables.Count > 0)
            {
                if (oldinvoices.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < oldinvoices.Tables[0].Rows.Count; i++)
                    {
                        int OrderId = (int)oldinvoices.Tables[0].Rows[i]["OrderID"];
                        string LanguageCode = oldinvoices.Tables[0].Rows[i]["LanguageCode"].ToString();

                        Order order = new DataLayer.Orders().getOrder(OrderId, LanguageCode);
                        if (order != null)
                        {
                            if (order.Suborders.Count > 0)
                            {
                                
                                // ToList iterates over a copy, because the loop body rewrites
                                // order.Suborders.
                                foreach (var suborder in order.Suborders.ToList())
                                {
                                    var currentSuborderId = suborder.SuborderID;
                                    // Drops every suborder with a nonzero ID and then appends the
                                    // current one, so each save sees a single suborder. With
                                    // suborders 11 and 12, the first pass saves [11], and the
                                    // second removes 11 and saves [12].
                                    order.Suborders.RemoveAll(x => x.SuborderID != 0);
                                    order.Suborders.Add(suborder);
                                    var tesu = ord.SaveInvoiceData(order, "INVOICE", currentSuborderId);
                                }
                            }

                        }
                    }
                }
            }
            // The DataSet of orders that was read is returned, not the results of the saves.
            return oldinvoices;
        }

        [HttpGet]
        [Route("api/{language_id}/invoices/changePrices")]
        public List<int> ChangeInvoicesData()
        {
            List<int> updatedInvoices = new List<int>();
            try
            {
                DataSet oldinvoices = null;
                oldinvoices = new DataLayer.Invoices().getInvoices();
                if (oldinvoices.Tables.Count > 0)
                {
                    if (oldinvoices.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < oldinvoices.Tables[0].Rows.Count; i++)
                        {
                            // DBNull.ToString() returns an empty string, so rows with a NULL
                            // SubOrderID are skipped.
                            if (oldinvoices.Tables[0].Rows[i]["SubOrderID"].ToString() != "")
                            {
                                dynamic jurnalData = null;
                                string json = string.Empty;
                                int SubOrderId = (int)oldinvoices.Tables[0].Rows[i]["SubOrderID"];
                                int invoiceId = (int)oldinvoices.Tables[0].Rows[i]["InvoiceID"];
                                json = oldinvoices.Tables[0].Rows[i]["InvoiceData"].ToString();
                                jurnalData = Newtonsoft.Json.JsonConvert.DeserializeObject(json);
                                // The same dynamic object passed to UpdatePrices is what
                                // updateInvoice stores.
                                bool updateInvoicesPrices = UpdatePrices(jurnalData, SubOrderId);
                                if (updateInvoicesPrices)
                                {
                                    new DataLayer.Invoices().updateInvoice(invoiceId, jurnalData);
                                    // The result collects suborder IDs, not invoice IDs.
                                    updatedInvoices.Add(SubOrderId);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The caller receives a plain Exception carrying only the original message.
                throw new Exception(ex.Message);
            }

            return updatedInvoices;
        }
    }
}
