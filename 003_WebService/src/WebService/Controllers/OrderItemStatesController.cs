/*
 * Builds a UPS shipment request from an order and a warehouse, posts it as JSON to a configured
 * UPS endpoint and returns the parsed reply, and also offers a helper that checks whether an order
 * item ID is in a list. GetShipmentResponse reads the account, URL and credential settings from
 * application configuration, trims and cleans order fields into a request object, serializes it
 * with JavaScriptSerializer, sends it and deserializes the body. Each stage is logged through
 * CommonUtils, and an exception inside its try block is recorded through UPSException and makes
 * the result null. The call also changes the process-wide TLS setting and can rewrite the order's
 * postal code, so both effects outlast it.
 */
using DataLayer;
using Models;
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Web.Http;
using System.Web.Script.Serialization;
using WebService.Utils;

namespace WebService.Controllers
{
    public partial class OrderItemStatesController : ApiController
    {
        #region UPS Shipment Process

        /// <summary>
        /// Returns one of three things: a parsed UPS reply on HTTP 200, the empty instance created
        /// below when the status is not 200, or null when an exception is caught. Callers need to
        /// handle all three. Weight is passed through unchanged as the kilogram value of the
        /// package.
        /// </summary>
        private UPSShipmentResponse GetShipmentResponse(Models.Order orderDetails, string Weight, Warehouse warehouseAddress)
        {
            // This empty object is what comes back when the request succeeds at the HTTP level but
            // the status is not OK, because the else branch never assigns this variable.
            UPSShipmentResponse objUPSShipmentResponse = new UPSShipmentResponse();

            UPSShipmentRequest objUPSShipmentRequest = new UPSShipmentRequest();

            string jsonReq = string.Empty;
            string results = string.Empty;
            string stateProvincialCode = string.Empty;

            // This read sits outside the try block. A missing UPSAccountNumber setting throws from
            // ToString and reaches the caller instead of being logged and turned into null.
            string upsAccountNumber = ConfigurationManager.AppSettings["UPSAccountNumber"].ToString();

            // Because && binds tighter than ||, this behaves as "US", or "CA" and not null. In
            // practice a province code is looked up only for US and CA deliveries. For any other
            // country the empty code makes ShipTo fall back to the country code.
            if (orderDetails.DeliveryCountry == "US" || orderDetails.DeliveryCountry == "CA"
                && orderDetails.DeliveryCountry != null)
            {
                // Called outside the try, so an exception from this lookup also propagates to the
                // caller uncaught.
                stateProvincialCode = new UPSException().GetStateProvinceCode(orderDetails.DeliveryCity, orderDetails.DeliveryCountry);
            }
            try
            {
                CommonUtils.Log4NetWriteRequestLog("POST", ("RequestRequest" + " Weight: " + Weight), "Sending Email Error", "GetShipmentResponse : Request orderDetails: " + orderDetails, "EvraFenAPIRequestProcess");
                string transactionID = string.Empty;
                // The generated trace ID is sent below as the transId header, which ties this call
                // to a UPS transaction.
                transactionID = ShoppingCartPricesController.GenerateTraceId();

                // For Swiss deliveries, every character except digits and dots is removed, so
                // "CH-8001" becomes "8001". The cleaned value is written back into orderDetails,
                // so the caller's order object is changed too.
                if (orderDetails.DeliveryCountry == "CH")
                {
                    Regex rgx = new Regex("[^0-9.]");
                    string input = rgx.Replace(orderDetails.DeliveryPostalCode, "");
                    orderDetails.DeliveryPostalCode = input;
                }
                // Text fields are cut to fixed maximums: names to 35 characters, address lines and
                // cities to 30, and postal codes to 9. A 40-character name keeps its first 35,
                // while a 35-character one is kept whole. Phone numbers are cut to 15 characters
                // first and then stripped of whitespace, so "12 34 56 78 90 12 34" becomes "12 34
                // 56 78 90 " and then "1234567890". Empty warehouse fields fall back to the fixed
                // literals shown. A null order field throws here, which lands in the catch block.
                objUPSShipmentRequest = new UPSShipmentRequest
                {
                    ShipmentRequest = new ShipmentRequest
                    {
                        Request = new Requests
                        {
                            RequestOption = "validate",
                        },
                        Shipment = new Shipments
                        {
                            ShipperNumber = upsAccountNumber,
                            Description = "Shipping Package",
                            Shipper = new Shippers
                            {
                                Name = orderDetails.CustomerName.Length >= 35 ? orderDetails.CustomerName.Substring(0, 35) : orderDetails.CustomerName,
                                AttentionName = orderDetails.CustomerName.Length >= 35 ? orderDetails.CustomerName.Substring(0, 35) : orderDetails.CustomerName,
                                Phone = new Phone { Number = orderDetails.PhoneNumber.Length >= 15 ? Regex.Replace(orderDetails.PhoneNumber.Substring(0, 15), @"\s+", "") : Regex.Replace(orderDetails.PhoneNumber, @"\s+", "") },
                                ShipperNumber = upsAccountNumber,
                                Address = new Address
                                {
                                    AddressLine = !string.IsNullOrEmpty(warehouseAddress.Address) ? warehouseAddress.Address : "Example Street 1",
                                    City = !string.IsNullOrEmpty(warehouseAddress.City) ? warehouseAddress.City : "Exampletown",
                                    PostalCode = !string.IsNullOrEmpty(warehouseAddress.PostalCode) ? warehouseAddress.PostalCode : "00-000",
                                    CountryCode = !string.IsNullOrEmpty(warehouseAddress.Country) ? warehouseAddress.Country : "PL"
                                }
                            },
                            ShipTo = new ShipmentTo
                            {
                                Name = orderDetails.DeliveryRecipient.Length >= 35 ? orderDetails.DeliveryRecipient.Substring(0, 35) : orderDetails.DeliveryRecipient,
                                AttentionName = orderDetails.DeliveryCompanyName.Length >= 35 ? orderDetails.DeliveryCompanyName.Substring(0, 35) : orderDetails.DeliveryCompanyName,
                                Phone = new Phone { Number = orderDetails.DeliveryPhoneNumber.Length >= 15 ? Regex.Replace(orderDetails.DeliveryPhoneNumber.Substring(0, 15), @"\s+", "") : Regex.Replace(orderDetails.DeliveryPhoneNumber, @"\s+", "") },
                                Address = new Address
                                {
                                    AddressLine = orderDetails.DeliveryAddress.Length >= 30 ? orderDetails.DeliveryAddress.Substring(0, 30) : orderDetails.DeliveryAddress,
                                    City = orderDetails.DeliveryCity.Length >= 30 ? orderDetails.DeliveryCity.Substring(0, 30) : orderDetails.DeliveryCity,
                                    StateProvinceCode = string.IsNullOrEmpty(stateProvincialCode) ? orderDetails.DeliveryCountry : stateProvincialCode,
                                    PostalCode = orderDetails.DeliveryPostalCode.Length >= 9 ? orderDetails.DeliveryPostalCode.Substring(0, 9) : orderDetails.DeliveryPostalCode,
                                    CountryCode = orderDetails.DeliveryCountry
                                }
                            },
                            ShipFrom = new ShipmentFrom
                            {
                                Name = orderDetails.CustomerName.Length >= 35 ? orderDetails.CustomerName.Substring(0, 35) : orderDetails.CustomerName,
                                AttentionName = orderDetails.CustomerName.Length >= 35 ? orderDetails.CustomerName.Substring(0, 35) : orderDetails.CustomerName,
                                Phone = new Phone { Number = orderDetails.PhoneNumber.Length >= 15 ? Regex.Replace(orderDetails.PhoneNumber.Substring(0, 15), @"\s+", "") : Regex.Replace(orderDetails.PhoneNumber, @"\s+", "") },
                                Address = new Address
                                {
                                    AddressLine = !string.IsNullOrEmpty(warehouseAddress.Address) ? warehouseAddress.Address : "Example Street 1",
                                    City = !string.IsNullOrEmpty(warehouseAddress.City) ? warehouseAddress.City : "Exampletown",
                                    StateProvinceCode = !string.IsNullOrEmpty(warehouseAddress.Country) ? warehouseAddress.Country : "PL",
                                    PostalCode = !string.IsNullOrEmpty(warehouseAddress.PostalCode) ? warehouseAddress.PostalCode : "00-000",
                                    CountryCode = !string.IsNullOrEmpty(warehouseAddress.Country) ? warehouseAddress.Country : "PL"
                                },
                            },
                            Service = new Service { Code = "65", Description = "UPS Express Saver" },
                            PaymentInformation = new PaymentInformation()
                            {
                                ShipmentCharge = new ShipmentCharge
                                {
                                    Type = "01",
                                    BillShipper = new BillShipper
                                    {
                                        AccountNumber = upsAccountNumber
                                    }
                                }
                            },
                            ShipmentRatingOptions = new ShipmentRatingOptions { NegotiatedRatesIndicator = string.Empty },
                            Package = new Packages
                            {
                                Packaging = new Packaging { Code = "02" },
                                PackageWeight = new PackageWeight
                                {
                                    UnitOfMeasurement = new UnitOfMeasurements { Code = "KGS" },
                                    Weight = Weight
                                }
                            }
                        },
                        LabelSpecification = new LabelSpecification
                        {
                            LabelImageFormat = new LabelImageFormat
                            {
                                Code = "GIF"
                            }
                        }
                    }
                };

                // The same serializer instance is reused below to parse whichever reply body comes
                // back.
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                jsonReq = serializer.Serialize(objUPSShipmentRequest);

                CommonUtils.Log4NetWriteRequestLog("POST", ("GetShipmentResponse : Request orderDetails: " + orderDetails + "Request Weight: " + Weight),
                  "Sending Email Error", "jsonReq: " + jsonReq, "EvraFenAPIRequestProcess");
                // This assignment changes the TLS protocol for every later connection in the
                // application domain, not only for this request.
                System.Net.ServicePointManager.SecurityProtocol = (System.Net.SecurityProtocolType)System.Security.Authentication.SslProtocols.Tls12;
                string address = ConfigurationManager.AppSettings["UPSshipmentsURL"].ToString();
                string accessLicenseNumber = ConfigurationManager.AppSettings["UPSAccessLicenseNumber"].ToString();
                string password = ConfigurationManager.AppSettings["UPSPassword"].ToString();
                string transactionSrc = ConfigurationManager.AppSettings["UPStransactionSrc"].ToString();
                string username = ConfigurationManager.AppSettings["UPSUsername"].ToString();

                // The UPS credentials from configuration travel as custom headers alongside the
                // JSON body, and both content and accept types are JSON.
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(address);
                httpWebRequest.Method = "POST";
                httpWebRequest.Headers.Add("AccessLicenseNumber", accessLicenseNumber);
                httpWebRequest.Headers.Add("Password", password);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Headers.Add("transId", transactionID);
                httpWebRequest.Headers.Add("transactionSrc", transactionSrc);
                httpWebRequest.Headers.Add("Username", username);
                httpWebRequest.Accept = "application/json";
                // Disposing the writer closes the request stream. That has to happen before
                // GetResponse so the body is fully sent.
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(jsonReq);
                }

                HttpWebResponse httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    // The raw body is kept in results so that the catch block can store it if
                    // parsing fails.
                    results = streamReader.ReadToEnd();
                    CommonUtils.Log4NetWriteRequestLog("POST", ("GetShipmentResponse : Request orderDetails: " + orderDetails + "Request Weight: " + Weight),
                    "Sending Email Error", "results: " + results, "EvraFenAPIRequestProcess");

                    // Only a 200 status is deserialized into UPSShipmentResponse. Any other status
                    // is parsed as the response type and only logged, and nothing from it is
                    // returned.
                    if (httpResponse.StatusCode == HttpStatusCode.OK)
                    {
                        objUPSShipmentResponse = serializer.Deserialize<UPSShipmentResponse>(results);
                        CommonUtils.Log4NetWriteRequestLog("POST", ("GetShipmentResponse : response objUPSShipmentResponse: " + objUPSShipmentResponse + "Request Weight: " + Weight), "Sending Email Error", "Request orderDetails: " + orderDetails, "EvraFenAPIRequestProcess");
                    }
                    else
                    {
                        response objresponse = new response();
                        objresponse = serializer.Deserialize<response>(results);
                        CommonUtils.Log4NetWriteRequestLog("POST", ("GetShipmentResponse : response obresponse: " + objresponse + "Request Weight: " + Weight), "Sending Email Error", "Request orderDetails: " + orderDetails, "EvraFenAPIRequestProcess");
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is recorded with the order's manual ID, the JSON request and the raw
                // reply. Either of these strings is still empty if the exception came before it
                // was set.
                new UPSException().InsertUPSException("ShipmentRequest", orderDetails.OrderIdManual, jsonReq, results, ex.ToString());
                CommonUtils.Log4NetWriteException("GetShipmentResponse Exception", ex, "EvraFenAPIRequestProcess");
                CommonUtils.Log4NetWriteRequestLog("POST", ("GetShipmentResponse : Request orderDetails: " + orderDetails + "Request Weight: " + Weight), "Sending Email Error", "Exception: " + ex, "EvraFenAPIRequestProcess");
                // Null signals that the shipment call failed, whether the cause was bad order
                // data, a network or HTTP error, or an unparseable body.
                objUPSShipmentResponse = null;
            }
            return objUPSShipmentResponse;
        }

        #endregion UPS Shipment Process

        /// <summary>
        /// Checks whether orderItemID matches the OrderItemID of any element in a dynamically typed
        /// list. Each element must expose an OrderItemID property convertible to int, or the
        /// runtime binder throws.
        /// </summary>
        private bool checkItemExist(dynamic orderItemsList, int orderItemID)
        {
            bool itemFlag = false;
            // The loop does not stop at the first match, so every item is visited. Duplicates
            // still give true, and an empty list gives false.
            foreach (var item in orderItemsList)
            {
                if (orderItemID == (int)item.OrderItemID)
                {
                    itemFlag = true;
                }
            }
            return itemFlag;
        }

    }
}
