/*
 * Value type holding reward points for a reward ID, plus a child-user flag.
 */
namespace Models
{
    public struct ChildRewardPoints
    {
        public decimal? RewaredPoints { get; set; }
        public bool IsChildUser { get; set; }

        public int RewardId { get; set; }
    }
}
