/*
 * Returns a nullable status and a message after a category deletion.
 */
namespace Models
{
   public class DeleteCategoriesResponse
    {
        public bool? Status { get; set; }
        public string ResponseMessage { get; set; }
    }
}
