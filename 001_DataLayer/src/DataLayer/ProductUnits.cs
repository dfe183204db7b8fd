/*
 * Reads, creates, updates and deletes product units through stored procedures, and each call opens
 * its own connection and closes it in a finally block. Reads fill a DataSet in which the first
 * result set is mapped to the ProductUnits table and the second to Translations. ProcessDataSet
 * then joins the two by ObjectID to build each unit and its name. Writes send translations as a
 * table-valued parameter and turn the procedure's return value into a message or a flag.
 */
using Models;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace DataLayer
{
	public class ProductUnits : BaseClass
	{
		public ProductUnits() { }

		/// <summary>
		/// Passing "all" as languageCode leaves out the LanguageCode parameter, and ProcessDataSet
		/// then resolves names in English. The result is sorted by Name, so units with no matching
		/// translation (null Name) come first.
		/// </summary>
		public List< ProductUnit > getProductUnits( string languageCode, bool translations, bool includeDeleted = false )
		{
			List< ProductUnit > productUnits = new List< ProductUnit >();
			DataSet ds = new DataSet();
			SqlConnection oConn = OpenConnection();

			try
			{
				SqlCommand cmd = oConn.CreateCommand();
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.CommandText = "[dbo].[GetProductUnits]";

				if( languageCode != "all" )
					cmd.Parameters.Add( new SqlParameter( "LanguageCode", languageCode ) );
				cmd.Parameters.Add( new SqlParameter( "IncludeDeleted", includeDeleted ) );

				SqlDataAdapter da = new SqlDataAdapter();
				da.SelectCommand = cmd;
				da.TableMappings.Add( "Table", "ProductUnits" );
				da.TableMappings.Add( "Table1", "Translations" );
				da.Fill( ds );

				productUnits = ProcessDataSet( ds, languageCode, translations ).OrderBy( o => o.Name ).ToList();
			}
			catch( Exception ex )
			{
				throw ex;
			}
			finally
			{
				CloseConnection( oConn );
			}

			return productUnits;
		}

		/// <summary>
		/// Calls the same procedure as getProductUnits, filtered by ProductUnitID, and returns the
		/// first unit, or null when none comes back. IncludeDeleted is not sent here.
		/// </summary>
		public ProductUnit getProductUnit( int productUnitID, string languageCode, bool translations )
		{
			ProductUnit productUnit;
			DataSet ds = new DataSet();
			SqlConnection oConn = OpenConnection();

			try
			{
				SqlCommand cmd = oConn.CreateCommand();
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.CommandText = "[dbo].[GetProductUnits]";
				cmd.Parameters.Add( new SqlParameter( "ProductUnitID", productUnitID ) );

				if( languageCode != "all" )
					cmd.Parameters.Add( new SqlParameter( "LanguageCode", languageCode ) );

				SqlDataAdapter da = new SqlDataAdapter();
				da.SelectCommand = cmd;
				da.TableMappings.Add( "Table", "ProductUnits" );
				da.TableMappings.Add( "Table1", "Translations" );
				da.Fill( ds );

				List< ProductUnit > productUnits = ProcessDataSet( ds, languageCode, translations );

				if( productUnits.Count > 0 )
					productUnit = productUnits.First();
				else productUnit = null;
			}
			catch( Exception ex )
			{
				throw ex;
			}
			finally
			{
				CloseConnection( oConn );
			}

			return productUnit;
		}

		/// <summary>
		/// Reads both the ProductUnits and the Translations tables without a null check, so the
		/// DataSet must carry both, as the table mappings in the two getters arrange.
		/// </summary>
		public List< ProductUnit > ProcessDataSet( DataSet ds, string languageCode, bool translations )
		{
			List< ProductUnit > productUnits = new List< ProductUnit >();
			// A code of "all" in any letter case becomes "en", so names are looked up in English.
			languageCode = ( languageCode.ToLower() == "all" ) ? "en" : languageCode;

			ProductUnit productUnit;
			foreach( DataRow row in ds.Tables[ "ProductUnits" ].Rows )
			{
				productUnit = new ProductUnit()
				{
					ProductUnitID = ( int )row[ "ProductUnitID" ]
				};

				// Product unit translations
				if( translations )
				{
					// Gives each unit every translation row whose ObjectID equals its
					// ProductUnitID, across all languages and properties.
					productUnit.Translations = new Translations().ProcessDataRows( ds.Tables[ "Translations" ].Select( string.Format( "ObjectID = {0}", ( int )row[ "ProductUnitID" ] ) ) );
				}

				// Product unit name
				if( ds.Tables[ "Translations" ].Rows.Count > 0 )
				{
					// Single quotes in the code are doubled to keep the filter expression well
					// formed. For example, unit 5 with code en gives ObjectID = 5 AND LanguageCode
					// = 'en' AND PropertyName = 'ProductUnitName'. With no match, Name stays null.
					DataRow[] foundRows = ds.Tables[ "Translations" ].Select( string.Format( "ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'ProductUnitName'", ( int )row[ "ProductUnitID" ], languageCode.Replace( "'", "''" ) ) );
					if( foundRows.Count() > 0 )
						productUnit.Name = foundRows[ 0 ][ "PropertyValue" ].ToString();
				}
				productUnits.Add( productUnit );
			}

			return productUnits;
		}

		/// <summary>
		/// Returns null for a null unit. Otherwise it returns a message chosen by the procedure's
		/// return value: 0 means success and -1 means a duplicate name. Any other value yields an
		/// empty string, and exceptions are rethrown after the connection is closed.
		/// </summary>
		public string createProductUnit( ProductUnit productUnit )
		{
			if( productUnit == null )
				return null;

			int retVal = 0;
			string errorMessage = string.Empty;
			SqlConnection oConn = OpenConnection();

			try
			{
				SqlCommand cmd = oConn.CreateCommand();
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.CommandText = "[dbo].[CreateProductUnit]";

				if( productUnit.Translations != null )
				{
					DataTable table = new DataTable( "Translations" );
					table.Columns.Add( "TranslationID" );
					table.Columns.Add( "LanguageID" );
					table.Columns.Add( "LanguageCode" );
					table.Columns.Add( "ObjectID" );
					table.Columns.Add( "ObjectType" );
					table.Columns.Add( "PropertyName" );
					table.Columns.Add( "PropertyValue" );
					table.Columns.Add( "ParentUID" );
					table.Columns.Add( "Action" );

					foreach( Translation translation in productUnit.Translations )
					{
						// New rows carry no TranslationID or ObjectID and are all marked "insert".
						// Values must follow the order of the nine columns added above, and empty
						// PropertyValue strings go through Utils.EmptyString2DBNull.
						table.Rows.Add( null, translation.LanguageID, translation.LanguageCode, null, "ProductUnits", translation.PropertyName, Utils.EmptyString2DBNull( translation.PropertyValue ), null, "insert" );
					}

					// The table is sent as a Structured (table-valued) parameter. When
					// Translations is null the parameter is not sent at all.
					SqlParameter parameter = cmd.Parameters.AddWithValue( "TranslationsTableParameter", table );
					parameter.SqlDbType = SqlDbType.Structured;
				}

				//return value parameter
				SqlParameter returnVal = cmd.Parameters.Add( "@ReturnVal", SqlDbType.Int );
				// The procedure's RETURN value is read only after ExecuteNonQuery has run, and it
				// decides the message below.
				returnVal.Direction = ParameterDirection.ReturnValue;

				cmd.ExecuteNonQuery();
				retVal = ( int )returnVal.Value;
			}
			catch( Exception ex )
			{
				errorMessage = ex.Message;
				throw ex;
			}
			finally
			{
				CloseConnection( oConn );
			}

			if( retVal == 0 )
			{
				errorMessage = "Product unit successfully created.";
			}
			else if( retVal == -1 )
			{
				errorMessage = "Product unit with that name already exists. Action aborted.";
			}

			return errorMessage;
		}

		/// <summary>
		/// Works like createProductUnit, with one extra outcome: a return of -2 gives a not-found
		/// message.
		/// </summary>
		public string updateProductUnit( ProductUnit productUnit, int productUnitID )
		{
			if( productUnit == null )
				return null;

			int retVal = 0;
			string errorMessage = string.Empty;
			SqlConnection oConn = OpenConnection();

			try
			{
				SqlCommand cmd = oConn.CreateCommand();
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.CommandText = "[dbo].[UpdateProductUnit]";
				cmd.Parameters.Add( new SqlParameter( "ProductUnitID", productUnitID ) );

				if( productUnit.Translations != null )
				{
					DataTable table = new DataTable( "Translations" );
					table.Columns.Add( "TranslationID" );
					table.Columns.Add( "LanguageID" );
					table.Columns.Add( "LanguageCode" );
					table.Columns.Add( "ObjectID" );
					table.Columns.Add( "ObjectType" );
					table.Columns.Add( "PropertyName" );
					table.Columns.Add( "PropertyValue" );
					table.Columns.Add( "ParentUID" );
					table.Columns.Add( "Action" );

					foreach( Translation translation in productUnit.Translations )
					{
						// Unlike create, rows keep their TranslationID, are tied to productUnitID,
						// and carry each translation's own Action in lower case.
						table.Rows.Add( translation.TranslationID, translation.LanguageID, translation.LanguageCode, productUnitID, "ProductUnits", translation.PropertyName, Utils.EmptyString2DBNull( translation.PropertyValue ), null, translation.Action.ToString().ToLower() );
					}

					SqlParameter parameter = cmd.Parameters.AddWithValue( "TranslationsTableParameter", table );
					parameter.SqlDbType = SqlDbType.Structured;
				}

				//return value parameter
				SqlParameter returnVal = cmd.Parameters.Add( "@ReturnVal", SqlDbType.Int );
				returnVal.Direction = ParameterDirection.ReturnValue;

				cmd.ExecuteNonQuery();
				retVal = ( int )returnVal.Value;
			}
			catch( Exception ex )
			{
				errorMessage = ex.Message;
				throw ex;
			}
			finally
			{
				CloseConnection( oConn );
			}

			if( retVal == 0 )
			{
				errorMessage = "Product unit successfully updated.";
			}
			else if( retVal == -1 )
			{
				errorMessage = "Product unit with that name already exists. Action aborted.";
			}
			else if( retVal == -2 )
			{
				errorMessage = "Product unit not found.";
			}

			return errorMessage;
		}

		/// <summary>
		/// Returns true only when the procedure returns 1. Any other return value gives false, and
		/// exceptions are rethrown.
		/// </summary>
		public bool deleteProductUnit( int productUnitID )
		{
			int retVal = 0;
			SqlConnection oConn = OpenConnection();

			try
			{
				SqlCommand cmd = oConn.CreateCommand();
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.CommandText = "[dbo].[DeleteProductUnit]";
				cmd.Parameters.Add( new SqlParameter( "ProductUnitID", productUnitID ) );
				SqlParameter returnVal = cmd.Parameters.Add( "@ReturnVal", SqlDbType.Int );
				returnVal.Direction = ParameterDirection.ReturnValue;

				cmd.ExecuteNonQuery();
				retVal = ( int )returnVal.Value;
			}
			catch( Exception ex )
			{
				throw ex;
			}
			finally
			{
				CloseConnection( oConn );
			}

			return( retVal == 1 );
		}
	}
}
