/*
 * Models a DHL shipment creation request as nested objects: the root holds ShipmentRequest, which
 * holds RequestedShipment. That object carries ShipmentInfo (drop-off, service, billing, currency,
 * units, label settings, special services and document images), the timestamp and payment info,
 * and InternationalDetail (commodities, content and an export declaration with its line items). It
 * also carries Ship, with the shipper and recipient each given as a contact plus an address, and
 * Packages, a list of numbered packages. Most values, including weights, dimensions, quantities
 * and prices, are strings, so callers must format numbers as text before setting them. Every
 * nested property starts as null and must be built before the values beneath it are set.
 */
using System.Collections.Generic;

namespace Models
{
    public class DHLShipmentRequest
    {
        public ShipmentRequestDHL ShipmentRequest { get; set; }
    }

    public class ShipmentRequestDHL
    {
        public DHLShipRequestedShipment RequestedShipment { get; set; }
    }

    public class DHLShipRequestedShipment
    {
        public DHLshipShipmentInfo ShipmentInfo { get; set; }
        public string ShipTimestamp { get; set; }
        public string PaymentInfo { get; set; }
        public DHLshipInternationalDetail InternationalDetail { get; set; }

        public DHLShipmentShip Ship { get; set; }
        public DHLShipPackages Packages { get; set; }
       
    }

    public class DHLShipPackages
    {
        public List<DHLShipRequestedPackages> RequestedPackages { get; set; }
    }

    public class DHLShipRequestedPackages
    {
        public int number { get; set; }
        public string Weight { get; set; }
        public DHLShipDimensions Dimensions { get; set; }
          /// <summary>
          /// CustomerReferences is a single string for each package.
          /// </summary>
          public string CustomerReferences { get; set; }
    }

    public class DHLShipDimensions
    {
        public string Length { get; set; }
        public string Width { get; set; }
        public string Height { get; set; }
    }
    public class DHLShipmentShip
    {
        public DHLShipShipper Shipper { get; set; }
        public DHLShipRecipient Recipient { get; set; }
    }

    /// <summary>
    /// Has the same shape as DHLShipRecipient, a contact plus an address, built from the same two
    /// types.
    /// </summary>
    public class DHLShipShipper
    {
        public DHLShipContact Contact { get; set; }
        public DHLShipAddress Address { get; set; }
    }

    public class DHLShipAddress
    {
        /// <summary>
        /// StreetLines is one string, so all street text goes into a single value.
        /// </summary>
        public string StreetLines { get; set; }
        public string City { get; set; }
        public string PostalCode { get; set; }
        public string CountryCode { get; set; }
    }

    public class DHLShipContact
    {
        public string PersonName { get; set; }
        public string CompanyName { get; set; }
        public string PhoneNumber { get; set; }
        public string EmailAddress { get; set; }
    }

    public class DHLShipRecipient
    {
        public DHLShipContact Contact { get; set; }
        public DHLShipAddress Address { get; set; }
    }

    public class DHLshipInternationalDetail
    {
        public DHLShipCommodities Commodities { get; set; }
        public string Content { get; set; }
        public DHLExportDeclaration ExportDeclaration { get; set; }
    }
    /// <summary>
    /// Invoice date and number are plain strings, and the line items sit one level deeper, in
    /// ExportLineItems.ExportLineItem.
    /// </summary>
    public class DHLExportDeclaration
    {
        public string InvoiceDate { get; set; }
        public string InvoiceNumber { get; set; }

        public DHLExportLineItems ExportLineItems { get; set; }
    }

    public class DHLExportLineItems
    {
        public List<DHLExportLineItem> ExportLineItem { get; set; }
    }

    /// <summary>
    /// Every line item field is text, including quantity, unit price and both weights.
    /// </summary>
    public class DHLExportLineItem
    {
        public string ExportReasonType { get; set; }
        public string ItemNumber { get; set; }
        public string Quantity { get; set; }
        public string QuantityUnitOfMeasurement { get; set; }
        public string ItemDescription { get; set; }
        public string UnitPrice { get; set; }
        public string NetWeight { get; set; }
        public string GrossWeight { get; set; }
        public string ManufacturingCountryCode { get; set; }
    }
    /// <summary>
    /// CustomsValue is a string, like the other amounts in this request.
    /// </summary>
    public class DHLShipCommodities
    {
        public string Description { get; set; }
        public string CustomsValue { get; set; }
    }

    /// <summary>
    /// The label, paperless trade and customs invoice settings are strings, not bools.
    /// </summary>
    public class DHLshipShipmentInfo
    {
        public string DropOffType { get; set; }
        public string ServiceType { get; set; }
        public DHLShipBilling Billing { get; set; }
        public string Currency { get; set; }
        public string UnitOfMeasurement { get; set; }

        public string LabelType { get; set; }
        public string LabelTemplate { get; set; }
        public string ArchiveLabelTemplate { get; set; }
        public string PaperlessTradeEnabled { get; set; }
        public string PaperlessTradeImage { get; set; }

        public DHLLabelOptions LabelOptions { get; set; }

        public DHLSpecialServices SpecialServices { get; set; }

        /// <summary>
        /// Entries are untyped, so any object can be added as a document image.
        /// </summary>
        public List<object> DocumentImages { get; set; }
    }
    /// <summary>
    /// Service is a list, so several special services can be requested at once.
    /// </summary>
    public class DHLSpecialServices{

        public List<DHLService> Service { get; set; }

    }

    public class DHLService
    {
        public string ServiceType { get; set; }
    }
    public class DHLLabelOptions
    {
        public string RequestDHLCustomsInvoice { get; set; }
    }

    /// <summary>
    /// Holds a logo image and its format, both as strings.
    /// </summary>
    public class DHLCustomerLogo
    {
        public string LogoImage { get; set; }
        public string LogoImageFormat { get; set; }
    }

    /// <summary>
    /// Holds a barcode's type, content and the text shown below it, all as strings.
    /// </summary>
    public class DHLCustomerBarcode
    {
        public string BarcodeType { get; set; }
        public string BarcodeContent { get; set; }
        public string TextBelowBarcode { get; set; }
    }

    /// <summary>
    /// Holds the shipper and billing account numbers and the payment type, all as strings.
    /// </summary>
    public class DHLShipBilling
    {
        public string ShipperAccountNumber { get; set; }
        public string ShippingPaymentType { get; set; }
        public string BillingAccountNumber { get; set; }
    }

}
