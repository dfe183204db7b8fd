/*
 * Reads and writes product folders through SQL Server stored procedures, using the connection
 * helpers inherited from BaseClass. getFolders and getFolder run the same GetFolders procedure,
 * load its result sets into a DataSet under fixed table names, and hand it to
 * ProcessFoldersDataSet, which rebuilds the folder tree by recursing on ParentFolderID and
 * attaches product counts, previews and colours. createFolder, updateFolder and
 * updateFoldersProducts send the folder and its product links as table-valued parameters, and
 * deleteFolder turns the procedure's return code into a message. Each method opens its own
 * connection and releases it in a finally block, so calls share no state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;

namespace DataLayer
{
    public class Folders : BaseClass
    {
        public Folders()
        { }

        #region GetFolders

        /// <summary>
        /// Returns only the root folders, each carrying its nested SubFolders and a
        /// NumberOfProducts count. Previews are not built because returnProducts is false, so only
        /// the Folders and ProductPreview result sets are mapped.
        /// </summary>
        public List<Models.Folder> getFolders(string languageCode, int userId, bool deleted, int? currencyId, int? customerId, string foldersType)
        {
            List<Models.Folder> folders = new List<Models.Folder>();

            DataSet ds = new DataSet();

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetFolders]";
                cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                // The procedure receives the flag as 1 or 0 rather than as a bool.
                cmd.Parameters.Add(new SqlParameter("Deleted", deleted == true ? 1 : 0));
                cmd.Parameters.Add(new SqlParameter("UserId", userId));
                cmd.Parameters.Add(new SqlParameter("CurrencyID", currencyId));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerId));
                cmd.Parameters.Add(new SqlParameter("FolderTypes", foldersType));                
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                // The adapter names unnamed result sets "Table", "Table1" and so on in order.
                // These mappings rename them to the keys that ProcessFoldersDataSet looks up, so
                // the order of the procedure's result sets must match.
                da.TableMappings.Add("Table", "Folders");
                da.TableMappings.Add("Table1", "ProductPreview");

                da.Fill(ds);

                // A null parentID selects folders whose ParentFolderID is DBNull; a null pageSize
                // means previews are never paged.
                folders = ProcessFoldersDataSet(ds, null, languageCode, null, null, false);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
            return folders;
        }

        /// <summary>
        /// Loads one folder with its products, paged by pageSize and a 1-based pageIndex. It
        /// returns null when no root-level folder comes back.
        /// </summary>
        public Models.Folder getFolder(int folderID, int pageSize, int pageIndex, string languageCode, int? currencyId, int? customerId, string foldersType, bool filterBatchProducts, int? sortBy, int? colorID)
        {
            Models.Folder folder = null;

            DataSet ds = new DataSet();

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetFolders]";
                cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                // Deleted is fixed to 1 here, unlike getFolders, where the caller chooses it.
                cmd.Parameters.Add(new SqlParameter("Deleted", 1));
                cmd.Parameters.Add(new SqlParameter("FolderID", folderID));
                cmd.Parameters.Add(new SqlParameter("CurrencyID", currencyId));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerId));   
                cmd.Parameters.Add(new SqlParameter("FolderTypes", foldersType));
                cmd.Parameters.Add(new SqlParameter("FilterBatchProducts", filterBatchProducts == true ? 1 : 0));
                // SortBy and ColorID are sent only when given, so the procedure applies its own
                // handling when they are absent.
                if (sortBy != null)
                    cmd.Parameters.Add(new SqlParameter("SortBy", sortBy));
                if (colorID != null)
                    cmd.Parameters.Add(new SqlParameter("ColorID", colorID));
                
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                da.TableMappings.Add("Table", "Folders");
                da.TableMappings.Add("Table1", "ProductPreview");
                // Only Folders, ProductPreview and FolderColors are read by name in this class.
                // The other tables travel inside the DataSet that ProcessFoldersDataSet passes to
                // ProductsPreview.ProcessFoldersDataRows.
                da.TableMappings.Add("Table2", "ProductPrices");
                da.TableMappings.Add("Table3", "CustomerProductFixedLogos");
                da.TableMappings.Add("Table4", "ProductPrintPrices");
                da.TableMappings.Add("Table5", "ProductionLinePrices");
                da.TableMappings.Add("Table6", "ProductionLinePrintPrices");
                da.TableMappings.Add("Table7", "ProductColors");
                da.TableMappings.Add("Table8", "ProductFutureStocks");
                da.TableMappings.Add("Table9", "ParentProductFutureStocks");
                da.TableMappings.Add("Table10", "FolderColors");
                da.TableMappings.Add("Table11", "ProductDownloads");

                da.Fill(ds);

                List<Models.Folder> folders = ProcessFoldersDataSet(ds, null, languageCode, pageSize, pageIndex, true);
                
                // ProcessFoldersDataSet was called with parentID null, so First is the first row
                // without a parent folder. If every returned row has a parent, the list is empty
                // and null is returned.
                if (folders.Count > 0)
                    folder = folders.First();
                else
                    folder = null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
            return folder;
        }
        
        /// <summary>
        /// Builds the folders whose parent is parentID, then calls itself with each folder's
        /// FolderID to fill SubFolders, so one call with null yields the whole tree. Every level
        /// rescans all rows of the Folders table. A folder whose parent never appears among the
        /// rows is not reachable from the roots and is left out.
        /// </summary>
        public List<Models.Folder> ProcessFoldersDataSet(DataSet ds, int? parentID, string languageCode, int? pageSize, int? pageIndex, bool returnProducts)
        {
            List<Models.Folder> folders = new List<Models.Folder>();
            foreach (DataRow drow in ds.Tables["Folders"].Rows)
            {
                // The first clause matches root rows when parentID is null. The second compares an
                // int with an int? using lifted equality, so a non-null parent never matches a
                // null parentID. For example, with parentID 5, only rows whose ParentFolderID is 5
                // pass.
                if ((drow["ParentFolderID"] == DBNull.Value && parentID == null) || (drow["ParentFolderID"] != DBNull.Value && (int)drow["ParentFolderID"] == parentID))
                {
                    Models.Folder folder = new Models.Folder
                    {
                        FolderID = (int)drow["FolderID"],
                        ParentFolderID = drow["ParentFolderID"] == System.DBNull.Value ? null : (int?)drow["ParentFolderID"],
                        UserId = (int)drow["UserID"],
                        FolderTitle = drow["FolderTitle"].ToString(),
                        Type = drow["Type"].ToString(),
                        isDeleted = bool.Parse(drow["isDeleted"].ToString()),
                        SubFolders = new Folders().ProcessFoldersDataSet(ds, (int)drow["FolderID"], languageCode, pageSize, pageIndex, returnProducts)
                    };

                    // A DataSet returns null for a table name it does not hold. That happens when
                    // the procedure produced fewer result sets than were mapped, and in that case
                    // the count falls back to zero.
                    if (ds.Tables["ProductPreview"] != null)
                    {
                        // DataTable.Select takes a filter expression; here the FolderID integer is
                        // formatted into "FolderID = n" to pick this folder's preview rows.
                        folder.NumberOfProducts = ds.Tables["ProductPreview"].Select(string.Format("FolderID = {0}", (int)drow["FolderID"])).Count();
                        if (returnProducts == true)
                        {
                            if (pageSize != null && pageIndex != null)
                            {
                                // pageIndex is 1-based. With pageSize 20 and pageIndex 3, Skip(40)
                                // and Take(20) give rows 41 to 60. A pageIndex of 1 skips nothing,
                                // and values below 1 give a negative count, which Skip treats as
                                // zero.
                                folder.ProductsPreview = new ProductsPreview().ProcessFoldersDataRows(ds.Tables["ProductPreview"].Select(string.Format("FolderID = {0}", (int)drow["FolderID"])).Skip(pageSize.Value * (pageIndex.Value - 1)).Take(pageSize.Value), ds);
                                // This is the unpaged total, equal to NumberOfProducts, so callers
                                // can work out the page count. It is set only on the paged path.
                                folder.TotalItemsCount = ds.Tables["ProductPreview"].Select(string.Format("FolderID = {0}", (int)drow["FolderID"])).Count();
                            }
                            else
                            {
                                folder.ProductsPreview = new ProductsPreview().ProcessFoldersDataRows(ds.Tables["ProductPreview"].Select(string.Format("FolderID = {0}", (int)drow["FolderID"])), ds);
                            }
                            // Select() with no filter returns every row, so each folder built with
                            // products gets the same full FolderColors list rather than colours
                            // filtered by folder.
                            folder.Colors = ProcessFolderColors(ds.Tables["FolderColors"].Select());
                        }
                    }
                    else
                    {
                        folder.NumberOfProducts = 0;
                    }
                    folders.Add(folder);
                }
            }
            return folders;
        }

        /// <summary>
        /// Maps each row to a ProductColor, taking Name from the ColorName column. An empty
        /// sequence gives an empty list.
        /// </summary>
        public List<Models.ProductColor> ProcessFolderColors(IEnumerable<DataRow> rowsColors)
        {
            List<Models.ProductColor> productColors = new List<Models.ProductColor>();
            Models.ProductColor productColor;
            foreach (DataRow dr in rowsColors)
            {
                productColor = new Models.ProductColor
                {
                    ProductColorID = (int)dr["ProductColorID"],
                    ColorCode = dr["ColorCode"].ToString(),
                    Name = dr["ColorName"].ToString()
                };
                productColors.Add(productColor);
            }
            return productColors;
        }
        
        #endregion

        #region Insert, Update, Delete
        /// <summary>
        /// Returns the new FolderID from the procedure's output parameter, or null when the folder
        /// argument is null or the procedure leaves the output unset.
        /// </summary>
        public int? createFolder(Models.Folder folder)
        {
            if (folder == null)
                return null;

            int? folderID = null;

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CreateFolder]";
                
                // Columns of a structured parameter are matched to the database table type by
                // position, so this column order must stay aligned with the type used by
                // CreateFolder. The same layout is repeated in updateFolder.
                DataTable folderTable = new DataTable("Folder");
                folderTable.Columns.Add("FolderID");
                folderTable.Columns.Add("ParentFolderID");
                folderTable.Columns.Add("UserId");
                folderTable.Columns.Add("FolderTitle");
                folderTable.Columns.Add("IsDeleted");
                folderTable.Columns.Add("Type");
                folderTable.Columns.Add("Action");
                // FolderID is null because the database has not assigned it yet. A null isDeleted
                // is sent as 0, and the row's action is always "insert", whatever folder.Action
                // holds.
                folderTable.Rows.Add(null, folder.ParentFolderID, folder.UserId, folder.FolderTitle, folder.isDeleted == null ? (object)0 : folder.isDeleted, folder.Type, "insert");
                SqlParameter folderTableParameter = cmd.Parameters.AddWithValue("FolderTableParameter", folderTable);
                folderTableParameter.SqlDbType = SqlDbType.Structured;

                // Product links are optional. When ProductsPreview is null, no FolderProducts
                // parameter is added at all, which is different from sending an empty table.
                if (folder.ProductsPreview != null)
                {
                    DataTable folderProductsTable = new DataTable("FolderProducts");
                    folderProductsTable.Columns.Add("FolderID");
                    folderProductsTable.Columns.Add("ProductID");
                    folderProductsTable.Columns.Add("CreationDate");
                    folderProductsTable.Columns.Add("Action");

                    foreach (Models.ProductPreview productPreview in folder.ProductsPreview)
                    {
                        // The FolderID is left null because it is not known before insertion. Each
                        // row's Action is the lower-cased name of the preview's Action value, and
                        // CreationDate uses the local server clock.
                        folderProductsTable.Rows.Add(null, productPreview.ProductID, DateTime.Now, productPreview.Action.ToString().ToLower());
                    }
                    SqlParameter folderProductsTableParameter = cmd.Parameters.AddWithValue("FolderProducts_TableParameter", folderProductsTable);
                    folderProductsTableParameter.SqlDbType = SqlDbType.Structured;
                }

                // The parameter is named FolderID but declared as output, so the procedure writes
                // the new id into it rather than reading one.
                SqlParameter returnValue = cmd.Parameters.Add(new SqlParameter("FolderID", SqlDbType.Int));
                returnValue.Direction = ParameterDirection.Output;

                cmd.ExecuteNonQuery();

                // Convert.IsDBNull covers the case where the procedure never assigned the output.
                folderID = Convert.IsDBNull(returnValue.Value) ? null : (int?)returnValue.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
            return folderID;
        }

        /// <summary>
        /// Returns true only when the procedure's RETURN value is exactly 1. A null folder returns
        /// false without contacting the database.
        /// </summary>
        public Boolean updateFolder(Models.Folder folder, int folderID)
        {
            if (folder == null)
                return false;

            int resultValue = 0;

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateFolder]";

                
                DataTable folderTable = new DataTable("Folder");
                folderTable.Columns.Add("FolderID");
                folderTable.Columns.Add("ParentFolderID");
                folderTable.Columns.Add("UserId");
                folderTable.Columns.Add("FolderTitle");
                folderTable.Columns.Add("IsDeleted");
                folderTable.Columns.Add("Type");
                folderTable.Columns.Add("Action");
                // The key comes from the folderID argument, not from folder.FolderID. Unlike
                // createFolder, the row's action is taken from folder.Action, lower-cased.
                folderTable.Rows.Add(folderID, folder.ParentFolderID, folder.UserId, folder.FolderTitle, folder.isDeleted == null ? (object)0 : folder.isDeleted, folder.Type, folder.Action.ToString().ToLower());
                SqlParameter folderTableParameter = cmd.Parameters.AddWithValue("FolderTableParameter", folderTable);
                folderTableParameter.SqlDbType = SqlDbType.Structured;

                if (folder.ProductsPreview != null)
                {
                    DataTable folderProductsTable = new DataTable("FolderProducts");
                    folderProductsTable.Columns.Add("FolderID");
                    folderProductsTable.Columns.Add("ProductID");
                    folderProductsTable.Columns.Add("CreationDate");
                    folderProductsTable.Columns.Add("Action");

                    foreach (Models.ProductPreview productPreview in folder.ProductsPreview)
                    {
                        // Each link row is stamped with the folderID argument, so all product
                        // changes apply to that folder.
                        folderProductsTable.Rows.Add(folderID, productPreview.ProductID, DateTime.Now, productPreview.Action.ToString().ToLower());
                    }
                    SqlParameter folderProductsTableParameter = cmd.Parameters.AddWithValue("FolderProducts_TableParameter", folderProductsTable);
                    folderProductsTableParameter.SqlDbType = SqlDbType.Structured;
                }

                SqlParameter returnValue = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                // ReturnValue direction captures the integer from the procedure's RETURN
                // statement. The cast on the next line expects that integer to be present after
                // execution.
                returnValue.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();  
                resultValue = (int)returnValue.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
            return resultValue == 1 ? true : false;
        }

        /// <summary>
        /// Sends only product link changes for one folder, one row per preview with its lower-cased
        /// Action. An empty list still sends a table with no rows. A positive RETURN value counts
        /// as success.
        /// </summary>
        public Boolean updateFoldersProducts(int folderID, List<Models.ProductPreview> prodPrewList)
        {
            if (prodPrewList == null)
                return false;
           
            int resultValue = 0;

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateFolderProducts]";

                DataTable folderProductsTable = new DataTable("FolderProducts");
                folderProductsTable.Columns.Add("FolderID");
                folderProductsTable.Columns.Add("ProductID");
                folderProductsTable.Columns.Add("CreationDate");
                folderProductsTable.Columns.Add("Action");

                foreach (Models.ProductPreview productPreview in prodPrewList)
                {
                    folderProductsTable.Rows.Add(folderID, productPreview.ProductID, DateTime.Now, productPreview.Action.ToString().ToLower());
                }
                SqlParameter updateFoldersProductsParameter = cmd.Parameters.AddWithValue("FolderProducts_TableParameter", folderProductsTable);
                updateFoldersProductsParameter.SqlDbType = SqlDbType.Structured;

                SqlParameter returnValue = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnValue.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();
                resultValue = (int)returnValue.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
            // Any positive code counts as success, whereas updateFolder requires exactly 1.
            return resultValue > 0 ? true : false;
        }

        /// <summary>
        /// Translates the RETURN code into a message: 1 means the folder was deleted, and any other
        /// value, including 0, is reported as not existing. Database errors are rethrown rather
        /// than turned into a message.
        /// </summary>
        public string deleteFolder(int folderID)
        {
            string resultString = string.Empty;

            int resultValue = 0;

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteFolder]";

                cmd.Parameters.Add(new SqlParameter("FolderID", folderID));

                SqlParameter returnValue = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnValue.Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();
                resultValue = (int)returnValue.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
            if (resultValue == 1)
            {
                resultString = "Folder Deleted Successfully";
            }
            else
            {
                resultString = "Folder Doesn't Exist";
            }
            return resultString;
        }
        #endregion
    }
}
