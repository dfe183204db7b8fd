/*
 * Builds the HTML fragment for one order item's logo and print charges. It downloads a template
 * over HTTP from baseUrl plus InvoiceTemplatePath and fills its placeholders with localized labels
 * and two-decimal prices read from the dynamic logo object. A cost row that does not apply has its
 * flag placeholder set to "none" instead of a value. Three customer IDs read from configuration
 * get no handling label or handling row. The filled string is returned to the caller for use in
 * the invoice.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Models;
using DataLayer;
using WebService.Utils;
using System.Net.Mail;
using MimeKit;
using System.Configuration;
using System.IO;
using evohtmltopdf;
using System.Security.Cryptography;


namespace WebService.Controllers
{
    public partial class InvoicesController : BaseController<Order>
    {
        /// <summary>
        /// The logo argument is dynamic, so member access and the null and number comparisons are
        /// resolved at runtime. A missing member or a non-numeric value throws at the point where
        /// it is used.
        /// </summary>
        private string GetOrditemLogoHtmlData(dynamic logo, int? ordQuantity, string languageCode, int CustomerID)
        {
            int UPSCustomerID = 0;

            // If any of the three AppSettings keys is missing, the ToString call throws. A value
            // that is not an integer makes Convert.ToInt32 throw.
            UPSCustomerID = Convert.ToInt32(ConfigurationManager.AppSettings["UPSCustomerID"].ToString());

            int GNCustomerID = Convert.ToInt32(ConfigurationManager.AppSettings["GNCustomerID"].ToString());

            int BoConstCustomerID = Convert.ToInt32(ConfigurationManager.AppSettings["BOCustomerID"].ToString());

            // The template is fetched from this URL on every call. The backslash separator is
            // appended as written.
            String htmlOrditemLogoFile = baseUrl + InvoiceTemplatePath + "\\" + "ORD_LogoSection.html";
            string htmlOrditemLogoContent = "";

            using (WebClient client = new WebClient()) // WebClient class inherits IDisposable
            {
                using (Stream stream = client.OpenRead(htmlOrditemLogoFile))
                using (StreamReader reader = new StreamReader(stream))
                {
                    htmlOrditemLogoContent = reader.ReadToEnd();
                }
            }

            // The labels are filled before any branch runs, so they are present whether or not
            // their rows are later flagged as hidden.
            htmlOrditemLogoContent = htmlOrditemLogoContent.Replace("{ScreenChargesLabel}", MultiLingualResource.GetText("ET_ScreenCharges", languageCode));
            htmlOrditemLogoContent = htmlOrditemLogoContent.Replace("{SetupCostLabel}", MultiLingualResource.GetText("ET_SetupCost2", languageCode));
            htmlOrditemLogoContent = htmlOrditemLogoContent.Replace("{ToolCostLabel}", MultiLingualResource.GetText("ET_ToolCost2", languageCode));

            // Matching customers get a single space in place of the handling label, and the row
            // itself is flagged at the handling check further down.
            if (CustomerID == UPSCustomerID || CustomerID == GNCustomerID || CustomerID == BoConstCustomerID)
                htmlOrditemLogoContent = htmlOrditemLogoContent.Replace("{HandlingCostLabel}", " ");
            else
                htmlOrditemLogoContent = htmlOrditemLogoContent.Replace("{HandlingCostLabel}", MultiLingualResource.GetText("ET_PrintHandlingCost2", languageCode));



            // A price of zero still shows the print row, because this check is >= 0. The other
            // costs must be greater than zero to be shown.
            if (logo.ProductPrintPrice != null && logo.ProductPrintPrice >= 0)
            {
                string strPrintDescription = Convert.ToString(logo.PrintPriceDescription);
                // Example: position "Front", description "Screen print" and area "10x10" give
                // "Front - Screen print (10x10)". Empty parts are left out together with their
                // separators.
                if (!string.IsNullOrEmpty(Convert.ToString(logo.LogoPositionDescription)))
                {
                    strPrintDescription = Convert.ToString(logo.LogoPositionDescription) + " - " + strPrintDescription;
                }

                if (!string.IsNullOrEmpty(Convert.ToString(logo.LogoMaxAreaDescription)))
                {
                    strPrintDescription = strPrintDescription + " (" + Convert.ToString(logo.LogoMaxAreaDescription) + ")";
                }

                htmlOrditemLogoContent = htmlOrditemLogoContent.Replace("{PrintDescription}", strPrintDescription);
				htmlOrditemLogoContent = htmlOrditemLogoContent.Replace("{ProductPrintPrice}", FormatUtils.strRoundPriceTo2Digit((decimal?)logo.ProductPrintPrice));
                CommonUtils.Log4NetWriteRequestLog("POST", "GetOrditemLogoHtmlData ProductPrintPrice : ", Convert.ToString(FormatUtils.RoundPriceTo2Digit((decimal?)logo.ProductPrintPrice)));
                // The print total is the rounded unit price multiplied by the order quantity. If
                // ordQuantity is null, the product is null.
                decimal? ProductPrintPrice = FormatUtils.LinkRound((decimal?)logo.ProductPrintPrice) * ordQuantity;
                CommonUtils.Log4NetWriteRequestLog("POST", "GetOrditemLogoHtmlData ProductPrintPrice : ", Convert.ToString(ProductPrintPrice));
                htmlOrditemLogoContent = htmlOrditemLogoContent.Replace("{PrintPriceAmount}", logo.ProductPrintPrice != null ? FormatUtils.strRoundPriceTo2Digit(ProductPrintPrice) : "0.00");
                CommonUtils.Log4NetWriteRequestLog("POST", "GetOrditemLogoHtmlData ProductPrintPrice : ", Convert.ToString(ProductPrintPrice));
            }
            else
            {
                // Only the flag is replaced on this path, so the {PrintDescription} and price
                // placeholders stay in the text unchanged. The other cost branches behave the same
                // way.
                htmlOrditemLogoContent = htmlOrditemLogoContent.Replace("{printflag}", "none");
            }

            if (logo.ScreenChargesCost != null && logo.ScreenChargesCost > 0)
            {
                htmlOrditemLogoContent = htmlOrditemLogoContent.Replace("{ScreenChargesCost}", FormatUtils.strRoundPriceTo2Digit((decimal?)logo.ScreenChargesCost));
            }
            else
            {
                htmlOrditemLogoContent = htmlOrditemLogoContent.Replace("{screenflag}", "none");
            }

            if (logo.SetupCost != null && logo.SetupCost > 0)
            {
                htmlOrditemLogoContent = htmlOrditemLogoContent.Replace("{SetupCost}", FormatUtils.strRoundPriceTo2Digit((decimal?)logo.SetupCost));
            }
            else
            {
                htmlOrditemLogoContent = htmlOrditemLogoContent.Replace("{setupflag}", "none");
            }

            if (logo.ToolCost != null && logo.ToolCost > 0)
            {
                htmlOrditemLogoContent = htmlOrditemLogoContent.Replace("{ToolCost}", FormatUtils.strRoundPriceTo2Digit((decimal?)logo.ToolCost));
            }
            else
            {
                htmlOrditemLogoContent = htmlOrditemLogoContent.Replace("{toolflag}", "none");
            }

           
            // For the configured customers, the handling row is flagged as hidden and its value is
            // emptied, whatever TotalHandlingCost holds.
            if (CustomerID == UPSCustomerID || CustomerID == GNCustomerID || CustomerID == BoConstCustomerID)
            {
                htmlOrditemLogoContent = htmlOrditemLogoContent.Replace("{handlingflag}", "none");
                htmlOrditemLogoContent = htmlOrditemLogoContent.Replace("{HandlingCost}", "");

            }
            else
            {
                // For all other customers, a handling cost of zero or null hides the row and
                // leaves {HandlingCost} unreplaced.
                if (logo.TotalHandlingCost != null && logo.TotalHandlingCost > 0)
                {
                    htmlOrditemLogoContent = htmlOrditemLogoContent.Replace("{HandlingCost}", FormatUtils.strRoundPriceTo2Digit((decimal?)logo.TotalHandlingCost));
                }
                else
                {
                    htmlOrditemLogoContent = htmlOrditemLogoContent.Replace("{handlingflag}", "none");
                }
            }

            return htmlOrditemLogoContent;
        }

    }
}
