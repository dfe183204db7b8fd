/*
 * Builds one DHL shipment request for an order, serialises it to JSON and POSTs it with an
 * Authorization header taken from app settings, then deserialises the reply. Origin details come
 * in as parameters, while recipient details come from the order. The result is kept only when the
 * reply carries a label image. The request is logged before the call and the reply after it, and
 * an exception inside the try is recorded and yields null.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Web.Http;
using System.Web.Script.Serialization;
using WebService.Utils;

namespace WebService.Controllers
{
    public partial class OrderItemStatesController : ApiController
    {
        /// <summary>
        /// Books a DHL shipment of one package (weight in kg) from the origin address to the order's delivery address
        /// and returns DHL's answer with the label; null when DHL refuses it
        /// </summary>
        private DHLShipmentResponse GetDHLShipmentResponse(Order orderDetails, string Weight, string DHLContentType, bool isExportInvoice, string originCity, string originPostalCode,
            string originCountry, string originPersonName, string originCompanyName, string originPhoneNumber, string originAddress)
        {
            // Stays null unless an OK reply with a label image arrives, so callers must check for
            // null.
            DHLShipmentResponse objDHLShipmentResponse = null;
            // Declared outside the try so the catch can record whatever request JSON and reply
            // text existed at the failure; results stays empty if the call failed before the reply
            // was read.
            string jsonReq = string.Empty;
            string results = string.Empty;

            CommonUtils.Log4NetWriteRequestLog("POST", "GetDHLShipmentResponse : Request orderDetails: " + orderDetails.OrderID + " Weight: " + Weight, "", null, "EvraFenAPIRequestProcess");

            try
            {
                string accountNumber;
                // The export account setting is chosen only when the origin code is exactly "IT"
                // (case-sensitive), and the import setting for any other value, null included. A
                // missing setting makes ToString() throw, which the catch turns into a null
                // result.
                if (originCountry == "IT")
                    accountNumber = ConfigurationManager.AppSettings["TGIDHLExportAccountNumber"].ToString();
                else
                    accountNumber = ConfigurationManager.AppSettings["TGIDHLImportAccountNumber"].ToString();

                // The second line is appended after one space only when present; e.g. "A" and "B"
                // give "A B", while "A" with an empty second line gives "A".
                string deliveryAddress = orderDetails.DeliveryAddress + (string.IsNullOrEmpty(orderDetails.DeliveryAddress2) ? "" : " " + orderDetails.DeliveryAddress2);

                // Recipient contact falls back field by field whenever the delivery value is null
                // or empty: company to the recipient name, phone to the order's PhoneNumber, email
                // to the order's Email. isExportInvoice switches both the customs invoice flag
                // (Y/N) and the content type. ShipTimestamp is tomorrow on the server's local
                // clock, with a fixed 10:00:00 time and a literal GMT+02:00 suffix whatever the
                // server's time zone.
                var dhlShipment = new DHLShipmentRequest
                {
                    ShipmentRequest = new ShipmentRequestDHL
                    {
                        RequestedShipment = new DHLShipRequestedShipment
                        {
                            ShipmentInfo = new DHLshipShipmentInfo
                            {
                                DropOffType = "REQUEST_COURIER",
                                ServiceType = DHLContentType,
                                Billing = new DHLShipBilling
                                {
                                    ShipperAccountNumber = accountNumber,
                                    ShippingPaymentType = "S"
                                },
                                Currency = orderDetails.CurrencyCode,
                                UnitOfMeasurement = "SI",
                                LabelType = "PDF",
                                LabelOptions = new DHLLabelOptions
                                {
                                    RequestDHLCustomsInvoice = isExportInvoice ? "Y" : "N"
                                }
                            },
                            ShipTimestamp = DateTime.Now.AddDays(1).ToString("yyyy-MM-ddT10:00:00") + "GMT+02:00",
                            PaymentInfo = "DAP",
                            InternationalDetail = new DHLshipInternationalDetail
                            {
                                Commodities = new DHLShipCommodities
                                {
                                    Description = orderDetails.OrderIdManual,
                                    CustomsValue = Convert.ToString(orderDetails.OrderCurrentAmount)
                                },
                                Content = isExportInvoice ? "NON_DOCUMENTS" : "DOCUMENTS"
                            },
                            Ship = new DHLShipmentShip
                            {
                                Shipper = new DHLShipShipper
                                {
                                    Contact = new DHLShipContact
                                    {
                                        PersonName = originPersonName,
                                        CompanyName = originCompanyName,
                                        PhoneNumber = originPhoneNumber
                                    },
                                    Address = new DHLShipAddress
                                    {
                                        StreetLines = originAddress,
                                        City = originCity,
                                        PostalCode = originPostalCode,
                                        CountryCode = originCountry
                                    }
                                },
                                Recipient = new DHLShipRecipient
                                {
                                    Contact = new DHLShipContact
                                    {
                                        PersonName = orderDetails.DeliveryRecipient,
                                        CompanyName = string.IsNullOrEmpty(orderDetails.DeliveryCompanyName) ? orderDetails.DeliveryRecipient : orderDetails.DeliveryCompanyName,
                                        PhoneNumber = string.IsNullOrEmpty(orderDetails.DeliveryPhoneNumber) ? orderDetails.PhoneNumber : orderDetails.DeliveryPhoneNumber,
                                        EmailAddress = string.IsNullOrEmpty(orderDetails.DeliveryEmail) ? orderDetails.Email : orderDetails.DeliveryEmail
                                    },
                                    Address = new DHLShipAddress
                                    {
                                        StreetLines = deliveryAddress,
                                        City = orderDetails.DeliveryCity,
                                        PostalCode = orderDetails.DeliveryPostalCode,
                                        CountryCode = orderDetails.DeliveryCountry
                                    }
                                }
                            },
                            Packages = new DHLShipPackages
                            {
                                RequestedPackages = new List<DHLShipRequestedPackages>
                                {
                                    new DHLShipRequestedPackages
                                    {
                                        // One package per shipment. This property is renamed to
                                        // @number after serialisation, since JavaScriptSerializer
                                        // writes the C# property name as it stands.
                                        number = 1,
                                        Weight = Weight,
                                        CustomerReferences = orderDetails.OrderIdManual
                                    }
                                }
                            }
                        }
                    }
                };

                jsonReq = new JavaScriptSerializer().Serialize(dhlShipment);
                // Replace works on the whole JSON text and is case-sensitive, so capitalised names
                // such as PhoneNumber and ShipperAccountNumber keep their spelling.
                jsonReq = jsonReq.Replace("number", "@number");

                // This sets the protocol for the whole process, not just this request, so later
                // ServicePointManager-based connections in the application also use only TLS 1.2.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                string address = ConfigurationManager.AppSettings["DHLshipmentURL"].ToString();
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(address);
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/json";
                // The Authorization value is sent exactly as stored in the setting; no scheme is
                // added here.
                httpWebRequest.Headers.Add("Authorization", ConfigurationManager.AppSettings["TGIDHLAuthorization"].ToString());

                // Disposing the writer flushes and closes the request stream before GetResponse is
                // called.
                using (StreamWriter streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(jsonReq);
                }

                // GetResponse throws a WebException for error statuses such as 4xx and 5xx. Those
                // replies end in the catch with results still empty, and their body is not read.
                HttpWebResponse httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (StreamReader streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    results = streamReader.ReadToEnd();
                }

                // The reply is logged whatever its status, before any parsing.
                CommonUtils.Log4NetWriteRequestLog("POST", "GetDHLShipmentResponse : Request orderDetails: " + orderDetails.OrderID + " Weight: " + Weight, "", "results: " + results, "EvraFenAPIRequestProcess");

                // Only 200 OK is parsed; any other status that does not throw leaves the result
                // null.
                if (httpResponse.StatusCode == HttpStatusCode.OK)
                {
                    objDHLShipmentResponse = new JavaScriptSerializer().Deserialize<DHLShipmentResponse>(results);
                    // A reply that parses but lacks ShipmentResponse or its LabelImage is treated
                    // like a refusal and yields null.
                    if (objDHLShipmentResponse == null || objDHLShipmentResponse.ShipmentResponse == null || objDHLShipmentResponse.ShipmentResponse.LabelImage == null)
                    {
                        objDHLShipmentResponse = null;
                    }
                }
            }
            catch (Exception ex)
            {
                // Stores the method name, manual order ID, request JSON, reply text and full
                // exception through DataLayer.UPSException before logging. If this call itself
                // throws, that exception propagates to the caller.
                new DataLayer.UPSException().InsertUPSException("GetDHLShipmentResponse", orderDetails.OrderIdManual, jsonReq, results, ex.ToString());
                CommonUtils.Log4NetWriteException("GetDHLShipmentResponse Exception", ex, "EvraFenAPIRequestProcess");
                objDHLShipmentResponse = null;
            }

            return objDHLShipmentResponse;
        }
    }
}
