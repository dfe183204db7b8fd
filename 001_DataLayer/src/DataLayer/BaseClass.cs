/*
 * Picks a SQL Server connection string from configuration and opens connections with it. The name
 * comes from the request's host: the text before its first hyphen names the entry, with a fixed
 * default name used otherwise. Callers get an open connection and hand it back to CloseConnection.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Configuration;

using Enti = Models;


namespace DataLayer
{
    public class BaseClass
    {
        public BaseClass() { }


        public string GetConnectionString()
        {
            string returnValue;

            // With host "acme-portal.example.com" the entry named "acme" is used; a host with no
            // hyphen, or no current HTTP request, gives null and the default name.
            string customerSubDomain = GetCustomerSubDomain();
            if (customerSubDomain == null)
            {
                returnValue = "EvraFen40Connection";
            }
            else
            {
                returnValue = customerSubDomain;
            }

            // If configuration has no entry by that name, the indexer returns null and ToString
            // throws.
            return ConfigurationManager.ConnectionStrings[returnValue].ToString();
        }

        public string GetCustomerSubDomain()
        {
            string returnValue = null;
            if (HttpContext.Current == null) return returnValue;

            HttpRequest request = HttpContext.Current.Request;

            // Authority keeps any non-default port, but that only changes the last piece, not
            // array[0].
            var array = request.Url.Authority.ToString().ToLower().Split(new char[] { '-' });

            if (array != null && array.Length > 1)
            {
                returnValue = array[0];
            }
            return returnValue;
        }



        private string GetConnectionString(string connectionConfigName)
        {
            return ConfigurationManager.ConnectionStrings[connectionConfigName].ToString();
        }

        /// <summary>
        /// The caller owns the returned open connection and must release it through
        /// CloseConnection.
        /// </summary>
        public SqlConnection OpenConnection()
        {
            SqlConnection cnn = new SqlConnection(GetConnectionString());
            if (cnn.State != ConnectionState.Open)
                cnn.Open();
            return cnn;
        }

        public SqlConnection OpenConnection(string connectionConfigName)
        {
            SqlConnection cnn = new SqlConnection(GetConnectionString(connectionConfigName));
            if (cnn.State != ConnectionState.Open)
                cnn.Open();
            return cnn;
        }

        public void CloseConnection(SqlConnection connection)
        {
            if (connection.State != ConnectionState.Closed)
                connection.Close();
        }
    }
}
