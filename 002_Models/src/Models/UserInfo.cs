/*
 * Pairs a user's numeric ID with an email address.
 */
namespace Models
{
    public class UserInfo
    {
        public int UserId { get; set; }
        public string Email { get; set; }
    }
}
