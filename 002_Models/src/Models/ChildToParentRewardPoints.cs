/*
 * Value type for one user's reward line, holding name, campaign, company, points earned and
 * balance.
 */
namespace Models
{
   public struct GetUserRewards
    {
 
        public string Name { get; set; }
        public string CampaignName { get; set; }
        public decimal? RewaredPoints { get; set; }
        public decimal? BalanceRewards { get; set; }
        public string CompanyName { get; set; }
    }
}
