/*
 * Models a DHL rate quote request as nested objects that follow the structure of the payload: the
 * root holds RateRequest, which holds the client details and RequestedShipment. RequestedShipment
 * carries the drop-off type, timestamp, units, content and account, then branches three ways:
 * ProductsAndServices for the service type, Ship for the shipper and recipient locations, and
 * Packages for an array of numbered packages with weight and dimensions. Every nested property
 * starts as null, so a caller must build each level before setting the values beneath it.
 */
namespace Models
{
   public class DHLRateRequest
    {
        public RateRequestDHL RateRequest { get; set; }
    }
    public class RateRequestDHL
    {
        public string ClientDetails { get; set; }
        public RequestedShipmentDHL RequestedShipment { get; set; }
    }
    public class RequestedShipmentDHL
    {
        public string DropOffType { get; set; }
        public string ShipTimestamp { get; set; }
        public string NextBusinessDay { get; set; }
        public string UnitOfMeasurement { get; set; }
        public string Content { get; set; }
        public int Account { get; set; }
        public DHLRateProductsAndServices ProductsAndServices { get; set; }
        public DHLRateShip Ship { get; set; }
        public DHLRatePackages Packages { get; set; }
    }

    public class DHLRatePackages 
    {
        public DHLRateRequestedPackages[] RequestedPackages { get; set; }

    }
    public class DHLRateRequestedPackages
    {
        public int number { get; set; }
        public DHLRateWeight Weight { get; set; }
        public DHLRateDimensions Dimensions { get; set; }
    }

    public class DHLRateWeight
    {
        /// <summary>
        /// Weight is a double and the dimensions are ints here, whereas the shipment request sends
        /// both as strings.
        /// </summary>
        public double Value { get; set; }
    }

    public class DHLRateDimensions
    {
        public int Length { get; set; }
        public int Width { get; set; }
        public int Height{ get; set; }
    }

    public class DHLRateRecipient
    {
        public string City { get; set; }
        public string PostalCode { get; set; }
        public string CountryCode { get; set; }
    }

    public class DHLRateShip
    {
        public DHLRateShipper Shipper { get; set; }
        public DHLRateRecipient Recipient { get; set; }
    }

    public class ProductAndServices
    {
        public string ServiceType { get; set; }
    }
public class DHLRateProductsAndServices
    {
        public ProductAndServices ProductAndServices { get; set; }
    }
    public class DHLRateShipper
    {
        public string City { get; set; }
        public string PostalCode { get; set; }
        public string CountryCode { get; set; }
    }
}
