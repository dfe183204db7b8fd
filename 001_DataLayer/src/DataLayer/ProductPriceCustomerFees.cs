/*
 * Turns product-price customer fee rows loaded by another query into ProductPriceCustomerFee
 * models, one for each row, in input order.
 */
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Web;
using Models;

namespace DataLayer
{
    public class ProductPriceCustomerFees : BaseClass
    {
        #region Public methods
        public ProductPriceCustomerFees()
        { }

        /// <summary>
        /// The ID, CustomerID and CustomerFeePercentage are unboxed directly, so DBNull throws. The
        /// percentage must arrive as a double (SQL float), because unboxing another numeric type
        /// fails. A DBNull CustomerName becomes an empty string through ToString.
        /// </summary>
        public List<ProductPriceCustomerFee> ProcessProductPriceDataRows(IEnumerable<DataRow> rowsProductPriceCustomerFees){

            List<ProductPriceCustomerFee> productPriceCustomerFees = new List<ProductPriceCustomerFee>();

            foreach (DataRow row in rowsProductPriceCustomerFees) {

                ProductPriceCustomerFee oProductPriceCustomerFee = new ProductPriceCustomerFee
                {
                    ProductPriceCustomerFeeID = (int)row["ProductPriceCustomerFeeID"],
                    CustomerID = (int)row["CustomerID"],
                    CustomerName = row["CustomerName"].ToString(),
                    CustomerFeePercentage = (double)row["CustomerFeePercentage"]
                };

                productPriceCustomerFees.Add(oProductPriceCustomerFee);
            }

            return productPriceCustomerFees;
        }
        #endregion
    }
}
