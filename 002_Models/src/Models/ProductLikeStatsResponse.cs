/*
 * A flat response row that pairs a product's identifiers, quantity and like count with its image
 * details and its supplier, with no behavior of its own.
 */
namespace Models
{
    public class ProductLikeStatsResponse
    {
        public int ProductID { get; set; }
        public int Quantity { get; set; }
        public int NumberOfLikes { get; set; }
        public string ProductName { get; set; }
        public string ImageAlternativeText { get; set; }
        public string ImageName { get; set; }
        public string ImageURL { get; set; }
        public string ProductIdManual { get; set; }
        public int SupplierID { get; set; }
        public string SupplierName { get; set; }
    }
}
