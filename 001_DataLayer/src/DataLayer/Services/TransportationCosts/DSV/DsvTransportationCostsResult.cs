/*
 * Result carriers for the rate calculation: the cost in the requested currency together with a
 * status, and one destination's arrival charges in their own currency. TransportationCost stays 0
 * unless the status is OK.
 */
namespace DataLayer.Services.TransportationCosts.DSV
{
    public class DsvTransportationCostsResult
    {
        public float TransportationCost { get; set; }
        public DsvTransportationCostsResultType ResultType { get; set; }
    }
    
    public class FreightDestinationCharges
    {
        public int CurrencyId { get; set; }
        public float Fortoldning_Customs { get; set; }
        public float HandlingImport { get; set; }
        public float OnArrivalMinimum { get; set; }
        public float OnArrivalPerMeterCubed { get; set; }
    }
}
