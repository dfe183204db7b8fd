/*
 * Reads, creates and updates newsletter subscriptions through stored procedures.
 * getNewsSubscribers reads subscriber rows and turns each into a NewsSubcription with FetchReader,
 * which fills only the email address. createNewsSubcription sends only the fields that are set and
 * returns the ID from an output parameter, while updateNewsSubscription reports success from the
 * procedure's return code. Each method gets its connection from OpenConnection and passes it to
 * CloseConnection in a finally block.
 */
namespace DataLayer
{
    using Models;
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;

    public class NewsSubscription : BaseClass
    {
        /// <summary>
        /// Lists subscribers, optionally for one customer. The subscription flag is always added as
        /// a parameter, even when it is null, while the customer ID is added only when it has a
        /// value.
        /// </summary>
        public List<NewsSubcription> getNewsSubscribers(int? customerId, bool? subscription)
        {
            List<NewsSubcription> list = new List<NewsSubcription>();

            SqlConnection conn = base.OpenConnection();
            try
            {
                SqlCommand command = conn.CreateCommand();
                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.CommandText = "[dbo].[GetEmailsforNewsLetters]";
                if (customerId.HasValue)
                    command.Parameters.Add(new System.Data.SqlClient.SqlParameter("CustomerID", customerId));
                command.Parameters.Add(new System.Data.SqlClient.SqlParameter("Subscription", subscription));
                // Rows are read one by one and the reader is closed before the finally block
                // releases the connection.
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    list.Add(FetchReader(reader));
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                base.CloseConnection(conn);
            }
            return list;
        }

        /// <summary>
        /// Returns the new subscription's ID, or null when the subscription is null, when the
        /// procedure reports no ID, or when execution fails.
        /// </summary>
        public int? createNewsSubcription(NewsSubcription subscription)
        {
            if (subscription == null)
                return null;
            int? newID = null;

            SqlConnection conn = base.OpenConnection();
            try
            {
                SqlCommand command = conn.CreateCommand();
                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.CommandText = "[dbo].[CreateNewsLetterSubscription]";

                // Each text field is sent only when it is non-null, so an empty string is still
                // passed on while a null leaves the parameter out.
                if (subscription.Name != null)
                    command.Parameters.Add(new SqlParameter(parameterName: "Name", value: subscription.Name));

                if (subscription.Email != null)
                    command.Parameters.Add(new SqlParameter(parameterName: "Email", value: subscription.Email));

                if (subscription.PhoneNumber != null)
                    command.Parameters.Add(new SqlParameter(parameterName: "PhoneNumber", value: subscription.PhoneNumber));

                if (subscription.CustomerID.HasValue)
                    command.Parameters.Add(new SqlParameter(parameterName: "CustomerID", value: subscription.CustomerID));
                if (subscription.CompanyName != null)
                    command.Parameters.Add(new SqlParameter(parameterName: "CompanyName", value: subscription.CompanyName));

                // The procedure writes the new ID into this output parameter; a DBNull there is
                // turned into a null result.
                SqlParameter @retVal = command.Parameters.Add(new System.Data.SqlClient.SqlParameter("NewsSubscriptionId", System.Data.SqlDbType.Int));
                @retVal.Direction = System.Data.ParameterDirection.Output;
                try
                {
                    // An exception from ExecuteNonQuery is caught here and discarded, so the
                    // method returns null instead of throwing.
                    command.ExecuteNonQuery();

                    newID = Convert.IsDBNull(@retVal.Value) ? null : (int?)@retVal.Value;
                }
                catch
                { }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                base.CloseConnection(conn);
            }
            return newID;
        }

        /// <summary>
        /// Sets the subscription flag for one email and customer.
        /// </summary>
        public bool updateNewsSubscription(string email, int customerId, bool subscription)
        {
            int retValue = 0;

            SqlConnection conn = base.OpenConnection();
            try
            {
                SqlCommand command = conn.CreateCommand();
                command.CommandType = System.Data.CommandType.StoredProcedure;
                
                command.CommandText = "[dbo].[UpdateNewsLetterSubscription]";
                
                command.Parameters.Add(new System.Data.SqlClient.SqlParameter("Email", email));
                command.Parameters.Add(new System.Data.SqlClient.SqlParameter("CustomerID", customerId));
                command.Parameters.Add(new System.Data.SqlClient.SqlParameter("Subscription", subscription));
                // A ReturnValue parameter captures the integer the procedure returns; the method
                // yields true only when that code is exactly 1, so 0 or any other code reads as
                // false.
                System.Data.SqlClient.SqlParameter val = command.Parameters.Add("@ReturnVal", System.Data.SqlDbType.Int);
                val.Direction = System.Data.ParameterDirection.ReturnValue;
                command.ExecuteNonQuery();
                retValue = (int)val.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                base.CloseConnection(conn);
            }
            return retValue == 1;
        }
        /// <summary>
        /// Only Email is copied from the row. A DBNull email becomes an empty string, because
        /// DBNull.ToString() returns "".
        /// </summary>
        public NewsSubcription FetchReader(SqlDataReader reader)
        {
            NewsSubcription item = new NewsSubcription()
            {
                Email = reader["Email"].ToString(),
             
            };
            return item;
        }

    }
}
