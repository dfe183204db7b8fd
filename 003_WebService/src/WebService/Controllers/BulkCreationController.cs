/*
 * Turns an uploaded Excel workbook into user accounts, one row per account. BulkUserCreation and
 * BulkUserCreationV1 each take the first posted file and the form values, read the first sheet
 * into a DataTable with ExcelDataReader, and skip row 0 as a header. For every other row they
 * build a User from fixed column positions and run ValidateRequest. Rows that pass go to PostUser,
 * which checks country fields and username uniqueness, stores the user and sends the mails. Row
 * failures are collected as CreationError entries instead of aborting the upload, and the result
 * comes back as a single BulkCreation object.
 */
namespace WebService.Controllers
{
    using ExcelDataReader;
    using log4net;
    using Models;
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data;
    using System.Net;
    using System.Net.Http;
    using System.Net.Mail;
    using System.Web;
    using System.Web.Http;
    using System.Text;
    using System.Web.Http.ModelBinding;
    using System.Drawing.Imaging;
    using System.Data.SqlClient;
    using System.Security.Cryptography;
    /// <summary>
    /// Web API controller. Its per-row helpers PostUser and ValidateRequest are marked NonAction so
    /// routing does not expose them, and they return errors through out parameters instead of
    /// throwing.
    /// </summary>
    public class BulkCreationController : ApiController
    {
        /// <summary>
        /// Character set for generated passwords, read once from app settings when the type is
        /// first used. A missing key makes ToString throw during type initialization, so the
        /// controller cannot be created at all.
        /// </summary>
        private static readonly string validChars = ConfigurationManager.AppSettings["PasswordSerious"].ToString();
        /// <summary>
        /// Opens the first posted file and walks its first sheet, but only reads the first two
        /// cells of each row into locals. It returns a message string, which is empty when the
        /// sheet was read.
        /// </summary>
        [HttpPost]
        public string BulkProductCreation()
        {
            try
            {
                string Message = "";
                HttpResponseMessage response = null;
                var httpRequest = HttpContext.Current.Request;
                DataSet result = new DataSet();
                IExcelDataReader excelReader = null;
                var postedFile = (System.Web.HttpPostedFile)null;
                var stream = (System.IO.Stream)null;
                if (httpRequest.Files.Count > 0)
                {
                    postedFile = httpRequest.Files[0];
                    stream = postedFile.InputStream;
                    if (postedFile != null && stream != null)
                    {
                        // The extension checks are case-sensitive, so "data.XLSX" falls through to
                        // the unsupported-format message. ".xls" is tested first, but "x.xlsx"
                        // does not end with ".xls", so the order does not misroute OpenXml files.
                        if (postedFile.FileName.EndsWith(".xls"))
                            excelReader = ExcelReaderFactory.CreateBinaryReader(stream);
                        else if (postedFile.FileName.EndsWith(".xlsx"))
                            excelReader = ExcelReaderFactory.CreateOpenXmlReader(stream);
                        else
                        {
                            Message = "The file format is not supported.";
                            return Message;
                        }

                        // AsDataSet loads every sheet into memory, so the reader can be closed
                        // right away and the DataSet used afterwards.
                        result = excelReader.AsDataSet();
                        excelReader.Close();

                        if (result.Tables.Count > 0)
                        {
                            DataTable dtTable = result.Tables[0];
                            // This loop starts at row 0, unlike the user-creation loops, which
                            // treat row 0 as a header.
                            for (int i = 0; i < dtTable.Rows.Count; i++)
                            {
                                string UserName = dtTable.Rows[i][0].ToString();
                                string Name = dtTable.Rows[i][1].ToString();
                            }
                        }
                        else
                        {
                            Message = "Selected file is empty.";

                        }
                    }
                    else
                    {
                        Message = "Invalid File.";
                    }
                }
                else { response = Request.CreateResponse(System.Net.HttpStatusCode.BadRequest); }

                return Message;
            }
            catch (Exception exc)
            {
                throw;
            }
        }


        /// <summary>
        /// Creates one user per data row from a fixed column layout in which column 0 is the
        /// username and column 1 is the full name. The response has IsSuccess true whenever the
        /// sheet was read, even if every row failed. Per-row problems are listed in creationError.
        /// </summary>
        [HttpPost]
        [Route("api/{language_id}/BulkCreation/BulkUserCreation")]
        public BulkCreation BulkUserCreation()
        
        {
            BulkCreation objBulkCreation = new BulkCreation();
            try
            {
                ModelStateDictionary ObjModelStateDictionary = new ModelStateDictionary();
                List<CreationError> ListObjCreationError = new List<CreationError>();
                var httpRequest = HttpContext.Current.Request;
                DataSet result = new DataSet();
                IExcelDataReader excelReader = null;
                var postedFile = (System.Web.HttpPostedFile)null;
                var stream = (System.IO.Stream)null;
                if (httpRequest.Files.Count > 0)
                {
                    postedFile = httpRequest.Files[0];
                    stream = postedFile.InputStream;

                    // The first form field must parse as an integer customer id. Otherwise a 400
                    // response carrying the model-state error is thrown, and it passes through the
                    // outer catch unchanged.
                    if (!int.TryParse(httpRequest.Form[0], out int CustomerId))
                    {
                        ObjModelStateDictionary.AddModelError("CustomerId", "CustomerId should not be empty");
                        var errrorResponse = Request.CreateErrorResponse(HttpStatusCode.BadRequest, ObjModelStateDictionary);
                        throw new HttpResponseException(errrorResponse);
                    }

                    if (postedFile != null && stream != null)
                    {
                        if (postedFile.FileName.EndsWith(".xls"))
                            excelReader = ExcelReaderFactory.CreateBinaryReader(stream);
                        else if (postedFile.FileName.EndsWith(".xlsx"))
                            excelReader = ExcelReaderFactory.CreateOpenXmlReader(stream);
                        else
                        {
                            objBulkCreation.IsSuccess = false;
                            objBulkCreation.ErrorMessage = "The file format is not supported.";
                            return objBulkCreation;
                        }
                        // The reader is closed only after AsDataSet has copied the whole workbook.
                        // A workbook with no sheets yields zero tables and the "Selected file is
                        // empty." result, while a sheet holding only a header row gives success
                        // with an empty error list.
                        result = excelReader.AsDataSet();
                        excelReader.Close();

                        if (result.Tables.Count > 0)
                        {
                            DataTable dtTable = result.Tables[0];
                            User ObjUser;

                            // Starts at 1 because AsDataSet, called without configuration, returns
                            // the header row as ordinary row 0.
                            for (int i = 1; i < dtTable.Rows.Count; i++)
                            {
                                // Reset for every row so the catch below can tell whether
                                // ValidateRequest or PostUser had already filled in an error for
                                // this row.
                                CreationError ObjCreationError = null;
                                try
                                {
                                    ObjUser = new User();

                                    ObjUser.UserName = dtTable.Rows[i][0].ToString();
                                    ObjUser.Name = dtTable.Rows[i][1].ToString();
                                    // Splits on the first space only. "Alpha Beta Gamma" gives
                                    // FirstName "Alpha" and LastName "Beta Gamma". A single word
                                    // leaves LastName empty, which ValidateRequest then rejects.
                                    string[] names = ObjUser.Name.Trim().Split(new[] { ' ' }, 2);
                                    ObjUser.FirstName = names[0];
                                    // Trim removes extra spaces left after the split. "Alpha
                                    // Beta" splits into "Alpha" and " Beta", which becomes "Beta".
                                    ObjUser.LastName = names.Length > 1 ? names[1].Trim() : "";
                                    ObjUser.Password = dtTable.Rows[i][2].ToString();
                                    ObjUser.Department = dtTable.Rows[i][3].ToString();
                                    ObjUser.JobPosition = dtTable.Rows[i][4].ToString();
                                    ObjUser.RoleCode = dtTable.Rows[i][5].ToString();
                                    // Currency, language and country are fixed values, not read
                                    // from the sheet. Columns 6, 7, 17 and 25 are never read in
                                    // this layout.
                                    ObjUser.CurrencyID = 20;
                                    ObjUser.LanguageID = 1;
                                    ObjUser.CompanyName = dtTable.Rows[i][8].ToString();
                                    ObjUser.PhoneNumber = dtTable.Rows[i][9].ToString();
                                    ObjUser.Email = dtTable.Rows[i][10].ToString();
                                    ObjUser.EmailForInvoices = dtTable.Rows[i][11].ToString();
                                    ObjUser.Address = dtTable.Rows[i][12].ToString();
                                    ObjUser.Address2 = dtTable.Rows[i][13].ToString();
                                    ObjUser.Address3 = dtTable.Rows[i][14].ToString();
                                    ObjUser.City = dtTable.Rows[i][15].ToString();
                                    ObjUser.PostalCode = dtTable.Rows[i][16].ToString();
                                    ObjUser.Country = "IN";

                                    // Only a cell reading "Y" or "y" counts as true. Blank, "N",
                                    // "Yes" or anything else gives false, and in that case the
                                    // separate delivery columns are used.
                                    bool IsDeliverySameAsInvoice = string.IsNullOrEmpty(dtTable.Rows[i][18].ToString()) ? false : dtTable.Rows[i][18].ToString().ToUpper() == "Y" ? true : false;

                                    ObjUser.isSameAsInvoiceAddress = IsDeliverySameAsInvoice;


                                    // When delivery matches the invoice, the delivery fields are
                                    // copied from the invoice values already set above, so those
                                    // assignments must come first.
                                    if (IsDeliverySameAsInvoice)
                                    {
                                        ObjUser.DeliveryCompanyName = ObjUser.CompanyName;
                                        ObjUser.DeliveryPhoneNumber = ObjUser.PhoneNumber;
                                        ObjUser.DeliveryAddress = ObjUser.Address;
                                        ObjUser.DeliveryAddress2 = ObjUser.Address2;
                                        ObjUser.DeliveryAddress3 = ObjUser.Address3;
                                        ObjUser.DeliveryCity = ObjUser.City;
                                        ObjUser.DeliveryCountry = ObjUser.Country;
                                        ObjUser.DeliveryEmail = ObjUser.Email;
                                        ObjUser.DeliveryContactPerson = ObjUser.Name;
                                        ObjUser.DeliveryPostalCode = ObjUser.PostalCode;
                                        // Delivery instructions come from column 28 in both
                                        // branches, because they have no invoice counterpart.
                                        ObjUser.DeliveryInstructions = dtTable.Rows[i][28].ToString();
                                    }
                                    else
                                    {
                                        // Separate delivery address columns 19–24, 26, 27 and 29.
                                        // The delivery country is forced to the same fixed value
                                        // instead of reading column 25.
                                        ObjUser.DeliveryCompanyName = dtTable.Rows[i][19].ToString();
                                        ObjUser.DeliveryPhoneNumber = dtTable.Rows[i][20].ToString();
                                        ObjUser.DeliveryAddress = dtTable.Rows[i][21].ToString();
                                        ObjUser.DeliveryAddress2 = dtTable.Rows[i][22].ToString();
                                        ObjUser.DeliveryAddress3 = dtTable.Rows[i][23].ToString();
                                        ObjUser.DeliveryCity = dtTable.Rows[i][24].ToString();
                                        ObjUser.DeliveryCountry = "IN";
                                        ObjUser.DeliveryEmail = dtTable.Rows[i][26].ToString();
                                        ObjUser.DeliveryContactPerson = dtTable.Rows[i][27].ToString();
                                        ObjUser.DeliveryPostalCode = dtTable.Rows[i][29].ToString();
                                        ObjUser.DeliveryInstructions = dtTable.Rows[i][28].ToString();
                                    }

                                    ObjUser.VAT = dtTable.Rows[i][30].ToString();
                                    // A blank cell becomes 0, which ValidateRequest then rejects.
                                    // A non-numeric value makes Convert.ToDecimal throw, and the
                                    // row lands in the catch with the generic error.
                                    ObjUser.RewardPoints = string.IsNullOrWhiteSpace(dtTable.Rows[i][31].ToString()) ? 0 : Convert.ToDecimal(dtTable.Rows[i][31]);
                                    ObjUser.Comment = dtTable.Rows[i][32].ToString();
                                    // The same rule as the delivery flag: only "Y"/"y" turns
                                    // approval on. The check uses IsNullOrWhiteSpace, so a cell
                                    // holding only spaces also counts as false.
                                    ObjUser.IsRequireUsersApproved = string.IsNullOrWhiteSpace(dtTable.Rows[i][33].ToString()) ? false : dtTable.Rows[i][33].ToString().ToUpper() == "Y" ? true : false;

                                    // Defaults applied to every bulk-created user: not deleted, no
                                    // card or invoice payment, zero discount, first-login flag set
                                    // and user type "U". CustomerID ties the user to the id from
                                    // the form.
                                    ObjUser.isDeleted = false;
                                    ObjUser.PaymentByCard = false;
                                    ObjUser.PaymentByInvoice = false;
                                    ObjUser.DiscountPercentage = 0;
                                    ObjUser.EANNumber = string.Empty;
                                    ObjUser.FirstLogin = true;
                                    ObjUser.UserType = "U";
                                    ObjUser.CustomerID = CustomerId;

                                    // A return value of 1 means a required field is missing. The
                                    // filled-in error is recorded and the row is skipped without
                                    // touching the database.
                                    if (ValidateRequest(ObjUser, out ObjCreationError) == 1)
                                    {
                                        ListObjCreationError.Add(ObjCreationError);
                                        continue;
                                    }

                                    UserResponse ObjUserResponse = new UserResponse();


                                    // PostUser replaces ObjCreationError with its own instance.
                                    // Only a "Fail" message puts it in the list, so rows it stores
                                    // successfully add nothing.
                                    ObjUserResponse = PostUser(ObjUser, out ObjCreationError);

                                    if (ObjUserResponse.Messgae == "Fail")
                                    {
                                        ListObjCreationError.Add(ObjCreationError);
                                    }

                                }
                                catch (Exception ex)
                                {
                                    // Catches anything thrown for this row, such as a sheet with
                                    // fewer columns than the highest index read. A sheet narrower
                                    // than 34 columns therefore reports every row with this
                                    // generic message, keyed by the column 0 value.
                                    if (ObjCreationError == null)
                                        ObjCreationError = new CreationError();
                                    ObjCreationError.Error = "Unable to create the login.Please try again"; ;
                                    ObjCreationError.UserName = dtTable.Rows[i][0].ToString();
                                    ListObjCreationError.Add(ObjCreationError);
                                }
                            }
                            // Success means the file was processed, not that rows were created.
                            // Callers must inspect creationError for failed rows.
                            objBulkCreation.creationError = ListObjCreationError;
                            objBulkCreation.IsSuccess = true;
                        }
                        else
                        {
                            objBulkCreation.IsSuccess = false;
                            objBulkCreation.ErrorMessage = "Selected file is empty.";
                        }
                    }
                    else
                    {
                        objBulkCreation.IsSuccess = false;
                        objBulkCreation.ErrorMessage = "Invalid File.";
                    }
                }
                else
                {
                    objBulkCreation.IsSuccess = false;
                    objBulkCreation.ErrorMessage = "Bad Request";
                }
            }
            catch (Exception exc)
            {
                // Rethrows any error outside the per-row handling, including the 400
                // HttpResponseException from the customer id check.
                throw exc;
            }
            return objBulkCreation;
        }

        //Change for login with email
        [HttpPost]
        [Route("api/{language_id}/BulkCreation/BulkUserCreationV1")]
        public BulkCreation BulkUserCreationV1()

        {
            // Same flow as BulkUserCreation, but with a different column layout. The login is the
            // email address, the password is generated, the role is fixed, and a second form field
            // supplies the domain name that is stored on each user.
            BulkCreation objBulkCreation = new BulkCreation();
            try
            {
                ModelStateDictionary ObjModelStateDictionary = new ModelStateDictionary();
                List<CreationError> ListObjCreationError = new List<CreationError>();
                var httpRequest = HttpContext.Current.Request;
                DataSet result = new DataSet();
                IExcelDataReader excelReader = null;
                var postedFile = (System.Web.HttpPostedFile)null;
                var stream = (System.IO.Stream)null;
                string domainName = string.Empty;
                if (httpRequest.Files.Count > 0)
                {
                    postedFile = httpRequest.Files[0];
                    stream = postedFile.InputStream;

                    if (!int.TryParse(httpRequest.Form[0], out int CustomerId))
                    {
                        ObjModelStateDictionary.AddModelError("CustomerId", "CustomerId should not be empty");
                        var errrorResponse = Request.CreateErrorResponse(HttpStatusCode.BadRequest, ObjModelStateDictionary);
                        throw new HttpResponseException(errrorResponse);
                    }

                    // The second form field is the domain name. A blank value is rejected with a
                    // 400 in the same way as the customer id.
                    domainName = httpRequest.Form[1].ToString();

                    if (string.IsNullOrWhiteSpace(domainName))
                    {
                        ObjModelStateDictionary.AddModelError("DomainName", "DomainName should not be empty");
                        var errrorResponse = Request.CreateErrorResponse(HttpStatusCode.BadRequest, ObjModelStateDictionary);
                        throw new HttpResponseException(errrorResponse);
                    }

                    if (postedFile != null && stream != null)
                    {
                        if (postedFile.FileName.EndsWith(".xls"))
                            excelReader = ExcelReaderFactory.CreateBinaryReader(stream);
                        else if (postedFile.FileName.EndsWith(".xlsx"))
                            excelReader = ExcelReaderFactory.CreateOpenXmlReader(stream);
                        else
                        {
                            objBulkCreation.IsSuccess = false;
                            objBulkCreation.ErrorMessage = "The file format is not supported.";
                            return objBulkCreation;
                        }
                        result = excelReader.AsDataSet();
                        excelReader.Close();

                        if (result.Tables.Count > 0)
                        {
                            DataTable dtTable = result.Tables[0];
                            User ObjUser;

                            // Row 0 is again skipped as the header. Each row is built and
                            // validated independently, so one bad row does not stop the others.
                            for (int i = 1; i < dtTable.Rows.Count; i++)
                            {
                                CreationError ObjCreationError = null;
                                try
                                {
                                    ObjUser = new User();
                                    ObjUser.FirstName = dtTable.Rows[i][0].ToString().Trim();
                                    ObjUser.LastName = dtTable.Rows[i][1].ToString().Trim();
                                    // Name joins the trimmed first and last name cells with a
                                    // space. If both cells are blank, Name is " ", which passes
                                    // the Name check, so the FirstName check reports the row
                                    // instead.
                                    ObjUser.Name = dtTable.Rows[i][0].ToString().Trim() + " " + dtTable.Rows[i][1].ToString().Trim();
                                    ObjUser.Email = dtTable.Rows[i][2].ToString().Trim();
                                    // The email doubles as the username. The uniqueness check in
                                    // PostUser is therefore effectively per email and customer.
                                    ObjUser.UserName = ObjUser.Email;
                                    // Six characters drawn from the configured set. The plain
                                    // password travels on the User object into PostUser and the
                                    // mail calls.
                                    ObjUser.Password = CreateRandomPassword(6);
                                    ObjUser.PhoneNumber = dtTable.Rows[i][3].ToString().Trim();
                                    ObjUser.RewardPoints = string.IsNullOrWhiteSpace(dtTable.Rows[i][4].ToString()) ? 0 : Convert.ToDecimal(dtTable.Rows[i][4]);
                                    ObjUser.CompanyName = dtTable.Rows[i][5].ToString().Trim();
                                    ObjUser.Department = dtTable.Rows[i][6].ToString().Trim();
                                    ObjUser.JobPosition = dtTable.Rows[i][7].ToString().Trim();
                                    // Role, country, currency and language are fixed here. Columns
                                    // 10–12 and 25 are never read in this layout, and City is not
                                    // trimmed, unlike the columns before it.
                                    ObjUser.RoleCode = "User";
                                    ObjUser.WorkSite = dtTable.Rows[i][8].ToString().Trim();
                                    ObjUser.City = dtTable.Rows[i][9].ToString();
                                    ObjUser.Country = "IN";
                                    ObjUser.CurrencyID = 20;
                                    ObjUser.LanguageID = 1;
                                    ObjUser.EmailForInvoices = dtTable.Rows[i][13].ToString();
                                    ObjUser.Address = dtTable.Rows[i][14].ToString();
                                    ObjUser.Address2 = dtTable.Rows[i][15].ToString();
                                    ObjUser.Address3 = dtTable.Rows[i][16].ToString();
                                    ObjUser.PostalCode = dtTable.Rows[i][17].ToString();
                                    bool IsDeliverySameAsInvoice = string.IsNullOrEmpty(dtTable.Rows[i][18].ToString()) ? false : dtTable.Rows[i][18].ToString().ToUpper() == "Y" ? true : false;

                                    ObjUser.isSameAsInvoiceAddress = IsDeliverySameAsInvoice;
                                    if (IsDeliverySameAsInvoice)
                                    {
                                        ObjUser.DeliveryCompanyName = ObjUser.CompanyName;
                                        ObjUser.DeliveryPhoneNumber = ObjUser.PhoneNumber;
                                        ObjUser.DeliveryAddress = ObjUser.Address;
                                        ObjUser.DeliveryAddress2 = ObjUser.Address2;
                                        ObjUser.DeliveryAddress3 = ObjUser.Address3;
                                        ObjUser.DeliveryCity = ObjUser.City;
                                        ObjUser.DeliveryCountry = ObjUser.Country;
                                        ObjUser.DeliveryEmail = ObjUser.Email;
                                        ObjUser.DeliveryContactPerson = ObjUser.Name;
                                        ObjUser.DeliveryPostalCode = ObjUser.PostalCode;
                                        ObjUser.DeliveryInstructions = dtTable.Rows[i][28].ToString();
                                    }
                                    else
                                    {
                                        ObjUser.DeliveryCompanyName = dtTable.Rows[i][19].ToString();
                                        ObjUser.DeliveryPhoneNumber = dtTable.Rows[i][20].ToString();
                                        ObjUser.DeliveryAddress = dtTable.Rows[i][21].ToString();
                                        ObjUser.DeliveryAddress2 = dtTable.Rows[i][22].ToString();
                                        ObjUser.DeliveryAddress3 = dtTable.Rows[i][23].ToString();
                                        ObjUser.DeliveryCity = dtTable.Rows[i][24].ToString();
                                        ObjUser.DeliveryCountry = "IN";
                                        ObjUser.DeliveryEmail = dtTable.Rows[i][26].ToString();
                                        ObjUser.DeliveryContactPerson = dtTable.Rows[i][27].ToString();
                                        ObjUser.DeliveryInstructions = dtTable.Rows[i][28].ToString();
                                        ObjUser.DeliveryPostalCode = dtTable.Rows[i][29].ToString();
                                    }
                                    ObjUser.VAT = dtTable.Rows[i][30].ToString();
                                    // Column 31 fills PanNumer in this layout, where the other
                                    // layout reads reward points. Here reward points come from
                                    // column 4.
                                    ObjUser.PanNumer = dtTable.Rows[i][31].ToString();
                                    ObjUser.IsRequireUsersApproved = string.IsNullOrWhiteSpace(dtTable.Rows[i][32].ToString()) ? false : dtTable.Rows[i][32].ToString().ToUpper() == "Y" ? true : false;

                                    ObjUser.isDeleted = false;
                                    ObjUser.PaymentByCard = false;
                                    ObjUser.PaymentByInvoice = false;
                                    ObjUser.DiscountPercentage = 0;
                                    ObjUser.EANNumber = string.Empty;
                                    ObjUser.FirstLogin = true;
                                    ObjUser.UserType = "U";
                                    ObjUser.CustomerID = CustomerId;
                                    // Every user in the upload gets the same domain name from the
                                    // form. PostUser passes it on to both mail calls.
                                    ObjUser.DomainName = domainName;
                                    if (ValidateRequest(ObjUser, out ObjCreationError) == 1)
                                    {
                                        ListObjCreationError.Add(ObjCreationError);
                                        continue;
                                    }

                                    UserResponse ObjUserResponse = new UserResponse();


                                    ObjUserResponse = PostUser(ObjUser, out ObjCreationError);

                                    if (ObjUserResponse.Messgae == "Fail")
                                    {
                                        ListObjCreationError.Add(ObjCreationError);
                                    }

                                }
                                catch (Exception ex)
                                {
                                    if (ObjCreationError == null)
                                        ObjCreationError = new CreationError();
                                    ObjCreationError.Error = "Unable to create the login.Please try again"; ;
                                    // Column 0 holds the first name in this layout, so the
                                    // UserName reported for a row that threw is the first name,
                                    // not the email used as the login.
                                    ObjCreationError.UserName = dtTable.Rows[i][0].ToString();
                                    ListObjCreationError.Add(ObjCreationError);
                                }
                            }
                            // As in the other layout, IsSuccess is true once the sheet was read,
                            // and row failures live only in creationError.
                            objBulkCreation.creationError = ListObjCreationError;
                            objBulkCreation.IsSuccess = true;
                        }
                        else
                        {
                            objBulkCreation.IsSuccess = false;
                            objBulkCreation.ErrorMessage = "Selected file is empty.";
                        }
                    }
                    else
                    {
                        objBulkCreation.IsSuccess = false;
                        objBulkCreation.ErrorMessage = "Invalid File.";
                    }
                }
                else
                {
                    objBulkCreation.IsSuccess = false;
                    objBulkCreation.ErrorMessage = "Bad Request";
                }
            }
            catch (Exception exc)
            {
                throw exc;
            }
            return objBulkCreation;
        }
        /// <summary>
        /// Stores one user and, if the returned id is positive, sends account mails through
        /// UsersController. Failure is signalled by setting Messgae to "Fail" and filling
        /// ObjCreationError.Error, which the callers check before adding the error to their list.
        /// </summary>
        [NonAction]
        public UserResponse PostUser(User user, out CreationError ObjCreationError)
        {

            UserResponse response = new UserResponse();
            ObjCreationError = new CreationError();

            ModelStateDictionary ObjModelStateDictionary = new ModelStateDictionary();
            ObjCreationError.UserName = user.UserName;
            // The UserName assignment above already dereferences user, so this check only guards
            // the rest of the method.
            if (user != null)
            {
                // Each location needs either a country code or a country id. Both callers in this
                // class set Country and DeliveryCountry to "IN", so rows from them pass these
                // checks.
                if (string.IsNullOrWhiteSpace(user.Country) && user.CountryID == null)
                {
                    ObjCreationError.Error = "Either Country or CountryID field is required.";
                    response.Messgae = "Fail";
                    return response;
                }

                if (string.IsNullOrWhiteSpace(user.DeliveryCountry) && user.DeliveryCountryID == null)
                {
                    ObjCreationError.Error = "Either DeliveryCountry or DeliveryCountryID field is required.";
                    response.Messgae = "Fail";
                    return response;
                }
                // The username must be unique within the customer, as decided by the data layer. A
                // clash fails the row before anything is written.
                bool isUsernameCustomerPairUnique = new DataLayer.Users().isUsernameCustomerPairUnique(user.UserName, user.CustomerID);

                if (!isUsernameCustomerPairUnique)
                {
                    ObjCreationError.Error = "User with this username already exists on this web shop. Please enter different username.";
                    response.Messgae = "Fail";
                    return response;
                }

                //controlling supplier links
                user.SupplierID = null;
                // Supplier links are cleared and KYC status is set to false, so bulk-created users
                // never carry these values from the request.
                user.UndersupplierID = null;

                user.KYCStatus = false;
                // createUser returns the new user id. The mails below are sent only when that id
                // is greater than zero.
                response.UserID = new DataLayer.Users().createUser(user);
                if (response.UserID > 0)
                {
                    // The first mail passes the fixed language code "en" and the plain password.
                    var MailSentTask = new UsersController().SendMailToUser(user.UserName, user.Password, user.Email, user.CompanyName, "en", user.CustomerID, user.CustomerTheme, user.DomainName, true);

                    UsersController users = new UsersController();
                    string emailSubject = "ChildRegister_Success";
                    bool appendPassword = false;

                    // The second mail uses the user's own LanguageCode, the
                    // "ChildRegister_Success" subject key and appendPassword false, together with
                    // the parent-shop flag.
                    users.SendUserMail(user.UserName, user.Password, user.Email, user.CompanyName, user.LanguageCode,
                   user.CustomerID, user.CustomerTheme, user.DomainName, true, user.IsParentShop,
                   emailSubject, appendPassword);
                }
            }
            // On success Messgae is left as UserResponse sets it, and UserID carries the new id.
            return response;
        }
        /// <summary>
        /// Returns 0 when the user has every required field, or 1 with ObjCreationError.Error
        /// naming the first missing one. ObjCreationError is always non-null on return.
        /// </summary>
        [NonAction]
        public int ValidateRequest(User user, out CreationError ObjCreationError)
        {
            ObjCreationError = new CreationError();
            try
            {
                ObjCreationError.UserName = user.UserName;
                // Checks run in a fixed order and stop at the first failure. A row missing both
                // email and phone reports only the email.
                if (string.IsNullOrEmpty(user.Email))
                {
                    ObjCreationError.Error = "Email Number Should Not be Empty";
                    return 1;
                }
                else if (string.IsNullOrEmpty(user.Name))
                {
                    ObjCreationError.Error = "Name Should Not be Empty";
                    return 1;
                }
                else if (string.IsNullOrEmpty(user.FirstName))
                {
                    ObjCreationError.Error = "FirstName Should Not be Empty";
                    return 1;
                }
                else if (string.IsNullOrEmpty(user.LastName))
                {
                    ObjCreationError.Error = "LastName Should Not be Empty";
                    return 1;
                }
                else if (string.IsNullOrEmpty(user.PhoneNumber))
                {
                    ObjCreationError.Error = "PhoneNumber Should Not be Empty";
                    return 1;
                }
                else if (user.RewardPoints <= 0 || user.RewardPoints == null)
                {
                    // Callers turn blank reward cells into 0, so blank, zero and negative values
                    // all get this message.
                    ObjCreationError.Error = "RewardPoints Should Not be Empty";
                    return 1;
                }
                else if (string.IsNullOrEmpty(user.RoleCode))
                {
                    ObjCreationError.Error = "Role Should Not be Empty";
                    return 1;
                }
                else if (string.IsNullOrEmpty(user.Password))
                {
                    ObjCreationError.Error = "Unable to generate Password";
                    return 1;
                }
            }
            catch (Exception ex)
            {
                // A null user throws at the UserName read above and ends up here, so the caller
                // still receives a non-null error and the value 1.
                ObjCreationError.Error = "Unble to Validate the Request.Please try after sometime";
                return 1;
            }
            // 0 is the only value callers treat as valid. They compare the result against 1.
            return 0;
        }
        /// <summary>
        /// Builds a password of the given length. Each character is chosen independently from
        /// validChars using the cryptographic RandomNumberGenerator.
        /// </summary>
        private static string CreateRandomPassword(int length = 6)
        {
            char[] stringChars = new char[length];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                // Four fresh random bytes per character make one 32-bit unsigned value.
                byte[] buffer = new byte[4];
                for (int i = 0; i < length; i++)
                {
                    random.GetBytes(buffer);
                    uint value = BitConverter.ToUInt32(buffer, 0);
                    // The value modulo the set length picks the index. With a 10-character set, a
                    // value of 1234 selects index 4.
                    stringChars[i] = validChars[(int)(value % (uint)validChars.Length)];
                }
            }
            string finalString = new String(stringChars);
            return finalString;
        }
    }
}
