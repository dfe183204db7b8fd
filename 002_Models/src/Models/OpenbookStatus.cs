/*
 * Holds a customer ID and a nullable open-book status flag.
 */
namespace Models
{
    public class OpenbookStatus
    {
        public int CustomerID { get; set; }
        public bool? Status { get; set; }
    }
}
