/*
 * Runs a stored procedure with a language code and a NoKg flag and maps each returned row to a
 * ProductAdditionalCostType through FetchReader. The connection comes from the base class's
 * OpenConnection and goes back through CloseConnection whether or not the query succeeds.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Models;

namespace DataLayer
{
	public class ProductAdditionalCostTypes : BaseClass
	{
		public List<ProductAdditionalCostType> getProductAdditionalCostTypes(string languageCode, bool noKg)
		{
			List<ProductAdditionalCostType> resultProductAdditionalCostTypes = new List<ProductAdditionalCostType>();

			SqlConnection conn = OpenConnection();
			try
			{
				// Create Command object
				SqlCommand cmd = conn.CreateCommand();
				cmd.CommandType = System.Data.CommandType.StoredProcedure;
				cmd.CommandText = "[dbo].[GetProductAdditionalCostTypes]";

				// Add parameters
				cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
				cmd.Parameters.Add(new SqlParameter("NoKg", noKg));

				SqlDataReader reader = cmd.ExecuteReader();
				while (reader.Read())
				{
					// Rows are added in the order the reader returns them.
					resultProductAdditionalCostTypes.Add(FetchReader(reader));
				}
				reader.Close();
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				// Runs on success and on failure, so the connection is released even when the
				// reader throws.
				CloseConnection(conn);
			}

			// Returns an empty list when the procedure yields no rows.
			return resultProductAdditionalCostTypes;
		}

		public ProductAdditionalCostType FetchReader(SqlDataReader reader)
		{
			// A NULL name column becomes null, but ID and Code are cast directly, so a NULL in
			// either throws InvalidCastException.
			ProductAdditionalCostType resultProductAdditionalCostType = new ProductAdditionalCostType
            {
                ProductAdditionalCostTypeID = (int)reader["ProductAdditionalCostTypeID"],
                Code = (string)reader["Code"],
                Name = (string)(reader["ProductAdditionalCostTypeName"] == DBNull.Value ? null : reader["ProductAdditionalCostTypeName"].ToString())
            };


            return resultProductAdditionalCostType;
		}
	}
}
