/*
 * Maps ADO.NET DataRow sets into cost-option model lists for four uses: a catalogue list with
 * names in one language and optional translations, per-product options, per-production-line
 * options and order-item options. The product and production-line mappers match each option row to
 * its price rows by ProductAdditionalCostOptionID. They then pass those rows to the shared price
 * mapper, which adds VAT and rounds when the caller is not an admin. No state is kept between
 * calls, so the methods can be called in any order.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace DataLayer
{
    public class ProductAdditionalCostOptions : BaseClass
    {
        public ProductAdditionalCostOptions()
        {

        }

        public List<ProductAdditionalCostOption> ProcessDataRows(IEnumerable<DataRow> rowsProductAdditionalCostOptions, IEnumerable<DataRow> rowsProductAdditionalCostOptionsTranslations, string languageCode, bool translations)
        {
            List<ProductAdditionalCostOption> lst = new List<ProductAdditionalCostOption>();
            ProductAdditionalCostOption pacop;

            foreach (DataRow dr in rowsProductAdditionalCostOptions)
            {
                // A DBNull DefaultPrice becomes a null Price, so options without a default price
                // are still listed.
                pacop = new ProductAdditionalCostOption { ProductAdditionalCostOptionID = (int)dr["ProductAdditionalCostOptionID"],Price = dr["DefaultPrice"] == DBNull.Value ? (decimal?)null : (decimal?)dr["DefaultPrice"] };

                // Translations are attached only when the flag is set, using the translation rows
                // whose ObjectID equals this option's ID.
                if (translations) { pacop.Translations = new Translations().ProcessDataRows(rowsProductAdditionalCostOptionsTranslations.Where(x => x.Field<int>("ObjectID") == (int)dr["ProductAdditionalCostOptionID"])); }

                // An empty translation set skips the name lookup, so Name stays unset.
                if (rowsProductAdditionalCostOptionsTranslations.Any())
                {
                    // Takes the first row matching the option ID, the language code and the
                    // property "AdditionalCostOptionName". If no row matches, First throws, the
                    // exception is swallowed, and Name keeps its previous value.
                    try { pacop.Name = rowsProductAdditionalCostOptionsTranslations.Where(x => x.Field<int>("ObjectID") == (int)dr["ProductAdditionalCostOptionID"] && x.Field<string>("LanguageCode") == languageCode && x.Field<string>("PropertyName") == "AdditionalCostOptionName").First()["PropertyValue"].ToString(); } catch { }
                }

                lst.Add(pacop);
            }

            // Sorting uses the default string comparer, so options without a name come first.
            // Options with equal names keep their input order.
            List<ProductAdditionalCostOption> coLst = lst.OrderBy(o => o.Name).ToList();

            return coLst;
        }

        public List<Product_ProductAdditionalCostOption> ProcessProductDataRows(IEnumerable<DataRow> rowsCostOptions, IEnumerable<DataRow> rowsCostOptionsPrices, bool isAdmin, double VATPercentageToInclude)
        {
            List<Product_ProductAdditionalCostOption> coLst = new List<Product_ProductAdditionalCostOption>();
            Product_ProductAdditionalCostOption pacop;
            IEnumerable<DataRow> pcop;

            foreach (DataRow dr in rowsCostOptions)
            {
                pacop = new Product_ProductAdditionalCostOption
                {
                    ProductAdditionalCostOptionID = (int)dr["ProductAdditionalCostOptionID"],
                    Price = dr["Price"] == DBNull.Value ? (decimal?)null : (decimal?)dr["Price"],
                    Name = dr["ProductAdditionalCostOptionName"] != DBNull.Value ? dr["ProductAdditionalCostOptionName"].ToString() : null
                };

                // Price rows with a DBNull CostOptionPriceWithFees are filtered out here. This is
                // required because the price mapper casts that column straight to decimal. If no
                // rows remain, Prices is left unassigned.
                pcop = rowsCostOptionsPrices.Where(x => x.Field<int>("ProductAdditionalCostOptionID") == (int)dr["ProductAdditionalCostOptionID"] && x["CostOptionPriceWithFees"] != DBNull.Value);
                if (pcop.Any()) { pacop.Prices = ProcessProductAdditionalCostOptionDataRows(pcop, isAdmin, VATPercentageToInclude); }

                coLst.Add(pacop);
            }

            return coLst;
        }


        public List<ProductionLine_ProductAdditionalCostOption> ProcessProductionLineDataRows(IEnumerable<DataRow> rowsCostOptions, IEnumerable<DataRow> rowsCostOptionsPrices, double VATPercentageToInclude)
        {
            List<ProductionLine_ProductAdditionalCostOption> coLst = new List<ProductionLine_ProductAdditionalCostOption>();
            ProductionLine_ProductAdditionalCostOption pacop;
            IEnumerable<DataRow> pcop;

            foreach (DataRow dr in rowsCostOptions)
            {
                pacop = new ProductionLine_ProductAdditionalCostOption { ProductAdditionalCostOptionID = (int)dr["ProductAdditionalCostOptionID"], Name = dr["ProductAdditionalCostOptionName"] != DBNull.Value ? dr["ProductAdditionalCostOptionName"].ToString() : null };

                pcop = rowsCostOptionsPrices.Where(x => x.Field<int>("ProductAdditionalCostOptionID") == (int)dr["ProductAdditionalCostOptionID"] && x["CostOptionPriceWithFees"] != DBNull.Value);

                if (pcop.Any())
                {
                    // isAdmin is always false here, so production-line prices always include VAT
                    // and rounding.
                    pacop.Prices = ProcessProductAdditionalCostOptionDataRows(pcop, false, VATPercentageToInclude);
                }

                coLst.Add(pacop);
            }

            return coLst;
        }


        public List<ProductAdditionalCostOptionPrice> ProcessProductAdditionalCostOptionDataRows(IEnumerable<DataRow> rowsProductAdditionalCostOptionPrices, bool isAdmin, double VATPercentageToInclude)
        {
            // Divisor that turns VATPercentageToInclude from a percentage into a fraction.
            int decMult = 100;

            List<ProductAdditionalCostOptionPrice> lst = new List<ProductAdditionalCostOptionPrice>();
            ProductAdditionalCostOptionPrice pacop;

            foreach (DataRow dr in rowsProductAdditionalCostOptionPrices)
            {
                pacop = new ProductAdditionalCostOptionPrice { MinimumQuantity = (int)dr["MinimumQuantity"], MaximumQuantity = (int)dr["MaximumQuantity"], Price = (decimal)dr["CostOptionPriceWithFees"] };

                if (!isAdmin)
                {
                    // Adds VAT on top of the price with fees. For example, 10.00 with 21 gives
                    // 10.00 + 10.00 * 21 / 100 = 12.10 before rounding. The double percentage is
                    // converted to decimal first.
                    pacop.Price += (decimal?)((decimal?)pacop.Price * (decimal)VATPercentageToInclude / (decimal)decMult);

                    // Only non-admin prices pass through Utils.LinkRound. Admin prices stay
                    // exactly as stored, without VAT.
                    pacop.Price = Utils.LinkRound(pacop.Price);
                }

                lst.Add(pacop);
            }



            return lst;
        }

        public List<OrderItem_ProductAdditionalCostOption> ProcessOrderItemDataRows(IEnumerable<DataRow> rows)
        {
            List<OrderItem_ProductAdditionalCostOption> pacoLst = new List<OrderItem_ProductAdditionalCostOption>();
            OrderItem_ProductAdditionalCostOption paco;

            foreach (DataRow dr in rows)
            {
                // A DBNull CostOptionPrice maps to a null Price rather than failing the cast.
                paco = new OrderItem_ProductAdditionalCostOption { ProductAdditionalCostOptionID = (int)dr["ProductAdditionalCostOptionID"],Price = dr["CostOptionPrice"] == DBNull.Value? (decimal?)null : (decimal?)dr["CostOptionPrice"] };

                // The try keeps the row even if the result set lacks this column. Indexing a
                // missing column throws, and Name is then left unset.
                try { paco.Name = dr["ProductAdditionalCostOptionName"] != DBNull.Value ? dr["ProductAdditionalCostOptionName"].ToString() : null; } catch{ }

                pacoLst.Add(paco);
            }

            return pacoLst;
        }
    }
}
