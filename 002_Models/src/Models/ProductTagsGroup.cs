/*
 * Describes a customer's sorted group of ProductTag items with its translations; each ProductTag
 * refers back to a group through ProductTagsGroupID.
 */
using System.Collections.Generic;

namespace Models
{
    public class ProductTagsGroup : BaseClass
    {
        public int ProductTagsGroupID { get; set; }
        public int CustomerID { get; set; }
        public string CustomerName { get; set; }
        public string Name { get; set; }
        public int SortOrder { get; set; }
        public List<ProductTag> ProductTags { get; set; }
        public List<Translation> Translations { get; set; }
    }
}
