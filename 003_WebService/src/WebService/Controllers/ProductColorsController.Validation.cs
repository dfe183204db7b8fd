/*
 * Validates a product color and reports problems through a fresh ModelStateDictionary returned in
 * the out parameter. The bool result is true exactly when no error was added.
 */
using System.Linq;
using System.Web.Http.ModelBinding;

namespace WebService.Controllers
{
    public partial class ProductColorsController : BaseController<Models.ProductColor>
    {
        private bool isProductColorValid(Models.ProductColor productColor, out ModelStateDictionary ms, bool isInsert = false)
        {
            //set variables
            bool isValid = true;
            ms = new ModelStateDictionary();

            //check for mandatory fields
            if (productColor.Translations == null || productColor.Translations.Count == 0)
            {
                // Missing translations are an error only when inserting; an update with no
                // translations passes.
                if (isInsert)
                    ms.AddModelError("productColor.Translations", "Product color translations are required.");
            }
            else
            {
                // Flags only an English ProductColorName entry that exists and is blank or
                // whitespace; a list with no such "en" entry at all passes.
                if (productColor.Translations.Count(x => x.PropertyName == "ProductColorName" && x.LanguageCode == "en"
                && string.IsNullOrWhiteSpace(x.PropertyValue) == true) > 0)
                    ms.AddModelError("productColor.Translations.ProductColorName", "The ProductColorName field is required for English language.");
            }

            if (ms.Count > 0)
                isValid = false;

            return isValid;
        }
    }
}
