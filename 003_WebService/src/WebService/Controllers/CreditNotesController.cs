/*
 * Serves credit notes through Web API: it lists them, renders one as a PDF, deletes one and
 * creates new ones from chosen order item quantities. Credit notes are invoice rows of type
 * CREDIT_NOTE, read and written through the Invoices data class. Each row's InvoiceData column
 * holds an order snapshot as JSON, which the list and PDF actions deserialize into Models.Order.
 * Creation loads the live order through Orders, adds delivered and dispatched quantities through
 * OrdersController and rewrites the selected items' quantities. It then prices them with
 * CalculateCreditNotePrices and stores the result through OrdersController.SaveInvoiceData.
 * Several actions read extra switches from the query string through HttpContext.Current, and the
 * route's language_id acts only as a fallback language code.
 */
using DataLayer;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;

namespace WebService.Controllers
{
    public partial class CreditNotesController : ApiController
    {
        /// <summary>
        /// Builds one list item per credit note of the order, copying a subset of each item's
        /// fields from the stored JSON snapshot. For older notes it also corrects the supplier
        /// folder in image URLs after the main loop.
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/creditnote/list/{orderID}")]
        public List<Models.CreditNoteListItem> GetCreditNotesForOrder(int orderID)
        {
            // Only the value true, in any letter case, sets this; a missing or different value
            // keeps the stored InvoiceData in the response.
            var noInvoiceData = HttpContext.Current.Request.QueryString["noInvoiceData"] != null && HttpContext.Current.Request.QueryString["noInvoiceData"].ToString().ToLower() == "true";
            List<Models.CreditNoteListItem> cnl = new List<Models.CreditNoteListItem>();

            var data = new Invoices().getInvoicesByOrder(orderID, "CREDIT_NOTE");
            // Both nested checks let a query with no tables or no rows yield an empty list instead
            // of an error.
            if (data.Tables.Count > 0)
            {
                if (data.Tables[0].Rows.Count > 0)
                {
                    // Collects distinct product IDs whose image URLs may need a supplier
                    // correction, so the supplier lookup after the loop runs once for all notes.
                    var productIDsToBeChecked = new List<int>();

                    foreach (System.Data.DataRow dr in data.Tables[0].Rows)
                    {
                        Models.CreditNoteListItem cni = new Models.CreditNoteListItem();
                        cni.OrderID = orderID;
                        cni.OrderIdManual = Convert.ToString(dr["OrderNumber"]);
                        cni.InvoiceID = (int)dr["InvoiceID"];
                        cni.CreditNoteNumber = Convert.ToString(dr["InvoiceNumber"]);
                        cni.CreditNoteDate = DateTime.Parse(dr["InvoiceCreationDate"].ToString());
                        // DBNull maps to null, so callers can tell an unset flag from false.
                        cni.isSentToUser = dr["isSentToUser"] == DBNull.Value ? (bool?)null : (bool)dr["isSentToUser"];
                        cni.isShipmentInvoice = dr["isShipmentInvoice"] == DBNull.Value ? (bool?)null : (bool)dr["isShipmentInvoice"];
                        cni.ChangeDeliveryDateText = bool.Parse(dr["ChangeDeliveryDateText"].ToString());
                        // The full order is deserialized even when noInvoiceData is set, because
                        // the language code and the items below are read from it.
                        cni.InvoiceData = JsonConvert.DeserializeObject<Models.Order>(dr["InvoiceData"].ToString());

                        cni.OrderItems = new List<Models.OrderItem>();
                        cni.languageCode = cni.InvoiceData.LanguageCode;
                        foreach (Models.OrderItem oic in cni.InvoiceData.OrderItems)
                        {
                            // A fresh OrderItem carries only the fields a list needs, so the rest
                            // of the stored item stays out of the response.
                            var oi = new Models.OrderItem();
                            oi.OrderItemID = oic.OrderItemID;
                            oi.OrderedQuantity2 = oic.OrderedQuantity2;
                            oi.OrderedQuantity = oic.OrderedQuantity;
                            oi.CreditNoteQuantity = oic.CreditNoteQuantity;
                            oi.ProductIdManual = oic.ProductIdManual;
                            oi.ProductName = oic.ProductName;
                            oi.ProductImageURL = oic.ProductImageURL;
                            oi.DeliveryDate = oic.DeliveryDate;
                            oi.ReturnTransportation = oic.ReturnTransportation;
                            oi.isInternalStockProduct = oic.isInternalStockProduct;

                            // ProductID and SupplierID are copied for the supplier check below,
                            // which clears them again.
                            oi.ProductID = oic.ProductID;                            
                            oi.SupplierID = oic.SupplierID;

                            cni.OrderItems.Add(oi);                            

                            // An item qualifies only if its supplier ID is 1 or 52 and its credit
                            // note was created before the fixed cutoff date. The Contains check
                            // keeps each product ID once.
                            if ((oi.SupplierID == 1 || oi.SupplierID == 52) && (cni.CreditNoteDate < new DateTime(2021, 1, 29)) )
                            {
                                if (!productIDsToBeChecked.Contains(oi.ProductID.Value))
                                {
                                    productIDsToBeChecked.Add(oi.ProductID.Value);
                                }
                            }                            
                        }

                        // The snapshot is dropped only after the items have been copied from it.
                        if (noInvoiceData)
                            cni.InvoiceData = null;

                        cnl.Add(cni);                        
                    }

                    // The supplier check and the clearing of ProductID and SupplierID happen only
                    // in this branch. If no item qualified, those two fields stay set in the
                    // response.
                    if (productIDsToBeChecked.Count() > 0)
                    {
                        // A single batch lookup returns the current supplier for every collected
                        // product.
                        var productsupplierIDList = new Invoices().GetSupplierIDsByProductIDs(productIDsToBeChecked);
                        foreach (var cn in cnl)
                        {                            
                            foreach (var cnoi in cn.OrderItems)
                            {
                                // Every item of every note is checked here, not only the
                                // qualifying ones; if a product appears more than once in the
                                // lookup, the first match wins.
                                var productSupplier = productsupplierIDList.FirstOrDefault(ps => ps.ProductID == cnoi.ProductID);
                                if (productSupplier != null)
                                {
                                    if (cnoi.SupplierID != null && cnoi.SupplierID != productSupplier.SupplierID)
                                    {
                                        // Swaps the supplier folder in the path at each
                                        // occurrence. For example, SupplierID 1 with a current
                                        // supplier of 7 turns .../1/photo.jpg into
                                        // .../7/photo.jpg.
                                        cnoi.ProductImageURL = cnoi.ProductImageURL.Replace("/" + cnoi.SupplierID.ToString() + "/", "/" + productSupplier.SupplierID.ToString() + "/");
                                    }
                                }
                                
                                cnoi.ProductID = null;
                                cnoi.SupplierID = null;
                            }
                        }
                    }
                }
            }

            return cnl;
        }

        /// <summary>
        /// Applies the same row mapping as GetCreditNotesForOrder to several orders at once,
        /// reading OrderID from each row. It skips the image correction and never copies ProductID
        /// or SupplierID. Its flag works the opposite way from noInvoiceData: false drops the
        /// stored snapshot.
        /// </summary>
        public List<Models.CreditNoteListItem> GetCreditNotesByOrderIDs(List<int> OrderIDs, bool invoiceData)
        {
            List<Models.CreditNoteListItem> cnl = new List<Models.CreditNoteListItem>();

            DataSet data = new Invoices().getInvoicesByOrderIDs(OrderIDs, "CREDIT_NOTE");
            // A null DataSet, no tables or no rows all yield an empty list.
            if (data != null && data.Tables.Count > 0)
            {
                if (data.Tables[0].Rows.Count > 0)
                {
                    foreach (System.Data.DataRow dr in data.Tables[0].Rows)
                    {
                        Models.CreditNoteListItem cni = new Models.CreditNoteListItem();
                        cni.OrderID = (int)dr["orderID"];
                        cni.OrderIdManual = Convert.ToString(dr["OrderNumber"]);
                        cni.InvoiceID = (int)dr["InvoiceID"];
                        cni.CreditNoteNumber = Convert.ToString(dr["InvoiceNumber"]);
                        cni.CreditNoteDate = DateTime.Parse(dr["InvoiceCreationDate"].ToString());
                        cni.isSentToUser = dr["isSentToUser"] == DBNull.Value ? (bool?)null : (bool)dr["isSentToUser"];
                        cni.isShipmentInvoice = dr["isShipmentInvoice"] == DBNull.Value ? (bool?)null : (bool)dr["isShipmentInvoice"];
                        cni.ChangeDeliveryDateText = bool.Parse(dr["ChangeDeliveryDateText"].ToString());
                        cni.InvoiceData = JsonConvert.DeserializeObject<Models.Order>(dr["InvoiceData"].ToString());

                        cni.OrderItems = new List<Models.OrderItem>();
                        cni.languageCode = cni.InvoiceData.LanguageCode;
                        foreach (Models.OrderItem oic in cni.InvoiceData.OrderItems)
                        {
                            var oi = new Models.OrderItem();
                            oi.OrderItemID = oic.OrderItemID;
                            oi.OrderedQuantity2 = oic.OrderedQuantity2;
                            oi.OrderedQuantity = oic.OrderedQuantity;
                            oi.CreditNoteQuantity = oic.CreditNoteQuantity;
                            oi.ProductIdManual = oic.ProductIdManual;
                            oi.ProductName = oic.ProductName;
                            oi.ProductImageURL = oic.ProductImageURL;
                            oi.DeliveryDate = oic.DeliveryDate;
                            oi.ReturnTransportation = oic.ReturnTransportation;
                            oi.isInternalStockProduct = oic.isInternalStockProduct;

                            cni.OrderItems.Add(oi);
                        }
                        if (!invoiceData)
                        {
                            cni.InvoiceData = null;
                        }

                        cnl.Add(cni);
                    }
                }
            }

            return cnl;
        }

        /// <summary>
        /// Renders a stored credit note as a PDF download named after its number, using the saved
        /// order snapshot rather than the live order.
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/creditnote/pdf/{invoiceID}")]
        public HttpResponseMessage GetCreditNotePDF(int invoiceID)
        {
            HttpResponseMessage result = null;

            // The route language is only a fallback; the order's own LanguageCode wins when it is
            // not blank.
            string languagecode = RequestContext.RouteData.Values["language_id"] as string;
            byte[] hardcopyBA = null;

            var dt = new Invoices().getNewInvoice(invoiceID);
            if (dt.Rows.Count == 0)
            {
                // A missing note is signalled by a plain exception, not by a not-found response.
                throw new Exception("Credit note not found.");
            }

            string invoiceNumber = Convert.ToString(dt.Rows[0]["InvoiceNumber"]);
            DateTime? invoiceCreationDate = DateTime.Parse(dt.Rows[0]["InvoiceCreationDate"].ToString());
            string invoiceData = dt.Rows[0]["InvoiceData"].ToString();
            Models.Order order = JsonConvert.DeserializeObject<Models.Order>(invoiceData);
            bool changeDeliveryDateText = bool.Parse(dt.Rows[0]["ChangeDeliveryDateText"].ToString());

            if (!string.IsNullOrWhiteSpace(Convert.ToString(order.LanguageCode)))
            {
                languagecode = order.LanguageCode;
            }

            // The stored number, creation date and order snapshot are passed in, so the PDF
            // carries the note's saved contents. The remaining flags and the 0 are handed to
            // GeneratePDFonFly as they stand.
            hardcopyBA = new InvoicesController().GeneratePDFonFly(order.OrderID.Value, "CREDIT_NOTE", 0, languagecode, false, null, invoiceNumber, order, invoiceCreationDate, false, changeDeliveryDateText, false);

            if (hardcopyBA == null)
            {
                // A null result from the generator is reported as 410 Gone.
                result = Request.CreateResponse(HttpStatusCode.Gone);
            }
            else
            {
                result = Request.CreateResponse(HttpStatusCode.OK);
                result.Content = new ByteArrayContent(hardcopyBA);
                // The attachment disposition makes browsers download the file instead of showing
                // it inline.
                result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
                {
                    FileName = invoiceNumber + ".pdf"
                };
            }

            return result;
        }

        /// <summary>
        /// Deletes a credit note only when it is flagged as a shipment invoice. Every outcome is
        /// reported as a plain message string, never as an HTTP error status.
        /// </summary>
        [HttpDelete]
        [Route("api/{language_id}/creditnote/{invoiceID}")]
        public string DeleteCreditNote(int invoiceID)
        {
            var dt = new Invoices().getNewInvoice(invoiceID);
            if (dt.Rows.Count == 0)
            {
                return "Credit note not found.";
            }

            bool? isShipmentInvoice = dt.Rows[0]["isShipmentInvoice"] == DBNull.Value ? (bool?)null : (bool)dt.Rows[0]["isShipmentInvoice"];
            // A DBNull flag counts as not a shipment invoice, so such notes are refused.
            if (!isShipmentInvoice.HasValue || !isShipmentInvoice.Value)
            {
                return "Credit note cannot be deleted.";
            }

            var success = new Invoices().deleteInvoice(invoiceID);

            if (success)
            {
                return "Credit note successfully deleted.";
            }
            else
            {                
                return "Credit note could not be deleted.";
            }
        }

        /// <summary>
        /// Lists the order items a credit note may be raised for, optionally limited to one
        /// suborder through the suborderID query value.
        /// </summary>
        [HttpGet]
        [Route("api/{language_id}/creditnote/availableorderitems/{orderID}")]
        public List<Models.OrderItem> GetAvailableOrderItemsForCreditNote(int orderID)
        {
            var suborderID = (int?)null;

            // A missing or non-numeric suborderID means all suborders are used.
            if (HttpContext.Current.Request.QueryString["suborderID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["suborderID"].ToString(), out int sqs))
            {
                suborderID = sqs;
            }

            var orderItems = new List<Models.OrderItem>();
            // The order is loaded with language code en, whatever the route's language_id is.
            var order = new Orders().getOrder(orderID, "en", false, true, false, false);
            if (order != null)
            {
                // Must run before the items are collected, because it fills quantities on the same
                // order objects that are returned.
                new OrdersController().AddOrderDeliveredAndDispatchedQuantities(order);

                if (order.Suborders != null)
                {
                    // An unknown suborder ID yields an empty list rather than an error.
                    if (suborderID != null)
                    {
                        var suborder = order.Suborders.Where(x => x.SuborderID == suborderID).FirstOrDefault();
                        if (suborder != null)
                            orderItems.AddRange(suborder.OrderItems);
                    }
                    else {
                        foreach (var so in order.Suborders)
                        {
                            orderItems.AddRange(so.OrderItems);
                        }
                    }
                    // Only items whose isCreditNoteEnabled is true remain.
                    orderItems = orderItems.Where(x => (bool)x.isCreditNoteEnabled).ToList();
                }
            }

            return orderItems;
        }

        /// <summary>
        /// Creates a credit note from the requested quantity per order item and optionally emails
        /// it. Returns the new invoice ID, or null when the save returned no row.
        /// </summary>
        [HttpPost]
        [Route("api/{language_id}/creditnote")]
        public int? CreateCreditNote(List<Models.OrderItemQuantity> OrderItemQuantities)
        {
            int? savedCreditNoteID = null;

            var languagecode = RequestContext.RouteData.Values["language_id"] as string;

            if (OrderItemQuantities == null || OrderItemQuantities.Count == 0)
            {
                throw new Exception("List of OrderItems not supplied.");
            }

            // The order is found through the first requested item only, so the request must target
            // a single order. IDs from other orders are dropped by the filter below.
            var order = new Orders().getOrder(null, languagecode, false, false, false, false, orderItemID: OrderItemQuantities[0].OrderItemID);
            if (order == null)
            {
                throw new Exception("Order not found.");
            }

            // Runs over all order items before filtering, so isAloneOnSuborder is judged against
            // every internal stock item of the order, not just the requested ones.
            foreach (var oi in order.OrderItems)
            {
                if (oi.isInternalStockProduct == true)
                {
                    oi.SuborderTransportationHandlingCost = oi.OrderItemTransportationHandlingCost;

                    var siblingOrderIS = order.OrderItems.Where(x => x.isInternalStockProduct == true && x.DeliveryDate == oi.DeliveryDate && x.OrderItemID != oi.OrderItemID);
                    // For example, two internal stock items sharing a delivery date are not alone,
                    // while a third with a different date is.
                    if (siblingOrderIS.Count() == 0) oi.isAloneOnSuborder = true;
                }
            }

            // Only the value true, in any letter case, triggers the email.
            var sendEmail = HttpContext.Current.Request.QueryString["sendEmail"] != null && HttpContext.Current.Request.QueryString["sendEmail"].ToString().ToLower() == "true";            

            if (!string.IsNullOrWhiteSpace(order.LanguageCode))
            {
                languagecode = order.LanguageCode;
            }

            // Runs on the whole order, before the filter and before the quantity rewrite below.
            new OrdersController().AddOrderDeliveredAndDispatchedQuantities(order);

            // Keeps only the requested items; requested IDs absent from the order are ignored.
            order.OrderItems = order.OrderItems.Where(x => OrderItemQuantities.Any(y => y.OrderItemID == x.OrderItemID)).ToList();
            // Select is used only for its side effects, and the trailing ToList forces it to run;
            // without it no item would change. Single throws if an OrderItemID appears twice in
            // the request.
            order.OrderItems.Select(x => {
                // Worked example: ordered 10, already credited 2 and requested 3 gives
                // OrderedQuantity2 10, OrderedQuantity 3 and CreditNoteQuantity 5. OrderedQuantity
                // then holds the quantity credited by this note.
                x.OrderedQuantity2 = x.OrderedQuantity;
                x.OrderedQuantity = OrderItemQuantities.Single(y => y.OrderItemID == x.OrderItemID).Quantity;
                x.CreditNoteQuantity = x.CreditNoteQuantity + x.OrderedQuantity;
                x.ReturnTransportation = OrderItemQuantities.Single(y => y.OrderItemID == x.OrderItemID).ReturnTransportation;
                return x;
            }).ToList();

            // The note is saved as a shipment invoice if any selected item is on one, and that
            // flag later decides whether DeleteCreditNote may remove it.
            var isShipmentInvoice = order.OrderItems.FirstOrDefault(x => x.isOnShipmentInvoice == true) != null;
            // Prices are computed from the rewritten quantities, so this call must follow the
            // Select above.
            var invoiceOrder = CalculateCreditNotePrices(order);
            var newinvoice = new OrdersController().SaveInvoiceData(invoiceOrder, "CREDIT_NOTE", 0, null, 0, isShipmentInvoice);
            if (newinvoice.Tables.Count > 0)
            {
                if (newinvoice.Tables[0].Rows.Count > 0)
                {
                    // The new ID is read from the first row of the first table returned by the
                    // save.
                    savedCreditNoteID = int.Parse(newinvoice.Tables[0].Rows[0]["InvoiceID"].ToString());
                }
            }
            
            // The email is sent only after the save produced an ID.
            if (sendEmail && savedCreditNoteID != null)
            {
                new AutoGeneratedEmailsController().SendCreditNoteToEmail((int)savedCreditNoteID);
            }            

            return savedCreditNoteID;
        }
    }
}
