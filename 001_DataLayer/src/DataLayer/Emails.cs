/*
 * Reads, creates and changes email records through SQL Server stored procedures and turns the
 * result rows into Models.Email objects. Each public method opens its own connection from the base
 * class, builds a stored-procedure command with named parameters, runs it, and hands the
 * connection back to CloseConnection in a finally block. The list methods all call either
 * GetEmails (scoped by user) or GetEmailsFilter (scoped by role code and customer). They differ
 * only in which folder flag they set to 1, and they fill a DataSet that ProcessDataSet maps row by
 * row. The single-email read uses a data reader and FetchReader instead, while the write methods
 * read an output parameter or the procedure's return value to build their result.
 */
using CommonDLL;
using Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace DataLayer
{
    public class Emails : BaseClass
    {
        #region Constructors

        /// <summary>
        /// Sets no fields and the class holds no state of its own, so one instance can serve any
        /// number of calls; every method gets and releases its own connection.
        /// </summary>
        public Emails()
        {
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Returns one page of every email visible to userID within customerId, mapped by
        /// ProcessDataSet with the per-user unread flag forced to false. How pageSize and pageIndex
        /// select rows is decided inside GetEmails; they are passed through unchanged.
        /// </summary>
        public List<Models.Email> getAllUserEmails(int userID, int customerId, int pageSize, int pageIndex)
        {
            List<Email> objEmailList = new List<Email>();
            DataSet DS = new DataSet();
            // The connection is opened before the try, so if OpenConnection throws, the finally
            // block never runs and there is nothing to close.
            SqlConnection Conn = OpenConnection();
            try
            {
                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[GetEmails]";

                // GetEmails is given every folder flag on each call. The ones not wanted are sent
                // as DBNull.Value so the procedure receives SQL NULL rather than a missing
                // parameter. AllEmails = 1 is the only flag set here.
                cmd.Parameters.Add(new SqlParameter("EmailID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("AllEmails", 1));
                cmd.Parameters.Add(new SqlParameter("SendEmails", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Inbox", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Drafts", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Important", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Trash", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("RelatedToEmailID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("OriginalEmailID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("UserID", userID));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerId));
                cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));

                SqlDataAdapter DA = new SqlDataAdapter();
                DA.SelectCommand = cmd;
                // Renames the first result set from its default name "Table" to "Emails".
                // ProcessDataSet looks the table up by the name "Emails", so without this mapping
                // ds.Tables["Emails"] would be null and the loop there would throw a
                // NullReferenceException.
                DA.TableMappings.Add("Table", "Emails");

                // The connection is already open, so Fill leaves it open afterwards. Closing stays
                // the job of the finally block below.
                DA.Fill(DS);

                // Passing false makes every returned email carry isUnreadByUser = false, and the
                // isUnreadByUser column is not read at all.
                objEmailList = ProcessDataSet(DS, false);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on success and on any exception, so the connection from OpenConnection is
                // always returned even when the procedure or the mapping throws.
                CloseConnection(Conn);
            }
            return objEmailList;
        }

        /// <summary>
        /// Role-scoped counterpart of getAllUserEmails. It calls GetEmailsFilter with a role code
        /// instead of a user id and adds IncludeChildCustomers, which is passed as a bool and so
        /// reaches SQL Server as a bit.
        /// </summary>
        public List<Models.Email> getAllUserEmailsFilter(string roleCode, int customerId, int pageSize, int pageIndex, bool includeChildCustomers)
        {
            List<Email> objEmailList = new List<Email>();
            DataSet DS = new DataSet();
            SqlConnection Conn = OpenConnection();
            try
            {
                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[GetEmailsFilter]";

                cmd.Parameters.Add(new SqlParameter("EmailID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("AllEmails", 1));
                cmd.Parameters.Add(new SqlParameter("SendEmails", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Inbox", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Drafts", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Important", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Trash", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("RelatedToEmailID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("OriginalEmailID", DBNull.Value));
                // RoleCode takes the place of the UserID parameter that GetEmails receives. A null
                // roleCode would make the parameter value null rather than DBNull.
                cmd.Parameters.Add(new SqlParameter("RoleCode", roleCode));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerId));
                cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                cmd.Parameters.Add(new SqlParameter("IncludeChildCustomers", includeChildCustomers));

                SqlDataAdapter DA = new SqlDataAdapter();
                DA.SelectCommand = cmd;
                DA.TableMappings.Add("Table", "Emails");

                DA.Fill(DS);

                objEmailList = ProcessDataSet(DS, false);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }
            return objEmailList;
        }

        /// <summary>
        /// Same shape as getAllUserEmails but with only SendEmails set to 1, so GetEmails returns
        /// the sent folder for the user. Unread-by-user stays false in the mapped results.
        /// </summary>
        public List<Models.Email> getSentEmails(int userID, int customerId, int pageSize, int pageIndex)
        {
            List<Email> objEmailList = new List<Email>();
            DataSet DS = new DataSet();
            SqlConnection Conn = OpenConnection();
            try
            {
                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[GetEmails]";

                cmd.Parameters.Add(new SqlParameter("EmailID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("AllEmails", DBNull.Value));
                // SendEmails = 1 with AllEmails as DBNull is what picks the sent folder. Setting
                // both flags would leave the choice to the procedure.
                cmd.Parameters.Add(new SqlParameter("SendEmails", 1));
                cmd.Parameters.Add(new SqlParameter("Inbox", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Drafts", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Important", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Trash", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("RelatedToEmailID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("OriginalEmailID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("UserID", userID));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerId));
                cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));

                SqlDataAdapter DA = new SqlDataAdapter();
                DA.SelectCommand = cmd;
                DA.TableMappings.Add("Table", "Emails");

                DA.Fill(DS);

                objEmailList = ProcessDataSet(DS, false);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }
            return objEmailList;
        }

        /// <summary>
        /// Role-scoped sent folder: GetEmailsFilter with SendEmails = 1, plus RoleCode and
        /// IncludeChildCustomers. The results are mapped without the per-user unread flag.
        /// </summary>
        public List<Models.Email> getSentEmailsFilter(string roleCode, int customerId, int pageSize, int pageIndex, bool includeChildCustomers)
        {
            List<Email> objEmailList = new List<Email>();
            DataSet DS = new DataSet();
            SqlConnection Conn = OpenConnection();
            try
            {
                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[GetEmailsFilter]";

                cmd.Parameters.Add(new SqlParameter("EmailID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("AllEmails", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("SendEmails", 1));
                cmd.Parameters.Add(new SqlParameter("Inbox", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Drafts", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Important", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Trash", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("RelatedToEmailID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("OriginalEmailID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("RoleCode", roleCode));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerId));
                cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                cmd.Parameters.Add(new SqlParameter("IncludeChildCustomers", includeChildCustomers));

                SqlDataAdapter DA = new SqlDataAdapter();
                DA.SelectCommand = cmd;
                DA.TableMappings.Add("Table", "Emails");

                DA.Fill(DS);

                objEmailList = ProcessDataSet(DS, false);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }
            return objEmailList;
        }

        /// <summary>
        /// Inbox page for a user: GetEmails with Inbox = 1. This is one of the list methods that
        /// passes true to ProcessDataSet, so the isUnreadByUser column must be present in its
        /// result set.
        /// </summary>
        public List<Models.Email> getInboxEmails(int userID, int customerId, int pageSize, int pageIndex)
        {
            List<Email> objEmailList = new List<Email>();
            DataSet DS = new DataSet();
            SqlConnection Conn = OpenConnection();
            try
            {
                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[GetEmails]";

                cmd.Parameters.Add(new SqlParameter("EmailID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("AllEmails", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("SendEmails", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Inbox", 1));
                cmd.Parameters.Add(new SqlParameter("Drafts", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Important", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Trash", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("RelatedToEmailID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("OriginalEmailID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("UserID", userID));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerId));
                cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));

                SqlDataAdapter DA = new SqlDataAdapter();
                DA.SelectCommand = cmd;
                DA.TableMappings.Add("Table", "Emails");

                DA.Fill(DS);

                // true copies dr["isUnreadByUser"] into each email. If that column held DBNull,
                // the cast would yield null, and if the column were absent, reading it would
                // throw.
                objEmailList = ProcessDataSet(DS, true);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }
            return objEmailList;
        }

        /// <summary>
        /// Role-scoped inbox: GetEmailsFilter with Inbox = 1. Like getInboxEmails, it maps the
        /// per-user unread flag from the rows.
        /// </summary>
        public List<Models.Email> getInboxEmailsFilter(string roleCode, int customerId, int pageSize, int pageIndex, bool includeChildCustomers)
        {
            List<Email> objEmailList = new List<Email>();
            DataSet DS = new DataSet();
            SqlConnection Conn = OpenConnection();
            try
            {
                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[GetEmailsFilter]";

                cmd.Parameters.Add(new SqlParameter("EmailID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("AllEmails", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("SendEmails", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Inbox", 1));
                cmd.Parameters.Add(new SqlParameter("Drafts", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Important", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Trash", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("RelatedToEmailID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("OriginalEmailID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("RoleCode", roleCode));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerId));
                cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                cmd.Parameters.Add(new SqlParameter("IncludeChildCustomers", includeChildCustomers));

                SqlDataAdapter DA = new SqlDataAdapter();
                DA.SelectCommand = cmd;
                DA.TableMappings.Add("Table", "Emails");

                DA.Fill(DS);

                objEmailList = ProcessDataSet(DS, true);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }
            return objEmailList;
        }

        /// <summary>
        /// Picks one of the drafts, important or trash folders from a text type through
        /// GetEmailsFilter, scoped by role code and customer. The per-user unread flag is always
        /// mapped, whatever the type.
        /// </summary>
        public List<Models.Email> getGenericEmailsFilter(string roleCode, int customerId, int pageSize, int pageIndex, bool includeChildCustomers, string emailType)
        {
            List<Email> objEmailList = new List<Email>();
            DataSet DS = new DataSet();
            SqlConnection Conn = OpenConnection();
            try
            {
                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[GetEmailsFilter]";

                // ToLower uses the current culture, and a null emailType throws a
                // NullReferenceException here, inside the try, so the connection is still closed.
                string type = emailType.ToLower();
                cmd.Parameters.Add(new SqlParameter("EmailID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("AllEmails", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("SendEmails", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Inbox", DBNull.Value));
                // Unlike the other list methods, these three flags are sent as 0 rather than
                // DBNull when not chosen. For "Trash", Drafts = 0, Important = 0 and Trash = 1.
                // For an unrecognised type such as "inbox", all three are 0 while Inbox itself
                // stays DBNull, and the procedure decides what that returns.
                cmd.Parameters.Add(new SqlParameter("Drafts", type == "drafts" ? 1 : 0));
                cmd.Parameters.Add(new SqlParameter("Important", type == "important" ? 1 : 0));
                cmd.Parameters.Add(new SqlParameter("Trash", type == "trash" ? 1 : 0));
                cmd.Parameters.Add(new SqlParameter("RelatedToEmailID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("OriginalEmailID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("RoleCode", roleCode));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerId));
                cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                cmd.Parameters.Add(new SqlParameter("IncludeChildCustomers", includeChildCustomers));

                SqlDataAdapter DA = new SqlDataAdapter();
                DA.SelectCommand = cmd;
                DA.TableMappings.Add("Table", "Emails");

                DA.Fill(DS);

                objEmailList = ProcessDataSet(DS, true);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }
            return objEmailList;
        }

        /// <summary>
        /// Drafts page for a user: GetEmails with Drafts = 1, mapped with the per-user unread flag
        /// forced to false.
        /// </summary>
        public List<Models.Email> getDraftsEmails(int userID, int customerId, int pageSize, int pageIndex)
        {
            List<Email> objEmailList = new List<Email>();
            DataSet DS = new DataSet();
            SqlConnection Conn = OpenConnection();
            try
            {
                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[GetEmails]";

                cmd.Parameters.Add(new SqlParameter("EmailID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("AllEmails", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("SendEmails", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Inbox", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Drafts", 1));
                cmd.Parameters.Add(new SqlParameter("Important", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Trash", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("RelatedToEmailID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("OriginalEmailID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("UserID", userID));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerId));
                cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));

                SqlDataAdapter DA = new SqlDataAdapter();
                DA.SelectCommand = cmd;
                DA.TableMappings.Add("Table", "Emails");

                DA.Fill(DS);

                objEmailList = ProcessDataSet(DS, false);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }
            return objEmailList;
        }


        /// <summary>
        /// Lists the emails linked to emailID within customerId. The same id is sent as both
        /// RelatedToEmailID and OriginalEmailID, and UserID is DBNull, so the match is by those
        /// links rather than by owner.
        /// </summary>
        public List<Models.Email> getRelatedEmails(int emailID, int customerId,int pageSize, int pageIndex)
        {
            List<Email> objEmailList = new List<Email>();
            DataSet DS = new DataSet();
            SqlConnection Conn = OpenConnection();
            try
            {
                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[GetEmails]";

                cmd.Parameters.Add(new SqlParameter("EmailID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("AllEmails", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("SendEmails", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Inbox", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Drafts", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Important", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Trash", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("RelatedToEmailID", emailID));
                cmd.Parameters.Add(new SqlParameter("OriginalEmailID", emailID));
                cmd.Parameters.Add(new SqlParameter("UserID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerId));
                cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));

                SqlDataAdapter DA = new SqlDataAdapter();
                DA.SelectCommand = cmd;
                DA.TableMappings.Add("Table", "Emails");

                DA.Fill(DS);

                objEmailList = ProcessDataSet(DS, false);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }
            return objEmailList;
        }

        /// <summary>
        /// Pages through the emails whose OriginalEmailID equals emailID, with UserID DBNull. This
        /// call sends neither CustomerID nor RelatedToEmailID, so GetEmails gets whatever defaults
        /// it declares for those two.
        /// </summary>
        public List<Models.Email> getConversationEmails(int emailID, int pageSize, int pageIndex)
        {
            List<Email> objEmailList = new List<Email>();
            DataSet DS = new DataSet();
            SqlConnection Conn = OpenConnection();
            try
            {
                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[GetEmails]";

                cmd.Parameters.Add(new SqlParameter("EmailID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("AllEmails", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("SendEmails", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Inbox", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Drafts", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Important", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Trash", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("OriginalEmailID", emailID));
                cmd.Parameters.Add(new SqlParameter("UserID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));

                SqlDataAdapter DA = new SqlDataAdapter();
                DA.SelectCommand = cmd;
                DA.TableMappings.Add("Table", "Emails");

                DA.Fill(DS);

                objEmailList = ProcessDataSet(DS, false);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }
            return objEmailList;
        }
        /// <summary>
        /// Important folder for a user: GetEmails with Important = 1. It passes true to
        /// ProcessDataSet, so isUnreadByUser is read from the rows.
        /// </summary>
        public List<Models.Email> getImportantEmails(int userID, int customerId,int pageSize, int pageIndex)
        {
            List<Email> objEmailList = new List<Email>();
            DataSet DS = new DataSet();
            SqlConnection Conn = OpenConnection();
            try
            {
                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[GetEmails]";

                cmd.Parameters.Add(new SqlParameter("EmailID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("AllEmails", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("SendEmails", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Inbox", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Drafts", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Important", 1));
                cmd.Parameters.Add(new SqlParameter("Trash", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("RelatedToEmailID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("OriginalEmailID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("UserID", userID));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerId));
                cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));

                SqlDataAdapter DA = new SqlDataAdapter();
                DA.SelectCommand = cmd;
                DA.TableMappings.Add("Table", "Emails");

                DA.Fill(DS);

                objEmailList = ProcessDataSet(DS, true);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }
            return objEmailList;
        }
        /// <summary>
        /// Trash folder for a user: GetEmails with Trash = 1, mapped with isUnreadByUser forced to
        /// false.
        /// </summary>
        public List<Models.Email> getTrashEmails(int userID, int customerId,int pageSize, int pageIndex)
        {
            List<Email> objEmailList = new List<Email>();
            DataSet DS = new DataSet();
            SqlConnection Conn = OpenConnection();
            try
            {
                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[GetEmails]";

                cmd.Parameters.Add(new SqlParameter("EmailID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("AllEmails", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("SendEmails", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Inbox", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Drafts", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Important", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Trash", 1));
                cmd.Parameters.Add(new SqlParameter("RelatedToEmailID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("OriginalEmailID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("UserID", userID));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerId));
                cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));

                SqlDataAdapter DA = new SqlDataAdapter();
                DA.SelectCommand = cmd;
                DA.TableMappings.Add("Table", "Emails");

                DA.Fill(DS);

                objEmailList = ProcessDataSet(DS, false);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }
            return objEmailList;
        }


        /// <summary>
        /// Loads a single email by id through GetEmails. It reads only the first row, and if the
        /// procedure returns no row, it returns the blank Email created at the start rather than
        /// null. Callers therefore have to check a field such as EmailID to tell "not found" apart.
        /// </summary>
        public Models.Email getEmail(int emailID, bool setAsReadByUser)
        {
            Email objEmail = new Email();
            SqlConnection Conn = OpenConnection();
            try
            {
                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[GetEmails]";

                cmd.Parameters.Add(new SqlParameter("EmailID", emailID));
                cmd.Parameters.Add(new SqlParameter("AllEmails", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("SendEmails", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Inbox", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Drafts", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Important", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("Trash", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("RelatedToEmailID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("OriginalEmailID", DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("UserID", DBNull.Value));
                // The bool is sent as 1 or 0. This is the only GetEmails caller that sends
                // SetAsReadByUser, and none of the other callers send it.
                cmd.Parameters.Add(new SqlParameter("SetAsReadByUser", setAsReadByUser ? 1 : 0));

                // Uses a reader instead of a DataSet because at most one row is wanted. The reader
                // has to be closed or fully read before the connection is reused.
                SqlDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    objEmail = FetchReader(reader);
                }
                // Reached only when no exception occurs. On an exception, the reader is left to
                // the connection close in the finally block.
                reader.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }
            return objEmail;
        }
        /// <summary>
        /// Maps the current row of an open reader into an Email. It sets the same core fields as
        /// ProcessDataSet but skips CustomerName, the unread flags and the count columns, so those
        /// stay at their defaults on emails returned by getEmail. The caller must have called
        /// Read() and got true first.
        /// </summary>
        public Email FetchReader(SqlDataReader reader)
        {
            Email objEmail = new Email();
            // Nullable ints are unboxed straight from the column value. The column must therefore
            // come back as SQL int (a boxed Int32); a bigint or decimal column would throw
            // InvalidCastException even when it is not null.
            objEmail.EmailID = reader["EmailID"] == DBNull.Value ? (Nullable<int>)null : (Nullable<int>)reader["EmailID"];
            // SenderID and ReceiverID have no DBNull check. Every row must carry a value in both,
            // because unboxing DBNull.Value to int? throws InvalidCastException.
            objEmail.SenderID = (Nullable<int>)reader["SenderID"];
            objEmail.ReceiverID = (Nullable<int>)reader["ReceiverID"];
            objEmail.CustomerID = reader["CustomerID"] == DBNull.Value ? (Nullable<int>)null : (Nullable<int>)reader["CustomerID"];
            objEmail.EmailTypeID = reader["EmailTypeID"] == DBNull.Value ? (Nullable<int>)null : (Nullable<int>)reader["EmailTypeID"];
            objEmail.Subject = reader["Subject"] != DBNull.Value ? (string)reader["Subject"] : null;
            objEmail.Body = reader["Body"] != DBNull.Value ? (string)reader["Body"] : null;
            objEmail.SendingTime = reader["SendingTime"] == DBNull.Value ? (Nullable<DateTime>)null : (Nullable<DateTime>)reader["SendingTime"];
            objEmail.SenderType = reader["SenderType"] != DBNull.Value ? (string)reader["SenderType"] : null;
            objEmail.ReceiverType = reader["ReceiverType"] != DBNull.Value ? (string)reader["ReceiverType"] : null;
            objEmail.RelatedToEmailID = reader["RelatedToEmailID"] == DBNull.Value ? (Nullable<int>)null : (Nullable<int>)reader["RelatedToEmailID"];
            objEmail.OriginalEmailID = reader["OriginalEmailID"] == DBNull.Value ? (Nullable<int>)null : (Nullable<int>)reader["OriginalEmailID"];
            objEmail.Status = reader["Status"] != DBNull.Value ? (string)reader["Status"] : null;

            // ToString turns DBNull into an empty string, so names, addresses and image names come
            // back as "" rather than null when the column is empty.
            objEmail.SenderName = reader["SenderName"].ToString();
            objEmail.SenderEmail = reader["SenderEmail"].ToString();
            objEmail.SenderImageName = reader["SenderImageName"].ToString();
            // The URL is built only when the image name is not DBNull. Otherwise it is null, even
            // though SenderImageName itself became "". For example, a FilesURL40 setting of B and
            // an image name of a.png give "B/UserImages/a.png". If the setting is missing, the
            // null concatenates as empty and gives "/UserImages/a.png".
            objEmail.SenderImageURL = reader["SenderImageName"] != DBNull.Value ? ConfigurationManager.AppSettings["FilesURL40"] + "/UserImages/" + (string)reader["SenderImageName"] : null;
            objEmail.ReceiverName = reader["ReceiverName"].ToString();
            objEmail.ReceiverEmail = reader["ReceiverEmail"].ToString();
            objEmail.ReceiverImageName = reader["ReceiverImageName"].ToString();
            objEmail.ReceiverImageURL = reader["ReceiverImageName"] != DBNull.Value ? ConfigurationManager.AppSettings["FilesURL40"] + "/UserImages/" + (string)reader["ReceiverImageName"] : null;
            return objEmail;
        }

        /// <summary>
        /// Turns every row of the "Emails" table into a Models.Email, in row order. It maps the
        /// same columns as FetchReader plus customer name, unread flags and counts. Every GetEmails
        /// and GetEmailsFilter list call depends on it. An empty table yields an empty list, never
        /// null.
        /// </summary>
        public List<Models.Email> ProcessDataSet(DataSet ds, bool setUnreadByUserFlag)
        {
            List<Models.Email> list = new List<Models.Email>();
            // Throws a NullReferenceException if the DataSet has no table named "Emails", which is
            // why every caller adds the "Table" to "Emails" mapping before Fill.
            foreach (DataRow dr in ds.Tables["Emails"].Rows)
            {
                Models.Email objEmail = new Models.Email();

                objEmail.EmailID = dr["EmailID"] == DBNull.Value ? (Nullable<int>)null : (Nullable<int>)dr["EmailID"];
                // As in FetchReader, SenderID and ReceiverID must be non-null in every row, or the
                // unboxing cast throws.
                objEmail.SenderID = (Nullable<int>)dr["SenderID"];
                objEmail.ReceiverID = (Nullable<int>)dr["ReceiverID"];
                objEmail.CustomerID = dr["CustomerID"] == DBNull.Value ? (Nullable<int>)null : (Nullable<int>)dr["CustomerID"];
                // CustomerName is mapped only here, so emails loaded through getEmail never have
                // it.
                objEmail.CustomerName = dr["CustomerName"] != DBNull.Value ? (string)dr["CustomerName"] : null;
                objEmail.EmailTypeID = dr["EmailTypeID"] == DBNull.Value ? (Nullable<int>)null : (Nullable<int>)dr["EmailTypeID"];
                objEmail.Subject = dr["Subject"] != DBNull.Value ? (string)dr["Subject"] : null;
                objEmail.Body = dr["Body"] != DBNull.Value ? (string)dr["Body"] : null;
                objEmail.SendingTime = dr["SendingTime"] == DBNull.Value ? (Nullable<DateTime>)null : (Nullable<DateTime>)dr["SendingTime"];
                objEmail.SenderType = dr["SenderType"] != DBNull.Value ? (string)dr["SenderType"] : null;
                objEmail.ReceiverType = dr["ReceiverType"] != DBNull.Value ? (string)dr["ReceiverType"] : null;
                objEmail.RelatedToEmailID = dr["RelatedToEmailID"] == DBNull.Value ? (Nullable<int>)null : (Nullable<int>)dr["RelatedToEmailID"];
                objEmail.OriginalEmailID = dr["OriginalEmailID"] == DBNull.Value ? (Nullable<int>)null : (Nullable<int>)dr["OriginalEmailID"];
                objEmail.Status = dr["Status"] != DBNull.Value ? (string)dr["Status"] : null;

                // DBNull names become "" through ToString, while DBNull image names make the
                // matching ImageURL null two lines on.
                objEmail.SenderName = dr["SenderName"].ToString();
                objEmail.SenderEmail = dr["SenderEmail"].ToString();
                objEmail.SenderImageName = dr["SenderImageName"].ToString();
                // For example, SenderImageName "p.jpg" with FilesURL40 = B gives
                // "B/UserImages/p.jpg". The setting is read from configuration once per row and
                // per image.
                objEmail.SenderImageURL = dr["SenderImageName"] != DBNull.Value ? ConfigurationManager.AppSettings["FilesURL40"] + "/UserImages/" + (string)dr["SenderImageName"] : null;
                objEmail.ReceiverName = dr["ReceiverName"].ToString();
                objEmail.ReceiverEmail = dr["ReceiverEmail"].ToString();
                objEmail.ReceiverImageName = dr["ReceiverImageName"].ToString();
                objEmail.ReceiverImageURL = dr["ReceiverImageName"] != DBNull.Value ? ConfigurationManager.AppSettings["FilesURL40"] + "/UserImages/" + (string)dr["ReceiverImageName"] : null;
                // isUnreadLink and isUnreadWebshop are unboxed without a check. DBNull gives
                // InvalidCastException, and the columns must be SQL bit so the value boxes as
                // bool.
                objEmail.isUnreadLink = (Nullable<bool>)dr["isUnreadLink"];
                objEmail.isUnreadWebshop = (Nullable<bool>)dr["isUnreadWebshop"];
                // When the flag is false, the column is never touched, so result sets for sent,
                // drafts, trash, all, related and conversation lists may omit isUnreadByUser. When
                // true, a DBNull value gives null.
                objEmail.isUnreadByUser = setUnreadByUserFlag ? (Nullable<bool>)dr["isUnreadByUser"] : false;
                // The count columns are copied onto each email separately and become null when the
                // column is DBNull. What they count is set by the procedure; this code only copies
                // them.
                objEmail.TotalItemsCount = dr["TotalItemsCount"] != DBNull.Value ? (Nullable<int>)dr["TotalItemsCount"] : (Nullable<int>)null;
                objEmail.NumberOfUnreadEmails = dr["NumberOfUnreadEmails"] != DBNull.Value ? (Nullable<int>)dr["NumberOfUnreadEmails"] : (Nullable<int>)null;
                objEmail.NoOfUnreadByWebshop = dr["NoOfUnreadByWebshop"] != DBNull.Value ? (Nullable<int>)dr["NoOfUnreadByWebshop"] : (Nullable<int>)null;
                objEmail.TotalReplies = dr["TotalReplies"] != DBNull.Value ? (Nullable<int>)dr["TotalReplies"] : (Nullable<int>)null;
                list.Add(objEmail);

            }
            return list;
        }

        /// <summary>
        /// Inserts an email through CreateEmail and returns the new id from the EmailID output
        /// parameter, or null when the output comes back as DBNull. A null email returns null
        /// before any connection is opened.
        /// </summary>
        public Nullable<int> createEmail(Email email)
        {
            if (email == null)
                return null;

            // The 0 is never returned: on success it is replaced from the output parameter, and on
            // failure the exception propagates.
            Nullable<int> result = 0;
            SqlConnection Conn = OpenConnection();
            try
            {
                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[CreateEmail]";

                cmd.Parameters.Add(new SqlParameter("SenderID", email.SenderID));
                cmd.Parameters.Add(new SqlParameter("ReceiverID", email.ReceiverID));
                cmd.Parameters.Add(new SqlParameter("CustomerID", email.CustomerID));
                cmd.Parameters.Add(new SqlParameter("EmailType", email.EmailType));
                cmd.Parameters.Add(new SqlParameter("Subject", email.Subject));
                // Body, RelatedToEmailID and OriginalEmailID are switched to DBNull.Value when
                // they are missing. This sends an explicit SQL NULL instead of relying on how a
                // null parameter value is handled.
                if (email.Body == null)
                    cmd.Parameters.Add(new SqlParameter("Body", DBNull.Value));
                else
                    cmd.Parameters.Add(new SqlParameter("Body", email.Body));
                cmd.Parameters.Add(new SqlParameter("SenderType", email.SenderType));
                cmd.Parameters.Add(new SqlParameter("ReceiverType", email.ReceiverType));
                // The sending time is stamped here from the application server's local clock, not
                // taken from the email object, so any SendingTime already set on the email is
                // ignored.
                cmd.Parameters.Add(new SqlParameter("SendingTime", DateTime.Now));
                if (!email.RelatedToEmailID.HasValue)
                    cmd.Parameters.Add(new SqlParameter("RelatedToEmailID", DBNull.Value));
                else
                    cmd.Parameters.Add(new SqlParameter("RelatedToEmailID", email.RelatedToEmailID));
                if (!email.OriginalEmailID.HasValue)
                    cmd.Parameters.Add(new SqlParameter("OriginalEmailID", DBNull.Value));
                else
                    cmd.Parameters.Add(new SqlParameter("OriginalEmailID", email.OriginalEmailID));
                if (!email.isDraft.HasValue)
                    cmd.Parameters.Add(new SqlParameter("isDraft", SqlDbType.BigInt));
                else
                    cmd.Parameters.Add(new SqlParameter("isDraft", email.isDraft));
                // Declared as Int so SQL Server can write the new id into it. Its Value is
                // readable only after ExecuteNonQuery returns.
                SqlParameter param = cmd.Parameters.Add(new SqlParameter("EmailID", SqlDbType.Int));
                param.Direction = ParameterDirection.Output;

                cmd.ExecuteNonQuery();
                // Unboxing to int? works because the output is typed Int. DBNull, for example when
                // the procedure never assigns the output, becomes null.
                result = Convert.IsDBNull(param.Value) ? (Nullable<int>)null : (Nullable<int>)param.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }
            return result;
        }

        /// <summary>
        /// Sends the email's id, status, receiver, body, subject and flag values to UpdateEmail. It
        /// returns true whenever the procedure runs without throwing; it never returns false, and
        /// failures arrive as exceptions.
        /// </summary>
        public bool updateEmail(Email email)
        {
            SqlConnection Conn = OpenConnection();
            try
            {
                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[UpdateEmail]";

                // Only EmailID identifies the row. Which of the remaining values the procedure
                // actually writes is decided on the server.
                cmd.Parameters.Add(new SqlParameter("EmailID", email.EmailID));
                cmd.Parameters.Add(new SqlParameter("Status", email.Status));
                cmd.Parameters.Add(new SqlParameter("ReceiverID", email.ReceiverID));
                if (!email.isImportant.HasValue)
                    cmd.Parameters.Add(new SqlParameter("isImportant", SqlDbType.BigInt));
                else
                    cmd.Parameters.Add(new SqlParameter("isImportant", email.isImportant));
                if (!email.isTrash.HasValue)
                    cmd.Parameters.Add(new SqlParameter("isTrash", SqlDbType.BigInt));
                else
                    cmd.Parameters.Add(new SqlParameter("isTrash", email.isTrash));
                if (!email.isDeleted.HasValue)
                    cmd.Parameters.Add(new SqlParameter("isDeleted", SqlDbType.BigInt));
                else
                    cmd.Parameters.Add(new SqlParameter("isDeleted", email.isDeleted));
                if (!email.isDraft.HasValue)
                    cmd.Parameters.Add(new SqlParameter("isDraft", SqlDbType.BigInt));
                else
                    cmd.Parameters.Add(new SqlParameter("isDraft", email.isDraft));
                cmd.Parameters.Add(new SqlParameter("UserID", email.UserID));
                cmd.Parameters.Add(new SqlParameter("Body", email.Body));
                cmd.Parameters.Add(new SqlParameter("subject", email.Subject));

                cmd.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }
            return true;
        }

        /// <summary>
        /// Deletes one email through DeleteEmail and reports success only when the procedure's
        /// RETURN value is exactly 1. A return of 0 or 2 both give false.
        /// </summary>
        public bool deleteEmail(int emailID)
        {
            int result = 0;
            SqlConnection Conn = OpenConnection();
            try
            {
                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[DeleteEmail]";

                cmd.Parameters.Add(new SqlParameter("EmailID", emailID));
                // A ReturnValue-direction parameter captures the procedure's RETURN status. Its
                // name is not sent to the server, so "@ReturnVal" is only a local label.
                SqlParameter returnVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnVal.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();

                // Read after ExecuteNonQuery. The direct int cast relies on the ReturnValue
                // parameter always being filled with an int after a successful call.
                result = (int)returnVal.Value;
            }

            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }
            return result == 1;
        }

        /// <summary>
        /// Calls LockEmail with the email and user ids and returns true whenever no exception is
        /// thrown. Whether the lock was actually taken is not reported back.
        /// </summary>
        public bool lockEmail(int emailID, int userID)
        {
            SqlConnection Conn = OpenConnection();
            try
            {
                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[LockEmail]";

                cmd.Parameters.Add(new SqlParameter("EmailID", emailID));
                cmd.Parameters.Add(new SqlParameter("UserID", userID));
                cmd.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }
            return true;
        }
        public bool unlockEmail(int emailID)
        {
            SqlConnection Conn = OpenConnection();
            try
            {
                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[LockEmail]";

                cmd.Parameters.Add(new SqlParameter("EmailID", emailID));
                cmd.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }
            return true;
        }


        /// <summary>
        /// Returns a count from GetEmailsNo for a user, a user type and a status, read from the Num
        /// output parameter. It returns null when the procedure leaves Num as DBNull.
        /// </summary>
        public Nullable<int> getEmailsNo(int userID, string userType, string status)
        {
            Nullable<int> result = null;
            SqlConnection Conn = OpenConnection();
            try
            {
                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[GetEmailsNo]";

                cmd.Parameters.Add(new SqlParameter("Status", status));
                cmd.Parameters.Add(new SqlParameter("UserID", userID));
                cmd.Parameters.Add(new SqlParameter("UserType", userType));

                // The output is typed Int so its value unboxes to int?. It must be added before
                // ExecuteNonQuery runs.
                SqlParameter param = cmd.Parameters.Add(new SqlParameter("Num", SqlDbType.Int));
                param.Direction = ParameterDirection.Output;

                cmd.ExecuteNonQuery();
                result = Convert.IsDBNull(param.Value) ? (Nullable<int>)null : (Nullable<int>)param.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }
            return result;
        }

        /// <summary>
        /// Reads four unread counters in one call to GetNumberOfUnreadMessages, each returned
        /// through its own output parameter. Any counter left as DBNull becomes null on the
        /// returned UnreadMessages rather than 0.
        /// </summary>
        public UnreadMessages getNumberOfUnreadMessages(Nullable<int> customerID, Nullable<bool> includeChildCustomers)
        {
            UnreadMessages result = new UnreadMessages();
            SqlConnection Conn = OpenConnection();
            try
            {
                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[GetNumberOfUnreadMessages]";
                // CustomerID and includeChildCustomers are added only when they have a value. When
                // left out, the procedure's own parameter defaults apply, which lets callers ask
                // without a customer scope.
                if (customerID.HasValue)
                    cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));

                // Parameters are bound by name for stored procedures, so adding
                // includeChildCustomers after the outputs does not matter. What matters is that
                // param through param3 keep their names: messages, inquiries, claims, webshop.
                SqlParameter param = cmd.Parameters.Add(new SqlParameter("UnreadMessages", SqlDbType.Int));
                param.Direction = ParameterDirection.Output;
                SqlParameter param1 = cmd.Parameters.Add(new SqlParameter("UnreadInquiries", SqlDbType.Int));
                param1.Direction = ParameterDirection.Output;
                SqlParameter param2 = cmd.Parameters.Add(new SqlParameter("UnreadClaims", SqlDbType.Int));
                param2.Direction = ParameterDirection.Output;
                SqlParameter param3 = cmd.Parameters.Add(new SqlParameter("UnreadByWebshop", SqlDbType.Int));
                param3.Direction = ParameterDirection.Output;

                if (includeChildCustomers.HasValue)
                    cmd.Parameters.Add(new SqlParameter("includeChildCustomers", includeChildCustomers));

                cmd.ExecuteNonQuery();
                // Each output maps by variable, not by line order: param to messages, param1 to
                // inquiries, param2 to claims, param3 to webshop. Swapping the variables would
                // silently swap the counters.
                result.NumberOfUnreadMessages = Convert.IsDBNull(param.Value) ? (Nullable<int>)null : (Nullable<int>)param.Value;
                result.NumberOfUnreadClaims = Convert.IsDBNull(param2.Value) ? (Nullable<int>)null : (Nullable<int>)param2.Value;
                result.NumberOfUnreadInquiries = Convert.IsDBNull(param1.Value) ? (Nullable<int>)null : (Nullable<int>)param1.Value;
                result.NumberOfUnreadByWebshop = Convert.IsDBNull(param3.Value) ? (Nullable<int>)null : (Nullable<int>)param3.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }
            return result;
        }


        /// <summary>
        /// Marks an email read or unread through SetEmailAsRead and returns true only when the
        /// procedure's RETURN value is 1. CustomerID and isUnread are sent only when they have a
        /// value, so otherwise the procedure defaults decide.
        /// </summary>
        public bool updateEmailSetAsRead(int emailID, Nullable<int> customerID, Nullable<bool> isUnread)
        {
            int result = 0;
            SqlConnection Conn = OpenConnection();
            try
            {
                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[SetEmailAsRead]";

                cmd.Parameters.Add(new SqlParameter("EmailID", emailID));
                if (customerID.HasValue)
                    cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                if (isUnread.HasValue)
                    cmd.Parameters.Add(new SqlParameter("isUnread", isUnread));
                // Added last, but binding is by name, so position among the optional inputs does
                // not matter.
                SqlParameter returnVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnVal.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();

                result = (int)returnVal.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }
            return result == 1;
        }

        /// <summary>
        /// Per-user version of updateEmailSetAsRead. It calls SetEmailAsReadByUser with the email
        /// id and, when given, isUnread. It is true only when the RETURN value is 1.
        /// </summary>
        public bool updateEmailSetAsReadByUser(int emailID, Nullable<bool> isUnread)
        {
            int result = 0;
            SqlConnection Conn = OpenConnection();
            try
            {
                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[SetEmailAsReadByUser]";

                cmd.Parameters.Add(new SqlParameter("EmailID", emailID));
                if (isUnread.HasValue)
                    cmd.Parameters.Add(new SqlParameter("isUnread", isUnread));
                SqlParameter returnVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnVal.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();

                result = (int)returnVal.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }
            return result == 1;
        }

        /// <summary>
        /// Applies one action to a set of emails through EmailBulkActions and returns true when the
        /// RETURN value is greater than 0. Unlike the other write methods, a return of 3 also
        /// counts as success. The emails are passed as a table-valued parameter.
        /// </summary>
        public bool bulkActions(EmailBulk eb, Nullable<int> user_Id)
        {
            int result = 0;
            SqlConnection Conn = OpenConnection();
            try
            {
                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[EmailBulkActions]";
                // ToUpper uses the current culture, so "trash" arrives as "TRASH". A null
                // ActionType throws a NullReferenceException before the command runs.
                cmd.Parameters.Add(new SqlParameter("ActionType", eb.ActionType.ToUpper()));
                // Convert.ToInt32 turns Value into an int and throws if it cannot be converted. A
                // null Value converts to 0.
                cmd.Parameters.Add(new SqlParameter("Value", Convert.ToInt32(eb.Value)));
                cmd.Parameters.Add(new SqlParameter("UserID", user_Id));
                // When EmailIDs is null, the table parameter is not added at all, so
                // EmailBulkActions receives no EmailIDs table.
                if (eb.EmailIDs != null)
                {
                    DataTable dt = new DataTable("Emails");
                    // A column added by name only is typed string, so each id is stored as text.
                    // The values are converted to the table type's column type on the server side.
                    dt.Columns.Add("EmailID");
                    foreach (int id in eb.EmailIDs)
                    {
                        dt.Rows.Add(id);
                    }
                    // SqlDbType must be Structured for SqlClient to send the DataTable as a
                    // table-valued parameter. The procedure's table type needs a single column
                    // compatible with "EmailID".
                    var parameter = cmd.Parameters.AddWithValue("EmailIDs", dt);
                    parameter.SqlDbType = SqlDbType.Structured;
                }
                SqlParameter returnVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnVal.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();

                result = (int)returnVal.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }
            return result > 0;
        }

        /// <summary>
        /// Moves the listed emails from one folder name to another through MoveEmail for em.UserID.
        /// It returns true only when the RETURN value is exactly 1.
        /// </summary>
        public bool MoveEmail(MoveEmail em)
        {
            int result = 0;
            SqlConnection Conn = OpenConnection();
            try
            {
                SqlCommand cmd = Conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[MoveEmail]";
                // Both folder names are upper-cased with the current culture, so "inbox" becomes
                // "INBOX". A null From or To throws before anything reaches the database.
                cmd.Parameters.Add(new SqlParameter("From", em.From.ToUpper()));
                cmd.Parameters.Add(new SqlParameter("To", em.To.ToUpper()));
                cmd.Parameters.Add(new SqlParameter("UserID", em.UserID));
                // Builds the same single-column EmailID table as bulkActions. A null EmailIDs list
                // leaves the parameter out entirely.
                if (em.EmailIDs != null)
                {
                    DataTable dt = new DataTable("Emails");
                    dt.Columns.Add("EmailID");
                    foreach (int id in em.EmailIDs)
                    {
                        dt.Rows.Add(id);
                    }
                    var parameter = cmd.Parameters.AddWithValue("EmailIDs", dt);
                    parameter.SqlDbType = SqlDbType.Structured;
                }
                SqlParameter returnVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnVal.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();

                result = (int)returnVal.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(Conn);
            }
            return result == 1;
        }

        #endregion Public Methods
    }
}
