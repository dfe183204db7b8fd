/*
 * Builds one HTML row for an invoice's additional cost by filling placeholders in a fixed six-cell
 * template from a dynamic cost object. Its name and first option appear in the second cell, the
 * option's unit price in the fifth and the order price in the sixth. Any placeholder left unfilled
 * is cleared, so no braces reach the output.
 */
using Models;
using System;
using System.Web.Http;
using WebService.Utils;

namespace WebService.Controllers
{
    public partial class InvoicesController : BaseController<Order>
    {
        private string GetAddCostDataHtml(dynamic addCost)
        {
            // Cell widths add to 100% (24+20+20+12+12+12). The first, third and fourth cells stay
            // empty.
            var htmltemplate = "<div style='display: table; width: 100%;'><div style='padding:10px; width:24%; display:table-cell; text-align:center;'></div>" +
                                  "<div style='padding:10px; width:20%; display:table-cell; text-align:center;'>" +
                                      "<div style='clear:both; '>{costName}{costoptionName}</div>" +
                                  "</div>" +
                                  "<div style='padding:10px; width:20%; display:table-cell; text-align:center;'>" +
                                      "<div style='clear:both; '></div>" +
                                  "</div>" +
                                  "<div style='padding:10px; width:12%; display:table-cell; text-align:center;'>" +
                                      "<div style='clear:both;'></div>" +
                                  "</div>" +
                                  "<div style='padding:10px; width:12%; display:table-cell; text-align:center;'>" +
                                      "<div style='clear:both;'>{addUnitCost}</div>" +
                                  "</div>" +
                                  "<div style='padding:10px; width:12%; display:table-cell; text-align:right;'>" +
                                      "<div style='clear:both;'>{totaladitionalCost}</div>" +
                                  "</div>" +
                          "</div>";
            var totaladitionalCost = "";
            // Convert.ToString turns a null name into an empty string rather than throwing.
            totaladitionalCost = htmltemplate.Replace("{costName}", Convert.ToString(addCost.Name));
            // Casting through decimal? lets a null price pass to the formatter instead of failing
            // the cast.
            totaladitionalCost = totaladitionalCost.Replace("{totaladitionalCost}", FormatUtils.strRoundPriceTo2Digit((decimal?)addCost.CurrentOrdPrice));
            if (addCost.ProductAdditionalCostOptions != null)
            { 
                // Replace removes each placeholder once filled, so only the first option's price
                // and name appear. Later options change nothing: options "Red" and "Blue" render
                // as "Name(Red)".
                foreach (var s in addCost.ProductAdditionalCostOptions)
                {
                    totaladitionalCost = totaladitionalCost.Replace("{addUnitCost}", FormatUtils.strRoundPriceTo2Digit((decimal?)s.Price));
                    totaladitionalCost = totaladitionalCost.Replace("{costoptionName}",    "("+Convert.ToString(s.Name)+")");
                }
            }
            else
            {
                totaladitionalCost = totaladitionalCost.Replace("{addUnitCost}", "");
                totaladitionalCost = totaladitionalCost.Replace("{costoptionName}", "");
            }
            // Clears placeholders still present when the options collection exists but is empty.
            totaladitionalCost = totaladitionalCost.Replace("{addUnitCost}", "");
            totaladitionalCost = totaladitionalCost.Replace("{costoptionName}", "");
            return totaladitionalCost;
        }
    }
}
