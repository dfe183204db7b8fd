/*
 * Turns payment-term data rows into product payment-term entries. PaymentTypes calls it with the
 * rows that belong to one payment type.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Models;
using System.Data.SqlClient;

namespace DataLayer
{
    public class PaymentTerms : BaseClass
    {
        public PaymentTerms():base() { }

        

        /// <summary>
        /// PaymentTermID must be non-null or the cast throws. A DBNull PaymentTermName becomes a
        /// null Name instead of an empty string.
        /// </summary>
        public List<Product_PaymentTerm> ProcessProductDataRows(IEnumerable<DataRow> rows)
        {
            List<Product_PaymentTerm> productPaymentTerms = new List<Product_PaymentTerm>();

            foreach (DataRow dr in rows)
            {
                productPaymentTerms.Add(new Product_PaymentTerm
                {
                    PaymentTermID = (int)dr["PaymentTermID"],
                    Name = dr["PaymentTermName"] != DBNull.Value ? dr["PaymentTermName"].ToString() : null
                });
            }
            return productPaymentTerms;
        }


    }
}
