/*
 * Handling cost figures. Carton, unit and minimum costs are non-nullable and default to 0, while
 * the piece counts, carton and unit counts and the product total may be null.
 */
namespace Models
{
    public class TransportationHandlingCosts
    {
        public decimal CostPerCarton { get; set; }
        public decimal CostPerUnit { get; set; }
        public decimal MinimumCost { get; set; }
        public int? PiecesPerUnit { get; set; }
        public int? PiecesPerCarton { get; set; }
        public int? NumberOfCartons { get; set; }
        public int? NumberOfUnits { get; set; }
        public decimal? TotalHandlingCostForProduct { get; set; }
    }
}
