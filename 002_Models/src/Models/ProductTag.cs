/*
 * Describes a tag with a sort order, a product count, linked products and translations, plus two
 * optional flags, IsSelected and ToRemove. ProductTagsGroupID is nullable, so a tag may belong to
 * no group.
 */
using System.Collections.Generic;

namespace Models
{
    public class ProductTag : BaseClass
    {
        public int ProductTagID { get; set; }
        public int? ProductTagsGroupID { get; set; }
        public string Name { get; set; }
        public int SortOrder { get; set; }
        public int NumOfProducts { get; set; }
        public bool? IsSelected { get; set; }
        public bool? ToRemove { get; set; }
        public List<Product_ProductTag> Products { get; set; }
        public List<Translation> Translations { get; set; }
    }
}
