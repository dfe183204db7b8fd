using DataLayer;
using Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Http;
using WebService.Utils;

namespace WebService.Controllers
{
    public partial class InvoicesController : BaseController<Order>
    {
        /// <summary>
        /// Generates the pdf of an order's document (PROFORMA_INVOICE, CREDIT_NOTE, DELIVERY_NOTE, ...) from the order as it is now,
        /// or from the given order (the saved document); for a delivery note only the given items and quantities
        /// </summary>
        [NonAction]
        public byte[] GeneratePDFonFly(int orderID, string invoiceType, int orderItemID, string languageCode, bool forceProformaInvoiceTitle,
            List<OrderItemQuantity> itemQuantities = null, string invoiceNumber = null, Order invoiceOrder = null, DateTime? invoiceCreationDate = null,
            bool onlyISPs = false, bool? changeDeliveryDateText = null, bool forceOrderConfirmationTitle = false)
        {
            // Empty falls back to English, and "da" in any case becomes "dk", the code every
            // lookup below receives.
            if (string.IsNullOrEmpty(languageCode)) languageCode = "en";
            if (languageCode.ToLower() == "da") languageCode = "dk";

            // A given invoiceOrder replaces the lookup, and orderID is then unused.
            Order order = invoiceOrder ?? new Orders().getOrder(orderID, languageCode, false, false, false, false);
            if (order == null)
            {
                return null;
            }

            // Where(include) runs this lazily, just before each item is rendered, so the quantity
            // override reaches GetOrderItemHtml and the subtotal. Items missing from
            // itemQuantities are dropped, and with duplicate entries the first one wins. An
            // orderItemID of 0 keeps every item.
            Func<OrderItem, bool> include = orderItem =>
            {
                if (orderItemID != 0 && orderItem.OrderItemID != orderItemID) return false;
                if (onlyISPs && !orderItem.isInternalStockProduct) return false;
                if (itemQuantities != null)
                {
                    OrderItemQuantity itemQuantity = itemQuantities.FirstOrDefault(x => x.OrderItemID == orderItem.OrderItemID);
                    if (itemQuantity == null) return false;
                    // This writes into the order's own item. That is also the caller's object when
                    // invoiceOrder is given.
                    orderItem.OrderedQuantity = itemQuantity.Quantity;
                }
                return true;
            };

            string titleKey;
            // Credit and delivery notes keep their own titles whatever the force flags say. The
            // order confirmation title beats the proforma title.
            if (invoiceType == "CREDIT_NOTE")
                titleKey = "ET_CreditNote";
            else if (invoiceType == "DELIVERY_NOTE")
                titleKey = "ET_DeliveryNote";
            else if (forceOrderConfirmationTitle)
                titleKey = "ET_OrderConfirmation";
            else if (forceProformaInvoiceTitle || invoiceType == "PROFORMA_INVOICE")
                titleKey = "ET_ProformaInvoice";
            else
                titleKey = "Invoice_Title";

            string invoiceDate = (invoiceCreationDate ?? DateTime.Now).ToString("dd-MM-yyyy");

            if (onlyISPs)
            {
                // only the internal stock products are on the document: its amounts are theirs
                order.OrderCurrentAmount = order.OrderCurrentAmountISPs;
                order.OrderCurrentAmountWithVAT = order.OrderCurrentAmountWithVATISPs;
            }

            // Prices are hidden only on a delivery note. Payment terms are passed as null so that
            // an order paid by invoice picks up its customer's terms.
            return CreateInvoicePdf(order, include, languageCode, invoiceNumber, invoiceDate, MultiLingualResource.GetText(titleKey, languageCode),
                invoiceType != "DELIVERY_NOTE", invoiceType == "CREDIT_NOTE", invoiceType == "DELIVERY_NOTE", null, changeDeliveryDateText ?? false);
        }

        /// <summary>
        /// Generates the pdf of a saved invoice from its invoice data (the order as it was invoiced)
        /// </summary>
        [NonAction]
        public byte[] GenerateInvoicePdfData(dynamic invoiceData, string invoiceNumber, string invoiceDate, bool orderWise, bool? isShipmentInvoice,
            int paymentTermsNumberOfDays, bool changeDeliveryDateText, bool isCommercialInvoice = false, bool isProformaInvoice = false)
        {
            if (invoiceData == null)
            {
                return null;
            }

            // The round trip through JSON turns the dynamic invoice data into a typed Order.
            // Fields the Order type lacks are dropped.
            Order order = JsonConvert.DeserializeObject<Order>(JsonConvert.SerializeObject(invoiceData));

            string languageCode = string.IsNullOrEmpty(order.LanguageCode) ? "en" : order.LanguageCode;
            if (languageCode.ToLower() == "da") languageCode = "dk";

            string titleKey;
            if (isCommercialInvoice)
                titleKey = "ET_CommercialInvoice";
            else if (isProformaInvoice)
                titleKey = "ET_ProformaInvoice";
            else
                titleKey = "Invoice_Title";

            if (!orderWise && !isCommercialInvoice && order.Suborders != null && order.Suborders.Count == 1)
            {
                // the invoice of a suborder: its own amounts, not the order's (a commercial invoice holds the amounts of its quantities; a document of several suborders is the order's)
                order.OrderCurrentAmount = order.Suborders[0].SuborderAmountWithTransportationCost;
                order.OrderCurrentAmountWithVAT = order.Suborders[0].SuborderAmountWithTransportationCostAndVAT;
            }

            // Saved invoice data is already limited to the invoiced items, so every item is
            // included.
            return CreateInvoicePdf(order, orderItem => true, languageCode, invoiceNumber, invoiceDate, MultiLingualResource.GetText(titleKey, languageCode),
                true, false, false, paymentTermsNumberOfDays, changeDeliveryDateText);
        }

        /// <summary>
        /// Generates the pdf of the saved invoice of the given type of an order's suborder (the last one when no suborder is given)
        /// </summary>
        [NonAction]
        public byte[] GenerateInvoicePdf(int? orderID, string invoiceType, int? subOrderID)
        {
            // orderID must have a value, since the cast throws InvalidOperationException on null.
            // No table, or a table with no matching row, both give null.
            DataSet invoices = new Invoices().getInvoicesByOrder((int)orderID, invoiceType);
            if (invoices.Tables.Count == 0)
            {
                return null;
            }

            DataRow invoiceRow = null;
            // Without a suborder, the last row is kept. With a suborder, the last row whose data
            // lists that suborder is kept. IDs are compared as strings because the data is dynamic
            // JSON.
            foreach (DataRow row in invoices.Tables[0].Rows)
            {
                if (subOrderID == null || subOrderID == 0)
                {
                    invoiceRow = row;
                    continue;
                }

                dynamic data = JsonConvert.DeserializeObject(row["InvoiceData"].ToString());
                if (data != null && data.Suborders != null)
                {
                    foreach (dynamic suborder in data.Suborders)
                    {
                        if (Convert.ToString(suborder.SuborderID) == subOrderID.ToString())
                        {
                            invoiceRow = row;
                        }
                    }
                }
            }

            if (invoiceRow == null)
            {
                return null;
            }

            dynamic invoiceData = JsonConvert.DeserializeObject(invoiceRow["InvoiceData"].ToString());
            // DateTime.Parse reads the stored value with the current culture. A missing or null
            // column gives today's date.
            string invoiceDate = invoiceRow.Table.Columns.Contains("InvoiceCreationDate") && invoiceRow["InvoiceCreationDate"] != DBNull.Value ? DateTime.Parse(invoiceRow["InvoiceCreationDate"].ToString()).ToString("dd-MM-yyyy") : DateTime.Now.ToString("dd-MM-yyyy");
            // The cast requires the column to hold a boolean. Any other type throws
            // InvalidCastException.
            bool? isShipmentInvoice = invoiceRow.Table.Columns.Contains("isShipmentInvoice") && invoiceRow["isShipmentInvoice"] != DBNull.Value ? (bool?)invoiceRow["isShipmentInvoice"] : null;
            int paymentTermsNumberOfDays = invoiceRow.Table.Columns.Contains("PaymentTermsNumberOfDays") && invoiceRow["PaymentTermsNumberOfDays"] != DBNull.Value ? int.Parse(invoiceRow["PaymentTermsNumberOfDays"].ToString()) : 0;
            bool changeDeliveryDateText = invoiceRow.Table.Columns.Contains("ChangeDeliveryDateText") && invoiceRow["ChangeDeliveryDateText"] != DBNull.Value && bool.Parse(invoiceRow["ChangeDeliveryDateText"].ToString());

            // an invoice saved without a suborder is the order's (InvoicesReport: i.SubOrderID AS OrderWise), whichever suborder it was looked up by
            return GenerateInvoicePdfData(invoiceData, Convert.ToString(invoiceRow["InvoiceNumber"]), invoiceDate, invoiceRow["SubOrderID"] == DBNull.Value, isShipmentInvoice, paymentTermsNumberOfDays, changeDeliveryDateText,
                invoiceType == "PARTIAL_PROFORMA", invoiceType == "PROFORMA_INVOICE");
        }

        private byte[] CreateInvoicePdf(Order order, Func<OrderItem, bool> include, string languageCode, string invoiceNumber, string invoiceDate, string title,
            bool showPrices, bool isCreditNote, bool isDeliveryNote, int? paymentTermsNumberOfDays, bool changeDeliveryDateText)
        {
            string bodyContent = string.Empty;
            // The template is downloaded on every call. Errors from WebClient are not caught and
            // reach the caller.
            string templateUrl = baseUrl + InvoiceTemplatePath + "/invoicePdfTemplate.html";
            using (WebClient wc = new WebClient())
            {
                using (Stream strm = wc.OpenRead(templateUrl))
                {
                    using (StreamReader sr = new StreamReader(strm))
                    {
                        bodyContent = sr.ReadToEnd();
                    }
                }
            }

            /*Labels*/
            bodyContent = bodyContent.Replace("{InvoiceTitle}", title);
            bodyContent = bodyContent.Replace("{PoweredBy}", MultiLingualResource.GetText("ET_PoweredBy", languageCode));
            bodyContent = bodyContent.Replace("{CustomerDetailsLabel}", MultiLingualResource.GetText("ET_CustomerDetails", languageCode));
            bodyContent = bodyContent.Replace("{VATNumberLabel}", MultiLingualResource.GetText("ET_VATNumber", languageCode));
            bodyContent = bodyContent.Replace("{CustomerIDLabel}", MultiLingualResource.GetText("ET_CustomerID", languageCode));
            bodyContent = bodyContent.Replace("{UsernameLabel}", MultiLingualResource.GetText("ET_Username", languageCode));
            bodyContent = bodyContent.Replace("{EmailLabel}", MultiLingualResource.GetText("ET_Email", languageCode));
            // The invoice email line is always hidden on these documents.
            bodyContent = bodyContent.Replace("{emailforinvoicesflag}", "none");
            bodyContent = bodyContent.Replace("{WebShopDetailsLabel}", MultiLingualResource.GetText("ET_WebshopDetails", languageCode));
            bodyContent = bodyContent.Replace("{PhoneLabel}", MultiLingualResource.GetText("ET_Phone", languageCode));
            bodyContent = bodyContent.Replace("{DeliveryAddressLabel}", MultiLingualResource.GetText("ET_DeliveryAddress", languageCode));
            bodyContent = bodyContent.Replace("{MobileLabel}", MultiLingualResource.GetText("ET_Mobile", languageCode));
            bodyContent = bodyContent.Replace("{OrderNumberLabel}", MultiLingualResource.GetText("ET_OrderNumber", languageCode));
            bodyContent = bodyContent.Replace("{OrderDateLabel}", MultiLingualResource.GetText("ET_OrderDate", languageCode));
            bodyContent = bodyContent.Replace("{InvoiceNumberLabel}", MultiLingualResource.GetText("ET_InvoiceNumber", languageCode));
            bodyContent = bodyContent.Replace("{InvoiceDateLabel}", MultiLingualResource.GetText("ET_InvoiceDate", languageCode));
            bodyContent = bodyContent.Replace("{SubOrderNumberLabel}", MultiLingualResource.GetText("ET_SuborderNumber", languageCode));
            bodyContent = bodyContent.Replace("{DeliveryDateLabel}", MultiLingualResource.GetText(changeDeliveryDateText ? "ET_DeliveryDate2" : "ET_DeliveryDate", languageCode));
            bodyContent = bodyContent.Replace("{ComputerGeneratedInvoiceLabel}", MultiLingualResource.GetText("ET_ComputerGenerated", languageCode));
            bodyContent = bodyContent.Replace("{ProductLabel}", MultiLingualResource.GetText("ET_Product", languageCode));
            bodyContent = bodyContent.Replace("{DescriptionLabel}", MultiLingualResource.GetText("ET_Description", languageCode));
            bodyContent = bodyContent.Replace("{QuantityLabel}", MultiLingualResource.GetText("ET_Quantity", languageCode));
            bodyContent = bodyContent.Replace("{UnitPriceLabel}", showPrices ? MultiLingualResource.GetText("ET_UnitPrice", languageCode) : "");
            bodyContent = bodyContent.Replace("{TotalPriceLabel}", showPrices ? MultiLingualResource.GetText("ET_TotalPrice", languageCode) : "");
            bodyContent = bodyContent.Replace("{SubtotalLabel}", showPrices ? MultiLingualResource.GetText("ET_Subtotal", languageCode) : "");
            bodyContent = bodyContent.Replace("{VATLabel}", MultiLingualResource.GetText("ET_VAT2", languageCode));
            bodyContent = bodyContent.Replace("{TotalLabel}", MultiLingualResource.GetText("ET_Total", languageCode));

            /*Logo Image*/
            string base64 = string.Empty;
            // A missing logo file or setting leaves the placeholder empty rather than failing the
            // document.
            try
            {
                base64 = ImageToBase64(ConfigurationManager.AppSettings["FilesPhysicalPath40"] + "EvraFenLogo.png");
            }
            catch
            {
            }
            string customerLogoBase64 = string.Empty;
            try
            {
                // A null CustomerLogoURL points at the folder itself. The read then fails and the
                // customer logo stays empty.
                customerLogoBase64 = ImageToBase64(ConfigurationManager.AppSettings["FilesPhysicalPath40"] + "/CustomerImages/" + order.CustomerLogoURL);
            }
            catch
            {
            }

            /*Order details*/
            bodyContent = bodyContent.Replace("{creditnoteflag}", isCreditNote ? "block" : "none");
            bodyContent = bodyContent.Replace("{logo}", base64);
            bodyContent = bodyContent.Replace("{CustomerLogo}", customerLogoBase64);
            // Values typed by users are HTML-encoded because they land in markup that is rendered
            // to PDF.
            bodyContent = bodyContent.Replace("{InvoiceNumber}", HttpUtility.HtmlEncode(Convert.ToString(invoiceNumber)));
            bodyContent = bodyContent.Replace("{InvoiceDate}", invoiceDate);
            bodyContent = bodyContent.Replace("{CurrencyCode}", showPrices ? Convert.ToString(order.CurrencyCode) : "");
            bodyContent = bodyContent.Replace("{(CurrencyCode)}", showPrices ? Convert.ToString("(" + order.CurrencyCode + ")") : "");
            bodyContent = bodyContent.Replace("{InvoiceRecipient}", HttpUtility.HtmlEncode(Convert.ToString(order.InvoiceRecipient)));
            bodyContent = bodyContent.Replace("{InvoiceAddress}", HttpUtility.HtmlEncode(Convert.ToString(order.InvoiceAddress)));
            bodyContent = bodyContent.Replace("{InvoiceCity}", HttpUtility.HtmlEncode(Convert.ToString(order.InvoiceCity)));
            bodyContent = bodyContent.Replace("{InvoicePostalCode}", HttpUtility.HtmlEncode(Convert.ToString(order.InvoicePostalCode)));
            bodyContent = bodyContent.Replace("{InvoiceCountryName}", HttpUtility.HtmlEncode(Convert.ToString(order.InvoiceCountryName)));
            if (!string.IsNullOrEmpty(order.EANNumber))
            {
                bodyContent = bodyContent.Replace("{EANNumberLabel}", MultiLingualResource.GetText("ET_EANNumber", languageCode));
                bodyContent = bodyContent.Replace("{EANNumber}", Convert.ToString(order.EANNumber));
            }
            else
            {
                // {hideColon} is only replaced here, when there is no EAN number.
                bodyContent = bodyContent.Replace("{hideColon}", "none");
                bodyContent = bodyContent.Replace("{EANNumberLabel}", " ");
                bodyContent = bodyContent.Replace("{EANNumber}", " ");
            }
            bodyContent = bodyContent.Replace("{VAT}", Convert.ToString(order.VAT));
            bodyContent = bodyContent.Replace("{UserID}", Convert.ToString(order.UserID));
            bodyContent = bodyContent.Replace("{UserName}", HttpUtility.HtmlEncode(Convert.ToString(order.UserName)));
            bodyContent = bodyContent.Replace("{Email}", HttpUtility.HtmlEncode(Convert.ToString(order.Email)));
            if (string.IsNullOrWhiteSpace(Convert.ToString(order.CustomerCompanyName)))
            {
                // This removal matches only the exact template text "{CustomerCompanyName} <br
                // />". If the template spacing changes, the placeholder stays in the output.
                bodyContent = bodyContent.Replace("{CustomerCompanyName} <br />", "");
            }
            else
            {
                bodyContent = bodyContent.Replace("{CustomerCompanyName}", HttpUtility.HtmlEncode(Convert.ToString(order.CustomerCompanyName)));
            }
            bodyContent = bodyContent.Replace("{CustomerAddress}", HttpUtility.HtmlEncode(Convert.ToString(order.CustomerAddress)));
            bodyContent = bodyContent.Replace("{CustomerCity}", HttpUtility.HtmlEncode(Convert.ToString(order.CustomerCity)));
            bodyContent = bodyContent.Replace("{CustomerPostalCode}", HttpUtility.HtmlEncode(Convert.ToString(order.CustomerPostalCode)));
            bodyContent = bodyContent.Replace("{CustomerCountryName}", HttpUtility.HtmlEncode(Convert.ToString(order.CustomerCountry)));
            bodyContent = bodyContent.Replace("{CustomerContactNumber}", HttpUtility.HtmlEncode(Convert.ToString(order.CustomerContactNumber)));
            // A missing contact email prints "-" instead of an empty field.
            bodyContent = bodyContent.Replace("{CustomerContactEmail}", order.CustomerContactEmail != null ? HttpUtility.HtmlEncode(Convert.ToString(order.CustomerContactEmail)) : "-");
            bodyContent = bodyContent.Replace("{DeliveryRecipient}", HttpUtility.HtmlEncode(Convert.ToString(order.DeliveryRecipient)));
            bodyContent = bodyContent.Replace("{DeliveryAddress}", HttpUtility.HtmlEncode(Convert.ToString(order.DeliveryAddress)));
            bodyContent = bodyContent.Replace("{DeliveryCity}", HttpUtility.HtmlEncode(Convert.ToString(order.DeliveryCity)));
            bodyContent = bodyContent.Replace("{DeliveryPostalCode}", HttpUtility.HtmlEncode(Convert.ToString(order.DeliveryPostalCode)));
            bodyContent = bodyContent.Replace("{DeliveryCountryName}", HttpUtility.HtmlEncode(Convert.ToString(order.DeliveryCountryName)));
            bodyContent = bodyContent.Replace("{PhoneNumber}", HttpUtility.HtmlEncode(Convert.ToString(order.PhoneNumber)));
            // A manual order ID, when set, is shown instead of the numeric one.
            bodyContent = bodyContent.Replace("{OrderID}", HttpUtility.HtmlEncode(Convert.ToString(order.OrderIdManual ?? Convert.ToString(order.OrderID))));
            bodyContent = bodyContent.Replace("{OrderCreationDate}", order.OrderCreationDate.HasValue ? order.OrderCreationDate.Value.ToString("dd-MM-yyyy") : "");

            /*Order items, by suborder when the order has them*/
            string orderDetails = "";
            // Nullable arithmetic: one item with a null price or quantity turns subTotal null for
            // good, and the totals below then show 0 unless OrderCurrentAmount is set. Example: 3
            // × 10.00 plus 1 × 5.00 gives 35.00.
            decimal? subTotal = 0;
            if (order.Suborders != null && order.Suborders.Count > 0)
            {
                foreach (Suborder suborder in order.Suborders)
                {
                    if (suborder.OrderItems == null) continue;
                    foreach (OrderItem orderItem in suborder.OrderItems.Where(include))
                    {
                        orderDetails += GetOrderItemHtml(order.CustomerID ?? 0, orderItem, orderItem.isSampleOrderItem ?? false, languageCode, suborder.SuborderNumber, order.CurrencyCode,
                            false, suborder.SuborderTransportationHandlingCost, suborder.isSuborderTransportationHandlingCostBelowMininum, showPrices, false, isCreditNote, isDeliveryNote);
                        subTotal += orderItem.ProductPrice * (decimal?)orderItem.OrderedQuantity;
                    }
                }
            }
            else if (order.OrderItems != null)
            {
                foreach (OrderItem orderItem in order.OrderItems.Where(include))
                {
                    orderDetails += GetOrderItemHtml(order.CustomerID ?? 0, orderItem, orderItem.isSampleOrderItem ?? false, languageCode, null, order.CurrencyCode,
                        false, null, false, showPrices, false, isCreditNote, isDeliveryNote);
                    subTotal += orderItem.ProductPrice * (decimal?)orderItem.OrderedQuantity;
                }
            }
            // {CurrencyCode} in the body was already replaced above, so the item rows inserted
            // here need their own pass.
            bodyContent = bodyContent.Replace("{OrderDetails}", orderDetails.Replace("{CurrencyCode}", showPrices ? Convert.ToString(order.CurrencyCode) : ""));

            /*Payment and totals*/
            bodyContent = bodyContent.Replace("{PaymentTypeName}", HttpUtility.HtmlEncode(Convert.ToString(order.PaymentTypeName)));
            // Only a null term count triggers this lookup. GenerateInvoicePdfData always passes an
            // int, so documents made from saved invoice data never reach it.
            if (paymentTermsNumberOfDays == null && Convert.ToString(order.PaymentTypeID) == "3")
            {
                // an order paid by invoice is paid on its shop's terms, also on a document made from the order as it is now (InvoicesController.2.cs GeneratePDF)
                paymentTermsNumberOfDays = new Customers().getCustomer(order.CustomerID, "en")?.PaymentTermsNumberOfDays;
            }
            string paymentTerms = MultiLingualResource.GetText("Payment_Terms_Value", languageCode);
            // Zero or negative days fall back to the generic terms text. Payment type "4" gets no
            // terms text at all.
            if (paymentTermsNumberOfDays != null && paymentTermsNumberOfDays > 0)
            {
                paymentTerms = MultiLingualResource.GetText("Payment_Terms_Invoice_Value", languageCode).Replace("{NumberOfDays}", paymentTermsNumberOfDays.ToString());
            }
            else if (Convert.ToString(order.PaymentTypeID) == "4")
            {
                paymentTerms = "";
            }
            bodyContent = bodyContent.Replace("{paymentTerms}", paymentTerms);

            // Without prices, every total placeholder is blanked and the VAT and total blocks are
            // hidden.
            if (!showPrices)
            {
                bodyContent = bodyContent.Replace("{vatflag}", "none");
                bodyContent = bodyContent.Replace("{totalflag}", "none");
                bodyContent = bodyContent.Replace("{SubTotalAmount}", "");
                bodyContent = bodyContent.Replace("{VATPercentage}", "");
                bodyContent = bodyContent.Replace("{VatPercentageAmount}", "");
                bodyContent = bodyContent.Replace("{OrderAmount}", "");
            }
            else
            {
                // A stored amount wins over the sum of the items. The VAT is always computed from
                // this amount, but the total prefers the stored amount with VAT. Example: 200.00
                // at 25 gives VAT 50.00 and a total of 250.00 when none is stored.
                decimal? amount = order.OrderCurrentAmount ?? subTotal;
                bodyContent = bodyContent.Replace("{SubTotalAmount}", FormatUtils.strRoundPriceTo2Digit(amount ?? 0));
                // A null or zero VAT rate hides the VAT line, and the total equals the subtotal.
                if (order.VATPercentage == null || order.VATPercentage == 0)
                {
                    bodyContent = bodyContent.Replace("{vatflag}", "none");
                    bodyContent = bodyContent.Replace("{OrderAmount}", FormatUtils.strRoundPriceTo2Digit(amount ?? 0));
                }
                else
                {
                    decimal vatPercentage = Convert.ToDecimal(order.VATPercentage);
                    decimal vatAmount = ((amount ?? 0) * vatPercentage) / 100;
                    bodyContent = bodyContent.Replace("{VATPercentage}", Convert.ToString(order.VATPercentage));
                    bodyContent = bodyContent.Replace("{VatPercentageAmount}", FormatUtils.strRoundPriceTo2Digit(vatAmount));
                    bodyContent = bodyContent.Replace("{OrderAmount}", FormatUtils.strRoundPriceTo2Digit(order.OrderCurrentAmountWithVAT ?? ((amount ?? 0) + vatAmount)));
                }
            }

            byte[] bytPDF = null;
            try
            {
                EvoPdf.HtmlToPdfConverter htmlToPdfConverter = new EvoPdf.HtmlToPdfConverter();
                htmlToPdfConverter.LicenseKey = LicenseKey;
                // The page event and the header and footer must be set before ConvertHtml, which
                // applies them while rendering.
                htmlToPdfConverter.BeforeRenderPdfPageEvent += new EvoPdf.BeforeRenderPdfPageDelegate(htmlToPdfConverter_BeforeRenderPdfPageEvent);
                htmlToPdfConverter.PdfDocumentOptions.ShowHeader = true;
                DrawHeader(htmlToPdfConverter);
                htmlToPdfConverter.PdfDocumentOptions.ShowFooter = true;
                DrawFooter(htmlToPdfConverter, true, languageCode, order);

                bytPDF = htmlToPdfConverter.ConvertHtml(bodyContent, "");
            }
            catch (Exception exception)
            {
                CommonUtils.Log4NetWriteRequestLog("POST", "Error - PDF Generation Failed. OrderID: " + order.OrderID, title, exception, "EvraFenAPIRequestProcess");
                // The caller gets a plain Exception with the message only. The full exception and
                // the order ID go to the log above.
                throw new Exception(exception.Message);
            }
            return bytPDF;
        }
    }
}
