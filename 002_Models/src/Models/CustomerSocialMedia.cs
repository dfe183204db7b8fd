/*
 * Links a customer to a social media entry by ID, name and short code.
 */
namespace Models
{
    public class CustomerSocialMedia
    {
        public int? SocialMediaID { get; set; }
        public int? CustomerID { get; set; }
        public string Name { get; set; }
        public string ShortCode { get; set; }
    }
   
}
