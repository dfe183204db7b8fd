/*
 * Class with no members, so its instances carry no data.
 */
namespace Models
{
    public class UPSRateResponseNonISP
    {
    }
}
