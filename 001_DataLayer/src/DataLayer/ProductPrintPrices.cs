/*
 * Turns data rows of print prices, logo placement and handling costs into ProductPrintPrice and
 * CustomerProductPrintPrice model lists. The two full mappers share one per-row path: copy the
 * columns, add VAT and round for non-admin callers, read the optional flags, resolve the
 * description and branding area, trim colour counts from some descriptions, then set
 * DisableLogoColors. The description comes from the translation rows when that collection is
 * given, and from the main row otherwise. The customer mapper only copies the logo fields and does
 * no pricing. Each call holds no state between rows and returns a new list.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using OGE = System.Configuration.ConfigurationManager;
using System.Data.Common;

namespace DataLayer
{
    /// <summary>
    /// Has no fields of its own, so one instance can run any of the mappers in any order; each
    /// method reads only its arguments.
    /// </summary>
    public class ProductPrintPrices : BaseClass
    {
        #region [ CTor ]

        // --------------------------------------------------
        // CTor
        // --------------------------------------------------
        public ProductPrintPrices()
        {
        }

        #endregion

        #region [ Process Methods]

        /// <summary>
        /// Maps each price row in input order, so the result has exactly one entry per row, and an
        /// empty input gives an empty list.
        /// </summary>
        public List<ProductPrintPrice> ProcessProductPriceDataRows(IEnumerable<DataRow> rowsProductPrintPrices, IEnumerable<DataRow> rowsProductPrintPricesTranslations, string languageCode, bool translations, bool isAdmin, double VATPercentageToInclude)
        {
            // The VAT percentage is divided by this, so VATPercentageToInclude is a whole
            // percentage such as 25, not a fraction such as 0.25.
            int unitsToEvaluateVAT = 100;
            List<ProductPrintPrice> lstProductPrintPrices = new List<ProductPrintPrice>();
            ProductPrintPrice oProductPrintPrice;
            int intCicleStopIndex;
            // Logo type IDs whose prices get DisableLogoColors set to true further down.
            List<int> listAllowedLogoTypes = new List<int>();

            listAllowedLogoTypes.Add(5);
            listAllowedLogoTypes.Add(24);
            listAllowedLogoTypes.Add(6);
            listAllowedLogoTypes.Add(7);

            foreach (DataRow dr in rowsProductPrintPrices)
            {
                // The ID, LogoTypeID, NumberOfColors and Price columns are cast with no DBNull
                // check, so a null there throws InvalidCastException. The four cost columns fall
                // back to 0 instead of null, so the VAT step below works on a number for them.
                oProductPrintPrice = new ProductPrintPrice
                {
                    ProductPrintPriceID = (int?)dr["ProductPrintPriceID"],
                    LogoTypeID = (int?)dr["LogoTypeID"],
                    LogoTypeName = (dr["LogoTypeName"] != DBNull.Value) ? dr["LogoTypeName"].ToString() : null,
                    NumberOfColors = (int?)dr["NumberOfColors"],
                    LogoPositionID = (dr["LogoPositionID"] != DBNull.Value) ? (int?)dr["LogoPositionID"] : null,
                    LogoPositionDescription = (dr["LogoPositionDescription"] != DBNull.Value) ? dr["LogoPositionDescription"].ToString() : null,
                    LogoMaxAreaID = (dr["LogoMaxAreaID"] != DBNull.Value) ? (int?)dr["LogoMaxAreaID"] : null,
                    LogoMaxAreaDescription = (dr["LogoMaxAreaDescription"] != DBNull.Value) ? dr["LogoMaxAreaDescription"].ToString() : null,
                    Price = (decimal?)dr["Price"],
                    ScreenChargesCost = (dr["ScreenChargesCost"] != DBNull.Value) ? (decimal?)dr["ScreenChargesCost"] : 0,
                    SetupCost = (dr["SetupCost"] != DBNull.Value) ? (decimal?)dr["SetupCost"] : 0,
                    HandlingCost = (dr["HandlingCost"] != DBNull.Value) ? (decimal?)dr["HandlingCost"] : 0,
                    HandlingCostTypeID = (dr["HandlingCostTypeID"] != DBNull.Value) ? (int?)dr["HandlingCostTypeID"] : null,
                    HandlingCostTypeCode = (dr["HandlingCostTypeCode"] != DBNull.Value) ? dr["HandlingCostTypeCode"].ToString() : null,
                    HandlingCostTypeName = (dr["HandlingCostTypeName"] != DBNull.Value) ? dr["HandlingCostTypeName"].ToString() : null,
                    ToolCost = (dr["ToolCost"] != DBNull.Value) ? (decimal?)dr["ToolCost"] : 0
                };

                // Admin callers get the stored net figures unchanged. For other callers each cost
                // becomes cost + cost × VAT / 100; for example a Price of 10.00 at 25 gives 10 +
                // 250/100 = 12.50 before rounding. A null Price stays null, because lifted decimal
                // arithmetic carries the null through.
                if(!isAdmin)
                {
                    oProductPrintPrice.Price = oProductPrintPrice.Price + (oProductPrintPrice.Price * (decimal)VATPercentageToInclude) / unitsToEvaluateVAT;
                    oProductPrintPrice.ScreenChargesCost = oProductPrintPrice.ScreenChargesCost + (oProductPrintPrice.ScreenChargesCost * (decimal)VATPercentageToInclude) / unitsToEvaluateVAT;
                    oProductPrintPrice.SetupCost = oProductPrintPrice.SetupCost + (oProductPrintPrice.SetupCost * (decimal)VATPercentageToInclude) / unitsToEvaluateVAT;
                    oProductPrintPrice.HandlingCost = oProductPrintPrice.HandlingCost + (oProductPrintPrice.HandlingCost * (decimal)VATPercentageToInclude) / unitsToEvaluateVAT;
                    oProductPrintPrice.ToolCost = oProductPrintPrice.ToolCost + (oProductPrintPrice.ToolCost * (decimal)VATPercentageToInclude) / unitsToEvaluateVAT;

                    // Rounding comes after the VAT is added, so it acts on the gross amount and
                    // not on the net amount.
                    oProductPrintPrice.Price = Utils.LinkRound(oProductPrintPrice.Price);
                    oProductPrintPrice.ScreenChargesCost = Utils.LinkRound(oProductPrintPrice.ScreenChargesCost);
                    oProductPrintPrice.SetupCost = Utils.LinkRound(oProductPrintPrice.SetupCost);
                    oProductPrintPrice.HandlingCost = Utils.LinkRound(oProductPrintPrice.HandlingCost);
                    oProductPrintPrice.ToolCost = Utils.LinkRound(oProductPrintPrice.ToolCost);
                }

                // A missing column throws ArgumentException and a DBNull value fails the bool
                // cast. The empty catch swallows both and leaves the property at its default.
                try { oProductPrintPrice.isDefault = (bool)dr["isDefault"]; } catch { }
                try { oProductPrintPrice.isFixedLogo = (bool)dr["isFixedLogo"]; } catch { }

                // Attaches every translation row for this price, whatever its language, matched on
                // ObjectID against ProductPrintPriceID.
                if (translations)
                {
                    oProductPrintPrice.Translations = new Translations().ProcessDataRows(rowsProductPrintPricesTranslations.Where(x => (int)x.Field<int>("ObjectID") == (int)dr["ProductPrintPriceID"]));
                }

                // When a translation collection is passed, even an empty one, the description and
                // branding area come only from it. A null collection means the main row is
                // expected to carry those columns directly.
                if (rowsProductPrintPricesTranslations != null)
                {
                    // With a non-null but empty collection both properties stay unset for every
                    // row.
                    if (rowsProductPrintPricesTranslations.Any())
                    {
                       
                        try
                        {
                            // Picks the first row for this price, language and property name. If
                            // no row matches, the null-conditional chain gives null. If
                            // PropertyValue is DBNull, ToString gives an empty string.
                            oProductPrintPrice.Description = rowsProductPrintPricesTranslations.Where(x => (int)x.Field<int>("ObjectID") == (int)dr["ProductPrintPriceID"] && x.Field<string>("LanguageCode") == languageCode && x.Field<string>("PropertyName") == "PrintPriceDescription").FirstOrDefault()?["PropertyValue"].ToString();
                        }
                        catch { }
                        try
                        {
                            oProductPrintPrice.MaxBrandingArea = rowsProductPrintPricesTranslations.Where(x => (int)x.Field<int>("ObjectID") == (int)dr["ProductPrintPriceID"] && x.Field<string>("LanguageCode") == languageCode && x.Field<string>("PropertyName") == "PrintPriceMaxBrandingArea").FirstOrDefault()?["PropertyValue"].ToString();
                        }
                        catch { }
                    }
                }
                else {
                    // Any failure, such as a missing column, is swallowed and the property stays
                    // unset.
                    try
                    {
                        oProductPrintPrice.Description = dr["PrintPriceDescription"].ToString();
                    }
                    catch { }
                    try
                    {
                        oProductPrintPrice.MaxBrandingArea = dr["PrintPriceMaxBrandingArea"].ToString();
                    }
                    catch { }
                }

                // This runs after the description is resolved, because it depends on its text. It
                // only acts when the price has zero colours and some description exists.
                if (oProductPrintPrice.NumberOfColors == 0 && !String.IsNullOrWhiteSpace (oProductPrintPrice.Description))
                {
                    /// Erasing additional information containing number of colors used
                    if (oProductPrintPrice.Description.Contains("color(s)") || oProductPrintPrice.Description.Contains("farve(r)"))
                    {
                        // Finds the English marker first and uses the Danish one only when the
                        // English one is absent.
                        intCicleStopIndex = oProductPrintPrice.Description.IndexOf("color(s)");
                        if (intCicleStopIndex == -1) intCicleStopIndex = oProductPrintPrice.Description.IndexOf("farve(r)");
                        // Steps back five characters from the marker. For example, a marker at
                        // index 20 gives Substring(0, 15), which drops the five characters before
                        // the marker and everything after it.
                        intCicleStopIndex = intCicleStopIndex - 5; // 5: 0 to 5 will have the number of colors 0 to 5
                        try
                        {
                            // A marker that starts before index 5 makes the length negative.
                            // Substring then throws, and the catch keeps the full description.
                            oProductPrintPrice.Description = oProductPrintPrice.Description.Substring(0, intCicleStopIndex);
                        }
                        catch { }
                    }
                }

                /// Displaying no restrictions for most used printing print categories
                oProductPrintPrice.DisableLogoColors = false;
                // LogoTypeID.Value throws InvalidOperationException if the ID is null, which the
                // direct cast above only allows when it unboxes a stored int.
                if (listAllowedLogoTypes.IndexOf(oProductPrintPrice.LogoTypeID.Value) != -1)
                {
                    oProductPrintPrice.DisableLogoColors = true;
                }

                lstProductPrintPrices.Add(oProductPrintPrice);
            }

            // The list holds the mapped entries in the same order as the input rows.
            return lstProductPrintPrices;
        }

        /// <summary>
        /// Builds the lighter customer model. It has no price, costs, VAT, translations or
        /// description handling.
        /// </summary>
        public List<CustomerProductPrintPrice> ProcessCustomerProductDataRows(IEnumerable<DataRow> rowsProductPrintPrices)
        {
            List<CustomerProductPrintPrice> lstProductPrintPrices = new List<CustomerProductPrintPrice>();
            CustomerProductPrintPrice oProductPrintPrice;

            foreach (DataRow dr in rowsProductPrintPrices)
            {
                // Unlike in the full mappers, isFixedLogo is cast directly and not wrapped in
                // try/catch, so a missing column or a DBNull value throws here. LogoTypeID and
                // NumberOfColors throw on DBNull in the same way.
                oProductPrintPrice = new CustomerProductPrintPrice
                {
                    LogoTypeID = (int?)dr["LogoTypeID"],
                    LogoTypeName = (dr["LogoTypeName"] != DBNull.Value) ? dr["LogoTypeName"].ToString() : null,
                    NumberOfColors = (int?)dr["NumberOfColors"],
                    isFixedLogo = (bool?)dr["isFixedLogo"],
                    LogoPositionID = (dr["LogoPositionID"] != DBNull.Value) ? (int?)dr["LogoPositionID"] : null,
                    LogoPositionDescription = (dr["LogoPositionDescription"] != DBNull.Value) ? dr["LogoPositionDescription"].ToString() : null,
                    LogoMaxAreaID = (dr["LogoMaxAreaID"] != DBNull.Value) ? (int?)dr["LogoMaxAreaID"] : null,
                    LogoMaxAreaDescription = (dr["LogoMaxAreaDescription"] != DBNull.Value) ? dr["LogoMaxAreaDescription"].ToString() : null
                };

                lstProductPrintPrices.Add(oProductPrintPrice);
            }

            return lstProductPrintPrices;
        }

        /// <summary>
        /// Follows the same per-row steps as ProcessProductPriceDataRows and also reads
        /// SupplierPrintTechniqueID. A change to the shared mapping, VAT or description rules has
        /// to be made in both methods to keep their output the same.
        /// </summary>
        public List<ProductPrintPrice> ProcessProductPriceDataRowsForImport(IEnumerable<DataRow> rowsProductPrintPrices, IEnumerable<DataRow> rowsProductPrintPricesTranslations, string languageCode, bool translations, bool isAdmin, double VATPercentageToInclude)
        {
            int unitsToEvaluateVAT = 100;
            List<ProductPrintPrice> lstProductPrintPrices = new List<ProductPrintPrice>();
            ProductPrintPrice oProductPrintPrice;
            int intCicleStopIndex;
            List<int> listAllowedLogoTypes = new List<int>();

            listAllowedLogoTypes.Add(5);
            listAllowedLogoTypes.Add(24);
            listAllowedLogoTypes.Add(6);
            listAllowedLogoTypes.Add(7);

            foreach (DataRow dr in rowsProductPrintPrices)
            {
                // SupplierPrintTechniqueID is null-safe, but the column must be present in the
                // row's table. Otherwise the indexer throws ArgumentException and the whole call
                // fails.
                oProductPrintPrice = new ProductPrintPrice
                {
                    ProductPrintPriceID = (int?)dr["ProductPrintPriceID"],
                    LogoTypeID = (int?)dr["LogoTypeID"],
                    LogoTypeName = (dr["LogoTypeName"] != DBNull.Value) ? dr["LogoTypeName"].ToString() : null,
                    NumberOfColors = (int?)dr["NumberOfColors"],
                    LogoPositionID = (dr["LogoPositionID"] != DBNull.Value) ? (int?)dr["LogoPositionID"] : null,
                    LogoPositionDescription = (dr["LogoPositionDescription"] != DBNull.Value) ? dr["LogoPositionDescription"].ToString() : null,
                    LogoMaxAreaID = (dr["LogoMaxAreaID"] != DBNull.Value) ? (int?)dr["LogoMaxAreaID"] : null,
                    LogoMaxAreaDescription = (dr["LogoMaxAreaDescription"] != DBNull.Value) ? dr["LogoMaxAreaDescription"].ToString() : null,
                    Price = (decimal?)dr["Price"],
                    ScreenChargesCost = (dr["ScreenChargesCost"] != DBNull.Value) ? (decimal?)dr["ScreenChargesCost"] : 0,
                    SetupCost = (dr["SetupCost"] != DBNull.Value) ? (decimal?)dr["SetupCost"] : 0,
                    HandlingCost = (dr["HandlingCost"] != DBNull.Value) ? (decimal?)dr["HandlingCost"] : 0,
                    HandlingCostTypeID = (dr["HandlingCostTypeID"] != DBNull.Value) ? (int?)dr["HandlingCostTypeID"] : null,
                    HandlingCostTypeCode = (dr["HandlingCostTypeCode"] != DBNull.Value) ? dr["HandlingCostTypeCode"].ToString() : null,
                    HandlingCostTypeName = (dr["HandlingCostTypeName"] != DBNull.Value) ? dr["HandlingCostTypeName"].ToString() : null,
                    ToolCost = (dr["ToolCost"] != DBNull.Value) ? (decimal?)dr["ToolCost"] : 0,
                    SupplierPrintTechniqueID = (dr["SupplierPrintTechniqueID"] != DBNull.Value) ? (int?)dr["SupplierPrintTechniqueID"] : null,
                };

                // Non-admin callers get the same gross-up as above: cost + cost × VAT / 100. For
                // example, a SetupCost of 40 at 25 gives 50 before rounding. A cost that defaulted
                // to 0 stays 0.
                if (!isAdmin)
                {
                    oProductPrintPrice.Price = oProductPrintPrice.Price + (oProductPrintPrice.Price * (decimal)VATPercentageToInclude) / unitsToEvaluateVAT;
                    oProductPrintPrice.ScreenChargesCost = oProductPrintPrice.ScreenChargesCost + (oProductPrintPrice.ScreenChargesCost * (decimal)VATPercentageToInclude) / unitsToEvaluateVAT;
                    oProductPrintPrice.SetupCost = oProductPrintPrice.SetupCost + (oProductPrintPrice.SetupCost * (decimal)VATPercentageToInclude) / unitsToEvaluateVAT;
                    oProductPrintPrice.HandlingCost = oProductPrintPrice.HandlingCost + (oProductPrintPrice.HandlingCost * (decimal)VATPercentageToInclude) / unitsToEvaluateVAT;
                    oProductPrintPrice.ToolCost = oProductPrintPrice.ToolCost + (oProductPrintPrice.ToolCost * (decimal)VATPercentageToInclude) / unitsToEvaluateVAT;

                    // Each gross amount is rounded separately, so a total rebuilt from rounded
                    // parts can differ from rounding the summed gross amount.
                    oProductPrintPrice.Price = Utils.LinkRound(oProductPrintPrice.Price);
                    oProductPrintPrice.ScreenChargesCost = Utils.LinkRound(oProductPrintPrice.ScreenChargesCost);
                    oProductPrintPrice.SetupCost = Utils.LinkRound(oProductPrintPrice.SetupCost);
                    oProductPrintPrice.HandlingCost = Utils.LinkRound(oProductPrintPrice.HandlingCost);
                    oProductPrintPrice.ToolCost = Utils.LinkRound(oProductPrintPrice.ToolCost);
                }

                // These flags are optional per row. A missing column or a DBNull value leaves them
                // at their defaults.
                try { oProductPrintPrice.isDefault = (bool)dr["isDefault"]; } catch { }
                try { oProductPrintPrice.isFixedLogo = (bool)dr["isFixedLogo"]; } catch { }
               
                if (translations)
                {
                    // Gives the model every translation row with this ProductPrintPriceID as its
                    // ObjectID, across all languages, not just languageCode.
                    oProductPrintPrice.Translations = new Translations().ProcessDataRows(rowsProductPrintPricesTranslations.Where(x => (int)x.Field<int>("ObjectID") == (int)dr["ProductPrintPriceID"]));
                }

                // A non-null collection takes priority even when it has no match for this price.
                // In that case the description and branding area end up null instead of falling
                // back to the main row.
                if (rowsProductPrintPricesTranslations != null)
                {
                    if (rowsProductPrintPricesTranslations.Any())
                    {

                        try
                        {
                            // A match needs the ObjectID, the language code and the property name
                            // to agree. Only the first such row is used if there are duplicates.
                            oProductPrintPrice.Description = rowsProductPrintPricesTranslations.Where(x => (int)x.Field<int>("ObjectID") == (int)dr["ProductPrintPriceID"] && x.Field<string>("LanguageCode") == languageCode && x.Field<string>("PropertyName") == "PrintPriceDescription").FirstOrDefault()?["PropertyValue"].ToString();
                        }
                        catch { }
                        try
                        {
                            oProductPrintPrice.MaxBrandingArea = rowsProductPrintPricesTranslations.Where(x => (int)x.Field<int>("ObjectID") == (int)dr["ProductPrintPriceID"] && x.Field<string>("LanguageCode") == languageCode && x.Field<string>("PropertyName") == "PrintPriceMaxBrandingArea").FirstOrDefault()?["PropertyValue"].ToString();
                        }
                        catch { }
                    }
                }
                else
                {
                    try
                    {
                        // This branch is only reached when no translation collection was passed,
                        // so these two columns must exist in the price rows to get any text.
                        oProductPrintPrice.Description = dr["PrintPriceDescription"].ToString();
                    }
                    catch { }
                    try
                    {
                        oProductPrintPrice.MaxBrandingArea = dr["PrintPriceMaxBrandingArea"].ToString();
                    }
                    catch { }
                }

                // Only zero-colour prices have their description trimmed. Prices with one or more
                // colours keep the full text.
                if (oProductPrintPrice.NumberOfColors == 0 && !String.IsNullOrWhiteSpace(oProductPrintPrice.Description))
                {
                    /// Erasing additional information containing number of colors used
                    if (oProductPrintPrice.Description.Contains("color(s)") || oProductPrintPrice.Description.Contains("farve(r)"))
                    {
                        // IndexOf is not given a StringComparison, so the marker search is
                        // culture-sensitive. It returns the first occurrence, so a repeated marker
                        // is cut at its first position.
                        intCicleStopIndex = oProductPrintPrice.Description.IndexOf("color(s)");
                        if (intCicleStopIndex == -1) intCicleStopIndex = oProductPrintPrice.Description.IndexOf("farve(r)");
                        // For example, a Danish marker at index 12 gives a cut length of 7, so
                        // only the first seven characters of the description are kept.
                        intCicleStopIndex = intCicleStopIndex - 5; // 5: 0 to 5 will have the number of colors 0 to 5
                        try
                        {
                            // When the computed length is negative the text is left unchanged.
                            // This happens whenever the marker sits within the first five
                            // characters.
                            oProductPrintPrice.Description = oProductPrintPrice.Description.Substring(0, intCicleStopIndex);
                        }
                        catch { }
                    }
                }

                /// Displaying no restrictions for most used printing print categories
                oProductPrintPrice.DisableLogoColors = false;
                // Membership in the ID list only turns DisableLogoColors on; every other logo type
                // keeps the false set just above.
                if (listAllowedLogoTypes.IndexOf(oProductPrintPrice.LogoTypeID.Value) != -1)
                {
                    oProductPrintPrice.DisableLogoColors = true;
                }

                lstProductPrintPrices.Add(oProductPrintPrice);
            }

            // Returns one model per input row, in the same order, ready for the import caller.
            return lstProductPrintPrices;
        }

        #endregion
    }
}
