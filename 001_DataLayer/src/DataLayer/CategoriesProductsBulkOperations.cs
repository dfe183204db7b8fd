/*
 * Runs a set of catalogue bulk operations (copy, remove, pre-remove check, show to or hide from a
 * child web shop, batch counts) by calling one SQL Server stored procedure per method. Each method
 * opens a connection from the base class, adds optional scalar parameters only when the request
 * value is non-null, and turns ID lists into table-valued parameters. It then runs the procedure
 * and always closes the connection in a finally block. The integer return code, and for most
 * methods an output change count, is mapped to a user-facing message string.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using Models;

namespace DataLayer
{
    /// <summary>
    /// Gets OpenConnection and CloseConnection from BaseClass; no state is kept between calls, so
    /// each method opens and closes its own connection.
    /// </summary>
    public class CategoriesProductsBulkOperations: BaseClass
    {
        public CategoriesProductsBulkOperations() {}

			/// <summary>
			/// Bulk copy web shop categories with subcategories or only selected categories
			/// and products from one web shop to another.
			/// </summary>
			/// <param name="request">Bulk copy request.</param>
			/// <returns>Bulk copy result.</returns>
			public string BulkCopyCategoriesAndProducts(CategoriesProductsBulkCopyRequest request)
			{
				// These defaults only matter after a successful call, because any exception is
				// rethrown before the result mapping is reached.
				int retVal = 0;
				string message = string.Empty;
				int numberOfChanges = 0;

				// Opened before the try, so if opening fails there is no connection for the
				// finally block to close.
				SqlConnection conn = OpenConnection();
				try
				{
					SqlCommand cmd = conn.CreateCommand();
					cmd.CommandType = CommandType.StoredProcedure;
					// Five minutes, longer than the default command timeout, because a copy can
					// touch many categories and products in one procedure call.
					cmd.CommandTimeout = 300;
					cmd.CommandText = "[dbo].[BulkCopyCategoriesAndProducts]";
					// The flag is 1 only when RoleCode, trimmed and lowercased, equals
					// "evrafen_superadmin". For example, " EvraFen_SuperAdmin " gives 1, while
					// null or any other role gives 0.
					cmd.Parameters.Add(new SqlParameter("EvraFenAdmin", request.RoleCode != null && request.RoleCode.Trim().ToLower() == "evrafen_superadmin" ? 1 : 0));
					// A null ID is left out of the parameter list entirely rather than being sent
					// as a NULL value.
					if (request.SourceCustomerID != null)
						cmd.Parameters.Add(new SqlParameter("SourceCustomerID", request.SourceCustomerID));
					if (request.DestinationCustomerID != null)
						cmd.Parameters.Add(new SqlParameter("DestinationCustomerID", request.DestinationCustomerID));
					// The three flags, ExcludeCategories and CopyBatchProducts are always sent,
					// whatever their values.
					cmd.Parameters.Add(new SqlParameter("IncludeSubcategories", request.IncludeSubcategories));
					cmd.Parameters.Add(new SqlParameter("IncludeProducts", request.IncludeProducts));
					cmd.Parameters.Add(new SqlParameter("ExcludeCategories", request.ExcludeCategories));
					if (request.DestinationCategoryID != null)
						cmd.Parameters.Add(new SqlParameter("DestinationCategoryID", request.DestinationCategoryID));
					cmd.Parameters.Add(new SqlParameter("CopyBatchProducts", request.CopyBatchProducts));

					// A null list adds no parameter, while an empty list still sends a table with
					// zero rows.
					if (request.Categories != null)
					{
            // A one-column table with one row per category ID; the column is created without a
            // type.
            DataTable tvp = new DataTable("Categories");
						tvp.Columns.Add("CategoryID");

						foreach(var c in request.Categories)
						{
							tvp.Rows.Add(new object[] { c });
						}

						// Setting Structured is what makes the DataTable go to the server as a
						// table-valued parameter.
						var sqlParameter = cmd.Parameters.AddWithValue("Categories", tvp);
						sqlParameter.SqlDbType = SqlDbType.Structured;
					}
				
					if (request.Products != null)
					{
            DataTable tvp = new DataTable("Products");
						tvp.Columns.Add("ProductID");

						foreach(var p in request.Products)
						{
							tvp.Rows.Add(new object[] { p });
						}

						var sqlParameter = cmd.Parameters.AddWithValue("Products", tvp);
						sqlParameter.SqlDbType = SqlDbType.Structured;
					}

					// The procedure fills this in with how many rows it changed. It decides
					// between the two success messages further down.
					SqlParameter paramNumberOfChanges = cmd.Parameters.Add(new SqlParameter("NumberOfChanges", SqlDbType.Int));
					paramNumberOfChanges.Direction = ParameterDirection.Output;
					// Holds the integer the procedure RETURNs: 0 means success, and the values
					// from 101 up are the error codes mapped below.
					SqlParameter paramReturnVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
					paramReturnVal.Direction = ParameterDirection.ReturnValue;
					cmd.ExecuteNonQuery();
					// Both casts need the procedure to have set these values. A NULL output
					// arrives as DBNull and the cast throws, after which the finally block still
					// closes the connection.
					numberOfChanges = (int)paramNumberOfChanges.Value;
					retVal = (int)paramReturnVal.Value;
				}
				catch(Exception ex)
				{
					message = ex.Message;
					// The exception reaches the caller, so the message assigned just above is
					// never returned.
					throw ex;
				}
				finally
				{
					// Runs on both success and failure, so the connection is released before the
					// result is mapped.
					CloseConnection(conn);
				}

				// Return code 0 with a positive count reports a copy, and 0 with a count of 0
				// reports that nothing changed. Each known error code gets its own explanation.
				if (retVal == 0)
				{
					if (numberOfChanges > 0)
					{
						// The destination wording follows DestinationCustomerID: when it is set
						// the text says web shop, and when it is null it names the platform.
						message = "Categories and/or products successfully copied to " + ((request.DestinationCustomerID != null) ? "web shop" : "Link Platform") + ".";
					}
          else
					{
						message = "No changes were made.";
					}
				}
        else if (retVal == 101)
				{
					message = "Selected destination category does not exist on destination web shop.";
				}
        else if (retVal == 102)
				{
					message = "Selected destination category does not exist on Link Platform.";
				}
        else if (retVal == 103)
				{
					message = "Selected destination category is sub-category on destination web shop. It is not allowed to copy categories to sub-category because system supports only two levels of categories.";
				}
        else if (retVal == 104)
				{
					message = "Selected destination category is sub-category on Link Platform. It is not allowed to copy categories to sub-category because system supports only two levels of categories.";
				}
        else if (retVal == 105)
				{
					message = "Access denied. Web shop admin of child web shop can only copy from his parent web shop.";
				}
        else if (retVal == 106)
				{
					message = "Copying categories with their sub-categories to existing destination category is not supported because system supports only two levels of categories. Categories with their sub-categories can only be copied to the root of the web shop / Link Platform.";
				}

			  // A return code not listed above leaves the message as an empty string.
			  return message;
    }

			/// <summary>
			/// Checks whether bulk removing categories and products from one web shop or from LINK Platform
			/// would leave products that are not in any other category.
			/// </summary>
			/// <param name="request">Bulk remove request.</param>
			/// <returns>Confirmation question, or null when no product would be affected.</returns>
			public string BulkRemoveCheckProducts(CategoriesProductsBulkRemoveRequest request)
			{
				// Only the return code is read here; this procedure has no change-count output.
				int retVal = 0;
				// Starts as null because null is the "nothing to confirm" result this method
				// returns.
				string message = null;

				SqlConnection conn = OpenConnection();
				try
				{
					SqlCommand cmd = conn.CreateCommand();
					cmd.CommandType = CommandType.StoredProcedure;
					cmd.CommandText = "[dbo].[BulkRemoveCheckProducts]";
					// Same rule as the remove call: null IDs are omitted, and the lists become
					// table-valued parameters only when non-null.
					if (request.CustomerID != null)
						cmd.Parameters.Add(new SqlParameter("CustomerID", request.CustomerID));
					if (request.CategoryID != null)
						cmd.Parameters.Add(new SqlParameter("CategoryID", request.CategoryID));

				  if (request.Categories != null)
          {
            DataTable tvp = new DataTable("Categories");
            tvp.Columns.Add("CategoryID");

            foreach (var c in request.Categories)
            {
              tvp.Rows.Add(new object[] { c });
            }

            var sqlParameter = cmd.Parameters.AddWithValue("Categories", tvp);
            sqlParameter.SqlDbType = SqlDbType.Structured;
          }
				
					if (request.Products != null)
					{
            DataTable tvp = new DataTable("Products");
						tvp.Columns.Add("ProductID");

						foreach(var p in request.Products)
						{
							tvp.Rows.Add(new object[] { p });
						}

						var sqlParameter = cmd.Parameters.AddWithValue("Products", tvp);
						sqlParameter.SqlDbType = SqlDbType.Structured;
					}

					SqlParameter paramReturnVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
					paramReturnVal.Direction = ParameterDirection.ReturnValue;
					cmd.ExecuteNonQuery();
					// The command has no explicit timeout, so the provider default applies.
					retVal = (int)paramReturnVal.Value;
				}
        catch(Exception ex)
				{
					message = ex.Message;
					throw ex;
        }
        finally
				{
					CloseConnection(conn);
				}

				// Code 0 gives null, which tells the caller the removal needs no confirmation.
				// Codes 101 and 102 return a question to show the user first, worded for web shop
				// or platform.
				if (retVal == 0)
				{
					message = null;
				}
        else if (retVal == 101)
				{
					message = "One or more products which you are about to remove from web shop do not exist in any other category and will not be available on web shop any more. Are you sure you want to do this?";
				}
        else if (retVal == 102)
				{
					message = "One or more products which you are about to remove from LINK Platform do not exist in any other category and will not be available on LINK Platform any more. Are you sure you want to do this?";
				}

				// A code other than 0, 101 or 102 also returns null.
				return message;
			}

			/// <summary>
			/// Bulk remove web shop categories with subcategories or only selected categories
			/// and products from one web shop or from LINK Platform.
			/// </summary>
			/// <param name="request">Bulk remove request.</param>
			/// <returns>Bulk remove result.</returns>
			public string BulkRemoveCategoriesAndProducts(CategoriesProductsBulkRemoveRequest request)
			{
				// Takes the same request type as BulkRemoveCheckProducts, so callers can run the
				// check first and then this call with the same request.
				int retVal = 0;
				string message = string.Empty;
				int numberOfChanges = 0;

				SqlConnection conn = OpenConnection();
				try
				{
					SqlCommand cmd = conn.CreateCommand();
					cmd.CommandType = CommandType.StoredProcedure;
					cmd.CommandText = "[dbo].[BulkRemoveCategoriesAndProducts]";
					if (request.CustomerID != null)
						cmd.Parameters.Add(new SqlParameter("CustomerID", request.CustomerID));
					if (request.CategoryID != null)
						cmd.Parameters.Add(new SqlParameter("CategoryID", request.CategoryID));
					// Always sent, even when it is false.
					cmd.Parameters.Add(new SqlParameter("RemoveBatchProducts", request.RemoveBatchProducts));

					if (request.Categories != null)
					{
            DataTable tvp = new DataTable("Categories");
						tvp.Columns.Add("CategoryID");

						foreach(var c in request.Categories)
						{
							tvp.Rows.Add(new object[] { c });
						}

						var sqlParameter = cmd.Parameters.AddWithValue("Categories", tvp);
						sqlParameter.SqlDbType = SqlDbType.Structured;
					}
				
					if (request.Products != null)
					{
            DataTable tvp = new DataTable("Products");
						tvp.Columns.Add("ProductID");

						foreach(var p in request.Products)
						{
							tvp.Rows.Add(new object[] { p });
						}

						var sqlParameter = cmd.Parameters.AddWithValue("Products", tvp);
						sqlParameter.SqlDbType = SqlDbType.Structured;
					}

					// The change count decides between the success message and "No changes were
					// made."
					SqlParameter paramNumberOfChanges = cmd.Parameters.Add(new SqlParameter("NumberOfChanges", SqlDbType.Int));
					paramNumberOfChanges.Direction = ParameterDirection.Output;
					SqlParameter paramReturnVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
					paramReturnVal.Direction = ParameterDirection.ReturnValue;
					cmd.ExecuteNonQuery();
					numberOfChanges = (int)paramNumberOfChanges.Value;
					retVal = (int)paramReturnVal.Value;
				}
        catch(Exception ex)
				{
					message = ex.Message;
					throw ex;
        }
        finally
				{
					CloseConnection(conn);
				}

				// The mapping matches the copy method: code 0 splits on the count, and 101 or 102
				// report a missing category.
				if (retVal == 0)
				{
					if (numberOfChanges > 0)
					{
						// A non-null CustomerID gives "Categories and/or products successfully
						// removed from web shop.", and a null CustomerID gives "Products
						// successfully removed from" followed by the platform name.
						message = ((request.CustomerID != null) ? "Categories and/or products" : "Products") + " successfully removed from " + ((request.CustomerID != null) ? "web shop" : "Link Platform") + ".";
					}
          else
					{
						message = "No changes were made.";
					}
				}
        else if (retVal == 101)
				{
					message = "Category from which you want to remove products does not exist on web shop.";
				}
        else if (retVal == 102)
				{
					message = "Category from which you want to remove products does not exist on Link Platform.";
				}

			  // An unlisted return code returns the empty string.
			  return message;
    }

			/// <summary>
			/// Bulk set visible child web shop categories with subcategories
			/// or only selected child web shop categories and their products.
			/// </summary>
			/// <param name="request">Request.</param>
			/// <returns>Bulk set visible result.</returns>
			public string SetCategoriesAndProductsVisibleToChildWebshop(CategoriesProductsSetVisibleToChildWebshopRequest request)
			{
				int retVal = 0;
				string message = string.Empty;
				int numberOfChanges = 0;

				SqlConnection conn = OpenConnection();
				try
				{
					SqlCommand cmd = conn.CreateCommand();
					cmd.CommandType = CommandType.StoredProcedure;
					cmd.CommandText = "[dbo].[SetCategoriesAndProductsVisibleToChildWebshop]";
					// Unlike the copy and remove calls, both customer IDs and both flags are added
					// without a null check.
					cmd.Parameters.Add(new SqlParameter("ParentCustomerID", request.ParentCustomerID));
					cmd.Parameters.Add(new SqlParameter("ChildCustomerID", request.ChildCustomerID));
					cmd.Parameters.Add(new SqlParameter("IncludeSubcategories", request.IncludeSubcategories));
					cmd.Parameters.Add(new SqlParameter("IncludeProducts", request.IncludeProducts));

					if (request.Categories != null)
					{
            DataTable tvp = new DataTable("Categories");
						tvp.Columns.Add("CategoryID");

						foreach(var c in request.Categories)
						{
							tvp.Rows.Add(new object[] { c });
						}

						var sqlParameter = cmd.Parameters.AddWithValue("Categories", tvp);
						sqlParameter.SqlDbType = SqlDbType.Structured;
					}
				
					if (request.Products != null)
					{
            DataTable tvp = new DataTable("Products");
						tvp.Columns.Add("ProductID");

						foreach(var p in request.Products)
						{
							tvp.Rows.Add(new object[] { p });
						}

						var sqlParameter = cmd.Parameters.AddWithValue("Products", tvp);
						sqlParameter.SqlDbType = SqlDbType.Structured;
					}

					// The output count and return code are read the same way as in the other bulk
					// methods.
					SqlParameter paramNumberOfChanges = cmd.Parameters.Add(new SqlParameter("NumberOfChanges", SqlDbType.Int));
					paramNumberOfChanges.Direction = ParameterDirection.Output;
					SqlParameter paramReturnVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
					paramReturnVal.Direction = ParameterDirection.ReturnValue;
					cmd.ExecuteNonQuery();
					numberOfChanges = (int)paramNumberOfChanges.Value;
					retVal = (int)paramReturnVal.Value;
				}
        catch(Exception ex)
				{
					message = ex.Message;
					throw ex;
        }
        finally
				{
					CloseConnection(conn);
				}

				// Code 0 splits on the change count, and 101 means the two IDs are not a parent
				// and child pair. Any other code gives an empty string.
				if (retVal == 0)
				{
					if (numberOfChanges > 0)
					{
						message = "Categories and/or products successfully set visible to child web shop.";
					}
          else
					{
						message = "No changes were made.";
					}
				}
        else if (retVal == 101)
				{
					message = "Supplied ParentCustomerID is not parent web shop for supplied ChildCustomerID.";
				}

			  return message;
    }

			/// <summary>
			/// Bulk set invisible child web shop categories with subcategories
			/// or only selected child web shop categories and their products.
			/// </summary>
			/// <param name="request">Request.</param>
			/// <returns>Bulk set invisible result.</returns>
			public string SetCategoriesAndProductsInvisibleToChildWebshop(CategoriesProductsSetInvisibleToChildWebshopRequest request)
			{
				int retVal = 0;
				string message = string.Empty;
				int numberOfChanges = 0;

				SqlConnection conn = OpenConnection();
				try
				{
					SqlCommand cmd = conn.CreateCommand();
					cmd.CommandType = CommandType.StoredProcedure;
					// Only the two customer IDs and the optional lists are sent; this call has no
					// subcategory or product flags.
					cmd.CommandText = "[dbo].[SetCategoriesAndProductsInvisibleToChildWebshop]";
					cmd.Parameters.Add(new SqlParameter("ParentCustomerID", request.ParentCustomerID));
					cmd.Parameters.Add(new SqlParameter("ChildCustomerID", request.ChildCustomerID));

					if (request.Categories != null)
					{
            DataTable tvp = new DataTable("Categories");
						tvp.Columns.Add("CategoryID");

						foreach(var c in request.Categories)
						{
							tvp.Rows.Add(new object[] { c });
						}

						var sqlParameter = cmd.Parameters.AddWithValue("Categories", tvp);
						sqlParameter.SqlDbType = SqlDbType.Structured;
					}
				
					if (request.Products != null)
					{
            DataTable tvp = new DataTable("Products");
						tvp.Columns.Add("ProductID");

						foreach(var p in request.Products)
						{
							tvp.Rows.Add(new object[] { p });
						}

						var sqlParameter = cmd.Parameters.AddWithValue("Products", tvp);
						sqlParameter.SqlDbType = SqlDbType.Structured;
					}

					SqlParameter paramNumberOfChanges = cmd.Parameters.Add(new SqlParameter("NumberOfChanges", SqlDbType.Int));
					paramNumberOfChanges.Direction = ParameterDirection.Output;
					SqlParameter paramReturnVal = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
					paramReturnVal.Direction = ParameterDirection.ReturnValue;
					cmd.ExecuteNonQuery();
					numberOfChanges = (int)paramNumberOfChanges.Value;
					retVal = (int)paramReturnVal.Value;
				}
        catch(Exception ex)
				{
					message = ex.Message;
					throw ex;
        }
        finally
				{
					CloseConnection(conn);
				}

				// Same mapping as the visible variant, with the invisible wording.
				if (retVal == 0)
				{
					if (numberOfChanges > 0)
					{
						message = "Categories and/or products successfully set invisible to child web shop.";
					}
          else
					{
						message = "No changes were made.";
					}
				}
        else if (retVal == 101)
				{
					message = "Supplied ParentCustomerID is not parent web shop for supplied ChildCustomerID.";
				}

			  return message;
    }

			/// <summary>
			/// Returns one ProductBatchCount per row that the procedure returns for the given
			/// product IDs. A null ProductIDs throws inside the try when the loop starts, and that
			/// exception is rethrown to the caller.
			/// </summary>
			public List<ProductBatchCount> GetProductBatchCount(List<int> ProductIDs)
			{
				 
				SqlConnection conn = OpenConnection();
				// Created before the try, so a successful call with no rows returns an empty list
				// rather than null.
				List<ProductBatchCount> ProductBatchCountList = new List<ProductBatchCount>();
				try
				{
					DataTable dt = new DataTable();
					SqlCommand cmd = conn.CreateCommand();
					cmd.CommandType = CommandType.StoredProcedure;
					cmd.CommandTimeout = 300;
					cmd.CommandText = "[dbo].[GetProductBatchCount]";

					// An empty ProductIDs list still sends a zero-row table under the parameter
					// name "ProductIDs".
					DataTable tvp = new DataTable("Products");
					tvp.Columns.Add("ProductID");  

					foreach(var p in ProductIDs)
					{
						tvp.Rows.Add(new object[] { p });
					}

					var sqlParameter = cmd.Parameters.AddWithValue("ProductIDs", tvp);
					sqlParameter.SqlDbType = SqlDbType.Structured;
				 
						// The adapter runs the command on the already open connection and loads
						// the first result set into dt.
						var da = new SqlDataAdapter();
						da.SelectCommand = cmd;
						// table aliasing only affects the tableName property and the correspoing tablemappings mapping value
						da.TableMappings.Add("Table", "ProductBatchCount");
						da.Fill(dt);

						// Each row must have non-null int columns ProductID, ProductBatchID and
						// Cnt. A missing column or a DBNull value throws during the cast, and the
						// exception reaches the caller after the connection is closed.
						foreach (DataRow dr in dt.Rows)
						{                               
							ProductBatchCount ProductBatchCount = new ProductBatchCount  
							{
								ProductId = (int)dr["ProductID"], //dr is DataRow object
								ProductBatchID = (int)dr["ProductBatchID"],  
								Count = (int)dr["Cnt"]  
							};
							ProductBatchCountList.Add(ProductBatchCount);
						}                           
				  
				}
				catch (Exception ex)
				{
					throw ex;
				}
				finally
				{
					CloseConnection(conn);
				}

			  // The list holds rows in the order the procedure returned them, with no sorting or
			  // de-duplication here.
			  return ProductBatchCountList;
			}
    }
}
