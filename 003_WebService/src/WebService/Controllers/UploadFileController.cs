/*
 * Exposes a Web API upload endpoint that validates multipart files against configured size and
 * extension limits, then writes each file under a configured root folder. The upload method first
 * checks the form fields and every file, so one rejected file stops the request before anything is
 * written. It then names and stores each file according to the target folder. Every disk path goes
 * through GetUploadPath, which refuses paths that resolve outside the configured root. Each
 * failure is logged and returned as a 400 response.
 */
using System;
using System.Collections.Generic;
using WebService.Utils;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;

namespace WebService.Controllers
{
    public class UploadFileController : ApiController
    {
        /// <summary>
        /// Returns three entries per stored file, in order: the URL-decoded client file name, the
        /// stored file name, and a public URL. Two files therefore give a list of six strings.
        /// </summary>
        public List<string> UploadFile()
        {
            #region CheckValidation
            if (HttpContext.Current.Request.Files.Count == 0)
            {
                CommonUtils.Log4NetWriteErrorLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path,
                    HttpContext.Current.Request.Url.ToString(), "No files posted.", HttpStatusCode.BadRequest);
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "No files posted."));
            }
            var filePath = HttpContext.Current.Request.Form["filePath"];
            if (filePath == null || filePath.Length == 0 || string.IsNullOrWhiteSpace(filePath))
            {
                CommonUtils.Log4NetWriteErrorLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path,
                    HttpContext.Current.Request.Url.ToString(), "Missing 'filePath' parameter.", HttpStatusCode.BadRequest);
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Missing 'filePath' parameter."));
            }

            var productIdManual = HttpContext.Current.Request.Form["productIdManual"];
            int? supplierId = null;
            // A missing or non-numeric supplierID leaves supplierId null rather than failing here.
            if (HttpContext.Current.Request.Form["supplierID"] != null && int.TryParse(HttpContext.Current.Request.Form["supplierID"].ToString(), out int output))
            {
                supplierId = output;
            }
            // Product images are stored per supplier and product, so both values are needed to
            // build the folder path.
            if (filePath == "ProductImages" && (string.IsNullOrWhiteSpace(productIdManual) || supplierId == null))
            {
                CommonUtils.Log4NetWriteErrorLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path,
                    HttpContext.Current.Request.Url.ToString(), "Missing 'supplierID' and/or 'productIdManual' parameter.", HttpStatusCode.BadRequest);
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Missing 'supplierID' and/or 'productIdManual' parameter."));
            }

            // Any casing of "true" turns this on; any other value or a missing field leaves it
            // false.
            var IsAutomatedImport = HttpContext.Current.Request.Form["isAutomatedImport"] != null && HttpContext.Current.Request.Form["isAutomatedImport"].ToString().ToLower() == "true";
            #endregion

            var result = new List<string>();

            // MaxFileSize is only text for error messages, while MaxFileSizeInBytes is the limit
            // actually compared with ContentLength.
            var whiteListedFileTypes = ConfigurationManager.AppSettings["WhiteListedFileTypes"].ToString();
            var maxFileSizeInBytes = Convert.ToInt32(ConfigurationManager.AppSettings["MaxFileSizeInBytes"]);
            var maxFileSize = ConfigurationManager.AppSettings["MaxFileSize"].ToString();
            for (int i = 0; i < HttpContext.Current.Request.Files.Count; i++)
            {
                if (HttpContext.Current.Request.Files[i].ContentLength > maxFileSizeInBytes)
                {
                    CommonUtils.Log4NetWriteErrorLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path,
                        HttpContext.Current.Request.Url.ToString(), "Upload failed! File size is greater then '" + maxFileSize + "'", HttpStatusCode.BadRequest);
                    throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest,
                        "Upload failed! '" + Path.GetFileName(HttpContext.Current.Request.Files[i].FileName) + "' File size is greater then '" + maxFileSize + "'"));
                }

                var extension = Path.GetExtension(HttpContext.Current.Request.Files[i].FileName).ToLower();
                if (string.IsNullOrEmpty(extension))
                {
                    CommonUtils.Log4NetWriteErrorLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path,
                        HttpContext.Current.Request.Url.ToString(), "Upload failed! File Type is empty", HttpStatusCode.BadRequest);
                    throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Upload failed! File Type is empty"));
                }

                // The extension is lowercased and keeps its leading dot, and entries are compared
                // exactly. The setting must therefore list values such as ".png,.pdf" in lowercase
                // with no spaces.
                var allowedTypes = whiteListedFileTypes.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                var isAllowed = false;
                foreach (var allowedType in allowedTypes)
                {
                    if (allowedType == extension)
                    {
                        isAllowed = true;
                        break;
                    }
                }
                if (!isAllowed)
                {
                    CommonUtils.Log4NetWriteErrorLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path,
                        HttpContext.Current.Request.Url.ToString(), "Upload failed! Following file type not allowed '" + extension + "'", HttpStatusCode.BadRequest);
                    throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Upload failed! Following file type not allowed '" + extension + "'"));
                }
            }

            // This loop starts only after every file has passed the size and type checks above.
            for (int i = 0; i < HttpContext.Current.Request.Files.Count; i++)
            {
                HttpPostedFile file = HttpContext.Current.Request.Files[i];
                byte[] fileData = null;
                // The whole upload is read into memory before any disk path is resolved.
                using (var binaryReader = new BinaryReader(file.InputStream))
                {
                    fileData = binaryReader.ReadBytes(file.ContentLength);
                }

                try
                {
                    string fileName;
                    FileStream fp;
                    MemoryStream ms;
                    if (filePath.ToLower() == "productimages")
                    {

                        // Automated imports keep the client's file name, so a repeated import of
                        // the same name replaces the earlier file through FileMode.Create. Manual
                        // uploads get a new GUID name instead.
                        if (IsAutomatedImport)
                        {
                            // rename file, using filename given for image
                            fileName = Path.GetFileName(file.FileName);
                        }
                        else
                        {
                            fileName = Guid.NewGuid().ToString() + Path.GetExtension(file.FileName);
                        }

                        // The supplier and product subfolders are created when missing, and the
                        // same resolved path is then used for the file.
                        Directory.CreateDirectory(GetUploadPath(filePath + "/" + supplierId.ToString() + "/" + productIdManual));
                        fp = new FileStream(GetUploadPath(filePath +
                                            "/" + supplierId.ToString() + "/" + productIdManual + "/" + fileName), FileMode.Create);
                    }
                    else
                    {
                        string postfix;
                        // For these folders the stored name becomes GUID + "_" + the decoded
                        // original name with spaces replaced by underscores.
                        if (filePath.ToLower() == "userlogos" || filePath.ToLower() == "inquiryfiles" )
                        {
                            postfix = "_" + Path.GetFileNameWithoutExtension(HttpUtility.UrlDecode(file.FileName));
                            postfix = postfix.Replace(" ", "_");
                            // The postfix plus extension is capped at 63 characters. For example,
                            // a 70-character name with ".pdf" gives a postfix of 71; 71+4 > 63, so
                            // it is cut to 59, and the extension brings it back to 63.
                            if (postfix.Length + Path.GetExtension(file.FileName).Length > 63)
                                postfix = postfix.Substring(0, 63 - Path.GetExtension(file.FileName).Length);
                            postfix += Path.GetExtension(file.FileName);

                        }
                        else
                        {
                            postfix = Path.GetExtension(file.FileName);
                        }
                        if (filePath.ToLower() == "customeruserguides")
                        {
                            // User guides keep up to 90 characters of the decoded original name,
                            // followed by the first 5 GUID characters and the extension. Uploads
                            // with the same name therefore still get different stored names.
                            fileName = Path.GetFileNameWithoutExtension(HttpUtility.UrlDecode(file.FileName));
                            if (fileName.Length > 90)
                                fileName = fileName.Substring(0, 90);
                            fileName += Guid.NewGuid().ToString().Substring(0, 5) + Path.GetExtension(file.FileName);
                        }
                        else
                        {
                            fileName = Guid.NewGuid().ToString() + postfix;
                        }
                        // No directory is created on this path, so the target folder must already
                        // exist.
                        fp = new FileStream(GetUploadPath(filePath + "/" + fileName), FileMode.Create);
                    }

                    ms = new MemoryStream(fileData);
                    ms.WriteTo(fp);
                    ms.Close();

                    fp.Close();
                    fp.Dispose();

                    result.Add(HttpUtility.UrlDecode(file.FileName));
                    result.Add(fileName);
                    // The URL always includes the supplier and product segments. For folders other
                    // than product images these are usually absent, and they come out as empty
                    // path segments.
                    result.Add(ConfigurationManager.AppSettings["FilesURL40"] + filePath + "/" + supplierId.ToString() + "/" + productIdManual + "/" + fileName);
                }
                catch (Exception ex)
                {
                    CommonUtils.Log4NetWriteErrorLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path,
                        HttpContext.Current.Request.Url.ToString(), ex.Message, HttpStatusCode.BadRequest);
                    throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ex.Message));
                }
            }
            return result;
        }

        /// <summary>
        /// Resolves a relative upload path against the FilesPhysicalPath40 setting and rejects any
        /// result that does not lie strictly below that root.
        /// </summary>
        private static string GetUploadPath(string relativePath)
        {
            var basePath = ConfigurationManager.AppSettings["FilesPhysicalPath40"];
            var root = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
            // A trailing separator is added only when the base is empty or already ends in one.
            // This keeps the prefix test below from matching a sibling folder such as "files2"
            // against "files\".
            if ((string.IsNullOrEmpty(basePath) || basePath.EndsWith(@"\") || basePath.EndsWith("/"))
                && !root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            // relativePath is appended to the raw setting with no separator added, and ".."
            // segments are collapsed by GetFullPath before the check.
            var fullPath = Path.GetFullPath(basePath + relativePath);
            // With root "D:\files\", "UserLogos/a.png" resolves to "D:\files\UserLogos\a.png" and
            // passes. "../a.png" resolves to "D:\a.png" and throws, and a path equal to the root
            // itself also throws.
            if (!fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase) || fullPath.Length <= root.Length)
            {
                throw new InvalidOperationException("Invalid file path.");
            }
            return fullPath;
        }
    }
}
