/*
 * Builds ProductPrice models from price rows and adds VAT for non-admin callers. It attaches each
 * tier's print prices and, for admins, supplier profit, EvraFen commission and customer fee rows,
 * all matched by ProductPriceID. ProcessProductDataRows and ProcessProductDataRowsForImport follow
 * identical steps and differ only in which ProductPrintPrices method they call, so keeping them
 * alike means editing both. Both reorder each tier's print prices so that logo types come cheapest
 * first. ProcessProductPreviewDataRows is a lighter mapping that always adds VAT and reads no
 * child rows.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DataLayer
{
    public class ProductPrices:BaseClass
    {
        public ProductPrices()
        {

        }

        /// <summary>
        /// Returns an empty list when rowsProductPrices is null, otherwise one model per row in
        /// input order. ProductPricePosition may be DBNull, but the other columns are cast
        /// directly. When print price rows are given, the print price translation rows must be
        /// non-null too, since they are filtered per tier without a check.
        /// </summary>
        public List<ProductPrice> ProcessProductDataRows(IEnumerable<DataRow> rowsProductPrices, IEnumerable<DataRow> rowsProductPrintPrices, IEnumerable<DataRow> rowsProductPrintPricesTranslations,
                                                        IEnumerable<DataRow> rowsProductPriceSupplierProfits, IEnumerable<DataRow> rowsProductPriceEvraFenCommissions, IEnumerable<DataRow> rowsProductPriceCustomerFees, string languageCode, bool translations, bool isAdmin, double VATPercentageToInclude)
        {
            // Divisor that turns VATPercentageToInclude, given as a percentage such as 24, into a
            // fraction of the price.
            int percentagePriceToMake100Percent = 100;

            List<ProductPrice> listProductPrices = new List<ProductPrice>();
            if (rowsProductPrices != null)
            {
                foreach (DataRow dr in rowsProductPrices)
                {
                    ProductPrice productPrice = new ProductPrice { ProductPriceID = (int)dr["ProductPriceID"], MinimumQuantity = (int)dr["MinimumQuantity"], MaximumQuantity = (int)dr["MaximumQuantity"], Price = (decimal)dr["Price"], isFixedPrice = (bool)dr["isFixedPrice"], ProductPricePosition = dr["ProductPricePosition"] != DBNull.Value ? (int?)dr["ProductPricePosition"] : null };

                    if (!isAdmin)
                    {
                        // we need to replace the price with one that has VAT first:
                        productPrice.Price += ((productPrice.Price * (decimal)VATPercentageToInclude) / percentagePriceToMake100Percent);

                        // Example: a stored price of 100 with VATPercentageToInclude 24 becomes
                        // 100 + 100 * 24 / 100 = 124, which then passes through Utils.LinkRound.
                        // Admins skip both steps and see the stored price.
                        productPrice.Price = Utils.LinkRound(productPrice.Price);

                    }

                    if (rowsProductPrintPrices != null)
                    {
                        // Only print price rows whose ProductPriceID matches this tier are passed
                        // on, with the same language, translation, admin and VAT settings. With no
                        // print price rows at all, the tier gets an empty list, so the Count check
                        // below stays valid.
                        productPrice.ProductPrintPrices = (new ProductPrintPrices()).ProcessProductPriceDataRows(rowsProductPrintPrices.Where(x => x.Field<int>("ProductPriceID") == (int)dr["ProductPriceID"]), rowsProductPrintPricesTranslations.Where(x => x.Field<int>("ProductPriceID") == (int)dr["ProductPriceID"]), languageCode, translations, isAdmin, VATPercentageToInclude);
                    }
                    else
                    {
                        productPrice.ProductPrintPrices = new List<ProductPrintPrice>();
                    }

                    // These lists are filled only for admins and only when their row sets are
                    // non-null; otherwise the properties keep the ProductPrice defaults.
                    if (isAdmin)
                    {
                        if(rowsProductPriceSupplierProfits != null)
                            productPrice.ProductPriceSupplierProfits = new ProductPriceSupplierProfits().ProcessProductPriceDataRows(rowsProductPriceSupplierProfits.Where(x => x.Field<int>("ProductPriceID") == (int)dr["ProductPriceID"]));

                        if (rowsProductPriceEvraFenCommissions != null)
                            productPrice.ProductPriceEvraFenCommissions = new ProductPriceEvraFenCommissions().ProcessProductPriceDataRows(rowsProductPriceEvraFenCommissions.Where(x => x.Field<int>("ProductPriceID") == (int)dr["ProductPriceID"]));

                        if (rowsProductPriceCustomerFees != null)
                            productPrice.ProductPriceCustomerFees = new ProductPriceCustomerFees().ProcessProductPriceDataRows(rowsProductPriceCustomerFees.Where(x => x.Field<int>("ProductPriceID") == (int)dr["ProductPriceID"]));
                    }

                    if (productPrice.ProductPrintPrices != null && productPrice.ProductPrintPrices.Count > 0)
                    {
                        // sort the product print prices so that for the admin page to take the product print price that has the lowest price
                        List<ProductPrintPrice> forStartingPriceSortedProductPrintPrices = new List<ProductPrintPrice>();
                        // Groups print prices by LogoTypeID and orders the groups by their
                        // cheapest entry, keeping the original order inside each group. Example: A
                        // 5, B 3, A 2 has minimum 2 in group A, so A 5 and A 2 move first, then B
                        // 3. Each pass removes at least the chosen entry, so the loop ends; the
                        // emptied source list is then replaced.
                        while (productPrice.ProductPrintPrices.Count > 0)
                        {
                            var minPrice = productPrice.ProductPrintPrices.Min(x => x.Price);
                            var ppp = productPrice.ProductPrintPrices.FirstOrDefault(x => x.Price == minPrice);
                            // ppp is the first entry holding the minimum price, so when two logo
                            // types tie, the one listed first goes first.
                            forStartingPriceSortedProductPrintPrices.AddRange(productPrice.ProductPrintPrices.Where(x => x.LogoTypeID == ppp.LogoTypeID).ToList());
                            productPrice.ProductPrintPrices.RemoveAll(x => x.LogoTypeID == ppp.LogoTypeID);
                        }
                        productPrice.ProductPrintPrices = forStartingPriceSortedProductPrintPrices;
                    }

                    listProductPrices.Add(productPrice);
                }
            }
            return listProductPrices;
        }
        /// <summary>
        /// Same steps as ProcessProductDataRows, except that print prices come from
        /// ProcessProductPriceDataRowsForImport; the VAT rule, the admin-only child lists and the
        /// logo type ordering are the same.
        /// </summary>
        public List<ProductPrice> ProcessProductDataRowsForImport(IEnumerable<DataRow> rowsProductPrices, IEnumerable<DataRow> rowsProductPrintPrices, IEnumerable<DataRow> rowsProductPrintPricesTranslations,
                                                        IEnumerable<DataRow> rowsProductPriceSupplierProfits, IEnumerable<DataRow> rowsProductPriceEvraFenCommissions, IEnumerable<DataRow> rowsProductPriceCustomerFees, string languageCode, bool translations, bool isAdmin, double VATPercentageToInclude)
        {
            int percentagePriceToMake100Percent = 100;

            List<ProductPrice> listProductPrices = new List<ProductPrice>();
            if (rowsProductPrices != null)
            {
                foreach (DataRow dr in rowsProductPrices)
                {
                    ProductPrice productPrice = new ProductPrice { ProductPriceID = (int)dr["ProductPriceID"], MinimumQuantity = (int)dr["MinimumQuantity"], MaximumQuantity = (int)dr["MaximumQuantity"], Price = (decimal)dr["Price"], isFixedPrice = (bool)dr["isFixedPrice"], ProductPricePosition = dr["ProductPricePosition"] != DBNull.Value ? (int?)dr["ProductPricePosition"] : null };

                    if (!isAdmin)
                    {
                        // we need to replace the price with one that has VAT first:
                        productPrice.Price += ((productPrice.Price * (decimal)VATPercentageToInclude) / percentagePriceToMake100Percent);

                        productPrice.Price = Utils.LinkRound(productPrice.Price);

                    }

                    if (rowsProductPrintPrices != null)
                    {
                        productPrice.ProductPrintPrices = (new ProductPrintPrices()).ProcessProductPriceDataRowsForImport(rowsProductPrintPrices.Where(x => x.Field<int>("ProductPriceID") == (int)dr["ProductPriceID"]), rowsProductPrintPricesTranslations.Where(x => x.Field<int>("ProductPriceID") == (int)dr["ProductPriceID"]), languageCode, translations, isAdmin, VATPercentageToInclude);
                    }
                    else
                    {
                        productPrice.ProductPrintPrices = new List<ProductPrintPrice>();
                    }

                    if (isAdmin)
                    {
                        if (rowsProductPriceSupplierProfits != null)
                            productPrice.ProductPriceSupplierProfits = new ProductPriceSupplierProfits().ProcessProductPriceDataRows(rowsProductPriceSupplierProfits.Where(x => x.Field<int>("ProductPriceID") == (int)dr["ProductPriceID"]));

                        if (rowsProductPriceEvraFenCommissions != null)
                            productPrice.ProductPriceEvraFenCommissions = new ProductPriceEvraFenCommissions().ProcessProductPriceDataRows(rowsProductPriceEvraFenCommissions.Where(x => x.Field<int>("ProductPriceID") == (int)dr["ProductPriceID"]));

                        if (rowsProductPriceCustomerFees != null)
                            productPrice.ProductPriceCustomerFees = new ProductPriceCustomerFees().ProcessProductPriceDataRows(rowsProductPriceCustomerFees.Where(x => x.Field<int>("ProductPriceID") == (int)dr["ProductPriceID"]));
                    }

                    if (productPrice.ProductPrintPrices != null && productPrice.ProductPrintPrices.Count > 0)
                    {
                        // sort the product print prices so that for the admin page to take the product print price that has the lowest price
                        List<ProductPrintPrice> forStartingPriceSortedProductPrintPrices = new List<ProductPrintPrice>();
                        // Same logo type grouping as above: groups ordered by their lowest Price,
                        // with the original order kept inside a group.
                        while (productPrice.ProductPrintPrices.Count > 0)
                        {
                            var minPrice = productPrice.ProductPrintPrices.Min(x => x.Price);
                            var ppp = productPrice.ProductPrintPrices.FirstOrDefault(x => x.Price == minPrice);
                            forStartingPriceSortedProductPrintPrices.AddRange(productPrice.ProductPrintPrices.Where(x => x.LogoTypeID == ppp.LogoTypeID).ToList());
                            productPrice.ProductPrintPrices.RemoveAll(x => x.LogoTypeID == ppp.LogoTypeID);
                        }
                        productPrice.ProductPrintPrices = forStartingPriceSortedProductPrintPrices;
                    }

                    listProductPrices.Add(productPrice);
                }
            }
            return listProductPrices;
        }

        /// <summary>
        /// Does not check the input for null and reads no print prices, profits or positions. VAT
        /// is always added and the result is rounded by Utils.LinkRound, whatever the caller's
        /// role.
        /// </summary>
        public List<ProductPrice> ProcessProductPreviewDataRows(IEnumerable<DataRow> rowsProductPrices, double VATPercentageToInclude)
        {
            int percentagePriceToMake100Percent = 100;

            List<ProductPrice> listProductPrices = new List<ProductPrice>();

            foreach (DataRow dr in rowsProductPrices)
            {
                ProductPrice productPrice = new ProductPrice { MinimumQuantity = (int)dr["MinimumQuantity"], MaximumQuantity = (int)dr["MaximumQuantity"], Price = (decimal)dr["Price"], isFixedPrice = (bool)dr["isFixedPrice"]};

                // we need to replace the price with one that has VAT first:
                productPrice.Price += ((productPrice.Price * (decimal)VATPercentageToInclude) / percentagePriceToMake100Percent);

                productPrice.Price = Utils.LinkRound(productPrice.Price);

                try
                {
                    // Preview rows may carry ProductPriceID or ProductionLinePriceID; a missing
                    // column or a DBNull throws here and is swallowed.
                    productPrice.ProductPriceID = (int)dr["ProductPriceID"];
                }
                catch { }

                try
                {
                    // Read second, so when a row has both columns, ProductionLinePriceID wins;
                    // with neither, ProductPriceID keeps its default.
                    productPrice.ProductPriceID = (int)dr["ProductionLinePriceID"];
                }
                catch { }

                listProductPrices.Add(productPrice);
            }
            return listProductPrices;
        }
    }
}
