/*
 * Prices shopping-cart items and fetches carrier shipping quotes for them.
 * CheckItemProductAndProductionLine must run first on an item. It marks the item valid or invalid,
 * copies the matching product's data onto it, keeps or drops the chosen production line and stamps
 * each checked logo's isFixedLogo. ProcessShoppingCartItem then reads all of these to pick
 * quantity tiers and total the product, logo, additional and governmental costs.
 * GetDHLRateResponse and GetUPSRateResponse turn an item's cartons and loose units into one
 * package per array slot, post the JSON to the carrier endpoint named in app settings, and reduce
 * the reply to one cost and currency. ProcessCostConversion and ProcessDHLTransporationCost
 * convert such costs with the day's exchange-rate sets, while the thc and thcp fields are handed
 * on to the transportation cost step.
 */
using DataLayer;
using Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Web.Http;
using System.Web.Http.Cors;
using System.IO;
using System.Net;
using System.Web.Script.Serialization;
using WebService.Utils;
using System.Text.RegularExpressions;

namespace WebService.Controllers
{
    public partial class ShoppingCartPricesController : ApiController
    {
        /// <summary>
        /// Both start as null and are passed as they stand to
        /// TransportationCosts.ProcessOrderItemPackingInfoAndHandlingCost, once for every item that
        /// ProcessShoppingCartItem prices with a delivery country set.
        /// </summary>
        private TransportationHandlingCosts thc = null;
        private TransportationHandlingCostPrice thcp = null;
        private TransportationHubCountries tHubCountries = null;
        private Warehouse warehouse = null;
        /// <summary>
        /// These four IDs are parsed from app settings each time the controller is constructed. A
        /// missing key makes ToString throw a NullReferenceException, and a non-integer value makes
        /// Convert.ToInt32 throw a FormatException, so in either case no controller instance can be
        /// created.
        /// </summary>
        private int UPSCustomerID = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["UPSCustomerID"].ToString());
        private int LORDATIXCustomerID = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["LORDATIXCustomerID"].ToString());
        private int GNCustomerID = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["GNCustomerID"].ToString());
        private int BOCustomerID = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["BOCustomerID"].ToString());

        #region ProcessDHLShoppingCart Methods

        /// <summary>
        /// Builds a DHL rate request for one item, posts it, and returns the cost, type, currency
        /// and delivery details of the cheapest service that passes the type filters. The result
        /// keeps its default fields when a carton is over the weight limit, when the reply status
        /// is not OK, or when any step throws. Weight is the item's total weight; the carton
        /// weights are subtracted from it to size the loose-unit package.
        /// </summary>
        public DHLRateResponsewithtransactionamount GetDHLRateResponse(ShoppingCartPrice cartPrice, double Weight,int Quantity, string originAddress, string originCity, string originPostalCode, string originCountry, ShoppingCartItemPrice item)
        {
            var objRateResponse = new Models.DHLRateResponse();
            var objDhlTransportation = new DHLRateResponsewithtransactionamount();
            double UPStransporationCost = 0.0;
            string UPSTransPortationType = String.Empty;
            string NextBusinessDayInd = String.Empty;
            var transactionId = GenerateTraceId();
            // Serialized before the Swiss postal code is rewritten below, so the exception record
            // written in the catch block stores the cart exactly as it was received.
            var jsonInput = new JavaScriptSerializer().Serialize(cartPrice);
            String sEmailBody = string.Empty;
            String jsonReq = string.Empty;
            String results = string.Empty;
            string DHLProduct = "";
            DateTime NextDeliveryTime = new DateTime();

            //To Specify the Shipping Account for the Shipment
            string cartPricingDHLAccountNumber = System.Configuration.ConfigurationManager.AppSettings["DHLAccountNumber"].ToString();
            string cartPricingLORDATIXAccountNumber;
            // Origin "IT" selects the export account setting, and every other origin, null
            // included, selects the import one. These reads sit outside the try block, so a
            // missing key throws straight to the caller. The chosen text is later parsed with
            // Convert.ToInt32 into the request's Account and must hold an integer.
            if (originCountry == "IT")
                cartPricingLORDATIXAccountNumber = System.Configuration.ConfigurationManager.AppSettings["TGIDHLExportAccountNumber"].ToString();
            else
                cartPricingLORDATIXAccountNumber = System.Configuration.ConfigurationManager.AppSettings["TGIDHLImportAccountNumber"].ToString();

            CommonUtils.Log4NetWriteRequestLog("POST", "GetDHLRateResponse : Request cartPrice: " + jsonInput +
                               "Request Weight: " + Weight, "Sending Email Error", "Request", "EvraFenAPIRequestProcess");
            // A second entry logs the cart object itself as the payload instead of its JSON text.
            CommonUtils.Log4NetWriteRequestLog("POST", "GetDHLRateResponse : Request cartPrice: " + jsonInput +
                               "Request Weight: " + Weight, "Sending Email Error", cartPrice, "EvraFenAPIRequestProcess");

            // Sets the DHL content type. A non-empty result from CheckDHLEuropeanUnionCountry
            // gives "DOCUMENTS", an empty one gives "NON_DOCUMENTS", and a null delivery country
            // leaves it as an empty string. The value goes into the request's Content field and,
            // when it is "NON_DOCUMENTS", switches the service filter used to pick the price.
            if (cartPrice.DeliveryCountry != null) {
                string DocumentCountry = new TransportationCosts().CheckDHLEuropeanUnionCountry(cartPrice.DeliveryCountry);
                if (!string.IsNullOrEmpty(DocumentCountry)) {
                    DHLProduct = "DOCUMENTS";
                }
                else {
                    DHLProduct = "NON_DOCUMENTS";
                }
            }

            try
            {
                // For Switzerland every character other than digits and dots is removed, e.g.
                // "CH-8001" becomes "8001". The cleaned code is written back into the caller's
                // cart, so the recipient below, the stored input and any later use of cartPrice
                // all see it.
                if (cartPrice.DeliveryCountry == "CH") {
                    Regex pattern = new Regex("[^0-9.]");
                    string postalCode = pattern.Replace(cartPrice.PostalCode, "");
                    cartPrice.PostalCode = postalCode;
                }
                string ProductionLine_MultipleWeight_String = Convert.ToString(Quantity);

                #region DHL REQUEST PARAMETERS

                // The ship time is always the next calendar day at 10:00 with a fixed "GMT+02:00"
                // suffix, whatever the server's time zone. Shipper and recipient cities are cut to
                // 35 characters and postal codes to 12, so a 40-character city is sent as its
                // first 35. A null city or postal code throws here and ends in the catch block.
                var dhlRate = new DHLRateRequest
                {
                    RateRequest = new RateRequestDHL
                    {
                        ClientDetails = "",
                        RequestedShipment = new RequestedShipmentDHL
                        {
                            DropOffType = "REQUEST_COURIER",
                            ShipTimestamp = DateTime.Now.AddDays(1).ToString("yyyy-MM-ddT10:00:00") + "GMT+02:00",
                            NextBusinessDay = "Y",
                            UnitOfMeasurement = "SI",
                            Content = DHLProduct,
                            Account = Convert.ToInt32(cartPricingLORDATIXAccountNumber),
                            Ship = new DHLRateShip
                            {
                                Shipper = new DHLRateShipper
                                {
                                    City = originCity.Length >= 35 ? originCity.Substring(0, 35) : originCity,
                                    PostalCode = originPostalCode.Length >= 12 ? originPostalCode.Substring(0, 12) : originPostalCode,
                                    CountryCode = originCountry
                                },
                                Recipient = new DHLRateRecipient
                                {
                                    City = cartPrice.City.Length >= 35 ? cartPrice.City.Substring(0, 35) : cartPrice.City,
                                    PostalCode = cartPrice.PostalCode.Length >= 12 ? cartPrice.PostalCode.Substring(0, 12) : cartPrice.PostalCode,
                                    CountryCode = cartPrice.DeliveryCountry
                                }
                            },
                            Packages = new DHLRatePackages()
                        }
                    }
                };

                // dhlrequest refers to the same object as dhlRate, so every package written below
                // lands in the request that is serialized and posted.
                var dhlrequest = dhlRate;

                // One slot per carton plus one extra slot when loose units exist. For example, 3
                // cartons and 5 loose units give 4 slots: the cartons go into indexes 0 to 2 and
                // the unit package into index 3. A null NumberOfCartons makes .Value throw into
                // the catch block.
                dhlrequest.RateRequest.RequestedShipment.Packages.RequestedPackages = new DHLRateRequestedPackages[item.NumberOfCartons.Value + (((item.NumberOfUnits ?? 0) > 0) ? 1 : 0)];

                #endregion

                // Upper weight for a single carton. The check below uses a strict greater-than, so
                // a carton of exactly this weight is accepted; the rejection note calls the unit
                // KG.
                double maxPackageWeight = 1010;

                if (item.NumberOfCartons.Value > 0)
                {
                    // totalCartonsWeightOnProduct is the weight given to each carton slot and is
                    // the same for every carton. totalPackagesWeight adds up the raw CartonWeight
                    // once per carton, never the adjusted slot weight, so that the rest of Weight
                    // can be sent as the loose-unit package.
                    double? totalPackagesWeight = 0, totalCartonsWeightOnProduct = 0;
                    for (int i = 0; i < item.NumberOfCartons.Value; i++)
                    {
                        //First verify if the product is defined with values of cartons
                        if (item.CartonWeightOnProduct != null)
                            totalCartonsWeightOnProduct = item.CartonWeightOnProduct;
                        //If not we apply an "estimated" formula
                        else
                        {
                            // Without a product carton weight, the item's CartonWeight is raised
                            // by 20%, e.g. 25 becomes 30. The note below is appended on every loop
                            // pass, so three cartons add it three times, separated by spaces.
                            totalCartonsWeightOnProduct = item.CartonWeight * 1.2;
                            item.TransportationNote += (!string.IsNullOrEmpty(item.TransportationNote) ? " " : "")
                                + "No carton weight, system used unit weight * UnitsPerCarton to calculate carton weight (multiplied by 1.2).";
                        }

                        // An over-limit carton stops the whole quote. The note records the weight
                        // and the limit, and the result is returned with no cost and without any
                        // request being sent. A null weight compares as false here and passes this
                        // check.
                        if (totalCartonsWeightOnProduct > maxPackageWeight)
                        {
                            item.TransportationNote += (!string.IsNullOrEmpty(item.TransportationNote) ? " " : "")
                                + "We have package weight " + totalCartonsWeightOnProduct.ToString() + "KG. But DHL will allow maximum package weight(" + maxPackageWeight.ToString() + " KG).";
                            return objDhlTransportation;
                        }

                        #region DHL REQUEST FOR CARTON WEIGHT

                        // Package numbers are 1-based, so slot 0 is package 1. A null carton
                        // weight throws on .Value here and ends in the catch block.
                        dhlrequest.RateRequest.RequestedShipment.Packages.RequestedPackages[i] = new DHLRateRequestedPackages
                        {
                            number = i + 1,
                            Weight = new DHLRateWeight
                            {
                                Value = totalCartonsWeightOnProduct.Value
                            }
                        };

                        // Dimensions are added only when depth, width and height are all set. The
                        // int casts drop any fraction, so 40.7 is sent as 40, and depth is mapped
                        // to Length.
                        if (item.product.CartonDepth != null && item.product.CartonWidth != null && item.product.CartonHeight != null)
                        {
                            dhlrequest.RateRequest.RequestedShipment.Packages.RequestedPackages[i].Dimensions = new DHLRateDimensions
                            {
                                Length = (int)item.product.CartonDepth.Value,
                                Width = (int)item.product.CartonWidth.Value,
                                Height = (int)item.product.CartonHeight.Value
                            };
                        }

                            // The raw CartonWeight is summed even when CartonWeightOnProduct or
                            // the 20% estimate gave the slot weight, so the loose-unit remainder
                            // is always based on CartonWeight.
                            totalPackagesWeight += item.CartonWeight;

                        #endregion

                    }
                    // The loose-unit package goes into the slot right after the cartons and
                    // carries the weight left over. For example, Weight 100 with three cartons of
                    // CartonWeight 30 leaves 10 for the unit package.
                    if ((item.NumberOfUnits ?? 0) > 0)
                    {
                        getDHLPackageForUnits(dhlrequest.RateRequest.RequestedShipment.Packages, Convert.ToDouble(Weight) - totalPackagesWeight.Value, item.NumberOfCartons.Value);
                    }
                }
                else
                {
                    //Orders without a definition of packages (that is without cartons) will use this section to calculate as if we have single units to calculate and disregard quantities of matching units within cartons
                    getDHLPackageForUnits(dhlrequest.RateRequest.RequestedShipment.Packages, Weight, 0);
                }

                // sEmailBody holds the serialized request that is posted and later stored. The
                // Replace turns the package key "number" into "@number". It rewrites every
                // occurrence of that text in the JSON, in keys and values alike.
                sEmailBody = new JavaScriptSerializer().Serialize(dhlrequest);
                sEmailBody = sEmailBody.Replace("number", "@number");

                // In .NET Framework this setting is process-wide: it applies to every later
                // connection made through ServicePointManager, not only to this request.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                string cartPricingDHLURL = System.Configuration.ConfigurationManager.AppSettings["DHLratingURL"].ToString();
                string cartPricingLORDATIXAuthorization = System.Configuration.ConfigurationManager.AppSettings["TGIDHLAuthorization"].ToString();
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(cartPricingDHLURL);

                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/json";
                // The Authorization header is sent with the value from app settings exactly as
                // stored.
                httpWebRequest.Headers.Add("Authorization", cartPricingLORDATIXAuthorization);

                using (StreamWriter streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(sEmailBody);
                }

                // HttpWebRequest.GetResponse throws a WebException for error statuses such as 4xx
                // and 5xx. Those replies therefore reach the catch block, and the non-OK branch
                // below sees only other non-error statuses.
                HttpWebResponse httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();

                using (StreamReader streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    results = streamReader.ReadToEnd().ToString();


                    CommonUtils.Log4NetWriteRequestLog("POST", "GetDHLRateResponse : Request cartPrice: " + cartPrice +
                                  "Request Weight: " + Weight, "Sending Email Error", "results" + results, "EvraFenAPIRequestProcess");

                    if (httpResponse.StatusCode == HttpStatusCode.OK)
                    {
                        // The reply marks each service's kind with "@type". Renaming it to "type"
                        // lets JavaScriptSerializer fill the type property that the filters below
                        // compare.
                        results = results.Replace("@type", "type");


                        // Serialized after the Swiss postal code cleanup, so for CH deliveries the
                        // stored input differs from jsonInput.
                        string myInput = new JavaScriptSerializer().Serialize(cartPrice);

                        objRateResponse = new JavaScriptSerializer().Deserialize<Models.DHLRateResponse>(results);

							CommonUtils.Log4NetWriteRequestLog("POST", "GetDHLRateResponse : Request objRateResponse: "+objRateResponse+ "Request Weight: " + Weight, "Sending Email Error", "cartPrice:"+ cartPrice, "EvraFenAPIRequestProcess");

                        string CurrencyCode = string.Empty;
                        string DHLTransPortationType = "";

                        if (!string.IsNullOrWhiteSpace(objRateResponse.RateResponse.Provider.ToString())) {

                            // For every service, the loop recomputes the provider's lowest
                            // TotalNet amount and records the service whose amount equals it. The
                            // minimum excludes types in AvoidTypeList or, for "NON_DOCUMENTS",
                            // uses only types in NonDocumentList. Example: A 50, B 40 (avoided)
                            // and C 45 give 45 and record C. If no service passes the filter, Min
                            // throws and the call ends in the catch block. With several providers,
                            // the last provider's minimum and its last matching service are kept.
                            foreach (var p in objRateResponse.RateResponse.Provider) {

                                foreach (var n in p.Service) {
                                    List<string> AvoidTypeList = new List<string>();
                                    List<string> NonDocumentList = new List<string>();

                                    // The lists are split on commas without trimming, so each
                                    // entry must match a service type exactly, with no spaces
                                    // around it.
                                    List<string> avoidTypes = System.Configuration.ConfigurationManager.AppSettings["AvoidTypeList"].Split(',').ToList();
                                    List<string> NDlist = System.Configuration.ConfigurationManager.AppSettings["NonDocumentList"].Split(',').ToList();

                                    AvoidTypeList = avoidTypes;
                                    NonDocumentList = NDlist;

                                    UPStransporationCost = p.Service.Where(se =>
                                                !AvoidTypeList.Contains(se.type))
                                            .Min(net => net.TotalNet.Amount);

                                    // Only for "NON_DOCUMENTS" does this second minimum replace
                                    // the first. "DOCUMENTS" and an empty content type keep the
                                    // AvoidTypeList result.
                                    if (DHLProduct == "NON_DOCUMENTS") {

                                        UPStransporationCost = p.Service.Where(se =>
                                                   NDlist.Contains(se.type))
                                               .Min(net => net.TotalNet.Amount);

                                    }
			

				    // The minimum is one of these same amounts, so exact comparison finds it. On a
				    // tie, the later service overwrites the earlier one's type, delivery data and
				    // currency.
				    if (UPStransporationCost == n.TotalNet.Amount) {
                                        DHLTransPortationType = n.type;
                                        NextBusinessDayInd = n.NextBusinessDayInd;
                                        NextDeliveryTime = n.DeliveryTime;
                                        CurrencyCode = n.TotalNet.Currency;

                                    }

                                }
                            }
                        }


                        // When no service matched, these keep their starting values: empty type
                        // and currency, and NextDeliveryTime as the text of a default DateTime.
                        objDhlTransportation.CurrencyCode = CurrencyCode;
                        objDhlTransportation.DHLtransporationCost = UPStransporationCost;
                        objDhlTransportation.DHLtransporationType = DHLTransPortationType;
                        objDhlTransportation.NextDeliveryTime = Convert.ToString(NextDeliveryTime);
                        objDhlTransportation.NextBusinessDayInd = NextBusinessDayInd;

                        #region Inset DHLCase
                        // Stores the cleaned cart input, the posted request, the raw reply, the
                        // chosen cost and type, the weight and the origin address. The last three
                        // arguments are always empty strings.
                        new DataLayer.DHLRateResponse().InsertDHLRateResponse(myInput, sEmailBody, results, UPStransporationCost, DHLTransPortationType, Weight.ToString(), originAddress, originCity, originPostalCode, originCountry,"","","");
		   #endregion
                        CommonUtils.Log4NetWriteRequestLog("POST", "GetDHLRateResponse : Request cartPrice: " + cartPrice+ "Request Weight: " + Weight, "Sending Email Error", "UPStransporationCost:" + UPStransporationCost, "EvraFenAPIRequestProcess");

                    }
                    else
                    {

                        // The error body is deserialized only for logging. The result object is
                        // returned with its default fields.
                        var obresponse = new Models.response();
                        obresponse = new JavaScriptSerializer().Deserialize<response>(results);

                        CommonUtils.Log4NetWriteRequestLog("POST", "GetDHLRateResponse : Request cartPrice: " + cartPrice
                            + "Request Weight: " + Weight, "Sending Email Error", 
                            "obresponse :" + obresponse, "EvraFenAPIRequestProcess");

                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a null address part, a missing reply element or an empty
                // service filter, is stored with the original cart, the request and whatever reply
                // text was read. The method then returns the result object as it stood.
                new DataLayer.UPSException().InsertUPSException("DHLRate", jsonInput, sEmailBody, results, ex.ToString());
				CommonUtils.Log4NetWriteException("GetDHLRateResponse Exception", ex, "EvraFenAPIRequestProcess");
				CommonUtils.Log4NetWriteRequestLog("POST", "GetDHLRateResponse : ", "Sending Email Error", ex.Message, "EvraFenAPIRequestProcess");  
            }
            return objDhlTransportation;



        }


        #endregion


        /// <summary>
        /// The methods below contains the cart prices calculations
        /// This includes transportation cost API calls for single and multi order single and multi items
        /// </summary>
        #region ProcessUPSShoppingCart Methods

        private UPSRateResponsewithCurencycode GetUPSRateResponse(ShoppingCartPrice cartPrice, string Weight, Models.Warehouse warehouseAddress, ShoppingCartItemPrice item)
        {
            // Builds a UPS rate request shipped from the item's warehouse to the cart address and
            // posts it with credentials from app settings. It returns the negotiated total when
            // the reply carries one, and otherwise an amount taken from the itemized charges. The
            // result's fields stay unset when a carton is too heavy, the status is not OK, or a
            // step throws. Weight arrives as text and is parsed only when an item has both cartons
            // and loose units.
            bool? isISP = item.isInternalStockProduct;
            var objRateResponse = new UPSRateResponse();
            var objRateResponseNonISP = new UPSRateResponseNonISP();
            var objUPSTransportation = new UPSRateResponsewithCurencycode();
            double UPStransporationCost = 0.0;
            // Sent as the transId header of this request; a new value is generated for each call.
            var transactionId = GenerateTraceId();
            var jsonInput = new JavaScriptSerializer().Serialize(cartPrice);
            String jsonReq = string.Empty;
            String results = string.Empty;
            string stateprovinceCode = string.Empty;

            // The state or province is looked up from the city only for US, or for CA when a city
            // is given. For any other country, or when the lookup comes back empty, the ShipTo
            // state field falls back to the country code, e.g. "DE".
            if (cartPrice.DeliveryCountry == "US" || (cartPrice.DeliveryCountry == "CA" && cartPrice.City != null))
            {
                stateprovinceCode = new DataLayer.UPSException().GetStateProvinceCode(cartPrice.City, cartPrice.DeliveryCountry);
            }

            CommonUtils.Log4NetWriteRequestLog("POST", "GetRateResponse : Request cartPrice: " + jsonInput +
                               "Request Weight: " + Weight, "GetUPSRateResponse", cartPrice, "EvraFenAPIRequestProcess");

            try
            {

                var upsRate = new UPSRateRequest();
                // The same Swiss cleanup as in the DHL path, also written back into the caller's
                // cart.
                if (cartPrice.DeliveryCountry == "CH")
                {
                    Regex pattern = new Regex("[^0-9.]");
                    string postalCode = pattern.Replace(cartPrice.PostalCode, "");
                    cartPrice.PostalCode = postalCode;
                }
                var request = upsRate;

                #region LORDATIX UPS REQUEST PARAMETERS & SHIPFROM ADDRESS

                // The shipper and its account number come from app settings. ShipFrom is the
                // item's warehouse, and its country also fills the state field. Address lines are
                // cut to 35 characters, cities to 30, the destination postal code to 30 and the
                // warehouse postal code to 9. A null address part throws and ends in the catch
                // block.
                request.RateRequest = new RateRequest
                {
                    Shipment = new Shipment
                    {
                        Shipper = new Shipper
                        {
                            ShipperNumber = System.Configuration.ConfigurationManager.AppSettings["TGIUPSAccountNumber"].ToString(),
                            Address = new Address
                            {
                                AddressLine = System.Configuration.ConfigurationManager.AppSettings["LORDATIXAddressLine"].ToString(),
                                City = System.Configuration.ConfigurationManager.AppSettings["LORDATIXCity"].ToString(),
                                StateProvinceCode = "",
                                PostalCode = System.Configuration.ConfigurationManager.AppSettings["LORDATIXPostalCode"].ToString(),
                                CountryCode = System.Configuration.ConfigurationManager.AppSettings["LORDATIXCountryCode"].ToString()
                            }
                        },
                        ShipTo = new ShipTo
                        {
                            Address = new Address
                            {
                                AddressLine = cartPrice.AddressLine1.Length >= 35 ? cartPrice.AddressLine1.Substring(0, 35) : cartPrice.AddressLine1,
                                City = cartPrice.City.Length >= 30 ? cartPrice.City.Substring(0, 30) : cartPrice.City,
                                StateProvinceCode = string.IsNullOrEmpty(stateprovinceCode) ? cartPrice.DeliveryCountry : stateprovinceCode,
                                PostalCode = cartPrice.PostalCode.Length >= 30 ? cartPrice.PostalCode.Substring(0, 30) : cartPrice.PostalCode,
                                CountryCode = cartPrice.DeliveryCountry
                            }
                        },
                        ShipFrom = new ShipFrom
                        {
                            Address = new Address
                            {
                                AddressLine = warehouseAddress.Address.Length >= 35 ? warehouseAddress.Address.Substring(0, 35) : warehouseAddress.Address,
                                City = warehouseAddress.City.Length >= 30 ? warehouseAddress.City.Substring(0, 30) : warehouseAddress.City,
                                StateProvinceCode = warehouseAddress.Country,
                                PostalCode = warehouseAddress.PostalCode.Length >= 9 ? warehouseAddress.PostalCode.Substring(0, 9) : warehouseAddress.PostalCode,
                                CountryCode = warehouseAddress.Country
                            }
                        },
                        Service = new Service
                        {
                            Code = System.Configuration.ConfigurationManager.AppSettings["TGIUPSCode"].ToString()
                        }
                    }
                };

                // Slots are sized as in the DHL request: one per carton, plus one when loose units
                // exist.
                request.RateRequest.Shipment.Package = new Package[item.NumberOfCartons.Value + (((item.NumberOfUnits ?? 0) > 0) ? 1 : 0)];

                #endregion

                // UPS per-carton limit for the check below. A strict greater-than is used, so a
                // carton of exactly this weight is accepted.
                double maxPackageWeight = 70;

                if (item.NumberOfCartons.Value > 0)
                {
                    double? totalPackagesWeight = 0, totalCartonsWeightOnProduct = 0;
                    for (int i = 0; i < item.NumberOfCartons.Value; i++)
                    {
                        //First verify if the product is defined with values of cartons
                        if (item.CartonWeightOnProduct != null)
                            totalCartonsWeightOnProduct = item.CartonWeightOnProduct;
                        //If not we apply an "estimated" formula
                        else
                        {
                            totalCartonsWeightOnProduct = item.CartonWeight * 1.2;
                            // As in the DHL path, without a product carton weight the 20% estimate
                            // is used, and the note is appended once per carton.
                            item.TransportationNote += (!string.IsNullOrEmpty(item.TransportationNote) ? " " : "")
                                + "No carton weight, system used unit weight * UnitsPerCarton to calculate carton weight (multiplied by 1.2).";
                        }

                        if (totalCartonsWeightOnProduct > maxPackageWeight)
                        {
                            item.TransportationNote += (!string.IsNullOrEmpty(item.TransportationNote) ? " " : "")
                                + "We have package weight " + totalCartonsWeightOnProduct.ToString() + "KG. But UPS will allow maximum package weight(" + maxPackageWeight.ToString() + " KG).";
                            return objUPSTransportation;
                        }

                        // Cartons and the loose-unit package use the same fixed packaging code.
                        var package = new Package
                        {
                            PackagingType = new PackagingType { Code = "02", Description = "Package" },
                        };


                        // Dimensions are sent in CM only when all three carton measures are set.
                        // Unlike the DHL request, they are passed as text without truncation.
                        if (item.product.CartonDepth != null && item.product.CartonWidth != null && item.product.CartonHeight != null)
                        {
                            package.Dimensions = new Dimensions
                            {
                                UnitOfMeasurement = new UnitOfMeasurements { Code = "CM" },
                                Length = item.product.CartonDepth.ToString(),
                                Width = item.product.CartonWidth.ToString(),
                                Height = item.product.CartonHeight.ToString()
                            };

                        }

                        package.PackageWeight = new PackageWeight { UnitOfMeasurement = new UnitOfMeasurements { Code = "KGS" }, Weight = totalCartonsWeightOnProduct.ToString() };

                        // The raw CartonWeight is summed, as in the DHL path, to derive the
                        // loose-unit remainder.
                        totalPackagesWeight += item.CartonWeight;

                        #region UPS REQUEST FOR CARTON WEIGHT

                        request.RateRequest.Shipment.Package[i] = package;

                        #endregion

                    }
				// Loose units take the slot after the cartons, with Weight minus the summed carton
				// weights. For example, "100" minus two cartons of 40 gives "20", and Weight must
				// parse as a double here. Without cartons, the whole Weight string goes into slot
				// 0 unchanged.
				if ((item.NumberOfUnits ?? 0) > 0)
					{
						getPackageForUnits(request.RateRequest.Shipment, (Convert.ToDouble(Weight) - totalPackagesWeight.Value).ToString(),
							item.NumberOfCartons.Value);
					}
				}
				else
				{
					getPackageForUnits(request.RateRequest.Shipment, Weight, 0);
				}

				// Asks for negotiated rates. When the reply carries them, they take priority over
				// the itemized charges read below.
				request.RateRequest.Shipment.ShipmentRatingOptions = new ShipmentRatingOptions { NegotiatedRatesIndicator = "TRUE" };

                jsonReq = new JavaScriptSerializer().Serialize(request);



                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                string cartPricingUPSURL = "",
                       cartPricingLORDATIXAccessLicenseNumber = "",
                       cartPricingLORDATIXPassword = "",
                       cartPricingLORDATIXAccountUserName = "";

                cartPricingUPSURL = System.Configuration.ConfigurationManager.AppSettings["TGIUPSratingURL"].ToString();
                cartPricingLORDATIXAccessLicenseNumber = System.Configuration.ConfigurationManager.AppSettings["LORDATIXAccessLicenseNumber"].ToString();
                cartPricingLORDATIXPassword = System.Configuration.ConfigurationManager.AppSettings["LORDATIXPassword"].ToString();

                var upsGenericTransactionID = System.Configuration.ConfigurationManager.AppSettings["UPStransactionSrc"].ToString();

                cartPricingLORDATIXAccountUserName = System.Configuration.ConfigurationManager.AppSettings["LORDATIXUsername"].ToString();

                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(cartPricingUPSURL);

                httpWebRequest.Method = "POST";
                // Credentials, the per-call transaction id and the source id travel as headers;
                // the request JSON is the body.
                httpWebRequest.Headers.Add("AccessLicenseNumber",    cartPricingLORDATIXAccessLicenseNumber);
                httpWebRequest.Headers.Add("Password",        cartPricingLORDATIXPassword);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Headers.Add("transId",         transactionId);
                httpWebRequest.Headers.Add("transactionSrc", upsGenericTransactionID);
                httpWebRequest.Headers.Add("Username",       cartPricingLORDATIXAccountUserName);

                using (StreamWriter streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(jsonReq);
                }

                CommonUtils.Log4NetWriteRequestLog("POST", "GetRateResponse : Request cartPrice: " + cartPrice +
                                  "Request Weight: " + Weight, "before UPS API call", "jsonReq " + jsonReq, "EvraFenAPIRequestProcess");

                // As in the DHL call, error statuses make GetResponse throw a WebException, which
                // sends the call to the catch block.
                HttpWebResponse httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();

                using (StreamReader streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    results = streamReader.ReadToEnd();

                    CommonUtils.Log4NetWriteRequestLog("POST", "GetRateResponse : Request cartPrice: " + cartPrice +
                                  "Request Weight: " + Weight, "UPS API call success", "results" + results, "EvraFenAPIRequestProcess");

                    if (httpResponse.StatusCode == HttpStatusCode.OK)
                    {
                    objRateResponse = new JavaScriptSerializer().Deserialize<UPSRateResponse>(results);

                    CommonUtils.Log4NetWriteRequestLog("POST", "GetRateResponse : Request objRateResponse: " + objRateResponse +
                                  "Request Weight: " + Weight, "Deserialize response", "cartPrice:"+ cartPrice, "EvraFenAPIRequestProcess");
                        // Nothing is priced unless ItemizedCharges is present, even if negotiated
                        // charges exist. In that case the result keeps its default cost and
                        // currency.
                        if (objRateResponse.RateResponse.RatedShipment.ItemizedCharges != null)
                        {
                            var data = new Dictionary<string, object>();

                            // Each probe of ItemizedCharges sits inside an empty catch. A probe
                            // that throws leaves data as it was, and processing continues.
                            try
                            {
                                // A charge set with exactly three entries is taken as the data
                                // itself.
                                if (objRateResponse.RateResponse.RatedShipment.ItemizedCharges.Count == 3)
                                {
                                    data = objRateResponse.RateResponse.RatedShipment.ItemizedCharges;
                                }

                            }
                            catch { }

                            try
                            {
                                if (objRateResponse.RateResponse.RatedShipment.NegotiatedRateCharges != null)
                                {

                                     // A negotiated total returns at once with its amount and
                                     // currency, skipping the itemized fallback and the final log
                                     // entry.
                                     UPStransporationCost = Convert.ToDouble(
                                                        objRateResponse.RateResponse.RatedShipment.NegotiatedRateCharges.TotalCharge.MonetaryValue);

                                    objUPSTransportation.UPSTransportationCost = UPStransporationCost;
                                    objUPSTransportation.UPSCurrency = objRateResponse.RateResponse.RatedShipment.NegotiatedRateCharges.TotalCharge.CurrencyCode.ToString();
                                    return objUPSTransportation;
                                }

                                // Otherwise, more than two entries select the second one, exactly
                                // two select the first, and one or none leave data unchanged.
                                if (objRateResponse.RateResponse.RatedShipment.ItemizedCharges.Length > 2)
                                {

                                    data = objRateResponse.RateResponse.RatedShipment.ItemizedCharges[1];

                                }
                                else {

                                    if (objRateResponse.RateResponse.RatedShipment.ItemizedCharges.Length > 1)
                                    {
                                        data = objRateResponse.RateResponse.RatedShipment.ItemizedCharges[0];
                                    }

                                }

                            }
                            catch { }

                            if (data != null && data.Count > 0)
                            {
                                List<object> myList = new List<object>();

                                 // Values are read by position: the third as the amount and the
                                 // second as the currency code. With fewer than three values,
                                 // myList[2] throws outside the inner try blocks, so the outer
                                 // catch runs with the result still unset.
                                 myList = data.Select(a => a.Value).ToList();

                                UPStransporationCost = Convert.ToDouble(myList[2]);
                                objUPSTransportation.UPSTransportationCost = UPStransporationCost;
                                objUPSTransportation.UPSCurrency = myList[1].ToString();

                            }

                        }

                        CommonUtils.Log4NetWriteRequestLog("POST", "GetRateResponse : Request cartPrice: " + cartPrice +
                              "Request Weight: " + Weight, "GetUPSRateResponse", "UPStransporationCost:" + UPStransporationCost, "EvraFenAPIRequestProcess");
                    }
                    else
                    {

                        // The error body is deserialized only for logging; the result is returned
                        // unset.
                        var obresponse = new Models.Response();
                        obresponse = new JavaScriptSerializer().Deserialize<Response>(results);


                        CommonUtils.Log4NetWriteRequestLog("POST", "GetRateResponse : Request cartPrice: " + cartPrice +
                                  "Request Weight: " + Weight, "GetUPSRateResponse", "obresponse :" + obresponse, "EvraFenAPIRequestProcess");

                    }
                }
            }
            catch (Exception ex)
            {
                // Only the local is reset. The result object returned below keeps any fields
                // already set before the failure.
                UPStransporationCost = 0;
                new DataLayer.UPSException().InsertUPSException("Rate", jsonInput, jsonReq, results, ex.ToString());
				CommonUtils.Log4NetWriteException("GetRateResponse Exception", ex, "EvraFenAPIRequestProcess");
				CommonUtils.Log4NetWriteRequestLog("POST", "GetUPSRateResponse : ", "GetUPSRateResponse", ex.Message, "EvraFenAPIRequestProcess");          
            }

            
            return objUPSTransportation;

        }

        #endregion




        /// <summary>
        /// Writes a weight-only package into the given slot without dimensions. The caller must
        /// have sized the array to include that index, because the array is not grown here.
        /// </summary>
        private void getPackageForUnits(Shipment shipment, string Weight, int packagePosition)
        {
            var package = new Package
            {
                PackagingType = new PackagingType { Code = "02", Description = "Package" },
                PackageWeight = new PackageWeight { UnitOfMeasurement = new UnitOfMeasurements { Code = "KGS" }, Weight = Weight }
            };

            shipment.Package[packagePosition] =  package ;

        }

        /// <summary>
        /// The DHL counterpart numbers the package as position + 1, matching the carton numbering,
        /// and always sends fixed 1×1×1 dimensions.
        /// </summary>
        private void getDHLPackageForUnits(DHLRatePackages package, double Weight, int packagePosition)
        {
            var insertPackage = new DHLRateRequestedPackages
            {
                number = packagePosition + 1,
                Weight = new DHLRateWeight
                {
                    Value = Weight
                },
                Dimensions = new DHLRateDimensions
                {
                    Length = 1,
                    Width = 1,
                    Height = 1
                }
            };

            package.RequestedPackages[packagePosition] = insertPackage;
        }

        /// <summary>
        /// Returns nine characters, each drawn from the 36 uppercase letters and digits, using a
        /// new Random for every call.
        /// </summary>
        internal static string GenerateTraceId()
        {
            Random random = new Random();
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            StringBuilder tid = new StringBuilder();

            return new string(Enumerable.Repeat(chars, 9)
              .Select(s => s[random.Next(s.Length)]).ToArray());
        }

        /// <summary>
        /// Must run before ProcessShoppingCartItem, which reads item.product, item.productionLine
        /// and each logo's isFixedLogo with .Value. The item starts valid. It is marked invalid on
        /// a non-positive quantity, an unknown product, a product not linked to customerID, or the
        /// first logo or additional cost that fails its check.
        /// </summary>
        public void CheckItemProductAndProductionLine(ShoppingCartItemPrice item, List<Product> Products, List<ProductionLine> ProductionLines, int customerID, string languageCode)
        {
            item.isItemValid = true;

            // The first product with a matching ProductID is used. ProductCustomers is then read
            // without a null check, so a found product must carry that list.
            var product = Products.FirstOrDefault(x => x.ProductID == item.ProductID);

            if (item.OrderedQuantity <= 0 || product == null || !product.ProductCustomers.Exists(x => x.CustomerID == customerID))
            {
                item.isItemValid = false;
                return;
            }

            // From here on the item carries the product's values, and the pricing and transport
            // steps read them from the item.
            item.product = product;
            item.ProductName = product.Name;
            item.ProductIdManual = product.ProductIdManual;
            item.ProductGroupID = product.ProductGroupID;
            item.ProductBatchID = product.ProductBatchID;
            item.isInternalStockProduct = product.isInternalStockProduct;
            item.SupplierID = product.SupplierID;
            item.ProductUnitName = product.ProductUnitName;
            item.UnitsOnPallet = product.UnitsOnPallet;
            item.IsProductUnitPalette = product.IsProductUnitPalette;
            item.isTransportationFree = product.isTransportationFree;
            item.DisableTransportationCostCalculation = product.DisableTransportationCostCalculation;
            item.isTransportationHandlingCostFree = product.isTransportationHandlingCostFree;
            item.TransportationOriginAddress = product.TransportationOriginAddress;
            item.TransportationOriginCity = product.TransportationOriginCity;
            item.TransportationOriginPostalCode = product.TransportationOriginPostalCode;
            item.SupplierUndersupplierCountry = product.SupplierUndersupplierCountry;
            item.TransportationOriginCountry = product.TransportationOriginCountryCode;
            item.TransportationOriginPhoneNumber = product.TransportationOriginPhoneNumber;
            item.TransportationOriginContactPerson = product.TransportationOriginContactPerson;
            item.TransportationOriginCompanyName = product.TransportationOriginCompanyName;
            item.WarehouseID = product.WarehouseID;
            item.WarehouseAddress = product.WarehouseAddress;
            item.WarehouseCity = product.WarehouseCity;
            item.WarehousePostalCode = product.WarehousePostalCode;
            item.WarehouseCountry = product.WarehouseCountry;
            item.WarehousePhoneNumber = product.WarehousePhoneNumber;
            item.WarehouseContactPerson = product.WarehouseContactPerson;
            item.WarehouseCompanyName = product.WarehouseCompanyName;
            item.HandlingPricePerOrderItem = product.HandlingPricePerOrderItem;
            item.MinimumHandlingPricePerSuborder = product.MinimumHandlingPricePerSuborder;

            // Samples ignore production lines. A chosen line is dropped rather than failed when it
            // is unknown, its production date has passed, it belongs to another product, or its
            // delivery date differs from the item's.
            if (!item.isSampleWithoutLogo && !item.isSampleWithLogo && item.ProductionLineID != null)
            {
                var pl = ProductionLines.FirstOrDefault(x => x.ProductionLineID == item.ProductionLineID);

                if (pl == null || pl.ProductionDate < DateTime.Now || pl.ProductID != item.ProductID || pl.DeliveryDate != item.DeliveryDate)
                {
                    // Only the ID is cleared, and item.productionLine is left as it was.
                    item.ProductionLineID = null;                    
                }
                else
                {
                    item.productionLine = pl;
                }
            }

            // Logos and additional costs are checked against the production line when one was
            // kept, and against the product otherwise. Samples skip these checks entirely, and the
            // first failure stops the loop.
            if (!item.isSampleWithoutLogo && !item.isSampleWithLogo)
            {
                if (item.Logos != null)
                {
                    foreach (var logo in item.Logos)
                    {
                        if (item.productionLine == null)
                        {
                            if (!CheckLogo(logo, item.product, item.OrderedQuantity))
                            {
                                item.isItemValid = false;
                                break;
                            }
                        }
                        else
                        {
                            if (!CheckLogo(logo, item.productionLine, item.OrderedQuantity))
                            {
                                item.isItemValid = false;
                                break;
                            }
                        }
                    }
                }
                if (item.AdditionalCosts != null)
                {
                    foreach (var ac in item.AdditionalCosts)
                    {
                        if (item.productionLine == null)
                        {
                            if (!CheckAdditionalCost(ac, item.product))
                            {
                                item.isItemValid = false;
                                break;
                            }
                        }
                        else
                        {
                            if (!CheckAdditionalCost(ac, item.productionLine))
                            {
                                item.isItemValid = false;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks the price tier whose inclusive range holds quantity; tiers 1–99 and 100–499 with
        /// quantity 100 give the second. The logo must match a print price by color count and logo
        /// type only, because position and area are matched later in ProcessLogo. isFixedLogo is
        /// copied from the tier's first print price whichever row matched, and .Value throws if
        /// that flag is null.
        /// </summary>
        public bool CheckLogo(ShoppingCartItemLogoPrice logo, Product p, int quantity)
        {
            var price = p.ProductPrices.FirstOrDefault(x => x.MinimumQuantity <= quantity && x.MaximumQuantity >= quantity);

            if (price == null || price.ProductPrintPrices == null || price.ProductPrintPrices.Count == 0)
                return false;

            if (!price.ProductPrintPrices.Exists(x => x.NumberOfColors == logo.NumberOfColors && x.LogoTypeID == logo.LogoTypeID))
                return false;

            logo.isFixedLogo = price.ProductPrintPrices[0].isFixedLogo.Value;
            return true;
        }

        /// <summary>
        /// Same rules as the product overload, applied to the production line's own tiers and print
        /// prices.
        /// </summary>
        public bool CheckLogo(ShoppingCartItemLogoPrice logo, ProductionLine pl, int quantity)
        {
            var price = pl.ProductionLinePrices.FirstOrDefault(x => x.MinimumQuantity <= quantity && x.MaximumQuantity >= quantity);

            if (price == null || price.ProductionLinePrintPrices == null || price.ProductionLinePrintPrices.Count == 0)
                return false;

            if (!price.ProductionLinePrintPrices.Exists(x => x.NumberOfColors == logo.NumberOfColors && x.LogoTypeID == logo.LogoTypeID))
                return false;

            logo.isFixedLogo = price.ProductionLinePrintPrices[0].isFixedLogo.Value;
            return true;
        }

        /// <summary>
        /// An additional cost passes when the product lists it and the option choice fits. A cost
        /// with options needs a chosen option that exists among them, and a cost without options
        /// must come with no option chosen. Example: a cost with options 5 and 6 fails with no
        /// option and with option 7, and passes with option 5.
        /// </summary>
        public bool CheckAdditionalCost(ShoppingCartItemAdditionalCostPrice ac, Product p)
        {
            if (p.ProductAdditionalCosts == null || p.ProductAdditionalCosts.Count == 0)
                return false;

            if (!p.ProductAdditionalCosts.Exists(x => x.ProductAdditionalCostID == ac.ProductAdditionalCostID))
                return false;

            var pac = p.ProductAdditionalCosts.FirstOrDefault(x => x.ProductAdditionalCostID == ac.ProductAdditionalCostID);

            if (ac.ProductAdditionalCostOptionID == null && pac.ProductAdditionalCostOptions != null && pac.ProductAdditionalCostOptions.Count > 0)
                return false;

            if (ac.ProductAdditionalCostOptionID != null && (pac.ProductAdditionalCostOptions == null || pac.ProductAdditionalCostOptions.Count == 0 || !pac.ProductAdditionalCostOptions.Exists(x => x.ProductAdditionalCostOptionID == ac.ProductAdditionalCostOptionID)))
                return false;

            return true;
        }

        /// <summary>
        /// Same rules, checked against the production line's additional costs.
        /// </summary>
        public bool CheckAdditionalCost(ShoppingCartItemAdditionalCostPrice ac, ProductionLine pl)
        {
            if (pl.ProductionLineAdditionalCosts == null || pl.ProductionLineAdditionalCosts.Count == 0)
                return false;

            if (!pl.ProductionLineAdditionalCosts.Exists(x => x.ProductAdditionalCostID == ac.ProductAdditionalCostID))
                return false;

            var plac = pl.ProductionLineAdditionalCosts.FirstOrDefault(x => x.ProductAdditionalCostID == ac.ProductAdditionalCostID);
            if (ac.ProductAdditionalCostOptionID == null && plac.ProductAdditionalCostOptions != null && plac.ProductAdditionalCostOptions.Count > 0)
                return false;
            if (ac.ProductAdditionalCostOptionID != null && (plac.ProductAdditionalCostOptions == null || plac.ProductAdditionalCostOptions.Count == 0 || !plac.ProductAdditionalCostOptions.Exists(x => x.ProductAdditionalCostOptionID == ac.ProductAdditionalCostOptionID)))
                return false;
            return true;
        }


        /// <summary>
        /// Fills the item's prices and totals from the data set by
        /// CheckItemProductAndProductionLine. When no price tier matches the quantity, the method
        /// returns early and leaves every later total and the transport step untouched.
        /// </summary>
        public void ProcessShoppingCartItem(ShoppingCartItemPrice item, ShoppingCartPrice cart)
        {
			int conversionFactor = 100;
            int totalPLQuantity = 0;
            int FixedLogoQuantityForLogoCosts = 0;

			// Samples use the product's sample price. With no delivery country, VAT is added as
			// price × VATPercentageToInclude / 100, so 10 at 25 becomes 12.5. The price then goes
			// through FormatUtils.LinkRound and is multiplied by the ordered quantity.
			if (item.isSampleWithoutLogo || item.isSampleWithLogo)
            {
                if (item.isSampleWithoutLogo)
                {
                    item.ProductPrice = item.product.SampleWithoutLogoPrice;
                }
                else
                {
                    item.ProductPrice = item.product.SampleWithLogoPrice;
                }
                if (cart.DeliveryCountry == null)
                    item.ProductPrice += ((decimal)item.product.VATPercentageToInclude.Value * item.ProductPrice) / conversionFactor;

                item.ProductPrice = FormatUtils.LinkRound(item.ProductPrice);

                item.TotalProductPrice = item.OrderedQuantity * item.ProductPrice;
            }
            else if (item.productionLine == null)
            {
                // Without a production line, the tier is chosen by the item's TotalQuantity, while
                // the total is multiplied by OrderedQuantity.
                var price = item.product.ProductPrices.FirstOrDefault(x => x.MinimumQuantity <= item.TotalQuantity && x.MaximumQuantity >= item.TotalQuantity);
                if (price != null)
                {
                    item.ProductPrice = price.Price;
                    item.TotalProductPrice = item.OrderedQuantity * item.ProductPrice;
                }
                else return;
            }
            else
            {
                // The line's unit weight and pieces per unit replace the item's values for the
                // later steps.
                item.UnitWeight = item.productionLine.UnitWeight;
                item.PiecesPerUnit = item.productionLine.PiecesPerUnit;

                // On a production line, the tier also counts the line's existing quantity: a line
                // holding 400 plus an item total of 100 picks the tier that contains 500. The
                // fixed-logo tier quantity adds the line's QuantityForFixedLogoProducts instead.
                totalPLQuantity = item.productionLine.Quantity.Value + item.TotalQuantity.Value;
                FixedLogoQuantityForLogoCosts = item.productionLine.QuantityForFixedLogoProducts.Value + item.TotalQuantity.Value;
                var price = item.productionLine.ProductionLinePrices.FirstOrDefault(x => x.MinimumQuantity <= totalPLQuantity && x.MaximumQuantity >= totalPLQuantity);
                if (price != null)
                {
                    item.ProductPrice = price.Price;
                    item.TotalProductPrice = item.OrderedQuantity * item.ProductPrice;
                }
                else return;
            }

            if (!item.isSampleWithoutLogo && !item.isSampleWithLogo)
            {
                // Reset to 0, so an item without logos ends with 0 rather than an earlier value.
                item.TotalLogosPrice = 0;

                if (item.Logos != null)
                {
                    foreach (var logo in item.Logos)
                    {
                        if (item.productionLine == null)
                        {
                            // Fixed logos are priced at the item's TotalQuantity tier and the
                            // other logos at the OrderedQuantity tier. Both kinds use
                            // OrderedQuantity as the multiplier.
                            ProcessLogo(logo, item.product, item.OrderedQuantity, logo.isFixedLogo.Value ? item.TotalQuantity.Value : item.OrderedQuantity);
                        }
                        else
                        {
                            // On a production line, fixed logos use the local
                            // FixedLogoQuantityForLogoCosts as their tier quantity.
                            // QuantityForFixedLogoProducts2 plus OrderedQuantity is passed as the
                            // share divisor, which the callee's parameter also names
                            // FixedLogoQuantityForLogoCosts.
                            ProcessLogo(logo, item.productionLine, item.OrderedQuantity, logo.isFixedLogo.Value ? FixedLogoQuantityForLogoCosts : item.OrderedQuantity, logo.isFixedLogo.Value, item.productionLine.QuantityForFixedLogoProducts2.Value + item.OrderedQuantity);
                        }
                    }
                    // Logos left without a TotalLogoPrice, such as those with no matching print
                    // price, add nothing to the item's logo total.
                    item.TotalLogosPrice = item.Logos.Where(logo => logo.TotalLogoPrice.HasValue).Select(logo => logo.TotalLogoPrice).Sum();
                }

                item.TotalAdditionalCostsPrice = 0;

                if (item.AdditionalCosts != null)
                {
                    foreach (var ac in item.AdditionalCosts)
                    {
                        if (item.productionLine == null)
                        {
                            ProcessAdditionalCost(ac, item.product, item.OrderedQuantity, item.TotalQuantity.Value);
                        }
                        else
                        {
                            // Production-line additional costs pick their tier from the line's
                            // quantity plus the item's TotalQuantity.
                            ProcessAdditionalCost(ac, item.productionLine, item.OrderedQuantity, item.productionLine.Quantity.Value + item.TotalQuantity.Value);
                        }
                    }
                    item.TotalAdditionalCostsPrice = item.AdditionalCosts.Where(ac => ac.TotalAdditionalCostPrice.HasValue).Select(ac => ac.TotalAdditionalCostPrice).Sum();
                }

                item.TotalGovernmentalCostsPrice = 0;

                if (item.product.ProductGovernmentalCosts != null)
                {
                    foreach (var pgc in item.product.ProductGovernmentalCosts)
                    {
                        // Only costs for the initial delivery country apply, compared
                        // case-insensitively. InitialDeliveryCountry must be non-null whenever the
                        // product lists governmental costs.
                        if (cart.InitialDeliveryCountry.ToLower() == pgc.CountryAlpha2Code.ToLower())
                        {
                            ProcessGovernmentalCost(pgc, item);
                        }
                    }

                    if (item.GovernmentalCosts != null && item.GovernmentalCosts.Count > 0)
                    {
                        item.TotalGovernmentalCostsPrice = item.GovernmentalCosts.Where(gc => gc.TotalGovernmentalCostPrice.HasValue).Select(gc => gc.TotalGovernmentalCostPrice).Sum();
                    }
                }

                // The total without transport is the product total plus the logo, additional and
                // governmental totals. Samples count the product price only.
                item.TotalWithoutTransportationCost = item.TotalProductPrice + item.TotalLogosPrice + item.TotalAdditionalCostsPrice + item.TotalGovernmentalCostsPrice;
            }
            else
            {
                item.TotalWithoutTransportationCost = item.TotalProductPrice;
            }

            // Transport is handled only when a delivery country is set. The total with transport
            // starts equal to the total without it before the item is handed to
            // TransportationCosts.
            if (cart.DeliveryCountry != null)
            {
                item.TotalWithTransportationCost = item.TotalWithoutTransportationCost;

                new TransportationCosts().ProcessOrderItemPackingInfoAndHandlingCost(item, cart.CurrencyID, thc, cart.CustomerID, thcp);
            }
            

        }

        /// <summary>
        /// Converts a carrier cost from APIResponseCurrencyCode into the currency with CurrencyID,
        /// using the day's rate sets for parentCustomerID. A non-DKK source is multiplied by its
        /// rate, and a DKK source is kept as is. The amount is then divided by the target's rate
        /// when the target is non-DKK and not CurrencyID 2, and kept when the target is DKK with
        /// CurrencyID 2. Example: 100 at a source rate of 6.5 becomes 650, then about 87.25 with a
        /// target rate of 7.45.
        /// </summary>
        public decimal ProcessCostConversion(decimal? Cost, int CurrencyID, int parentCustomerID, string APIResponseCurrencyCode)
        {
            decimal? CostAndHandlingConverted = 0.0m;
            // A null, zero or negative cost returns 0.
            if (Cost > 0.0m)
            {
                DateTime currentDate = DateTime.Now;
                decimal? EURCurrencyCost = 0.0m;

                var data = new DataLayer.CurrencyExchangeRates().getCurrencyExchangeRates(currentDate, false, parentCustomerID);
                string currencyCodeAgainstID = string.Empty;
                decimal? convertAmountWRTAPICurrencyCode = 0.0m;
                // Each rate set overwrites the result, so the last set returned wins. A target
                // that matches neither rule keeps the previous set's value, or 0 for the first
                // set. A missing rate yields null, and the method then returns 0.
                foreach (var d in data)
                {
                    if (APIResponseCurrencyCode != "DKK")
                    {
                        EURCurrencyCost = d.CurrencyExchangeRates.Where(r => r.CurrencyCode == APIResponseCurrencyCode)
                       .FirstOrDefault()?.ExchangeRate;

                        convertAmountWRTAPICurrencyCode = (Cost * EURCurrencyCost);

                    }
                    else
                    {
                        convertAmountWRTAPICurrencyCode =  (Cost);
                    }

                    currencyCodeAgainstID = d.CurrencyExchangeRates.Where(r => r.CurrencyID == CurrencyID)
                         .FirstOrDefault()?.CurrencyCode;


                    if (currencyCodeAgainstID != "DKK" && CurrencyID != 2)
                    {
                        EURCurrencyCost = d.CurrencyExchangeRates.Where(r => r.CurrencyID == CurrencyID)
                      .FirstOrDefault()?.ExchangeRate;

                        CostAndHandlingConverted = convertAmountWRTAPICurrencyCode / EURCurrencyCost;
                    }
                    else if (currencyCodeAgainstID == "DKK" && CurrencyID == 2)
                    {
                        CostAndHandlingConverted = convertAmountWRTAPICurrencyCode;

                    }

                }
            }
                return CostAndHandlingConverted.GetValueOrDefault();
        }


        /// <summary>
        /// Converts a DHL cost into the currency with CurrencyID by dividing it by that currency's
        /// rate from the rate sets for parentCustomerID; a DKK target keeps the cost as is.
        /// Example: 870 with a rate of 7.45 gives about 116.78. A null or non-positive cost, or a
        /// missing rate, returns 0.
        /// </summary>
        public decimal ProcessDHLTransporationCost(decimal? TransportationCost, int CurrencyID, int parentCustomerID)
        {
			int DHLConversionFactor = 1;

            decimal DHLTransportationCostConverted = 0.0m;
            if (TransportationCost > 0.0m)
            {
                DateTime currentDate = DateTime.Now;
                decimal? Rate = null;

                var data = new DataLayer.CurrencyExchangeRates().getCurrencyExchangeRates(currentDate, false, parentCustomerID);
                string DHLCurrencyCodeAgainstID = string.Empty;
                decimal? DHLConvertionFormula = 0.0m;
                foreach (var d in data)
                {
                    DHLCurrencyCodeAgainstID = d.CurrencyExchangeRates.Where(r => r.CurrencyID == CurrencyID)
                        .FirstOrDefault()?.CurrencyCode;

                    if (DHLCurrencyCodeAgainstID != "DKK")
                    {
                        Rate = d.CurrencyExchangeRates.Where(r => r.CurrencyID == CurrencyID)
                      .FirstOrDefault()?.ExchangeRate;

          
                    }
                    else if(DHLCurrencyCodeAgainstID == null) {

                        Rate = DHLConversionFactor;
                    }

                }

                // The decision uses the code from the last rate set. Any code other than DKK, a
                // missing one included, takes the division.
                if (DHLCurrencyCodeAgainstID != "DKK" ) {
                    DHLConvertionFormula = TransportationCost / Rate;
                    DHLTransportationCostConverted = DHLConvertionFormula.GetValueOrDefault();
                }
                else
                {
                    DHLTransportationCostConverted = TransportationCost.GetValueOrDefault();

                }


            }
            return DHLTransportationCostConverted;
        }

        /// <summary>
        /// Prices one logo on the product. The tier is chosen by totalQuantity, then a print price
        /// must match colors, logo type, position and max area, where null on both sides counts as
        /// a match. PerUnit handling is multiplied by quantity, and any other type is taken once.
        /// Example: print price 0.5 × 200 = 100, plus screen 30, setup 40, PerUnit handling 0.05 ×
        /// 200 = 10 and tool 0 gives 180. With no match, the logo is left untouched.
        /// </summary>
        public void ProcessLogo(ShoppingCartItemLogoPrice logo, Product p, int quantity, int totalQuantity)
        {

            var price = p.ProductPrices.FirstOrDefault(x => x.MinimumQuantity <= totalQuantity && x.MaximumQuantity >= totalQuantity);

            if (price != null)
            {

                var ppp = price.ProductPrintPrices.FirstOrDefault(x => x.NumberOfColors == logo.NumberOfColors && x.LogoTypeID == logo.LogoTypeID && (x.LogoPositionID == logo.LogoPositionID || (x.LogoPositionID == null && logo.LogoPositionID == null)) && (x.LogoMaxAreaID == logo.LogoMaxAreaID || (x.LogoMaxAreaID == null && logo.LogoMaxAreaID == null)));

                if (ppp != null)
                {
                    logo.ProductPrintPriceID = ppp.ProductPrintPriceID;
                    logo.LogoTypeName = ppp.LogoTypeName;
                    if (ppp.LogoPositionDescription != null) logo.LogoPositionDescription = ppp.LogoPositionDescription;
                    if (ppp.LogoMaxAreaDescription != null) logo.LogoMaxAreaDescription = ppp.LogoMaxAreaDescription;
                    logo.PrintPriceDescription = ppp.Description;
                    logo.ProductPrintPrice = ppp.Price;
                    logo.ScreenChargesCost = ppp.ScreenChargesCost;
                    logo.SetupCost = ppp.SetupCost;
                    logo.HandlingCost = ppp.HandlingCost;
                    logo.HandlingCostTypeID = ppp.HandlingCostTypeID;
                    logo.HandlingCostTypeCode = ppp.HandlingCostTypeCode;
                    logo.HandlingCostTypeName = ppp.HandlingCostTypeName;
                    // A null handling type code counts as a one-off cost.
                    if (logo.HandlingCostTypeCode != null && logo.HandlingCostTypeCode == "PerUnit")
                    {
                        logo.TotalHandlingCost = logo.HandlingCost * quantity;
                    }
                    else
                    {
                        logo.TotalHandlingCost = logo.HandlingCost;
                    }
                    logo.ToolCost = ppp.ToolCost;
                    logo.TotalProductPrintPrice = logo.ProductPrintPrice * quantity;
                    // This is a sum of nullable values, so one null component makes TotalLogoPrice
                    // null, and the item total then leaves this logo out.
                    logo.TotalLogoPrice = logo.TotalProductPrintPrice + logo.ScreenChargesCost + logo.SetupCost + logo.TotalHandlingCost + logo.ToolCost;
                }
            }
        }

        /// <summary>
        /// Production-line version of ProcessLogo. For fixed logos, the screen, setup and tool
        /// costs, and non-PerUnit handling, are spread over FixedLogoQuantityForLogoCosts and
        /// charged for quantity, rounded to 2 places. For example, setup 300 over 1000 for 200
        /// units gives 60.00. Other logos take these costs whole.
        /// </summary>
        public void ProcessLogo(ShoppingCartItemLogoPrice logo, ProductionLine pl, int quantity, int totalQuantity, bool isFixedLogo, int FixedLogoQuantityForLogoCosts)
        {

            var price = pl.ProductionLinePrices.FirstOrDefault(x => x.MinimumQuantity <= totalQuantity && x.MaximumQuantity >= totalQuantity);

            if (price != null)
            {
                var ppp = price.ProductionLinePrintPrices.FirstOrDefault(x => x.NumberOfColors == logo.NumberOfColors && x.LogoTypeID == logo.LogoTypeID && (x.LogoPositionID == logo.LogoPositionID || (x.LogoPositionID == null && logo.LogoPositionID == null)) && (x.LogoMaxAreaID == logo.LogoMaxAreaID || (x.LogoMaxAreaID == null && logo.LogoMaxAreaID == null)));

                if (ppp != null)
                {
                    logo.ProductionLinePrintPriceID = ppp.ProductionLinePrintPriceID;
                    logo.LogoTypeName = ppp.LogoTypeName;
                    if (ppp.LogoPositionDescription != null) logo.LogoPositionDescription = ppp.LogoPositionDescription;
                    if (ppp.LogoMaxAreaDescription != null) logo.LogoMaxAreaDescription = ppp.LogoMaxAreaDescription;
                    logo.PrintPriceDescription = ppp.Description;
                    logo.ProductPrintPrice = ppp.Price;
                    if (isFixedLogo)
                    {
                        // Math.Round without a mode rounds midpoints to even, and .Value throws
                        // when the cost is null.
                        logo.ScreenChargesCost = Math.Round((ppp.ScreenChargesCost.Value / FixedLogoQuantityForLogoCosts) * quantity, 2);
                        logo.SetupCost = Math.Round((ppp.SetupCost.Value / FixedLogoQuantityForLogoCosts) * quantity, 2);
                        logo.ToolCost = Math.Round((ppp.ToolCost.Value / FixedLogoQuantityForLogoCosts) * quantity, 2);
                    }
                    else
                    {
                        logo.ScreenChargesCost = ppp.ScreenChargesCost;
                        logo.SetupCost = ppp.SetupCost;
                        logo.ToolCost = ppp.ToolCost;
                    }
                    logo.HandlingCost = ppp.HandlingCost;
                    logo.HandlingCostTypeID = ppp.HandlingCostTypeID;
                    logo.HandlingCostTypeCode = ppp.HandlingCostTypeCode;
                    logo.HandlingCostTypeName = ppp.HandlingCostTypeName;
                    if (logo.HandlingCostTypeCode != null && logo.HandlingCostTypeCode == "PerUnit")
                    {
                        logo.TotalHandlingCost = logo.HandlingCost * quantity;
                    }
                    else
                    {
                        if (isFixedLogo)
                        {
                            // The stored HandlingCost itself is replaced by the item's share, so
                            // the logo no longer shows the full handling cost.
                            logo.HandlingCost = Math.Round((logo.HandlingCost.Value / FixedLogoQuantityForLogoCosts) * quantity, 2);
                        }
                        logo.TotalHandlingCost = logo.HandlingCost;
                    }
                    logo.TotalProductPrintPrice = logo.ProductPrintPrice * quantity;
                    logo.TotalLogoPrice = logo.TotalProductPrintPrice + logo.ScreenChargesCost + logo.SetupCost + logo.TotalHandlingCost + logo.ToolCost;
                }
            }
        }

        /// <summary>
        /// Takes the tier price for the cost itself when no option is chosen, or for the chosen
        /// option. That price gives the total by type: PerOrder once, PerUnit × quantity, and PerKg
        /// price × quantity × UnitWeight / PiecesPerUnit. PerKg example: 2 × 100 × 5 / 10 = 100,
        /// with TotalWeight 50. Any other type, a missing tier, an unknown option or PiecesPerUnit
        /// ≤ 0 leaves the total at 0, and an unknown cost leaves ac untouched.
        /// </summary>
        public void ProcessAdditionalCost(ShoppingCartItemAdditionalCostPrice ac, Product p, int quantity, int totalQuantity)
        {
            var pac = p.ProductAdditionalCosts.FirstOrDefault(x => x.ProductAdditionalCostID == ac.ProductAdditionalCostID);

            decimal? price = null;

            if (pac != null)
            {
                ac.AdditionalCostName = pac.Name;
                ac.ProductAdditionalCostTypeID = pac.ProductAdditionalCostTypeID;
                ac.AdditionalCostTypeCode = pac.CostTypeCode;
                ac.AdditionalCostTypeName = pac.CostTypeName;
                if (ac.ProductAdditionalCostOptionID == null)
                {
                    price = pac.Prices.FirstOrDefault(x => x.MinimumQuantity <= totalQuantity && x.MaximumQuantity >= totalQuantity)?.Price;
                    if (price != null)
                    {
                        ac.AdditionalCostPrice = price.Value;
                    }
                }
                else
                {
                    var pacOption = pac.ProductAdditionalCostOptions.FirstOrDefault(x => x.ProductAdditionalCostOptionID == ac.ProductAdditionalCostOptionID);

                    if (pacOption != null)
                    {
                        ac.AdditionalCostOptionName = pacOption.Name;
                        price = pacOption.Prices.FirstOrDefault(x => x.MinimumQuantity <= totalQuantity && x.MaximumQuantity >= totalQuantity)?.Price;
                        if (price != null)
                        {
                            ac.AdditionalCostOptionPrice = price.Value;
                        }
                        // A found option is recorded on ac as a one-entry option list, even when
                        // no tier matched.
                        ac.ProductAdditionalCostOptions = new List<OrderItem_ProductAdditionalCostOption> { new OrderItem_ProductAdditionalCostOption { ProductAdditionalCostOptionID = ac.ProductAdditionalCostOptionID } };
                    }
                }

                ac.TotalAdditionalCostPrice = 0;
                if (price != null)
                {
                    if (ac.AdditionalCostTypeCode == "PerOrder")
                    {
                        ac.TotalAdditionalCostPrice = price;
                    }
                    else if (ac.AdditionalCostTypeCode == "PerUnit")
                    {
                        ac.TotalAdditionalCostPrice = price * quantity;
                    }
                    else if (ac.AdditionalCostTypeCode == "PerKg")
                    {
                        if (p.PiecesPerUnit > 0)
                        {
                            ac.TotalAdditionalCostPrice = ((price * quantity) * Convert.ToDecimal(p.UnitWeight)) / p.PiecesPerUnit;
                            ac.TotalWeight = (quantity * p.UnitWeight) / p.PiecesPerUnit;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same rules, using the production line's costs, unit weight and pieces per unit.
        /// </summary>
        public void ProcessAdditionalCost(ShoppingCartItemAdditionalCostPrice ac, ProductionLine pl, int quantity, int totalQuantity)
        {
            var plac = pl.ProductionLineAdditionalCosts.FirstOrDefault(x => x.ProductAdditionalCostID == ac.ProductAdditionalCostID);

            decimal? price = null;

            if (plac != null)
            {
                ac.AdditionalCostName = plac.Name;
                ac.ProductAdditionalCostTypeID = plac.ProductAdditionalCostTypeID;
                ac.AdditionalCostTypeCode = plac.CostTypeCode;
                ac.AdditionalCostTypeName = plac.CostTypeName;
                if (ac.ProductAdditionalCostOptionID == null)
                {
                    price = plac.Prices.FirstOrDefault(x => x.MinimumQuantity <= totalQuantity && x.MaximumQuantity >= totalQuantity)?.Price;
                    if (price != null)
                    {
                        ac.AdditionalCostPrice = price.Value;
                    }
                }
                else
                {
                    var pacOption = plac.ProductAdditionalCostOptions.FirstOrDefault(x => x.ProductAdditionalCostOptionID == ac.ProductAdditionalCostOptionID);

                    if (pacOption != null)
                    {
                        ac.AdditionalCostOptionName = pacOption.Name;
                        price = pacOption.Prices.FirstOrDefault(x => x.MinimumQuantity <= totalQuantity && x.MaximumQuantity >= totalQuantity)?.Price;
                        if (price != null)
                        {
                            ac.AdditionalCostOptionPrice = price.Value;
                        }
                        ac.ProductAdditionalCostOptions = new List<OrderItem_ProductAdditionalCostOption> { new OrderItem_ProductAdditionalCostOption { ProductAdditionalCostOptionID = ac.ProductAdditionalCostOptionID } };
                    }
                }

                ac.TotalAdditionalCostPrice = 0;
                if (price != null)
                {
                    if (ac.AdditionalCostTypeCode == "PerOrder")
                    {
                        ac.TotalAdditionalCostPrice = price;
                    }
                    else if (ac.AdditionalCostTypeCode == "PerUnit")
                    {
                        ac.TotalAdditionalCostPrice = price * quantity;
                    }
                    else if (ac.AdditionalCostTypeCode == "PerKg")
                    {
                        if (pl.PiecesPerUnit > 0)
                        {
                            ac.TotalAdditionalCostPrice = ((price * quantity) * Convert.ToDecimal(pl.UnitWeight)) / pl.PiecesPerUnit;
                            ac.TotalWeight = (quantity * pl.UnitWeight) / pl.PiecesPerUnit;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds one governmental cost entry to the item. The flat price is charged once for
        /// PerOrder and × OrderedQuantity for PerUnit. PerKg uses price × OrderedQuantity ×
        /// UnitWeight / PiecesPerUnit with the product's figures, even when a production line is
        /// set. PerUnit example: 0.1 × 500 = 50. Other types, or PiecesPerUnit ≤ 0 for PerKg, give
        /// 0.
        /// </summary>
        public void ProcessGovernmentalCost(Product_ProductGovernmentalCost pgc, ShoppingCartItemPrice item)
        {
            var gc = new ShoppingCartItemGovernmentalCostPrice();

            gc.ProductGovernmentalCostID = pgc.ProductGovernmentalCostID;
            gc.GovernmentalCostName = pgc.Name;
            gc.ProductAdditionalCostTypeID = pgc.ProductAdditionalCostTypeID;
            gc.GovernmentalCostTypeCode = pgc.CostTypeCode;
            gc.GovernmentalCostTypeName = pgc.CostTypeName;
            gc.GovernmentalCostPrice = pgc.Price;
            gc.TotalGovernmentalCostPrice = 0;

            if (gc.GovernmentalCostTypeCode == "PerOrder")
            {
                gc.TotalGovernmentalCostPrice = gc.GovernmentalCostPrice;
            }
            else if (gc.GovernmentalCostTypeCode == "PerUnit")
            {
                gc.TotalGovernmentalCostPrice = gc.GovernmentalCostPrice * item.OrderedQuantity;
            }
            else if (gc.GovernmentalCostTypeCode == "PerKg")
            {
                if (item.product.PiecesPerUnit > 0)
                {
                    gc.TotalGovernmentalCostPrice = ((gc.GovernmentalCostPrice * item.OrderedQuantity) * Convert.ToDecimal(item.product.UnitWeight)) / item.product.PiecesPerUnit;
                    gc.TotalWeight = (item.OrderedQuantity * item.product.UnitWeight) / item.product.PiecesPerUnit;
                }
            }

            // The list is created on first use and then appended to.
            if (item.GovernmentalCosts == null)
            {
                item.GovernmentalCosts = new List<ShoppingCartItemGovernmentalCostPrice>();
            }
            item.GovernmentalCosts.Add(gc);
        }
    }
}
