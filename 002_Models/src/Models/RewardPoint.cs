/*
 * Value types for reward points: a balance row, a usage row tied to an order, and a request to add
 * rewards.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public struct RewardPoints
    {
        public decimal? InitialRewardPoints { get; set; }
        /// <summary>
        /// RewardAddedOn and IsActive are strings, as is ExpairyDate in AddRewards, so no date or
        /// flag parsing happens here.
        /// </summary>
        public string RewardAddedOn { get; set; }
        public string IsActive { get; set; }
    }

    public struct RewardUsage
    {
        public decimal? UsedPoint { get; set; }
        public string OrderIdManual { get; set; }
        public string ProductName { get; set; }
        public int? Quantity { get; set; }
        public string Username { get; set; }
        public string CompanyName { get; set; }
        public int OrderID { get; set; }
    }

   
    public struct AddRewards
    {
        /// <summary>
        /// UserId is a non-nullable int, so Required always finds a value, and an unset UserId
        /// reads 0.
        /// </summary>
        [Required]
        public int UserId { get; set; }
        public decimal? RewardPoints { get; set; }
        public string Desc { get; set; }
        public string ExpairyDate { get; set; }
        public int CampaignId { get; set; }
        public bool IsActive { get; set; }
        public string Action { get; set; }
        public bool IsPointAdd { get; set; }
        public string Email { get; set; }

    }

}
