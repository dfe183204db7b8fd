/*
 * Reads and writes object change history records through stored procedures. Reading goes through a
 * CommonDLL.DataAccess helper created once per instance from the base class connection string,
 * while writing opens its own connection from the base class. getObjectChangeHistory turns
 * optional filters into parameters, joining controller, method and object id into one path filter,
 * and maps the first result table to model objects. insertIntoObjectHistory stores one change per
 * call under a new GUID and pulls an Action value from the JSON request body when it can.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Models;
using CommonDLL;
using Newtonsoft.Json;
namespace DataLayer
{
    public class ObjectChangeHistory : BaseClass
    {
        private readonly CommonDLL.DataAccess dbaccess = null;

        /// <summary>
        /// Creates the DataAccess helper that getObjectChangeHistory uses; insertIntoObjectHistory
        /// does not use it.
        /// </summary>
        public ObjectChangeHistory()
        {
            dbaccess = new CommonDLL.DataAccess(GetConnectionString());
        }

        public List<Models.ObjectChangeHistory> getObjectChangeHistory(Models.ObjectChangeHistory och, int pagesize, int pageindex)
        {
            List<Models.ObjectChangeHistory> changeHistories = new List<Models.ObjectChangeHistory>();
            List<SqlParameter> Params = new List<SqlParameter>();

            // LogDate is always sent, while the other filters below are added only when set.
            Params.Add(new SqlParameter("@LogDate", och.LogDate));

            // Builds the path filter from whichever parts are set, each prefixed with a slash:
            // Controller "Orders", MethodName "Update" and ObjectID 5 give "/Orders/Update/5";
            // with only MethodName set it is "/Update", and with none set the WSPath parameter is
            // left out.
            string wsPath = string.Empty;
            if (och.Controller != null)
                wsPath = "/" + och.Controller;

            if (och.MethodName != null)
                wsPath = wsPath + "/" + och.MethodName;

            if (och.ObjectID != null)
                wsPath = wsPath + "/" + och.ObjectID;

            if (wsPath.Length > 0)
                Params.Add(new SqlParameter("@WSPath", wsPath));

            if (och.MethodCalled != null)
                Params.Add(new SqlParameter("@MethodType", och.MethodCalled));

            if (och.UserID.HasValue)
                Params.Add(new SqlParameter("@UserID", och.UserID));

            Params.Add(new SqlParameter("@PageSize", pagesize));
            Params.Add(new SqlParameter("@PageIndex", pageindex));


            // When no table comes back, the empty list created above is returned.
            DataSet ds = dbaccess.FetchData("GetObjectChangeHistory", Params);
            if (ds.Tables.Count > 0)
            {
                changeHistories = CommonMethod.ConvertDataTabletoList<Models.ObjectChangeHistory>(ds.Tables[0]);
            }
            return changeHistories;
        }

        public void insertIntoObjectHistory(int? userID, string methodCalled, string WSPath, string WSRawURL, string WSQueryString, string columnIDTitle, string columnIDValue, string objectTitle, string serializedJSONRequest)
        {
            // A fresh GUID identifies each history record, so repeated calls with the same data
            // create separate records.
            Guid historyID = Guid.NewGuid();
            String Action = String.Empty;
            // Reads the top-level Action property of the request JSON; null or empty input skips
            // parsing, and any parse or lookup failure is swallowed so the change is still
            // recorded without an action.
            try
            {
                if (serializedJSONRequest != null && serializedJSONRequest != string.Empty)
                {
                    dynamic obj = JsonConvert.DeserializeObject(serializedJSONRequest);
                    Action = obj["Action"];
                }
            }
            catch
            {

            }

            SqlConnection cn = OpenConnection();
            try
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CreateObjectChange]";
                cmd.Parameters.Add(new SqlParameter("historyID", historyID));
                cmd.Parameters.Add(new SqlParameter("userID", userID));
                cmd.Parameters.Add(new SqlParameter("methodCalled", methodCalled));
                cmd.Parameters.Add(new SqlParameter("WSPath", WSPath));
                cmd.Parameters.Add(new SqlParameter("WSRawURL", WSRawURL));
                cmd.Parameters.Add(new SqlParameter("WSQueryString", WSQueryString));
                cmd.Parameters.Add(new SqlParameter("columnIDTitle", columnIDTitle));
                cmd.Parameters.Add(new SqlParameter("columnIDValue", columnIDValue));
                cmd.Parameters.Add(new SqlParameter("object", objectTitle));
                cmd.Parameters.Add(new SqlParameter("serializedJSONRequest", serializedJSONRequest));
                // ActionType is sent only when an action was found; otherwise the parameter is
                // left out.
                if (Action != String.Empty)
                    cmd.Parameters.Add(new SqlParameter("ActionType", Action));
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                CloseConnection(cn);
            }
            return;
        }
    }
}
