/*
 * Builds the HTML fragments and PDF files that the invoices controller produces for invoices and
 * terms documents. Row builders fill string templates for a logo's print costs, governmental costs
 * and additional costs, inserting localized labels and two-digit prices, and they blank prices
 * when showPrices is false. The HTML templates are downloaded over HTTP from baseUrl plus
 * InvoiceTemplatePath and filled by a series of string Replace calls. They are then passed to the
 * EvoPdf HtmlToPdfConverter, which uses the shared LicenseKey. CreatePdf stores invoice PDFs on
 * disk and returns the file name, while GenerateTermsAndConditionsPDF returns the PDF bytes. The
 * header, footer and per-page event methods configure a converter before ConvertHtml runs.
 */
using Models;
using System;
using System.Configuration;
using System.Configuration.Provider;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Http;
using System.Web.Http.Cors;
using WebService.Utils;

namespace WebService.Controllers
{    
    public partial class InvoicesController : BaseController<Models.Order>
    {
        /// <summary>
        /// Renders one logo's cost block for an order item by filling the ORD_LogoSection template.
        /// Each cost row either gets a formatted amount or has its flag placeholder set to none.
        /// </summary>
        private string GetOrditemLogoHtml(OrderLogo logo, int? ordQuantity, string languageCode, bool showPrices, int CustomerID)
        {
            // The three customer IDs come from appSettings. Each key must exist and hold an
            // integer, otherwise ToString or Convert.ToInt32 throws before any template work
            // starts.
            int upsCustomerID = 0;
            upsCustomerID = Convert.ToInt32(ConfigurationManager.AppSettings["UPSCustomerID"].ToString());

            int gnCustomerID = Convert.ToInt32(ConfigurationManager.AppSettings["GNCustomerID"].ToString());

            int boCustomerID = Convert.ToInt32(ConfigurationManager.AppSettings["BOCustomerID"].ToString());

            string templatePath = baseUrl + InvoiceTemplatePath + "/ORD_LogoSection.html";
            string logoPart = "";
            // The template is fetched over HTTP on every call, so a missing or unreachable
            // template throws a WebException out of this method.
            using (var client = new WebClient())
            {
                using (Stream streamLines = client.OpenRead(templatePath))
                {
                    using (StreamReader readerLines = new StreamReader(streamLines))
                    {
                        logoPart = readerLines.ReadToEnd();
                    }
                }
            }
            // Labels are resolved per language through MultiLingualResource, and every occurrence
            // of each placeholder in the template is replaced.
            logoPart = logoPart.Replace("{ScreenChargesLabel}", 
                MultiLingualResource.GetText("ET_ScreenCharges", languageCode));
            logoPart = logoPart.Replace("{SetupCostLabel}", 
                MultiLingualResource.GetText("ET_SetupCost2", languageCode));
            logoPart = logoPart.Replace("{ToolCostLabel}", 
                MultiLingualResource.GetText("ET_ToolCost2", languageCode));
            logoPart = logoPart.Replace("{HandlingCostLabel}",
                MultiLingualResource.GetText("ET_PrintHandlingCost2", languageCode));


            // These are nullable so a null ordQuantity carries through: a rounded price times a
            // null quantity yields a null printPrice.
            decimal? intermediatePrintPrice = 0;
            decimal? printPrice = 0;
            


            // A null ProductPrintPrice compares false here, so both null and negative prices take
            // the else branch and hide the print row. A price of zero still shows the row.
            if (logo.ProductPrintPrice >= 0)
            {
                // The description reads "position - print description (max area)". The position
                // prefix and the bracketed area are dropped when they are empty. For example,
                // Front, Screen print and 10x10 cm give "Front - Screen print (10x10 cm)", which
                // is then HTML-encoded.
                logoPart = logoPart.Replace("{PrintDescription}",
                  HttpUtility.HtmlEncode(Convert.ToString((!string.IsNullOrEmpty(logo.LogoPositionDescription) ? (logo.LogoPositionDescription + " - ") : "")
                  + logo.PrintPriceDescription + (!string.IsNullOrEmpty(logo.LogoMaxAreaDescription) ? " (" + logo.LogoMaxAreaDescription + ")" : ""))));

                if (showPrices)
                {
                    logoPart = logoPart.Replace("{ProductPrintPrice}", FormatUtils.strRoundPriceTo2Digit(logo.ProductPrintPrice));

                    // The unit price is rounded before the multiplication, so the line total is
                    // the rounded unit price times the quantity. For example, a unit price that
                    // rounds to 1.23 with quantity 100 gives 123.00, not a rounding of the raw
                    // product.
                    intermediatePrintPrice = FormatUtils.RoundPriceTo2Digit(logo.ProductPrintPrice);
                    printPrice = (intermediatePrintPrice * ordQuantity);

                    logoPart = logoPart.Replace("{PrintPriceAmount}", (logo.ProductPrintPrice != null ? FormatUtils.strRoundPriceTo2Digit(printPrice) : "0.00"));
                }
                else
                {
                    // With prices hidden, the amount cells are emptied, but the row and its
                    // description stay visible.
                    logoPart = logoPart.Replace("{ProductPrintPrice}", "");
                    logoPart = logoPart.Replace("{PrintPriceAmount}", "");
                }
            }
            else
            {
                //when Logo's PrintPrice is not avialble then don't need to show this logo, so remove
                logoPart = logoPart.Replace("{printflag}", "none");
            }
            // The screen, setup and tool rows follow one rule. A row gets an amount only when its
            // cost is above zero and prices are shown. Otherwise its flag placeholder receives
            // none and its amount placeholder is not filled on this path.
            if (logo.ScreenChargesCost > 0 && showPrices)
            {
                logoPart = logoPart.Replace("{ScreenChargesCost}", FormatUtils.strRoundPriceTo2Digit(logo.ScreenChargesCost));
            }
            else
            {
                logoPart = logoPart.Replace("{screenflag}", "none");
            }

            if (logo.SetupCost > 0 && showPrices)
            {
                logoPart = logoPart.Replace("{SetupCost}", FormatUtils.strRoundPriceTo2Digit(logo.SetupCost));
            }
            else
            {
                logoPart = logoPart.Replace("{setupflag}", "none");
            }

            if (logo.ToolCost > 0 && showPrices)
            {
                logoPart = logoPart.Replace("{ToolCost}", FormatUtils.strRoundPriceTo2Digit(logo.ToolCost));
            }
            else
            {
                logoPart = logoPart.Replace("{toolflag}", "none");
            }
            // This condition is true when CustomerID equals the configured UPS, GN or BO ID. For
            // any of those three customers the handling row is hidden regardless of the cost or
            // showPrices.
            if (!(upsCustomerID != CustomerID && CustomerID != gnCustomerID) || (CustomerID == boCustomerID))
                logoPart = logoPart.Replace("{handlingflag}", "none");
            else
            {
                // The test checks HandlingCost, but the value written is TotalHandlingCost. So the
                // row appears when the per-logo handling cost is positive, and it shows the total
                // figure.
                if (logo.HandlingCost > 0 && showPrices)
                {
                    logoPart = logoPart.Replace("{HandlingCost}", FormatUtils.strRoundPriceTo2Digit(logo.TotalHandlingCost));
                }
                else
                {
                    logoPart = logoPart.Replace("{handlingflag}", "none");
                }
            }
            return logoPart;
        }

        /// <summary>
        /// Renders one governmental cost row from an inline six-cell HTML template holding the
        /// name, unit price and order total. There is no showPrices parameter here, so both prices
        /// are always written.
        /// </summary>
        private string GetGovtCost(OrderItem_ProductGovernmentalCost govtCost)
        {
            string templatePath = @"<div style='display: table; width: 100%;'><div style='padding:10px; width:24%; display:table-cell; text-align:center;'></div><div style='padding:10px; width:20%; display:table-cell; text-align:center;'><div style='clear:both; '>{costName}</div></div><div style='padding:10px; width:20%; display:table-cell; text-align:center;'><div style='clear:both; '></div></div><div style='padding:10px; width:12%; display:table-cell; text-align:center;'><div style='clear:both;'></div></div><div style='padding:10px; width:12%; display:table-cell; text-align:center;'><div style='clear:both;'>{govtCost}</div></div><div style='padding:10px; width:12%; display:table-cell; text-align:right;'><div style='clear:both;'>{totalgovtCost}</div></div></div>";

            // The name is HTML-encoded, and both prices are formatted by FormatUtils as two-digit
            // strings.
            templatePath = templatePath.Replace("{costName}", HttpUtility.HtmlEncode(govtCost.Name));
            templatePath = templatePath.Replace("{govtCost}", FormatUtils.strRoundPriceTo2Digit(govtCost.Price));
            templatePath = templatePath.Replace("{totalgovtCost}", FormatUtils.strRoundPriceTo2Digit(govtCost.CurrentOrdPrice));
            return templatePath;
        }

        /// <summary>
        /// Renders one additional cost row from an inline template: the name, an optional option
        /// name in brackets, the unit price and the order total. Prices are blanked when showPrices
        /// is false.
        /// </summary>
        private string GetAddCost(OrderItem_ProductAdditionalCost addCost, bool showPrices)
        {
            string templatePath = @"<div style='display: table; width: 100%;'><div style='padding:10px; width:24%; display:table-cell; text-align:center;'></div><div style='padding:10px; width:20%; display:table-cell; text-align:center;'><div style='clear:both; '>{costName} {costoptionName}</div></div><div style='padding:10px; width:20%; display:table-cell; text-align:center;'><div style='clear:both; '></div></div><div style='padding:10px; width:12%; display:table-cell; text-align:center;'><div style='clear:both;'></div></div><div style='padding:10px; width:12%; display:table-cell; text-align:center;'><div style='clear:both;'>{addUnitCost}</div></div><div style='padding:10px; width:12%; display:table-cell; text-align:right;'><div style='clear:both;'>{totaladitionalCost}</div></div></div>";

            templatePath = templatePath.Replace("{costName}", HttpUtility.HtmlEncode(addCost.Name));
            if (showPrices)
            {
                templatePath = templatePath.Replace("{totaladitionalCost}", FormatUtils.strRoundPriceTo2Digit(addCost.CurrentOrdPrice));
            }
            else
            {
                templatePath = templatePath.Replace("{totaladitionalCost}", "");
            }
            if (addCost.ProductAdditionalCostOptions != null)
            {
                // Replace uses up the placeholders on the first pass, so only the first option's
                // name and price reach the output. Later iterations find nothing left to replace.
                foreach (OrderItem_ProductAdditionalCostOption addcostOption in addCost.ProductAdditionalCostOptions)
                {
                    if (showPrices)
                    {
                        templatePath = templatePath.Replace("{addUnitCost}", FormatUtils.strRoundPriceTo2Digit(addcostOption.Price));
                    }
                    else
                    {
                        templatePath = templatePath.Replace("{addUnitCost}", "");
                    }
                    // The option name is wrapped in brackets after the cost name. For example,
                    // Packaging with option Gift box gives "Packaging (Gift box)".
                    templatePath = templatePath.Replace("{costoptionName}", "(" + HttpUtility.HtmlEncode(Convert.ToString(addcostOption.Name)) + ")");
                }
            }
            else
            {
                templatePath = templatePath.Replace("{addUnitCost}", "");
                templatePath = templatePath.Replace("{costoptionName}", "");
            }
            // These calls clear placeholders left when the option list is non-null but empty,
            // because the loop then never runs. After an earlier fill they do nothing.
            templatePath = templatePath.Replace("{addUnitCost}", "");
            templatePath = templatePath.Replace("{costoptionName}", "");
            return templatePath;
        }

        /// <summary>
        /// Loads an image file, re-encodes it in its own raw format into memory and returns the
        /// Base64 text, for embedding in generated HTML.
        /// </summary>
        public static string ImageToBase64(string strPath)
        {
            string base64String = string.Empty;
            try
            {

                string strPathcover = strPath;

                // The image and the memory stream are disposed by the using blocks even though the
                // return happens inside them.
                using (System.Drawing.Image image = System.Drawing.Image.FromFile(strPathcover))
                {
                    using (MemoryStream m = new MemoryStream())
                    {
                        image.Save(m, image.RawFormat);
                        byte[] imageBytes = m.ToArray();

                        // Convert byte[] to Base64 String
                        base64String = Convert.ToBase64String(imageBytes);
                        return base64String;
                    }
                }

            }
            catch
            {
                // Any failure, such as a missing file or an unreadable image, is replaced by a
                // generic exception. The original cause and the path are not carried along.
                throw new Exception("Converting  ImageToBase64 Error for PDF Generation.");
            }
        }

        /// <summary>
        /// Converts finished invoice HTML to PDF and writes it under the Invoices folder of
        /// FilesPhysicalPath40. It returns only the generated file name, not the full path.
        /// </summary>
        private string CreatePdf(string strHTML, int OrderId)
        {
            string returnFile = string.Empty;
            Byte[] bytPDF = null;
            try
            {
                EvoPdf.HtmlToPdfConverter htmlToPdfConverter = new EvoPdf.HtmlToPdfConverter();
                htmlToPdfConverter.LicenseKey = LicenseKey;
                bytPDF = htmlToPdfConverter.ConvertHtml(strHTML, "");
                // Paths are joined by plain concatenation, so the configured FilesPhysicalPath40
                // value must end with a separator for Invoices to become a subfolder.
                string physicalPath = ConfigurationManager.AppSettings["FilesPhysicalPath40"];

                string fileNameExtension = "-" + OrderId + ".pdf";
                // A new GUID prefix makes each call's name unique, and the order ID is the suffix.
                // For order 42 the name has the form "<guid>-42.pdf".
                string fileName = System.Guid.NewGuid() + fileNameExtension;
                //saving pdf file on orderpdfpath
                string directoryName = "Invoices";

                string pdffilepath = physicalPath + directoryName + "/" + fileName;

                // The folder is created on first use. Both branches then write the same bytes to
                // the freshly named file.
                if (!Directory.Exists(ConfigurationManager.AppSettings["FilesPhysicalPath40"] + directoryName))
                {
                    Directory.CreateDirectory(ConfigurationManager.AppSettings["FilesPhysicalPath40"] + directoryName);
                    System.IO.File.WriteAllBytes(pdffilepath, bytPDF);
                }
                else
                {
                    System.IO.File.WriteAllBytes(pdffilepath, bytPDF);
                }
                // The returned name has no folder, so locating the file means prefixing it with
                // FilesPhysicalPath40 and Invoices.
                returnFile = fileName;
            }
            catch (Exception exception)
            {
                throw exception;
            }
            return returnFile;
        }        


        /// <summary>
        /// To download terms and conditions from Templates, Pdfconvert for given language code and provided domain name of an partner domain
        /// </summary>
        /// <param name="languageCode"></param>
        /// <returns> PDF bytes </returns>
        public byte[] GenerateTermsAndConditionsPDF(string languageCode, string PartnerDomain)
        {
            Byte[] bytPDF = null;

            // The resource lookups use dk rather than da for Danish, so a da request in any letter
            // case is mapped before any text is fetched. Other codes are used as given.
            if (languageCode.ToLower() == "da")
                languageCode = "dk";

            string strHTML = string.Empty;
           
            // The terms text is a template whose {pN} and {pN.M} placeholders are filled one by
            // one from localized resource keys.
            string templateUrl = baseUrl + InvoiceTemplatePath + "/TermsAndConditions.html";
            using (var client = new WebClient())
            {
                using (Stream streamLines = client.OpenRead(templateUrl))
                {
                    using (StreamReader readerLines = new StreamReader(streamLines))
                    {
                        strHTML = readerLines.ReadToEnd();
                    }
                }
            }

            // The partner shop URL is built as http plus PartnerDomain as a subdomain of the
            // configured domain appSetting. It is HTML-encoded before insertion.
            string partnerShopUrl = HttpUtility.HtmlEncode("http://" + PartnerDomain + "." + ConfigurationManager.AppSettings["domain"].ToString());

            strHTML = strHTML.Replace("{Title}", MultiLingualResource.GetText("TC_Title", languageCode));
            // The chained Replace runs over the whole document after Introduction1 is inserted, so
            // a {PartnerShopURL} token inside that localized text is resolved. The TC_13 text is
            // inserted later, which is why its line repeats the same Replace.
            strHTML = strHTML.Replace("{Introduction1}", MultiLingualResource.GetText("TC_Introduction1", languageCode)).Replace("{PartnerShopURL}", partnerShopUrl);
            strHTML = strHTML.Replace("{Introduction2}", MultiLingualResource.GetText("TC_Introduction2", languageCode));

            // Section headings use keys TC_1 to TC_10, and subsections use TC_ plus both digits,
            // so {p2.3} maps to TC_23. Because TC_11 and TC_12 already name subsections 1.1 and
            // 1.2, headings 11 and 12 use TC_11_ and TC_12_.
            strHTML = strHTML.Replace("{p1}", MultiLingualResource.GetText("TC_1", languageCode));            
            strHTML = strHTML.Replace("{p1.1}", MultiLingualResource.GetText("TC_11", languageCode));
            // Any {LNURL} token in the TC_12 text is filled with a fixed platform URL right after
            // that text is inserted.
            strHTML = strHTML.Replace("{p1.2}", MultiLingualResource.GetText("TC_12", languageCode)).Replace("{LNURL}", "http://shop-platform.example");
            strHTML = strHTML.Replace("{p1.3}", MultiLingualResource.GetText("TC_13", languageCode)).Replace("{PartnerShopURL}", partnerShopUrl);

            strHTML = strHTML.Replace("{p2}", MultiLingualResource.GetText("TC_2", languageCode));
            strHTML = strHTML.Replace("{p2.1}", MultiLingualResource.GetText("TC_21", languageCode));
            strHTML = strHTML.Replace("{p2.2}", MultiLingualResource.GetText("TC_22", languageCode));
            strHTML = strHTML.Replace("{p2.3}", MultiLingualResource.GetText("TC_23", languageCode));
            strHTML = strHTML.Replace("{p2.4}", MultiLingualResource.GetText("TC_24", languageCode));
            strHTML = strHTML.Replace("{p2.5}", MultiLingualResource.GetText("TC_25", languageCode));
            strHTML = strHTML.Replace("{p2.6}", MultiLingualResource.GetText("TC_26", languageCode));
            strHTML = strHTML.Replace("{p2.7}", MultiLingualResource.GetText("TC_27", languageCode));
            strHTML = strHTML.Replace("{p2.8}", MultiLingualResource.GetText("TC_28", languageCode));

            strHTML = strHTML.Replace("{p3}", MultiLingualResource.GetText("TC_3", languageCode));
            strHTML = strHTML.Replace("{p3.1}", MultiLingualResource.GetText("TC_31", languageCode));
            strHTML = strHTML.Replace("{p3.2}", MultiLingualResource.GetText("TC_32", languageCode));
            strHTML = strHTML.Replace("{p3.3}", MultiLingualResource.GetText("TC_33", languageCode));
            strHTML = strHTML.Replace("{p3.4}", MultiLingualResource.GetText("TC_34", languageCode));

            strHTML = strHTML.Replace("{p4}", MultiLingualResource.GetText("TC_4", languageCode));
            strHTML = strHTML.Replace("{p4.1}", MultiLingualResource.GetText("TC_41", languageCode));
            strHTML = strHTML.Replace("{p4.2}", MultiLingualResource.GetText("TC_42", languageCode));
            strHTML = strHTML.Replace("{p4.3}", MultiLingualResource.GetText("TC_43", languageCode));

            strHTML = strHTML.Replace("{p5}", MultiLingualResource.GetText("TC_5", languageCode));
            strHTML = strHTML.Replace("{p5.1}", MultiLingualResource.GetText("TC_51", languageCode));

            strHTML = strHTML.Replace("{p6}", MultiLingualResource.GetText("TC_6", languageCode));
            strHTML = strHTML.Replace("{p6.1}", MultiLingualResource.GetText("TC_61", languageCode));
            strHTML = strHTML.Replace("{p6.2}", MultiLingualResource.GetText("TC_62", languageCode));
            strHTML = strHTML.Replace("{p6.3}", MultiLingualResource.GetText("TC_63", languageCode));
            strHTML = strHTML.Replace("{p6.4}", MultiLingualResource.GetText("TC_64", languageCode));
            strHTML = strHTML.Replace("{p6.5}", MultiLingualResource.GetText("TC_65", languageCode));
            strHTML = strHTML.Replace("{p6.6}", MultiLingualResource.GetText("TC_66", languageCode));

            strHTML = strHTML.Replace("{p7}", MultiLingualResource.GetText("TC_7", languageCode));
            strHTML = strHTML.Replace("{p7.1}", MultiLingualResource.GetText("TC_71", languageCode));
            strHTML = strHTML.Replace("{p7.2}", MultiLingualResource.GetText("TC_72", languageCode));
            strHTML = strHTML.Replace("{p7.3}", MultiLingualResource.GetText("TC_73", languageCode));

            strHTML = strHTML.Replace("{p8}", MultiLingualResource.GetText("TC_8", languageCode));
            strHTML = strHTML.Replace("{p8.1}", MultiLingualResource.GetText("TC_81", languageCode));
            strHTML = strHTML.Replace("{p8.2}", MultiLingualResource.GetText("TC_82", languageCode));

            strHTML = strHTML.Replace("{p9}", MultiLingualResource.GetText("TC_9", languageCode));
            strHTML = strHTML.Replace("{p9.1}", MultiLingualResource.GetText("TC_91", languageCode));

            strHTML = strHTML.Replace("{p10}", MultiLingualResource.GetText("TC_10", languageCode));
            strHTML = strHTML.Replace("{p10.1}", MultiLingualResource.GetText("TC_101", languageCode));

            strHTML = strHTML.Replace("{p11}", MultiLingualResource.GetText("TC_11_", languageCode));
            strHTML = strHTML.Replace("{p11.1}", MultiLingualResource.GetText("TC_111", languageCode));
            strHTML = strHTML.Replace("{p11.2}", MultiLingualResource.GetText("TC_112", languageCode));

            strHTML = strHTML.Replace("{p12}", MultiLingualResource.GetText("TC_12_", languageCode));
            strHTML = strHTML.Replace("{p12.1}", MultiLingualResource.GetText("TC_121", languageCode));

            try
            {
                EvoPdf.HtmlToPdfConverter htmlToPdfConverter = new EvoPdf.HtmlToPdfConverter();
                htmlToPdfConverter.LicenseKey = LicenseKey;
                // The page event sets header and footer visibility page by page, in addition to
                // the document-level settings below.
                htmlToPdfConverter.BeforeRenderPdfPageEvent += new EvoPdf.BeforeRenderPdfPageDelegate(htmlToPdfConverter_BeforeRenderPdfPageEvent);
                htmlToPdfConverter.PdfDocumentOptions.ShowHeader = true;
                // DrawHeader sets a header height of 20 and adds an element built from empty HTML,
                // so header space is reserved without visible content.
                DrawHeader(htmlToPdfConverter);

                // Footers are off at document level. This method does not call DrawFooter, so no
                // footer elements are added here.
                htmlToPdfConverter.PdfDocumentOptions.ShowFooter = false;

                bytPDF = htmlToPdfConverter.ConvertHtml(strHTML, "");
            }
            catch (System.Exception exception)
            {
                // Conversion failures are rethrown as a plain Exception carrying only the message,
                // which drops the original exception type and stack trace.
                throw new Exception(exception.Message);
            }
            return bytPDF;
        }

        /// <summary>
        /// Handles per-page visibility. A single-page document gets the footer only. The first page
        /// of several gets neither header nor footer, middle pages get the header only, and the
        /// last page of several gets both.
        /// </summary>
        private void htmlToPdfConverter_BeforeRenderPdfPageEvent(EvoPdf.BeforeRenderPdfPageParams eventParams)
        {
            EvoPdf.PdfPage page = eventParams.Page;
            // check if is the last page
            if (eventParams.PageNumber == eventParams.PageCount)
            {
                // check if is the first page (the last and the first)
                if (eventParams.PageNumber == 1)
                {
                    // show only footer on a single page document
                    page.ShowFooter = true;
                    page.ShowHeader = false;
                }
                else
                {
                    // show header and footer on last page
                    page.ShowHeader = true;
                    page.ShowFooter = true;
                }
            }
            else
            {
                if (eventParams.PageNumber == 1 && eventParams.PageCount > 1)
                {
                    // hide header and footer on first page if more than 1 page
                    page.ShowHeader = false;
                    page.ShowFooter = false;
                }
                else
                {
                    // show only header on all but last and first page
                    page.ShowHeader = true;
                    page.ShowFooter = false;
                }
            }
        }


        /// <summary>
        /// Adds an element built from an empty HTML string to the header options; logoImageUrl is
        /// never assigned any other value here.
        /// </summary>
        private void DrawHeader(EvoPdf.HtmlToPdfConverter htmlToPdfConverter)
        {
            string logoImageUrl = "";
            htmlToPdfConverter.PdfHeaderOptions.HeaderHeight = 20;

            EvoPdf.HtmlToPdfElement InvoiceNoDocHTML = new EvoPdf.HtmlToPdfElement(logoImageUrl, "");
            htmlToPdfConverter.PdfHeaderOptions.AddElement(InvoiceNoDocHTML);
        }

        /// <summary>
        /// To add the footer with the customer's address and bank details
        /// </summary>
        /// <param name="htmlToPdfConverter"></param>
        /// <param name="drawFooterLine"></param>
        private void DrawFooter(EvoPdf.HtmlToPdfConverter htmlToPdfConverter, bool drawFooterLine, string languageCode, Order ret)
        {
            // The footer template comes from the same template location as the other documents.
            // DrawFooter must run before ConvertHtml so that its elements are on the converter
            // when pages render.
            string filename = "invoiceFooter.html";
            
            string strHTML = string.Empty;
            string templateUrl = baseUrl + InvoiceTemplatePath + "/" + filename;
            using (var client = new WebClient())
            {
                using (Stream streamLines = client.OpenRead(templateUrl))
                {
                    using (StreamReader readerLines = new StreamReader(streamLines))
                    {
                        strHTML = readerLines.ReadToEnd();
                    }
                }
            }
            string footerLogo = string.Empty;
            string parentCustomerLogo = string.Empty;

            // The parent customer's logo is read from disk under CustomerImages and embedded as
            // Base64. A missing or unreadable image is swallowed, which leaves the placeholder
            // empty.
            if (ret.ParentCustomerImageName != "" && ret.ParentCustomerImageName != null)
            {
                footerLogo = ConfigurationManager.AppSettings["FilesPhysicalPath40"] + "/CustomerImages/" + ret.ParentCustomerImageName;
                try
                {
                    parentCustomerLogo = ImageToBase64(footerLogo);
                }
                catch
                {
                }
            }
            strHTML = strHTML.Replace("{ParentCustomerLogo}", parentCustomerLogo);

            // A non-empty CustomerBankName selects the customer's own address and bank fields.
            // Otherwise all nine fields come from the parent customer, so the two sets are never
            // mixed.
            if (!string.IsNullOrEmpty(ret.CustomerBankName))
            {
                strHTML = strHTML.Replace("{ParentCustomerAddress}", HttpUtility.HtmlEncode(Convert.ToString(ret.CustomerAddress)));
                strHTML = strHTML.Replace("{ParentCustomerCity}", HttpUtility.HtmlEncode(Convert.ToString(ret.CustomerCity)));
                strHTML = strHTML.Replace("{ParentCustomerVAT}", HttpUtility.HtmlEncode(Convert.ToString(ret.CustomerVAT)));
                strHTML = strHTML.Replace("{ParentCustomerContactNumber}", HttpUtility.HtmlEncode(Convert.ToString(ret.CustomerContactNumber)));
                strHTML = strHTML.Replace("{ParentCustomerContactEmail}", HttpUtility.HtmlEncode(Convert.ToString(ret.CustomerContactEmail)));
                strHTML = strHTML.Replace("{ParentCustomerBankName}", HttpUtility.HtmlEncode(Convert.ToString(ret.CustomerBankName)));
                strHTML = strHTML.Replace("{ParentCustomerAccountNumber}", HttpUtility.HtmlEncode(Convert.ToString(ret.CustomerAccountNumber)));
                strHTML = strHTML.Replace("{ParentCustomerIbanNumber}", HttpUtility.HtmlEncode(Convert.ToString(ret.CustomerIbanNumber)));
                strHTML = strHTML.Replace("{ParentCustomerSwiftNumber}", HttpUtility.HtmlEncode(Convert.ToString(ret.CustomerSwiftNumber)));
            }
            else
            {
                strHTML = strHTML.Replace("{ParentCustomerAddress}", HttpUtility.HtmlEncode(Convert.ToString(ret.ParentCustomerAddress)));
                strHTML = strHTML.Replace("{ParentCustomerCity}", HttpUtility.HtmlEncode(Convert.ToString(ret.ParentCustomerCity)));
                strHTML = strHTML.Replace("{ParentCustomerVAT}", HttpUtility.HtmlEncode(Convert.ToString(ret.ParentCustomerVAT)));
                strHTML = strHTML.Replace("{ParentCustomerContactNumber}", HttpUtility.HtmlEncode(Convert.ToString(ret.ParentCustomerContactNumber)));
                strHTML = strHTML.Replace("{ParentCustomerContactEmail}", HttpUtility.HtmlEncode(Convert.ToString(ret.ParentCustomerContactEmail)));
                strHTML = strHTML.Replace("{ParentCustomerBankName}", HttpUtility.HtmlEncode(Convert.ToString(ret.ParentCustomerBankName)));
                strHTML = strHTML.Replace("{ParentCustomerAccountNumber}", HttpUtility.HtmlEncode(Convert.ToString(ret.ParentCustomerAccountNumber)));
                strHTML = strHTML.Replace("{ParentCustomerIbanNumber}", HttpUtility.HtmlEncode(Convert.ToString(ret.ParentCustomerIbanNumber)));
                strHTML = strHTML.Replace("{ParentCustomerSwiftNumber}", HttpUtility.HtmlEncode(Convert.ToString(ret.ParentCustomerSwiftNumber)));
            }
            // The footer labels come from the ET_ resources in the given language, whichever
            // address set was chosen.
            strHTML = strHTML.Replace("{VATLabel}", MultiLingualResource.GetText("ET_VAT", languageCode));
            strHTML = strHTML.Replace("{PhoneLabel}", MultiLingualResource.GetText("ET_Phone", languageCode));
            strHTML = strHTML.Replace("{EmailLabel}", MultiLingualResource.GetText("ET_Email", languageCode));
            strHTML = strHTML.Replace("{BankNameLabel}", MultiLingualResource.GetText("ET_BankName", languageCode));
            strHTML = strHTML.Replace("{AccountNumberLabel}", MultiLingualResource.GetText("ET_AccountNumber", languageCode));
            strHTML = strHTML.Replace("{IBANNumberLabel}", MultiLingualResource.GetText("ET_IBANNumber", languageCode));
            strHTML = strHTML.Replace("{SwiftNumberLabel}", MultiLingualResource.GetText("ET_SwiftNumber", languageCode));
            
            // The footer area has a height of 100, and FitHeight scales the HTML element to fit
            // inside it.
            htmlToPdfConverter.PdfFooterOptions.FooterHeight = 100;
            EvoPdf.HtmlToPdfElement footerHTML = new EvoPdf.HtmlToPdfElement(strHTML, "");
            footerHTML.FitHeight = true;

            float footerWidth = htmlToPdfConverter.PdfDocumentOptions.PdfPageSize.Width
                - htmlToPdfConverter.PdfDocumentOptions.LeftMargin - htmlToPdfConverter.PdfDocumentOptions.RightMargin;
            
            // The footer HTML is laid out at a 1200-pixel viewer width before being placed in the
            // footer area.
            footerHTML.HtmlViewerWidth = 1200;

            htmlToPdfConverter.PdfFooterOptions.AddElement(footerHTML);

            if (drawFooterLine)
            {
                // The line spans the printable width, which is the page width minus the left and
                // right margins. It is drawn in gray at the top of the footer area, where y is 0.
                footerWidth = htmlToPdfConverter.PdfDocumentOptions.PdfPageSize.Width
                    - htmlToPdfConverter.PdfDocumentOptions.LeftMargin - htmlToPdfConverter.PdfDocumentOptions.RightMargin;
                EvoPdf.LineElement footerLine = new EvoPdf.LineElement(0, 0, footerWidth, 0);
                footerLine.ForeColor = System.Drawing.Color.Gray;

                htmlToPdfConverter.PdfFooterOptions.AddElement(footerLine);
            }
        }
    }
}    
