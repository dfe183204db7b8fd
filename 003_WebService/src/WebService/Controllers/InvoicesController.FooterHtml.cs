/*
 * Builds the invoice PDF footer. It downloads an HTML template, fills its brace-delimited
 * placeholders with seller contact and bank details from the dynamic `ret` record and with
 * localized labels, then adds the result to the converter's footer, with an optional gray rule.
 * Contact values come from the Customer* fields when CustomerBankName is non-empty, and from the
 * ParentCustomer* fields otherwise. The method only changes the converter's footer options and
 * produces no PDF itself.
 */
using DataLayer;
using ExcelDataReader;
using Microsoft.Win32;
using Models;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Web;
using System.Web.Hosting;
using System.Web.Http;
using System.Web.Http.Cors;
using WebService.Utils;

namespace WebService.Controllers
{
    public partial class InvoicesController : BaseController<Order>
    {
        #region Draw Footer Content

        /// <summary>
        /// `ret` is dynamic, so each member it reads is bound at runtime. A member that the runtime
        /// object lacks raises an exception when that line runs, not at compile time.
        /// </summary>
        private void DrawFooterHtml(EvoPdf.HtmlToPdfConverter htmlToPdfConverter, bool drawFooterLine, string languageCode, dynamic ret, bool showBankInfo)
        {
            var TemplateFile = "invoiceFooter.html";
            var html = string.Empty;
            var fileUrl = baseUrl + InvoiceTemplatePath + "/" + TemplateFile;

            // The template is fetched over HTTP on every call. WebClient.OpenRead throws when the
            // request fails, and that exception leaves this method before any footer is added.
            using (WebClient client = new WebClient())
            {
                using (Stream stream = client.OpenRead(fileUrl))
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        // The whole template is read into one string so that the placeholders can
                        // be filled with plain string.Replace calls.
                        html = reader.ReadToEnd();
                    }
                }
            }

            var imagePath = string.Empty;
            var imageBase64 = string.Empty;
            // With no image name, imageBase64 stays empty and the logo placeholder is replaced
            // with an empty string.
            if (ret.ParentCustomerImageName != null && ret.ParentCustomerImageName != "")
            {
                imagePath = System.Configuration.ConfigurationManager.AppSettings["FilesPhysicalPath40"] + "/CustomerImages/" + ret.ParentCustomerImageName;
                try
                {
                    // A failure while reading or encoding the image is caught here. The footer is
                    // still built, only without a logo.
                    imageBase64 = ImageToBase64(imagePath);
                }
                catch
                {
                }
            }
            // string.Replace is ordinal and case-sensitive and replaces every occurrence. A token
            // written with different casing in the template stays as it is.
            html = html.Replace("{ParentCustomerLogo}",imageBase64);

            // A non-empty CustomerBankName selects the Customer* set for every field in this
            // block. For example, when CustomerBankName is "X", the address comes from
            // CustomerAddress even if ParentCustomerAddress is filled.
            if (ret.CustomerBankName != null && ret.CustomerBankName != "")
            {
                html = html.Replace("{ParentCustomerAddress}", Convert.ToString(ret.CustomerAddress));
                html = html.Replace("{ParentCustomerCity}", Convert.ToString(ret.CustomerCity));
                html = html.Replace("{ParentCustomerVAT}", Convert.ToString(ret.CustomerVAT));
                html = html.Replace("{ParentCustomerContactNumber}", Convert.ToString(ret.CustomerContactNumber));
                html = html.Replace("{ParentCustomerContactEmail}", Convert.ToString(ret.CustomerContactEmail));
                if (showBankInfo)
                {
                    html = html.Replace("{ParentCustomerBankName}", Convert.ToString(ret.CustomerBankName));
                    html = html.Replace("{ParentCustomerAccountNumber}", Convert.ToString(ret.CustomerAccountNumber));
                    html = html.Replace("{ParentCustomerIbanNumber}", Convert.ToString(ret.CustomerIbanNumber));
                    html = html.Replace("{ParentCustomerSwiftNumber}", Convert.ToString(ret.CustomerSwiftNumber));
                }
                else
                {
                    // When bank info is not wanted, {bankflag} becomes "none", and the bank value
                    // placeholders are left untouched.
                    html = html.Replace("{bankflag}", "none");
                }
            }
            else
            {
                html = html.Replace("{ParentCustomerAddress}", Convert.ToString(ret.ParentCustomerAddress));
                html = html.Replace("{ParentCustomerCity}", Convert.ToString(ret.ParentCustomerCity));
                html = html.Replace("{ParentCustomerVAT}", Convert.ToString(ret.ParentCustomerVAT));
                html = html.Replace("{ParentCustomerContactNumber}", Convert.ToString(ret.ParentCustomerContactNumber));
                html = html.Replace("{ParentCustomerContactEmail}", Convert.ToString(ret.ParentCustomerContactEmail));
                // In the parent branch, bank values need both showBankInfo and a non-empty
                // ParentCustomerBankName. If either is missing, the code takes the same {bankflag}
                // path as above.
                if (showBankInfo && ret.ParentCustomerBankName != null && ret.ParentCustomerBankName != "")
                {
                    html = html.Replace("{ParentCustomerBankName}", Convert.ToString(ret.ParentCustomerBankName));
                    html = html.Replace("{ParentCustomerAccountNumber}", Convert.ToString(ret.ParentCustomerAccountNumber));
                    html = html.Replace("{ParentCustomerIbanNumber}", Convert.ToString(ret.ParentCustomerIbanNumber));
                    html = html.Replace("{ParentCustomerSwiftNumber}", Convert.ToString(ret.ParentCustomerSwiftNumber));
                }
                else
                {
                    html = html.Replace("{bankflag}", "none");
                }
            }

            // Labels are resolved by resource key and languageCode after the branch, so they apply
            // whichever data set was chosen.
            html = html.Replace("{VATLabel}", MultiLingualResource.GetText("ET_VAT", languageCode));
            html = html.Replace("{PhoneLabel}", MultiLingualResource.GetText("ET_Phone", languageCode));
            html = html.Replace("{EmailLabel}", MultiLingualResource.GetText("ET_Email", languageCode));
            html = html.Replace("{BankNameLabel}", MultiLingualResource.GetText("ET_BankName", languageCode));
            html = html.Replace("{AccountNumberLabel}", MultiLingualResource.GetText("ET_AccountNumber", languageCode));
            html = html.Replace("{IBANNumberLabel}", MultiLingualResource.GetText("ET_IBANNumber", languageCode));
            html = html.Replace("{SwiftNumberLabel}", MultiLingualResource.GetText("ET_SwiftNumber", languageCode));

            htmlToPdfConverter.PdfFooterOptions.FooterHeight = 100;

            EvoPdf.HtmlToPdfElement htmlFooter = new EvoPdf.HtmlToPdfElement(html, "");
            // FitHeight makes the rendered HTML fit the fixed footer height set above.
            htmlFooter.FitHeight = true;
            var htmlToPdfElement = htmlFooter;
            float PDFPageWidth = htmlToPdfConverter.PdfDocumentOptions.PdfPageSize.Width - htmlToPdfConverter.PdfDocumentOptions.LeftMargin - htmlToPdfConverter.PdfDocumentOptions.RightMargin;
            // The HTML is laid out as if in a 1200-wide viewer and then scaled into the footer.
            htmlToPdfElement.HtmlViewerWidth = 1200;
            htmlToPdfConverter.PdfFooterOptions.AddElement(htmlToPdfElement);

            if (drawFooterLine)
            {
                float lineXStart = 0;
                // The rule spans the usable width. For example, a page width of 595 with left and
                // right margins of 30 gives a line from x 0 to 535 at y 0, the top of the footer.
                float lineXEnd = htmlToPdfConverter.PdfDocumentOptions.PdfPageSize.Width - htmlToPdfConverter.PdfDocumentOptions.LeftMargin - htmlToPdfConverter.PdfDocumentOptions.RightMargin;
                EvoPdf.LineElement lineFooter = new EvoPdf.LineElement(lineXStart, 0, lineXEnd, 0) { ForeColor = System.Drawing.Color.Gray };
                htmlToPdfConverter.PdfFooterOptions.AddElement(lineFooter);
            }

        }

        #endregion Draw Footer Content

    }
}
