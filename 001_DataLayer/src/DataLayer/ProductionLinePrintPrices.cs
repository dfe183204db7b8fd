/*
 * Turns print price data rows into ProductionLinePrintPrice objects, adding a VAT percentage to
 * every monetary field and optionally rounding them with Utils.LinkRound. Required columns are
 * cast directly, while the name and description columns are read inside empty catch blocks, so a
 * failed read leaves that property unset. For zero-colour items, the description is then cut short
 * before its colour wording.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace DataLayer
{
    public class ProductionLinePrintPrices:BaseClass
    {
        public ProductionLinePrintPrices()
        {

        }
        /// <summary>
        /// Builds one item per input row, in input order; an empty sequence yields an empty list.
        /// </summary>
        public List<ProductionLinePrintPrice> ProcessProductionLinePriceDataRows(IEnumerable<System.Data.DataRow> rowsProductionLinePrintPrices, double VATPercentageToInclude, Boolean linkRoundPrices) 
        {
            const int multiplyToMakeItHundred = 100;
            var ls = new List<ProductionLinePrintPrice>();
            foreach (System.Data.DataRow row in rowsProductionLinePrintPrices)
            {

                var item = new ProductionLinePrintPrice()
                {
                    ProductionLinePrintPriceID =(int)row["ProductionLinePrintPriceID"],
                    LogoTypeID =(int)row["LogoTypeID"],
                    NumberOfColors =(int)row["NumberOfColors"],
                    LogoPositionID = row["LogoPositionID"] as int?,
                    LogoMaxAreaID = row["LogoMaxAreaID"] as int?,
                    Price = (decimal)row["Price"],
                    ScreenChargesCost = row["ScreenChargesCost"] as decimal? ?? 0,
                    SetupCost = row["SetupCost"] as decimal? ?? 0,
                    HandlingCost = row["HandlingCost"] as decimal? ?? 0,
                    HandlingCostTypeID = row["HandlingCostTypeID"] as int?,
                    HandlingCostTypeCode = row["HandlingCostTypeCode"] != (object)DBNull.Value ? row["HandlingCostTypeCode"].ToString() : null,
                    ToolCost = (row["ToolCost"] as decimal? ?? 0),
                    
                };
                var newItem = item;
                // Any exception while reading these descriptive columns, such as a column absent
                // from the row's table, is swallowed and the property keeps its default.
                try { newItem.LogoTypeName = row["LogoTypeName"] != (object)DBNull.Value ? row["LogoTypeName"].ToString() : null; } catch { }
                try { newItem.LogoPositionDescription = row["LogoPositionDescription"] != (object)DBNull.Value ? row["LogoPositionDescription"].ToString() : null; } catch { }
                try { newItem.LogoMaxAreaDescription = row["LogoMaxAreaDescription"] != (object)DBNull.Value ? row["LogoMaxAreaDescription"].ToString() : null; } catch { }
                try { newItem.HandlingCostTypeName = row["HandlingCostTypeName"] != (object)DBNull.Value ? row["HandlingCostTypeName"].ToString() : null; } catch { }

                // Each amount becomes amount + amount × VAT / 100; for example, Price 200 with VAT
                // 25 gives 200 + 5000 / 100 = 250. A VAT of 0 leaves every amount unchanged.
                newItem.Price = newItem.Price + ((newItem.Price * (decimal) VATPercentageToInclude)/ multiplyToMakeItHundred);
                newItem.ScreenChargesCost = newItem.ScreenChargesCost + ((newItem.ScreenChargesCost * (decimal) VATPercentageToInclude)/ multiplyToMakeItHundred);
                newItem.SetupCost = newItem.SetupCost + ((newItem.SetupCost * (decimal) VATPercentageToInclude)/ multiplyToMakeItHundred);
                newItem.HandlingCost = newItem.HandlingCost + ((newItem.HandlingCost * (decimal) VATPercentageToInclude)/ multiplyToMakeItHundred);
                newItem.ToolCost = newItem.ToolCost + ((newItem.ToolCost * (decimal) VATPercentageToInclude) / multiplyToMakeItHundred);
                // Rounding runs after VAT is added, so the rounded values already include VAT.
                if (linkRoundPrices)
                {
                    newItem.Price = Utils.LinkRound(newItem.Price);
                    newItem.ScreenChargesCost = Utils.LinkRound(newItem.ScreenChargesCost);
                    newItem.SetupCost = Utils.LinkRound(newItem.SetupCost);
                    newItem.HandlingCost = Utils.LinkRound(newItem.HandlingCost);
                    newItem.ToolCost = Utils.LinkRound(newItem.ToolCost);
                }

                // A DBNull flag is stored as false rather than null.
                try { newItem.isFixedLogo = row["isFixedLogo"] == (object)DBNull.Value? false : (bool?)row["isFixedLogo"]; } catch { }
                try { newItem.Description = row["PrintPriceDescription"].ToString(); } catch { }

                // Trimming applies only when NumberOfColors is 0 and a description was read.
                if (newItem.NumberOfColors == 0 && newItem.Description != null)
                {
                    if (newItem.Description.Contains("color(s)") || newItem.Description.Contains("farve(r)"))
                    {
                        int i = newItem.Description.IndexOf("color(s)");
                        if (i == -1) i = newItem.Description.IndexOf("farve(r)");
                        // The cut point is five characters before the colour word. If that word
                        // starts before index 5, i goes negative, Substring throws, and the catch
                        // keeps the full description.
                        i -= 5;
                        try { newItem.Description = newItem.Description.Substring(0, i); } catch { }
                    }
                }
                ls.Add(newItem);

            }
            return ls;
        }
    }
}
