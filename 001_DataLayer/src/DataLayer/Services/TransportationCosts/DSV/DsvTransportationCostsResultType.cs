/*
 * Lists three possible outcomes, from OK to an unknown transportation method.
 */
using System.Web;

namespace DataLayer.Services.TransportationCosts.DSV
{
    public enum DsvTransportationCostsResultType
    {
        OK,
        NOT_CALCULATED,
        TRANSPORTATION_METHOD_UNKNOWN
    }
}
