/*
 * Links one product to one role, with the role name, customer name, ProductIdManual and product
 * name stored flat in the same row.
 */
namespace Models
{
    public class Product_ProductRole
    {
        public int ProductRoleID { get; set; }
        public string ProductRoleName { get; set; }
        public int CustomerID { get; set; }
        public string CustomerName { get; set; }
        public int ProductID { get; set; }
        public string ProductIdManual { get; set; }
        public string ProductName { get; set; }
    }
}
