/*
 * Maps product-option rows that have already been fetched into model objects; none of these
 * methods opens a connection. ProcessDataRows pairs each option row with the translation rows
 * whose ObjectID equals its ProductOptionID, and uses them to fill the display name. The other two
 * methods map rows that already carry the option name, for products and for order items.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace DataLayer
{
    public class ProductOptions : BaseClass
    {
        public ProductOptions()
        {

        }

        /// <summary>
        /// Process the returned the DataSet and return a list of ProductOption objects
        /// </summary>
        /// <param name="rowsProductOptions">the DataSet rows</param>
        /// <returns>a list of ProductOption objects</returns>
        public List<ProductOption> ProcessDataRows(
                IEnumerable<DataRow> rowsProductOptions,
                IEnumerable<DataRow> rowsProductOptionsTranslations,
                string languageCode,
                bool translations)
        {
            var lstProductOptions = new List<ProductOption>();

            ProductOption iters;

            foreach (DataRow dr in rowsProductOptions)
            {
                ProductOption productOption = new ProductOption();

                productOption.ProductOptionID = (int)dr["ProductOptionID"];

                // When translations is true, every translation row of this option is attached, in
                // all languages. The Name lookup below runs either way.
                if (translations == true)
                {
                    productOption.Translations = new Translations().ProcessDataRows(rowsProductOptionsTranslations.Where(x => (int)x["ObjectID"] == (int)dr["ProductOptionID"]));
                }

                // Example: option 5 with languageCode "fr" takes the PropertyValue of the row with
                // ObjectID 5, LanguageCode "fr" and PropertyName "OptionName". If there is no such
                // row, Name becomes "". An exception during the lookup is caught here, and the
                // option is still added with Name left at its default.
                try
                {
                    DataRow drTranslation = rowsProductOptionsTranslations.Where(x => (int)x["ObjectID"] == (int)dr["ProductOptionID"]
                        && x.Field<string>("LanguageCode") == languageCode
                        && x.Field<string>("PropertyName") == "OptionName").FirstOrDefault();
                    productOption.Name = drTranslation?["PropertyValue"].ToString() ?? "";
                }
                catch
                {

                }

                iters = productOption;
                lstProductOptions.Add(iters);
            }

            return lstProductOptions;
        }

        /// <summary>
        /// Maps product-to-option link rows. ProductOptionID, MOQ and isDefault must be non-null. A
        /// DBNull ProductOptionName gives a null Name, not the empty string that ProcessDataRows
        /// uses.
        /// </summary>
        public List<Product_ProductOption> ProcessProductDataRows(IEnumerable<DataRow> rows)
        {
            var productOptions = new List<Product_ProductOption>();
            foreach (DataRow dr in rows)
            {
                Product_ProductOption productOption = new Product_ProductOption
                {
                    ProductOptionID = (int)dr["ProductOptionID"],
                    MOQ = (int)dr["MOQ"],
                    isDefault = (bool)dr["isDefault"],

                    Name = dr["ProductOptionName"] != DBNull.Value ? dr["ProductOptionName"].ToString() : null
                };

                productOptions.Add(productOption);
            }

            return productOptions;
        }

        /// <summary>
        /// Maps only the ID and the name of options attached to order items. A DBNull name becomes
        /// null.
        /// </summary>
        public List<OrderItem_ProductOption> ProcessOrderItemDataRows(IEnumerable<DataRow> rows)
        {
            var lstProductOptions = new List<OrderItem_ProductOption>();
            foreach (DataRow dr in rows)
            {
                OrderItem_ProductOption productOption = new OrderItem_ProductOption
                {
                    ProductOptionID = (int)dr["ProductOptionID"],

                    Name = dr["ProductOptionName"] != DBNull.Value ? dr["ProductOptionName"].ToString() : null
                };

                lstProductOptions.Add(productOption);
            }

            return lstProductOptions;
        }
    }
}
