/*
 * Reads, creates and deletes product reviews through SQL Server stored procedures, and also builds
 * reviews from rows already held in memory. Each database method opens its own connection from the
 * base class and runs one command inside try/finally, so the connection is closed even when the
 * call throws. Both read methods call the same procedure and share FetchReader to turn a reader
 * row into a ProductReview. ProcessProductDataRows does a similar mapping for DataRow input
 * without touching the database.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace DataLayer
{
    public class ProductReviews : BaseClass
    {
        #region Constructor

        public ProductReviews()
        {

        }

        #endregion

        /// <summary>
        /// Either filter may be null, and a null filter sends no parameter at all, leaving the
        /// procedure's own handling for it. Every row read is mapped by FetchReader, and an empty
        /// result gives an empty list rather than null.
        /// </summary>
        public List<ProductReview> getProductReviews(int? productID, int? userID)
        {
            List<ProductReview> prLst = new List<ProductReview>();
            ProductReview pr;

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand comm = conn.CreateCommand();
                comm.CommandType = CommandType.StoredProcedure;
                comm.CommandText = "[dbo].[GetProductReviews]";

                if (productID.HasValue) { comm.Parameters.Add(new SqlParameter("ProductID", productID)); }
                if (userID.HasValue) { comm.Parameters.Add(new SqlParameter("UserID", userID)); }
    
                SqlDataReader reader = comm.ExecuteReader();

                while (reader.Read())
                {
                    pr = FetchReader(reader);
                    prLst.Add(pr);
                }
                reader.Close();

            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Runs whether the query succeeded or threw, so the connection opened above is
                // handed back to CloseConnection on both paths.
                CloseConnection(conn);
            }


            return prLst;
        }


        /// <summary>
        /// Reuses the list procedure with a ProductReviewID filter and keeps only the first row;
        /// returns null when no row comes back.
        /// </summary>
        public ProductReview getProductReview(int productReviewID)
        {
            ProductReview pr = null;

            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand comm = conn.CreateCommand();
                comm.CommandType = CommandType.StoredProcedure;
                comm.CommandText = "[dbo].[GetProductReviews]";

                comm.Parameters.Add(new SqlParameter("ProductReviewID", productReviewID));

                SqlDataReader reader = comm.ExecuteReader();

                if (reader.Read())
                {
                    pr = FetchReader(reader);
                }
                reader.Close();

            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                CloseConnection(conn);
            }

            return pr;
        }

        /// <summary>
        /// Every column except Rank is cast directly, so a database null in ProductReviewID,
        /// ProductID, UserID or ReviewDate throws InvalidCastException. Rank alone maps DBNull to a
        /// null int.
        /// </summary>
        public ProductReview FetchReader(SqlDataReader reader)
        {
            ProductReview pr = new ProductReview { ProductReviewID = (int)reader["ProductReviewID"],ProductID = (int)reader["ProductID"],UserID = (int)reader["UserID"],UserName = reader["UserName"].ToString(),Rank = reader["Rank"] != DBNull.Value? (int?)reader["Rank"] : null,Title = reader["Title"].ToString(),Comment = reader["Comment"].ToString(),ReviewDate = (DateTime)reader["ReviewDate"] };

            return pr;
        }


        public bool createProductReview(ProductReview productReview)
        {
            // A null review returns false before any connection is opened.
            if (productReview == null) { return false; }

            int? productReviewID = null;
            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand comm = conn.CreateCommand();
                comm.CommandType = CommandType.StoredProcedure;
                comm.CommandText = "[dbo].[CreateProductReview]";

                comm.Parameters.Add(new SqlParameter("ProductID", productReview.ProductID));
                comm.Parameters.Add(new SqlParameter("UserID", productReview.UserID));
                comm.Parameters.Add(new SqlParameter("Rank", productReview.Rank));
                comm.Parameters.Add(new SqlParameter("Title", productReview.Title));
                comm.Parameters.Add(new SqlParameter("Comment", productReview.Comment));
            
                // The procedure fills this output parameter with the new review's ID, and it is
                // read only after ExecuteNonQuery completes.
                SqlParameter parameter = comm.Parameters.Add(new SqlParameter("ProductReviewID", System.Data.SqlDbType.Int));
                parameter.Direction = System.Data.ParameterDirection.Output;

                comm.ExecuteNonQuery();
            
                // A DBNull output leaves productReviewID null, which the return below turns into
                // false; an output of 42, for example, gives true.
                productReviewID = Convert.IsDBNull(parameter.Value) == false ? (int?)parameter.Value : null;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                CloseConnection(conn);
            }

            //If productReviewID has a return value, product review was successfully created
            return productReviewID.HasValue ? true : false;
        }

        public bool deleteProductReview(int productReviewID)
        {

            int done = 0;
            SqlConnection conn = OpenConnection();

            try
            {
                SqlCommand comm = conn.CreateCommand();
                comm.CommandType = CommandType.StoredProcedure;
                comm.CommandText = "[dbo].[DeleteProductReview]";
                comm.Parameters.Add(new SqlParameter("ProductReviewID", productReviewID));

                // Captures the procedure's RETURN value, which the method compares against 1 to
                // report success.
                SqlParameter rtValue = comm.Parameters.Add("@ReturnVal", SqlDbType.Int);
                rtValue.Direction = ParameterDirection.ReturnValue;
                // Any failure while executing, or while casting the return value, sets done to 0,
                // so the method returns false instead of throwing.
                try
                {
                    comm.ExecuteNonQuery();
                    done = (int)rtValue.Value;
                }
                catch { done = 0; }
            }
            catch (Exception ee)
            {
                throw ee;
            }
            finally
            {
                CloseConnection(conn);
            }

            //If done is 1, product review was successfully deleted
            return done == 1;
        }

        public List<ProductReview> ProcessProductDataRows(IEnumerable<DataRow> rowsProductReviews)
        {
            List<ProductReview> prLst = new List<ProductReview>();
            ProductReview pr;
        
            foreach (DataRow dr in rowsProductReviews)
            {
                // Unlike FetchReader, this accepts DBNull in UserID and ReviewDate as well as
                // Rank, and it sets UserName to a fixed value rather than reading it from the row.
                pr = new ProductReview { ProductReviewID = (int)dr["ProductReviewID"],ProductID = (int)dr["ProductID"],UserID = dr["UserID"] == DBNull.Value ? (int?)null : (int?)dr["UserID"],UserName = "John Smith",Rank = dr["Rank"] == DBNull.Value ? (int?)null : (int?)dr["Rank"],Title = dr["Title"].ToString(),Comment = dr["Comment"].ToString(),ReviewDate = dr["ReviewDate"] == DBNull.Value ? (DateTime?)null : (DateTime?)dr["ReviewDate"] };

                prLst.Add(pr);
            }

            return prLst;
        }
    }
}
