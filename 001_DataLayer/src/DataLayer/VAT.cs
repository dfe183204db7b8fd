/*
 * Works with VAT data through stored procedures: it looks up the rate for one customer country,
 * lists rates with their validity periods, and creates new rates. getVAT reads a single row with a
 * SqlDataReader and FetchReader. getVATRates fills a DataSet whose first table is mapped to
 * "VATRates" for ProcessDataSet. Each method passes its connection to CloseConnection in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Models;
using System.Data;

namespace DataLayer
{
    public class VAT : BaseClass
    {
        public VAT()
            : base()
        {

        }

        /// <summary>
        /// Returns the VAT for vatRequest.CustomerCountry, or null when the procedure returns no
        /// row; if several rows come back, only the first is read. Date is sent only when it is
        /// set. vatRequest must not be null.
        /// </summary>
        public VATResponse getVAT(string languageCode, VATRequest vatRequest)
        {
            VATResponse vatResponse = null;

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetVAT]";
                cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                cmd.Parameters.Add(new SqlParameter("CustomerCountryAlpha2Code", vatRequest.CustomerCountry));

                if (vatRequest.Date != null)
                    cmd.Parameters.Add(new SqlParameter("Date", vatRequest.Date));

                SqlDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    vatResponse = FetchReader(reader);
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return vatResponse;
        }

        /// <summary>
        /// Maps the reader's current row, so the caller must already have called Read. A NULL
        /// VATPercentage becomes null; any other value must be a double, because it is cast
        /// directly.
        /// </summary>
        public VATResponse FetchReader(SqlDataReader reader)
        {
            VATResponse vatResponse = new VATResponse()
            {
                VATCountry = reader["CountryName"].ToString(),
                VATPercentage = reader["VATPercentage"] == DBNull.Value ? null : (double?)reader["VATPercentage"]
            };

            return vatResponse;
        }

        /// <summary>
        /// Sends history as 1 or 0. date and countryAlpha2Code are added only when they are
        /// non-null, so a missing value sends no parameter.
        /// </summary>
        public List<VATRate> getVATRates(string languageCode, DateTime? date, bool history, string countryAlpha2Code)
        {
            List<VATRate> vatRates = new List<VATRate>();
            DataSet ds = new DataSet();

            SqlConnection con = OpenConnection();
            try
            {
                SqlCommand cmd = con.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetVATRates]";
                cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                cmd.Parameters.Add(new SqlParameter("History", history ? 1 : 0));

                if (date != null)
                    cmd.Parameters.Add(new SqlParameter("Date", date));

                if (countryAlpha2Code != null)
                    cmd.Parameters.Add(new SqlParameter("CountryAlpha2Code", countryAlpha2Code));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                da.TableMappings.Add("Table", "VATRates");
                da.Fill(ds);

                vatRates = ProcessDataSet(ds);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(con);
            }

            return vatRates;
        }

        /// <summary>
        /// Every column except the two strings is cast directly, so VATRateID, Percentage,
        /// ValidFrom and ValidTo must be non-null in every row.
        /// </summary>
        public List<VATRate> ProcessDataSet(DataSet ds)
        {
            List<VATRate> vrList = new List<VATRate>();
            VATRate vr;

            foreach (DataRow dr in ds.Tables["VATRates"].Rows)
            {
                vr = new VATRate
                {
                    VATRateID = (int)dr["VATRateID"],
                    CountryAlpha2Code = dr["CountryAlpha2Code"].ToString(),
                    CountryName = dr["CountryName"].ToString(),
                    Percentage = (double)dr["Percentage"],
                    ValidFrom = (DateTime)dr["ValidFrom"],
                    ValidTo = (DateTime)dr["ValidTo"]
                };

                vrList.Add(vr);
            }

            return vrList;
        }

        /// <summary>
        /// Creates a rate and reports success as whether the procedure set the VATRateID output to
        /// a non-DBNull value; the new ID itself is not returned. The country code is uppercased
        /// before sending, so "se" is sent as "SE". A null vatRate returns false without calling
        /// the database, and a null CountryAlpha2Code throws at ToUpper.
        /// </summary>
        public bool createVATRate(VATRate vatRate)
        {
            if (vatRate == null)
                return false;

            int? id = null;
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CreateVATRate]";
                cmd.Parameters.Add(new SqlParameter("CountryAlpha2Code", vatRate.CountryAlpha2Code.ToUpper()));
                cmd.Parameters.Add(new SqlParameter("Percentage", vatRate.Percentage));


                SqlParameter idParam = cmd.Parameters.Add(new SqlParameter("VATRateID", SqlDbType.Int));
                idParam.Direction = System.Data.ParameterDirection.Output;

                cmd.ExecuteNonQuery();

                id = Convert.IsDBNull(idParam.Value) ? (int?)null : (int)idParam.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return id != null;
        }
    }
}
