/*
 * Loads product categories from SQL Server stored procedures into nested Category trees, and
 * writes category changes back. Each read method opens a connection, adds only the filters that
 * are set, fills a DataSet whose result sets are renamed by table mappings, and passes it to a
 * recursive Process method. That method rebuilds the parent and child hierarchy by filtering the
 * flat Categories table again at each level. Write methods send a category and its translations as
 * table-valued parameters and read back output or return values. Every method that opens a
 * connection closes it in a finally block, and a separate pair of methods splits the products of
 * two categories into shared and exclusive sets.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Data.Common;
using CommonDLL;
using Models;

namespace DataLayer
{
    /// <summary>
    /// Declares no fields of its own, so each method works only with its own connection and
    /// DataSet. This lets the Process methods create fresh instances with new Categories() when
    /// they recurse.
    /// </summary>
    public class Categories : BaseClass
    {
        #region GET' S

       
        /// <summary>
        /// Returns the root level of the category tree, with SubCategories nested below each root.
        /// Nullable IDs are sent only when they have a value, and booleans are sent as 1 or 0, so
        /// the procedure's own defaults decide any filter left unset. noEmptyCategories is never
        /// sent to the database; it is applied while the tree is built.
        /// </summary>
        public List<Category> getCategories(
            string languageCode,
            bool translations,
            bool deleted,
            int? customerID,
            bool customerCreatedCategories,
            int? existsOnWebshopCustomerID,
            int? childCustomerID,
            int? supplierID,
            bool productsWithoutWebshop,
            int? productsWithoutWebshopCustomerID,
            bool filterBatchProducts,
            bool noEmptyCategories
        )
        {
            List<Category> list = new List<Category>();
            DataSet ds = new DataSet();
            // The connection is opened before the try block, so if opening fails the exception
            // propagates without reaching the finally block.
            SqlConnection cn = OpenConnection();

            try
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetCategories]";
                cmd.Parameters.Add(new SqlParameter("Deleted", (deleted == true ? 1 : 0)));
                // The exact, case-sensitive literal "all" means no language filter, and the
                // parameter is then left out rather than sent.
                if (languageCode != "all") cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                if (customerID.HasValue) cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                cmd.Parameters.Add(new SqlParameter("customerCreatedCategories", (customerCreatedCategories == true ? 1 : 0)));
                if (existsOnWebshopCustomerID.HasValue) cmd.Parameters.Add(new SqlParameter("ExistsOnWebshopCustomerID", existsOnWebshopCustomerID));
                if (childCustomerID.HasValue) cmd.Parameters.Add(new SqlParameter("ChildCustomerID", childCustomerID));
                if (supplierID.HasValue) cmd.Parameters.Add(new SqlParameter("SupplierID", supplierID));
                cmd.Parameters.Add(new SqlParameter("ProductsWithoutWebshop", (productsWithoutWebshop == true ? 1 : 0)));
                if (productsWithoutWebshopCustomerID.HasValue) cmd.Parameters.Add(new SqlParameter("ProductsWithoutWebshopCustomerID", productsWithoutWebshopCustomerID));
                cmd.Parameters.Add(new SqlParameter("FilterBatchProducts", (filterBatchProducts == true ? 1 : 0)));
                cmd.Parameters.Add(new SqlParameter("Translations", (translations == true ? 1 : 0)));
                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = cmd;
                // The adapter names successive result sets Table, Table1 and Table2, and these
                // mappings rename them so the Process methods can look them up by name. The
                // procedure must return categories, webshops and translations in that order, or
                // rows land in the wrong named table.
                adapter.TableMappings.Add("Table", "Categories");
                adapter.TableMappings.Add("Table1", "Webshops");
                adapter.TableMappings.Add("Table2", "Translations");
                // Fill leaves the connection open because it was already open when Fill was
                // called; closing is left to the finally block.
                adapter.Fill(ds);

                // A parentID of null starts the recursion at the root categories. isWebShop false
                // selects the full admin field set: count columns, supplier data, webshops and
                // deletion state.
                list = ProcessCategoriesDataSet(ds, null, languageCode, translations, customerID, customerCreatedCategories, childCustomerID, noEmptyCategories, filterBatchProducts, false);
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                // Close connection
                base.CloseConnection(cn);
            }

            return list;
        }

       
        /// <summary>
        /// Runs the same procedure as getCategories with an extra Name parameter, which is added
        /// unconditionally. After the tree is built, root categories whose final name is null or
        /// empty are dropped. Subcategories are not filtered by name.
        /// </summary>
        public List<Category> getCategoriesByName(
            string languageCode,
            bool translations,
            bool deleted,
            int? customerID,
            bool customerCreatedCategories,
            int? existsOnWebshopCustomerID,
            int? childCustomerID,
            int? supplierID,
            bool productsWithoutWebshop,
            int? productsWithoutWebshopCustomerID,
            bool filterBatchProducts,
            bool noEmptyCategories,
            String name
        )
        {
            List<Category> list = new List<Category>();
            DataSet ds = new DataSet();
            SqlConnection cn = OpenConnection();

            try
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetCategories]";
                cmd.Parameters.Add(new SqlParameter("Deleted", (deleted == true ? 1 : 0)));
                if (languageCode != "all") cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                if (customerID != null) cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                cmd.Parameters.Add(new SqlParameter("customerCreatedCategories", (customerCreatedCategories == true ? 1 : 0)));
                if (existsOnWebshopCustomerID != null) cmd.Parameters.Add(new SqlParameter("ExistsOnWebshopCustomerID", existsOnWebshopCustomerID));
                if (childCustomerID != null) cmd.Parameters.Add(new SqlParameter("ChildCustomerID", childCustomerID));
                if (supplierID != null) cmd.Parameters.Add(new SqlParameter("SupplierID", supplierID));
                cmd.Parameters.Add(new SqlParameter("ProductsWithoutWebshop", (productsWithoutWebshop == true ? 1 : 0)));
                if (productsWithoutWebshopCustomerID != null) cmd.Parameters.Add(new SqlParameter("ProductsWithoutWebshopCustomerID", productsWithoutWebshopCustomerID));
                cmd.Parameters.Add(new SqlParameter("FilterBatchProducts", (filterBatchProducts == true ? 1 : 0)));
                cmd.Parameters.Add(new SqlParameter("Translations", (translations == true ? 1 : 0)));
                cmd.Parameters.Add(new SqlParameter("Name", name));
                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = cmd;
                adapter.TableMappings.Add("Table", "Categories");
                adapter.TableMappings.Add("Table1", "Webshops");
                adapter.TableMappings.Add("Table2", "Translations");
                adapter.Fill(ds);

                var li = ProcessCategoriesDataSet(ds, null, languageCode, translations, customerID, customerCreatedCategories, childCustomerID, noEmptyCategories, filterBatchProducts, false);

                // The filter runs after ProcessCategoriesDataSet may already have replaced Name
                // through DTHelper.DTTranslations. A category can therefore be removed because of
                // its resolved name, even when its CategoryName column holds text.
                list = li.Where(o => o.Name != "" && o.Name != null).ToList();
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                // Close connection
                base.CloseConnection(cn);
            }

            return list;
        }


        /// <summary>
        /// This method only run on Super Admin for testing purpose of Data Poor Loading.
        /// </summary>
        /// <param name="languageCode"></param>
        /// <param name="translations"></param>
        /// <param name="includeDeleted"></param>
        /// <param name="categoryID"></param>
        /// <param name="customerID"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public List<Category> getCategoriesWithPagination(
            string languageCode,
            bool translations,
            bool includeDeleted,
            int? categoryID,
            int? customerID,
            int? pageSize,
            int? pageIndex,
            String name
        )
        {
            // Calls a separate paging procedure that takes IncludeDeleted instead of Deleted and
            // returns only categories and translations. No Webshops table is mapped here. The tree
            // is built by ProcessCategoryPagination, which uses plain ParentID links.
            List<Category> list = new List<Category>();
            DataSet ds = new DataSet();
            SqlConnection cn = OpenConnection();

            try
            {
                // The using block disposes the command after the adapter has filled the DataSet.
                // The connection itself is still closed in the finally block.
                using (SqlCommand cmd = cn.CreateCommand())
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "[dbo].[GetCategoriesWithPagination]";
                    cmd.Parameters.Add(new SqlParameter("IncludeDeleted", (includeDeleted == true ? 1 : 0)));
                    if (languageCode != "all") cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                    if (customerID != null) cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                    if (categoryID != null) cmd.Parameters.Add(new SqlParameter("CategoryID", categoryID));
                    if (pageSize != null) cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                    if (pageIndex != null) cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                    // Name is sent only when it is not null. getCategoriesByName, by contrast,
                    // always adds it.
                    if (name != null) cmd.Parameters.Add(new SqlParameter("Name", name));
                    SqlDataAdapter adapter = new SqlDataAdapter();
                    adapter.SelectCommand = cmd;
                    adapter.TableMappings.Add("Table", "Categories");
                    adapter.TableMappings.Add("Table1", "Translations");
                    // Table1 is mapped to Translations here, because this procedure returns no
                    // webshop result set between categories and translations.
                    adapter.Fill(ds);

                    // Only rows without a ParentID become roots, and ProcessCategoryPagination
                    // finds every descendant by following ParentID from those roots. A row whose
                    // parent is not among the returned rows is therefore never reached.
                    DataRow[] main = ds.Tables["Categories"].Select("ParentID IS NULL");
                    var res = ProcessCategoryPagination(ds, main, null, languageCode, translations);
                    list = res.ToList();
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                // Close connection
                base.CloseConnection(cn);
            }

            return list;
        }

        /// <summary>
        /// Returns the procedure's JSON payload as a string instead of building Category objects.
        /// ExecuteScalar yields only the first column of the first row, so the procedure must
        /// return the whole document in that single cell.
        /// </summary>
        public string getCategoriesWithPaginationJSON(
            string languageCode,
            bool translations,
            bool includeDeleted,
            int? categoryID,
            int? customerID,
            int? pageSize,
            int? pageIndex
        )
        {
            // Starts as an empty string but is always overwritten by whatever ExecuteScalar
            // returns.
            object actualContent = string.Empty;
            SqlConnection cn = OpenConnection();

            try
            {
                using (SqlCommand cmd = cn.CreateCommand())
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "[dbo].[GetCategoriesWithPagination_JSON]";
                    cmd.Parameters.Add(new SqlParameter("IncludeDeleted", (includeDeleted == true ? 1 : 0)));
                    if (languageCode != "all") cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                    if (customerID != null) cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                    if (categoryID != null) cmd.Parameters.Add(new SqlParameter("CategoryID", categoryID));
                    cmd.Parameters.Add(new SqlParameter("translations", (translations == true ? 1 : 0)));
                    if (pageSize != null) cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                    if (pageIndex != null) cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                    // Because ExecuteScalar reads a single value, any further rows or result sets
                    // the procedure produces are ignored.
                    actualContent = cmd.ExecuteScalar();
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                // Close connection
                base.CloseConnection(cn);
            }

            // A DBNull result turns into an empty string through ToString.
            return actualContent.ToString();
        }

       

       
        /// <summary>
        /// Builds the category tree shown in one customer's webshop, optionally limited to products
        /// carrying the given tags. Besides categories, the procedure returns product-to-category
        /// links. In webshop mode, ProcessCategoriesDataSet counts distinct products per category
        /// from those links instead of from count columns.
        /// </summary>
        public List<Category> getWebshopCategories(
            string languageCode,
            int customerID,
            int? userID,
            List<int> productTagIDs,
            Boolean IsChildShop = false,
            int? CampaignId = null
        )
        {
            List<Category> list = new List<Category>();
            DataSet ds = new DataSet();
            SqlConnection cn = OpenConnection();

            try
            {
                SqlCommand cmd = cn.CreateCommand();
                // Sets the timeout to 360 seconds for this procedure only, well above the
                // 30-second SqlCommand default.
                cmd.CommandTimeout = 360;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetCategoriesForWebshop]";
                cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                cmd.Parameters.Add(new SqlParameter("IsChildShop", IsChildShop));
                // Unlike the other optional IDs, CampaignId is always added. When it is null its
                // value boxes to null, which ADO.NET does not send as a value, so the procedure's
                // default for that parameter is used.
                cmd.Parameters.Add(new SqlParameter("CampaignId", CampaignId));
                if (userID != null) cmd.Parameters.Add(new SqlParameter("UserID", userID));
                // A null list leaves out the tag filter entirely. Otherwise each ID becomes one
                // row of a single-column table that is sent as one parameter.
                if (productTagIDs != null)
                {
                    DataTable dt = new DataTable("Tags");
                    // The column is created without a type, so it defaults to string, and SQL
                    // Server converts the values to the column type of the table type.
                    dt.Columns.Add("ProductTagID");

                    foreach (int tagID in productTagIDs)
                    {
                        dt.Rows.Add(tagID);
                    }

                    var productTags = cmd.Parameters.AddWithValue("ProductTagIDs", dt);
                    // Structured makes SqlClient send the DataTable as a table-valued parameter.
                    productTags.SqlDbType = SqlDbType.Structured;
                }
                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = cmd;
                adapter.TableMappings.Add("Table", "Categories");
                // Table1 carries one row per product and category link, with ProductID, CategoryID
                // and ParentCategoryID. The webshop product count reads these rows.
                adapter.TableMappings.Add("Table1", "ProductsCategories");
                adapter.Fill(ds);
                // The arguments turn off translations and set customerCreatedCategories to false,
                // so nesting follows WebShopParentID. childCustomerID is null, so no orphans are
                // promoted; empty categories are dropped; and isWebShop is true, which counts from
                // ProductsCategories and stops the tree at two levels. No Webshops or Translations
                // table is mapped, so the null checks in the processor skip those steps.
                list = ProcessCategoriesDataSet(ds, null, languageCode, false, customerID, false, null, true, true, true);
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                // Close connection
                base.CloseConnection(cn);
            }

            return list;
        }

        /// <summary>
        /// Fetches one category by ID through the same procedure as getCategories and returns it
        /// with its subcategories. It returns null when no returned row has that ID.
        /// </summary>
        public Category getCategory(
            int categoryID,
            string languageCode,
            bool translations,
            bool deleted,
            int? customerID,
            int? supplierID,
            bool productsWithoutWebshop,
            int? productsWithoutWebshopCustomerID,
            bool filterBatchProducts
        )
        {
            Category item = null;
            DataSet ds = new DataSet();
            SqlConnection cn = OpenConnection();

            try
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetCategories]";
                // CategoryID narrows the procedure to one category. customerCreatedCategories,
                // ExistsOnWebshopCustomerID and ChildCustomerID are not sent by this method.
                cmd.Parameters.Add(new SqlParameter("CategoryID", categoryID));
                cmd.Parameters.Add(new SqlParameter("Deleted", (deleted == true ? 1 : 0)));
                if (languageCode != "all") cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                if (customerID.HasValue) cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                if (supplierID.HasValue) cmd.Parameters.Add(new SqlParameter("SupplierID", supplierID));
                cmd.Parameters.Add(new SqlParameter("ProductsWithoutWebshop", (productsWithoutWebshop == true ? 1 : 0)));
                if (productsWithoutWebshopCustomerID.HasValue) cmd.Parameters.Add(new SqlParameter("ProductsWithoutWebshopCustomerID", productsWithoutWebshopCustomerID));
                cmd.Parameters.Add(new SqlParameter("FilterBatchProducts", (filterBatchProducts == true ? 1 : 0)));
                cmd.Parameters.Add(new SqlParameter("Translations", (translations == true ? 1 : 0)));
                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = cmd;
                adapter.TableMappings.Add("Table", "Categories");
                adapter.TableMappings.Add("Table1", "Webshops");
                adapter.TableMappings.Add("Table2", "Translations");
                adapter.Fill(ds);
                // ProcessCategoryDataSet picks the row matching categoryID out of everything
                // returned, then builds that category's subtree from the same DataSet.
                item = ProcessCategoryDataSet(ds, categoryID, languageCode, translations, customerID, filterBatchProducts);
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                // Close connection
                base.CloseConnection(cn);
            }

            return item;
        }

        /// <summary>
        /// Recursively turns the given rows into categories and fills each one's children from the
        /// Categories rows whose ParentID equals its CategoryID. For example, rows 1 (no parent), 2
        /// (parent 1) and 3 (parent 2) become 1 → 2 → 3. Every level runs one Select over the whole
        /// table.
        /// </summary>
        public List<Category> ProcessCategoryPagination(DataSet ds, IEnumerable<DataRow> drowCategory, int? parentcategoryID, String languageCode, bool translations)
        {
            List<Category> category = new List<Category>();
            // A language of "all" in any case falls back to "en" when the display name is picked,
            // so exactly one name is chosen per category.
            languageCode = languageCode.ToLower() == "all" ? "en" : languageCode;
            Category Cat;
            IEnumerable<DataRow> dr = null;

            // An empty set of rows returns an empty list. This is also where the recursion stops
            // for categories that have no children.
            foreach (DataRow row in drowCategory)
            {

                // ImageURL and IconURL are the FilesURL40 app setting plus /CategoryImages/ plus
                // the file name, and a DBNull name gives a null URL. A DBNull ParentID or
                // CustomerID becomes 0 here rather than null. TotalItemsCount is read only when
                // the procedure returns that column; otherwise it is 0.
                Cat = new Category
                {
                    CategoryID = (int)row["CategoryID"],
                    ImageURL = row["ImageName"] == DBNull.Value ? null : ConfigurationManager.AppSettings["FilesURL40"] + "/CategoryImages/" + (string)row["ImageName"],
                    ParentID = row["ParentID"] == DBNull.Value ? 0 : (int)row["ParentID"],
                    IconURL = row["IconName"] == DBNull.Value ? null : ConfigurationManager.AppSettings["FilesURL40"] + "/CategoryImages/" + (string)row["IconName"],
                    isDeleted = (bool)row["isDeleted"],
                    TotalItemsCount = ds.Tables["Categories"].Columns.Contains("TotalItemsCount") ? (int)row["TotalItemsCount"] : 0,
                    CustomerID = row["CustomerID"] == DBNull.Value ? 0 : (int)row["CustomerID"]
                };

                if (translations)
                {
                    // Translation rows are matched to the category by ObjectID. The ID is
                    // formatted straight into the filter expression, which is safe to do because
                    // it is an int.
                    Cat.Translations = new Translations().ProcessDataRows(ds.Tables["Translations"].Select(string.Format("ObjectID = {0}", (int)row["CategoryID"])));
                }

                // Name is set only from the Translations table, because no CategoryName column is
                // read in this method. When that table has no rows, Name stays unset.
                if (ds.Tables["Translations"].Rows.Count > 0)
                {
                    Cat.Name = DTHelper.DTTranslations(ds, (int)row["CategoryID"], languageCode, "CategoryName");
                }

                // Children are found by ParentID. If ParentID values formed a cycle, the recursion
                // would never reach a row without children and would run until the stack
                // overflows.
                dr = ds.Tables["Categories"].Select(string.Format("ParentID = {0}", (int)row["CategoryID"]));
                Cat.SubCategories = ProcessCategoryPagination(ds, dr, (int)row["CategoryID"], languageCode, translations);

                category.Add(Cat);
            }

            return category;
        }

        /// <summary>
        /// Builds one level of the tree. It scans every row of the Categories table, keeps those
        /// whose effective parent equals parentID, and recurses with each kept row's ID to fill its
        /// SubCategories. isWebShop trims the output to what a webshop needs and takes the product
        /// count from the ProductsCategories table instead of the count columns.
        /// </summary>
        public List<Category> ProcessCategoriesDataSet(
            DataSet ds,
            int? parentID,
            string languageCode,
            bool translations,
            int? customerID,
            bool customerCreatedCategories,
            int? childCustomerID,
            bool noEmptyCategories,
            bool filterBatchProducts,
            bool isWebShop
        )
        {
            List<Category> list = new List<Category>();
            Category category;
            int? activeParentID;
            foreach (DataRow row in ds.Tables["Categories"].Rows)
            {
                // Category ParentID
                if (customerID.HasValue && !customerCreatedCategories)
                {
                    // When customerID is set and customerCreatedCategories is false, nesting
                    // follows WebShopParentID, and a DBNull there makes the row a root in this
                    // view.
                    activeParentID = (row["WebShopParentID"] != DBNull.Value) ? (int?)row["WebShopParentID"] : null;
                }
                else
                {
                    // In every other case nesting follows ParentID.
                    activeParentID = (row["ParentID"] != DBNull.Value) ? (int?)row["ParentID"] : null;
                }

                // Child webshops load all categories from the webshop
                if (parentID == null && childCustomerID.HasValue && customerID.HasValue && activeParentID != null)
                {
                    // This runs only at the root call and only when both customer IDs are given. A
                    // row whose parent is missing from the result set is promoted to a root so it
                    // is not lost. For example, with row 5 (parent 2), row 7 (parent 5) and no row
                    // 2, row 5 becomes a root and row 7 is found when recursing into 5. Recursive
                    // calls pass childCustomerID as null, so promotion never happens below the
                    // root.
                    if (ds.Tables["Categories"].Select(string.Format("CategoryID = {0}", (int)activeParentID)).Count() == 0) activeParentID = null;
                }

                // Subcategory
                if (activeParentID == parentID)
                {
                    // Main Category Data
                    category = new Category
                    {
                        CategoryID = (int)row["CategoryID"],
                        Name = row["CategoryName"].ToString(),
                        ParentID = activeParentID,
                        IconURL = row["IconName"] == DBNull.Value ? null : ConfigurationManager.AppSettings["FilesURL40"] + "/CategoryImages/" + (string)row["IconName"]
                    };

                    // This block is reached only for rows whose effective parent equals parentID;
                    // the lifted == treats two nulls as equal, which is how roots match the
                    // initial null. Admin mode uses the procedure's counts: ProductsMainCount for
                    // the category alone, and that plus ProductsSubcategoriesCount for the total.
                    if (!isWebShop)
                    {
                        // Count of products that are category
                        category.ProductsMainCount = (int)row["ProductsMainCount"];
                        // Count of products that are category + subcategories
                        category.ProductsCount = (int)row["ProductsMainCount"] + (int)row["ProductsSubcategoriesCount"];
                    }
                    else
                    {
                        // Counts distinct ProductIDs among link rows whose CategoryID or
                        // ParentCategoryID is this category, so a product linked to both a
                        // category and its subcategory counts once. For example, links (10, cat
                        // 3), (10, cat 4 under 3) and (11, cat 4 under 3) give 2 for category 3.
                        // Field<int?> lets a DBNull parent compare as null.
                        category.ProductsCount = ds.Tables["ProductsCategories"].Select().Where(x => (x.Field<int>("CategoryID") == category.CategoryID || x.Field<int?>("ParentCategoryID") == category.CategoryID)).GroupBy(x => x.Field<int>("ProductID")).Count();
                    }


                    // Admin mode loads every level. In webshop mode, children are loaded only at
                    // the root call, because the recursive call passes a non-null parentID;
                    // webshop trees are therefore two levels deep. childCustomerID is passed as
                    // null here so orphan promotion stays at the root.
                    if (!isWebShop || parentID == null)
                    {
                        // Load subcategories
                        category.SubCategories = ProcessCategoriesDataSet(ds, (int)row["CategoryID"], languageCode, translations, customerID, customerCreatedCategories, null, noEmptyCategories, filterBatchProducts, isWebShop);
                    }

                    if (!isWebShop)
                    {
                        // Company Category
                        category.CustomerID = row["CustomerID"] != DBNull.Value ? (int?)row["CustomerID"] : null;

                        // Extra Data
                        category.ImageName = row["ImageName"] == DBNull.Value ? null : (string)row["ImageName"];
                        category.ImageURL = row["ImageName"] == DBNull.Value ? null : ConfigurationManager.AppSettings["FilesURL40"] + "/CategoryImages/" + (string)row["ImageName"];
                        category.IconName = row["IconName"] == DBNull.Value ? null : (string)row["IconName"];
                        // ExistsOnCustomerWebshop is read as an int, where any value above 0
                        // becomes true, 0 or below becomes false, and DBNull stays null.
                        category.ExistsOnCustomerWebshop = row["ExistsOnCustomerWebshop"] != DBNull.Value ? ((int)row["ExistsOnCustomerWebshop"] > 0) : (bool?)null;
                        category.isDeleted = (bool)row["isDeleted"];

                        // Supplier data (ERP categories)
                        category.SupplierID = row["SupplierID"] != DBNull.Value ? (int?)row["SupplierID"] : null;
                        // SupplierID and SupplierCategoryID are copied as returned and stay null
                        // when the columns are DBNull.
                        category.SupplierCategoryID = row["SupplierCategoryID"] == DBNull.Value ? null : (string)row["SupplierCategoryID"];

                        // Include Batches in Count for Super Admin only
                        // Count of whole products from category + subcategories
                        if (filterBatchProducts)
                        {
                            // Batches are added to the main-plus-subcategory total only in admin
                            // mode, so the emptiness check below sees the larger count.
                            category.ProductsCount += (int)row["ProductsSubcategoriesBatchesCount"];
                        }
                    }

                    // Translations
                    if (translations)
                    {
                        // Translation rows are attached only when the caller asked for them. This
                        // step reads the Translations table without a null check.
                        category.Translations = new Translations().ProcessDataRows(ds.Tables["Translations"].Select(string.Format("ObjectID = {0}", (int)row["CategoryID"])));
                    }

                    // Load Webshops for Super Admin
                    if (ds.Tables["Webshops"] != null)
                    {
                        // The Webshops table exists only when the adapter mapped a second result
                        // set to that name. getWebshopCategories maps none, so this step is
                        // skipped there.
                        category.Webshops = new Customers().ProcessCategoryDataRows(ds.Tables["Webshops"].Select(string.Format("CategoryID = {0}", (int)row["CategoryID"])));
                    }

                    // If there are translations, override the category name
                    if (ds.Tables["Translations"] != null && ds.Tables["Translations"].Rows.Count > 0)
                    {
                        // Runs whenever the dataset holds any translation rows, whether or not the
                        // translations flag is set, and replaces the CategoryName set in the
                        // initializer.
                        category.Name = DTHelper.DTTranslations(ds, (int)row["CategoryID"], languageCode, "CategoryName");
                    }

                    // Check
                    if (category.ProductsCount > 0 || !noEmptyCategories)
                    {
                        // Subcategories are already built at this point, and each child was kept
                        // or dropped by its own count in the recursive call. A category that fails
                        // this check is dropped together with its built children.
                        list.Add(category);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Scans the Categories rows in order and returns the first row whose CategoryID matches,
        /// fully populated together with its subtree. If nothing matches, it returns null.
        /// </summary>
        public Category ProcessCategoryDataSet(DataSet ds, int categoryID, string languageCode, bool translations, int? customerID, bool filterBatchProducts)
        {
            foreach (DataRow row in ds.Tables["Categories"].Rows)
            {
                if ((int)row["CategoryID"] == categoryID)
                {
                    // Unlike ProcessCategoriesDataSet, this method always takes ParentID from the
                    // ParentID column and reads the Webshops table without a null check, so that
                    // table must be present. Subcategories are built with
                    // customerCreatedCategories false, so when a customerID is given, children are
                    // matched by WebShopParentID. noEmptyCategories is false, so empty children
                    // are kept.
                    Category category = new Category
                    {
                        CategoryID = (int)row["CategoryID"],
                        Name = row["CategoryName"].ToString(),
                        ParentID = (row["ParentID"] != DBNull.Value) ? (int?)row["ParentID"] : null,
                        CustomerID = row["CustomerID"] != DBNull.Value ? (int?)row["CustomerID"] : null,
                        ImageName = row["ImageName"] == DBNull.Value ? null : (string)row["ImageName"],
                        ImageURL = row["ImageName"] == DBNull.Value ? null : ConfigurationManager.AppSettings["FilesURL40"] + "/CategoryImages/" + (string)row["ImageName"],
                        IconName = row["IconName"] == DBNull.Value ? null : (string)row["IconName"],
                        IconURL = row["IconName"] == DBNull.Value ? null : ConfigurationManager.AppSettings["FilesURL40"] + "/CategoryImages/" + (string)row["IconName"],
                        ProductsCount = (int)row["ProductsMainCount"] + (int)row["ProductsSubcategoriesCount"],
                        ProductsMainCount = (int)row["ProductsMainCount"],
                        ExistsOnCustomerWebshop = row["ExistsOnCustomerWebshop"] != DBNull.Value ? ((int)row["ExistsOnCustomerWebshop"] > 0) : (bool?)null,
                        isDeleted = (bool)row["isDeleted"],
                        SupplierID = row["SupplierID"] != DBNull.Value ? (int?)row["SupplierID"] : null,
                        SupplierCategoryID = row["SupplierCategoryID"] == DBNull.Value ? null : (string)row["SupplierCategoryID"],
                        Webshops = new Customers().ProcessCategoryDataRows(ds.Tables["Webshops"].Select(string.Format("CategoryID = {0}", (int)row["CategoryID"]))),
                        SubCategories = new Categories().ProcessCategoriesDataSet(ds, (int)row["CategoryID"], languageCode, translations, customerID, false, null, false, filterBatchProducts, false)
                    };

                    // Include Batches in Count for Super Admin only
                    // Count of whole products from category + subcategories
                    Category category1 = category;
                    // category1 refers to the same object as category, so the batch count lands on
                    // the instance that is returned.
                    if (filterBatchProducts)
                    {
                        category1.ProductsCount += (int)row["ProductsSubcategoriesBatchesCount"];
                    }


                    // Translations
                    if (translations)
                    {
                        // No DTHelper name override runs for this category, so its Name stays the
                        // CategoryName column, while its subcategories still get the override from
                        // ProcessCategoriesDataSet.
                        category.Translations = new Translations().ProcessDataRows(ds.Tables["Translations"].Select(string.Format("ObjectID = {0}", (int)row["CategoryID"])));
                    }
                    return category;
                }
            }

            // Also reached when the Categories table has no rows.
            return null;
        }
        #endregion

        #region Create/Update/Delete

        /// <summary>
        /// When creating a new category, the direct parent ID must always be passed (if its creating a subcategory ofc). Ex.: if there are two level already, and the user selects level 2, then ParentID = 2!
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        public int? createCategory(Category category)
        {
            // A null category returns null without opening a connection, which is the same result
            // as a procedure that produces no ID.
            if (category == null) return null;

            int? categoryID = null;
            SqlConnection cn = OpenConnection();

            try
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CreateCategory]";
                // The table-valued parameter is matched by column position, so the order of the
                // columns here must follow the database table type. The columns are untyped
                // strings, and the server converts the values to the table type.
                DataTable table = new DataTable("Category");
                table.Columns.Add("CategoryID");
                table.Columns.Add("ParentID");
                table.Columns.Add("CustomerID");
                table.Columns.Add("ImageName");
                table.Columns.Add("IconName");
                table.Columns.Add("SupplierID");
                table.Columns.Add("SupplierCategoryID");
                table.Columns.Add("isDeleted");
                table.Columns.Add("Action");
                // CategoryID is null because the database assigns it, and the Action "insert"
                // tells the procedure how to treat the row. A null isDeleted is sent as 0.
                table.Rows.Add(
                    null,
                    category.ParentID,
                    category.CustomerID,
                    Utils.EmptyString2DBNull(category.ImageName),
                    Utils.EmptyString2DBNull(category.IconName),
                    category.SupplierID,
                    Utils.EmptyString2DBNull(category.SupplierCategoryID),
                    (category.isDeleted == null ? (Object)0 : category.isDeleted),
                    "insert"
                );
                var categoryTable = cmd.Parameters.AddWithValue("CategoryTableParameter", table);
                categoryTable.SqlDbType = SqlDbType.Structured;

                // Translations are optional; with a null list the translations parameter is left
                // out.
                if (category.Translations != null)
                {
                    DataTable dt = new DataTable("Translations");
                    dt.Columns.Add("TranslationID");
                    dt.Columns.Add("LanguageID");
                    dt.Columns.Add("LanguageCode");
                    dt.Columns.Add("ObjectID");
                    dt.Columns.Add("ObjectType");
                    dt.Columns.Add("PropertyName");
                    dt.Columns.Add("PropertyValue");
                    dt.Columns.Add("ParentUID");
                    dt.Columns.Add("Action");

                    foreach (Translation tra in category.Translations)
                    {
                        // ObjectID is null because the new category's ID is not known yet, so the
                        // link to the inserted row must be made on the server. ObjectType is fixed
                        // to "Categories" and every row is marked "insert".
                        dt.Rows.Add(
                            null,
                            tra.LanguageID,
                            tra.LanguageCode,
                            null,
                            "Categories",
                            tra.PropertyName,
                            Utils.EmptyString2DBNull(tra.PropertyValue),
                            null,
                            "insert"
                        );
                    }
                    var translations = cmd.Parameters.AddWithValue("TranslationsTableParameter", dt);
                    translations.SqlDbType = SqlDbType.Structured;
                }

                // The output parameter is only filled after ExecuteNonQuery has completed, so it
                // is read below and not before.
                SqlParameter id = cmd.Parameters.Add(new SqlParameter("CategoryID", System.Data.SqlDbType.Int));
                id.Direction = ParameterDirection.Output;
                cmd.ExecuteNonQuery();
                // A DBNull output means the procedure set no ID. The method then returns null, the
                // same value as for a null argument.
                if (Convert.IsDBNull(id.Value))
                {
                    categoryID = null;
                }
                else
                {
                    categoryID = (int)id.Value;
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                // Close connection
                base.CloseConnection(cn);
            }

            return categoryID;
        }

        /// <summary>
        /// Sends one category row plus its translations to UpdateCategory. The categoryID argument,
        /// not category.CategoryID, identifies the row and is written into each translation's
        /// ObjectID. Returns true once the command runs, and database errors are rethrown, so false
        /// means only that the category was null.
        /// </summary>
        public bool updateCategory(Category category, int categoryID)
        {
            if (category == null) return false;

            bool ret = false;
            SqlConnection cn = OpenConnection();

            try
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[UpdateCategory]";
                DataTable table = new DataTable("Category");
                table.Columns.Add("CategoryID");
                table.Columns.Add("ParentID");
                table.Columns.Add("CustomerID");
                table.Columns.Add("ImageName");
                table.Columns.Add("IconName");
                table.Columns.Add("SupplierID");
                table.Columns.Add("SupplierCategoryID");
                table.Columns.Add("isDeleted");
                table.Columns.Add("Action");
                // The column order matches createCategory. isDeleted is sent as given, including
                // null, and Action is the lowercased string form of category.Action, which lets
                // the procedure decide per row what to do.
                table.Rows.Add(
                    categoryID,
                    category.ParentID,
                    category.CustomerID,
                    Utils.EmptyString2DBNull(category.ImageName),
                    Utils.EmptyString2DBNull(category.IconName),
                    category.SupplierID,
                    Utils.EmptyString2DBNull(category.SupplierCategoryID),
                    category.isDeleted,
                    category.Action.ToString().ToLower()
                );
                var categoryTable = cmd.Parameters.AddWithValue("CategoryTableParameter", table);
                categoryTable.SqlDbType = SqlDbType.Structured;

                if (category.Translations != null)
                {
                    DataTable dt = new DataTable("Translations");
                    dt.Columns.Add("TranslationID");
                    dt.Columns.Add("LanguageID");
                    dt.Columns.Add("LanguageCode");
                    dt.Columns.Add("ObjectID");
                    dt.Columns.Add("ObjectType");
                    dt.Columns.Add("PropertyName");
                    dt.Columns.Add("PropertyValue");
                    dt.Columns.Add("ParentUID");
                    dt.Columns.Add("Action");

                    foreach (Translation tra in category.Translations)
                    {
                        // TranslationID is passed through so the procedure can match existing
                        // translations. Each row carries its own lowercased Action, and ParentUID
                        // is always null.
                        dt.Rows.Add(
                            tra.TranslationID,
                            tra.LanguageID,
                            tra.LanguageCode,
                            categoryID,
                            "Categories",
                            tra.PropertyName,
                            Utils.EmptyString2DBNull(tra.PropertyValue),
                            null,
                            tra.Action.ToString().ToLower()
                        );
                    }
                    var translations = cmd.Parameters.AddWithValue("TranslationsTableParameter", dt);
                    translations.SqlDbType = SqlDbType.Structured;
                }
                // Any result the procedure returns is ignored; success means only that no
                // exception was thrown.
                cmd.ExecuteNonQuery();
                ret = true;
            }

            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                // Close connection
                base.CloseConnection(cn);
            }

            return ret;
        }

        /// <summary>
        /// Returns text instead of throwing. The text is the procedure's Result output, null when
        /// the procedure leaves that output unset, or the exception message when the command fails.
        /// Callers must read the string to tell success from failure.
        /// </summary>
        public string deleteCategory(int categoryID)
        {
            string result = "";
            SqlConnection cn = OpenConnection();

            try
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteCategory]";
                cmd.Parameters.Add(new SqlParameter("CategoryID", categoryID));
                // A size of 200 is declared for this NVarChar output, because SqlClient needs a
                // size for variable-length output parameters.
                SqlParameter id = cmd.Parameters.Add(new SqlParameter("Result", System.Data.SqlDbType.NVarChar, 200));
                id.Direction = ParameterDirection.Output;
                cmd.ExecuteNonQuery();
                result = Convert.IsDBNull(id.Value) ? null : (string)id.Value;
            }
            catch (Exception err)
            {
                // The exception is caught and its message returned, unlike the other methods,
                // which rethrow.
                result = err.Message;
            }
            finally
            {
                // Close connection
                base.CloseConnection(cn);
            }

            return result;
        }

        /// <summary>
        /// Links an existing category to a customer, optionally under parentID. It reports success
        /// only when the procedure's RETURN value is exactly 1; 0 or any other code gives false.
        /// </summary>
        public bool addCompanyCategory(int categoryID, int customerID, int? parentID)
        {
            int result = 0;
            SqlConnection cn = OpenConnection();

            try
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[AddCompanyCategory]";
                cmd.Parameters.Add(new SqlParameter("CategoryID", categoryID));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                // ParentID is left out when null rather than sent as NULL.
                if (parentID != null) cmd.Parameters.Add(new SqlParameter("ParentID", parentID));
                // A ReturnValue parameter captures the integer from the procedure's RETURN
                // statement, and its name is not matched against the procedure's parameters.
                SqlParameter ReturnValue = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                ReturnValue.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();
                // The unboxing cast relies on SQL Server always supplying a return status, which
                // is 0 when the procedure has no explicit RETURN.
                result = (int)ReturnValue.Value;
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                // Close connection
                base.CloseConnection(cn);
            }

            return (result == 1 ? true : false);
        }

        /// <summary>
        /// Removes the link between a category and a customer, with the same rule as
        /// addCompanyCategory: true only when the RETURN value is 1.
        /// </summary>
        public bool removeCompanyCategory(int categoryID, int customerID)
        {
            int result = 0;
            SqlConnection cn = OpenConnection();

            try
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[RemoveCompanyCategory]";
                cmd.Parameters.Add(new SqlParameter("CategoryID", categoryID));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                SqlParameter ReturnValue = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                ReturnValue.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();
                result = (int)ReturnValue.Value;
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                // Close connection
                base.CloseConnection(cn);
            }

            return (result == 1 ? true : false);
        }

        /// <summary>
        /// This method is used in Terms service
        /// </summary>
        /// <param name="rows"></param>
        /// <returns></returns>
        public List<Product_Category> ProcessProductDataRows(IEnumerable<DataRow> rows)
        {
            // Maps rows that carry category and owner columns into Product_Category items. A
            // DBNull CustomerName is replaced by a fixed platform label, and the other DBNull
            // columns become null.
            var list_pc = new List<Product_Category>();
            foreach (DataRow row in rows)
            {
                list_pc.Add(new Product_Category
                {
                    CategoryID = (int)row["CategoryID"],
                    Name = (row["CategoryName"] != DBNull.Value) ? (string)row["CategoryName"] : null,
                    SubCategoryName = (row["SubCategoryName"] != DBNull.Value) ? (string)row["SubCategoryName"] : null,
                    CustomerID = row["CustomerID"] == DBNull.Value ? null : (int?)row["CustomerID"],
                    CustomerName = row["CustomerName"] != DBNull.Value ? (string)row["CustomerName"] : "EvraFen Platform"
                });
            }

            return list_pc;
        }

        /// <summary>
        /// This method is used in Terms service
        /// </summary>
        /// <param name="rows"></param>
        /// <returns></returns>
        public List<Product_Category> ProcessProductDataRowsForWebshop(IEnumerable<DataRow> rows)
        {
            // This variant reads only CategoryID and CategoryName, so its rows need no subcategory
            // or customer columns. A DBNull name becomes null.
            var list_pc = new List<Product_Category>();
            foreach (DataRow row in rows)
            {
                list_pc.Add(new Product_Category
                {
                    CategoryID = (int)row["CategoryID"],
                    Name = (row["CategoryName"] != DBNull.Value) ? (string)row["CategoryName"] : null,
                });
            }

            return list_pc;
        }

        /// <summary>
        /// Used only in ERP WebService
        /// </summary>
        /// <returns></returns>
        public int? getCategoryIDBySupplierCategoryID(int supplierID, string supplierCategoryID)
        {
            // Turns a supplier's own category code into the internal CategoryID through the
            // procedure's RETURN value, where 0 means no match and becomes null. For example, a
            // return of 42 gives 42 and a return of 0 gives null.
            int? categoryID = null;
            SqlConnection cn = OpenConnection();

            try
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetCategoryIDBySupplierCategoryID]";
                cmd.Parameters.Add(new SqlParameter("SupplierID", supplierID));
                cmd.Parameters.Add(new SqlParameter("SupplierCategoryID", supplierCategoryID));
                SqlParameter ReturnValue = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                ReturnValue.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();
                // ReturnValue.Value is boxed, so it is cast to int for the zero test and cast
                // again to int? for the result.
                categoryID = (int)ReturnValue.Value != 0 ? (int?)ReturnValue.Value : null;
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                // Close connection
                base.CloseConnection(cn);
            }

            return categoryID;
        }
        #endregion

        /// <summary>
        /// Used in ERP WebApp to compare categories between suppliers
        /// </summary>
        /// <param name="languageCode"></param>
        /// <param name="cc"></param>
        /// <returns></returns>
        public CategoriesCompare compareCategories(string languageCode, CategoriesCompare cc)
        {
            // Runs one procedure that returns details and product lists for two customer and
            // category pairs. It then fills the derived fields of the CategoriesCompare passed in
            // and returns that same instance, which cc must not be null for.
            DataSet ds = new DataSet();
            SqlConnection cn = OpenConnection();

            try
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CompareCategories]";
                cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                cmd.Parameters.Add(new SqlParameter("CategoryID1", cc.CategoryID1));
                cmd.Parameters.Add(new SqlParameter("CustomerID1", cc.CustomerID1));
                cmd.Parameters.Add(new SqlParameter("CategoryID2", cc.CategoryID2));
                cmd.Parameters.Add(new SqlParameter("CustomerID2", cc.CustomerID2));
                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = cmd;
                // The four result sets must come back in the order details 1, products 1, details
                // 2, products 2 so that the names mapped here line up.
                adapter.TableMappings.Add("Table", "CustomerCategory1Details");
                adapter.TableMappings.Add("Table1", "Category1Products");
                adapter.TableMappings.Add("Table2", "CustomerCategory2Details");
                adapter.TableMappings.Add("Table3", "Category2Products");
                adapter.Fill(ds);

                ProcessCompareCategoriesDataSet(ds, cc);
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                // Close connection
                base.CloseConnection(cn);
            }

            return cc;
        }

        /// <summary>
        /// Copies names from the first row of each details table. Only when both categories were
        /// found does it split the products by ProductID into those in category 1 only, category 2
        /// only, or both. For example, with category 1 = {1, 2, 3} and category 2 = {2, 4}, the
        /// results are only-1 {1, 3}, only-2 {4} and both {2}, with counts 3, 2, 2, 1, 1.
        /// </summary>
        public void ProcessCompareCategoriesDataSet(DataSet ds, CategoriesCompare cc)
        {
            DataRow cat = null;
            // Category 1 Details
            if (ds.Tables["CustomerCategory1Details"].Rows.Count > 0)
            {
                cat = ds.Tables["CustomerCategory1Details"].Rows[0];
                cc.CustomerName1 = cat["CustomerName"].ToString();
                cc.CategoryName1 = cat["CategoryName"].ToString();
            }
            else
            {
                // The "Category not found" text doubles as the flag tested below. CustomerName1
                // keeps whatever value the caller put there.
                cc.CategoryName1 = "Category not found";
            }
            // Category 2 Details
            if (ds.Tables["CustomerCategory2Details"].Rows.Count > 0)
            {
                cat = ds.Tables["CustomerCategory2Details"].Rows[0];
                cc.CustomerName2 = cat["CustomerName"].ToString();
                cc.CategoryName2 = cat["CategoryName"].ToString();
            }
            else
            {
                cc.CategoryName2 = "Category not found";
            }

            // All four names must differ from the not-found texts; otherwise no lists or counts
            // are set and those fields keep their earlier values.
            if (cc.CustomerName1 != "Customer not found" && cc.CategoryName1 != "Category not found"
                && cc.CustomerName2 != "Customer not found" && cc.CategoryName2 != "Category not found"
            )
            {
                // Products of Category 1
                cc.Category1Products = new List<ProductPreview>();
                foreach (DataRow row in ds.Tables["Category1Products"].Rows)
                {
                    ProductPreview item = new ProductPreview();
                    item.ProductID = (int)row["ProductID"];
                    item.ProductIdManual = row["ProductIdManual"].ToString();
                    item.Name = row["ProductName"].ToString();
                    item.ImageName = row["ImageName"].ToString();
                    // The image URL is FilesURL40 + ProductImages/ +
                    // SupplierID/ProductIdManual/ImageName, and ToString turns any DBNull column
                    // into an empty segment.
                    item.ImageURL = ConfigurationManager.AppSettings["FilesURL40"] + "ProductImages/" + row["SupplierID"].ToString() + "/" + row["ProductIdManual"].ToString() + "/" + row["ImageName"].ToString();
                    cc.Category1Products.Add(item);
                }
                // This count is the number of rows returned, before any matching is done.
                cc.Category1NumberOfProducts = cc.Category1Products.Count;
                // Products of Category 2
                cc.Category2Products = new List<ProductPreview>();
                foreach (DataRow row in ds.Tables["Category2Products"].Rows)
                {
                    ProductPreview item = new ProductPreview();
                    item.ProductID = (int)row["ProductID"];
                    item.ProductIdManual = row["ProductIdManual"].ToString();
                    item.Name = row["ProductName"].ToString();
                    item.ImageName = row["ImageName"].ToString();
                    item.ImageURL = ConfigurationManager.AppSettings["FilesURL40"] + "ProductImages/" + row["SupplierID"].ToString() + "/" + row["ProductIdManual"].ToString() + "/" + row["ImageName"].ToString();
                    cc.Category2Products.Add(item);
                }
                cc.Category2NumberOfProducts = cc.Category2Products.Count;
                // Products only in Category 1
                cc.ProductsOnlyInCategory1 = new List<ProductPreview>();
                // Each item scans the whole other list, so the cost grows with the product of the
                // two list sizes. SingleOrDefault throws if the other list holds the same
                // ProductID twice.
                cc.ProductsOnlyInCategory1 = cc.Category1Products.Where(x => cc.Category2Products.SingleOrDefault(y => y.ProductID == x.ProductID) == null).ToList();
                cc.NumberOfProductsOnlyInCategory1 = cc.ProductsOnlyInCategory1.Count;
                // Products only in Category 2
                cc.ProductsOnlyInCategory2 = new List<ProductPreview>();
                cc.ProductsOnlyInCategory2 = cc.Category2Products.Where(x => cc.Category1Products.SingleOrDefault(y => y.ProductID == x.ProductID) == null).ToList();
                cc.NumberOfProductsOnlyInCategory2 = cc.ProductsOnlyInCategory2.Count;
                // Products in Both Categories (based on ProductID !!!)
                cc.ProductsInBothCategories = new List<ProductPreview>();
                // Shared products are taken from category 1's list, so their previews are category
                // 1's rows.
                cc.ProductsInBothCategories = cc.Category1Products.Where(x => cc.Category2Products.SingleOrDefault(y => y.ProductID == x.ProductID) != null).ToList();
                cc.NumberOfProductsInBothCategories = cc.ProductsInBothCategories.Count;
            }

            // Delete from Output Data Model, because it duplicats what is send previously, even if no data, this brings the list of 200k products for ex.
            cc.Category1Products = null;
            // The full lists are cleared only after the split lists were built from them, so
            // callers receive just the split lists and counts. The clearing also happens when the
            // found check fails.
            cc.Category2Products = null;
        }

        #region Categories Pagination
        /// <summary>
        /// Distributor can paginate. Still expensive.
        /// </summary>
        /// <returns></returns>
        public List<Category> FetchCategoriesWithPagination(
            string languageCode,
            bool translations,
            bool deleted,
            int? customerID,
            bool customerCreatedCategories,
            int? existsOnWebshopCustomerID,
            int? childCustomerID,
            int? supplierID,
            bool productsWithoutWebshop,
            int? productsWithoutWebshopCustomerID,
            bool filterBatchProducts,
            bool noEmptyCategories,
            int? pageSize,
            int? pageIndex
        )
        {
            // Takes the same filters as getCategories plus PageSize and PageIndex, and sends them
            // to a paging procedure, which decides the slice. ProcessFetchCategoriesWithPagination
            // then builds the tree, and TotalItemsCount on each root carries the total when the
            // procedure returns that column.
            List<Category> list = new List<Category>();
            DataSet ds = new DataSet();
            SqlConnection cn = OpenConnection();

            try
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[FetchCategoriesWithPagination]";
                cmd.Parameters.Add(new SqlParameter("Deleted", (deleted == true ? 1 : 0)));
                if (languageCode != "all") cmd.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                if (customerID.HasValue) cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));
                cmd.Parameters.Add(new SqlParameter("customerCreatedCategories", (customerCreatedCategories == true ? 1 : 0)));
                if (existsOnWebshopCustomerID.HasValue) cmd.Parameters.Add(new SqlParameter("ExistsOnWebshopCustomerID", existsOnWebshopCustomerID));
                if (childCustomerID.HasValue) cmd.Parameters.Add(new SqlParameter("ChildCustomerID", childCustomerID));
                if (supplierID.HasValue) cmd.Parameters.Add(new SqlParameter("SupplierID", supplierID));
                cmd.Parameters.Add(new SqlParameter("ProductsWithoutWebshop", (productsWithoutWebshop == true ? 1 : 0)));
                if (productsWithoutWebshopCustomerID.HasValue) cmd.Parameters.Add(new SqlParameter("ProductsWithoutWebshopCustomerID", productsWithoutWebshopCustomerID));
                cmd.Parameters.Add(new SqlParameter("FilterBatchProducts", (filterBatchProducts == true ? 1 : 0)));
                cmd.Parameters.Add(new SqlParameter("Translations", (translations == true ? 1 : 0)));
                // The page values are left out when null, so the procedure's defaults decide the
                // page.
                if (pageSize.HasValue) cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                if (pageIndex.HasValue) cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = cmd;
                adapter.TableMappings.Add("Table", "Categories");
                adapter.TableMappings.Add("Table1", "Webshops");
                adapter.TableMappings.Add("Table2", "Translations");
                adapter.Fill(ds);

                // These are the same arguments getCategories passes, so the roots are built in
                // admin mode.
                list = ProcessFetchCategoriesWithPagination(ds, null, languageCode, translations, customerID, customerCreatedCategories, childCustomerID, noEmptyCategories, filterBatchProducts, false);
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                // Close connection
                base.CloseConnection(cn);
            }

            return list;
        }

        /// <summary>
        /// This method only include fields that are necessary, because of this it is more efficient
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="parentID"></param>
        /// <param name="languageCode"></param>
        /// <param name="translations"></param>
        /// <param name="customerID"></param>
        /// <param name="customerCreatedCategories"></param>
        /// <param name="childCustomerID"></param>
        /// <param name="noEmptyCategories"></param>
        /// <param name="filterBatchProducts"></param>
        /// <param name="isWebShop"></param>
        /// <returns></returns>
        public List<Category> ProcessFetchCategoriesWithPagination(
            DataSet ds,
            int? parentID,
            string languageCode,
            bool translations,
            int? customerID,
            bool customerCreatedCategories,
            int? childCustomerID,
            bool noEmptyCategories,
            bool filterBatchProducts,
            bool isWebShop
        )
        {
            // Builds the root level of the paged result, with the same parent choice and orphan
            // promotion as ProcessCategoriesDataSet. The roots start with ProductsCount taken from
            // the count columns and copy TotalItemsCount. Their subcategories are built by
            // ProcessCategoriesDataSet, not by this method, so only the roots carry
            // TotalItemsCount.
            List<Category> list = new List<Category>();
            Category category;
            int? activeParentID;
            foreach (DataRow row in ds.Tables["Categories"].Rows)
            {
                // Category ParentID
                if (customerID.HasValue && !customerCreatedCategories)
                {
                    // When customerID is set and customerCreatedCategories is false, nesting
                    // follows WebShopParentID, as in ProcessCategoriesDataSet.
                    activeParentID = (row["WebShopParentID"] != DBNull.Value) ? (int?)row["WebShopParentID"] : null;
                }
                else
                {
                    // In every other case nesting follows ParentID.
                    activeParentID = (row["ParentID"] != DBNull.Value) ? (int?)row["ParentID"] : null;
                }

                // Child webshops load all categories from the webshop
                if (parentID == null && childCustomerID.HasValue && customerID.HasValue && activeParentID != null)
                {
                    // Same orphan promotion as in ProcessCategoriesDataSet: only at the root call,
                    // and only when both customer IDs are given.
                    if (ds.Tables["Categories"].Select(string.Format("CategoryID = {0}", (int)activeParentID)).Count() == 0) activeParentID = null;
                }

                // Subcategory
                if (activeParentID == parentID)
                {
                    // Main Category Information
                    category = new Category
                    {
                        CategoryID = (int)row["CategoryID"],
                        Name = row["CategoryName"].ToString(),
                        ParentID = activeParentID,
                        IconURL = row["IconName"] == DBNull.Value ? null : ConfigurationManager.AppSettings["FilesURL40"] + "/CategoryImages/" + (string)row["IconName"],
                        ProductsCount = (int)row["ProductsMainCount"] + (int)row["ProductsSubcategoriesCount"],
                        TotalItemsCount = ds.Tables["Categories"].Columns.Contains("TotalItemsCount") ? (int)row["TotalItemsCount"] : 0
                    };

                    // Full webshop information, load only the products of the category
                    if (!isWebShop)
                    {
                        // Count of products that are category
                        category.ProductsMainCount = (int)row["ProductsMainCount"];
                    }

                    // Children go through ProcessCategoriesDataSet on a new instance and therefore
                    // follow its rules, including the two-level limit and the link-table count
                    // when isWebShop is true.
                    if (!isWebShop || parentID == null)
                    {
                        // Load subcategories
                        category.SubCategories = new Categories().ProcessCategoriesDataSet(ds, (int)row["CategoryID"], languageCode, translations, customerID, customerCreatedCategories, null, noEmptyCategories, filterBatchProducts, isWebShop);
                    }

                    // Full webshop information and categories tree information only
                    if (!isWebShop)
                    {
                        // Company Category
                        category.CustomerID = row["CustomerID"] != DBNull.Value ? (int?)row["CustomerID"] : null;

                        // Extra Data
                        category.ImageName = row["ImageName"] == DBNull.Value ? null : (string)row["ImageName"];
                        category.ImageURL = row["ImageName"] == DBNull.Value ? null : ConfigurationManager.AppSettings["FilesURL40"] + "/CategoryImages/" + (string)row["ImageName"];
                        category.IconName = row["IconName"] == DBNull.Value ? null : (string)row["IconName"];
                        category.ExistsOnCustomerWebshop = row["ExistsOnCustomerWebshop"] != DBNull.Value ? ((int)row["ExistsOnCustomerWebshop"] > 0) : (bool?)null;
                        category.isDeleted = (bool)row["isDeleted"];

                        // Supplier data (ERP categories)
                        category.SupplierID = row["SupplierID"] != DBNull.Value ? (int?)row["SupplierID"] : null;
                        category.SupplierCategoryID = row["SupplierCategoryID"] == DBNull.Value ? null : (string)row["SupplierCategoryID"];

                        // Include Batches in Count for Super Admin only
                        // Count of whole products from category + subcategories
                        if (filterBatchProducts)
                        {
                            // The batch count is added to the total set in the initializer, and
                            // only when isWebShop is false.
                            category.ProductsCount += (int)row["ProductsSubcategoriesBatchesCount"];
                        }
                    }

                    // Translations
                    if (translations)
                    {
                        category.Translations = new Translations().ProcessDataRows(ds.Tables["Translations"].Select(string.Format("ObjectID = {0}", (int)row["CategoryID"])));
                    }

                    // Load Webshops for Super Admin
                    if (ds.Tables.Count > 1)
                    {
                        // The Webshops lookup is gated on the dataset holding more than one table
                        // rather than on the Webshops table itself. With the three mappings used
                        // by FetchCategoriesWithPagination, that condition holds whenever the
                        // procedure returns a second result set.
                        category.Webshops = new Customers().ProcessCategoryDataRows(ds.Tables["Webshops"].Select(string.Format("CategoryID = {0}", (int)row["CategoryID"])));
                    }

                    // If there are translations, override the category name
                    if (ds.Tables["Translations"] != null && ds.Tables["Translations"].Rows.Count > 0)
                    {
                        // Replaces the name whenever any translation rows exist, whether or not
                        // the translations flag is set.
                        category.Name = DTHelper.DTTranslations(ds, (int)row["CategoryID"], languageCode, "CategoryName");
                    }

                    // Check
                    if (category.ProductsCount > 0 || !noEmptyCategories)
                    {
                        // Roots with no products are dropped only when noEmptyCategories is true,
                        // and their already built children are dropped with them.
                        list.Add(category);
                    }
                }
            }

            return list;
        }
        #endregion

        #region  PackInfo

        /// <summary>
        /// Returns the GetPackingInfo result as a plain DataTable, without mapping it to models.
        /// When filling a single DataTable, Fill loads only the first result set.
        /// </summary>
        public DataTable GetPackingInfo()
        {
            DataTable dtPackingInfo = new DataTable();
            SqlConnection cn = OpenConnection();
             

            try
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetPackingInfo]";
                using (var sda = new SqlDataAdapter(cmd))
                {
                    // The adapter is disposed after filling, while the connection is still closed
                    // in the finally block.
                    sda.Fill(dtPackingInfo);
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                // Close connection
                base.CloseConnection(cn);
            }

            return dtPackingInfo;
        }
        #endregion
    }
}
