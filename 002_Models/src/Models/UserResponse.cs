/*
 * Pairs an optional user ID with a message string held in Messgae.
 */
namespace Models
{
    public class UserResponse
    {
        public int? UserID { get; set; }
        public string Messgae { get; set; }
    }
}
