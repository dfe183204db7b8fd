/*
 * Holds transporter code and name with lists of tracking URLs and numbers; TransporterCode is a
 * field, not a property.
 */
using System.Collections.Generic;

namespace Models.WarehouseIntegration
{
    public class TrackingInfo
    {
        public string TransporterCode;
        public string TransporterName{ get; set; }
        public List<string> TrackingUrls { get; set; }
        public List<string> TrackingNumbers { get; set; }
    }
}
