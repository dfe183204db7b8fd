/*
 * Holds a user's id, password string and GUID text as plain properties.
 */
namespace DataLayer
{
    public class LoginUserResponse
    {
        public int UserID { get; set; }

        public string Password { get; set; }

        public string UserGuid { get; set; }
    }
}
