/*
 * Holds user search fields. CustomerID is a plain int, so it is 0 when not set.
 */
namespace Models
{
    public class SearchUsers : BaseClass
    {
        public int? UserID { get; set; }        
        public string Name { get; set; }        
        public string EmailID { get; set; }
        public string UserType { get; set; }
        public int CustomerID { get; set; }

    }

}
