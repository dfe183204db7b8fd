/*
 * Receives a DHL shipment result with notifications, tracking numbers per package under
 * PackagesResult, label images with their format, and the shipment identification number as a
 * long.
 */
using System.Collections.Generic;

namespace Models
{
    public class DHLShipmentResponse
    {
        public ShipmentResponseDHL ShipmentResponse { get; set; }
    }

    public class ShipmentResponseDHL
    {
        public IList<DHLShipNotification> Notification { get; set; }
        public DHLShipPackagesResult PackagesResult { get; set; }
        public IList<DHLShipLabelImage> LabelImage { get; set; }
        public long ShipmentIdentificationNumber { get; set; }
    }
    public class DHLShipLabelImage
    {
        public string LabelImageFormat { get; set; }
        public string GraphicImage { get; set; }
    }

    public class DHLShipPackagesResult
    {
        public IList<PackageResult> PackageResult { get; set; }
    }

    public class PackageResult
    {
        /// <summary>
        /// The package number comes back as a string, while the request sends it as an int.
        /// </summary>
        public string number { get; set; }
        public string TrackingNumber { get; set; }
    }
    public class DHLShipNotification
    {
        /// <summary>
        /// Unlike the rate response, code here has no @ mapping and binds by its own name.
        /// </summary>
        public string code { get; set; }
        public object Message { get; set; }
    }
}
