/*
 * Outer wrapper putting a RateResponse under a property named RateResponse.
 */
namespace Models
{
    public class UPSRateResponse
    {
        public RateResponse RateResponse { get; set; }
    }
}
