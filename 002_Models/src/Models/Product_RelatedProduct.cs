/*
 * Lightweight related-product summary; it does not derive from BaseClass and carries no validation
 * attributes.
 */
namespace Models
{
    public class Product_RelatedProduct
    {
        public int ProductID { get; set; }
        public string Name { get; set; }
        public string ImageName { get; set; }
         public string ImageUrl { get; set; }
        public int MinimumOrder { get; set; }
    }
}
