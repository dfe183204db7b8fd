/*
 * One named value, EUropeanUnion = 1; a default 0 matches no member.
 */
namespace Models
{
    public enum LogisticsAPIAreaID
    {
        EUropeanUnion = 1
    }
}
