/*
 * Loads a customer type's currency exchange rate lists through a stored procedure. Its two result
 * sets are filled into a DataSet under fixed table names, and ProcessDataSet turns that DataSet
 * into model objects.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Models;
using System.Data.SqlClient;

namespace DataLayer
{
    public partial class CurrencyExchangeRates : BaseClass
    {


        public CurrencyExchangeRates(SqlConnection Connection, SqlTransaction Transaction) : base() { }

        public List<CurrencyExchangeRateList> GetCurrencyExchangeRateLists(int customerTypeID)
        {
            DataSet dataSet = new DataSet();
            SqlConnection SQLConnection = OpenConnection();
            SqlCommand SQLCommand = new SqlCommand();
            SqlDataAdapter SQLDataAdapter = new SqlDataAdapter();
            List<CurrencyExchangeRateList> CurrencyExchangeRateLists = new List<CurrencyExchangeRateList>();

            try
            {
                SQLCommand = SQLConnection.CreateCommand();
                SQLCommand.CommandType = CommandType.StoredProcedure;
                SQLCommand.CommandText = "[dbo].[GetCurrencyExchangeRateLists]";
                SQLCommand.Parameters.Add(new SqlParameter("CustomerTypeID", customerTypeID));

                SQLDataAdapter.SelectCommand = SQLCommand;
                // The adapter names the first result set Table and the second Table1. These
                // mappings rename them CurrencyExchangeRateLists and CurrencyExchangeRates, so the
                // procedure must return them in that order.
                SQLDataAdapter.TableMappings.Add("Table", "CurrencyExchangeRateLists");
                SQLDataAdapter.TableMappings.Add("Table1", "CurrencyExchangeRates");

                SQLDataAdapter.Fill(dataSet);

                CurrencyExchangeRateLists = ProcessDataSet(dataSet);

                return CurrencyExchangeRateLists;
            }
            catch (Exception exception)
            {
                throw exception;
            }
            finally
            {
                // This runs after a normal return and after a rethrown exception, so the
                // connection from OpenConnection is closed either way.
                CloseConnection(SQLConnection);
            }
        }

    }
}
