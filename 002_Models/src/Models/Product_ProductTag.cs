/*
 * Links one product to one tag, stored flat with the tag group's ID and name, the tag's ID and
 * name, and the customer and product identity.
 */
namespace Models
{
    public class Product_ProductTag
    {
        public int ProductTagsGroupID { get; set; }
        public string ProductTagsGroupName { get; set; }
        public int ProductTagID { get; set; }
        public string ProductTagName { get; set; }
        public int CustomerID { get; set; }
        public string CustomerName { get; set; }
        public int ProductID { get; set; }
        public string ProductIdManual { get; set; }
        public string ProductName { get; set; }
    }
}
