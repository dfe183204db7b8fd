using System;
using DataLayer;
using Models;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Web;
using System.Net.Http;
using System.Net;
using System.Web.Http;

namespace WebService.Controllers
{
    /// <summary>
    /// Looks up products by id and resizes product or customer product images. Both actions take
    /// the files root from the FilesPhysicalPath40 setting.
    /// </summary>
    public class ProductsController : BaseController<Product>
    {
        /// <summary>
        /// Get product by ID.
        /// </summary>
        /// <param name="id">Product id.</param>
        /// <returns>Product.</returns>
        /// <exception cref="HttpResponseException">If no Product, not found.</exception>
        public Product GetProduct(int id)
        {
            //Get language from route
            string language_id = RequestContext.RouteData.Values["language_id"] as string;

            //Get querystring parameters
            int? currencyID = null;
            // A missing or non-numeric currencyID is ignored and left null rather than rejected.
            // customerID below follows the same rule.
            if (HttpContext.Current.Request.QueryString["currencyID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["currencyID"].ToString(), out int superCurrencyID)) { currencyID = superCurrencyID; }

            int? customerID = null;
            if (HttpContext.Current.Request.QueryString["customerID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out int superCustomerID)) { customerID = superCustomerID; }

            //Check result is null, return 404 not found
            Product product = new Products().getProduct(id, false, language_id, false, false, false, currencyID, customerID);
            // The miss is logged before the 404 is thrown, so every not-found response leaves a
            // log entry.
            if (product == null)
            {
                Utils.CommonUtils.Log4NetWriteErrorLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path, HttpContext.Current.Request.Url.ToString(), "Product not found.", HttpStatusCode.NotFound);
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Product not found."));
            }

            return product;
        }

        /// <summary>
        /// Resize a product image (or a customer's product image) and save it in the files folder under a new name.
        /// </summary>
        /// <param name="request">Image id, size and new name.</param>
        /// <returns>Name and URL of the resized image.</returns>
        /// <exception cref="HttpResponseException">If no image, not found.</exception>
        [HttpPost]
        [Route("api/{language_id}/products/resizeproductimage")]
        public ResizeImageResponse ResizeProductImage(ResizeImageRequest request)
        {
            ProductImageData imageData = new Products().GetProductImageData(request.ProductImageID, request.isCustomerImage);
            string imagePath = ConfigurationManager.AppSettings["FilesPhysicalPath40"] + "ProductImages/" + imageData.SupplierID + "/" + imageData.ProductIdManual + "/" + imageData.ImageName;
            if (imageData.ImageName == null || !File.Exists(imagePath))
            {
                Utils.CommonUtils.Log4NetWriteErrorLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path, HttpContext.Current.Request.Url.ToString(), "Product image not found.", HttpStatusCode.NotFound);
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "Product image not found."));
            }

            // The trailing separator stops a sibling folder that shares the prefix from passing.
            // Without it, root "Files" would also accept "Files2\x.jpg".
            string filesRoot = Path.GetFullPath(ConfigurationManager.AppSettings["FilesPhysicalPath40"]).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            string newImagePath = Path.GetFullPath(ConfigurationManager.AppSettings["FilesPhysicalPath40"] + request.NewImageName);
            // GetFullPath resolves ".." segments first, so a new name that climbs out of the files
            // root is rejected with 400 before anything is written.
            if (!newImagePath.StartsWith(filesRoot, StringComparison.OrdinalIgnoreCase))
            {
                Utils.CommonUtils.Log4NetWriteErrorLog(HttpContext.Current.Request.HttpMethod, HttpContext.Current.Request.Path, HttpContext.Current.Request.Url.ToString(), "Invalid image name.", HttpStatusCode.BadRequest);
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Invalid image name."));
            }

            // Disposing the source image releases the file handle GDI+ holds open on it.
            using (Image image = Image.FromFile(imagePath))
            using (Bitmap resized = new Bitmap(request.Width, request.Height))
            {
                using (Graphics graphics = Graphics.FromImage(resized))
                {
                    // The image is stretched to exactly Width by Height, so the aspect ratio is
                    // not preserved.
                    graphics.DrawImage(image, 0, 0, request.Width, request.Height);
                }
                // The file is always written as JPEG, whatever extension the new name carries, and
                // it replaces any existing file of that name.
                resized.Save(newImagePath, ImageFormat.Jpeg);
            }

            // The response echoes NewImageName as sent, not the normalised path, and builds the
            // URL from FilesURL40.
            return new ResizeImageResponse { ImageName = request.NewImageName, ImageURL = ConfigurationManager.AppSettings["FilesURL40"] + request.NewImageName };
        }
    }
}
