using Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using static DataLayer.BaseClass;

namespace DataLayer
{
    #region Class UserBudgets

    /// <summary>
    /// Data access for user budgets. Every method opens its own connection through BaseClass and
    /// closes it in finally, so no transaction spans two calls; a caller that chains calls (update,
    /// then reduce) gets no rollback if a later one fails.
    /// </summary>
    public class UserBudgets : BaseClass
    {
        #region UserBudgets constructor

        // --------------------------------------------------------------------------------
        // &&& User Budgets class constructor
        // --------------------------------------------------------------------------------

        public UserBudgets()
        {
            #region constructor body
            #endregion
        }

        #endregion

        #region getUserBudgets

        // *** GET METHODS ***

        // --------------------------------------------------------------------------------
        // &&& method to get all user budgets with user id
        // --------------------------------------------------------------------------------

        public List<UserBudget> getUserBudgets(int userID, bool history)
        {
            // inicializế info list
            List<UserBudget> userBudgets = new List<UserBudget>();
            // inicializế dataset
            DataSet ds = new DataSet();

            // inicializế database spojení
            SqlConnection conn = OpenConnection();
            // OpenConnection runs before try, so if it throws there is nothing to close. Once
            // opened, finally closes it even when Fill throws.
            try
            {
                // inicializế command a aktualizuje jej volanou procedurou a parametrama
                var sqlComm = conn.CreateCommand();
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.CommandText = "[dbo].[GetUserBudgets]";
                // Parameters bind to the procedure by name, so these names must match its
                // parameters; their order here does not matter.
                sqlComm.Parameters.Add(new SqlParameter("UserID", userID));
                sqlComm.Parameters.Add(new SqlParameter("History", history));

                // vytvořit adapt a aktualizuje vlastnost select pomoci command
                SqlDataAdapter da = new SqlDataAdapter();
                // The adapter reuses the connection opened above. Fill leaves an already open
                // connection open, so the finally block remains responsible for closing it.
                da.SelectCommand = sqlComm;
                // The result sets are named by position, so GetUserBudgets must return budgets
                // first and orders second. ProcessUserBudgetsDataSet looks both tables up by these
                // names. Without a second result set, Tables["Orders"] is null and the first
                // budget row throws.
                da.TableMappings.Add("Table", "UserBudgets");
                // Orders are matched to each budget by filtering this table on UserBudgetID, so it
                // must carry that column. Every budget filters the whole table again. AmountSpent
                // is then computed as AmountTotal minus AmountLeft, e.g. 1000 and 250 give 750.
                // The direct casts throw on NULL in any of those columns; only CurrencyCode
                // tolerates NULL.
                da.TableMappings.Add("Table1", "Orders");
                // naplní dataset daty
                da.Fill(ds);

                // vytáhni data z datasetu do listu
                userBudgets = ProcessUserBudgetsDataSet(ds);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // uzavře spojení
                CloseConnection(conn);
            }

            // vrátí list userBudgets
            return userBudgets;
        }

        // --------------------------------------------------------------------------------
        // &&& method to process user budgets dataset data from getUserBudgets procedure and transform them to list of user budgets
        // --------------------------------------------------------------------------------

        public List<UserBudget> ProcessUserBudgetsDataSet(DataSet ds)
        {
            // inicializế list pro dočasné uložení dat
            List<UserBudget> userBudgets = new List<UserBudget>();

            // projde všechny řádky daty z tabulky User Budgets
            foreach (DataRow dr in ds.Tables["UserBudgets"].Rows)
            {
                // vytvoří objekt User Budget
                UserBudget userBudget = new UserBudget
                {
                    UserBudgetID = (int)dr["UserBudgetID"],
                    CurrencyID = (int)dr["CurrencyID"],
                    CurrencyCode = dr["CurrencyCode"].ToString(),
                    AmountTotal = (decimal)dr["AmountTotal"],
                    AmountLeft = (decimal)dr["AmountLeft"],
                    ValidFrom = (DateTime)dr["ValidFrom"],
                    ValidTo = (DateTime)dr["ValidTo"],
                    isEnabled = (bool)dr["isEnabled"],
                    // vytáhne data z datasetu do listu objednávek dané UB
                    Orders = new Orders().ProcessUserBudgetDataRows(ds.Tables["Orders"].Select(string.Format("UserBudgetID = {0}", dr["UserBudgetID"])))
                };

                // dopočítá vyčerpanou částku
                userBudget.AmountSpent = userBudget.AmountTotal - userBudget.AmountLeft;

                // přidá user budget do listu user budgets
                userBudgets.Add(userBudget);
            }

            // vrátí user budgets list
            return userBudgets;
        }

        #endregion

        #region getUserCurrentBudget

        // --------------------------------------------------------------------------------
        // &&& method to get current budget for specific user
        // --------------------------------------------------------------------------------

        public UserBudget getUserCurrentBudget(int userID, int currencyID)
        {
            // vytvoří objekt user budget
            UserBudget userCurrentBudget = null;
            // inicializế info list
            List<UserBudget> userBudgets = new List<UserBudget>();
            // inicializế dataset
            DataSet ds = new DataSet();

            // inicializế database spojení
            SqlConnection conn = OpenConnection();
            try
            {
                // inicializế command a aktualizuje jej volanou procedurou a parametrama
                var sqlComm = conn.CreateCommand();
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.CommandText = "[dbo].[GetUserCurrentBudget]";
                sqlComm.Parameters.Add(new SqlParameter("UserID", userID));
                sqlComm.Parameters.Add(new SqlParameter("CurrencyID", currencyID));

                // vytvořit adapt a aktualizuje vlastnost select pomoci command
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = sqlComm;
                // Only one result set is mapped. ProcessUserCurrentBudgetDataSet fills just
                // UserID, AmountLeft, ValidFrom and ValidTo; every other UserBudget field keeps
                // its default.
                da.TableMappings.Add("Table", "UserBudget");
                // naplní dataset daty (naplní pouze tu jednu tabulku)
                da.Fill(ds);

                // vytáhni data z datasetu do listu
                userBudgets = ProcessUserCurrentBudgetDataSet(ds);

                // No row gives null. With several rows only the first is kept, so the procedure's
                // row order decides which budget counts as current.
                if (userBudgets.Count > 0)
                {
                    // vložit data z listu do budget user budget
                    userCurrentBudget = userBudgets.First();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // uzavře spojení
                CloseConnection(conn);
            }
            
            // vrátí current budget
            return userCurrentBudget;
        }

        // --------------------------------------------------------------------------------
        // &&& method to process user current budget dataset data from getUserCurrentBudget procedure and transform them to list of user budgets
        // --------------------------------------------------------------------------------

        public List<UserBudget> ProcessUserCurrentBudgetDataSet(DataSet ds)
        {
            // inicializế list pro dočasné uložení dat
            List<UserBudget> userBudgets = new List<UserBudget>();

            // projde všechny řádky daty z tabulky User Current Budget
            foreach (DataRow dr in ds.Tables["UserBudget"].Rows)
            {
                // vytvoří objekt User Budget
                UserBudget userBudget = new UserBudget
                {
                    UserID = (int)dr["UserID"],
                    AmountLeft = (decimal)dr["AmountLeft"],
                    ValidFrom = (DateTime)dr["ValidFrom"],
                    ValidTo = (DateTime)dr["ValidTo"]
                };
                // přidá user budget do listu user budgets
                userBudgets.Add(userBudget);
            }

            // vrátí user budgets list
            return userBudgets;
        }

        #endregion

        #region Create, update, enabledisable and delete

        // *** CREATE UPDATE ENABLE/DISABLE & DELETE METHODS ***

        // --------------------------------------------------------------------------------
        // &&& method to create new user budget
        // --------------------------------------------------------------------------------

        // vrátí string výsledek
        public string createUserBudget(UserBudget userBudget)
        {
            // A null budget yields null rather than a message, so callers must handle null
            // separately from the result strings.
            if (userBudget == null)
            {
                return null;
            }
            else
            {
                // inicializế návaratovou hodnotu
                int returnValue = 0;
                // inicializace resultMessage
                string resultMessage = string.Empty;

                // inicializế database spojení
                SqlConnection conn = OpenConnection();
                try
                {
                    // inicializế command a aktualizuje jej volanou procedurou a parametrama
                    var sqlComm = conn.CreateCommand();
                    sqlComm.CommandType = CommandType.StoredProcedure;
                    sqlComm.CommandText = "[dbo].[CreateUserBudget]";
                    // Create sends no AmountLeft, isEnabled or UserBudgetID; any values in the
                    // object for those are ignored here.
                    sqlComm.Parameters.Add(new SqlParameter("UserID", userBudget.UserID));
                    sqlComm.Parameters.Add(new SqlParameter("CurrencyID", userBudget.CurrencyID));
                    sqlComm.Parameters.Add(new SqlParameter("AmountTotal", userBudget.AmountTotal));
                    
                    // aby se nám zahrnul i daný den do intervalu, nastavujeme hodnotu validTo na interval 23:59 daného dne
                    sqlComm.Parameters.Add(new SqlParameter("ValidFrom", userBudget.ValidFrom));
                    // Moves ValidTo to the last second of its calendar day: any time on a given
                    // day, say 14:30, becomes that day's 23:59:59 (Date gives 00:00, AddDays(1)
                    // the next midnight, AddSeconds(-1) one second back). ValidFrom is passed with
                    // its time as given. If ValidTo is a nullable type left empty, the cast throws
                    // before anything is sent.
                    sqlComm.Parameters.Add(new SqlParameter("ValidTo", ((DateTime)userBudget.ValidTo).Date.AddDays(1).AddSeconds(-1)));

                    // inicializace parametru pro návatavou hodnotu
                    var returnValueParam = sqlComm.Parameters.Add("@ReturnVal", SqlDbType.Int);
                    // The procedure's RETURN value arrives through this parameter after
                    // ExecuteNonQuery. Only 0, -1 and -2 map to messages; any other code leaves
                    // the empty message. A procedure that returns nothing explicitly gives 0,
                    // which reads as success.
                    returnValueParam.Direction = ParameterDirection.ReturnValue;

                    // spustí update/insert/delete, vrátí jejich počet (nevrací výsledek pokud je update pomocí select - parametr SET NOCOUNT ON)
                    sqlComm.ExecuteNonQuery();

                    // uloží návratovou hodnotu
                    returnValue = (int)returnValueParam.Value;
                }
                catch (Exception ex)
                {
                    // vrátí obecnou chybovou hlášku
                    resultMessage = ex.Message;
                    throw ex;
                }
                finally
                {
                    // uzavře spojení
                    CloseConnection(conn);
                }

                // zpracuje návratové hodnoty
                if (returnValue == 0)
                {
                    // vrátí informaci o úspěšnosti akce
                    resultMessage = "User budget successfully created.";
                }
                else if (returnValue == -1)
                {
                    // vrátí informaci o úspěšnosti akce
                    resultMessage = "Invalid period selected. Action aborted.";
                }
                else if (returnValue == -2)
                {
                    // vrátí informaci o úspěšnosti akce
                    resultMessage = "Selected budget period overlaps with another budget period for this user. Action aborted.";
                }

                // vrací naformátovaný string
                return resultMessage;
            }
        }

        // *** UPDATE METHODS ***

        // --------------------------------------------------------------------------------
        // &&& method to update user budget
        // --------------------------------------------------------------------------------

        // vrátí string výsledek
        public string updateUserBudget(int userBudgetID, UserBudget userBudget)
        {
            // As in create, a null budget yields null, not a message.
            if (userBudget == null)
            {
                return null;
            }
            else
            {
                // inicializế návaratovou hodnotu
                int returnValue = 0;
                // inicializace resultMessage
                string resultMessage = string.Empty;

                // inicializế database spojení
                SqlConnection conn = OpenConnection();
                try
                {
                    // inicializế command a aktualizuje jej volanou procedurou a parametrama
                    var sqlComm = conn.CreateCommand();
                    sqlComm.CommandType = CommandType.StoredProcedure;
                    sqlComm.CommandText = "[dbo].[UpdateUserBudget]";
                    // The ID comes from the argument; UserBudgetID inside the object is not sent.
                    sqlComm.Parameters.Add(new SqlParameter("UserBudgetID", userBudgetID));
                    sqlComm.Parameters.Add(new SqlParameter("UserID", userBudget.UserID));
                    sqlComm.Parameters.Add(new SqlParameter("CurrencyID", userBudget.CurrencyID));
                    sqlComm.Parameters.Add(new SqlParameter("AmountTotal", userBudget.AmountTotal));
                    // AmountLeft is sent as given, so an update can reset the remaining amount
                    // independently of orders.
                    sqlComm.Parameters.Add(new SqlParameter("AmountLeft", userBudget.AmountLeft));
                    sqlComm.Parameters.Add(new SqlParameter("ValidFrom", userBudget.ValidFrom));
                    // aby se nám zahrnul i daný den do intervalu, nastavujeme hodnotu validTo na interval 23:59 daného dne
                    sqlComm.Parameters.Add(new SqlParameter("ValidTo", ((DateTime)userBudget.ValidTo).Date.AddDays(1).AddSeconds(-1)));
                    // The same end-of-day shift as in create is applied to ValidTo on the line
                    // above. Update also sends IsEnabled, so it overwrites the enabled state with
                    // whatever the object holds.
                    sqlComm.Parameters.Add(new SqlParameter("IsEnabled", userBudget.isEnabled));

                    // inicializace parametru pro návatavou hodnotu
                    var returnValueParam = sqlComm.Parameters.Add("@ReturnVal", SqlDbType.Int);
                    // Update maps codes 0 to -4; -3 covers an unknown UserBudgetID and -4 an
                    // AmountLeft above AmountTotal. Other codes leave the empty message.
                    returnValueParam.Direction = ParameterDirection.ReturnValue;

                    // spustí update/insert/delete, vrátí jejich počet (nevrací výsledek pokud je update pomocí select - parametr SET NOCOUNT ON)
                    sqlComm.ExecuteNonQuery();

                    // uloží návratovou hodnotu
                    returnValue = (int)returnValueParam.Value;
                }
                catch (Exception ex)
                {
                    // vrátí obecnou chybovou hlášku
                    resultMessage = ex.Message;
                    throw ex;
                }
                finally
                {
                    // uzavře spojení
                    CloseConnection(conn);
                }

                // zpracuje návratové hodnoty
                if (returnValue == 0)
                {
                    // vrátí informaci o úspěšnosti akce
                    resultMessage = "User budget successfully updated.";
                }
                else if (returnValue == -1)
                {
                    // vrátí informaci o úspěšnosti akce
                    resultMessage = "Invalid period selected. Action aborted.";
                }
                else if (returnValue == -2)
                {
                    // vrátí informaci o úspěšnosti akce
                    resultMessage = "Selected budget period overlaps with another budget period for this user. Action aborted.";
                }
                else if (returnValue == -3)
                {
                    // vrátí informaci o úspěšnosti akce
                    resultMessage = "Invalid UserBudgetID. Action aborted.";
                }
                else if (returnValue == -4)
                {
                    // vrátí informaci o úspěšnosti akce
                    resultMessage = "Amount left cannot be higher than total budget amount. Action aborted.";
                }
                // vrací naformátovaný string
                return resultMessage;
            }
        }

        // --------------------------------------------------------------------------------
        // &&& method to enable/disable user budget
        // --------------------------------------------------------------------------------

        // vrátí boolean
        public bool enableDisableUserBudget(int userBudgetID)
        {
            // inicializế návaratovou hodnotu
            int returnValue = 0;

            // inicializế database spojení
            SqlConnection conn = OpenConnection();
            try
            {
                // inicializế command a aktualizuje jej volanou procedurou a parametrama
                var sqlComm = conn.CreateCommand();
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.CommandText = "[dbo].[EnableDisableUserBudget]";
                // No target state is passed; the resulting enabled state is whatever the procedure
                // sets.
                sqlComm.Parameters.Add(new SqlParameter("UserBudgetID", userBudgetID));

                // inicializace parametru pro návatavou hodnotu
                var returnValueParam = sqlComm.Parameters.Add("@ReturnVal", SqlDbType.Int);
                // Only a return of 1 counts as success. 0, negative or other codes all give false
                // with no detail.
                returnValueParam.Direction = ParameterDirection.ReturnValue;

                // spustí update/insert/delete, vrátí jejich počet (nevrací výsledek pokud je update pomocí select - parametr SET NOCOUNT ON)
                sqlComm.ExecuteNonQuery();

                // uloží návratovou hodnotu
                returnValue = (int)returnValueParam.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // uzavře spojení
                CloseConnection(conn);
            }

            // vrátí výsledek provedení procedury
            return returnValue == 1;
        }

        // *** DELETE METHODS ***

        // --------------------------------------------------------------------------------
        // &&& method to delete user budget
        // --------------------------------------------------------------------------------

        // vrátí boolean
        public bool deleteUserBudget(int userBudgetID)
        {
            // inicializế návaratovou hodnotu
            int returnValue = 0;

            // inicializế database spojení
            SqlConnection conn = OpenConnection();
            try
            {
                // inicializế command a aktualizuje jej volanou procedurou a parametrama
                var sqlComm = conn.CreateCommand();
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.CommandText = "[dbo].[DeleteUserBudget]";
                sqlComm.Parameters.Add(new SqlParameter("UserBudgetID", userBudgetID));

                // inicializace parametru pro návatavou hodnotu
                var returnValueParam = sqlComm.Parameters.Add("@ReturnVal", SqlDbType.Int);
                // Same rule as enable/disable: only 1 is true.
                returnValueParam.Direction = ParameterDirection.ReturnValue;

                // spustí update/insert/delete, vrátí jejich počet (nevrací výsledek pokud je update pomocí select - parametr SET NOCOUNT ON)
                sqlComm.ExecuteNonQuery();

                // uloží návratovou hodnotu
                returnValue = (int)returnValueParam.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // uzavře spojení
                CloseConnection(conn);
            }

            // vrátí výsledek provedení procedury
            return returnValue == 1;
        }

        #endregion

        #region Reduce and fix UserBudget amounts

        // *** SPECIAL FUNCTIONS METHODS ***

        // --------------------------------------------------------------------------------
        // &&& method to reduce user budget left amount
        // --------------------------------------------------------------------------------

        public void ReduceUserBudget(int OrderID, decimal Amount)
        {
            // inicializế database spojení
            SqlConnection conn = OpenConnection();
            try
            {
                // inicializế command a aktualizuje jej volanou procedurou a parametrama
                var sqlComm = conn.CreateCommand();
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.CommandText = "[dbo].[ReduceUserBudget]";
                // The reduction is keyed by order, not by budget. No return value is read, so a
                // failure surfaces only as an exception.
                sqlComm.Parameters.Add(new SqlParameter("OrderID", OrderID));
                sqlComm.Parameters.Add(new SqlParameter("Amount", Amount));

                // spustí update/insert/delete
                sqlComm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // uzavře spojení
                CloseConnection(conn);
            }
        }

        // --------------------------------------------------------------------------------
        // &&& method to fix user budget left amount
        // --------------------------------------------------------------------------------

        public void FixUserBudget(int OrderID, decimal NewOrderAmount)
        {
            // inicializế database spojení
            SqlConnection conn = OpenConnection();
            try
            {
                // inicializế command a aktualizuje jej volanou procedurou a parametrama
                var sqlComm = conn.CreateCommand();
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.CommandText = "[dbo].[FixUserBudget]";
                sqlComm.Parameters.Add(new SqlParameter("OrderID", OrderID));
                // NewOrderAmount is the order's new amount as passed in, not a difference. As with
                // ReduceUserBudget, nothing reports the outcome.
                sqlComm.Parameters.Add(new SqlParameter("NewOrderAmount", NewOrderAmount));

                // spustí update/insert/delete
                sqlComm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // uzavře spojení
                CloseConnection(conn);
            }
        }

        #endregion
    }

    #endregion
}
