/*
 * Links one user to one role with the role name; Username and UserName are two distinct properties
 * that differ only in case.
 */
namespace Models
{
    public class User_ProductRole
    {
        public int ProductRoleID { get; set; }
        public string ProductRoleName { get; set; }
        public int UserID { get; set; }
        public string Username { get; set; }
        public string UserName { get; set; }
    }
}
