/*
 * Turns production-line price customer fee rows loaded by another query into
 * ProductionLinePriceCustomerFee models, one for each row, in input order.
 */
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Web;
using Models;

namespace DataLayer
{
    public class ProductionLinePriceCustomerFees : BaseClass
    {
        #region Public methods
        public ProductionLinePriceCustomerFees()
        { }

        /// <summary>
        /// Unlike the product-price version, this reads no customer name. All three columns are
        /// unboxed directly, so a DBNull throws InvalidCastException. CustomerFeePercentage must
        /// arrive as a double (SQL float), since unboxing any other numeric type fails.
        /// </summary>
        public List<ProductionLinePriceCustomerFee> ProcessProductionLinePriceDataRows(IEnumerable<DataRow> rowsProductionLinePriceCustomerFees){

            List<ProductionLinePriceCustomerFee> productionLinePriceCustomerFees = new List<ProductionLinePriceCustomerFee>();

            foreach (DataRow row in rowsProductionLinePriceCustomerFees) {

                ProductionLinePriceCustomerFee oProductionLinePriceCustomerFee = new ProductionLinePriceCustomerFee
                {
                    ProductionLinePriceCustomerFeeID = (int)row["ProductionLinePriceCustomerFeeID"],
                    CustomerID = (int)row["CustomerID"],
                    CustomerFeePercentage = (double)row["CustomerFeePercentage"]
                };

                productionLinePriceCustomerFees.Add(oProductionLinePriceCustomerFee);
            }

            return productionLinePriceCustomerFees;
        }
        #endregion
    }
}
