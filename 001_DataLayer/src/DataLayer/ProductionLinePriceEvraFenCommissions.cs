/*
 * Turns production-line price EvraFen commission rows loaded by another query into
 * ProductionLinePriceEvraFenCommission models, one for each row, in input order.
 */
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Web;
using Models;

namespace DataLayer
{
    public class ProductionLinePriceEvraFenCommissions : BaseClass
    {
        #region Public methods
        public ProductionLinePriceEvraFenCommissions()
        { }

        /// <summary>
        /// Only the ID, CustomerID and EvraFenCommissionPercentage are read; unlike the
        /// product-price version, no customer name is read. Each is unboxed directly, so DBNull
        /// throws InvalidCastException. The percentage column must hold a double (SQL float),
        /// because unboxing a decimal into double fails.
        /// </summary>
        public List<ProductionLinePriceEvraFenCommission> ProcessProductionLinePriceDataRows(IEnumerable<DataRow> rowsProductionLinePriceEvraFenCommissions){

            List<ProductionLinePriceEvraFenCommission> productionLinePriceEvraFenCommissions = new List<ProductionLinePriceEvraFenCommission>();

            foreach (DataRow row in rowsProductionLinePriceEvraFenCommissions) {

                ProductionLinePriceEvraFenCommission oProductionLinePriceEvraFenCommission = new ProductionLinePriceEvraFenCommission
                {
                    ProductionLinePriceEvraFenCommissionID = (int)row["ProductionLinePriceEvraFenCommissionID"],
                    CustomerID = (int)row["CustomerID"],
                    EvraFenCommissionPercentage = (double)row["EvraFenCommissionPercentage"]
                };

                productionLinePriceEvraFenCommissions.Add(oProductionLinePriceEvraFenCommission);
            }

            return productionLinePriceEvraFenCommissions;
        }
        #endregion
    }
}
