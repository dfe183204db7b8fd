/*
 * Renders one order line as an HTML fragment for an invoice, credit note or delivery note. It
 * downloads a row template and fills it by repeated String.Replace on brace-delimited
 * placeholders. Value placeholders get HTML-encoded text, labels come localized from
 * MultiLingualResource, and prices go through FormatUtils.strRoundPriceTo2Digit. Placeholders
 * ending in "flag" get CSS display values such as none or block, which show or hide rows. Three
 * customer IDs read from appSettings switch on a variant layout that folds fees into the
 * transportation cost and blanks the handling, description and shipping-fee cells. Because Replace
 * substitutes every occurrence, a placeholder can be filled only once, so the order of the steps
 * decides which value wins.
 */
using Models;
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.Description;
using System.Web.Http.Results;
using System.Web.UI.WebControls;
using WebService.Utils;


namespace WebService.Controllers
{
    public partial class InvoicesController : BaseController<Order>
    {
        /// <summary>
        /// Returns the filled template for one OrderItem. subOrderNum and isCreditNote together
        /// pick which transportation and handling blocks run. If subOrderNum is null, or this is a
        /// credit note, the item-level transportation block runs. If subOrderNum is set, or this is
        /// a credit note, the handling block runs, so a credit note runs both. showPrices blanks
        /// every monetary value. suborderTransportationHandlingCost and minHandlingCostNotReached
        /// are used only in the handling block. showHandlingInfo enables the carton and unit
        /// counts.
        /// </summary>
        private string GetOrderItemHtml(int CustomerID, OrderItem data1, bool isSampleOrderItem, string languageCode, string subOrderNum,
              string currencyCode = null, bool showHandlingCost = false, decimal? suborderTransportationHandlingCost = null,
          bool? minHandlingCostNotReached = false, bool showPrices = true, bool showHandlingInfo = false, bool isCreditNote = false, bool isDeliveryNote = false)

        {
            // The template is fetched over HTTP from the controller's baseUrl and
            // InvoiceTemplatePath on every call, so each rendered item costs one download.
            string htmlUrl = baseUrl + InvoiceTemplatePath + "/INV_OrderDetails.html";
            string ordItemHtml = "";
            int customerIDForUPS = 0;
            // These three customer IDs recur in nearly every later step. A CustomerID equal to any
            // of them selects the variant layout: fees merged into transportation, and handling,
            // description and shipping-fee cells blanked.
            customerIDForUPS = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["UPSCustomerID"].ToString());

            int customerIDForGN = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["GNCustomerID"].ToString());

            int customerIDForBOWATER = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["BOCustomerID"].ToString());
            // The WebClient, the response stream and the reader are disposed in reverse order once
            // the whole template text has been read into ordItemHtml.
            using (WebClient webClient = new WebClient())
            {
                using (Stream stream = webClient.OpenRead(htmlUrl))
                {
                    using (StreamReader sr = new StreamReader(stream))
                    {
                        ordItemHtml = sr.ReadToEnd();
                    }
                }
            }
            // None of these five sections is assigned anywhere in this method, so near the end
            // they only clear the {colorSection}, {sizeSection}, {logoSection}, {commentSection}
            // and {discountSection} placeholders.
            string colorSection = "";
            string sizeSection = "";
            string logoSection = "";
            string commentSection = "";
            string discountSection = "";
            // Each optional attribute follows the same pattern. When present, its label and
            // encoded value are filled in. When absent, only its flag placeholder becomes none,
            // which hides the row and leaves the unused value placeholders inside the hidden
            // markup.
            if (Convert.ToString(data1.OriginCountry) != null)
            {
                ordItemHtml = ordItemHtml.Replace("{CountryOfOriginLabel}", MultiLingualResource.GetText("ET_OriginCountry", languageCode));
                ordItemHtml = ordItemHtml.Replace("{CountryOfOrigin}", HttpUtility.HtmlEncode(Convert.ToString(data1.OriginCountry)));
            }
            else
            {
                ordItemHtml = ordItemHtml.Replace("{countryoforiginflag}", "none");
            }
            if (Convert.ToString(data1.HSCode) != null)
            {
                ordItemHtml = ordItemHtml.Replace("{HSCodeLabel}", MultiLingualResource.GetText("ET_HSCode", languageCode));
                ordItemHtml = ordItemHtml.Replace("{HSCode}", HttpUtility.HtmlEncode(Convert.ToString(data1.HSCode)));
            }
            else
            {
                ordItemHtml = ordItemHtml.Replace("{hscodeflag}", "none");
            }
            if (Convert.ToString(data1.ProductColorName) != null)
            {
                ordItemHtml = ordItemHtml.Replace("{Color}", HttpUtility.HtmlEncode(Convert.ToString(data1.ProductColorName)));
            }
            else
            {
                ordItemHtml = ordItemHtml.Replace("{colorflag}", "none");
            }
            if (Convert.ToString(data1.ProductSizeName) != null)
            {
                ordItemHtml = ordItemHtml.Replace("{size}", HttpUtility.HtmlEncode(Convert.ToString(data1.ProductSizeName)));
            }
            else
            {
                ordItemHtml = ordItemHtml.Replace("{sizeflag}", "none");
            }
            // The combined colour and size row is hidden only when both values are missing. If
            // either is present, the row stays and only the missing half is hidden by its own flag
            // above.
            if (Convert.ToString(data1.ProductColorName) == null && Convert.ToString(data1.ProductSizeName) == null)
            {
                ordItemHtml = ordItemHtml.Replace("{colorsizeflag}", "none");
            }
            // isExpressOrder is converted to text and parsed back with Boolean.Parse. The label is
            // explicitly emptied in the non-express case so no placeholder text remains in the
            // hidden block.
            if (!Boolean.Parse(Convert.ToString(data1.isExpressOrder)))
            {

                ordItemHtml = ordItemHtml.Replace("{expressflag}", "none");
                ordItemHtml = ordItemHtml.Replace("{ExpressOrderLabel}", "");
            }
            else
            {
                ordItemHtml = ordItemHtml.Replace("{expressflag}", "block");
                ordItemHtml = ordItemHtml.Replace("{ExpressOrderLabel}", MultiLingualResource.GetText("ET_ExpressOrder", languageCode));
            }
            // The discount row is hidden both when there is no percentage and when prices are
            // suppressed. This keeps a discount from revealing pricing on documents printed
            // without prices.
            if (data1.DiscountPercentage == null || !showPrices)
            {
                ordItemHtml = ordItemHtml.Replace("{discflag}", "none");
            }
            else
            {
                ordItemHtml = ordItemHtml.Replace("{DiscountPercentage}", Convert.ToString(data1.DiscountPercentage));
            }
            // Property names and option names are collected into two separate comma-separated
            // lists, with options from all properties flattened together. For example, properties
            // Material (options Cotton, Polyester) and Fit (option Slim) produce "Material, Fit"
            // and "Cotton, Polyester, Slim".
            if (data1.ProductProperties.Count > 0)
            {
                string propNames = "";
                string propOptionNames = "";
                foreach (var item in data1.ProductProperties)
                {
                    propNames += (propNames.Length > 0 ? ", " : "") + HttpUtility.HtmlEncode(Convert.ToString(item.Name));
                    if (item.ProductOptions.Count > 0)
                    {
                        foreach (var items in item.ProductOptions)
                        {
                            propOptionNames += (propOptionNames.Length > 0 ? ", " : "") + HttpUtility.HtmlEncode(Convert.ToString(items.Name));
                        }
                    }
                }
                ordItemHtml = ordItemHtml.Replace("{propName}", propNames);
                ordItemHtml = ordItemHtml.Replace("{propOptionName}", propOptionNames);
            }
            else
            {
                ordItemHtml = ordItemHtml.Replace("{propflag}", "none");
            }

            // Item-level transportation block. It runs for lines without a sub-order number and
            // always for credit notes.
            if (subOrderNum == null || isCreditNote == true)
            {
                // Costs are shown when ReturnTransportation is null, or on a credit note when it
                // is true. A false ReturnTransportation, or a true one outside a credit note,
                // falls through to the else branch, which hides both transportation rows.
                if ((isCreditNote == true && (data1.ReturnTransportation == true || data1.ReturnTransportation == null))
                    || data1.ReturnTransportation == null)
                {
                    // A non-negative UpdatedTransportationCost takes precedence. The original
                    // OrderItemTransportationCost still fills {EstimatedtransportationCost}, while
                    // {transportationCost} is built from the updated figure.
                    if (data1.UpdatedTransportationCost != null && data1.UpdatedTransportationCost >= 0 && showPrices == true)
                    {
                        ordItemHtml = ordItemHtml.Replace("{EstimatedtransportationCost}", FormatUtils.strRoundPriceTo2Digit(data1.OrderItemTransportationCost));
                        // A positive AdditionalTransporationCost is added to the updated cost. For
                        // the three configured customers, positive custom and shipping fees are
                        // also added in. For example, additional 5 plus updated 20 plus custom fee
                        // 3 plus shipping fee 0 gives 28 for those customers and 25 for everyone
                        // else.
                        if (data1.AdditionalTransporationCost != null && data1.AdditionalTransporationCost > 0)
                        {
                            if (CustomerID == customerIDForUPS || CustomerID == customerIDForGN || CustomerID == customerIDForBOWATER)
                            {
                                if (data1.OrderitemCustomFee != null && data1.OrderitemCustomFee > 0 || data1.ShippingFee != null && data1.ShippingFee > 0)
                                {
                                    decimal? transportationCost = data1.AdditionalTransporationCost.Value + data1.UpdatedTransportationCost.Value
                                        + (data1.OrderitemCustomFee != null && data1.OrderitemCustomFee > 0 ? data1.OrderitemCustomFee.Value : 0) +
                                        (data1.ShippingFee != null && data1.ShippingFee > 0 ? data1.ShippingFee.Value : 0);
                                    ordItemHtml = ordItemHtml.Replace("{transportationCost}", FormatUtils.strRoundPriceTo2Digit(transportationCost));
                                }
                                else
                                {
                                    decimal? transportationCost = data1.AdditionalTransporationCost.Value + data1.UpdatedTransportationCost.Value
                                        ;
                                    ordItemHtml = ordItemHtml.Replace("{transportationCost}", FormatUtils.strRoundPriceTo2Digit(transportationCost));
                                }
                            }
                            else
                            {
                                decimal? transportationCost = data1.AdditionalTransporationCost.Value + data1.UpdatedTransportationCost.Value;
                                ordItemHtml = ordItemHtml.Replace("{transportationCost}", FormatUtils.strRoundPriceTo2Digit(transportationCost));
                            }

                        }
                        else
                        {
                            // Without an additional cost, a null updated cost counts as 0. The
                            // three configured customers still get their positive custom and
                            // shipping fees added, for example updated 20 plus shipping 4 gives
                            // 24.
                            if (CustomerID == customerIDForUPS || CustomerID == customerIDForGN || CustomerID == customerIDForBOWATER)
                            {
                                if (data1.OrderitemCustomFee != null && data1.OrderitemCustomFee > 0 || data1.ShippingFee != null && data1.ShippingFee > 0)
                                {
                                    decimal? transportationCost = (data1.UpdatedTransportationCost == null ? 0 : data1.UpdatedTransportationCost.Value) +
                                        (data1.OrderitemCustomFee != null && data1.OrderitemCustomFee > 0 ? data1.OrderitemCustomFee.Value : 0) +
                                        (data1.ShippingFee != null && data1.ShippingFee > 0 ? data1.ShippingFee.Value : 0);
                                    ordItemHtml = ordItemHtml.Replace("{transportationCost}", FormatUtils.strRoundPriceTo2Digit(transportationCost));
                                }
                                else
                                {
                                    ordItemHtml = ordItemHtml.Replace("{transportationCost}", FormatUtils.strRoundPriceTo2Digit(data1.UpdatedTransportationCost == null ? 0 : data1.UpdatedTransportationCost.Value));
                                }
                            }
                            else
                            {
                                ordItemHtml = ordItemHtml.Replace("{transportationCost}", FormatUtils.strRoundPriceTo2Digit(data1.UpdatedTransportationCost == null ? 0 : data1.UpdatedTransportationCost.Value));
                            }
                        }
                    }
                    else
                    {
                        // This fallback uses the original OrderItemTransportationCost and requires
                        // it to be strictly positive, unlike the updated cost above, where 0 is
                        // accepted.
                        if (data1.OrderItemTransportationCost != null && data1.OrderItemTransportationCost > 0 && showPrices == true)
                        {
                            if (data1.AdditionalTransporationCost != null && data1.AdditionalTransporationCost > 0)
                            {
                                if (CustomerID == customerIDForUPS || CustomerID == customerIDForGN || CustomerID == customerIDForBOWATER)
                                {
                                    if (data1.OrderitemCustomFee != null && data1.OrderitemCustomFee > 0 || data1.ShippingFee != null && data1.ShippingFee > 0)
                                    {
                                        decimal? transportationCost = data1.AdditionalTransporationCost.Value + data1.OrderItemTransportationCost.Value
                                            + (data1.OrderitemCustomFee != null && data1.OrderitemCustomFee > 0 ? data1.OrderitemCustomFee.Value : 0) +
                                          (data1.ShippingFee != null && data1.ShippingFee > 0 ? data1.ShippingFee.Value : 0);
                                        ordItemHtml = ordItemHtml.Replace("{transportationCost}", FormatUtils.strRoundPriceTo2Digit(transportationCost));
                                    }
                                    else
                                    {
                                        decimal? transportationCost = data1.AdditionalTransporationCost.Value + data1.OrderItemTransportationCost.Value;
                                        ordItemHtml = ordItemHtml.Replace("{transportationCost}", FormatUtils.strRoundPriceTo2Digit(transportationCost));
                                    }
                                }
                                else
                                {
                                    decimal? transportationCost = data1.AdditionalTransporationCost.Value + data1.OrderItemTransportationCost.Value;
                                    ordItemHtml = ordItemHtml.Replace("{transportationCost}", FormatUtils.strRoundPriceTo2Digit(transportationCost));
                                }
                            }
                            else
                            {
                                // The estimated-cost cell is blanked here because only the
                                // original cost exists, so it would repeat {transportationCost}.
                                ordItemHtml = ordItemHtml.Replace("{EstimatedtransportationCost}", " ");
                                if (CustomerID == customerIDForUPS || CustomerID == customerIDForGN || CustomerID == customerIDForBOWATER)
                                {
                                    if (data1.OrderitemCustomFee != null && data1.OrderitemCustomFee > 0 || data1.ShippingFee != null && data1.ShippingFee > 0)
                                    {
                                        decimal? transportationCost = (data1.OrderItemTransportationCost == null ? 0 : data1.OrderItemTransportationCost.Value) +
                                            (data1.OrderitemCustomFee != null && data1.OrderitemCustomFee > 0 ? data1.OrderitemCustomFee.Value : 0) +
                                            (data1.ShippingFee != null && data1.ShippingFee > 0 ? data1.ShippingFee.Value : 0);
                                        ordItemHtml = ordItemHtml.Replace("{transportationCost}", FormatUtils.strRoundPriceTo2Digit(transportationCost));
                                    }
                                    else
                                    {
                                        ordItemHtml = ordItemHtml.Replace("{transportationCost}", FormatUtils.strRoundPriceTo2Digit(data1.OrderItemTransportationCost));
                                    }
                                }
                                else
                                {
                                    ordItemHtml = ordItemHtml.Replace("{transportationCost}", FormatUtils.strRoundPriceTo2Digit(data1.OrderItemTransportationCost));
                                }
                            }
                        }
                        else
                        {
                            // No positive cost, or prices are hidden. Pickup items keep the
                            // transportation row visible, and both pickup branches set block; the
                            // label is chosen later at the pickup-label step. Other items hide the
                            // row.
                            if ((data1.IsPickupatWarehouse == true) && data1.isInternalStockProduct)
                            {
                                ordItemHtml = ordItemHtml.Replace("{transflag}", "block");
                            }
                            else if ((data1.IsPickupatWarehouse == true) && !data1.isInternalStockProduct)
                            {
                                ordItemHtml = ordItemHtml.Replace("{transflag}", "block");
                            }
                            else
                            {
                                ordItemHtml = ordItemHtml.Replace("{transflag}", "none");
                            }
                        }
                    }
                    // For the three configured customers, the fees were already added into
                    // {transportationCost}, so the separate shipping row is hidden.
                    if (CustomerID == customerIDForUPS || CustomerID == customerIDForGN || CustomerID == customerIDForBOWATER)
                    {
                        ordItemHtml = ordItemHtml.Replace("{transShippingflag}", "none");
                    }
                    else
                    {
                        // Other customers get a separate fee row. A positive shipping fee wins,
                        // and the custom fee fills the {ShippingFee} slot only when the shipping
                        // fee is not positive.
                        if (data1.ShippingFee != null && data1.ShippingFee > 0 && showPrices == true)
                        {
                            ordItemHtml = ordItemHtml.Replace("{ShippingFee}", FormatUtils.strRoundPriceTo2Digit(data1.ShippingFee));
                            ordItemHtml = ordItemHtml.Replace("{transShippingflag}", "block");
                        }
                        else if (data1.OrderitemCustomFee != null && data1.OrderitemCustomFee > 0 && showPrices == true)
                        {
                            ordItemHtml = ordItemHtml.Replace("{ShippingFee}", FormatUtils.strRoundPriceTo2Digit(data1.OrderitemCustomFee));
                        }
                        else
                        {
                            ordItemHtml = ordItemHtml.Replace("{transShippingflag}", "none");
                        }
                    }
                }
                else
                {
                    ordItemHtml = ordItemHtml.Replace("{transflag}", "none");
                    ordItemHtml = ordItemHtml.Replace("{transShippingflag}", "none");
                }
                // On a regular invoice line without a sub-order number, no handling cost applies,
                // so both handling rows are hidden. Credit notes leave them for the handling block
                // below.
                if (isCreditNote == false)
                {
                    ordItemHtml = ordItemHtml.Replace("{transhandflag}", "none");
                    ordItemHtml = ordItemHtml.Replace("{totaltranshandflag}", "none");
                }
            }
            // Handling block. It runs for sub-order lines and always for credit notes.
            if (subOrderNum != null || isCreditNote == true)
            {
                // On a non-credit sub-order line, the transportation and shipping rows are hidden
                // whatever the pickup state. All three branches do the same thing.
                if (isCreditNote == false)
                {
                    if ((data1.IsPickupatWarehouse == true) && data1.isInternalStockProduct)
                    {
                        ordItemHtml = ordItemHtml.Replace("{transflag}", "none");
                        ordItemHtml = ordItemHtml.Replace("{transShippingflag}", "none");
                    }
                    else if ((data1.IsPickupatWarehouse == true) && !data1.isInternalStockProduct)
                    {
                        ordItemHtml = ordItemHtml.Replace("{transflag}", "none");
                        ordItemHtml = ordItemHtml.Replace("{transShippingflag}", "none");
                    }
                    else
                    {
                        ordItemHtml = ordItemHtml.Replace("{transflag}", "none");
                        ordItemHtml = ordItemHtml.Replace("{transShippingflag}", "none");
                    }
                }

                // A positive sub-order handling cost, when showHandlingCost is set, fills both the
                // sub-order total and the item's own handling cost along with the currency code.
                if (showHandlingCost == true && suborderTransportationHandlingCost != null && suborderTransportationHandlingCost > 0)
                {
                    // For the three configured customers, handling cells are blanked and both
                    // handling rows and the shipping row are hidden, except on credit notes.
                    if ((CustomerID == customerIDForUPS || CustomerID == customerIDForGN || CustomerID == customerIDForBOWATER) && isCreditNote == false)
                    {
                        ordItemHtml = ordItemHtml.Replace("{transportationHandlingCost}", " ");

                        ordItemHtml = ordItemHtml.Replace("{orderItemtransportationHandlingCost}", " ");
                        ordItemHtml = ordItemHtml.Replace("{CurrencyCode}", " ");
                        ordItemHtml = ordItemHtml.Replace("{totaltranshandflag}", "none");
                        ordItemHtml = ordItemHtml.Replace("{transhandflag}", "none");
                        ordItemHtml = ordItemHtml.Replace("{transShippingflag}", "none");
                    }
                    else
                    {
                        ordItemHtml = ordItemHtml.Replace("{transportationHandlingCost}", FormatUtils.strRoundPriceTo2Digit(suborderTransportationHandlingCost));

                        ordItemHtml = ordItemHtml.Replace("{orderItemtransportationHandlingCost}", FormatUtils.strRoundPriceTo2Digit(data1.OrderItemTransportationHandlingCost));
                        ordItemHtml = ordItemHtml.Replace("{CurrencyCode}", currencyCode);
                    }

                    // Only an explicit false hides the minimum-not-reached notice. Null or true
                    // leaves {minnotreached} for the template to show.
                    if (minHandlingCostNotReached == false)
                    {
                        ordItemHtml = ordItemHtml.Replace("{minnotreached}", "none");
                    }
                }
                else
                {
                    // Without a sub-order handling total, the item's own handling cost can still
                    // appear. The total-handling row is always hidden here because there is no
                    // total to show.
                    if (data1.OrderItemTransportationHandlingCost != null && data1.OrderItemTransportationHandlingCost > 0)
                    {
                        if (CustomerID == customerIDForUPS || CustomerID == customerIDForGN || CustomerID == customerIDForBOWATER)
                        {
                            ordItemHtml = ordItemHtml.Replace("{orderItemtransportationHandlingCost}", " ");
                            ordItemHtml = ordItemHtml.Replace("{totaltranshandflag}", "none");
                            ordItemHtml = ordItemHtml.Replace("{transhandflag}", "none");
                        }
                        else
                        {
                            ordItemHtml = ordItemHtml.Replace("{orderItemtransportationHandlingCost}", FormatUtils.strRoundPriceTo2Digit(data1.OrderItemTransportationHandlingCost));
                        }
                        ordItemHtml = ordItemHtml.Replace("{CurrencyCode}", currencyCode);
                        ordItemHtml = ordItemHtml.Replace("{totaltranshandflag}", "none");
                    }
                    else
                    {
                        // Neither a sub-order total nor an item handling cost exists, so both
                        // handling rows are hidden.
                        ordItemHtml = ordItemHtml.Replace("{totaltranshandflag}", "none");
                        ordItemHtml = ordItemHtml.Replace("{transhandflag}", "none");
                    }
                }
            }
            // Sample items carry no logos or extra costs. Their placeholders are cleared and the
            // logo row hidden instead of being rendered.
            if (!isSampleOrderItem)
            {
                // Each logo is rendered by GetOrditemLogoHtml with the item's ordered quantity and
                // the price switch. The fragments are concatenated in list order into one
                // {OrdLogo} replacement.
                if (data1.OrderLogos.Count > 0)
                {
                    string fullLogoHtml = "";
                    foreach (var item in data1.OrderLogos)
                    {
                        string logHtml = "";
                        logHtml = GetOrditemLogoHtml(item, data1.OrderedQuantity, languageCode, showPrices, CustomerID);
                        fullLogoHtml += logHtml;
                    }
                    ordItemHtml = ordItemHtml.Replace("{OrdLogo}", fullLogoHtml);
                }
                else
                {
                    ordItemHtml = ordItemHtml.Replace("{OrdLogo}", "");
                }
                // Additional costs are rendered one by one through GetAddCost, which gets
                // showPrices, and joined in list order.
                if (data1.ProductAdditionalCosts.Count > 0)
                {
                    string fullAdditionalrHtml = "";
                    foreach (var item in data1.ProductAdditionalCosts)
                    {
                        string addCostHtml = "";
                        addCostHtml = GetAddCost(item, showPrices);
                        fullAdditionalrHtml += addCostHtml;
                    }
                    ordItemHtml = ordItemHtml.Replace("{AdditionalCost}", fullAdditionalrHtml);
                }
                else
                {
                    ordItemHtml = ordItemHtml.Replace("{AdditionalCost}", "");
                }
                // Governmental costs appear only when prices are shown. GetGovtCost receives no
                // price switch, so this condition is what suppresses them.
                if (data1.ProductGovernmentalCosts.Count > 0 & showPrices == true)
                {
                    string fullGovtrHtml = "";
                    foreach (var item in data1.ProductGovernmentalCosts)
                    {
                        string govtCostHtml = "";
                        govtCostHtml = GetGovtCost(item);
                        fullGovtrHtml += govtCostHtml;
                    }
                    ordItemHtml = ordItemHtml.Replace("{GovtCost}", fullGovtrHtml);
                }
                else
                {
                    ordItemHtml = ordItemHtml.Replace("{GovtCost}", "");
                }
            }
            else
            {
                ordItemHtml = ordItemHtml.Replace("{logoflag}", "none");
                ordItemHtml = ordItemHtml.Replace("{OrdLogo}", "");
                ordItemHtml = ordItemHtml.Replace("{GovtCost}", "");
                ordItemHtml = ordItemHtml.Replace("{AdditionalCost}", "");
            }
            int cartons = 0;
            int units = 0;
            // Carton and unit counts are computed only when showHandlingInfo is set and
            // PiecesPerUnit is positive. Otherwise both stay 0 and both rows are hidden below.
            if (showHandlingInfo)
            {
                if (data1.PiecesPerUnit != null && data1.PiecesPerUnit > 0)
                {
                    if (data1.UnitsPerCarton != null && data1.UnitsPerCarton > 0)
                    {
                        // Full cartons are rounded down and the leftover units rounded up. For
                        // example, quantity 250 with 10 pieces per unit and 6 units per carton
                        // gives 25 units, floor(25 / 6) = 4 cartons, and ceiling(25 − 24) = 1
                        // unit.
                        cartons = (int)Math.Floor((Decimal)((Decimal)data1.OrderedQuantity / (Decimal)(Decimal)data1.PiecesPerUnit) / data1.UnitsPerCarton.Value);
                        units = (int)Math.Ceiling(((Decimal)data1.OrderedQuantity / data1.PiecesPerUnit.Value) - (cartons * data1.UnitsPerCarton.Value));
                    }
                    else
                    {
                        // Without a carton size, FixedUnits decides whether the pieces are counted
                        // as cartons (rounded down) or as units (rounded up). For example, 255
                        // pieces at 10 per unit give 25 cartons or 26 units.
                        if (data1.FixedUnits.Value)
                        {
                            cartons = (int)Math.Floor((Decimal)(Decimal)data1.OrderedQuantity / (Decimal)(data1.PiecesPerUnit));
                        }
                        else
                        {
                            units = (int)Math.Ceiling((Decimal)(Decimal)data1.OrderedQuantity / (Decimal)(data1.PiecesPerUnit));
                        }
                    }
                }
            }
            // Each count's row is shown with its localized label only when the count is positive.
            // A zero count hides its row even if the other row is shown.
            if (cartons > 0 || units > 0)
            {
                if (cartons > 0)
                {
                    ordItemHtml = ordItemHtml.Replace("{cartonsflag}", "block");
                    ordItemHtml = ordItemHtml.Replace("{NumOfCartonsLabel}", MultiLingualResource.GetText("ET_NumberOfCartons", languageCode));
                    ordItemHtml = ordItemHtml.Replace("{NumOfCartons}", Convert.ToString(cartons));
                }
                else
                {
                    ordItemHtml = ordItemHtml.Replace("{cartonsflag}", "none");
                }
                if (units > 0)
                {
                    ordItemHtml = ordItemHtml.Replace("{unitsflag}", "block");
                    ordItemHtml = ordItemHtml.Replace("{NumOfUnitsLabel}", MultiLingualResource.GetText("ET_NumberOfUnits", languageCode));
                    ordItemHtml = ordItemHtml.Replace("{NumOfUnits}", Convert.ToString(units));
                }
                else
                {
                    ordItemHtml = ordItemHtml.Replace("{unitsflag}", "none");
                }
            }
            else
            {
                ordItemHtml = ordItemHtml.Replace("{cartonsflag}", "none");
                ordItemHtml = ordItemHtml.Replace("{unitsflag}", "none");
            }
            // A present comment shows the comment row with its encoded text. Otherwise the row is
            // hidden.
            if (Convert.ToString(data1.Comment) != null)
            {
                ordItemHtml = ordItemHtml.Replace("{commentflag}", "block");
                ordItemHtml = ordItemHtml.Replace("{comment}", HttpUtility.HtmlEncode(Convert.ToString(data1.Comment)));

            }
            else
            {
                ordItemHtml = ordItemHtml.Replace("{commentflag}", "none");
            }
            // A missing DeliveryDate falls back to the current local time. The date is formatted
            // as two-digit day, two-digit month and four-digit year, separated by dashes.
            var estArrivalDate = data1.DeliveryDate ?? DateTime.Now;

            string orderItemDeliveryDate = estArrivalDate.ToString("dd-MM-yyyy");
            string productDescription = data1.ProductDescription;
            // Descriptions of 90 characters or more are cut to 85 characters plus an ellipsis, 88
            // in total. A description of 89 characters is left whole.
            if (productDescription != null && productDescription.Length >= 90)
            {
                productDescription = productDescription.Substring(0, 85) + "...";
            }
            if (subOrderNum != null)
            {
                ordItemHtml = ordItemHtml.Replace("{OrderItemID}", subOrderNum);
            }
            else
            {
                ordItemHtml = ordItemHtml.Replace("{OrderItemID}", "");
            }
            ordItemHtml = ordItemHtml.Replace("{DeliveryDate}", orderItemDeliveryDate);

            // Only the three configured customers show the arrival-date column, and only on
            // regular invoices. Delivery and credit notes hide it, as do all other customers.
            // Within the shown column, an empty shipping method or sea shipping of internal stock
            // gives a blank date. The date otherwise comes from EstimatedArrivalDate in the same
            // day-month-year format.
            if (CustomerID == customerIDForUPS || CustomerID == customerIDForGN || CustomerID == customerIDForBOWATER)
            {
                if (isDeliveryNote == true || isCreditNote == true)
                {
                    ordItemHtml = ordItemHtml.Replace("{arrivaldate}", "none");
                    ordItemHtml = ordItemHtml.Replace("{EstimatedArrivalDate}", " ");
                }
                else
                {
                    if (!String.IsNullOrEmpty(data1.ShippingMethod))
                    {
                        if (data1.ShippingMethod == "Sea" && data1.isInternalStockProduct)
                        {
                            ordItemHtml = ordItemHtml.Replace("{arrivaldate}", "table-cell");
                            ordItemHtml = ordItemHtml.Replace("{EstimatedArrivalDate}", " ");
                        }
                        else
                        {
                            ordItemHtml = ordItemHtml.Replace("{arrivaldate}", "table-cell");
                            ordItemHtml = ordItemHtml.Replace("{EstimatedArrivalDate}", data1.EstimatedArrivalDate != null ? Convert.ToDateTime(data1.EstimatedArrivalDate).ToString("dd-MM-yyyy") : "");
                        }
                    }
                    else
                    {
                        ordItemHtml = ordItemHtml.Replace("{arrivaldate}", "table-cell");
                        ordItemHtml = ordItemHtml.Replace("{EstimatedArrivalDate}", " ");
                    }
                }
            }
            else
            {
                ordItemHtml = ordItemHtml.Replace("{arrivaldate}", "none");
                ordItemHtml = ordItemHtml.Replace("{EstimatedArrivalDate}", " ");
            }

            ordItemHtml = ordItemHtml.Replace("{ProductName}", HttpUtility.HtmlEncode(Convert.ToString(data1.ProductName)));
            ordItemHtml = ordItemHtml.Replace("{ProductID}", HttpUtility.HtmlEncode(Convert.ToString(data1.ProductIdManual)));

            // The three configured customers get a blank description. Everyone else gets the
            // truncated, encoded text, or nothing if it is null.
            if (CustomerID == customerIDForUPS || CustomerID == customerIDForGN || CustomerID == customerIDForBOWATER)
            {
                ordItemHtml = ordItemHtml.Replace("{ProductDescription}", " ");
            }
            else
            {
                ordItemHtml = ordItemHtml.Replace("{ProductDescription}", productDescription != null ? HttpUtility.HtmlEncode(productDescription) : "");
            }

            ordItemHtml = ordItemHtml.Replace("{OrderedQuantity}", Convert.ToString(data1.OrderedQuantity));
            ordItemHtml = ordItemHtml.Replace("{ProductUnitName}", HttpUtility.HtmlEncode(Convert.ToString(data1.ProductUnitName)));
            // The line amount is quantity times unit price. For example, 12 at 3.50 gives 42
            // before formatting. With prices hidden, both cells are emptied;
            // {AdjustedProductPrice} is blanked either way.
            if (showPrices)
            {
                ordItemHtml = ordItemHtml.Replace("{AdjustedProductPrice}", " ");
                ordItemHtml = ordItemHtml.Replace("{ProductPrice}", FormatUtils.strRoundPriceTo2Digit(data1.ProductPrice));
                decimal? orditemAmt = data1.OrderedQuantity * data1.ProductPrice;
                ordItemHtml = ordItemHtml.Replace("{OrderItemAmount}", FormatUtils.strRoundPriceTo2Digit(orditemAmt));
            }
            else
            {
                ordItemHtml = ordItemHtml.Replace("{AdjustedProductPrice}", " ");
                ordItemHtml = ordItemHtml.Replace("{ProductPrice}", "");
                ordItemHtml = ordItemHtml.Replace("{OrderItemAmount}", "");
            }
            ordItemHtml = ordItemHtml.Replace("{colorSection}", colorSection);
            ordItemHtml = ordItemHtml.Replace("{sizeSection}", sizeSection);
            ordItemHtml = ordItemHtml.Replace("{logoSection}", logoSection);
            ordItemHtml = ordItemHtml.Replace("{commentSection}", commentSection);
            ordItemHtml = ordItemHtml.Replace("{discountSection}", discountSection);

            ordItemHtml = ordItemHtml.Replace("{ProductManualIdLabel}", MultiLingualResource.GetText("ET_ProductManualId", languageCode));
            // The handling-cost label is blanked for the three configured customers except on
            // credit notes, matching the blanked handling values above.
            if ((CustomerID == customerIDForUPS || CustomerID == customerIDForGN || CustomerID == customerIDForBOWATER) && isCreditNote == false)
            {
                ordItemHtml = ordItemHtml.Replace("{HandlingCostLabel}", " ");
            }
            else
            {
                ordItemHtml = ordItemHtml.Replace("{HandlingCostLabel}", MultiLingualResource.GetText("ET_HandlingCost", languageCode));
            }
            ordItemHtml = ordItemHtml.Replace("{DiscountLabel}", MultiLingualResource.GetText("ET_Discount", languageCode));
            ordItemHtml = ordItemHtml.Replace("{ColorLabel}", MultiLingualResource.GetText("ET_Color", languageCode));
            ordItemHtml = ordItemHtml.Replace("{SizeLabel}", MultiLingualResource.GetText("ET_Size", languageCode));

            // On regular documents, every pickup item gets the customer-pickup label, so the next
            // two branches are reached only on credit notes. There they choose between the
            // warehouse and supplier labels by isInternalStockProduct. Setting
            // {transportationCost} to a space only takes effect if an earlier step has not already
            // filled it.
            if (isCreditNote == false && data1.IsPickupatWarehouse == true)
            {
                ordItemHtml = ordItemHtml.Replace("{transportationCost}", " ");
                ordItemHtml = ordItemHtml.Replace("{TransportationCostLabel}", MultiLingualResource.GetText("ET_CustomerPickup", languageCode));
            }
            else if ((data1.IsPickupatWarehouse == true) && data1.isInternalStockProduct)
            {
                ordItemHtml = ordItemHtml.Replace("{transportationCost}", " ");
                ordItemHtml = ordItemHtml.Replace("{TransportationCostLabel}", MultiLingualResource.GetText("ET_PickupatWarehouse", languageCode));
            }
            else if ((data1.IsPickupatWarehouse == true) && !data1.isInternalStockProduct)
            {
                ordItemHtml = ordItemHtml.Replace("{transportationCost}", " ");
                ordItemHtml = ordItemHtml.Replace("{TransportationCostLabel}", MultiLingualResource.GetText("ET_PickupatSupplier", languageCode));
            }
            else
            {
                // Without prices, the transportation label and value are blanked. With prices, the
                // three configured customers get a wider column (38% instead of 24%) and a label
                // from the Estimated_Transportation_Cost resource, whose {ShippingMethod} token is
                // replaced with the encoded shipping method.
                if (showPrices == false)
                {

                    ordItemHtml = ordItemHtml.Replace("{transportationCost}", " ");
                    ordItemHtml = ordItemHtml.Replace("{TransportationCostLabel}", " ");
                }
                else
                {
                    if (CustomerID == customerIDForUPS || CustomerID == customerIDForGN || CustomerID == customerIDForBOWATER)
                    {


                        ordItemHtml = ordItemHtml.Replace("{arrivaldateTCalign}", "38%");
                        string estTransCpst = MultiLingualResource.GetText("Estimated_Transportation_Cost", languageCode);
                        estTransCpst = estTransCpst.Replace("{ShippingMethod}", HttpUtility.HtmlEncode(data1.ShippingMethod));
                        ordItemHtml = ordItemHtml.Replace("{TransportationCostLabel}", estTransCpst);
                    }
                    else
                    {
                        ordItemHtml = ordItemHtml.Replace("{arrivaldateTCalign}", "24%");
                        ordItemHtml = ordItemHtml.Replace("{TransportationCostLabel}", MultiLingualResource.GetText("ET_TransportationCost", languageCode));
                    }

                }

            }

            // The total-handling label is blank for the three configured customers on regular
            // documents. Other regular documents use the total-handling text. Credit notes reuse
            // the plain handling-cost label.
            if ((CustomerID == customerIDForUPS || CustomerID == customerIDForGN || CustomerID == customerIDForBOWATER) && isCreditNote == false)
            {
                ordItemHtml = ordItemHtml.Replace("{TotalHandlingCostLabel}", " ");

            }
            else if (isCreditNote == false)
            {
                ordItemHtml = ordItemHtml.Replace("{TotalHandlingCostLabel}", MultiLingualResource.GetText("ET_TotalHandlingCost", languageCode));
            }
            else
            {
                ordItemHtml = ordItemHtml.Replace("{TotalHandlingCostLabel}", MultiLingualResource.GetText("ET_HandlingCost", languageCode));
            }
            // The shipping-fee label is filled only when a separate fee row can exist. That means
            // other customers with a positive shipping or custom fee, mirroring the fee choice in
            // the transportation block.
            if ((CustomerID == customerIDForUPS || CustomerID == customerIDForGN || CustomerID == customerIDForBOWATER))
            {
                ordItemHtml = ordItemHtml.Replace("{ShippingFeeLabel}", " ");
            }
            else
            {
                if (data1.ShippingFee != null && data1.ShippingFee > 0)
                {
                    ordItemHtml = ordItemHtml.Replace("{ShippingFeeLabel}", MultiLingualResource.GetText("ET_ShippingFee", languageCode));
                }
                else if (data1.OrderitemCustomFee != null && data1.OrderitemCustomFee > 0)
                {
                    ordItemHtml = ordItemHtml.Replace("{ShippingFeeLabel}", MultiLingualResource.GetText("ET_ShippingFee", languageCode));
                }

            }
            ordItemHtml = ordItemHtml.Replace("{MinFeeLabel}", MultiLingualResource.GetText("ET_MinFee", languageCode));
            ordItemHtml = ordItemHtml.Replace("{CommentLabel}", MultiLingualResource.GetText("ET_Comment", languageCode));
            return ordItemHtml;
        }

    }
}
