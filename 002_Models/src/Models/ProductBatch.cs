/*
 * A product batch record with its code, supplier, customer and preview products, inheriting
 * BaseClass.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class ProductBatch:BaseClass
    {
        public int? ProductBatchID { get; set; }
        /// <summary>
        /// Validation rejects a null or empty BatchCode and any code longer than 50 characters.
        /// </summary>
        [Required(AllowEmptyStrings = false), StringLength(50)]
        public string BatchCode { get; set; }
        public int? SupplierID { get; set; }
        public int? TotalItemsCount { get; set; }
        public List<ProductPreview> Products { get; set; }
        public int? CustomerID { get; set; }
        public string Name { get; set; }
        public string CompanyName { get; set; }
    }
}
