/*
 * Holds a named product property with a supplier ID, its options and translations in lists that
 * stay null until assigned; no member carries a validation attribute.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class ProductProperty : BaseClass
    {
        public int? ProductPropertyID { get; set; }
        public int? SupplierID { get; set; }
        
        public string Name { get; set; }
        public List<ProductOption> ProductOptions { get; set; }
        public List<Translation> Translations { get; set; }
        public int? TotalItemsCount { get; set; }
        public ProductProperty()
        {

        }
    }
}
