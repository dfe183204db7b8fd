/*
 * Three identically shaped results for bulk product actions, each with a message and a nullable
 * status that stays null when unset.
 */
namespace Models
{
    public class ProductsBulkCopyResponse
    {
        public bool? Status { get; set; }
        public string Message { get; set; }
    }

    public class ProductsBulkRemoveResponse
    {
        public bool? Status { get; set; }
        public string Message { get; set; }
    }
    public class ProductsSetToChildWebshop
    {
        public bool? Status { get; set; }
        public string Message { get; set; }
    }
}
