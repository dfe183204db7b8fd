/*
 * Reads payment types, localised by a language code, through stored procedures, and shapes fetched
 * data rows into product and customer payment-type entries. Both query methods open a connection,
 * stream rows through FetchReader and pass the connection to CloseConnection in finally. For
 * products, each payment type gets its own payment terms: PaymentTerms maps those rows after they
 * are matched on PaymentTypeID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Models;
using System.Data.SqlClient;

namespace DataLayer
{
    public class PaymentTypes : BaseClass
    {
        public PaymentTypes() : base() { }

        #region PaymentType

        /// <summary>
        /// Returns all payment types GetPaymentTypes yields for languageCode, and an empty list
        /// when there are none.
        /// </summary>
        public List<PaymentType> getPaymentTypes(string languageCode)
        {
            List<PaymentType> paymentTypes = new List<PaymentType>();


            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand command = conn.CreateCommand();
                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.CommandText = "[dbo].[GetPaymentTypes]";
                command.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                SqlDataReader reader = command.ExecuteReader();

                while (reader.Read())
                {
                    paymentTypes.Add(FetchReader(reader));
                }
                reader.Close();
            }
            catch (Exception ex) { throw ex; }
            finally
            {
                CloseConnection(conn);
            }

            return paymentTypes;
        }

        /// <summary>
        /// Leaves UserID and CustomerID out of the call entirely when they are null, so
        /// GetPaymentTypesAvailable may be called with only LanguageCode.
        /// </summary>
        public List<PaymentType> getAvailablePaymentTypes(string languageCode, Nullable<int> userID, Nullable<int> customerID)
        {
            List<PaymentType> paymentTypes = new List<PaymentType>();


            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand command = conn.CreateCommand();
                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.CommandText = "[dbo].[GetPaymentTypesAvailable]";
                command.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                if (userID.HasValue)
                    command.Parameters.Add(new SqlParameter("UserID", userID));
                if (customerID.HasValue)
                    command.Parameters.Add(new SqlParameter("CustomerID", customerID));

                SqlDataReader reader = command.ExecuteReader();

                while (reader.Read())
                {
                    paymentTypes.Add(FetchReader(reader));
                }
                reader.Close();
            }
            catch (Exception ex) { throw ex; }
            finally
            {
                CloseConnection(conn);
            }

            return paymentTypes;
        }

        /// <summary>
        /// Code is cast directly to string and throws on a NULL column, while a NULL
        /// PaymentTypeName becomes a null Name.
        /// </summary>
        public PaymentType FetchReader(SqlDataReader reader)
        {
            PaymentType paymentType = new PaymentType
            {
                PaymentTypeID = (int)reader["PaymentTypeID"],
                Code = (string)reader["Code"],
                Name = reader["PaymentTypeName"] != DBNull.Value ? reader["PaymentTypeName"].ToString() : null
            };

            return paymentType;
        }
        #endregion

        #region PaymentType
        /// <summary>
        /// For each payment-type row, scans every term row and keeps those whose PaymentTypeID
        /// matches. For example, type rows 1 and 2 with term rows for types 1, 1 and 2 give type 1
        /// two terms and type 2 one term. The term sequence is enumerated once per type row, and a
        /// term row with a NULL PaymentTypeID makes Field&lt;int&gt; throw.
        /// </summary>
        public List<Product_PaymentType> ProcessProductDataRows(IEnumerable<DataRow> rowsProductPaymentTypes, IEnumerable<DataRow> rowsProductPaymentTerms)
        {
            List<Product_PaymentType> productPaymentTypes = new List<Product_PaymentType>();

            foreach (DataRow dr in rowsProductPaymentTypes)
            {
                var productPaymentType = new Product_PaymentType
                {
                    PaymentTypeID = (int)dr["PaymentTypeID"],
                    Name = dr["PaymentTypeName"] != DBNull.Value ? dr["PaymentTypeName"].ToString() : null
                };

                productPaymentType.PaymentTerms = new PaymentTerms().ProcessProductDataRows(rowsProductPaymentTerms.Where(x => x.Field<int>("PaymentTypeID") == (int)dr["PaymentTypeID"]));

                productPaymentTypes.Add(productPaymentType);
            }
            return productPaymentTypes;
        }


        /// <summary>
        /// Builds a flat list keyed by CustomerID and PaymentTypeID without attaching payment
        /// terms. A NULL PaymentTypeName becomes a null Name.
        /// </summary>
        public List<Customer_PaymentType> ProcessCustomerDataRows(IEnumerable<DataRow> rowsCustomerPaymentTypes)
        {
            List<Customer_PaymentType> customerPaymentTypes = new List<Customer_PaymentType>();

            foreach (DataRow dr in rowsCustomerPaymentTypes)
            {
                var customerPaymentType = new Customer_PaymentType
                {
                    CustomerID = (int)dr["CustomerID"],
                    PaymentTypeID = (int)dr["PaymentTypeID"],
                    Name = dr["PaymentTypeName"] != DBNull.Value ? dr["PaymentTypeName"].ToString() : null
                };

                customerPaymentTypes.Add(customerPaymentType);
            }
            return customerPaymentTypes;
        }

        #endregion
    }
}
