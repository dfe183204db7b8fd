/*
 * Writes DHL shipping rate data and order item tracking rows to SQL Server through stored
 * procedures, and reads back the origin address and content type recorded for an order item. Each
 * method opens its own connection from the base class, builds a stored procedure command with
 * named parameters, runs it, and passes the connection to CloseConnection in a finally block on
 * both success and failure. The two rate inserts turn blank origin fields into empty strings
 * before sending them, while the tracking insert passes every argument through unchanged. No state
 * is shared between calls, so the methods can be called in any order.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Models;

namespace DataLayer
{
    /// <summary>
    /// Derives from BaseClass for its OpenConnection and CloseConnection helpers and holds no
    /// fields of its own.
    /// </summary>
    public class DHLRateResponse: BaseClass
    {
        /// <summary>
        /// Stores a full DHL rate exchange (raw cart response, request and response text) with the
        /// chosen cost, service type, weight and origin contact details. It returns the value
        /// ExecuteNonQuery reports, the count of rows affected, which ADO.NET gives as -1 when the
        /// procedure suppresses row counts. It never returns null, because ret is assigned whenever
        /// the command succeeds and an exception propagates otherwise.
        /// </summary>
        public int? InsertDHLRateResponse(string DHLCartResponse, string DHLRateRequest, string DHLRateResponse, double DHLtransporationCost, string DHLtransporationType, string DHLRateWeight, string OriginAddress, string OriginCity, string OriginPostalCode, string OriginCountry, string OriginPhoneNumber, string OriginPersonName, string OriginCompanyName)
        {
            int? ret = null;
            SqlConnection cn = OpenConnection();
            try
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[InsertDHLRateResponse]";
                // The raw request and response strings and the weight are sent as given, without
                // the blank-to-empty conversion applied to the origin fields below.
                cmd.Parameters.Add(new SqlParameter("DHLCartResponse", DHLCartResponse));
                cmd.Parameters.Add(new SqlParameter("DHLRateRequest", DHLRateRequest));
                cmd.Parameters.Add(new SqlParameter("DHLRateResponse", DHLRateResponse));
                // Here the cost is a double, whereas InsertDHLRateAmountWithOrderID takes a
                // nullable decimal for the same procedure parameter name.
                cmd.Parameters.Add(new SqlParameter("DHLtransporationCost", DHLtransporationCost));
                cmd.Parameters.Add(new SqlParameter("DHLtransporationType", DHLtransporationType));
                cmd.Parameters.Add(new SqlParameter("DHLRateWeight", DHLRateWeight));
                // Null, empty or whitespace-only origin values are replaced with an empty string,
                // so an OriginCity of "   " is stored as "" rather than as spaces; non-blank
                // values are sent untrimmed.
                cmd.Parameters.Add(new SqlParameter("OriginAddress", string.IsNullOrWhiteSpace(OriginAddress) ? "" : OriginAddress));
                cmd.Parameters.Add(new SqlParameter("OriginCity", string.IsNullOrWhiteSpace(OriginCity) ? "" : OriginCity));
                cmd.Parameters.Add(new SqlParameter("OriginPostalCode", string.IsNullOrWhiteSpace(OriginPostalCode) ? "" : OriginPostalCode));
                cmd.Parameters.Add(new SqlParameter("OriginCountry", string.IsNullOrWhiteSpace(OriginCountry) ? "" : OriginCountry));
                cmd.Parameters.Add(new SqlParameter("OriginPhoneNumber", string.IsNullOrWhiteSpace(OriginPhoneNumber) ? "" : OriginPhoneNumber));
                cmd.Parameters.Add(new SqlParameter("OriginPersonName", string.IsNullOrWhiteSpace(OriginPersonName) ? "" : OriginPersonName));
                cmd.Parameters.Add(new SqlParameter("OriginCompanyName", string.IsNullOrWhiteSpace(OriginCompanyName) ? "" : OriginCompanyName));
                ret = cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                CloseConnection(cn);
            }
            return ret;
        }

        /// <summary>
        /// Records only the selected DHL cost and service type against an order item, with the same
        /// origin fields as InsertDHLRateResponse, and returns the rows-affected value from
        /// ExecuteNonQuery.
        /// </summary>
        public int? InsertDHLRateAmountWithOrderID(decimal? DHLtransporationCost, string DHLtransporationType,int? OrderItemID, string OriginAddress, string OriginCity, string OriginPostalCode, string OriginCountry, string OriginPhoneNumber, string OriginPersonName, string OriginCompanyName)
        {
            int? ret = null;
            SqlConnection cn = OpenConnection();
            try
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[InsertDHLRateAmountWithOrderID]";
                // A null, zero or negative cost is sent as 0.00: comparing a null decimal? with 0
                // yields false, so null becomes 0.00, -3.50 becomes 0.00, and 12.75 is sent as
                // 12.75.
                cmd.Parameters.Add(new SqlParameter("DHLtransporationCost", DHLtransporationCost > 0 ? DHLtransporationCost : 0.00m));
                // Unlike the origin fields, the service type is checked with IsNullOrEmpty, so a
                // whitespace-only type such as " " is sent as is while null becomes an empty
                // string.
                cmd.Parameters.Add(new SqlParameter("DHLtransporationType", !string.IsNullOrEmpty(DHLtransporationType) ? DHLtransporationType : ""));
                // A missing order item id is sent as 0 rather than as a database null.
                cmd.Parameters.Add(new SqlParameter("OrderItemID",!OrderItemID.HasValue ? 0 : OrderItemID));
                cmd.Parameters.Add(new SqlParameter("OriginAddress", string.IsNullOrWhiteSpace(OriginAddress) ? "" : OriginAddress));
                cmd.Parameters.Add(new SqlParameter("OriginCity", string.IsNullOrWhiteSpace(OriginCity) ? "" : OriginCity));
                cmd.Parameters.Add(new SqlParameter("OriginPostalCode", string.IsNullOrWhiteSpace(OriginPostalCode) ? "" : OriginPostalCode));
                cmd.Parameters.Add(new SqlParameter("OriginCountry", string.IsNullOrWhiteSpace(OriginCountry) ? "" : OriginCountry));
                cmd.Parameters.Add(new SqlParameter("OriginPhoneNumber", string.IsNullOrWhiteSpace(OriginPhoneNumber) ? "" : OriginPhoneNumber));
                cmd.Parameters.Add(new SqlParameter("OriginPersonName", string.IsNullOrWhiteSpace(OriginPersonName) ? "" : OriginPersonName));
                cmd.Parameters.Add(new SqlParameter("OriginCompanyName", string.IsNullOrWhiteSpace(OriginCompanyName) ? "" : OriginCompanyName));
                ret = cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                CloseConnection(cn);
            }
            return ret;
        }

        /// <summary>
        /// To get OrignAddress Details
        /// </summary>
        /// <param name="OrderItemID"></param>
        /// <returns></returns>

        public Models.TransportationServiceDetails DHLTransporationServiceType(int? OrderItemID)
        {
            var DHLContentType = string.Empty;
            // A new TransportationServiceDetails is returned even when the procedure yields no
            // row, so callers get an object with unset properties rather than null.
            Models.TransportationServiceDetails transportation = new Models.TransportationServiceDetails();
            DataTable dsDHL = new DataTable();

            SqlConnection cn = OpenConnection();
            try
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetTransportationServiceType]";
                cmd.Parameters.Add(new SqlParameter("OrderItemID", OrderItemID));
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dsDHL);
                // Only the first row is read and any further rows are ignored; ToString on a
                // column holding a database null yields an empty string, so null columns come back
                // as "".
                if(dsDHL.Rows.Count != 0)
                {
                    transportation.DHLContentType = dsDHL.Rows[0]["DHLContentType"].ToString();
                    transportation.OriginAddress = dsDHL.Rows[0]["OriginAddress"].ToString();
                    transportation.OriginCity = dsDHL.Rows[0]["OriginCity"].ToString();
                    transportation.OriginPostalCode = dsDHL.Rows[0]["OriginPostalCode"].ToString();
                    transportation.OriginCountry = dsDHL.Rows[0]["OriginCountry"].ToString();
                    transportation.OriginPhoneNumber = dsDHL.Rows[0]["OriginPhoneNumber"].ToString();
                    transportation.OriginPersonName = dsDHL.Rows[0]["OriginPersonName"].ToString();
                    transportation.OriginCompanyName = dsDHL.Rows[0]["OriginCompanyName"].ToString();


                }

            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                CloseConnection(cn);
            }

            return transportation;
        }

        /// <summary>
        /// Passes all twenty arguments to InsertUpdateOrderItemTracking without the blank or null
        /// handling used by the DHL rate inserts, and returns the rows-affected value from
        /// ExecuteNonQuery.
        /// </summary>
        public int? InsertOrderItemTracking(int OrderProductID, string OrderProductIdManaual, int OrderedQuantity, string OrderedWeight, string CombineOrderedWeight, decimal OldTransportationCost, decimal NewTransportationCost, string TransportationOrganisation, string OriginAddress, string OriginCity, string OriginPostalCode, string OriginCountry, string OriginPhoneNumber, string OriginPersonName, string OriginCompanyName, string DeliveryAddresss, string DeliveryCity, string DeliveryPostalCode, string DeliveryCountry, DateTime DeliveryDate)
        {
            int? ret = null;
            SqlConnection cn = OpenConnection();
            try
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[InsertUpdateOrderItemTracking]";
                cmd.Parameters.Add(new SqlParameter("OrderProductID", OrderProductID));
                cmd.Parameters.Add(new SqlParameter("OrderProductIdManaual", OrderProductIdManaual));
                cmd.Parameters.Add(new SqlParameter("OrderedQuantity", OrderedQuantity));
                cmd.Parameters.Add(new SqlParameter("OrderedWeight", OrderedWeight));
                cmd.Parameters.Add(new SqlParameter("CombineOrderedWeight", CombineOrderedWeight));
                cmd.Parameters.Add(new SqlParameter("OldTransportationCost", OldTransportationCost));
                cmd.Parameters.Add(new SqlParameter("NewTransportationCost", NewTransportationCost));
                cmd.Parameters.Add(new SqlParameter("TransportationOrganisation", TransportationOrganisation));
                cmd.Parameters.Add(new SqlParameter("OriginAddress", OriginAddress));
                cmd.Parameters.Add(new SqlParameter("OriginCity", OriginCity));
                cmd.Parameters.Add(new SqlParameter("OriginPostalCode", OriginPostalCode));
                cmd.Parameters.Add(new SqlParameter("OriginCountry", OriginCountry));
                cmd.Parameters.Add(new SqlParameter("OriginPhoneNumber", OriginPhoneNumber));
                cmd.Parameters.Add(new SqlParameter("OriginPersonName", OriginPersonName));
                cmd.Parameters.Add(new SqlParameter("OriginCompanyName", OriginCompanyName));
                cmd.Parameters.Add(new SqlParameter("DeliveryAddresss", DeliveryAddresss));
                cmd.Parameters.Add(new SqlParameter("DeliveryCity", DeliveryCity));
                cmd.Parameters.Add(new SqlParameter("DeliveryPostalCode", DeliveryPostalCode));
                cmd.Parameters.Add(new SqlParameter("DeliveryCountry", DeliveryCountry));
                // DeliveryDate is a non-nullable DateTime, so callers must always supply a date
                // value.
                cmd.Parameters.Add(new SqlParameter("DeliveryDate", DeliveryDate));
                ret = cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                CloseConnection(cn);
            }
            return ret;
        }
    }
}
