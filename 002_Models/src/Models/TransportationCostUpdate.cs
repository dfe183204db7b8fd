/*
 * Carries a new amount. The decimal always holds a value, 0 if unset.
 */
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class TransportationCostUpdate
    {
        [Required]
        public decimal Amount { get; set; }

    }
}
