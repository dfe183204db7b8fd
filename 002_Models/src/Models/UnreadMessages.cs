/*
 * Holds four nullable counts: unread messages, inquiries, claims, and items unread by the webshop.
 */
namespace Models
{
    public class UnreadMessages
    {
        public int? NumberOfUnreadMessages { get; set; }
        public int? NumberOfUnreadInquiries { get; set; }
        public int? NumberOfUnreadClaims { get; set; }
        public int? NumberOfUnreadByWebshop { get; set; }
    }
}
