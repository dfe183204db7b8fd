/*
 * Defines a campaign with its name, description, active flag, ID and creator, and keeps the
 * validity dates as strings rather than DateTime values.
 */
namespace Models
{
    public class Campaign
    {
        public string CampaignName { get; set; }
        public string CampaignDesc { get; set; } 

        public string validFrom { get; set; }
        public string validTo { get; set; } 
        public bool IsActive { get; set; }
        public int CampaignId { get; set; }
        public int CreatedBy { get; set; }
    }
   
}
