/*
 * Login fields: user name, password, nullable customer ID, role code and domain, unchecked here.
 */
namespace Models
{
    public class UserLogin
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public int? CustomerID { get; set; }
        public string RoleCode { get; set; }
        public string Domain { get; set; }
    }
}
