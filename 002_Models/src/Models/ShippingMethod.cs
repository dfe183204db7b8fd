/*
 * A shipping method with an ID, a name and a deleted flag.
 */
namespace Models
{
    public class ShippingMethod
    {
        public int ShippingID { get; set; }
        public string ShippingName { get; set; }
        public bool IsDeleted { get; set; }
    }
}
