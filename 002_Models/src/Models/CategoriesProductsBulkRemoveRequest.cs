/*
 * Asks to remove listed categories and products for a customer and category, and
 * RemoveBatchProducts defaults to false.
 */
using System.Collections.Generic;

namespace Models
{
   public class CategoriesProductsBulkRemoveRequest
    {
        public int? CustomerID { get; set; }

        public int? CategoryID { get; set; }

        public bool RemoveBatchProducts { get; set; }

        public List<int> Categories { get; set; }

        public List<int> Products { get; set; }
    }
}
