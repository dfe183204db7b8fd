/*
 * Manages synonym groups through stored procedures; each group holds a name, a language, an
 * optional customer, and lists of synonyms and product names. The read methods fill a three-table
 * DataSet of groups, synonyms and product names. ProcessDataSet then rebuilds each group with its
 * child lists by filtering the child tables on SynonymGroupID. Each write method runs one
 * procedure with ExecuteNonQuery and reads either an output parameter or the procedure's return
 * value, which it turns into a nullable ID, a bool or a message. Each method opens its own
 * connection and passes it to CloseConnection in a finally block.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data;

namespace DataLayer
{
    public class SynonymGroups : BaseClass
    {
        public SynonymGroups()
            : base()
        {
        }

        /// <summary>
        /// Returns one page of groups. pageSize, pageIndex, customerID and loggedInCustomerID are
        /// always sent. languageID, synonym and productName are added only when present, so a
        /// missing filter sends no parameter at all. Null, empty or whitespace-only text counts as
        /// missing, and other text is trimmed, so " shoe " and "shoe" send the same filter.
        /// </summary>
        public List<SynonymGroup> getSynonymGroups(int pageSize, int pageIndex, int? languageID, string synonym, string productName, int customerID, int loggedInCustomerID)
        {
            List<SynonymGroup> SynonymGroups = new List<SynonymGroup>();


            DataSet ds = new DataSet();
            SqlDataAdapter da = new SqlDataAdapter();
            SqlConnection con = OpenConnection();
            try
            {
                SqlCommand cmd = con.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetSynonymGroups]";
                cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                cmd.Parameters.Add(new SqlParameter("LoggedInCustomerID", loggedInCustomerID));
                if (languageID != null) cmd.Parameters.Add(new SqlParameter("LanguageID", languageID));
                if (!String.IsNullOrWhiteSpace(synonym)) cmd.Parameters.Add(new SqlParameter("Synonym", synonym.Trim()));
                if (!String.IsNullOrWhiteSpace(productName)) cmd.Parameters.Add(new SqlParameter("ProductName", productName.Trim()));
                da.SelectCommand = cmd;
                // These three mappings name the result sets in the order the procedure returns
                // them. ProcessDataSet looks the tables up by these names, so this order must
                // match the procedure's output.
                da.TableMappings.Add("Table", "SynonymGroups");
                da.TableMappings.Add("Table1", "Synonyms");
                da.TableMappings.Add("Table2", "ProductNames");
                da.Fill(ds);
                SynonymGroups = ProcessDataSet(ds);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(con);
            }
            return SynonymGroups;
        }

        /// <summary>
        /// Reuses GetSynonymGroups but sends only SynonymGroupID, so no paging, customer or filter
        /// parameters are passed. Returns the first group built, or null when no group row comes
        /// back.
        /// </summary>
        public SynonymGroup getSynonymGroup(int synonymGroupID)
        {
            SynonymGroup SynonymGroup;

            DataSet ds = new DataSet();
            SqlDataAdapter da = new SqlDataAdapter();
            SqlConnection con = OpenConnection();
            try
            {
                SqlCommand cmd = con.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetSynonymGroups]";
                cmd.Parameters.Add(new SqlParameter("SynonymGroupID", synonymGroupID));
                da.SelectCommand = cmd;
                da.TableMappings.Add("Table", "SynonymGroups");
                da.TableMappings.Add("Table1", "Synonyms");
                da.TableMappings.Add("Table2", "ProductNames");
                da.Fill(ds);
                List<SynonymGroup> list = ProcessDataSet(ds);
                if (list.Count > 0)
                {
                    SynonymGroup = list.First();
                    // Clears IsEditable on this single-group result, so callers of this method
                    // never receive the flag that getSynonymGroups returns.
                    SynonymGroup.IsEditable = null;
                }
                else SynonymGroup = null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(con);
            }
            return SynonymGroup;
        }

        /// <summary>
        /// Builds groups from the "SynonymGroups" table, in row order. SynonymGroupID, IsEditable
        /// and LanguageID are cast directly and must be non-null. Of the columns read here, only
        /// CustomerID and TotalItemsCount are checked for DBNull, which becomes null.
        /// </summary>
        public List<SynonymGroup> ProcessDataSet(DataSet ds)
        {
            List<SynonymGroup> sList = new List<SynonymGroup>();
            SynonymGroup s;

            //Process SynonymGroups
            foreach (DataRow dr in ds.Tables["SynonymGroups"].Rows)
            {
                // Filters the child tables with a DataTable.Select expression built from the
                // group's ID. For SynonymGroupID 12 the filter is "SynonymGroupID = 12", so only
                // that group's synonyms and product names are copied. A child row whose ID matches
                // no group row is never read.
                s = new SynonymGroup()
                {
                    SynonymGroupID = (int)dr["SynonymGroupID"],
                    Name = dr["Name"].ToString(),
                    CustomerID = dr["CustomerID"] == DBNull.Value ? null : (int?)dr["CustomerID"],
                    IsEditable = (bool?)dr["IsEditable"],
                    LanguageID = (int)dr["LanguageID"],
                    LanguageCode = dr["LanguageCode"].ToString(),
                    LanguageName = dr["LanguageName"].ToString(),
                    Synonyms = ProcessSynonymsDataRows(ds.Tables["Synonyms"].Select(String.Format("SynonymGroupID = {0}", (int)dr["SynonymGroupID"]))),
                    ProductNames = ProcessProductNamesDataRows(ds.Tables["ProductNames"].Select(String.Format("SynonymGroupID = {0}", (int)dr["SynonymGroupID"]))),
                    TotalItemsCount = dr["TotalItemsCount"] == DBNull.Value ? null : (int?)dr["TotalItemsCount"]
                };

                sList.Add(s);
            }

            return sList;
        }

        /// <summary>
        /// Copies the Synonym column of each given row into a list in row order. Because the column
        /// goes through ToString, a NULL value becomes an empty string.
        /// </summary>
        public List<string> ProcessSynonymsDataRows(IEnumerable<DataRow> Synonyms)
        {
            List<string> synonymList = new List<string>();
            string synonym;

            foreach (DataRow dr in Synonyms)
            {
                synonym = dr["Synonym"].ToString();
                synonymList.Add(synonym);
            }

            return synonymList;
        }

        /// <summary>
        /// Works the same way as ProcessSynonymsDataRows, but reads the ProductName column.
        /// </summary>
        public List<string> ProcessProductNamesDataRows(IEnumerable<DataRow> ProductNames)
        {
            List<string> productNameList = new List<string>();
            string productName;

            foreach (DataRow dr in ProductNames)
            {
                productName = dr["ProductName"].ToString();
                productNameList.Add(productName);
            }

            return productNameList;
        }

        /// <summary>
        /// Creates a group from its Name, LanguageID and CustomerID and returns the ID the
        /// procedure writes to its SynonymGroupID output parameter. Returns null without calling
        /// the database when synonymGroup is null. Also returns null when the output comes back as
        /// DBNull.
        /// </summary>
        public int? createSynonymGroup(SynonymGroup synonymGroup)
        {
            if (synonymGroup == null)
                return null;

            //new created SynonymGroupID
            int? SynonymGroupID = null;
            

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CreateSynonymGroup]";
                cmd.Parameters.Add(new SqlParameter("Name", synonymGroup.Name));
                cmd.Parameters.Add(new SqlParameter("LanguageID", synonymGroup.LanguageID));
                cmd.Parameters.Add(new SqlParameter("CustomerID", synonymGroup.CustomerID));


                SqlParameter SynonymGroupIDParam = cmd.Parameters.Add(new SqlParameter("SynonymGroupID", SqlDbType.Int));
                SynonymGroupIDParam.Direction = System.Data.ParameterDirection.Output;
                cmd.ExecuteNonQuery();
                // The output value is read only after ExecuteNonQuery has run, because the
                // parameter holds no result before then.
                SynonymGroupID = Convert.IsDBNull(SynonymGroupIDParam.Value) ? (int?)null : (int)SynonymGroupIDParam.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return SynonymGroupID;
        }

        /// <summary>
        /// Updates the name and language of the group identified by the synonymGroupID argument,
        /// not by any ID on the model. Returns true only when the procedure returns 1; every other
        /// return code gives false. A null model returns false without calling the database.
        /// </summary>
        public bool updateSynonymGroup(SynonymGroup synonymGroup, int synonymGroupID)
        {
            if (synonymGroup == null)
                return false;

            int ret = 0;
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateSynonymGroup]";
                cmd.Parameters.Add(new SqlParameter("SynonymGroupID", synonymGroupID));
                cmd.Parameters.Add(new SqlParameter("Name", synonymGroup.Name));
                cmd.Parameters.Add(new SqlParameter("LanguageID", synonymGroup.LanguageID));

                // A ReturnValue parameter captures the integer from the procedure's RETURN
                // statement, and its name does not need to match any procedure parameter.
                SqlParameter returnParam = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnParam.Direction = System.Data.ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();
                ret = (int)returnParam.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return ret == 1;
        }

        /// <summary>
        /// Deletes the group for customerID and returns true only when the procedure returns 1.
        /// </summary>
        public bool deleteSynonymGroup(int synonymGroupID, int customerID)
        {
            int ret = 0;
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteSynonymGroup]";
                cmd.Parameters.Add(new SqlParameter("SynonymGroupID", synonymGroupID));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));

                SqlParameter returnParam = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnParam.Direction = System.Data.ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();
                ret = (int)returnParam.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return ret == 1;
        }

        /// <summary>
        /// Adds the trimmed synonym and turns the procedure's return code into a message: 1 means
        /// added, 0 means not added, and -1 means the synonym already exists in a group for this
        /// language. Any other code leaves the message empty. A null synonym throws at Trim inside
        /// the try, after the connection is opened, so the finally block still passes the
        /// connection to CloseConnection.
        /// </summary>
        public string addSynonymToSynonymGroup(int synonymGroupID, string synonym)
        {
            int retVal = 0;
            string returnMsg = String.Empty;
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[AddSynonymToSynonymGroup]";
                cmd.Parameters.Add(new SqlParameter("SynonymGroupID", synonymGroupID));
                cmd.Parameters.Add(new SqlParameter("Synonym", synonym.Trim()));

                SqlParameter returnParam = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnParam.Direction = System.Data.ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();
                retVal = (int)returnParam.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            if (retVal == 0)
            {
                returnMsg = "Synonym not added to the group.";
            }
            else if (retVal == -1)
            {
                returnMsg = "Synonym cannot be added to the group because it already exist in this or another group for this language.";
            }
            else if (retVal == 1)
            {
                returnMsg = "Synonym successfully added to the group.";
            }

            return returnMsg;
        }

        /// <summary>
        /// Removes the trimmed synonym and returns true only when the procedure returns 1.
        /// </summary>
        public bool removeSynonymFromSynonymGroup(int synonymGroupID, string synonym)
        {
            int ret = 0;
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[RemoveSynonymFromSynonymGroup]";
                cmd.Parameters.Add(new SqlParameter("SynonymGroupID", synonymGroupID));
                cmd.Parameters.Add(new SqlParameter("Synonym", synonym.Trim()));

                SqlParameter returnParam = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnParam.Direction = System.Data.ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();
                ret = (int)returnParam.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return ret == 1;
        }

        /// <summary>
        /// Follows the same pattern as addSynonymToSynonymGroup, but here -1 means the product name
        /// already exists in this group only. Unknown codes also give an empty string.
        /// </summary>
        public string addProductNameToSynonymGroup(int synonymGroupID, string productName)
        {
            int retVal = 0;
            string returnMsg = String.Empty;
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[AddProductNameToSynonymGroup]";
                cmd.Parameters.Add(new SqlParameter("SynonymGroupID", synonymGroupID));
                cmd.Parameters.Add(new SqlParameter("ProductName", productName.Trim()));

                SqlParameter returnParam = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnParam.Direction = System.Data.ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();
                retVal = (int)returnParam.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            if (retVal == 0)
            {
                returnMsg = "Product name not added to the group.";
            }
            else if (retVal == -1)
            {
                returnMsg = "Product name cannot be added to the group because it already exist in this group.";
            }
            else if (retVal == 1)
            {
                returnMsg = "Product name successfully added to the group.";
            }

            return returnMsg;
        }

        /// <summary>
        /// Trims productName before sending it and returns true only when the procedure returns 1.
        /// </summary>
        public bool removeProductNameFromSynonymGroup(int synonymGroupID, string productName)
        {
            int ret = 0;
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[RemoveProductNameFromSynonymGroup]";
                cmd.Parameters.Add(new SqlParameter("SynonymGroupID", synonymGroupID));
                cmd.Parameters.Add(new SqlParameter("ProductName", productName.Trim()));

                SqlParameter returnParam = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnParam.Direction = System.Data.ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();
                ret = (int)returnParam.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }

            return ret == 1;
        }

        /// <summary>
        /// Imports another customer's group for customerID. Every return code maps to a message: -1
        /// means not found, -2 means the caller created the group, -3 means already imported, 0
        /// means not imported and 1 means success. Any other value gives a generic error, so the
        /// result is never empty.
        /// </summary>
        public string importSynonymGroup(int synonymGroupID, int customerID)
        {
            int retVal = 0;
            string returnMsg = String.Empty;
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[ImportSynonymGroup]";
                cmd.Parameters.Add(new SqlParameter("SynonymGroupID", synonymGroupID));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));

                SqlParameter returnParam = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnParam.Direction = System.Data.ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();
                retVal = (int)returnParam.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }


            if (retVal == -1)
            {
                returnMsg = "Synonym group not found.";
            }
            else if (retVal == -2)
            {
                returnMsg = "You cannot import synonym group which you created.";
            }
            else if (retVal == -3)
            {
                returnMsg = "This synonym group is already imported to your webshop.";
            }
            else if (retVal == 0)
            {
                returnMsg = "Synonym group not imported.";
            }
            else if (retVal == 1)
            {
                returnMsg = "Synonym group successfully imported.";
            }
            else
            {
                returnMsg = "Unspecified error occured.";
            }

            return returnMsg;
        }

        /// <summary>
        /// Copies a group for customerID. Unlike the other methods in this class, success here is
        /// return value 0, not 1. -1 means not found and -2 means the caller's own group. Every
        /// other value, including 1, gives the generic error message.
        /// </summary>
        public string copySynonymGroup(int synonymGroupID, int customerID)
        {
            int retVal = 0;
            string returnMsg = String.Empty;
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CopySynonymGroup]";
                cmd.Parameters.Add(new SqlParameter("SynonymGroupID", synonymGroupID));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));

                SqlParameter returnParam = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnParam.Direction = System.Data.ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();
                retVal = (int)returnParam.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }


            if (retVal == -1)
            {
                returnMsg = "Synonym group not found.";
            }
            else if (retVal == -2)
            {
                returnMsg = "You cannot copy synonym group which you created.";
            }
            else if (retVal == 0)
            {
                returnMsg = "Synonym group successfully copied.";
            }
            else
            {
                returnMsg = "Unspecified error occured.";
            }

            return returnMsg;
        }
    }
}
