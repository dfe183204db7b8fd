/*
 * Stores and reads customer inquiries through stored procedures, opening a connection from the
 * base class in each method and closing it in a finally block. getInquiries and getInquiry both
 * call the getInquiries procedure, which returns inquiries and their files as two result sets, and
 * ProcessDataSet joins the files to each inquiry by InquiryID. createInquiry passes only the
 * fields that are set, can attach a copy of the primary image of a product found by its manual ID,
 * sends the files as a table-valued parameter and reads back the new ID. The copied image is
 * deleted if the insert fails. The update and delete methods report success only when the
 * procedure returns 1.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using Models;
using System.Configuration;
using System.IO;

namespace DataLayer
{
	public class Inquiries : BaseClass
	{
		public Inquiries () { }

        /// <summary>
        /// CustomerID, the page values and the Important flag (sent as 1 or 0) are always passed,
        /// while UserID is passed only when given.
        /// </summary>
        public List<Inquiry> getInquiries(int pageSize, int pageIndex, bool important, int? userID, int customerId)
        {
            List<Inquiry> result = new List<Inquiry>();
            DataSet ds = new DataSet();

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[getInquiries]";

                cmd.Parameters.Add(new SqlParameter("Important", important ? 1 : 0));
                cmd.Parameters.Add(new SqlParameter("PageSize", pageSize));
                cmd.Parameters.Add(new SqlParameter("PageIndex", pageIndex));
                cmd.Parameters.Add(new SqlParameter("CustomerID", customerId));
                if (userID != null)
                    cmd.Parameters.Add(new SqlParameter("UserID", userID));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                // Names the first result set "Inquiries" and the second "InquiryFiles", which are
                // the table names ProcessDataSet looks up.
                da.TableMappings.Add("Table", "Inquiries");
                da.TableMappings.Add("Table1", "InquiryFiles");
                da.Fill(ds);

                result = ProcessDataSet(ds);


            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
            return result;
        }

        public List<Inquiry> ProcessDataSet(DataSet ds)
        {
            List<Inquiry> result = new List<Inquiry>();
            // Builds one Inquiry per row of the Inquiries table, whose file rows must be in the
            // InquiryFiles table of the same DataSet.
            foreach (DataRow dr in ds.Tables["Inquiries"].Rows)
            {
                // InquiryID, InquiryStatusID, isImportant, InquiryDate and both unread flags are
                // cast without a DBNull check, so these columns must be non-null.
                // InquiryStatusCode, Email and ProductDescription use ToString, so NULL becomes an
                // empty string. DeliveryTime comes from the DeliveryDate column. Files are picked
                // with the row filter "InquiryID = n", for example "InquiryID = 42". Customer is
                // filled from Name, ContactEmail and WebshopName, and TotalItemsCount is copied
                // from each row.
                var inq = new Inquiry()
                {
                    InquiryID = (int?)dr["InquiryID"],
                    InquiryStatusID = (int?)dr["InquiryStatusID"],
                    InquiryStatusCode = dr["InquiryStatusCode"].ToString(),
                    UserID = dr["UserID"] != DBNull.Value ? (int?)dr["UserID"] : null,
                    ProductID = dr["ProductID"] != DBNull.Value ? (int?)dr["ProductID"] : null,
                    ProductIdManual = dr["ProductIdManual"] != DBNull.Value ? dr["ProductIdManual"].ToString() : null,
                    ProductName = dr["ProductName"] != DBNull.Value ? dr["ProductName"].ToString() : null,
                    CustomerID = dr["CustomerID"] != DBNull.Value ? (int?)dr["CustomerID"] : null,
                    CompanyName = dr["CompanyName"] != DBNull.Value ? dr["CompanyName"].ToString() : null,
                    Email = dr["Email"].ToString(),
                    ProductDescription = dr["ProductDescription"].ToString(),
                    Quantity = dr["Quantity"] != DBNull.Value ? (int?)dr["Quantity"] : null,
                    Color = dr["Color"] != DBNull.Value ? dr["Color"].ToString() : null,
                    Logo = dr["Logo"] != DBNull.Value ? dr["Logo"].ToString() : null,
                    DeliveryTime = dr["DeliveryDate"] != DBNull.Value ? (DateTime?)dr["DeliveryDate"] : null,
                    TargetPrice = dr["TargetPrice"] != DBNull.Value ? dr["TargetPrice"].ToString() : null,
                    Comment = dr["Comment"] != DBNull.Value ? dr["Comment"].ToString() : null,
                    isImportant = (bool?)dr["isImportant"],
                    InquiryDate = (DateTime?)dr["InquiryDate"],
                    isUnreadLink = (bool?)dr["isUnreadLink"],
                    isUnreadWebshop = (bool?)dr["isUnreadWebshop"],
                    InquiryFiles = new InquiryFiles().ProcessInquiryDataRows(ds.Tables["InquiryFiles"].Select(string.Format("InquiryID = {0}", (int)dr["InquiryID"]))),
                    Customer = new Customer()
                    {
                        Name = dr["Name"] != DBNull.Value ? (string)dr["Name"] : null,
                        ContactEmail = dr["ContactEmail"] != DBNull.Value ? (string)dr["ContactEmail"] : null,
                        CompanyName = dr["WebshopName"] != DBNull.Value ? (string)dr["WebshopName"] : null
                    },
                    TotalItemsCount = dr["TotalItemsCount"] != DBNull.Value ? (int?)dr["TotalItemsCount"] : null
                };
                result.Add(inq);
            }

            return result;
        }

        /// <summary>
        /// Calls the getInquiries procedure with only InquiryID and maps the result through
        /// ProcessDataSet.
        /// </summary>
        public Inquiry getInquiry(int inquiryID)
        {
            Inquiry result = null;
            DataSet ds = new DataSet();

            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[getInquiries]";

                cmd.Parameters.Add(new SqlParameter("InquiryID", inquiryID));

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                da.TableMappings.Add("Table", "Inquiries");
                da.TableMappings.Add("Table1", "InquiryFiles");
                da.Fill(ds);

                List<Inquiry> list = ProcessDataSet(ds);
                // Only the first mapped inquiry is returned, and null is returned when none
                // matched.
                if (list.Count > 0)
                    result = list.First();
                else result = null;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
            return result;
        }

        public int? createInquiry(Inquiry inquiry)
        {
            // A null inquiry returns null without opening a connection.
            if (inquiry == null)
                return null;

            int? result = null;
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[CreateInquiry]";

                // Each field is passed only when it is non-null, so unset fields are left out of
                // the call. DeliveryTime is sent under the name DeliveryDate.
                if (inquiry.UserID != null)
                    cmd.Parameters.Add(new SqlParameter("UserID", inquiry.UserID));
                if (inquiry.ProductID != null)
                    cmd.Parameters.Add(new SqlParameter("ProductID", inquiry.ProductID));
                if (inquiry.CustomerID != null)
                    cmd.Parameters.Add(new SqlParameter("CustomerID", inquiry.CustomerID));
                if (inquiry.CompanyName != null)
                    cmd.Parameters.Add(new SqlParameter("CompanyName", inquiry.CompanyName));
                if (inquiry.Email != null)
                    cmd.Parameters.Add(new SqlParameter("Email", inquiry.Email));
                if (inquiry.ProductDescription != null)
                    cmd.Parameters.Add(new SqlParameter("ProductDescription", inquiry.ProductDescription));
                if (inquiry.Quantity != null)
                    cmd.Parameters.Add(new SqlParameter("Quantity", inquiry.Quantity));
                if (inquiry.Color != null)
                    cmd.Parameters.Add(new SqlParameter("Color", inquiry.Color));
                if (inquiry.Logo != null)
                    cmd.Parameters.Add(new SqlParameter("Logo", inquiry.Logo));
                if (inquiry.DeliveryTime != null)
                    cmd.Parameters.Add(new SqlParameter("DeliveryDate", inquiry.DeliveryTime));
                if (inquiry.TargetPrice != null)
                    cmd.Parameters.Add(new SqlParameter("TargetPrice", inquiry.TargetPrice));
                if (inquiry.Comment != null)
                    cmd.Parameters.Add(new SqlParameter("Comment", inquiry.Comment));
                if (inquiry.ProductIdManual != null)
                    cmd.Parameters.Add(new SqlParameter("ProductIdManual", inquiry.ProductIdManual));
                if (inquiry.ProductName != null)
                    cmd.Parameters.Add(new SqlParameter("ProductName", inquiry.ProductName));

                // Remembers the path of an image copied below, so that it can be deleted if the
                // insert fails.
                string copiedFile = null;
                // A product image is attached only when a non-blank ProductIdManual is given and
                // the caller supplied no files.
                if (!string.IsNullOrWhiteSpace(inquiry.ProductIdManual)
                    && (inquiry.InquiryFiles == null || inquiry.InquiryFiles.Count == 0))
                {
                    //Ak je zadany ProductIdManual a nie su pripojene ziadane subory, ziskam zoznam produktov s danym ProductIdManual a skusim najst primarny obrazok pre produkt, ktory nasledne prilozim k dopytu
                    ProductsAdminSearchRequest productSearchRequest = new ProductsAdminSearchRequest();
                    productSearchRequest.ProductIdManualExact = inquiry.ProductIdManual;
                    // Searches products by exact ProductIdManual, and only the first entry of the
                    // returned list is used.
                    List<ProductPreview> productsList = new ProductsPreview().getProductsAdminSearch("en", 1, 1, productSearchRequest);

                    if (productsList.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(productsList[0].ImageName))
                        {
                            // The path is the FilesPhysicalPath40 setting followed directly by
                            // ProductImages\supplier\manual ID\image name. For example, SupplierID
                            // 7, ProductIdManual "AB12" and ImageName "a.jpg" give the setting
                            // followed by ProductImages\7\AB12\a.jpg, so the setting must end with
                            // a path separator.
                            string fileToCopy = ConfigurationManager.AppSettings["FilesPhysicalPath40"] +
                                "ProductImages\\" + productsList[0].SupplierID + "\\" + productsList[0].ProductIdManual + "\\" + productsList[0].ImageName;

                            // If the image file does not exist, no file is attached and the
                            // inquiry is still created.
                            if (File.Exists(fileToCopy))
                            {
                                //Vygenerujem unikatny nazov pre kopirovany obrazok
                                var newFileName = Guid.NewGuid().ToString() + Path.GetExtension(productsList[0].ImageName);
                                // The copy gets a GUID name that keeps the source extension, and
                                // only that bare name is stored on the InquiryFile.
                                copiedFile = ConfigurationManager.AppSettings["FilesPhysicalPath40"] + "InquiryFiles\\" + newFileName;
                                File.Copy(fileToCopy, copiedFile, true);
                                // InquiryFiles can still be null at this point, because the
                                // condition above also accepts a null list.
                                if (inquiry.InquiryFiles == null)
                                    inquiry.InquiryFiles = new List<InquiryFile>();
                                Models.InquiryFile f = new InquiryFile();
                                f.FileName = newFileName;
                                inquiry.InquiryFiles.Add(f);
                            }
                        }
                    }
                }

                //Pripojene subory
                if (inquiry.InquiryFiles != null)
                {
                    // InquiryFileID and InquiryID are left null, because the new inquiry has no ID
                    // until the procedure has run. Every file is sent with the action "insert".
                    DataTable dtInquiryFiles = new DataTable("InquiryFiles");
                    dtInquiryFiles.Columns.Add("InquiryFileID");
                    dtInquiryFiles.Columns.Add("InquiryID");
                    dtInquiryFiles.Columns.Add("FileName");
                    dtInquiryFiles.Columns.Add("Action");

                    foreach (var i in inquiry.InquiryFiles)
                    {
                        dtInquiryFiles.Rows.Add(null, null, i.FileName, "insert");
                    }

                    SqlParameter parameter = cmd.Parameters.AddWithValue("InquiryFilesTableParameter", dtInquiryFiles);
                    parameter.SqlDbType = SqlDbType.Structured;
                }

                //InquiryID
                SqlParameter outParam = cmd.Parameters.Add(new SqlParameter("InquiryID", SqlDbType.Int));
                // The procedure sets this output parameter to the new inquiry's ID.
                outParam.Direction = ParameterDirection.Output;

                // This inner handler deletes the copied image when the procedure fails and then
                // rethrows, so no orphan copy is left in InquiryFiles.
                try
                {
                    cmd.ExecuteNonQuery();
                    // A DBNull output gives a null result instead of an ID.
                    result = Convert.IsDBNull(outParam.Value) ? (int ?)null : (int)outParam.Value;
                }
                catch
                {
                    if (copiedFile != null)
                        File.Delete(copiedFile);
                    throw;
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
            return result;
        }
        /// <summary>
        /// Reads the procedure's return value and reports true only when it equals 1; any other
        /// value gives false.
        /// </summary>
        public bool updateInquiryIsImportant(int inquiryID, bool isImportant)
        {
            int r = 0;
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[UpdateInquirySetIsImportnat]";

                cmd.Parameters.Add(new SqlParameter("InquiryID", inquiryID));
                cmd.Parameters.Add(new SqlParameter("IsImportant", isImportant ? 1 : 0));
                SqlParameter outParam = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                outParam.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();
                // The cast expects the procedure to have returned an integer value.
                r = (int)outParam.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
            return r == 1;
        }

        /// <summary>
        /// Deletes the inquiry by ID and reports true only when the procedure returns 1.
        /// </summary>
        public bool deleteInquiry(int inquiryID)
        {
            int r = 0;
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[DeleteInquiry]";

                cmd.Parameters.Add(new SqlParameter("InquiryID", inquiryID));
                SqlParameter outParam = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                outParam.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();
                r = (int)outParam.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
            return r == 1;
        }

        /// <summary>
        /// Marks the inquiry as read, passing CustomerID only when it is given, and reports true
        /// only when the procedure returns 1.
        /// </summary>
        public bool updateInquirySetAsRead(int inquiryID, int? customerID)
        {
            int r = 0;
            SqlConnection conn = OpenConnection();
            try
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.CommandText = "[dbo].[SetInquiryAsRead]";

                cmd.Parameters.Add(new SqlParameter("InquiryID", inquiryID));
                if (customerID != null)
                    cmd.Parameters.Add(new SqlParameter("CustomerID", customerID));

                SqlParameter outParam = cmd.Parameters.Add("@ReturnVal", SqlDbType.Int);
                outParam.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();
                r = (int)outParam.Value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(conn);
            }
            return r == 1;
        }
    }
}
