/*
 * Transportation cost as a double with its currency code string.
 */
namespace Models
{
    public class UPSRateResponsewithCurencycode
    {
        public double UPSTransportationCost { get; set; }
        public string UPSCurrency { get; set; }
    }
}
