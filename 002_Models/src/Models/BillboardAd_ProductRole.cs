/*
 * Pairs an integer ProductRoleID with a ProductRoleName string, nothing more.
 */
namespace Models
{
    public class BillboardAd_ProductRole
    {
        public int ProductRoleID { get; set; }
        public string ProductRoleName { get; set; }
    }
}
