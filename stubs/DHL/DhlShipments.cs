// Stand-in for the DHL Express shipment service that the dispatch posts its shipments to (setting DHLshipmentURL, here the
// service's own stub/dhl/shipments, registered in Web.config): answers each shipment request with a shipment number, a tracking
// number for each package and a PDF label holding the service type, the packages' references and weights.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;
using Newtonsoft.Json.Linq;

namespace DhlStandIn
{
    public class ShipmentsHandler : IHttpHandler
    {
        static long lastShipmentNumber = 1234560000;

        public bool IsReusable => true;

        public void ProcessRequest(HttpContext context)
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream))
                body = reader.ReadToEnd();

            var shipment = JObject.Parse(body)["ShipmentRequest"]["RequestedShipment"];
            var packages = shipment["Packages"]["RequestedPackages"].ToList();
            long shipmentNumber = Interlocked.Increment(ref lastShipmentNumber);

            string label = "<html><body><p>DHL " + (string)shipment["ShipmentInfo"]["ServiceType"] + " shipment " + shipmentNumber + "</p>"
                + string.Concat(packages.Select(p => "<p>Package " + (string)p["@number"] + ": " + (string)p["CustomerReferences"] + ", " + (string)p["Weight"] + " kg</p>"))
                + "</body></html>";
            byte[] pdf = new EvoPdf.HtmlToPdfConverter().ConvertHtml(label, "");

            var answer = new JObject
            {
                ["ShipmentResponse"] = new JObject
                {
                    ["Notification"] = new JArray(new JObject { ["code"] = "0", ["Message"] = "Success" }),
                    ["PackagesResult"] = new JObject
                    {
                        ["PackageResult"] = new JArray(packages.Select(p => new JObject
                        {
                            ["number"] = (string)p["@number"],
                            ["TrackingNumber"] = "JD01" + shipmentNumber + (string)p["@number"]
                        }))
                    },
                    ["LabelImage"] = new JArray(new JObject { ["LabelImageFormat"] = "PDF", ["GraphicImage"] = Convert.ToBase64String(pdf) }),
                    ["ShipmentIdentificationNumber"] = shipmentNumber
                }
            };

            context.Response.ContentType = "application/json";
            context.Response.Write(answer.ToString(Newtonsoft.Json.Formatting.None));
        }
    }
}
