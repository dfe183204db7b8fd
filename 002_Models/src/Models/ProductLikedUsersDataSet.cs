/*
 * Pairs a product ID with a System.Data DataSet named ProductLikedUsers.
 */
using System.Data;

namespace Models
{
    public class ProductLikedUsersDataSet
    {
        public int ProductID { get; set; }
        public DataSet ProductLikedUsers { get; set; }
    }
}
