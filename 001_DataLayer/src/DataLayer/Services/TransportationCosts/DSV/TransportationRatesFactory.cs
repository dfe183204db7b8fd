
/*
 * Maps a transportation method to a new rate calculator on every call. Members other than Rail,
 * Sea and Air map to null, which the caller reports as an unknown method.
 */
namespace DataLayer.Services.TransportationCosts.DSV
{
    public class TransportationRatesFactory
    {

        public static IFreightRates GetByShippingMethodName(TransportationMethodsEnum method)
        {
            switch (method)
            {
                case TransportationMethodsEnum.Rail:
                    return new RailRates();
                case TransportationMethodsEnum.Sea:
                    return new SeaRates();
                case TransportationMethodsEnum.Air:
                    return new AirRates();
                default:
                    return null;
            }
        }
    }
}
