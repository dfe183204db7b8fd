/*
 * One priced row tied to an optional price list. It holds the shipment service type and shipment
 * type by ID and title, a calculation type, and sending-from and sending-to regions by ID, code
 * and country name.
 */
namespace Models
{
    public class TransportationPriceDetail
    {
        public int PriceMatrixDetailID { get; set; }
        public int? PriceListID { get; set; }
        public int? ShipmentServiceTypeID { get; set; }
        public string ShipmentServiceType { get; set; }
        public int ShipmentTypeID { get; set; }
        public string ShipmentType { get; set; }
        public string CalculationType { get; set; }
        public int? SendingFromCountryRegionId { get; set; }
        public string SendingFromCountryRegionCode2 { get; set; }
        public string SendingFromCountryName { get; set; }
        public int? SendingToCountryRegionId { get; set; }
        public string SendingToCountryRegionCode2 { get; set; }
        public string SendingToCountryName { get; set; }
        /// <summary>
        /// ExtendedAreaSurcharge and Price are non-nullable, so they default to false and 0 when
        /// unset, while Mass may stay null.
        /// </summary>
        public bool ExtendedAreaSurcharge { get; set; }
        public decimal? Mass { get; set; }
        public decimal Price { get; set; }
    }
}
