/*
 * Produces two tab-separated report files from order data and runs one bulk action that marks
 * dispatched order items as paid. Both report actions read optional integer filters from the query
 * string and load rows through DataLayer classes. Each writes one line per row with a StreamWriter
 * into the FilesPhysicalPath40 setting plus "Reports/", then returns the FilesURL40 setting plus
 * the same relative name. For that URL to work, both settings must point at the same folder. The
 * third action loads filtered orders, fetches their shipment invoices through InvoicesController,
 * and records a new state on every order item that passes three checks.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using Models;

namespace WebService.Controllers
{
    public partial class ReportsController : ApiController
    {
        #region Http Get Methods

        [HttpGet]
        [Route("api/{language_id}/reports/SimpleOrdersReport")]
        public string GetSimpleOrdersReport()
        {
            // A missing or non-numeric value leaves the filter null, so the report then covers all
            // customers instead of failing.
            int? customerID = null;

            if (HttpContext.Current.Request.QueryString["customerID"] != null
                && Int32.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out int customerIDInt))
            {
                customerID = customerIDInt;
            }

            int? paymentTypeID = null;

            if (HttpContext.Current.Request.QueryString["paymentTypeID"] != null
                && Int32.TryParse(HttpContext.Current.Request.QueryString["paymentTypeID"].ToString(), out int paymentTypeIDInt))
            {
                paymentTypeID = paymentTypeIDInt;
            }

            // The name gets the first 8 characters of a new GUID. For customerID 7 it becomes
            // something like "SimpleOrderReport_7_3f2a9c1e.txt", so repeated runs do not overwrite
            // each other.
            string reportFileName = "SimpleOrderReport_" + (customerID.HasValue ? customerID.ToString() + "_" : "")
                                    + Guid.NewGuid().ToString().Substring(0, 8) + ".txt";
            string filePhysicalPath = ConfigurationManager.AppSettings["FilesPhysicalPath40"] + "Reports/" + reportFileName;

            // File.CreateText truncates any existing file at this path.
            StreamWriter sw = File.CreateText(filePhysicalPath);

            // headers
            sw.Write("OrderID\t");
            sw.Write("Order Number\t");
            sw.Write("Order Date\t");
            sw.Write("Webshop\t");
            sw.Write("Total Amount\t");
            sw.Write("Currency\t");
            // Every header and data line ends with a trailing tab, so each line has an empty
            // column after the last named one.
            sw.WriteLine("Payment Type\t");
            sw.Flush();

            var ordersDL = new DataLayer.Orders();

            string languageCode = "en";
            int pageIndex = 1;

            // Only page 1 is fetched, with a page size of 10000. Orders beyond that page are not
            // written. customerID and paymentTypeID are the only filters passed; the other
            // arguments are nulls and falses.
            var orders = ordersDL.getOrders(
                 languageCode,
                 10000,
                 pageIndex,
                 null,
                 customerID,
                 null,
                 null,
                 null,
                 null,
                 null,
                 false,
                 false,
                 false,
                 false,
                 null,
                 false,
                 false,
                 null,
                 null,
                 null,
                 null,
                 paymentTypeID,
                 false,
                 null,
                 null,
                 false,
                 null,
                 null,
                 false,
                 false,
                 false,
                 false,
                 null,
                 false,
                 false,
                 false,
                 null,
                 null,
                 null,
                 null,
                 null,
                 null,
                 null,
                 null,
                 null,
                 null,
                 false);

            // The loop walks the list from the end, so lines appear in reverse of the order
            // getOrders returns.
            for (int i = orders.Count - 1; i >= 0; i--)
            {
                // Orders with an LN31ID value are skipped. Each order that is written must have
                // OrderCreationDate and OrderCurrentAmountWithVAT set, because .Value is read
                // directly.
                if (!orders[i].LN31ID.HasValue)
                {
                    sw.Write(orders[i].OrderID + "\t");
                    sw.Write(orders[i].OrderIdManual + "\t");
                    // Both "00" and "d2" pad to two digits, so day 5 of month 3 is written as
                    // "05/03/" followed by the four-digit year.
                    sw.Write(orders[i].OrderCreationDate.Value.Day.ToString("00") + "/"
                             + orders[i].OrderCreationDate.Value.Month.ToString("d2") + "/"
                             + orders[i].OrderCreationDate.Value.Year.ToString() + "\t");
                    sw.Write(orders[i].CustomerName + "\t");
                    // The format "#0.00" writes 0.5 as "0.50" and 1234.567 as "1234.57". It uses
                    // the thread's current culture for the decimal separator.
                    sw.Write(orders[i].OrderCurrentAmountWithVAT.Value.ToString("#0.00") + "\t");
                    sw.Write(orders[i].CurrencyCode + "\t");
                    sw.WriteLine(orders[i].PaymentTypeName + "\t");
                    sw.Flush();
                }
            }

            sw.Close();

            return ConfigurationManager.AppSettings["FilesURL40"] + "Reports/" + reportFileName;
        }


        [HttpGet]
        [Route("api/{language_id}/reports/ProductionLineExport/{ProductionLineID}")]
        public OrdersReportResult GetProdcutionLineExportData(int ProductionLineID)
        {
            int? LoggedInCustomerID = null;

            if (HttpContext.Current.Request.QueryString["LoggedInCustomerID"] != null
                && Int32.TryParse(HttpContext.Current.Request.QueryString["LoggedInCustomerID"].ToString(), out int LoggedInCustomerIDInt))
            {
                LoggedInCustomerID = LoggedInCustomerIDInt;
            }

            // The caller's customer ID is required here, unlike the simple report's optional
            // filter. Without it the request ends with a 400 response and no file is created.
            if (!LoggedInCustomerID.HasValue)
            {
                 throw new HttpResponseException(Request.CreateErrorResponse(System.Net.HttpStatusCode.BadRequest,
                                                                                   "LoggedInCustomerID parameter is required."));
            }

            var productionLines = new DataLayer.ProductionLinesOverview().getProductionLineExportData(ProductionLineID, LoggedInCustomerID.Value);
            var result = new OrdersReportResult();

            string reportFileName = $"ProdcutionLineExportData_{ProductionLineID}_" + Guid.NewGuid().ToString().Substring(0, 8);
            string filePhysicalPath = ConfigurationManager.AppSettings["FilesPhysicalPath40"] + "Reports/" + reportFileName + @".csv";

            // Code page 1200 is UTF-16 little-endian. FileMode.Create replaces any existing file
            // at this path.
            var sw = new StreamWriter(File.Open(filePhysicalPath, FileMode.Create), System.Text.Encoding.GetEncoding(1200));
            
            // ciBR is used only for Price, which makes the decimal separator a point whatever the
            // server culture is. The dates below still use the current culture for month
            // abbreviations.
            var ciBR = System.Globalization.CultureInfo.CreateSpecificCulture("en-GB");

            // The first line starts with the U+FEFF character, followed by three label/value lines
            // that come before the table.
            sw.WriteLine("\uFEFFProduction Line ID\t" + productionLines.ProductionLineIDs);
            sw.WriteLine("Production Date\t" + (productionLines.ProductionDate.HasValue ? productionLines.ProductionDate.Value.ToString("dd MMM yyyy") : ""));
            sw.WriteLine("Delivery Date\t" + (productionLines.DeliveryDate.HasValue ? productionLines.DeliveryDate.Value.ToString("dd MMM yyyy") : ""));

            // This line puts "Invoice Info" in the third column and "Delivery Info" in the sixth,
            // above the column header row.
            sw.WriteLine("\t\tInvoice Info\t\t\tDelivery Info");
            // There are 22 tab-separated column names. Each data line below writes 7 address
            // fields, 5 item fields, the status and 9 cost fields, which also makes 22.
            sw.WriteLine("Order Number\tUsername\tCompany Name\tInvoice Country\tRecipient Name\tCompany Name\tDelivery Country\tItem #\tQuantity\tPrice per piece\tCCY\tPayment Type\tOrder Status\tSelected branding method\tProperties\tAdditional costs\tEstimated transportation cost\tUpdated transporation cost\tAdditional transportation cost\tShipping Fee\tCustoms fee\tTransportation Cost");

            // Each entry becomes one data line. Quantity, price and product fields are read from
            // the same entry as the address fields, so addresses repeat on every line of an order.
            foreach (var order in productionLines.Orders)
            {
                sw.Write(order.OrderIdManual
                         + "\t"
                         + order.InvoiceRecipient
                         + "\t"
                         + order.InvoiceCompanyName
                         + "\t"
                         + order.InvoiceCountryName
                         + "\t"
                         + order.DeliveryRecipient
                         + "\t"
                         + order.DeliveryCompanyName
                         + "\t"
                         + order.DeliveryCountryName
                         + "\t");

                sw.Write(order.ProductIdManual
                         + "\t"
                         + order.Quantity
                         + "\t"
                         + order.Price.Value.ToString(ciBR)
                         + "\t"
                         + order.CurrencyCode
                         + "\t"
                         + order.PaymentType
                         + "\t");

                // The checks run from the latest stage to the earliest, and the first one that
                // passes sets the text. An item that passes several checks gets the latest stage.
                // Reordering these branches would change the labels. If no check passes, the
                // status is "Order received".
                string status;
                if (isOrderItemDelivered(order))
                {
                    status = "Delivered";
                }
                else if (isOrderItemDispatched(order))
                {
                    status = "Dispatched";
                }
                else if (isProductionCompleted(order))
                {
                    status = "Production completed";
                }
                else if (isProductionStarted(order))
                {
                    status = "Production started";
                }
                else if (isOrderItemPaid(order))
                {
                    status = "User paid";
                }
                else if (isOrderItemLogoSampleApproved(order))
                {
                    status = "Logo sample approved";
                }
                else if (isOrderItemLogoSketchApproved(order))
                {
                    status = "Logo sketch approved";
                }
                else if (isMoQReached(order))
                {
                    status = "Min. Production Qty. Reached";
                }
                else if (isOrderItemAccepted(order))
                {
                    status = "Accepted";
                }
                else
                {
                    status = "Order received";
                }

                sw.Write(status + "\t");
                // The cost values are concatenated with their default string conversion, not with
                // ciBR.
                sw.WriteLine(order.BrandingOptions + "\t"
                         + order.ProductProperties + "\t"
                         + order.AdditionalCosts + "\t"
                         + order.TransportationCost + "\t"
                         + order.UpdatedTransportationCost + "\t"
                         + order.AdditionalTransporationCost + "\t"
                         + order.ShippingFee + "\t"
                         + order.OrderItemCustomFee + "\t"
                         + order.TransportationCost);
            }

            sw.Close();

            result.ReportFileURL = ConfigurationManager.AppSettings["FilesURL40"] + "Reports/" + reportFileName + @".csv";
            return result;
        }

        [HttpGet]
        [Route("api/{language_id}/SetWSADispatchedToShipmentInoviceAsPaid")]
        public int SetWSADispatchedToShipmentInoviceAsPaid()
        {
            // Counts the order items that get a new state in this call, and is the return value.
            int nOverallSuccessfullyPais = 0;
            var ordersDL = new DataLayer.Orders();

            string languageCode = "en";
            int pageIndex = 1;

            // This call passes 45 in the slot where the simple report passes customerID and 21 in
            // the eighth slot. As there, only the first page of up to 10000 orders is read.
            var orders = ordersDL.getOrders(
                 languageCode,
                 10000,
                 pageIndex,
                 null,
                 45, //shipmentAndWSA
                 null,
                 null,
                 21, //dispatched
                 null,
                 null,
                 false,
                 false,
                 false,
                 true, //include shipping and wsa
                 null,
                 false,
                 false,
                 null,
                 null,
                 null,
                 null,
                 null,
                 false,
                 null,
                 null,
                 false,
                 null,
                 null,
                 false,
                 false,
                 false,
                 false,
                 null,
                 false,
                 false,
                 false,
                 null,
                 null,
                 null,
                 null,
                 null,
                 null,
                 null,
                 null,
                 null,
                 null,
                 false);

            var shipmentInvoices = new List<Models.InvoiceItemDetails>(); //get all shipment invoices

            var orderIDList = new List<int>();
            foreach(var order in orders)
            {
                // Every returned order must have an OrderID, because .Value is read directly.
                orderIDList.Add(order.OrderID.Value);
            }

            var invoicesController = new InvoicesController();
            // All invoices for these orders are fetched in one call, and only those flagged
            // isShipmentInvoice are kept.
            shipmentInvoices = invoicesController.GetInvoicesByOrderIDs(orderIDList, true).Where(inv => inv.isShipmentInvoice == true).ToList();

            // The state ID is resolved once by its code. nOisPaid.Value is only read when an item
            // qualifies, so a missing code fails only when there is work to do.
            int? nOisPaid = new DataLayer.OrderItemStates().getOrderItemStateIDByStateCode("USER_PAID");

            for (int i = orders.Count - 1; i >= 0; i--)
            {
                foreach (Suborder so in orders[i].Suborders)
                {
                    foreach (OrderItem oi in so.OrderItems)
                    {
                        // An item qualifies only when it is dispatched, not already flagged as
                        // paid by invoice, and found on one of the shipment invoices of its own
                        // order. The per-order invoice list is filtered again for each item.
                        if (isOrderItemDispatched(oi) && !isOrderItemPaidByInvoice(oi)
                                                      && isOrderItemOnInvoice(oi, shipmentInvoices.Where(inv => inv.OrderID == orders[i].OrderID).ToList()))
                        {
                            // The state property is dynamic, so date and StateOptionCode are set
                            // at runtime. The timestamp is local server time formatted as
                            // "yyyy-MM-dd HH:mm:ss".
                            dynamic op = new OrderItemStateProperty();
                            op.date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            op.StateOptionCode = "PAY_BY_INVOICE";

                            // Each qualifying item gets its own enterOrderItemState call with the
                            // resolved state ID. Items are not grouped, and no transaction is
                            // opened here, so earlier items keep their new state if a later call
                            // throws.
                            new DataLayer.OrderItemStates().enterOrderItemState(oi.OrderItemID.Value, nOisPaid.Value, op);

							nOverallSuccessfullyPais++;
                        }
                    }
                }
            }

            return nOverallSuccessfullyPais;
        }
        #endregion


    }
}
