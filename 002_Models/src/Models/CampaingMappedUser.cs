/*
 * Links a user to a campaign with its name, description and string expiry range, the user's
 * balance points, the reward ID and its expiry, and a product count.
 */
namespace Models
{
   public class CampaingMappedUser
    {
        public string CampaignName { get; set; }
        public string CampaignDesc { get; set; }
        public string CampaignExpiredFrom { get; set; }
        public string CampaignExpiredTo { get; set; }
        public int BalancePoints { get; set; }
        public int CampaignId { get; set; }
        public int UserID { get; set; }
        public string RewardExpiredDate { get; set; }
        public int ProductCount { get; set; }
        public int RewardId{ get; set; }
    }
}
