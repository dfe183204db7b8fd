/*
 * Turns product-price supplier profit rows loaded by another query into ProductPriceSupplierProfit
 * models, one for each row, in input order.
 */
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Web;
using Models;

namespace DataLayer
{
    public class ProductPriceSupplierProfits : BaseClass
    {
        #region Public methods
        public ProductPriceSupplierProfits()
        { }

        /// <summary>
        /// The ID, CustomerID and SupplierProfitPercentage are unboxed directly, so DBNull throws
        /// InvalidCastException. The percentage must be stored as a double (SQL float) for the
        /// unboxing to succeed. A DBNull CustomerName becomes an empty string.
        /// </summary>
        public List<ProductPriceSupplierProfit> ProcessProductPriceDataRows(IEnumerable<DataRow> rowsProductPriceSupplierProfits){

            List<ProductPriceSupplierProfit> productPriceSupplierProfits = new List<ProductPriceSupplierProfit>();

            foreach (DataRow row in rowsProductPriceSupplierProfits) {

                ProductPriceSupplierProfit oProductPriceSupplierProfit = new ProductPriceSupplierProfit
                {
                    ProductPriceSupplierProfitID =(int)row["ProductPriceSupplierProfitID"],
                    CustomerID = (int)row["CustomerID"],
                    CustomerName = row["CustomerName"].ToString(),
                    SupplierProfitPercentage = (double)row["SupplierProfitPercentage"]
                };

                productPriceSupplierProfits.Add(oProductPriceSupplierProfit);
            }

            return productPriceSupplierProfits;
        }
        #endregion
    }
}
