/*
 * Carries a UserName and a non-nullable CustomerID that defaults to 0.
 */
namespace Models
{
    public class ForgotPassword
    {
        public string UserName { get; set; }
        public int CustomerID { get; set; }
    }
}
