/*
 * Names the transportation methods, with fixed integer values from zero to four.
 */
namespace DataLayer.Services.TransportationCosts
{
    public enum TransportationMethodsEnum
    {
        Courier = 0,
        Xpress = 1,
        Air = 2,
        Rail = 3,
        Sea = 4
    }
}
