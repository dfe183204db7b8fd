/*
 * Pairs a customer ID with a nullable webshop status flag.
 */
namespace Models
{
    public class WebshopStatus
    {
        public int CustomerID { get; set; }
        public bool? Status { get; set; }
    }

}
