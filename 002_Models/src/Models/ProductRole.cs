/*
 * Describes a customer's named product role with counts of its products and users, and the
 * Product_ProductRole and User_ProductRole link lists. The counts are plain fields and are not
 * derived from the lists.
 */
using System.Collections.Generic;

namespace Models
{
    public class ProductRole : BaseClass
    {
        public int ProductRoleID { get; set; }
        public int CustomerID { get; set; }
        public string Name { get; set; }
        public string CustomerName { get; set; }
        public int NumOfProducts { get; set; }
        public int NumOfUsers { get; set; }
        public List<Product_ProductRole> Products { get; set; }
        public List<User_ProductRole> Users { get; set; }
    }
}
