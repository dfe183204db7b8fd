/*
 * Loads, creates and deletes supplier reviews through stored procedures, opening a connection per
 * call and closing it in a finally block. Both read methods run the same GetSupplierReviews
 * procedure and turn each positioned reader row into a SupplierReview through FetchReader. The
 * list read sends only the filters that have values, and the single read sends a review ID.
 * Creation reports success by whether the procedure hands back a new ID, and deletion by whether
 * its RETURN status is 1.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace DataLayer
{
    public class SupplierReviews : BaseClass
    {
        public SupplierReviews()
        {
            
        }

        /// <summary>
        /// A null supplierID or userID leaves that parameter out entirely, so the procedure's own
        /// default applies. For example, supplierID 5 with userID null sends only SupplierID = 5.
        /// </summary>
        public List<SupplierReview> getSupplierReviews(int? supplierID, int? userID)
        {
            List<SupplierReview> lstSupplierReviews = new List<SupplierReview>();
            SqlConnection conn = this.OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetSupplierReviews]";
                if (supplierID.HasValue)
                    cmd.Parameters.Add(new SqlParameter("SupplierID", supplierID));
                if (userID.HasValue)
                    cmd.Parameters.Add(new SqlParameter("UserID", userID));

                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    lstSupplierReviews.Add(FetchReader(reader));
                }
                // The reader is closed before the finally block closes the connection, so the
                // connection is released with no open reader on it.
                reader.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.CloseConnection(conn);
            }
            return lstSupplierReviews;

        }
        /// <summary>
        /// Reuses GetSupplierReviews with a SupplierReviewID filter and keeps only the first row;
        /// it returns null when no row matches.
        /// </summary>
        public SupplierReview getSupplierReview(int supplierReviewID)
        {
            SupplierReview supplierReview = null;
            SqlConnection conn = this.OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[GetSupplierReviews]";
                cmd.Parameters.Add(new SqlParameter("SupplierReviewID", supplierReviewID));

                SqlDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    supplierReview = FetchReader(reader);
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.CloseConnection(conn);
            }
            return supplierReview;
        }
        /// <summary>
        /// Must be called while the reader is positioned on a row. The nullable casts on
        /// SupplierReviewID, SupplierID, UserID, ReviewDate and IsDeleted throw
        /// InvalidCastException on DBNull; only Rank is checked and becomes null. The text columns
        /// go through ToString, so DBNull there becomes an empty string rather than null.
        /// </summary>
        public SupplierReview FetchReader(SqlDataReader reader)
        {
            var supplierReview = new SupplierReview()
            {
                SupplierReviewID = (int?)reader["SupplierReviewID"],
                SupplierID = (int?)reader["SupplierID"],
                UserID = (int?)reader["UserID"],
                UserName = reader["UserName"].ToString(),
                Rank = (reader["Rank"] != DBNull.Value ? (int?)reader["Rank"] : default(int?)),
                Title = reader["Title"].ToString(),
                Comment = reader["Comment"].ToString(),
                ReviewDate = (DateTime?)reader["ReviewDate"],
                IsDeleted = (bool?)reader["IsDeleted"]
            };
            return supplierReview;
        }
        /// <summary>
        /// Returns false for a null review without touching the database. Otherwise it returns true
        /// only when the procedure writes a non-null SupplierReviewID to the output parameter; the
        /// new ID itself is not returned or stored on the review.
        /// </summary>
        public bool createSupplierReview(SupplierReview supplierReview)
        {
            
            if (supplierReview == null)
            {
                return false;
            }
            int? supplierReviewID = null;
            SqlConnection conn = this.OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[CreateSupplierReview]";
                cmd.Parameters.Add(new SqlParameter("SupplierID", supplierReview.SupplierID));
                cmd.Parameters.Add(new SqlParameter("UserID", supplierReview.UserID));
                cmd.Parameters.Add(new SqlParameter("Rank", supplierReview.Rank));
                cmd.Parameters.Add(new SqlParameter("Title", supplierReview.Title));
                cmd.Parameters.Add(new SqlParameter("Comment", supplierReview.Comment));
                SqlParameter returnValue = cmd.Parameters.Add(new SqlParameter("SupplierReviewID", System.Data.SqlDbType.Int));
                returnValue.Direction = System.Data.ParameterDirection.Output;
                cmd.ExecuteNonQuery();

                supplierReviewID = Convert.IsDBNull(returnValue.Value) ? (int?)null : (int)returnValue.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.CloseConnection(conn);
            }
            return supplierReviewID.HasValue;

        }

        /// <summary>
        /// The inner catch turns any failure of the procedure call, or of reading its status, into
        /// status 0, so the method returns false instead of throwing. Only errors raised while
        /// building the command reach the outer catch. The result is true only for a RETURN status
        /// of 1.
        /// </summary>
        public bool deleteSupplierReview(int  supplierReviewID)
        {
            int status = 0;
            SqlConnection conn = this.OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "[dbo].[DeleteSupplierReview]";
                cmd.Parameters.Add(new SqlParameter("SupplierReviewID", supplierReviewID));
                SqlParameter returnValue = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                returnValue.Direction = ParameterDirection.ReturnValue;
                try
                {
                    cmd.ExecuteNonQuery();

                    status = (int)returnValue.Value;
                }
                catch
                {
                    status = 0;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.CloseConnection(conn);
            }
            return (status == 1) ? true : false;
        }
    }
}
