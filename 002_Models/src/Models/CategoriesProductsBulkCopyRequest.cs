/*
 * Holds the inputs for a bulk copy of categories and products: source and destination customer
 * IDs, a destination category, boolean switches that are false unless set, and lists of category
 * and product IDs.
 */
using System.Collections.Generic;

namespace Models
{
    public class CategoriesProductsBulkCopyRequest
    {
        public string RoleCode { get; set; }
        public int? SourceCustomerID { get; set; }
        public int? DestinationCustomerID { get; set; }
        public bool IncludeSubcategories { get; set; } // Default is false
        public bool IncludeProducts { get; set; } // Default is false
        public bool ExcludeCategories { get; set; } // Default is false
        public int? DestinationCategoryID { get; set; }
        public bool CopyBatchProducts { get; set; } // Default is false
        public List<int> Categories { get; set; }
        public List<int> Products { get; set; }
    }
}
