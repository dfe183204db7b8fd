/*
 * Turns product-price EvraFen commission rows loaded by another query into
 * ProductPriceEvraFenCommission models, one for each row, in input order.
 */
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Web;
using Models;

namespace DataLayer
{
    public class ProductPriceEvraFenCommissions : BaseClass
    {
        #region Public methods
        public ProductPriceEvraFenCommissions()
        { }

        /// <summary>
        /// The ID, CustomerID and EvraFenCommissionPercentage are unboxed directly, so a DBNull in
        /// any of them throws InvalidCastException. The percentage must come back as a double (SQL
        /// float), since unboxing a decimal fails. CustomerName uses ToString, so DBNull gives an
        /// empty string.
        /// </summary>
        public List<ProductPriceEvraFenCommission> ProcessProductPriceDataRows(IEnumerable<DataRow> rowsProductEvraFenCommissions){

            List<ProductPriceEvraFenCommission> productPriceEvraFenCommissions = new List<ProductPriceEvraFenCommission>();

            foreach (DataRow row in rowsProductEvraFenCommissions) {

                ProductPriceEvraFenCommission oProductPriceEvraFenCommission = new ProductPriceEvraFenCommission
                {
                    ProductPriceEvraFenCommissionID = (int)row["ProductPriceEvraFenCommissionID"],
                    CustomerID = (int)row["CustomerID"],
                    CustomerName = row["CustomerName"].ToString(),
                    EvraFenCommissionPercentage = (double)row["EvraFenCommissionPercentage"]
                };

                productPriceEvraFenCommissions.Add(oProductPriceEvraFenCommission);
            }

            return productPriceEvraFenCommissions;
        }
        #endregion
    }
}
