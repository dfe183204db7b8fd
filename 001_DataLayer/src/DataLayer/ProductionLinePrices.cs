/*
 * Builds ProductionLinePrice objects from price rows, adding VAT to each price and optionally
 * rounding it. When asked, it also attaches print prices, supplier profits, commissions and
 * customer fees, each filtered to that price's ProductionLinePriceID and built by its own class. A
 * null row set leaves that collection unassigned, except print prices, which become an empty list.
 * Finally, print prices are reordered so that entries sharing a LogoTypeID stay together, with
 * groups ordered by their cheapest price.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using Models;
using System.Data;

namespace DataLayer
{
    public class ProductionLinePrices: BaseClass
    {
        public ProductionLinePrices()
        {

        }
        
        public List<ProductionLinePrice> ProcessProductionLineDataRows(IEnumerable<DataRow> rowsProductionLinePrices, IEnumerable<DataRow> rowsProductionLinePrintPrices, 
            IEnumerable<DataRow> rowsProductionLinePriceSupplierProfits, IEnumerable<DataRow> rowsProductionLinePriceEvraFenCommissions, IEnumerable<DataRow> rowsProductionLinePriceCustomerFees,
            bool processProductionLinePrintPricesAndFees, double VATPercentageToInclude, bool linkRoundPrices)
        {
            // Divisor that turns VATPercentageToInclude from a percentage into a fraction.
            int percentage = 100;

            List<ProductionLinePrice> productionLinePrices = new List<ProductionLinePrice>();
            ProductionLinePrice productionLinePrice;
            foreach(DataRow dr in rowsProductionLinePrices)
            {
                productionLinePrice = new ProductionLinePrice()
                {
                    ProductionLinePriceID = (int)dr["ProductionLinePriceID"],
                    MinimumQuantity = (int)dr["MinimumQuantity"],
                    MaximumQuantity = (int)dr["MaximumQuantity"],
                    Price = (decimal)dr["Price"],
                    isFixedPrice = (bool)dr["isFixedPrice"],
                    ProductPricePosition = (dr["ProductPricePosition"] != DBNull.Value ? (int?)dr["ProductPricePosition"] : null)
                };

                // Example: a Price of 50 with VAT 24 gives 50 + 50 × 24 / 100 = 62, while a VAT of
                // 0 leaves the price unchanged. The double VAT is converted to decimal before
                // multiplying.
                productionLinePrice.Price = productionLinePrice.Price + (productionLinePrice.Price * (decimal)VATPercentageToInclude) / percentage;

                if (linkRoundPrices)
                {
                    // Rounding runs after VAT is added, so it applies to the gross price.
                    productionLinePrice.Price = Utils.LinkRound(productionLinePrice.Price);
                }

                // When false, none of the child collections are assigned here.
                if (processProductionLinePrintPricesAndFees)
                {
                    // The same VAT and rounding settings are passed down to the print price rows.
                    if (rowsProductionLinePrintPrices != null)
                        productionLinePrice.ProductionLinePrintPrices = new ProductionLinePrintPrices().ProcessProductionLinePriceDataRows(rowsProductionLinePrintPrices.Where(x => x.Field<int>("ProductionLinePriceID") == (int)dr["ProductionLinePriceID"]), VATPercentageToInclude, linkRoundPrices);
                    else
                        productionLinePrice.ProductionLinePrintPrices = new List<ProductionLinePrintPrice>();

                    if (rowsProductionLinePriceSupplierProfits != null)
                        productionLinePrice.ProductionLinePriceSupplierProfits = new ProductionLinePriceSupplierProfits().ProcessProductionLinePriceDataRows(rowsProductionLinePriceSupplierProfits.Where(x => x.Field<int>("ProductionLinePriceID") == (int)dr["ProductionLinePriceID"]));

                    if (rowsProductionLinePriceEvraFenCommissions != null)
                        productionLinePrice.ProductionLinePriceEvraFenCommissions = new ProductionLinePriceEvraFenCommissions().ProcessProductionLinePriceDataRows(rowsProductionLinePriceEvraFenCommissions.Where(x => x.Field<int>("ProductionLinePriceID") == (int)dr["ProductionLinePriceID"]));

                    if (rowsProductionLinePriceCustomerFees != null)
                        productionLinePrice.ProductionLinePriceCustomerFees = new ProductionLinePriceCustomerFees().ProcessProductionLinePriceDataRows(rowsProductionLinePriceCustomerFees.Where(x => x.Field<int>("ProductionLinePriceID") == (int)dr["ProductionLinePriceID"]));
                }

                //First sort the ProductionLinePrintPrices in ascending order
                if (productionLinePrice.ProductionLinePrintPrices != null && productionLinePrice.ProductionLinePrintPrices.Count > 0)
                {
                    decimal? minPrice;
                    ProductionLinePrintPrice plpp;
                    List<ProductionLinePrintPrice> sortedList = new List<ProductionLinePrintPrice>();
                    // Each pass takes the cheapest remaining print price and moves every entry
                    // with its LogoTypeID to sortedList, keeping their existing order, then
                    // removes them. The loop ends because each pass removes at least that entry.
                    // Example: (logo 1, 10), (logo 2, 5), (logo 1, 20) becomes (logo 2, 5), (logo
                    // 1, 10), (logo 1, 20).
                    while (productionLinePrice.ProductionLinePrintPrices.Count > 0)
                    {
                        minPrice = productionLinePrice.ProductionLinePrintPrices.Min(x => x.Price);
                        plpp = productionLinePrice.ProductionLinePrintPrices.FirstOrDefault(x => x.Price == minPrice);                        
                        sortedList.AddRange(productionLinePrice.ProductionLinePrintPrices.Where(x => x.LogoTypeID == plpp.LogoTypeID).ToList());                        
                        productionLinePrice.ProductionLinePrintPrices.RemoveAll(x => x.LogoTypeID == plpp.LogoTypeID);
                    }

                    // RemoveAll has emptied the original list, so it is replaced by the reordered
                    // one.
                    productionLinePrice.ProductionLinePrintPrices = sortedList;
                }

                productionLinePrices.Add(productionLinePrice);
            }

            return productionLinePrices;
        }
    }
}
