using Models;
using System.Web.Http.ModelBinding;

namespace WebService.Controllers
{
    public partial class ProductLikesController : BaseController<ProductLike>
    {
        /// <summary>
        /// A null like yields a single error and skips the field checks. Quantity must be present
        /// and at least 1, so zero and negative values are rejected. All errors are collected
        /// before returning, rather than stopping at the first.
        /// </summary>
        private bool isProductLikeValid(ProductLike productLike, out ModelStateDictionary ms)
        {
            //set variables
            bool isValid = true;
            ms = new ModelStateDictionary();

            //check for mandatory fields
            if (productLike == null)
            {
                ms.AddModelError("productLike", "Product like is required.");
            }
            else
            {
                if (productLike.ProductID == null)
                    ms.AddModelError("productLike.ProductID", "The ProductID field is required.");
                if (productLike.UserID == null)
                    ms.AddModelError("productLike.UserID", "The UserID field is required.");
                if (productLike.Quantity == null || productLike.Quantity < 1)
                    ms.AddModelError("productLike.Quantity", "The Quantity field must be at least 1.");
            }

            // Valid means that no error was added above.
            if (ms.Count > 0)
                isValid = false;

            return isValid;
        }
    }
}
