/*
 * Reads production line states for a language, and records an order item state on a production
 * line. Both go through stored procedures on a connection that is closed in a finally block.
 * Optional filters are sent only when they have values, and FetchReader turns each reader row into
 * a ProductionLineState.
 */
using Newtonsoft.Json;
using Models;
using System;
using System.Collections.Generic;
using System.Web;
using System.Data;
using System.Data.SqlClient;

namespace DataLayer
{
	public class ProductionLineStates : BaseClass
	{
		public ProductionLineStates() { }

		/// <summary>
		/// showCounts only changes how names are built and is not sent to the procedure. When it is
		/// true, the result must still include a NumOfPLs column for FetchReader.
		/// </summary>
		public List< ProductionLineState> getProductionLineStates(
			string languageCode,
			bool showCounts,
			int? customerID,
			int? userSupplierID,
			int? userUndersupplierID,
			bool? includChildShopOrders
		)
		{
			List< ProductionLineState > productionLineStates = new List< ProductionLineState >();

			SqlConnection oConn = OpenConnection();

			try
			{
				SqlCommand cmd = oConn.CreateCommand();
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.CommandText = "[dbo].[GetProductionLineStates]";
				cmd.Parameters.Add( new SqlParameter( "LanguageCode", languageCode ) );

				if ( customerID.HasValue) cmd.Parameters.Add( new SqlParameter( "CustomerID", customerID ) );
				if ( userSupplierID.HasValue) cmd.Parameters.Add( new SqlParameter( "UserSupplierID", userSupplierID ) );
				if ( userUndersupplierID.HasValue) cmd.Parameters.Add( new SqlParameter( "UserUndersupplierID", userUndersupplierID ) );
				if ( includChildShopOrders.HasValue) cmd.Parameters.Add( new SqlParameter( "includChildShopOrders", includChildShopOrders ) );

				SqlDataReader reader = cmd.ExecuteReader();
				while ( reader.Read())
				{
					productionLineStates.Add( FetchReader( reader, showCounts ) );
				}
				reader.Close();
			}
			catch( Exception ex )
			{
				throw ex;
			}
			finally
			{
				CloseConnection( oConn );
			}

			return productionLineStates;
		}

		/// <summary>
		/// With showCounts, the count is appended to the name. For example, a StateName of Cutting
		/// with NumOfPLs 3 becomes "Cutting (3)", and a null StateName becomes " (3)".
		/// </summary>
		public ProductionLineState FetchReader(SqlDataReader reader, bool showCounts )
		{
			ProductionLineState productionLineState = new ProductionLineState()
			{
				ProductionLineStateID = ( int )reader[ "ProductionLineStateID" ],
				StateCode = ( string )reader[ "StateCode" ],
				StateName = ( reader[ "StateName" ] != DBNull.Value ? reader[ "StateName" ].ToString() : null )
			};

			if ( showCounts )
			{
				productionLineState.StateName = productionLineState.StateName + " (" + reader[ "NumOfPLs" ].ToString() + ")";
			}

			return productionLineState;
		}

		public DataSet enterProductionLineStates( int productionLineId, int orderItemStateId, dynamic properties)
		{
			DataSet ds = new DataSet();
			SqlConnection oConn = OpenConnection();

			try
			{
				SqlCommand cmd = oConn.CreateCommand();
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.CommandText = "[dbo].[EnterProductionLineOrderItemState]";
				cmd.Parameters.Add( new SqlParameter( "ProductionLineID", productionLineId ) );
				cmd.Parameters.Add( new SqlParameter( "OrderItemStateID", orderItemStateId ) );
				// properties is serialized to compact JSON with null members dropped. Its
				// StateOptionCode is also sent on its own as a string, resolved at run time
				// through dynamic binding. The procedure's full output is returned as an untyped
				// DataSet.
				cmd.Parameters.Add( new SqlParameter("Properties", JsonConvert.SerializeObject(properties, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }) ) );
				cmd.Parameters.Add( new SqlParameter("OrderItemStateOptionCode", (string)properties.StateOptionCode ) );

				SqlDataAdapter da = new SqlDataAdapter();
				da.SelectCommand = cmd;
				da.Fill(ds);
			}
			catch(Exception ex)
			{
				throw ex;
			}
			finally
			{
				CloseConnection(oConn);
			}

			return ds;
		}
	}
}
