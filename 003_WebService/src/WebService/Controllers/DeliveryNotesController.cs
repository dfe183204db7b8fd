/*
 * Serves delivery notes for orders through a Web API controller: it creates them, lists them,
 * builds their PDF, deletes them and works out which order items can still go on one. Each note is
 * an invoice row of type DELIVERY_NOTE whose InvoiceData column holds JSON with an OrderItems
 * array; every method reads those items through Newtonsoft dynamic objects. Creating a note saves
 * the invoice through OrdersController and then marks each item with the DELIVERY_NOTE_GENERATED
 * order item state. Deleting a note removes that state only from items that are on no remaining
 * note, which it checks with GetDeliveryNotesForOrder. The PDF methods pass the stored item
 * quantities to InvoicesController.GeneratePDFonFly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using DataLayer;
using Models;
using Newtonsoft.Json;

namespace WebService.Controllers {
    /// <summary>
    /// Each public action creates its own Invoices, Orders or OrderItemStates data layer objects
    /// per call, so the controller holds no state between requests.
    /// </summary>
    public class DeliveryNotesController : ApiController {
        /// <summary>
        /// Result shape for listings: one entry per delivery note row, carrying the items parsed
        /// from its stored JSON. CustomerID is filled only by GetDeliveryNotesForOrder.
        /// </summary>
        public class DeliveryNoteListItem {
            public int OrderID { get; set; }
            public int InvoiceID { get; set; }
            public string DeliveryNoteNumber { get; set; }
            public List<Models.OrderItem> OrderItems { get; set; }
            public int CustomerID { get; set; }
        }

        [HttpGet]
        [Route("api/{language_id}/deliverynote/list/{orderID}")]
        public List<DeliveryNoteListItem> GetDeliveryNotesForOrder(int orderID) {
            // An order with no delivery notes, or a data set with no tables, gives an empty list
            // rather than null.
            List<DeliveryNoteListItem> dnList = new List<DeliveryNoteListItem>();
            DataSet ds = new Invoices().getInvoicesByOrder(orderID, "DELIVERY_NOTE");
            if (ds.Tables.Count > 0) {
                if (ds.Tables[0].Rows.Count > 0) {
                    // Despite its name, this list collects distinct product IDs from the items
                    // that need supplier remapping, not supplier IDs.
                    var SupplierIDs = new List<int>();
                    foreach (DataRow dr in ds.Tables[0].Rows) {
                        DeliveryNoteListItem item = new DeliveryNoteListItem {
                            OrderID = orderID,
                            InvoiceID = (int)dr["InvoiceID"],
                            DeliveryNoteNumber = Convert.ToString(dr["InvoiceNumber"]),
                            CustomerID = (int)dr["CustomerID"],
                            OrderItems = new List<Models.OrderItem>()
                        };
                        // Every numeric field goes through Convert.ToString and then int.Parse, so
                        // a missing or non-numeric value in any note's JSON throws and fails the
                        // whole request.
                        dynamic obDeliverNoteData = JsonConvert.DeserializeObject(dr["InvoiceData"].ToString());
                        foreach (var oi in obDeliverNoteData.OrderItems) {
                            Models.OrderItem addOrderItem = new Models.OrderItem();
                            addOrderItem.OrderItemID = int.Parse(Convert.ToString(oi.OrderItemID));
                            addOrderItem.OrderedQuantity = int.Parse(Convert.ToString(oi.OrderedQuantity));
                            addOrderItem.ProductIdManual = Convert.ToString(oi.ProductIdManual);
                            addOrderItem.ProductName = Convert.ToString(oi.ProductName);
                            addOrderItem.ProductImageURL = Convert.ToString(oi.ProductImageURL);
                            // DateTime.Parse uses the server's current culture to read the stored
                            // delivery date string.
                            addOrderItem.DeliveryDate = DateTime.Parse(Convert.ToString(oi.DeliveryDate));
                            addOrderItem.isInternalStockProduct = Convert.ToBoolean(oi.isInternalStockProduct);
                            addOrderItem.ProductID = int.Parse(Convert.ToString(oi.ProductID));
                            addOrderItem.SupplierID = int.Parse(Convert.ToString(oi.SupplierID));
                            var oiItem = addOrderItem;
                            item.OrderItems.Add(oiItem);
                            // In the case of a DN for supplier 1 or 52 generated before 2021-01-29
                            // we require mapping of the product to the right supplier
                            // as real supplier codes weren't used for those
                            if ((oiItem.SupplierID == 1 || oiItem.SupplierID == 52) && DateTime.Parse(Convert.ToString(dr["InvoiceCreationDate"])) < new DateTime(2021, 1, 29)) {
                                // ProductID is nullable; .Value throws if an item that meets the
                                // condition above has no product ID.
                                if (!SupplierIDs.Contains(oiItem.ProductID.Value)) {
                                    SupplierIDs.Add(oiItem.ProductID.Value);
                                }
                            }
                        }
                        dnList.Add(item);
                    }
                    // Remapping runs only when at least one item qualified. ProductID and
                    // SupplierID are cleared below only in that case, so otherwise they stay on
                    // the returned items.
                    if (SupplierIDs.Count() > 0) {
                        // One lookup for all collected product IDs returns ProductSupplier rows
                        // that pair each product with its supplier in the database.
                        List<DataLayer.Invoices.ProductSupplier> ProductIDs = new Invoices().GetSupplierIDsByProductIDs(SupplierIDs);
                        foreach (DeliveryNoteListItem dn in dnList) {
                            foreach (Models.OrderItem dnoi in dn.OrderItems) {
                                // Items on every note of the order are checked, not only the ones
                                // that qualified, so any item whose product appears in the lookup
                                // can have its URL rewritten.
                                var dboi = ProductIDs.FirstOrDefault(ps => ps.ProductID == dnoi.ProductID);
                                if (!(dboi is null)) {
                                    if (dnoi.SupplierID.HasValue && dnoi.SupplierID != dboi.SupplierID) {
                                        // Swaps the supplier segment of the image path. For
                                        // example, with SupplierID 1 and database SupplierID 7,
                                        // ".../1/x.jpg" becomes ".../7/x.jpg". Only the
                                        // slash-wrapped form is replaced, and every occurrence of
                                        // it is.
                                        dnoi.ProductImageURL = dnoi.ProductImageURL.Replace("/" + dnoi.SupplierID.ToString() + "/", "/" + dboi.SupplierID.ToString() + "/");
                                    }
                                }
                                dnoi.ProductID = null;
                                dnoi.SupplierID = null;
                            }
                        }
                    }
                }
            }
            return dnList;
        }

        /// <summary>
        /// Batch variant used by SetWSADispatchedToShipmentInoviceAsPaid. It takes OrderID from
        /// each row, skips CustomerID, maps fewer item fields and does no supplier remapping.
        /// </summary>
        public List<DeliveryNoteListItem> GetDeliveryNotesByOrderIDs(List<int> OrderIDs) {
            List<DeliveryNoteListItem> dnList = new List<DeliveryNoteListItem>();
            DataSet ds = new Invoices().getInvoicesByOrderIDs(OrderIDs, "DELIVERY_NOTE");
            if (ds.Tables.Count > 0) {
                if (ds.Tables[0].Rows.Count > 0) {
                    foreach (DataRow dr in ds.Tables[0].Rows) {
                        DeliveryNoteListItem item = new DeliveryNoteListItem {
                            OrderID = (int)dr["orderID"],
                            InvoiceID = (int)dr["InvoiceID"],
                            DeliveryNoteNumber = Convert.ToString(dr["InvoiceNumber"]),
                            OrderItems = new List<Models.OrderItem>()
                        };
                        dynamic obDeliverNoteData = JsonConvert.DeserializeObject(dr["InvoiceData"].ToString());
                        foreach (var oi in obDeliverNoteData.OrderItems) {
                            Models.OrderItem addOrderItem = new Models.OrderItem();
                            addOrderItem.OrderItemID = int.Parse(Convert.ToString(oi.OrderItemID));
                            addOrderItem.OrderedQuantity = int.Parse(Convert.ToString(oi.OrderedQuantity));
                            addOrderItem.ProductIdManual = Convert.ToString(oi.ProductIdManual);
                            addOrderItem.ProductName = Convert.ToString(oi.ProductName);
                            addOrderItem.ProductImageURL = Convert.ToString(oi.ProductImageURL);
                            addOrderItem.DeliveryDate = DateTime.Parse(Convert.ToString(oi.DeliveryDate));
                            item.OrderItems.Add(addOrderItem);
                        }
                        dnList.Add(item);
                    }
                }
            }
            return dnList;
        }

        [HttpGet]
        [Route("api/{language_id}/deliverynote/pdf/{invoiceID}")]
        public HttpResponseMessage GetDeliveryNotePDF(int invoiceID) {
            HttpResponseMessage response = null;
            // "as string" yields null if the route value is not a string; the note's own
            // LanguageCode below takes precedence anyway.
            var LanguageCode = RequestContext.RouteData.Values["language_id"] as string;

            byte[] pdfContents = null;

            string sInvoiceData = string.Empty;
            DataTable dtInvoices = new Invoices().getNewInvoice(invoiceID);
            if (dtInvoices.Rows.Count == 0) {
                throw new Exception("Delivery Note not found.");
            }
            string DeliveryNoteNumber = Convert.ToString(dtInvoices.Rows[0]["InvoiceNumber"]);
            sInvoiceData = dtInvoices.Rows[0]["InvoiceData"].ToString();

            dynamic obDeliveryNote = Newtonsoft.Json.JsonConvert.DeserializeObject(sInvoiceData);
            // Convert.ToString turns a missing LanguageCode into an empty string, so the route
            // language is kept in that case.
            if (!String.IsNullOrWhiteSpace(Convert.ToString(obDeliveryNote.LanguageCode))) {
                LanguageCode = obDeliveryNote.LanguageCode;
            }

            // The PDF is driven by the quantities saved on the note, not by the order's current
            // quantities, so a reprint matches what was issued.
            List<Models.OrderItemQuantity> DeliveryNoteItemQuantities = new List<Models.OrderItemQuantity>();
            foreach (var oi in obDeliveryNote.OrderItems) {
                Models.OrderItemQuantity dnoi = new Models.OrderItemQuantity {
                    OrderItemID = oi.OrderItemID,
                    Quantity = oi.OrderedQuantity
                };
                DeliveryNoteItemQuantities.Add(dnoi);
            }

            InvoicesController invController = new InvoicesController();
            // OrderID comes from the stored JSON, and the cast throws if it is absent.
            pdfContents = invController.GeneratePDFonFly((int)obDeliveryNote.OrderID, "DELIVERY_NOTE", 0, LanguageCode, false, DeliveryNoteItemQuantities, DeliveryNoteNumber, null, null, false, null, false);

            if (pdfContents == null) {
                response = Request.CreateResponse(HttpStatusCode.Gone);
            }
            else {
                response = Request.CreateResponse(HttpStatusCode.OK);
                response.Content = new ByteArrayContent(pdfContents);
                response.Content.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("attachment") {
                    FileName = DeliveryNoteNumber + ".pdf"
                };
            }

            return response;
        }

        /// <summary>
        /// Same PDF build as GetDeliveryNotePDF, but the note is located through a suborder ID and
        /// the caller supplies the fallback language. Any failure, including a missing note, is
        /// swallowed and returns null.
        /// </summary>
        public byte[] GenerateDeliveryNoteInvoice(int suborderID, string LanguageCode) {
            byte[] pdfContents = null;
            try {
                int invoiceID = 0;
                // The ID returned here feeds straight into getNewInvoice; a suborder with no note
                // leads to the not-found exception below, which the catch turns into null.
                invoiceID = new Invoices().getInvoiceIDbysuborder(suborderID);
                string sInvoiceData = string.Empty;
                DataTable dtInvoices = new Invoices().getNewInvoice(invoiceID);
                if (dtInvoices.Rows.Count == 0) {
                    throw new Exception("Delivery Note not found.");
                }
                string DeliveryNoteNumber = Convert.ToString(dtInvoices.Rows[0]["InvoiceNumber"]);
                sInvoiceData = dtInvoices.Rows[0]["InvoiceData"].ToString();

                dynamic obDeliveryNote = Newtonsoft.Json.JsonConvert.DeserializeObject(sInvoiceData);
                if (!String.IsNullOrWhiteSpace(Convert.ToString(obDeliveryNote.LanguageCode))) {
                    LanguageCode = obDeliveryNote.LanguageCode;
                }

                List<Models.OrderItemQuantity> DeliveryNoteItemQuantities = new List<Models.OrderItemQuantity>();
                foreach (var oi in obDeliveryNote.OrderItems) {
                    Models.OrderItemQuantity dnoi = new Models.OrderItemQuantity {
                        OrderItemID = oi.OrderItemID,
                        Quantity = oi.OrderedQuantity
                    };
                    DeliveryNoteItemQuantities.Add(dnoi);
                }

                InvoicesController invController = new InvoicesController();
                pdfContents = invController.GeneratePDFonFly((int)obDeliveryNote.OrderID, "DELIVERY_NOTE", 0, LanguageCode, false, DeliveryNoteItemQuantities, DeliveryNoteNumber, null, null, false, null, false);
            }
            catch {}

            return pdfContents;
        }

        [HttpDelete]
        [Route("api/{language_id}/deliverynote/{invoiceID}")]
        public bool DeleteDeliveryNote(int invoiceID) {
            bool bSuccess = false;

            // The row is read before deleting because its OrderID and item list are needed
            // afterwards, when they can no longer be read.
            DataTable dtInvoices = new Invoices().getNewInvoice(invoiceID);

            bSuccess = new Invoices().deleteInvoice(invoiceID);
            // The state cleanup runs only if the delete succeeded and the row existed.
            if (bSuccess && dtInvoices.Rows.Count > 0) {
                try {
                    // remove the DELIVERY_NOTE_GENERATED state from OrderItems that are on no other DeliveryNote of the Order
                    List<DeliveryNoteListItem> DNonOrder = GetDeliveryNotesForOrder(int.Parse(dtInvoices.Rows[0]["OrderID"].ToString()));
                    dynamic obDeliverNoteData = JsonConvert.DeserializeObject(dtInvoices.Rows[0]["InvoiceData"].ToString());
                    foreach (var oi in obDeliverNoteData.OrderItems) {
                        if (!oiExistsOnOrderDeliveryNotes(int.Parse(Convert.ToString(oi.OrderItemID)), DNonOrder)) {
                            new DataLayer.OrderItemStates().deleteOrderItemState(int.Parse(Convert.ToString(oi.OrderItemID)), "DELIVERY_NOTE_GENERATED");
                        }
                    }
                }
                catch {}
            }

            return bSuccess;
        }

        /// <summary>
        /// Linear scan over every note's items; returns on the first match and gives false for an
        /// empty list.
        /// </summary>
        private bool oiExistsOnOrderDeliveryNotes(int orderItemID, List<DeliveryNoteListItem> deliveryNotes) {
            foreach (DeliveryNoteListItem dn in deliveryNotes) {
                if (dn.OrderItems.FirstOrDefault(oi => oi.OrderItemID == orderItemID) != null) {
                    return true;
                }
            }
            return false;
        }

        [HttpGet]
        [Route("api/{language_id}/deliverynote/availableorderitems/{orderID}")]
        public List<Models.OrderItem> GetAvailableOrderItemsForDeliveryNote(int orderID) {
            int parsedValue;

            int? suborderID = null;
            // Optional query string filters; a missing or unparsable value leaves the filter null
            // rather than failing.
            if (HttpContext.Current.Request.QueryString["suborderID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["suborderID"].ToString(), out parsedValue)) suborderID = parsedValue;

            int? userSupplierID = null;
            if (HttpContext.Current.Request.QueryString["userSupplierID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["userSupplierID"].ToString(), out parsedValue)) userSupplierID = parsedValue;

            int? userUndersupplierID = null;
            if (HttpContext.Current.Request.QueryString["userUndersupplierID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["userUndersupplierID"].ToString(), out parsedValue)) userUndersupplierID = parsedValue;

            var suborderItems = new List<Models.OrderItem>();
            // The supplier and undersupplier IDs go to the order lookup, so the items returned may
            // already be limited by them.
            Order order = new DataLayer.Orders().getOrder(orderID, "en", false, true, false, false, null, null, userSupplierID, userUndersupplierID);
            if (order != null) {
                if (order.Suborders != null) {
                    if (suborderID.HasValue) {
                        // An unknown suborderID yields no items at all, not the whole order.
                        Models.Suborder so = order.Suborders.Where(x => x.SuborderID == suborderID).FirstOrDefault();
                        if (so != null) suborderItems.AddRange(so.OrderItems);
                    }
                    else {
                        foreach (Models.Suborder so in order.Suborders) {
                            suborderItems.AddRange(so.OrderItems);
                        }
                    }
                }
                // ToList forces the projection to run, which copies each original quantity into
                // OrderedQuantity2 before the subtraction below.
                suborderItems.Select(x => { x.OrderedQuantity2 = x.OrderedQuantity; return x; }).ToList();

                DataSet ds = new Invoices().getInvoicesByOrder(orderID, "DELIVERY_NOTE");
                if (ds.Tables.Count > 0) {
                    if (ds.Tables[0].Rows.Count > 0) {
                        foreach (DataRow dr in ds.Tables[0].Rows) {
                            dynamic obDeliverNoteData = JsonConvert.DeserializeObject(dr["InvoiceData"].ToString()) as dynamic;
                            foreach (dynamic dnoi in obDeliverNoteData.OrderItems) {
                                // SingleOrDefault throws if the same OrderItemID occurs twice
                                // among the collected items. Note items that are not in this list,
                                // such as those from other suborders, are ignored.
                                Models.OrderItem orderItem = suborderItems.SingleOrDefault(x => x.OrderItemID == int.Parse(Convert.ToString(dnoi.OrderItemID)));
                                if (orderItem != null) orderItem.OrderedQuantity -= int.Parse(Convert.ToString(dnoi.OrderedQuantity));
                            }
                        }
                        // Items fully covered by notes, or covered beyond their amount, are
                        // removed. This filter runs only when the order has at least one delivery
                        // note row.
                        suborderItems = suborderItems.Where(x => x.OrderedQuantity > 0).ToList();
                    }
                }
            }
            return suborderItems;
        }

        [HttpPost]
        [Route("api/{language_id}/deliverynote")]
        public int? CreateDeliveryNote(List<Models.OrderItemQuantity> OrderItemQuantities) {
            int? invoiceID = null;
            var LanguageCode = RequestContext.RouteData.Values["language_id"] as string;

            if (OrderItemQuantities == null || OrderItemQuantities.Count == 0) {
                throw new Exception("List of OrderItems not supplied.");
            }

            // The order is found through the first requested item only, so all items are assumed
            // to belong to that order; items from other orders are silently dropped by the filter
            // below.
            Models.Order order = new Orders().getOrder(null, LanguageCode, false, true, false, false, null, OrderItemQuantities[0].OrderItemID);
            if (order == null) {
                throw new Exception("Order not found.");
            }
            if (!String.IsNullOrWhiteSpace(order.LanguageCode)) {
                LanguageCode = order.LanguageCode;
            }

            var suborderItems = new List<Models.OrderItem>();
            Models.OrderItem item = new Models.OrderItem();

            foreach (Models.Suborder so in order.Suborders) {
                foreach (Models.OrderItem soi in so.OrderItems) {
                    item = new Models.OrderItem();
                    item = soi;
                    suborderItems.Add(item);
                }
            }
            // Flattens all suborders' items into the order so the saved note can be built from one
            // list.
            order.OrderItems = suborderItems;

            // Delivery note can't contain both sales and internal stock /production products
            order.OrderItems = order.OrderItems.Where(x => OrderItemQuantities.Any(y => y.OrderItemID == x.OrderItemID)).ToList();
            // OrderedQuantity2 keeps the ordered amount and OrderedQuantity becomes the requested
            // amount. Single throws if the request lists the same OrderItemID twice.
            order.OrderItems.Select(x => { x.OrderedQuantity2 = x.OrderedQuantity;
                x.OrderedQuantity = OrderItemQuantities.Single(y => y.OrderItemID == x.OrderItemID).Quantity;
                return x;
            }).ToList();

            // Pairwise check that all selected items share the same isInternalStockProduct value.
            // Any mismatch aborts before anything is saved.
            for (int i = 0; i < order.OrderItems.Count - 1; i++) {
                for (int j = i + 1; j < order.OrderItems.Count; j++) {
                    if (order.OrderItems[i].isInternalStockProduct != order.OrderItems[j].isInternalStockProduct) {
                        throw new Exception("Delivery note can't contain both production and sales products");
                    }
                }
            }

            // The note is filed under the suborder that holds the first requested item, even if
            // other items come from other suborders.
            int suborderID = order.Suborders.Where(so => so.OrderItems.Any(x => x.OrderItemID == OrderItemQuantities[0].OrderItemID)).Select(so => so.SuborderID).First();

            DataSet ds = new OrdersController().SaveInvoiceData(order,
                    "DELIVERY_NOTE",
                    suborderID);
            if (ds.Tables.Count > 0) {
                if (ds.Tables[0].Rows.Count > 0) {
                    invoiceID = int.Parse(ds.Tables[0].Rows[0]["InvoiceID"].ToString());
                }
            }

            // .Value below throws if this state code is not defined, after the invoice has already
            // been saved.
            int? orderItemStateID_DELIVERY_NOTE_GENERATED = new OrderItemStates().getOrderItemStateIDByStateCode("DELIVERY_NOTE_GENERATED");
            dynamic p = new Models.OrderItemStateProperty();
            p.date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            foreach (var item2 in order.OrderItems) {
                // Every selected item gets the state with the same timestamp, whether or not an
                // invoice ID was read back.
                new OrderItemStates().enterOrderItemState(item2.OrderItemID.Value, orderItemStateID_DELIVERY_NOTE_GENERATED.Value, p);
            }

            return invoiceID;
        }

        [HttpGet]
        [Route("api/{language_id}/SetDeliveryNoteGeneratedStatus")]
        public string SetWSADispatchedToShipmentInoviceAsPaid() {
            string response = "";
            var orders = new List<Order>();

            // Loads up to 100000 orders in one page. The two queries differ only in a swapped pair
            // of adjacent flags, and their results are merged.
            List<Models.Order> request_a = new DataLayer.Orders().getOrders("en", 100000, 1, null,
                null, null, null, null, null, null, false, false, false, false, null, true, false, null, null,
                null, null, null, false, null, null, false, null, null, false, false, false, false, null, false, true, false, null, null, null, null, null, null, null, null, null, null, false);
            orders.AddRange(request_a);

            List<Models.Order> request_b = new DataLayer.Orders().getOrders("en", 100000, 1, null,
                null, null, null, null, null, null, false, false, false, false, null, false, true, null, null,
                null, null, null, false, null, null, false, null, null, false, false, false, false, null, false, true, false, null, null, null, null, null, null, null, null, null, null, false);
            orders.AddRange(request_b);

            var orderIDs = new List<int>();
            // OrderID.Value throws for an order without an ID.
            foreach (Order o in orders) orderIDs.Add(o.OrderID.Value);
            response += "Number of orders: " + orders.Count.ToString();

            List<DeliveryNoteListItem> deliveryNotes = GetDeliveryNotesByOrderIDs(orderIDs).ToList();
            response += "; Number of delivery notes: " + deliveryNotes.Count.ToString();

            int? orderItemStateID_DELIVERY_NOTE_GENERATED = new OrderItemStates().getOrderItemStateIDByStateCode("DELIVERY_NOTE_GENERATED");
            dynamic p = new Models.OrderItemStateProperty();
            var itemIDs = new List<int>();
            foreach (DeliveryNoteListItem dn in deliveryNotes) {
                foreach (var oi in dn.OrderItems) {
                    try {
                        // The state date is read from the note number. After removing "DN-", the
                        // first eight characters are read as four digits of year, two of month and
                        // two of day.
                        string dtStr = dn.DeliveryNoteNumber.Replace("DN-", "").Substring(0, 8);
                        DateTime dt = new DateTime(int.Parse(dtStr.Substring(0, 4)), int.Parse(dtStr.Substring(4, 2)), int.Parse(dtStr.Substring(6, 2)));
                        p.date = dt.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    catch {
                        // A number too short or not numeric in those places falls back to the
                        // current time.
                        p.date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    // The state is entered once per item per note, so an item on several notes
                    // gets several entries, while itemIDs counts it only once.
                    new OrderItemStates().enterOrderItemState(oi.OrderItemID.Value, orderItemStateID_DELIVERY_NOTE_GENERATED.Value, p);
                    if (!itemIDs.Contains(oi.OrderItemID.Value)) itemIDs.Add(oi.OrderItemID.Value);
                }
            }
            response += "; Number of OrderItems: " + itemIDs.Count.ToString();
            return response;
        }
    }
}
