/*
 * Reads and writes product tag groups, their tags and the links between tags and products, all
 * through stored procedures on SQL Server and the connection helpers inherited from BaseClass. The
 * read methods fill a DataSet whose result sets are renamed by table mappings. ProcessDataSet or
 * ProcessDataSetForWebshop then walks the group rows and passes each group's tag and product rows
 * to per-tag and per-product builders, matching rows by ProductTagsGroupID and ProductTagID. The
 * webshop read also keeps, in each group, only the tags whose products appear under the selected
 * tags of every other group. Writes pack translations into a table-valued parameter and report
 * their outcome through the procedure's return value, plus an output ID on create. Each public
 * call opens its own connection and closes it in a finally block, so calls share no state.
 */
using System;
using System.Collections.Generic;
using System.Data;    
using System.Data.SqlClient;
using System.Linq;
using Models;
using System.Web;
using CommonDLL;
using System.Web.Configuration;

namespace DataLayer
{
    public class ProductTags : BaseClass
    {
        /// <summary>
        /// Result codes for group create and update; in the shown code only the value 2 is tested,
        /// by CreateProductTagsGroup against the procedure's return value.
        /// </summary>
        public enum ProductTagsGroupCreateUpdateResult
        {
            ExistingKeys = 2,
            NoKeys = 3
        }

        /// <summary>
        /// Same codes as the group enum, for single tags; CreateProductTag tests the return value
        /// against 2 in the same way.
        /// </summary>
        public enum ProductTagCreateUpdateResult
        {
            ExistingKeys = 2,
            NoKeys = 3
        }

        public ProductTags() { }

        /// <summary>
        /// Loads groups with their tags, tag products and translations for the admin side; null or
        /// absent filters are left out so the procedure applies its own defaults, and languageCode
        /// "all" turns on full translation lists.
        /// </summary>
        public List<ProductTagsGroup> GetProductTagsGroups(string languageCode, int? customerID, int? productTagsGroupID, string productIdManual)
        {
            List<ProductTagsGroup> productTagsGroups = new List<ProductTagsGroup>();

            DataSet ds = new DataSet();

            SqlConnection oConn = OpenConnection();
            try
            {
                SqlCommand objCommand = oConn.CreateCommand();
                objCommand.CommandType = CommandType.StoredProcedure;
                objCommand.CommandText = "[dbo].[GetProductTagsGroups]";

                if (customerID.HasValue) objCommand.Parameters.Add(new SqlParameter("CustomerID", customerID));
                if (productTagsGroupID.HasValue) objCommand.Parameters.Add(new SqlParameter("ProductTagsGroupID", productTagsGroupID));
                if (productIdManual != null) objCommand.Parameters.Add(new SqlParameter("ProductIdManual", productIdManual));

                // With "all" no LanguageCode parameter is sent, and the same flag makes
                // ProcessDataSet attach every translation row instead of only one name.
                if (languageCode != "all") objCommand.Parameters.Add(new SqlParameter("LanguageCode", languageCode));

                SqlDataAdapter objAdapter = new SqlDataAdapter();
                // Fill names the returned result sets Table, Table1, Table2 and so on in the order
                // the procedure emits them; the mappings below rename them, and ProcessDataSet
                // looks each one up by the new name, so the procedure must return groups, group
                // translations, tags, tag translations and products in that order.
                objAdapter.SelectCommand = objCommand;
                // Table
                objAdapter.TableMappings.Add("Table", "ProductTagsGroups");
                // Table 1
                objAdapter.TableMappings.Add("Table1", "ProductTagsGroupsTranslations");
                // Table 2
                objAdapter.TableMappings.Add("Table2", "ProductTags");
                // Table 3
                objAdapter.TableMappings.Add("Table3", "ProductTagsTranslations");
                objAdapter.TableMappings.Add("Table4", "Products");
                objAdapter.Fill(ds);

                productTagsGroups = ProcessDataSet(ds, languageCode, languageCode == "all");
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on success and on rethrow alike, so the connection from OpenConnection is
                // released on every path.
                CloseConnection(oConn);
            }

            return productTagsGroups;
        }

        /// <summary>
        /// Turns each group row into a ProductTagsGroup and picks that group's tag, tag-translation
        /// and product rows with DataTable.Select filters on ProductTagsGroupID, so all three
        /// tables must carry that column. For example, group 7 gets only rows where
        /// ProductTagsGroupID = 7, and those rows are then split by tag in ProcessProductTags.
        /// </summary>
        public List<ProductTagsGroup> ProcessDataSet(DataSet ds, string languageCode, bool translations)
        {
            List<ProductTagsGroup> productTagsGroups = new List<ProductTagsGroup>();

            foreach (DataRow dr in ds.Tables["ProductTagsGroups"].Rows)
            {
                ProductTagsGroup productTagsGroup = new ProductTagsGroup
                {
                    ProductTagsGroupID = (int)dr["ProductTagsGroupID"],
                    CustomerID = (int)dr["CustomerID"],
                    SortOrder = (int)dr["SortOrder"],
                    CustomerName = dr["CustomerName"].ToString(),
                    ProductTags = ProcessProductTags(ds.Tables["ProductTags"].Select(string.Format("ProductTagsGroupID = {0}", (int)dr["ProductTagsGroupID"])), ds.Tables["ProductTagsTranslations"].Select(string.Format("ProductTagsGroupID = {0}", (int)dr["ProductTagsGroupID"])), ds.Tables["Products"].Select(string.Format("ProductTagsGroupID = {0}", (int)dr["ProductTagsGroupID"])), languageCode, translations)
                };

                // In translation mode every translation row of the group, across all languages, is
                // attached, matched by ObjectID to the group ID.
                if (translations)
                {
                    productTagsGroup.Translations = new Translations().ProcessDataRows(ds.Tables["ProductTagsGroupsTranslations"].Select(string.Format("ObjectID = {0}", (int)dr["ProductTagsGroupID"])));
                }

                // The name comes from the translation row for this group, the given language and
                // PropertyName ProductTagsGroupName. If none exists, Select returns an empty
                // array, indexing [0] throws, and the empty catch leaves Name unset; for example,
                // languageCode "de" with only an "en" row gives a group with no name.
                if (ds.Tables["ProductTagsGroupsTranslations"].Rows.Count > 0)
                {
                    try
                    {
                        productTagsGroup.Name = ds.Tables["ProductTagsGroupsTranslations"].Select(string.Format("ObjectID = {0} AND LanguageCode = '{1}' AND PropertyName = 'ProductTagsGroupName'", (int)dr["ProductTagsGroupID"], languageCode))[0]["PropertyValue"].ToString();
                    }
                    catch { }
                }

                productTagsGroups.Add(productTagsGroup);
            }
            return productTagsGroups;
        }

        /// <summary>
        /// Builds the tags of one group from that group's pre-filtered rows; products and
        /// translations are matched to each tag by comparing ProductTagID or ObjectID with the
        /// tag's ID, and Field&lt;int&gt; requires those columns to be non-null.
        /// </summary>
        public List<ProductTag> ProcessProductTags(IEnumerable<DataRow> rowsTags, IEnumerable<DataRow> rowsTranslations, IEnumerable<DataRow> rowsProducts, string languageCode, bool translations)
        {
            List<ProductTag> productTags = new List<ProductTag>();

            foreach (DataRow dr in rowsTags)
            {
                // Products are taken from the group's product rows whose ProductTagID equals this
                // tag's ID, so a product linked to two tags appears once under each.
                ProductTag productTag = new ProductTag
                {
                    ProductTagID = (int)dr["ProductTagID"],
                    ProductTagsGroupID = (int)dr["ProductTagsGroupID"],
                    SortOrder = (int)dr["SortOrder"],
                    Products = ProcessProducts(rowsProducts.Where(x => x.Field<int>("ProductTagID") == (int)dr["ProductTagID"]))
                };
                // NumOfProducts is the count of product rows found for this tag, e.g. 3 rows with
                // ProductTagID 12 give 3.
                productTag.NumOfProducts = productTag.Products.Count;
                if (translations)
                {
                    productTag.Translations = new Translations().ProcessDataRows(rowsTranslations.Where(x => x.Field<int>("ObjectID") == (int)dr["ProductTagID"]));
                }

                // First throws when no translation matches this tag, language and PropertyName
                // ProductTagName; the catch leaves Name unset, as for groups.
                if (rowsTranslations != null && rowsTranslations.Any())
                {
                    try
                    {
                        productTag.Name = rowsTranslations.Where(x => x.Field<int>("ObjectID") == (int)dr["ProductTagID"] && x.Field<string>("LanguageCode") == languageCode && x.Field<string>("PropertyName") == "ProductTagName").First()["PropertyValue"].ToString();
                    }
                    catch { }
                }
                productTags.Add(productTag);
            }
            return productTags;
        }
        /// <summary>
        /// Maps product rows to ProductID, ProductIdManual and ProductName; ToString turns DBNull
        /// values into empty strings.
        /// </summary>
        public List<Product_ProductTag> ProcessProducts(IEnumerable<DataRow> rowsProducts)
        {

            List<Product_ProductTag> products = new List<Product_ProductTag>();

            foreach (DataRow dr in rowsProducts)
            {
                Product_ProductTag product = new Product_ProductTag
                {
                    ProductID = (int)dr["ProductID"],
                    ProductIdManual = dr["ProductIdManual"].ToString(),
                    ProductName = dr["ProductName"].ToString()
                };
                products.Add(product);
            }
            return products;
        }

        /// <summary>
        /// Loads the groups shown to a webshop customer and marks the tags whose IDs are in
        /// ProductTagIDs as selected. Each unselected tag then keeps only the products that also
        /// belong to a selected tag in every other group that has a selection. Tags left without
        /// products are dropped.
        /// </summary>
        public List<ProductTagsGroup> GetWebshopProductTagsGroups(string languageCode, int customerID, int? userID, List<int> ProductTagIDs)
        {
            // A null list is replaced by an empty one, so Contains and Count below work and no tag
            // is marked selected.
            if (ProductTagIDs == null)
                ProductTagIDs = new List<int>();

            List<ProductTagsGroup> productTagsGroups = new List<ProductTagsGroup>();

            DataSet ds = new DataSet();

            // Filled by ProcessDataSetForWebshop with every selected tag from every group, then
            // used below as the filter source.
            List<ProductTag> selectedTags = new List<ProductTag>();

            SqlConnection oConn = OpenConnection();
            try
            {
                SqlCommand objCommand = oConn.CreateCommand();
                objCommand.CommandType = CommandType.StoredProcedure;
                objCommand.CommandText = "[dbo].[GetWebshopProductTagsGroups]";
                objCommand.Parameters.Add(new SqlParameter("LanguageCode", languageCode));
                objCommand.Parameters.Add(new SqlParameter("CustomerID", customerID));
                // UserID is sent only when present, so the procedure's default applies for
                // anonymous calls.
                if (userID.HasValue) objCommand.Parameters.Add(new SqlParameter("UserID", userID));

                // Three result sets come back here, renamed in order to ProductTagsGroups,
                // ProductTags and Products; the Products rows must carry both ProductTagsGroupID
                // and ProductTagID.
                SqlDataAdapter objAdapter = new SqlDataAdapter();
                objAdapter.SelectCommand = objCommand;
                // Table
                objAdapter.TableMappings.Add("Table", "ProductTagsGroups");
                // Table 1
                objAdapter.TableMappings.Add("Table1", "ProductTags");
                // Table 2;
                objAdapter.TableMappings.Add("Table2", "Products");
                objAdapter.Fill(ds);

                productTagsGroups = ProcessDataSetForWebshop(ds, ProductTagIDs, selectedTags);


                // Filtering runs only when something is selected. Example: group Color has Red
                // {P1,P2} selected, and group Size has S {P1}, M {P2,P3} and L {P3}. For Size, S
                // becomes {P1}, M becomes {P2} and L becomes empty, so L is marked for removal.
                // Color is skipped because no other group has a selection.
                if (ProductTagIDs.Count > 0)
                {
                    //for each group
                    foreach (ProductTagsGroup group in productTagsGroups)
                    {
                        //  - collect all selected tags from other groups
                        List<ProductTag> selectedTagsFromOtherGroups = selectedTags.Where(tag => tag.ProductTagsGroupID != group.ProductTagsGroupID).ToList();

                        // For every group, if there is any selected tag, filter products from other selected tags
                        if (selectedTagsFromOtherGroups.Count == 0)
                            continue;
                        //  - for each unselected tag in group, check if the products match the selected tags from other groups
                        foreach (var tag in  group.ProductTags)
                        {
                            // Selected tags are never trimmed, so the product lists used as
                            // filters stay whole, and the result does not depend on the order in
                            // which groups are visited.
                            if (tag.IsSelected == true)
                                continue;
                            // - keep only the products that match the selected tags of each other group
                            if (tag.Products.Count > 0)
                            {
                                // Only the other groups that hold at least one selected tag take
                                // part; Distinct keeps a group from being checked twice when it
                                // has several selected tags.
                                List<ProductTagsGroup> groupsToCheck = productTagsGroups.Where(gr => selectedTagsFromOtherGroups.Select(x => x.ProductTagsGroupID).Distinct().Contains(gr.ProductTagsGroupID)).ToList();

                                foreach (ProductTagsGroup group1 in groupsToCheck)
                                {
                                    // Within one other group the products of its selected tags are
                                    // merged, while across groups the results are intersected. For
                                    // example, selecting Red {P1} and Blue {P2} in Color turns a
                                    // Size tag {P1,P2,P3} into {P1,P2}.
                                    List<Product_ProductTag> selectedProductsForGroup = selectedTagsFromOtherGroups.Where(t => t.ProductTagsGroupID == group1.ProductTagsGroupID).SelectMany(p => p.Products).ToList();
                                    // ProductComparer matches entries by ProductID alone, so
                                    // products from different tags can meet in the intersection.
                                    tag.Products = tag.Products.Intersect(selectedProductsForGroup, new ProductComparer()).ToList();
                                    // Once no products are left, later groups cannot add any back,
                                    // so the loop stops early.
                                    if (tag.Products.Count == 0)
                                        break;
                                }

                            }

                            // eliminate unselected tags
                            if (tag.Products.Count == 0)
                                tag.ToRemove = true;

                        }


                    }
                }

                // Select is lazy, and the trailing ToList forces the lambda to run on every group;
                // the list it makes is thrown away, and the groups are changed in place. Tags
                // marked ToRemove or with no products are dropped, including groups with no
                // selection. The kept tags have IsSelected, ProductTagsGroupID and Products set to
                // null, so the caller receives only IDs and names.
                productTagsGroups.Select(tg => {
                    tg.ProductTags = tg.ProductTags.Where(tag => tag.ToRemove != true && tag.Products.Count > 0).Select(t => 
                    { t.IsSelected = null; t.ProductTagsGroupID = null; t.Products = null; return t; }).ToList();
                    return tg;
                }).ToList();

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(oConn);
            }

            return productTagsGroups;
        }
        /// <summary>
        /// Builds webshop groups from the three mapped tables and, as a side effect, appends each
        /// group's selected tags to the selectedTags list passed in, which
        /// GetWebshopProductTagsGroups reads afterwards. ProductTagIDs must not be null.
        /// </summary>
        public List<ProductTagsGroup> ProcessDataSetForWebshop(DataSet ds, List<int> ProductTagIDs, List<ProductTag> selectedTags)
        {
            List<ProductTagsGroup> productTagsGroups = new List<ProductTagsGroup>();

            foreach (DataRow dr in ds.Tables["ProductTagsGroups"].Rows)
            {
                ProductTagsGroup productTagsGroup = new ProductTagsGroup
                {
                    ProductTagsGroupID = (int)dr["ProductTagsGroupID"],
                    Name = dr["Name"].ToString(),
                    ProductTags = ProcessProductTagsForWebshop(ds.Tables["ProductTags"].Select(string.Format("ProductTagsGroupID = {0}", (int)dr["ProductTagsGroupID"])),
                    ds.Tables["Products"].Select(string.Format("ProductTagsGroupID = {0}", (int)dr["ProductTagsGroupID"])), ProductTagIDs)
                };

                productTagsGroups.Add(productTagsGroup);

                // These are the same ProductTag objects held in the group, not copies, so later
                // changes to their Products would show in both places.
                selectedTags.AddRange(productTagsGroup.ProductTags.Where(tag => tag.IsSelected == true).ToList());
            }
            return productTagsGroups;
        }

        /// <summary>
        /// Creates tags with ID, group ID and name. A tag is selected when its ID is in
        /// ProductTagIDs, and its products are the product rows whose ProductTagID equals the tag's
        /// ID.
        /// </summary>
        public List<ProductTag> ProcessProductTagsForWebshop(IEnumerable<DataRow> rowsTags, IEnumerable<DataRow> rowsProducts, List<int> ProductTagIDs)
        {
            List<ProductTag> productTags = new List<ProductTag>();

            foreach (DataRow dr in rowsTags)
            {
                ProductTag productTag = new ProductTag
                {
                    ProductTagID = (int)dr["ProductTagID"],
                    ProductTagsGroupID = (int)dr["ProductTagsGroupID"],
                    Name = dr["Name"].ToString(),
                    IsSelected = ProductTagIDs.Contains((int)dr["ProductTagID"]),

                    Products = ProcessProductsForTag(rowsProducts.Where(x => x.Field<int>("ProductTagID") == (int)dr["ProductTagID"]))
                };

                productTags.Add(productTag);
            }
            return productTags;
        }
        /// <summary>
        /// Keeps only ProductID for each product row, which is all the webshop filtering and the
        /// customer tag lists need.
        /// </summary>
        public List<Product_ProductTag> ProcessProductsForTag(IEnumerable<DataRow> rowsProducts)
        {

            List<Product_ProductTag> products = new List<Product_ProductTag>();

            foreach (DataRow dr in rowsProducts)
            {
                Product_ProductTag product = new Product_ProductTag
                {
                    ProductID = (int)dr["ProductID"]
                };
                products.Add(product);
            }
            return products;
        }

        /// <summary>
        /// Creates a group for the given CustomerID, with optional translations, and returns the
        /// new ID from the output parameter; a null group returns null without touching the
        /// database.
        /// </summary>
        public int? CreateProductTagsGroup(ProductTagsGroup productTagsGroup)
        {
            if (productTagsGroup == null)
                return null;

            int result;
            int? productTagsGroupID = null;

            SqlConnection oConn = OpenConnection();
            try
            {
                SqlCommand objCommand = oConn.CreateCommand();
                objCommand.CommandType = CommandType.StoredProcedure;
                objCommand.CommandText = "[dbo].[CreateProductTagsGroup]";

                objCommand.Parameters.Add(new SqlParameter("CustomerID", productTagsGroup.CustomerID));

                // Structured parameter columns are matched by position, so this column order must
                // follow the table type the procedure expects. On create, TranslationID and
                // ObjectID are left null, because the group has no ID yet, and each row is tagged
                // "insert".
                if (productTagsGroup.Translations != null)
                {
                    DataTable Translations = new DataTable("Translations");
                    Translations.Columns.Add("TranslationID");
                    Translations.Columns.Add("LanguageID");
                    Translations.Columns.Add("LanguageCode");
                    Translations.Columns.Add("ObjectID");
                    Translations.Columns.Add("ObjectType");
                    Translations.Columns.Add("PropertyName");
                    Translations.Columns.Add("PropertyValue");
                    Translations.Columns.Add("ParentUID");
                    Translations.Columns.Add("Action");

                    foreach (Translation translation in productTagsGroup.Translations)
                    {
                        // Empty PropertyValue strings are turned into database nulls by
                        // Utils.EmptyString2DBNull before they are sent.
                        Translations.Rows.Add(null, translation.LanguageID, translation.LanguageCode, null, "ProductTagsGroups", translation.PropertyName, Utils.EmptyString2DBNull(translation.PropertyValue), null, "insert");
                    }

                    // SqlDbType.Structured sends the DataTable as a table-valued parameter instead
                    // of a scalar value.
                    SqlParameter par = objCommand.Parameters.AddWithValue("TranslationsTableParameter", Translations);
                    par.SqlDbType = SqlDbType.Structured;
                }

                SqlParameter productTagsGroupIDParam = objCommand.Parameters.Add(new SqlParameter("ProductTagsGroupID", SqlDbType.Int));
                productTagsGroupIDParam.Direction = ParameterDirection.Output;
                SqlParameter retCode = objCommand.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retCode.Direction = ParameterDirection.ReturnValue;

                objCommand.ExecuteNonQuery();

                result = (int)retCode.Value;
                // A DBNull output, when the procedure sets no ID, becomes null rather than an
                // invalid cast.
                productTagsGroupID = !Convert.IsDBNull(productTagsGroupIDParam.Value) ? (int?)productTagsGroupIDParam.Value : null;

                // A return code of 2 replaces the output ID with 2, the value of ExistingKeys, so
                // the caller receives the code in place of an ID.
                if (result == 2)
                {
                    productTagsGroupID = result;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(oConn);
            }

            return productTagsGroupID;

        }

        /// <summary>
        /// Replaces the group's translations using each translation's own TranslationID and Action.
        /// It returns the procedure's return code, or 0 for a null group, and never null despite
        /// the int? type.
        /// </summary>
        public int? UpdateProductTagsGroup(ProductTagsGroup productTagsGroup, int productTagsGroupID)
        {
            if (productTagsGroup == null)
                return 0;

            int result = 0;

            SqlConnection oConn = OpenConnection();
            try
            {
                SqlCommand objCommand = oConn.CreateCommand();
                objCommand.CommandType = CommandType.StoredProcedure;
                objCommand.CommandText = "[dbo].[UpdateProductTagsGroup]";

                objCommand.Parameters.Add(new SqlParameter("ProductTagsGroupID", productTagsGroupID));

                if (productTagsGroup.Translations != null)
                {
                    DataTable Translations = new DataTable("Translations");
                    Translations.Columns.Add("TranslationID");
                    Translations.Columns.Add("LanguageID");
                    Translations.Columns.Add("LanguageCode");
                    Translations.Columns.Add("ObjectID");
                    Translations.Columns.Add("ObjectType");
                    Translations.Columns.Add("PropertyName");
                    Translations.Columns.Add("PropertyValue");
                    Translations.Columns.Add("ParentUID");
                    Translations.Columns.Add("Action");

                    foreach (Translation translation in productTagsGroup.Translations)
                    {
                        // Action is written as lowercase text, for example an enum value Update
                        // becomes "update", and ObjectID is set to the group being updated.
                        Translations.Rows.Add(translation.TranslationID, translation.LanguageID, translation.LanguageCode, productTagsGroupID, "ProductTagsGroups", translation.PropertyName, Utils.EmptyString2DBNull(translation.PropertyValue), null, translation.Action.ToString().ToLower());
                    }

                    SqlParameter par = objCommand.Parameters.AddWithValue("TranslationsTableParameter", Translations);
                    par.SqlDbType = SqlDbType.Structured;
                }
                SqlParameter retCode = objCommand.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retCode.Direction = ParameterDirection.ReturnValue;

                objCommand.ExecuteNonQuery();

                result = (int)retCode.Value;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(oConn);
            }

            return result;

        }

        /// <summary>
        /// True only when the procedure returns exactly 1; any other code gives false.
        /// </summary>
        public bool DeleteProductTagsGroup(int productTagsGroupID)
        {
            int result = 0;

            SqlConnection oConn = OpenConnection();
            try
            {
                SqlCommand objCommand = oConn.CreateCommand();
                objCommand.CommandType = CommandType.StoredProcedure;
                objCommand.CommandText = "[dbo].[DeleteProductTagsGroup]";

                objCommand.Parameters.Add(new SqlParameter("ProductTagsGroupID", productTagsGroupID));

                SqlParameter retCode = objCommand.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retCode.Direction = ParameterDirection.ReturnValue;

                objCommand.ExecuteNonQuery();

                result = (int)retCode.Value;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(oConn);
            }

            return result == 1;

        }

        /// <summary>
        /// Same flow as CreateProductTagsGroup, but the tag is placed in
        /// productTag.ProductTagsGroupID, and its translations are typed "ProductTags".
        /// </summary>
        public int? CreateProductTag(ProductTag productTag)
        {
            if (productTag == null)
                return null;

            int result;
            int? productTagID = null;

            SqlConnection oConn = OpenConnection();
            try
            {
                SqlCommand objCommand = oConn.CreateCommand();
                objCommand.CommandType = CommandType.StoredProcedure;
                objCommand.CommandText = "[dbo].[CreateProductTag]";

                objCommand.Parameters.Add(new SqlParameter("ProductTagsGroupID", productTag.ProductTagsGroupID));

                if (productTag.Translations != null)
                {
                    DataTable Translations = new DataTable("Translations");
                    Translations.Columns.Add("TranslationID");
                    Translations.Columns.Add("LanguageID");
                    Translations.Columns.Add("LanguageCode");
                    Translations.Columns.Add("ObjectID");
                    Translations.Columns.Add("ObjectType");
                    Translations.Columns.Add("PropertyName");
                    Translations.Columns.Add("PropertyValue");
                    Translations.Columns.Add("ParentUID");
                    Translations.Columns.Add("Action");

                    foreach (Translation translation in productTag.Translations)
                    {
                        Translations.Rows.Add(null, translation.LanguageID, translation.LanguageCode, null, "ProductTags", translation.PropertyName, Utils.EmptyString2DBNull(translation.PropertyValue), null, "insert");
                    }

                    SqlParameter par = objCommand.Parameters.AddWithValue("TranslationsTableParameter", Translations);
                    par.SqlDbType = SqlDbType.Structured;
                }

                SqlParameter productTagIDParam = objCommand.Parameters.Add(new SqlParameter("ProductTagID", SqlDbType.Int));
                productTagIDParam.Direction = ParameterDirection.Output;
                SqlParameter retCode = objCommand.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retCode.Direction = ParameterDirection.ReturnValue;

                objCommand.ExecuteNonQuery();

                result = (int)retCode.Value;
                productTagID = !Convert.IsDBNull(productTagIDParam.Value) ? (int?)productTagIDParam.Value : null;

                // As for groups, return code 2 is passed back in place of the new tag ID.
                if (result == 2)
                {
                    productTagID = result;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(oConn);
            }

            return productTagID;

        }

        /// <summary>
        /// Same flow as UpdateProductTagsGroup for a single tag: 0 for a null tag, otherwise the
        /// procedure's return code.
        /// </summary>
        public int? UpdateProductTag(ProductTag productTag, int productTagID)
        {
            if (productTag == null)
                return 0;

            int result = 0;

            SqlConnection oConn = OpenConnection();
            try
            {
                SqlCommand objCommand = oConn.CreateCommand();
                objCommand.CommandType = CommandType.StoredProcedure;
                objCommand.CommandText = "[dbo].[UpdateProductTag]";

                objCommand.Parameters.Add(new SqlParameter("ProductTagID", productTagID));

                if (productTag.Translations != null)
                {
                    DataTable Translations = new DataTable("Translations");
                    Translations.Columns.Add("TranslationID");
                    Translations.Columns.Add("LanguageID");
                    Translations.Columns.Add("LanguageCode");
                    Translations.Columns.Add("ObjectID");
                    Translations.Columns.Add("ObjectType");
                    Translations.Columns.Add("PropertyName");
                    Translations.Columns.Add("PropertyValue");
                    Translations.Columns.Add("ParentUID");
                    Translations.Columns.Add("Action");

                    foreach (Translation translation in productTag.Translations)
                    {
                        Translations.Rows.Add(translation.TranslationID, translation.LanguageID, translation.LanguageCode, productTagID, "ProductTags", translation.PropertyName, Utils.EmptyString2DBNull(translation.PropertyValue), null, translation.Action.ToString().ToLower());
                    }

                    SqlParameter par = objCommand.Parameters.AddWithValue("TranslationsTableParameter", Translations);
                    par.SqlDbType = SqlDbType.Structured;
                }
                SqlParameter retCode = objCommand.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retCode.Direction = ParameterDirection.ReturnValue;

                objCommand.ExecuteNonQuery();

                result = (int)retCode.Value;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(oConn);
            }

            return result;

        }

        /// <summary>
        /// True only when the procedure returns 1.
        /// </summary>
        public bool DeleteProductTag(int productTagID)
        {
            int result = 0;

            SqlConnection oConn = OpenConnection();
            try
            {
                SqlCommand objCommand = oConn.CreateCommand();
                objCommand.CommandType = CommandType.StoredProcedure;
                objCommand.CommandText = "[dbo].[DeleteProductTag]";

                objCommand.Parameters.Add(new SqlParameter("ProductTagID", productTagID));

                SqlParameter retCode = objCommand.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retCode.Direction = ParameterDirection.ReturnValue;

                objCommand.ExecuteNonQuery();

                result = (int)retCode.Value;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(oConn);
            }

            return result == 1;

        }

        /// <summary>
        /// Links a product to a tag, with addBatchProducts sent as 1 or 0, and returns true when
        /// the procedure returns a non-zero code.
        /// </summary>
        public bool AddProductTagToProduct(int productTagID, int productID, bool addBatchProducts)
        {
            int result = 1;
            bool success = false;

            SqlConnection oConn = OpenConnection();
            try
            {
                SqlCommand objCommand = oConn.CreateCommand();
                objCommand.CommandType = CommandType.StoredProcedure;
                objCommand.CommandText = "[dbo].[AddProductTagToProduct]";
                objCommand.Parameters.Add(new SqlParameter("ProductTagID", productTagID));
                objCommand.Parameters.Add(new SqlParameter("ProductID", productID));
                objCommand.Parameters.Add(new SqlParameter("AddBatchProducts", addBatchProducts ? 1 : 0));

                SqlParameter retCode = objCommand.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retCode.Direction = ParameterDirection.ReturnValue;
                // Any exception from the execute is caught here, so the method returns false
                // instead of throwing; the outer catch only sees errors raised while building the
                // command.
                try
                {
                    objCommand.ExecuteNonQuery();
                    result = (int)retCode.Value;

                    // A code of 0 means no link was added; any other code counts as success.
                    if (result == 0)
                    {
                        success = false;
                    }
                    else
                    {
                        success = true;
                    }
                }
                catch
                {
                    // cannot add duplicate
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(oConn);
            }

            return success;

        }

        /// <summary>
        /// Unlinks a product from a tag and returns true only when the procedure returns 1.
        /// </summary>
        public bool RemoveProductTagFromProduct(int productTagID, int productID)
        {
            int result = 0;

            SqlConnection oConn = OpenConnection();
            try
            {
                SqlCommand objCommand = oConn.CreateCommand();
                objCommand.CommandType = CommandType.StoredProcedure;
                objCommand.CommandText = "[dbo].[RemoveProductTagFromProduct]";
                objCommand.Parameters.Add(new SqlParameter("ProductTagID", productTagID));
                objCommand.Parameters.Add(new SqlParameter("ProductID", productID));

                SqlParameter retCode = objCommand.Parameters.Add("@ReturnVal", SqlDbType.Int);
                retCode.Direction = ParameterDirection.ReturnValue;

                objCommand.ExecuteNonQuery();

                result = (int)retCode.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(oConn);
            }

            return result == 1;

        }

        /// <summary>
        /// Builds a customer's groups from row sets supplied by the caller. Tags and products are
        /// matched to a group by ProductTagsGroupID, and names are read from the
        /// ProductTagsGroupName and ProductTagName columns.
        /// </summary>
        public List<ProductTagsGroup> ProcessCustomerTagsGroupsDataRows(IEnumerable<DataRow> rowsTagsGroups, IEnumerable<DataRow> rowsTags, IEnumerable<DataRow> rowsProducts)
        {
            List<ProductTagsGroup> productTagsGroups = new List<ProductTagsGroup>();

            foreach (DataRow dr in rowsTagsGroups)
            {
                ProductTagsGroup productTagsGroup = new ProductTagsGroup
                {
                    ProductTagsGroupID = (int)dr["ProductTagsGroupID"],
                    Name = dr["ProductTagsGroupName"].ToString(),

                    ProductTags = ProcessCustomerTagsDataRows(rowsTags.Where(x => x.Field<int>("ProductTagsGroupID") == (int)dr["ProductTagsGroupID"]), rowsProducts.Where(x => x.Field<int>("ProductTagsGroupID") == (int)dr["ProductTagsGroupID"]))
                };
                productTagsGroups.Add(productTagsGroup);
            }
            return productTagsGroups;
        }
        /// <summary>
        /// Creates tags carrying only ID, name and product IDs, and takes products whose
        /// ProductTagID equals each tag's ID from the group's product rows.
        /// </summary>
        public List<ProductTag> ProcessCustomerTagsDataRows(IEnumerable<DataRow> rowsTags, IEnumerable<DataRow> rowsProducts)
        {
            List<ProductTag> productTags = new List<ProductTag>();

            foreach (DataRow dr in rowsTags)
            {
                ProductTag productTag = new ProductTag
                {
                    ProductTagID = (int)dr["ProductTagID"],
                    Name = dr["ProductTagName"].ToString(),

                    Products = ProcessProductsForTag(rowsProducts.Where(x => x.Field<int>("ProductTagID") == (int)dr["ProductTagID"]))
                };
                productTags.Add(productTag);
            }
            return productTags;
        }

        #region Utility Methods

        /// <summary>
        /// Equality comparer for Intersect in the webshop filter; GetHashCode is used first to
        /// bucket items, and Equals is then called on items that fall in the same bucket.
        /// </summary>
        class ProductComparer : IEqualityComparer<Product_ProductTag>
        {
            /// <summary>
            /// Two entries count as the same product when their ProductID values match, whatever
            /// tag they came from.
            /// </summary>
            public bool Equals(Product_ProductTag item1, Product_ProductTag item2)
            {
                return item1.ProductID == item2.ProductID;
            }

            public int GetHashCode(Product_ProductTag item)
            {
                return new { item.ProductID, item.ProductTagID }.GetHashCode();
            }

        }

        #endregion

    }
}
