/*
 * Pairs a product ID and a batch ID with an integer count.
 */
namespace Models
{
    public class ProductBatchCount
    { 
         public int ProductId { get; set; }
         public int ProductBatchID { get; set; }
         public int Count { get; set; }
    }
}
