/*
 * Reads and writes product brands through SQL Server stored procedures, turning result rows into
 * model objects. Each method opens its own connection with OpenConnection, runs one procedure,
 * maps the rows and closes the connection in a finally block, so no connection outlives a call.
 * Exceptions are rethrown to the caller after cleanup. Brand image paths are built from the
 * FilesURL40 app setting plus a fixed "/BrandImage/" segment.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace DataLayer
{
    /// <summary>
    /// Holds no fields of its own, so each call is independent of earlier calls on the same
    /// instance.
    /// </summary>
    public class ProductBrands : BaseClass
    {
        #region Constructor
        public ProductBrands()
        {
        } 
        #endregion
        /// <summary>
        /// Passes the brand's fields to CreateBrand and returns the procedure's scalar result as an
        /// int.
        /// </summary>
        public int CreateBrand(Models.ProductBrand ProductBrands)
        {
            int Result = 0;
            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[CreateBrand]";
                // BrandName must be non-null, because Trim is called on it before the command
                // runs; only the name is trimmed.
                command.Parameters.Add(new SqlParameter("BrandName", ProductBrands.BrandName.Trim()));
                command.Parameters.Add(new SqlParameter("@BrandDescription", ProductBrands.BrandDescription));
                command.Parameters.Add(new SqlParameter("@IsActive", ProductBrands.IsActive));
                command.Parameters.Add(new SqlParameter("@IsUpdate", ProductBrands.IsUpdate));
                command.Parameters.Add(new SqlParameter("@Image", ProductBrands.ImageName));

                // ExecuteScalar returns the first column of the first row. If there is no row,
                // Convert.ToInt32(null) yields 0, while a DBNull value throws.
                Result = Convert.ToInt32(command.ExecuteScalar());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on success and on failure, so the connection opened above is released
                // either way.
                CloseConnection(connection);
            }
            return Result;
        }

        /// <summary>
        /// Returns one page of brands. PageIndex and PageSize go straight to GetBrands, and an
        /// empty result gives an empty list rather than null.
        /// </summary>
        public List<Models.GetProductBrand> GetProductBrands(int PageIndex, int PageSize)
        {
            DataTable dataTable = new DataTable();
            List<Models.GetProductBrand> Result = new List<Models.GetProductBrand>();
            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[GetBrands]";
                command.Parameters.Add(new SqlParameter("PageIndex", PageIndex));
                command.Parameters.Add(new SqlParameter("PageSize", PageSize));
                using (SqlDataAdapter adapter = new SqlDataAdapter(command))
                {
                    adapter.Fill(dataTable);
                    if (dataTable.Rows.Count > 0)
                    {
                        foreach (DataRow dataRow in dataTable.Rows)
                        {
                            // A null ImageName gives a null ImagePath, and ImageName becomes ""
                            // because DBNull converts to an empty string. If the setting is "base"
                            // and ImageName is "logo.png", ImagePath is
                            // "base/BrandImage/logo.png". Name, Description, IsActive and BrandId
                            // must be present. A DBNull IsActive or BrandId makes the Convert call
                            // throw.
                            Models.GetProductBrand manageProductFlavor = new Models.GetProductBrand
                            {
                                BrandName = dataRow["Name"].ToString(),
                                BrandDescription = dataRow["Description"].ToString(),
                                IsActive = Convert.ToBoolean(dataRow["IsActive"]),
                                BrandId = Convert.ToInt32(dataRow["BrandId"]),
                                ImagePath =dataRow["ImageName"] != DBNull.Value ? ConfigurationManager.AppSettings["FilesURL40"] + "/BrandImage/" + dataRow["ImageName"].ToString() : null,
                                ImageName = dataRow["ImageName"].ToString()
                            };
                            Result.Add(manageProductFlavor);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }
            return Result;
        }

        /// <summary>
        /// Looks up one brand by id. When GetBrand returns no row, the caller gets a
        /// default-constructed object, not null, so BrandId is left at 0.
        /// </summary>
        public Models.GetProductBrand GetProductBrand(int Id)
        {
            DataTable dataTable = new DataTable();
            Models.GetProductBrand Result = new Models.GetProductBrand();
            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[GetBrand]";
                command.Parameters.Add(new SqlParameter("BrandId", Id));
                using (SqlDataAdapter adapter = new SqlDataAdapter(command))
                {
                    adapter.Fill(dataTable);
                    if (dataTable.Rows.Count > 0)
                    {
                        // Every row overwrites the same object, so if several rows come back, the
                        // last row's values are the ones returned.
                        foreach (DataRow dataRow in dataTable.Rows)
                        {
                            Result.BrandName = dataRow["Name"].ToString();
                            Result.BrandDescription = dataRow["Description"].ToString();
                            Result.IsActive = Convert.ToBoolean(dataRow["IsActive"]);
                            Result.BrandId = Convert.ToInt32(dataRow["BrandId"]);
                            Result.ImagePath = dataRow["ImageName"] != DBNull.Value ? ConfigurationManager.AppSettings["FilesURL40"] + "/BrandImage/" + dataRow["ImageName"].ToString() : null;
                            Result.ImageName = dataRow["ImageName"].ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }
            return Result;
        }
        /// <summary>
        /// Returns per-brand product counts from GetBrandCount, filtered by the UserId and
        /// CustomerId the procedure receives.
        /// </summary>
        public List<Models.BrandCount> GetBrandCount(int UserId, int CustomerId)
        {
            DataTable dataTable = new DataTable();
            List<Models.BrandCount> Result = new List<Models.BrandCount>();
            SqlConnection connection = OpenConnection();
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[dbo].[GetBrandCount]";
                command.Parameters.Add(new SqlParameter("UserId", UserId));
                command.Parameters.Add(new SqlParameter("CustomerId", CustomerId));
                using (SqlDataAdapter adapter = new SqlDataAdapter(command))
                {
                    adapter.Fill(dataTable);
                    if (dataTable.Rows.Count > 0)
                    {
                        foreach (DataRow dataRow in dataTable.Rows)
                        {
                            // TotalProducts is read from the BrandCount column. That column and
                            // BrandId must be non-null, or Convert.ToInt32 throws.
                            Models.BrandCount brandCount = new Models.BrandCount
                            {
                                BrandName = dataRow["Name"].ToString(),
                                TotalProducts = Convert.ToInt32(dataRow["BrandCount"]),
                                BrandId = Convert.ToInt32(dataRow["BrandId"]),
                            };
                            Result.Add(brandCount);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }
            return Result;
        }
    }
}
