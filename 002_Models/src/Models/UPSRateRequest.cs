/*
 * Outer wrapper putting a RateRequest under a property named RateRequest.
 */
namespace Models
{
    public class UPSRateRequest
    {
        public RateRequest RateRequest { get; set; }
    }
}
