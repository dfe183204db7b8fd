/*
 * Builds invoice lists for orders from data layer rows. Each row becomes an InvoiceItemDetails
 * whose stored JSON is parsed and expanded into suborder items through GetOrderItems. The
 * single-order endpoint picks the invoice type from the isProforma query value and gathers product
 * IDs from every invoice. It then makes one supplier lookup to adjust image paths, and clears
 * product and supplier IDs from the output. The multi-order method also reads
 * ChangeDeliveryDateText and can drop the raw JSON from its results.
 */
using DataLayer;
using Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Http;

namespace WebService.Controllers
{
    public partial class InvoicesController : BaseController<Models.Order>
    {
        /// <summary>
        /// Gets all invoices with Items associated with the order.
        /// </summary>
        /// <param name="orderID">The order identifier.</param>
        /// <returns>List of Invoices with Items</returns>
        [HttpGet()]
        [Route("api/{language_id}/invoices/getAllInvoices/{orderID}")]
        public List<InvoiceItemDetails> GetAllInvoiceswithItems(int orderID)
        {
            // isProforma is true only when the query value is present and equals "true" ignoring
            // case, so "TRUE" counts but "1", "yes" or a missing value give false.
            var isProforma = HttpContext.Current.Request.QueryString.Get("isProforma") != null && HttpContext.Current.Request.QueryString.Get("isProforma").ToString().ToLower() == "true";
            List<InvoiceItemDetails> response = new List<InvoiceItemDetails>();

            String jsonString = String.Empty;

            String invoiceType = "INVOICE";
            if (isProforma)
            {
                invoiceType = "PARTIAL_PROFORMA";
            }
            // Proforma requests load "PARTIAL_PROFORMA" invoices and all others load "INVOICE";
            // the loops below assume dsResult itself is not null.
            DataSet dsResult = new DataLayer.Invoices().getInvoicesByOrder(orderID, invoiceType);


            if (dsResult.Tables.Count > 0)
            {
                if (dsResult.Tables[0].Rows.Count > 0)
                {
                    // Product IDs are collected across all invoices so a single supplier query
                    // after the loop covers the whole response.
                    List<int> productIDs = new List<int>();
                    foreach (DataRow dr in dsResult.Tables[0].Rows)
                    {
                        // Only the two flags fall back to null on DBNull; the InvoiceCreationDate
                        // cast and the PaymentTermsNumberOfDays parse of the column's string form
                        // need real values.
                        InvoiceItemDetails item = new InvoiceItemDetails
                        {
                            InvoiceNumber = Convert.ToString(dr["InvoiceNumber"]),
                            InvoiceID = (int?)dr["InvoiceID"],
                            InvoiceType = Convert.ToString(dr["InvoiceType"]),
                            OrderID = orderID,
                            OrderIdManual = Convert.ToString(dr["OrderNumber"]),
                            InvoiceCreationDate = (DateTime)dr["InvoiceCreationDate"],
                            isSentToUser = dr["isSentToUser"] != DBNull.Value ? (bool?)dr["isSentToUser"] : default(bool?),
                            isShipmentInvoice = dr["isShipmentInvoice"] != DBNull.Value ? (bool?)dr["isShipmentInvoice"] : default(bool?),
                            PaymentTermsNumberOfDays = int.Parse(dr["PaymentTermsNumberOfDays"].ToString())
                        };
                        if (isProforma)
                        {
                            // Every "PRFINV" in a proforma number is replaced, so "PRFINV-100" is
                            // returned as "CI-100".
                            String invoiceNumber = item.InvoiceNumber.Replace("PRFINV", "CI");
                            item.InvoiceNumber = invoiceNumber;
                        }

                        String subOrderID = Convert.ToString(dr["SubOrderID"]);
                        // Convert.ToString yields an empty string for DBNull, so a missing
                        // SubOrderID marks the invoice as covering the whole order.
                        if (subOrderID == null || subOrderID == "")
                        {
                            item.OrderWise = true;
                        }

                        jsonString = dr["InvoiceData"].ToString();

                        item.InvoiceData = JsonConvert.DeserializeObject(jsonString);
                        List<int> invoiceProductIDs;
                        // The parsed JSON is passed as dynamic with the creation date;
                        // GetOrderItems returns the suborders and reports their product IDs
                        // through the out list.
                        List<Suborder> itemOrderDetails = GetOrderItems((dynamic)item.InvoiceData, item.InvoiceCreationDate, out invoiceProductIDs);
                        productIDs.AddRange(invoiceProductIDs);
                        item.SubOrderItems = itemOrderDetails;
                        

                        response.Add(item);
                    }

                    if (productIDs.Count() > 0)
                    {
                        // AddRange does not remove duplicates, so the same product ID may be sent
                        // more than once.
                        List<DataLayer.Invoices.ProductSupplier> productSuppliers = new DataLayer.Invoices().GetSupplierIDsByProductIDs(productIDs);
                        foreach (var item in response)
                        {
                            foreach (var subOrderitem in item.SubOrderItems)
                            {

                                foreach (var invoi in subOrderitem.OrderItems)
                                {
                                    // When several records share a ProductID, the first one in the
                                    // returned list wins.
                                    DataLayer.Invoices.ProductSupplier productSupplier = productSuppliers.FirstOrDefault(ps => ps.ProductID == invoi.ProductID);
                                    if (productSupplier != null)
                                    {
                                        // The image path changes only when the item already has a
                                        // different supplier; with SupplierID 12 and looked-up 15,
                                        // "/img/12/a.jpg" becomes "/img/15/a.jpg".
                                        if (invoi.SupplierID != null && invoi.SupplierID != productSupplier.SupplierID)
                                        {
                                            invoi.ProductImageURL = invoi.ProductImageURL.Replace("/" + invoi.SupplierID + "/", "/" + productSupplier.SupplierID + "/");
                                        }
                                    }

                                    // Both IDs are cleared on every item, matched or not, so they
                                    // never appear in the response.
                                    invoi.ProductID = null;
                                    invoi.SupplierID = null;
                                    
                                }
                            }

                        }
                    }
                }
            }
            return response;
        }

        /// <summary>
        /// Gets the invoices by order i ds.
        /// </summary>
        /// <param name="OrderIDs">The order i ds.</param>
        /// <param name="invoiceData">if set to <c>true</c> [invoice data].</param>
        public List<InvoiceItemDetails> GetInvoicesByOrderIDs(List<int> OrderIDs, Boolean invoiceData)
        {
            List<InvoiceItemDetails> response = new List<InvoiceItemDetails>();

            String jsonString = String.Empty;
            // Only "INVOICE" rows are loaded here, with no proforma handling.
            DataSet dsResult = new DataLayer.Invoices().getInvoicesByOrderIDs(OrderIDs, "INVOICE");
            // Each level is checked, so a null result, no tables or no rows all give an empty
            // list.
            if (dsResult != null)
            {
                if (dsResult.Tables.Count > 0)
                {
                    if (dsResult.Tables[0].Rows.Count > 0)
                    {

                        foreach (DataRow dr in dsResult.Tables[0].Rows)
                        {
                            // OrderID is read from each row because rows can belong to different
                            // orders; InvoiceType is not set, and ChangeDeliveryDateText is parsed
                            // from its string form.
                            InvoiceItemDetails item = new InvoiceItemDetails
                            {
                                InvoiceNumber = Convert.ToString(dr["InvoiceNumber"]),
                                InvoiceID = (int)dr["InvoiceID"],
                                OrderID = (int)dr["OrderID"],
                                OrderIdManual = Convert.ToString(dr["OrderNumber"]),
                                InvoiceCreationDate = (DateTime)dr["InvoiceCreationDate"],
                                isSentToUser = dr["isSentToUser"] != DBNull.Value ? (bool?)dr["isSentToUser"] : default(bool?),
                                isShipmentInvoice = dr["isShipmentInvoice"] != DBNull.Value ? (bool?)dr["isShipmentInvoice"] : default(bool?),
                                PaymentTermsNumberOfDays = int.Parse(dr["PaymentTermsNumberOfDays"].ToString()),
                                ChangeDeliveryDateText = bool.Parse(dr["ChangeDeliveryDateText"].ToString())
                            };

                            String subOrderID = Convert.ToString(dr["SubOrderID"]);
                            if (subOrderID == null || subOrderID == "")
                            {
                                item.OrderWise = true;
                            }

                            jsonString = dr["InvoiceData"].ToString();

                            item.InvoiceData = JsonConvert.DeserializeObject(jsonString);
                            List<int> productIDs = new List<int>();
                            // No creation date is passed here, and the product IDs reported
                            // through the out list are ignored.
                            List<Suborder> itemOrderDetails = GetOrderItems((dynamic)item.InvoiceData, null, out productIDs);
                            item.SubOrderItems = itemOrderDetails;
                            // The suborder items are built before this point, so clearing
                            // InvoiceData only removes the raw JSON from the response.
                            if (!invoiceData)
                            {
                                item.InvoiceData = null;
                            }

                            response.Add(item);
                        }
                    }
                }
            }
            return response;
        }




    }
}
