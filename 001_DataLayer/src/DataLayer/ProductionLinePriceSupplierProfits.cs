/*
 * Turns production-line price supplier profit rows loaded by another query into
 * ProductionLinePriceSupplierProfit models, one for each row, in input order.
 */
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Web;
using Models;

namespace DataLayer
{
    public class ProductionLinePriceSupplierProfits : BaseClass
    {
        #region Public methods
        public ProductionLinePriceSupplierProfits()
        { }

        /// <summary>
        /// No customer name is read here, unlike the product-price version. The ID, CustomerID and
        /// SupplierProfitPercentage are unboxed directly, so a DBNull throws InvalidCastException.
        /// The percentage must be stored as a double (SQL float) for the unboxing to succeed.
        /// </summary>
        public List<ProductionLinePriceSupplierProfit> ProcessProductionLinePriceDataRows(IEnumerable<DataRow> rowsProductionLinePriceSupplierProfits){

            List<ProductionLinePriceSupplierProfit> productionLinePriceSupplierProfits = new List<ProductionLinePriceSupplierProfit>();

            foreach (DataRow row in rowsProductionLinePriceSupplierProfits) {

                ProductionLinePriceSupplierProfit oProductionLinePriceSupplierProfit = new ProductionLinePriceSupplierProfit
                {
                    ProductionLinePriceSupplierProfitID =(int)row["ProductionLinePriceSupplierProfitID"],
                    CustomerID = (int)row["CustomerID"],
                    SupplierProfitPercentage = (double)row["SupplierProfitPercentage"]
                };

                productionLinePriceSupplierProfits.Add(oProductionLinePriceSupplierProfit);
            }

            return productionLinePriceSupplierProfits;
        }
        #endregion
    }
}
