/*
 * Holds a named product size with a supplier ID, translations and an item count, all optional and
 * unvalidated.
 */
using System.Collections.Generic;

namespace Models
{
    public class ProductSize : BaseClass
    {
        public int? ProductSizeID { get; set; }
        public int? SupplierID { get; set; }
        public string Name { get; set; }
        public List<Translation> Translations { get; set; }
        public int? TotalItemsCount { get; set; }
        public ProductSize()
        {

        }
    }
}
