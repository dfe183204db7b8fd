/*
 * Groups product previews under a name for one supplier. Name must be non-blank and at most 100
 * characters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class ProductGroup:BaseClass
    {
        public Int32? ProductGroupID { get; set; }

        [Required(AllowEmptyStrings = false)]
        [StringLength(100)]
        public string Name { get; set; }

        public Int32? SupplierID { get; set; }

        /// <summary>
        /// Stored on its own, so it need not equal Products.Count, and Products may be null.
        /// </summary>
        public Int32? NumberOfProducts { get; set; }
        public Int32? TotalItemsCount { get; set; }

        public List<ProductPreview> Products { get; set; }
    }
}
