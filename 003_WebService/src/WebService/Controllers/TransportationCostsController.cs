/*
 * Serves a Web API for transportation pricing. Read endpoints turn query-string values into typed
 * arguments and pass them to a new DataLayer.TransportationCosts instance. The create and
 * hub-country update endpoints check posted models before handing them on. Import endpoints read
 * worksheets from a workbook over OLE DB and create one or more stored records per priced cell.
 * The controller has no fields and each action builds its own data-layer object, so nothing is
 * shared between requests; missing required values end the request with an HttpResponseException,
 * while optional numbers fall back to null or zero. Zone imports and rate imports are separate
 * calls that meet only through the price list IDs and zone numbers they store.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;

namespace WebService.Controllers
{
    /// <summary>
    /// Every route starts with a {language_id} segment that must be present for the route to match;
    /// no action in this class declares a parameter bound to that segment.
    /// </summary>
    public class TransportationCostsController : ApiController
    {
        /// <summary>
        /// Lists the transportation costs from DSV for given origin, destination 
        /// and weight.
        /// </summary>
        /// <returns>The matching transportation costs amount.</returns>
        [HttpGet]
        [Route("api/{language_id}/transportationcosts_dsv")]
        public float GetTransportationCosts_DSV()
        {
            string originCountryCode;
            // The null check runs before ToString so that a missing key takes the 400 path instead
            // of throwing a NullReferenceException. A whitespace-only value is rejected too, but
            // any other text is passed on untrimmed, so ' XY' reaches the data layer with its
            // leading space.
            if (HttpContext.Current.Request.QueryString["originCountryCode"] != null && !string.IsNullOrWhiteSpace(HttpContext.Current.Request.QueryString["originCountryCode"].ToString()))
                originCountryCode = HttpContext.Current.Request.QueryString["originCountryCode"].ToString();
            else
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "originCountryCode parameter is required."));

            string destinationCountryCode;
            // Destination follows the same rule as origin and is checked second, so a request
            // missing both values reports only originCountryCode.
            if (HttpContext.Current.Request.QueryString["destinationCountryCode"] != null && !string.IsNullOrWhiteSpace(HttpContext.Current.Request.QueryString["destinationCountryCode"].ToString()))
                destinationCountryCode = HttpContext.Current.Request.QueryString["destinationCountryCode"].ToString();
            else
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "destinationCountryCode parameter is required."));

            DateTime? momentOfPayment = null;
            DateTime momentOfPaymentTemp;
            // DateTime.TryParse reads the text with the server's current culture, so the order of
            // day and month in an ambiguous value depends on that culture. Text that fails to
            // parse is handled exactly like a missing key and leaves momentOfPayment null.
            if (HttpContext.Current.Request.QueryString["momentOfPayment"] != null && DateTime.TryParse(HttpContext.Current.Request.QueryString["momentOfPayment"].ToString(), out momentOfPaymentTemp))
                momentOfPayment = momentOfPaymentTemp;
            // Only GetTransportationCosts_DSV falls back to the server's local current time. The
            // _BWS, _GLD and general price endpoints answer the same missing or unreadable value
            // with 400, so a client may leave momentOfPayment out on this route alone.
            if (!momentOfPayment.HasValue)
                momentOfPayment = DateTime.Now;

            float mass;
            // When the key is absent, float.TryParse receives null and returns false, so a missing
            // or unreadable mass becomes 0 rather than an error. For example, mass=abc and no mass
            // both give 0, while mass=2.5 gives 2.5 when the server culture uses a dot as the
            // decimal separator.
            float weight = float.TryParse(HttpContext.Current.Request.QueryString["mass"], out mass) ? mass : 0;
            // Negative input is clamped instead of rejected: mass=-3 reaches the data layer as 0,
            // and the client gets no error.
            if (weight < 0)
                weight = 0;

            int? currencyID = null;
            int currencyIDTemp;
            // currencyID is optional. It stays null when absent or when the text is not a whole
            // number; currencyID=2 gives 2, while currencyID=2.0 or currencyID=EUR gives null, and
            // null is what the data layer then receives.
            if (HttpContext.Current.Request.QueryString["currencyID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["currencyID"].ToString(), out currencyIDTemp))
                currencyID = currencyIDTemp;

            // Arguments are positional: origin, destination, weight, payment moment, currency,
            // then a trailing true. The only other call in this class that passes that flag is
            // GetSeviceType_DSV, and its meaning is defined by the data layer.
            return new DataLayer.TransportationCosts().GetTransportationPrice_DSV(
                originCountryCode,
                destinationCountryCode,
                weight,
                momentOfPayment.Value,
                currencyID,
                true);

        }

        /// <summary>
        /// Lists the service type from DSV for given origin, destination and weight.
        /// </summary>
        /// <returns>The matching service type.</returns>
        [HttpGet]
        [Route("api/{language_id}/servicetype_dsv")]
        public DSVShipmentServiceType GetSeviceType_DSV()
        {
            // The service-type lookup reads only origin, destination and mass. Any momentOfPayment
            // or currencyID in the query string is not read by this action.
            string originCountryCode;
            if (HttpContext.Current.Request.QueryString["originCountryCode"] != null && !string.IsNullOrWhiteSpace(HttpContext.Current.Request.QueryString["originCountryCode"].ToString()))
                originCountryCode = HttpContext.Current.Request.QueryString["originCountryCode"].ToString();
            else
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "originCountryCode parameter is required."));

            string destinationCountryCode;
            if (HttpContext.Current.Request.QueryString["destinationCountryCode"] != null && !string.IsNullOrWhiteSpace(HttpContext.Current.Request.QueryString["destinationCountryCode"].ToString()))
                destinationCountryCode = HttpContext.Current.Request.QueryString["destinationCountryCode"].ToString();
            else
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "destinationCountryCode parameter is required."));

            float mass;
            // Mass follows the rule of the price endpoints: missing or unparseable text becomes 0
            // and negative values are clamped to 0. The lookup therefore still runs when no weight
            // is sent.
            float weight = float.TryParse(HttpContext.Current.Request.QueryString["mass"], out mass) ? mass : 0;
            if (weight < 0)
                weight = 0;

            // The model built by the data layer goes to the response as returned; this action does
            // no further checks or mapping on it.
            return new DataLayer.TransportationCosts().GetSeviceType_DSV(
                originCountryCode,
                destinationCountryCode,
                weight,
                true);
        }

        /// <summary>
        /// Lists the transportation costs from BWS for given origin, destination 
        /// and weight.
        /// </summary>
        /// <returns>The matching transportation costs amount.</returns>
        [HttpGet]
        [Route("api/{language_id}/transportationcosts_bws")]
        public float GetTransportationCosts_BWS()
        {
            // Origin and destination use the same required-text checks as the other price
            // endpoints. A failure here ends the request before any other parameter is parsed.
            string originCountryCode;
            if (HttpContext.Current.Request.QueryString["originCountryCode"] != null && !string.IsNullOrWhiteSpace(HttpContext.Current.Request.QueryString["originCountryCode"].ToString()))
                originCountryCode = HttpContext.Current.Request.QueryString["originCountryCode"].ToString();
            else
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "originCountryCode parameter is required."));

            string destinationCountryCode;
            if (HttpContext.Current.Request.QueryString["destinationCountryCode"] != null && !string.IsNullOrWhiteSpace(HttpContext.Current.Request.QueryString["destinationCountryCode"].ToString()))
                destinationCountryCode = HttpContext.Current.Request.QueryString["destinationCountryCode"].ToString();
            else
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "destinationCountryCode parameter is required."));

            DateTime? momentOfPayment = null;
            DateTime momentOfPaymentTemp;
            if (HttpContext.Current.Request.QueryString["momentOfPayment"] != null && DateTime.TryParse(HttpContext.Current.Request.QueryString["momentOfPayment"].ToString(), out momentOfPaymentTemp))
                momentOfPayment = momentOfPaymentTemp;
            // On this route a missing or unparseable momentOfPayment is a 400 error rather than
            // defaulting to now, so the client must send a value the server culture can parse.
            if (!momentOfPayment.HasValue)
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Invalid momentOfPayment parameter."));
            
            float mass;
            float weight = float.TryParse(HttpContext.Current.Request.QueryString["mass"], out mass) ? mass : 0;
            // The clamp works as in the other price endpoints: mass=-1 becomes 0 and mass=xyz
            // becomes 0.
            if (weight < 0)
                weight = 0;

            int? currencyID = null;
            int currencyIDTemp;
            if (HttpContext.Current.Request.QueryString["currencyID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["currencyID"].ToString(), out currencyIDTemp))
                currencyID = currencyIDTemp;

            // Unlike the _DSV price call, this call has no trailing flag. The currency stays
            // optional and can reach the data layer as null.
            return new DataLayer.TransportationCosts().GetTransportationPrice_BWS(
                originCountryCode,
                destinationCountryCode,
                weight,
                momentOfPayment.Value,
                currencyID);
        }

        /// <summary>
        /// Lists the transportation costs from Golden Berry for given origin, destination, 
        /// number of palettes and weight.
        /// </summary>
        /// <returns>The matching transportation costs amount.</returns>
        [HttpGet]
        [Route("api/{language_id}/transportationcosts_gld")]
        public float GetTransportationCosts_GLD()
        {
            // This GLD price endpoint uses the origin, destination, payment-moment and mass rules
            // of GetTransportationCosts_BWS and adds a pallet count.
            string originCountryCode;
            if (HttpContext.Current.Request.QueryString["originCountryCode"] != null && !string.IsNullOrWhiteSpace(HttpContext.Current.Request.QueryString["originCountryCode"].ToString()))
                originCountryCode = HttpContext.Current.Request.QueryString["originCountryCode"].ToString();
            else
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "originCountryCode parameter is required."));

            string destinationCountryCode;
            if (HttpContext.Current.Request.QueryString["destinationCountryCode"] != null && !string.IsNullOrWhiteSpace(HttpContext.Current.Request.QueryString["destinationCountryCode"].ToString()))
                destinationCountryCode = HttpContext.Current.Request.QueryString["destinationCountryCode"].ToString();
            else
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "destinationCountryCode parameter is required."));

            DateTime? momentOfPayment = null;
            DateTime momentOfPaymentTemp;
            if (HttpContext.Current.Request.QueryString["momentOfPayment"] != null && DateTime.TryParse(HttpContext.Current.Request.QueryString["momentOfPayment"].ToString(), out momentOfPaymentTemp))
                momentOfPayment = momentOfPaymentTemp;
            // As in the _BWS endpoint, a payment moment is required here, and unreadable text gets
            // the same 400 message as a missing key.
            if (!momentOfPayment.HasValue)
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Invalid momentOfPayment parameter."));

            float mass;
            float weight = float.TryParse(HttpContext.Current.Request.QueryString["mass"], out mass) ? mass : 0;
            if (weight < 0)
                weight = 0;

            // numOfPalettes defaults to 0 when the key is absent or unparseable. That default
            // never goes through the clamp, which applies only to a successfully parsed value.
            int numOfPalettes = 0;
            int temp;
            if (HttpContext.Current.Request.QueryString["numOfPalettes"] != null && int.TryParse(HttpContext.Current.Request.QueryString["numOfPalettes"].ToString(), out temp))
            {
                numOfPalettes = temp;
                // Example: numOfPalettes=-2 becomes 0, numOfPalettes=6 stays 6, and
                // numOfPalettes=six keeps the default 0.
                if (numOfPalettes < 0)
                    numOfPalettes = 0;
            }

            int? currencyID = null;
            int currencyIDTemp;
            if (HttpContext.Current.Request.QueryString["currencyID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["currencyID"].ToString(), out currencyIDTemp))
                currencyID = currencyIDTemp;

            // The pallet count is passed before the weight, which is not the order the values are
            // parsed in. Follow the data-layer signature, not the parsing order, when changing
            // these arguments.
            return new DataLayer.TransportationCosts().GetTransportationPrice_GLD(
                originCountryCode,
                destinationCountryCode,
                numOfPalettes, 
                weight,
                momentOfPayment.Value, 
                currencyID);
        }

        /// <summary>
        /// Gets transportation hub countries for given customer
        /// </summary>
        /// <returns>TransportationHubCountries</returns>
        [HttpGet]
        [Route("api/{language_id}/transportationhubcountries")]
        public TransportationHubCountries GetTransportationHubCountries()
        {
            int? customerID = null;
            int customerIDtemp;
            // An absent key and a value that is not a whole number both leave customerID null.
            // Both cases then produce the same 400 message below.
            if (HttpContext.Current.Request.QueryString["customerID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out customerIDtemp))
                customerID = customerIDtemp;

            if (!customerID.HasValue)
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "customerID parameter is required."));

            // The second argument is always false on this route; the client cannot change it.
            return new DataLayer.TransportationCosts().GetTransportationHubCountries(customerID.Value, false);
        }

        /// <summary>
        /// Updates transportation hub countries for given customer
        /// </summary>
        /// <returns>Boolean</returns>
        [HttpPost]
        [Route("api/{language_id}/transportationhubcountries")]
        public bool UpdateTransportationHubCountries(TransportationHubCountries hubCountries)
        {
            int? customerID = null;
            int customerIDtemp;
            // The customer comes from the query string even though this is a POST; only the
            // request body binds to hubCountries.
            if (HttpContext.Current.Request.QueryString["customerID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out customerIDtemp))
                customerID = customerIDtemp;

            if (!customerID.HasValue)
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "customerID parameter is required."));

            // The body is checked only after the customer ID passes. Both lists must be present,
            // but an empty list passes this check.
            if (hubCountries == null || hubCountries.TransportationOriginCountries == null || hubCountries.DestinationCountries == null)
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Invalid post parameter."));

            // A blank hub country is allowed only when nothing is selected. Example: hub blank and
            // one origin marked isSelected returns false with status 200, and the data layer is
            // never called. Hub blank with every flag false or null goes on to the update. Only
            // entries whose flag is exactly true count as selected.
            if (string.IsNullOrWhiteSpace(hubCountries.TransportationHubCountry) && (hubCountries.TransportationOriginCountries.Where(oc => oc.isSelected == true).Count() > 0 || hubCountries.DestinationCountries.Where(dc => dc.isSelected == true).Count() > 0))
                return false;

            // customerID.Value cannot fail here, because the missing-customer check above has
            // already thrown in that case.
            return new DataLayer.TransportationCosts().UpdateTransportationHubCountries(customerID.Value, hubCountries);
        }

        /// <summary>
        /// Gets organisations for transportation cost items
        /// </summary>
        /// <returns>Organisations</returns>
        [HttpGet]
        [Route("api/{language_id}/transportationcosts/organisations")]
        public List<TransportationOrganisation> GetTransportationOrganisations()
        {
            // No query parameters are read, and this action passes the data layer's list through
            // without filtering it.
            return new DataLayer.TransportationCosts().GetTransportationOrganisations();
        }

        /// <summary>
        /// Gets price lists for transportation cost items
        /// </summary>
        /// <returns>Price Lists</returns>
        [HttpGet]
        [Route("api/{language_id}/transportationcosts/pricelists")]
        public List<TransportationPriceList> GetTransportationPriceLists()
        {
            // history is true only for the text 'true' in any letter case, after ToLower with the
            // current culture. history=TRUE and history=True count as true; history=1, history=yes
            // or no key at all give false.
            bool history = HttpContext.Current.Request.QueryString["history"] != null && HttpContext.Current.Request.QueryString["history"].ToString().ToLower() == "true";

            return new DataLayer.TransportationCosts().GetTransportationPriceLists(history);
        }

        /// <summary>
        /// Gets regions for transportation cost items
        /// </summary>
        /// <returns>Regions</returns>
        [HttpGet]
        [Route("api/{language_id}/transportationcosts/regions")]
        public List<TransportationRegion> GetTransportationRegions()
        {
            return new DataLayer.TransportationCosts().GetTransportationRegions();
        }

        /// <summary>
        /// Gets shipment types for transportation cost items
        /// </summary>
        /// <returns>Shipment Types</returns>
        [HttpGet]
        [Route("api/{language_id}/transportationcosts/shipmenttypes")]
        public List<TransportationShipmentType> GetTransportationShipmentTypes()
        {
            return new DataLayer.TransportationCosts().GetTransportationShipmentTypes();
        }

        /// <summary>
        /// Gets shipment service types for transportation cost items
        /// </summary>
        /// <returns>Shipment Service Types</returns>
        [HttpGet]
        [Route("api/{language_id}/transportationcosts/shipmentservicetypes")]
        public List<TransportationShipmentServiceType> GetTransportationShipmentServiceTypes()
        {
            return new DataLayer.TransportationCosts().GetTransportationShipmentServiceTypes();
        }

        /// <summary>
        /// Gets TransportationPriceDetails
        /// </summary>
        /// <returns>TransportationPriceDetails</returns>
        [HttpGet]
        [Route("api/{language_id}/transportationcosts/pricedetails")]
        public List<TransportationPriceDetail> GetTransportationPriceDetails()
        {
            int? pricelistID = null;
            int pricelistIDtemp;
            // Each of the three identifiers is parsed independently and becomes null when absent
            // or not a whole number. Validation happens only after all three have been read.
            if (HttpContext.Current.Request.QueryString["priceListID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["priceListID"].ToString(), out pricelistIDtemp))
                pricelistID = pricelistIDtemp;

            int? sendingFrom = null;
            int sendingFromtemp;
            if (HttpContext.Current.Request.QueryString["sendingFrom"] != null && int.TryParse(HttpContext.Current.Request.QueryString["sendingFrom"].ToString(), out sendingFromtemp))
                sendingFrom = sendingFromtemp;

            int? sendingTo = null;
            int sendingTotemp;
            if (HttpContext.Current.Request.QueryString["sendingTo"] != null && int.TryParse(HttpContext.Current.Request.QueryString["sendingTo"].ToString(), out sendingTotemp))
                sendingTo = sendingTotemp;

            // The checks run in the order priceListID, sendingFrom, sendingTo, so a request
            // missing the first and the last reports only priceListID. These three checks answer
            // with status 404, not the 400 used by the other parameter checks in this controller.
            if (!pricelistID.HasValue)
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "You must define priceListID parameter"));

            if (!sendingFrom.HasValue)
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "You must define sendingFrom parameter"));

            if (!sendingTo.HasValue)
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.NotFound, "You must define sendingTo parameter"));

            // The nullable values are passed unchanged. Each is known to have a value by this
            // point because the checks above have run.
            return new DataLayer.TransportationCosts().GetTransportationPriceDetails(pricelistID, sendingFrom, sendingTo);
        }

        /// <summary>
        /// Updates TransportationPriceDetail
        /// </summary>
        /// <returns>Boolean</returns>
        [HttpPost]
        [Route("api/{language_id}/transportationcosts/pricedetails/{id}")]
        public bool UpdateTransportationPriceDetails(int id, TransportationPriceDetail tpd)
        {
            // id comes from the route and the record from the body, and they reach the data layer
            // with the record first and id second. None of the field checks made in
            // CreateTransportationPriceDetails run on this path.
            return new DataLayer.TransportationCosts().UpdateTransportationPriceDetails(tpd, id);
        }

        /// <summary>
        /// Creates new TransportationPriceDetail
        /// </summary>
        /// <returns>Boolean</returns>
        [HttpPost]
        [Route("api/{language_id}/transportationcosts/pricedetails")]
        public bool CreateTransportationPriceDetails(TransportationPriceDetail tpd)
        {
            // The checks run in a fixed order and stop at the first failure, so a body missing
            // both PriceListID and Mass reports only PriceListID.
            if (tpd.PriceListID == null)
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "The PriceListID field is required."));

            // Each end of the route can be given either as an ID or as a two-letter code. The
            // request is rejected only when the ID is null and the code is also blank or
            // whitespace. The import methods below always use the code form and leave the IDs
            // unset.
            if (tpd.SendingFromCountryRegionId == null && string.IsNullOrWhiteSpace(tpd.SendingFromCountryRegionCode2))
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Either SendingFromCountryRegionId or SendingFromCountryRegionCode2 field is required."));

            if (tpd.SendingToCountryRegionId == null && string.IsNullOrWhiteSpace(tpd.SendingToCountryRegionCode2))
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Either SendingToCountryRegionId or SendingToCountryRegionCode2 field is required."));

            if (tpd.ShipmentServiceTypeID == null)
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "The ShipmentServiceTypeID field is required."));

            // This null test must come before the Trim comparison below, which would otherwise
            // throw on a missing CalculationType.
            if (tpd.CalculationType == null)
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "The CalculationType field is required."));

            if (tpd.Mass == null)
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "The Mass field is required."));

            // The comparison trims surrounding spaces but is case-sensitive: ' PerKilo ' passes,
            // while 'perkilo' and 'Per Kilo' fail. The record itself is not trimmed, so the spaces
            // are still in CalculationType when it reaches the data layer.
            if (tpd.CalculationType.Trim() != "Interval" && tpd.CalculationType.Trim() != "PerKilo")
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "The CalculationType field must be either 'Interval' or 'PerKilo'."));

            return new DataLayer.TransportationCosts().CreateTransportationPriceDetails(tpd);
        }

        /// <summary>
        /// Deletes TransportationPriceDetail
        /// </summary>
        /// <returns>Boolean</returns>
        [HttpDelete]
        [Route("api/{language_id}/transportationcosts/pricedetails/{id}")]
        public bool DeleteTransportationPriceDetails(int id)
        {
            return new DataLayer.TransportationCosts().DeleteTransportationPriceDetails(id);
        }

        /// <summary>
        /// Imports UPS prices
        /// </summary>
        /// <returns>Number of created entries</returns>
        [HttpPost]
        [Route("api/{language_id}/transportationcosts/import_ups_prices")]
        public int ImportUPSPrices()
        {
            int priceListID = 9; // UPS price list

            // cnt counts only create calls that return true. A failed insert lowers the number
            // returned but does not raise an error or stop the import.
            int cnt = 0;

            // The workbook location is fixed in code and read on the server. The POST carries no
            // file and no parameters, so each call imports whatever workbook is at that location
            // at the time.
            string file = @"C:\Data\Work\EvraFen\UPS Prices Update 2019\2019_UPS_Import.xlsx";
            // The OLE DB connection string sets HDR=YES, so the first row of each sheet supplies
            // the column names used in the queries. It also sets IMEX=1, so columns with mixed
            // content are read as text; that is why every cell goes through Convert.ToString and
            // an explicit parse.
            System.Data.OleDb.OleDbConnection objConn = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + file + ";Extended Properties='Excel 12.0;HDR=YES;IMEX=1;';");

            // The connection is opened once and serves all three Fill calls; it is closed only at
            // the end of the method.
            objConn.Open();

            System.Data.OleDb.OleDbDataAdapter myCommand = new System.Data.OleDb.OleDbDataAdapter();
            var myData = new System.Data.DataSet();
            // One command object serves all three queries. Only CommandText changes, and each new
            // adapter is built after the text for its query has been set.
            System.Data.OleDb.OleDbCommand objCmdSelect = new System.Data.OleDb.OleDbCommand();
            objCmdSelect.Connection = objConn;
            objCmdSelect.CommandType = System.Data.CommandType.Text;

            // Get zones
            objCmdSelect.CommandText = "SELECT [Code], [express saver], [expedited] FROM [Zones$]";
            // The zone sheet maps each country code to a column header in each rate sheet. In OLE
            // DB queries against a workbook, a worksheet is addressed by its name followed by '$'.
            myCommand = new System.Data.OleDb.OleDbDataAdapter(objCmdSelect);
            myData = new System.Data.DataSet();
            myCommand.Fill(myData);

            // Get express saver transportation rates
            objCmdSelect.CommandText = "SELECT [Weight], [1], [2], [3], [4], [41], [42], [5], [6], [61], [7], [8], [9], [10] FROM [ExpressSaver$]";
            // The rate sheet has one row per weight and one column per zone. Zone values in the
            // zone sheet must equal these header texts exactly; for example, a country in zone 41
            // takes its prices from column [41].
            myCommand = new System.Data.OleDb.OleDbDataAdapter(objCmdSelect);
            var myDataTransportationRatesExpressSaver = new System.Data.DataSet();
            myCommand.Fill(myDataTransportationRatesExpressSaver);

            // Get expedited transportation rates
            objCmdSelect.CommandText = "SELECT [Weight], [2], [3], [4], [5], [6] FROM [Expedited$]";
            // The second rate sheet has fewer zone columns. A country whose expedited zone has no
            // column here gets no expedited entries.
            myCommand = new System.Data.OleDb.OleDbDataAdapter(objCmdSelect);
            var myDataTransportationRatesExpedited = new System.Data.DataSet();
            myCommand.Fill(myDataTransportationRatesExpedited);

            int serviceTypeExpressSaver = 4;
            int serviceTypeExpedited = 1;

            // Fill adds one table per successful query, so Tables[0] of each DataSet holds the
            // sheet that its query read.
            if (myData.Tables.Count > 0)
            {
                foreach (DataRow rowZone in myData.Tables[0].Rows)
                {
                    string countryCode = Convert.ToString(rowZone["Code"]);

                    // Only cells of exactly two characters count as country codes. This skips
                    // blank rows, headings and full names: 'DE' is used and 'Germany' is skipped.
                    if (!string.IsNullOrWhiteSpace(countryCode) && countryCode.Length == 2)
                    {
                        string zoneExpressSaver = Convert.ToString(rowZone["express saver"]);

                        // A blank express-saver zone skips only this service. The expedited
                        // section further down still runs for the same country.
                        if (!string.IsNullOrWhiteSpace(zoneExpressSaver) && myDataTransportationRatesExpressSaver.Tables.Count > 0)
                        {
                            var columns = myDataTransportationRatesExpressSaver.Tables[0].Columns;

                            // The whole rate table is scanned again for every country. The number
                            // of entries per service is therefore about the number of countries
                            // times the number of priced weight rows.
                            foreach (DataRow rowTR in myDataTransportationRatesExpressSaver.Tables[0].Rows)
                            {
                                string wValue = Convert.ToString(rowTR["Weight"]);
                                decimal wDec;

                                string calculationType;

                                // Only the exact text '0' marks the per-kilo row, which is stored
                                // with mass 1. Text such as '0.0' goes to TryParse instead and
                                // becomes an Interval entry with mass 0.
                                if (wValue == "0")
                                {
                                    wDec = 1;
                                    calculationType = "PerKilo";
                                }
                                else
                                {
                                    // An unreadable weight ends the scan with break, not continue,
                                    // so no later row is read for this country and service. If the
                                    // fifth row holds a note, only the first four rows produce
                                    // entries.
                                    bool success = decimal.TryParse(wValue, out wDec);
                                    if (!success)
                                        break;
                                    else
                                        calculationType = "Interval";
                                }

                                // If the zone has no matching column, every weight row is skipped
                                // for this country, but the loop still runs over all the rows.
                                if (columns.Contains(zoneExpressSaver))
                                {
                                    string temp = Convert.ToString(rowTR[zoneExpressSaver]);
                                    decimal priceDecimal;

                                    // A blank or non-numeric price also ends the scan with break,
                                    // so a gap in a zone column drops every row below it for that
                                    // country.
                                    bool success = decimal.TryParse(temp, out priceDecimal);
                                    if (!success)
                                        break;

                                    // Origin is fixed to the two-letter code DK, and destination
                                    // is the country from the zone sheet. The record uses the code
                                    // form that the create endpoint accepts in place of region
                                    // IDs.
                                    TransportationPriceDetail tpd = new TransportationPriceDetail()
                                    {
                                        PriceListID = priceListID,
                                        SendingFromCountryRegionCode2 = "DK",
                                        SendingToCountryRegionCode2 = countryCode,
                                        CalculationType = calculationType,
                                        ShipmentServiceTypeID = serviceTypeExpressSaver,
                                        Mass = wDec,
                                        Price = priceDecimal
                                    };

                                    // A fresh data-layer object is made for each entry, and a
                                    // false result is neither retried nor reported.
                                    if (new DataLayer.TransportationCosts().CreateTransportationPriceDetails(tpd))
                                        cnt++;
                                }
                            }
                        }

                        // The expedited pass repeats the same parsing rules against its own rate
                        // sheet and zone column, including break on an unreadable weight or price.
                        string zoneExpedited = Convert.ToString(rowZone["expedited"]);

                        if (!string.IsNullOrWhiteSpace(zoneExpedited) && myDataTransportationRatesExpedited.Tables.Count > 0)
                        {
                            var columns = myDataTransportationRatesExpedited.Tables[0].Columns;

                            foreach (DataRow rowTR in myDataTransportationRatesExpedited.Tables[0].Rows)
                            {
                                string wValue = Convert.ToString(rowTR["Weight"]);
                                decimal wDec;

                                string calculationType;

                                if (wValue == "0")
                                {
                                    wDec = 1;
                                    calculationType = "PerKilo";
                                }
                                else
                                {
                                    bool success = decimal.TryParse(wValue, out wDec);
                                    if (!success)
                                        break;
                                    else
                                        calculationType = "Interval";
                                }

                                if (columns.Contains(zoneExpedited))
                                {
                                    string temp = Convert.ToString(rowTR[zoneExpedited]);
                                    decimal priceDecimal;

                                    bool success = decimal.TryParse(temp, out priceDecimal);
                                    if (!success)
                                        break;

                                    // The only differences from the express-saver record are the
                                    // rate sheet, the zone and the service type ID.
                                    TransportationPriceDetail tpd = new TransportationPriceDetail()
                                    {
                                        PriceListID = priceListID,
                                        SendingFromCountryRegionCode2 = "DK",
                                        SendingToCountryRegionCode2 = countryCode,
                                        CalculationType = calculationType,
                                        ShipmentServiceTypeID = serviceTypeExpedited,
                                        Mass = wDec,
                                        Price = priceDecimal
                                    };

                                    // Example: a country with both zones set and ten readable rows
                                    // in each rate sheet adds up to 20 to cnt.
                                    if (new DataLayer.TransportationCosts().CreateTransportationPriceDetails(tpd))
                                        cnt++;
                                }
                            }
                        }
                    }
                }
            }

            // The create calls above are not handed this connection, so closing it affects only
            // the workbook reads.
            objConn.Close();

            return cnt;
        }

        /// <summary>
        /// Imports TNT prices
        /// </summary>
        /// <returns>Number of created entries</returns>
        [HttpPost]
        [Route("api/{language_id}/transportationcosts/import_tnt_prices")]
        public int ImportTNTPrices()
        {
            int priceListID = 7; // TNT price list 2019

            int cnt = 0;

            string file = @"C:\Data\Work\EvraFen\TNT transportation prices\TNT_Import_Express.xlsx";
            System.Data.OleDb.OleDbConnection objConn = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + file + ";Extended Properties='Excel 12.0;HDR=YES;IMEX=1;';");

            objConn.Open();

            System.Data.OleDb.OleDbDataAdapter myCommand = new System.Data.OleDb.OleDbDataAdapter();
            var myData = new System.Data.DataSet();
            System.Data.OleDb.OleDbCommand objCmdSelect = new System.Data.OleDb.OleDbCommand();

            objCmdSelect.Connection = objConn;
            objCmdSelect.CommandType = System.Data.CommandType.Text;

            // Get zones
            objCmdSelect.CommandText = "SELECT [Code], [Zone] FROM [Zones$]";
            // Each country has a single zone column here, and it is used for every price that
            // country gets.
            myCommand = new System.Data.OleDb.OleDbDataAdapter(objCmdSelect);
            myData = new System.Data.DataSet();
            myCommand.Fill(myData);

            // Get transportation rates
            objCmdSelect.CommandText = "SELECT [Weight], [1], [2], [3], [4], [5], [6], [7], [8], [9], [10], [11] FROM [TNT$]";
            // One sheet holds zone columns 1 to 11 and a Weight column, whose '0' row again marks
            // per-kilo pricing.
            myCommand = new System.Data.OleDb.OleDbDataAdapter(objCmdSelect);
            var myDataTransportationRates = new System.Data.DataSet();
            myCommand.Fill(myDataTransportationRates);

            int serviceType = 6; // Standard

            if (myData.Tables.Count > 0)
            {
                foreach (DataRow rowZone in myData.Tables[0].Rows)
                {
                    string countryCode = Convert.ToString(rowZone["Code"]);

                    if (!string.IsNullOrWhiteSpace(countryCode) && countryCode.Length == 2)
                    {
                        string zone = Convert.ToString(rowZone["Zone"]);
                        
                        if (!string.IsNullOrWhiteSpace(zone) && myDataTransportationRates.Tables.Count > 0)
                        {
                            var columns = myDataTransportationRates.Tables[0].Columns;

                            // As in ImportUPSPrices, every country rescans all weight rows of the
                            // rate table.
                            foreach (DataRow rowTR in myDataTransportationRates.Tables[0].Rows)
                            {
                                string wValue = Convert.ToString(rowTR["Weight"]);
                                decimal wDec;
                                
                                string calculationType;

                                // Same rule as ImportUPSPrices: the exact text '0' gives a PerKilo
                                // entry with mass 1, and any other readable weight gives an
                                // Interval entry.
                                if (wValue == "0")
                                {
                                    wDec = 1;
                                    calculationType = "PerKilo";
                                }
                                else
                                {
                                    bool success = decimal.TryParse(wValue, out wDec);
                                    // An unreadable weight still ends this country's scan with
                                    // break.
                                    if (!success)
                                        break;
                                    else
                                        calculationType = "Interval";
                                }

                                if (columns.Contains(zone))
                                {
                                    string temp = Convert.ToString(rowTR[zone]);

                                    // Unlike ImportUPSPrices, a blank or unreadable price skips
                                    // only its own row with continue. A zone column that lacks
                                    // some weights still yields entries for the rows that are
                                    // filled.
                                    if (string.IsNullOrWhiteSpace(temp))
                                        continue;

                                    decimal priceDecimal;

                                    bool success = decimal.TryParse(temp, out priceDecimal);
                                    if (!success)
                                        continue;

                                    // The record starts with origin CN, and its other fields stay
                                    // the same for the six create calls that follow.
                                    TransportationPriceDetail tpd = new TransportationPriceDetail()
                                    {
                                        PriceListID = priceListID,
                                        SendingToCountryRegionCode2 = countryCode,
                                        CalculationType = calculationType,
                                        ShipmentServiceTypeID = serviceType,
                                        Mass = wDec,
                                        Price = priceDecimal,
                                        SendingFromCountryRegionCode2 = "CN"
                                    };

                                    if (new DataLayer.TransportationCosts().CreateTransportationPriceDetails(tpd))
                                        cnt++;

                                    // The same object is reused, and only its origin code changes
                                    // before each call, so each create sees the origin set just
                                    // before it. Keep every assignment ahead of its call if this
                                    // sequence is edited. The codes C1 to C5 are written as they
                                    // stand.
                                    tpd.SendingFromCountryRegionCode2 = "C1";
                                    if (new DataLayer.TransportationCosts().CreateTransportationPriceDetails(tpd))
                                        cnt++;

                                    tpd.SendingFromCountryRegionCode2 = "C2";
                                    if (new DataLayer.TransportationCosts().CreateTransportationPriceDetails(tpd))
                                        cnt++;

                                    tpd.SendingFromCountryRegionCode2 = "C3";
                                    if (new DataLayer.TransportationCosts().CreateTransportationPriceDetails(tpd))
                                        cnt++;

                                    tpd.SendingFromCountryRegionCode2 = "C4";
                                    if (new DataLayer.TransportationCosts().CreateTransportationPriceDetails(tpd))
                                        cnt++;

                                    tpd.SendingFromCountryRegionCode2 = "C5";
                                    // Example: 3 countries with 4 priced rows each give 12 cells,
                                    // and six calls per cell allow up to 72 added to cnt.
                                    if (new DataLayer.TransportationCosts().CreateTransportationPriceDetails(tpd))
                                        cnt++;
                                }
                            }
                        }
                    }
                }
            }
            
            // The connection closes only after every country has been processed, because the zone
            // and rate tables were already filled into memory before the loops began.
            objConn.Close();

            return cnt;
        }

        /// <summary>
        /// Imports DHL prices from China to Denmark
        /// </summary>
        /// <returns>Number of created entries</returns>
        [HttpPost]
        [Route("api/{language_id}/transportationcosts/import_dhl_prices_china_to_denmark")]
        public int ImportDHLPricesChinaToDenmark()
        {
            int priceListID = 10; // DHL price list 2020

            int cnt = 0;

            string file = @"C:\Data\Work\EvraFen\DHL transportation prices from China 2020\DHL_Import_From_CN_to_DK.xlsx";
            System.Data.OleDb.OleDbConnection objConn = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + file + ";Extended Properties='Excel 12.0;HDR=YES;IMEX=1;';");

            objConn.Open();

            System.Data.OleDb.OleDbDataAdapter myCommand = new System.Data.OleDb.OleDbDataAdapter();
            System.Data.OleDb.OleDbCommand objCmdSelect = new System.Data.OleDb.OleDbCommand();

            objCmdSelect.Connection = objConn;
            objCmdSelect.CommandType = System.Data.CommandType.Text;

            // Get transportation rates
            objCmdSelect.CommandText = "SELECT [Weight], [1] FROM [DHL$]";
            // No zone sheet is read. The single price column [1] serves one fixed destination, so
            // each weight row yields one group of entries.
            myCommand = new System.Data.OleDb.OleDbDataAdapter(objCmdSelect);
            var myDataTransportationRates = new System.Data.DataSet();
            myCommand.Fill(myDataTransportationRates);

            int serviceType = 9; // DHL Express

            // Each row is one weight band; this sheet has no per-kilo row.
            foreach (DataRow rowTR in myDataTransportationRates.Tables[0].Rows)
            {
                string wValue = Convert.ToString(rowTR["Weight"]);
                decimal wDec;
                
                // Every readable weight, including 0, becomes an Interval entry. The first
                // unreadable weight ends the whole loop with break, so no rows below it are
                // imported.
                bool success = decimal.TryParse(wValue, out wDec);
                if (!success)
                    break;

                string calculationType = "Interval";

                string temp = Convert.ToString(rowTR["1"]);

                // A blank price skips the row, and an unreadable price does the same just below;
                // neither stops the loop.
                if (string.IsNullOrWhiteSpace(temp))
                    continue;

                decimal priceDecimal;

                success = decimal.TryParse(temp, out priceDecimal);
                if (!success)
                    continue;

                // Destination is fixed to DK and origin starts at CN. The same object is then sent
                // again with origins C1 to C5, as in ImportTNTPrices.
                TransportationPriceDetail tpd = new TransportationPriceDetail()
                {
                    PriceListID = priceListID,
                    SendingToCountryRegionCode2 = "DK",
                    CalculationType = calculationType,
                    ShipmentServiceTypeID = serviceType,
                    Mass = wDec,
                    Price = priceDecimal,
                    SendingFromCountryRegionCode2 = "CN"
                };

                if (new DataLayer.TransportationCosts().CreateTransportationPriceDetails(tpd))
                    cnt++;

                tpd.SendingFromCountryRegionCode2 = "C1";
                if (new DataLayer.TransportationCosts().CreateTransportationPriceDetails(tpd))
                    cnt++;

                tpd.SendingFromCountryRegionCode2 = "C2";
                if (new DataLayer.TransportationCosts().CreateTransportationPriceDetails(tpd))
                    cnt++;

                tpd.SendingFromCountryRegionCode2 = "C3";
                if (new DataLayer.TransportationCosts().CreateTransportationPriceDetails(tpd))
                    cnt++;

                tpd.SendingFromCountryRegionCode2 = "C4";
                if (new DataLayer.TransportationCosts().CreateTransportationPriceDetails(tpd))
                    cnt++;

                tpd.SendingFromCountryRegionCode2 = "C5";
                // Each priced row adds up to six to cnt; 25 priced rows give at most 150.
                if (new DataLayer.TransportationCosts().CreateTransportationPriceDetails(tpd))
                    cnt++;
            }

            objConn.Close();

            return cnt;
        }

        /// <summary>
        /// Imports DHL prices from China to other countries
        /// </summary>
        /// <returns>Number of created entries</returns>
        [HttpPost]
        [Route("api/{language_id}/transportationcosts/import_dhl_prices_china_to_other")]
        public int ImportDHLPricesChinaToOtherCountries()
        {
            int priceListID = 10; // DHL price list 2020

            int cnt = 0;

            string file = @"C:\Data\Work\EvraFen\DHL transportation prices from China 2020\DHL_Import_From_CN_to_Other.xlsx";
            System.Data.OleDb.OleDbConnection objConn = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + file + ";Extended Properties='Excel 12.0;HDR=YES;IMEX=1;';");

            objConn.Open();

            System.Data.OleDb.OleDbDataAdapter myCommand = new System.Data.OleDb.OleDbDataAdapter();
            var myData = new System.Data.DataSet();
            System.Data.OleDb.OleDbCommand objCmdSelect = new System.Data.OleDb.OleDbCommand();

            objCmdSelect.Connection = objConn;
            objCmdSelect.CommandType = System.Data.CommandType.Text;

            // Get zones
            objCmdSelect.CommandText = "SELECT [Code], [Zone] FROM [Zones$]";
            myCommand = new System.Data.OleDb.OleDbDataAdapter(objCmdSelect);
            myData = new System.Data.DataSet();
            myCommand.Fill(myData);

            // Get transportation rates
            objCmdSelect.CommandText = "SELECT [Weight], [1], [2], [3], [4], [5], [6], [7], [8], [9], [10] FROM [DHL$]";
            // Ten zone columns are read from this workbook's rate sheet, and each country from the
            // zone sheet picks one of them through its Zone cell.
            myCommand = new System.Data.OleDb.OleDbDataAdapter(objCmdSelect);
            var myDataTransportationRates = new System.Data.DataSet();
            myCommand.Fill(myDataTransportationRates);

            int serviceType = 9; // DHL Express

            if (myData.Tables.Count > 0)
            {
                foreach (DataRow rowZone in myData.Tables[0].Rows)
                {
                    string countryCode = Convert.ToString(rowZone["Code"]);

                    // This check runs before the length test and is case-sensitive, so only the
                    // exact upper-case code is skipped; a lower-case 'af' would go on to the
                    // length check.
                    if (countryCode == "AF") // afganistan - skip
                        continue;

                    if (!string.IsNullOrWhiteSpace(countryCode) && countryCode.Length == 2)
                    {
                        string zone = Convert.ToString(rowZone["Zone"]);

                        if (!string.IsNullOrWhiteSpace(zone) && myDataTransportationRates.Tables.Count > 0)
                        {
                            var columns = myDataTransportationRates.Tables[0].Columns;

                            foreach (DataRow rowTR in myDataTransportationRates.Tables[0].Rows)
                            {
                                string wValue = Convert.ToString(rowTR["Weight"]);
                                decimal wDec;
                                
                                // There is no per-kilo row in this sheet either. An unreadable
                                // weight ends this country's scan with break.
                                bool success = decimal.TryParse(wValue, out wDec);
                                if (!success)
                                    break;

                                // calculationType is fixed to Interval inside the column check, so
                                // every entry from this import is an interval price.
                                if (columns.Contains(zone))
                                {
                                    string calculationType = "Interval";

                                    string temp = Convert.ToString(rowTR[zone]);

                                    // Blank and unreadable prices skip just their own row, so
                                    // sparse zone columns still give entries for the filled
                                    // weights.
                                    if (string.IsNullOrWhiteSpace(temp))
                                        continue;

                                    decimal priceDecimal;

                                    success = decimal.TryParse(temp, out priceDecimal);
                                    if (!success)
                                        continue;

                                    // Origin starts at CN and the object is reused for C1 to C5,
                                    // giving six create calls per priced cell. This follows
                                    // ImportDHLPricesChinaToDenmark, but the destination comes
                                    // from the zone sheet.
                                    TransportationPriceDetail tpd = new TransportationPriceDetail()
                                    {
                                        PriceListID = priceListID,
                                        SendingToCountryRegionCode2 = countryCode,
                                        CalculationType = calculationType,
                                        ShipmentServiceTypeID = serviceType,
                                        Mass = wDec,
                                        Price = priceDecimal,
                                        SendingFromCountryRegionCode2 = "CN"
                                    };

                                    if (new DataLayer.TransportationCosts().CreateTransportationPriceDetails(tpd))
                                        cnt++;

                                    tpd.SendingFromCountryRegionCode2 = "C1";
                                    if (new DataLayer.TransportationCosts().CreateTransportationPriceDetails(tpd))
                                        cnt++;

                                    tpd.SendingFromCountryRegionCode2 = "C2";
                                    if (new DataLayer.TransportationCosts().CreateTransportationPriceDetails(tpd))
                                        cnt++;

                                    tpd.SendingFromCountryRegionCode2 = "C3";
                                    if (new DataLayer.TransportationCosts().CreateTransportationPriceDetails(tpd))
                                        cnt++;

                                    tpd.SendingFromCountryRegionCode2 = "C4";
                                    if (new DataLayer.TransportationCosts().CreateTransportationPriceDetails(tpd))
                                        cnt++;

                                    tpd.SendingFromCountryRegionCode2 = "C5";
                                    if (new DataLayer.TransportationCosts().CreateTransportationPriceDetails(tpd))
                                        cnt++;
                                }
                            }
                        }
                    }
                }
            }

            objConn.Close();

            return cnt;
        }

        /// <summary>
        /// Imports BWS transportation prices from Denmark to non-EU countries
        /// </summary>
        /// <returns>Number of created entries</returns>
        [HttpPost]
        [Route("api/{language_id}/transportationcosts/import_bws_prices_denmark_to_noneu")]
        public int ImportBWSPricesDenmarkToNonEUCountries()
        {
            int priceListID = 11; // BWS price list 2020

            int cnt = 0;

            string file = @"C:\Data\Work\EvraFen\Misc\Blue Water Shipping Transportation Prices\BWS_non-EU_Import.xlsx";
            System.Data.OleDb.OleDbConnection objConn = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + file + ";Extended Properties='Excel 12.0;HDR=YES;IMEX=1;';");

            objConn.Open();

            System.Data.OleDb.OleDbDataAdapter myCommand = new System.Data.OleDb.OleDbDataAdapter();
            var myData = new System.Data.DataSet();
            System.Data.OleDb.OleDbCommand objCmdSelect = new System.Data.OleDb.OleDbCommand();

            objCmdSelect.Connection = objConn;
            objCmdSelect.CommandType = System.Data.CommandType.Text;

            // Get zones
            objCmdSelect.CommandText = "SELECT [Code], [Zone] FROM [Zones$]";
            myCommand = new System.Data.OleDb.OleDbDataAdapter(objCmdSelect);
            myData = new System.Data.DataSet();
            myCommand.Fill(myData);

            // Get transportation rates
            objCmdSelect.CommandText = "SELECT [Weight], [5], [6], [7] FROM [BWS$]";
            // Only zone columns 5, 6 and 7 are read. A country with any other zone fails the
            // Contains check and gets no entries; zone '3', for example, yields nothing.
            myCommand = new System.Data.OleDb.OleDbDataAdapter(objCmdSelect);
            var myDataTransportationRates = new System.Data.DataSet();
            myCommand.Fill(myDataTransportationRates);

            int serviceType = 10; // BWS (GN prices)

            if (myData.Tables.Count > 0)
            {
                foreach (DataRow rowZone in myData.Tables[0].Rows)
                {
                    string countryCode = Convert.ToString(rowZone["Code"]);

                    if (!string.IsNullOrWhiteSpace(countryCode) && countryCode.Length == 2)
                    {
                        string zone = Convert.ToString(rowZone["Zone"]);

                        if (!string.IsNullOrWhiteSpace(zone) && myDataTransportationRates.Tables.Count > 0)
                        {
                            var columns = myDataTransportationRates.Tables[0].Columns;

                            foreach (DataRow rowTR in myDataTransportationRates.Tables[0].Rows)
                            {
                                string wValue = Convert.ToString(rowTR["Weight"]);
                                decimal wDec;

                                bool success = decimal.TryParse(wValue, out wDec);
                                // An unreadable weight ends this country's scan, while a blank or
                                // unreadable price further down skips only its own row.
                                if (!success)
                                    break;

                                if (columns.Contains(zone))
                                {
                                    string calculationType = "Interval";

                                    string temp = Convert.ToString(rowTR[zone]);

                                    if (string.IsNullOrWhiteSpace(temp))
                                        continue;

                                    decimal priceDecimal;

                                    success = decimal.TryParse(temp, out priceDecimal);
                                    if (!success)
                                        continue;

                                    // One entry is made per priced cell, with origin fixed to DK;
                                    // there is no loop over extra origin codes here.
                                    TransportationPriceDetail tpd = new TransportationPriceDetail()
                                    {
                                        PriceListID = priceListID,
                                        SendingToCountryRegionCode2 = countryCode,
                                        CalculationType = calculationType,
                                        ShipmentServiceTypeID = serviceType,
                                        Mass = wDec,
                                        Price = priceDecimal,
                                        SendingFromCountryRegionCode2 = "DK"
                                    };

                                    // Example: 10 countries in zones 5 to 7 with 8 priced rows
                                    // each add up to 80 to cnt.
                                    if (new DataLayer.TransportationCosts().CreateTransportationPriceDetails(tpd))
                                        cnt++;
                                }
                            }
                        }
                    }
                }
            }

            objConn.Close();

            return cnt;
        }

        /// <summary>
        /// Imports Goldenberry transportation prices
        /// </summary>
        /// <returns>Number of created entries</returns>
        [HttpPost]
        [Route("api/{language_id}/transportationcosts/import_gld_prices")]
        public int ImportGoldenberryPrices()
        {
            // These fixed masses match the five price columns read below, one mass per column
            // header.
            int weight2 = 2;
            int weight5 = 5;
            int weight10 = 10;
            int weight20 = 20;
            int weight30 = 30;

            int priceListID = 12; // GLD price list 2021

            int cnt = 0;

            string file = @"C:\Data\Work\EvraFen\Misc\Goldenberry Transportation Prices\GLD PL to other countries rates.xlsx";
            System.Data.OleDb.OleDbConnection objConn = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + file + ";Extended Properties='Excel 12.0;HDR=YES;IMEX=1;';");

            objConn.Open();

            System.Data.OleDb.OleDbDataAdapter myCommand = new System.Data.OleDb.OleDbDataAdapter();
            var myData = new System.Data.DataSet();
            System.Data.OleDb.OleDbCommand objCmdSelect = new System.Data.OleDb.OleDbCommand();

            objCmdSelect.Connection = objConn;
            objCmdSelect.CommandType = System.Data.CommandType.Text;
            
            // In this sheet each row is a country rather than a weight, and it holds its five
            // prices directly, so no zone lookup is needed.
            objCmdSelect.CommandText = "SELECT [CountryCode], [2kg], [5kg], [10kg], [20kg], [30kg] FROM [GLD$]";
            myCommand = new System.Data.OleDb.OleDbDataAdapter(objCmdSelect);
            myData = new System.Data.DataSet();
            myCommand.Fill(myData);

            int serviceType = 12; // GLD 6 pallets

            if (myData.Tables.Count > 0)
            {
                foreach (DataRow rowZone in myData.Tables[0].Rows)
                {
                    string countryCode = Convert.ToString(rowZone["CountryCode"]);

                    // The two-character filter still applies, so heading and blank rows are
                    // skipped before any price is parsed.
                    if (!string.IsNullOrWhiteSpace(countryCode) && countryCode.Length == 2)
                    {
                        // The five cells are read as text for decimal.Parse below, which throws on
                        // a blank or non-numeric cell. That ends the request with an error, and
                        // this method does not undo the entries already created for earlier
                        // countries.
                        string val2 = Convert.ToString(rowZone["2kg"]);
                        string val5 = Convert.ToString(rowZone["5kg"]);
                        string val10 = Convert.ToString(rowZone["10kg"]);
                        string val20 = Convert.ToString(rowZone["20kg"]);
                        string val30 = Convert.ToString(rowZone["30kg"]);
                        
                        // Each mass gets its own Interval record with origin PL, so a country with
                        // five readable prices adds up to five entries, and 20 countries add at
                        // most 100.
                        TransportationPriceDetail tpd = new TransportationPriceDetail()
                        {
                            PriceListID = priceListID,
                            SendingToCountryRegionCode2 = countryCode,
                            CalculationType = "Interval",
                            ShipmentServiceTypeID = serviceType,
                            Mass = weight2,
                            Price = decimal.Parse(val2),
                            SendingFromCountryRegionCode2 = "PL"
                        };

                        if (new DataLayer.TransportationCosts().CreateTransportationPriceDetails(tpd))
                            cnt++;

                        // Unlike the reused object in ImportTNTPrices, a new record is built for
                        // each call, so no field value carries over from the previous entry.
                        tpd = new TransportationPriceDetail()
                        {
                            PriceListID = priceListID,
                            SendingToCountryRegionCode2 = countryCode,
                            CalculationType = "Interval",
                            ShipmentServiceTypeID = serviceType,
                            Mass = weight5,
                            Price = decimal.Parse(val5),
                            SendingFromCountryRegionCode2 = "PL"
                        };

                        if (new DataLayer.TransportationCosts().CreateTransportationPriceDetails(tpd))
                            cnt++;

                        tpd = new TransportationPriceDetail()
                        {
                            PriceListID = priceListID,
                            SendingToCountryRegionCode2 = countryCode,
                            CalculationType = "Interval",
                            ShipmentServiceTypeID = serviceType,
                            Mass = weight10,
                            Price = decimal.Parse(val10),
                            SendingFromCountryRegionCode2 = "PL"
                        };

                        if (new DataLayer.TransportationCosts().CreateTransportationPriceDetails(tpd))
                            cnt++;

                        tpd = new TransportationPriceDetail()
                        {
                            PriceListID = priceListID,
                            SendingToCountryRegionCode2 = countryCode,
                            CalculationType = "Interval",
                            ShipmentServiceTypeID = serviceType,
                            Mass = weight20,
                            Price = decimal.Parse(val20),
                            SendingFromCountryRegionCode2 = "PL"
                        };

                        if (new DataLayer.TransportationCosts().CreateTransportationPriceDetails(tpd))
                            cnt++;

                        tpd = new TransportationPriceDetail()
                        {
                            PriceListID = priceListID,
                            SendingToCountryRegionCode2 = countryCode,
                            CalculationType = "Interval",
                            ShipmentServiceTypeID = serviceType,
                            Mass = weight30,
                            Price = decimal.Parse(val30),
                            SendingFromCountryRegionCode2 = "PL"
                        };

                        if (new DataLayer.TransportationCosts().CreateTransportationPriceDetails(tpd))
                            cnt++;
                    }
                }
            }

            objConn.Close();

            return cnt;
        }

        /// <summary>
        /// Imports DSV zones for parcel
        /// </summary>
        /// <returns>Number of created entries</returns>
        [HttpPost]
        [Route("api/{language_id}/transportationcosts/dsv_parcel_zones")]
        public int ImportDSVParcelZones()
        {
            int priceListID = 13; // DSV price list 2022

            int cnt = 0;

            string file = @"C:\Data\Work\EvraFen\Misc\DSV transportation prices 2021\DSV_ImportPrices.xlsx";
            System.Data.OleDb.OleDbConnection objConn = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + file + ";Extended Properties='Excel 12.0;HDR=YES;IMEX=1;';");

            objConn.Open();

            System.Data.OleDb.OleDbDataAdapter myCommand = new System.Data.OleDb.OleDbDataAdapter();
            var myData = new System.Data.DataSet();
            System.Data.OleDb.OleDbCommand objCmdSelect = new System.Data.OleDb.OleDbCommand();

            objCmdSelect.Connection = objConn;
            objCmdSelect.CommandType = System.Data.CommandType.Text;

            // The Parcel sheet gives each country its export zone. The same sheet also holds the
            // weight columns read by ImportDSVParcelRates.
            objCmdSelect.CommandText = "SELECT [Code], [Export Zone] FROM [Parcel$]";
            myCommand = new System.Data.OleDb.OleDbDataAdapter(objCmdSelect);
            myData = new System.Data.DataSet();
            myCommand.Fill(myData);

            if (myData.Tables.Count > 0)
            {
                foreach (DataRow rowZone in myData.Tables[0].Rows)
                {
                    string countryCode = Convert.ToString(rowZone["Code"]);

                    if (!string.IsNullOrWhiteSpace(countryCode) && countryCode.Length == 2)
                    {
                        // int.Parse throws on a blank or non-integer zone. Every row with a
                        // two-character code must carry a whole-number zone, or the request fails
                        // at that row and the zones created for earlier rows remain.
                        int expZone = int.Parse(Convert.ToString(rowZone["Export Zone"]));

                        // Only ExportZone is set, and ImportZone keeps the model's default value.
                        // Every row of this import gets zone type 3.
                        TransportationZone tz = new TransportationZone()
                        {
                            PriceListID = priceListID,
                            TransportationZoneTypeID = 3,
                            CountryRegionCode2 = countryCode,
                            ExportZone = expZone
                        };

                        // Each country gets at most one zone record, so cnt can never exceed the
                        // number of two-character codes in the sheet.
                        if (new DataLayer.TransportationCosts().CreateTransportationZone(tz))
                            cnt++;
                    }
                }
            }

            objConn.Close();

            return cnt;
        }

        /// <summary>
        /// Imports DSV rates for parcel
        /// </summary>
        /// <returns>Number of created entries</returns>
        [HttpPost]
        [Route("api/{language_id}/transportationcosts/dsv_parcel_rates")]
        public int ImportDSVParcelRates()
        {
            // The seven masses match the 2 KG to 30 KG column headers read below.
            int weight2 = 2;
            int weight5 = 5;
            int weight10 = 10;
            int weight15 = 15;
            int weight20 = 20;
            int weight25 = 25;
            int weight30 = 30;

            int priceListID = 13; // DSV price list 2022

            int cnt = 0;

            string file = @"C:\Data\Work\EvraFen\Misc\DSV transportation prices 2021\DSV_ImportPrices.xlsx";
            System.Data.OleDb.OleDbConnection objConn = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + file + ";Extended Properties='Excel 12.0;HDR=YES;IMEX=1;';");

            objConn.Open();

            System.Data.OleDb.OleDbDataAdapter myCommand = new System.Data.OleDb.OleDbDataAdapter();
            var myData = new System.Data.DataSet();
            System.Data.OleDb.OleDbCommand objCmdSelect = new System.Data.OleDb.OleDbCommand();

            objCmdSelect.Connection = objConn;
            objCmdSelect.CommandType = System.Data.CommandType.Text;

            // This reads the same Parcel sheet as ImportDSVParcelZones but different columns. Each
            // row becomes rates keyed by its Export Zone, not by a country.
            objCmdSelect.CommandText = objCmdSelect.CommandText = "SELECT [Export Zone], [2 KG], [5 KG], [10 KG], [15 KG], [20 KG], [25 KG], [30 KG] FROM [Parcel$]";
            myCommand = new System.Data.OleDb.OleDbDataAdapter(objCmdSelect);
            myData = new System.Data.DataSet();
            myCommand.Fill(myData);

            if (myData.Tables.Count > 0)
            {
                // There is no country-code filter here. Every row must hold a whole-number Export
                // Zone and seven numeric prices, otherwise int.Parse or decimal.Parse throws and
                // the import stops at that row.
                foreach (DataRow rowZone in myData.Tables[0].Rows)
                {
                    string val2 = Convert.ToString(rowZone["2 KG"]);
                    string val5 = Convert.ToString(rowZone["5 KG"]);
                    string val10 = Convert.ToString(rowZone["10 KG"]);
                    string val15 = Convert.ToString(rowZone["15 KG"]);
                    string val20 = Convert.ToString(rowZone["20 KG"]);
                    string val25 = Convert.ToString(rowZone["25 KG"]);
                    string val30 = Convert.ToString(rowZone["30 KG"]);

                    // Each row is processed on its own, so two rows with the same Export Zone each
                    // make seven create calls for that zone. Whether duplicates get stored is up
                    // to CreateTransportationRate.
                    int zone = int.Parse(Convert.ToString(rowZone["Export Zone"]));

                    // Each row gives seven rates, one per mass from 2 to 30, all with service type
                    // 13 and currency 2. A row in zone 4 yields zone-4 rates at masses 2, 5, 10,
                    // 15, 20, 25 and 30.
                    TransportationRate tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 13, // Parcel
                        Zone = zone,
                        Mass = weight2,
                        Rate = decimal.Parse(val2),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 13, // Parcel
                        Zone = zone,
                        Mass = weight5,
                        Rate = decimal.Parse(val5),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 13, // Parcel
                        Zone = zone,
                        Mass = weight10,
                        Rate = decimal.Parse(val10),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 13, // Parcel
                        Zone = zone,
                        Mass = weight15,
                        Rate = decimal.Parse(val15),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 13, // Parcel
                        Zone = zone,
                        Mass = weight20,
                        Rate = decimal.Parse(val20),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 13, // Parcel
                        Zone = zone,
                        Mass = weight25,
                        Rate = decimal.Parse(val25),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 13, // Parcel
                        Zone = zone,
                        Mass = weight30,
                        Rate = decimal.Parse(val30),
                        CurrencyID = 2 // DKK
                    };

                    // A fully readable row adds up to seven to cnt.
                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;
                }
            }

            objConn.Close();

            return cnt;
        }

        /// <summary>
        /// Imports DSV zones for sea
        /// </summary>
        /// <returns>Number of created entries</returns>
        [HttpPost]
        [Route("api/{language_id}/transportationcosts/dsv_x_zones")]
        public int ImportDSVXZones()
        {
            int priceListID = 13; // DSV price list 2022

            int cnt = 0;

            string file = @"C:\Data\Work\EvraFen\Misc\DSV transportation prices 2021\DSV_ImportPrices.xlsx";
            System.Data.OleDb.OleDbConnection objConn = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + file + ";Extended Properties='Excel 12.0;HDR=YES;IMEX=1;';");

            objConn.Open();

            System.Data.OleDb.OleDbDataAdapter myCommand = new System.Data.OleDb.OleDbDataAdapter();
            var myData = new System.Data.DataSet();
            System.Data.OleDb.OleDbCommand objCmdSelect = new System.Data.OleDb.OleDbCommand();

            objCmdSelect.Connection = objConn;
            objCmdSelect.CommandType = System.Data.CommandType.Text;

            // The XZones sheet holds a single zone per country.
            objCmdSelect.CommandText = "SELECT [Code], [Zone] FROM [XZones$]";
            myCommand = new System.Data.OleDb.OleDbDataAdapter(objCmdSelect);
            myData = new System.Data.DataSet();
            myCommand.Fill(myData);

            if (myData.Tables.Count > 0)
            {
                foreach (DataRow rowZone in myData.Tables[0].Rows)
                {
                    string countryCode = Convert.ToString(rowZone["Code"]);

                    if (!string.IsNullOrWhiteSpace(countryCode) && countryCode.Length == 2)
                    {
                        // The zone must be a whole number. A blank cell or any other text throws
                        // here, unlike ImportDSVEIZones, which turns unreadable zones into null.
                        int zone = int.Parse(Convert.ToString(rowZone["Zone"]));

                        // Zone type 1 stores the same number as both export and import zone, so
                        // zone 3 gives ExportZone 3 and ImportZone 3.
                        TransportationZone tz = new TransportationZone()
                        {
                            PriceListID = priceListID,
                            TransportationZoneTypeID = 1,
                            CountryRegionCode2 = countryCode,
                            ExportZone = zone,
                            ImportZone = zone
                        };

                        if (new DataLayer.TransportationCosts().CreateTransportationZone(tz))
                            cnt++;
                    }
                }
            }

            objConn.Close();

            return cnt;
        }

        /// <summary>
        /// Imports DSV rates for sea
        /// </summary>
        /// <returns>Number of created entries</returns>
        [HttpPost]
        [Route("api/{language_id}/transportationcosts/dsv_x_rates")]
        public int ImportDSVXRates()
        {
            int priceListID = 13; // DSV price list 2022

            int cnt = 0;

            string file = @"C:\Data\Work\EvraFen\Misc\DSV transportation prices 2021\DSV_ImportPrices.xlsx";
            System.Data.OleDb.OleDbConnection objConn = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + file + ";Extended Properties='Excel 12.0;HDR=YES;IMEX=1;';");

            objConn.Open();

            System.Data.OleDb.OleDbDataAdapter myCommand = new System.Data.OleDb.OleDbDataAdapter();
            var myData = new System.Data.DataSet();
            System.Data.OleDb.OleDbCommand objCmdSelect = new System.Data.OleDb.OleDbCommand();

            objCmdSelect.Connection = objConn;
            objCmdSelect.CommandType = System.Data.CommandType.Text;

            // Rows are weights and columns 1 to 9 are zones. The zone of each rate comes from the
            // column it was read from, not from a cell value.
            objCmdSelect.CommandText = objCmdSelect.CommandText = "SELECT [Weight], [1], [2], [3], [4], [5], [6], [7], [8], [9] FROM [XRates$]";
            myCommand = new System.Data.OleDb.OleDbDataAdapter(objCmdSelect);
            myData = new System.Data.DataSet();
            myCommand.Fill(myData);

            if (myData.Tables.Count > 0)
            {
                foreach (DataRow rowZone in myData.Tables[0].Rows)
                {
                    string val1 = Convert.ToString(rowZone["1"]);
                    string val2 = Convert.ToString(rowZone["2"]);
                    string val3 = Convert.ToString(rowZone["3"]);
                    string val4 = Convert.ToString(rowZone["4"]);
                    string val5 = Convert.ToString(rowZone["5"]);
                    string val6 = Convert.ToString(rowZone["6"]);
                    string val7 = Convert.ToString(rowZone["7"]);
                    string val8 = Convert.ToString(rowZone["8"]);
                    string val9 = Convert.ToString(rowZone["9"]);

                    // The weight and all nine prices go through Parse, so any blank cell in a row
                    // throws and ends the import at that row.
                    decimal weight = decimal.Parse(Convert.ToString(rowZone["Weight"]));
                    
                    // Each row gives nine rates, zones 1 to 9, at the row's mass; a row with
                    // weight 100 creates nine rates, each with mass 100. These zone numbers are
                    // the same kind of integer that ImportDSVXZones stores for each country under
                    // price list 13.
                    TransportationRate tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 16, // X
                        Zone = 1,
                        Mass = weight,
                        Rate = decimal.Parse(val1),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 16, // X
                        Zone = 2,
                        Mass = weight,
                        Rate = decimal.Parse(val2),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 16, // X
                        Zone = 3,
                        Mass = weight,
                        Rate = decimal.Parse(val3),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 16, // X
                        Zone = 4,
                        Mass = weight,
                        Rate = decimal.Parse(val4),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 16, // X
                        Zone = 5,
                        Mass = weight,
                        Rate = decimal.Parse(val5),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 16, // X
                        Zone = 6,
                        Mass = weight,
                        Rate = decimal.Parse(val6),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 16, // X
                        Zone = 7,
                        Mass = weight,
                        Rate = decimal.Parse(val7),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 16, // X
                        Zone = 8,
                        Mass = weight,
                        Rate = decimal.Parse(val8),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 16, // X
                        Zone = 9,
                        Mass = weight,
                        Rate = decimal.Parse(val9),
                        CurrencyID = 2 // DKK
                    };

                    // A fully readable row adds up to nine to cnt.
                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;
                }
            }

            objConn.Close();

            return cnt;
        }

        /// <summary>
        /// Imports DSV export and import zones for sea
        /// </summary>
        /// <returns>Number of created entries</returns>
        [HttpPost]
        [Route("api/{language_id}/transportationcosts/dsv_ei_zones")]
        public int ImportDSVEIZones()
        {
            int priceListID = 13; // DSV price list 2022

            int cnt = 0;

            string file = @"C:\Data\Work\EvraFen\Misc\DSV transportation prices 2021\DSV_ImportPrices.xlsx";
            System.Data.OleDb.OleDbConnection objConn = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + file + ";Extended Properties='Excel 12.0;HDR=YES;IMEX=1;';");

            objConn.Open();

            System.Data.OleDb.OleDbDataAdapter myCommand = new System.Data.OleDb.OleDbDataAdapter();
            var myData = new System.Data.DataSet();
            System.Data.OleDb.OleDbCommand objCmdSelect = new System.Data.OleDb.OleDbCommand();

            objCmdSelect.Connection = objConn;
            objCmdSelect.CommandType = System.Data.CommandType.Text;

            // This sheet gives each country separate export and import zones.
            objCmdSelect.CommandText = "SELECT [Code], [Export Zone], [Import Zone] FROM [EIZones$]";
            myCommand = new System.Data.OleDb.OleDbDataAdapter(objCmdSelect);
            myData = new System.Data.DataSet();
            myCommand.Fill(myData);

            if (myData.Tables.Count > 0)
            {
                foreach (DataRow rowZone in myData.Tables[0].Rows)
                {
                    string countryCode = Convert.ToString(rowZone["Code"]);

                    if (!string.IsNullOrWhiteSpace(countryCode) && countryCode.Length == 2)
                    {
                        int? importZone;
                        // Any parse failure, including a blank cell, is caught and stored as null,
                        // so a country can end up with only one of the two zones.
                        try
                        {
                            importZone = int.Parse(Convert.ToString(rowZone["Import Zone"]));
                        }
                        catch
                        {
                            importZone = null;
                        }

                        int? exportZone;
                        try
                        {
                            // Example: Export Zone 3 with a blank Import Zone gives ExportZone 3
                            // and ImportZone null, and the row is still created.
                            exportZone = int.Parse(Convert.ToString(rowZone["Export Zone"]));
                        }
                        catch
                        {
                            exportZone = null;
                        }

                        // Zone type 2 sets these rows apart from the types 1 and 3 written by the
                        // other zone imports for price list 13.
                        TransportationZone tz = new TransportationZone()
                        {
                            PriceListID = priceListID,
                            TransportationZoneTypeID = 2,
                            CountryRegionCode2 = countryCode,
                            ExportZone = exportZone,
                            ImportZone = importZone
                        };

                        if (new DataLayer.TransportationCosts().CreateTransportationZone(tz))
                            cnt++;
                    }
                }
            }

            objConn.Close();

            return cnt;
        }

        /// <summary>
        /// Imports DSV export rates for sea
        /// </summary>
        /// <returns>Number of created entries</returns>
        [HttpPost]
        [Route("api/{language_id}/transportationcosts/dsv_export_rates")]
        public int ImportDSVExportRates()
        {
            int priceListID = 13; // DSV price list 2022

            int cnt = 0;

            string file = @"C:\Data\Work\EvraFen\Misc\DSV transportation prices 2021\DSV_ImportPrices.xlsx";
            System.Data.OleDb.OleDbConnection objConn = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + file + ";Extended Properties='Excel 12.0;HDR=YES;IMEX=1;';");

            objConn.Open();

            System.Data.OleDb.OleDbDataAdapter myCommand = new System.Data.OleDb.OleDbDataAdapter();
            var myData = new System.Data.DataSet();
            System.Data.OleDb.OleDbCommand objCmdSelect = new System.Data.OleDb.OleDbCommand();

            objCmdSelect.Connection = objConn;
            objCmdSelect.CommandType = System.Data.CommandType.Text;

            // The layout matches the XRates import, but the Export sheet has ten zone columns.
            objCmdSelect.CommandText = objCmdSelect.CommandText = "SELECT [Weight], [1], [2], [3], [4], [5], [6], [7], [8], [9], [10] FROM [Export$]";
            myCommand = new System.Data.OleDb.OleDbDataAdapter(objCmdSelect);
            myData = new System.Data.DataSet();
            myCommand.Fill(myData);

            if (myData.Tables.Count > 0)
            {
                foreach (DataRow rowZone in myData.Tables[0].Rows)
                {
                    string val1 = Convert.ToString(rowZone["1"]);
                    string val2 = Convert.ToString(rowZone["2"]);
                    string val3 = Convert.ToString(rowZone["3"]);
                    string val4 = Convert.ToString(rowZone["4"]);
                    string val5 = Convert.ToString(rowZone["5"]);
                    string val6 = Convert.ToString(rowZone["6"]);
                    string val7 = Convert.ToString(rowZone["7"]);
                    string val8 = Convert.ToString(rowZone["8"]);
                    string val9 = Convert.ToString(rowZone["9"]);
                    string val10 = Convert.ToString(rowZone["10"]);

                    // A blank weight or any blank price throws, as in the other rate imports for
                    // this price list.
                    decimal weight = decimal.Parse(Convert.ToString(rowZone["Weight"]));

                    // Each row gives ten rates, one for each zone 1 to 10, at the row's mass; a
                    // fully readable row adds up to ten to cnt.
                    TransportationRate tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 15, // Export
                        Zone = 1,
                        Mass = weight,
                        Rate = decimal.Parse(val1),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 15, // Export
                        Zone = 2,
                        Mass = weight,
                        Rate = decimal.Parse(val2),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 15, // Export
                        Zone = 3,
                        Mass = weight,
                        Rate = decimal.Parse(val3),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 15, // Export
                        Zone = 4,
                        Mass = weight,
                        Rate = decimal.Parse(val4),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 15, // Export
                        Zone = 5,
                        Mass = weight,
                        Rate = decimal.Parse(val5),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 15, // Export
                        Zone = 6,
                        Mass = weight,
                        Rate = decimal.Parse(val6),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 15, // Export
                        Zone = 7,
                        Mass = weight,
                        Rate = decimal.Parse(val7),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 15, // Export
                        Zone = 8,
                        Mass = weight,
                        Rate = decimal.Parse(val8),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 15, // Export
                        Zone = 9,
                        Mass = weight,
                        Rate = decimal.Parse(val9),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 15, // Export
                        Zone = 10,
                        Mass = weight,
                        Rate = decimal.Parse(val10),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;
                }
            }

            objConn.Close();

            return cnt;
        }

        /// <summary>
        /// Imports DSV export eco rates for sea
        /// </summary>
        /// <returns>Number of created entries</returns>
        [HttpPost]
        [Route("api/{language_id}/transportationcosts/dsv_export_eco_rates")]
        public int ImportDSVExportEcoRates()
        {
            int priceListID = 13; // DSV price list 2022

            int cnt = 0;

            string file = @"C:\Data\Work\EvraFen\Misc\DSV transportation prices 2021\DSV_ImportPrices.xlsx";
            System.Data.OleDb.OleDbConnection objConn = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + file + ";Extended Properties='Excel 12.0;HDR=YES;IMEX=1;';");

            objConn.Open();

            System.Data.OleDb.OleDbDataAdapter myCommand = new System.Data.OleDb.OleDbDataAdapter();
            var myData = new System.Data.DataSet();
            System.Data.OleDb.OleDbCommand objCmdSelect = new System.Data.OleDb.OleDbCommand();

            objCmdSelect.Connection = objConn;
            objCmdSelect.CommandType = System.Data.CommandType.Text;

            // Same ten-zone layout as ImportDSVExportRates, read from the ExportEco sheet and
            // stored under service type 14.
            objCmdSelect.CommandText = objCmdSelect.CommandText = "SELECT [Weight], [1], [2], [3], [4], [5], [6], [7], [8], [9], [10] FROM [ExportEco$]";
            myCommand = new System.Data.OleDb.OleDbDataAdapter(objCmdSelect);
            myData = new System.Data.DataSet();
            myCommand.Fill(myData);

            if (myData.Tables.Count > 0)
            {
                foreach (DataRow rowZone in myData.Tables[0].Rows)
                {
                    string val1 = Convert.ToString(rowZone["1"]);
                    string val2 = Convert.ToString(rowZone["2"]);
                    string val3 = Convert.ToString(rowZone["3"]);
                    string val4 = Convert.ToString(rowZone["4"]);
                    string val5 = Convert.ToString(rowZone["5"]);
                    string val6 = Convert.ToString(rowZone["6"]);
                    string val7 = Convert.ToString(rowZone["7"]);
                    string val8 = Convert.ToString(rowZone["8"]);
                    string val9 = Convert.ToString(rowZone["9"]);
                    string val10 = Convert.ToString(rowZone["10"]);

                    // The weight becomes the Mass of all ten rates built from this row.
                    decimal weight = decimal.Parse(Convert.ToString(rowZone["Weight"]));

                    // Example: a row with weight 50 yields ten rates at mass 50 for zones 1 to 10,
                    // all in currency 2.
                    TransportationRate tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 14, // Export eco
                        Zone = 1,
                        Mass = weight,
                        Rate = decimal.Parse(val1),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 14, // Export eco
                        Zone = 2,
                        Mass = weight,
                        Rate = decimal.Parse(val2),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 14, // Export eco
                        Zone = 3,
                        Mass = weight,
                        Rate = decimal.Parse(val3),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 14, // Export eco
                        Zone = 4,
                        Mass = weight,
                        Rate = decimal.Parse(val4),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 14, // Export eco
                        Zone = 5,
                        Mass = weight,
                        Rate = decimal.Parse(val5),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 14, // Export eco
                        Zone = 6,
                        Mass = weight,
                        Rate = decimal.Parse(val6),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 14, // Export eco
                        Zone = 7,
                        Mass = weight,
                        Rate = decimal.Parse(val7),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 14, // Export eco
                        Zone = 8,
                        Mass = weight,
                        Rate = decimal.Parse(val8),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 14, // Export eco
                        Zone = 9,
                        Mass = weight,
                        Rate = decimal.Parse(val9),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 14, // Export eco
                        Zone = 10,
                        Mass = weight,
                        Rate = decimal.Parse(val10),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;
                }
            }

            objConn.Close();

            return cnt;
        }

        /// <summary>
        /// Imports DSV import eco rates for sea
        /// </summary>
        /// <returns>Number of created entries</returns>
        [HttpPost]
        [Route("api/{language_id}/transportationcosts/dsv_import_eco_rates")]
        public int ImportDSVImportEcoRates()
        {
            int priceListID = 13; // DSV price list 2022

            int cnt = 0;

            string file = @"C:\Data\Work\EvraFen\Misc\DSV transportation prices 2021\DSV_ImportPrices.xlsx";
            System.Data.OleDb.OleDbConnection objConn = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + file + ";Extended Properties='Excel 12.0;HDR=YES;IMEX=1;';");

            objConn.Open();

            System.Data.OleDb.OleDbDataAdapter myCommand = new System.Data.OleDb.OleDbDataAdapter();
            var myData = new System.Data.DataSet();
            System.Data.OleDb.OleDbCommand objCmdSelect = new System.Data.OleDb.OleDbCommand();

            objCmdSelect.Connection = objConn;
            objCmdSelect.CommandType = System.Data.CommandType.Text;

            // This sheet has fourteen zone columns, the widest rate table in this controller, and
            // its rates are stored under service type 17.
            objCmdSelect.CommandText = objCmdSelect.CommandText = "SELECT [Weight], [1], [2], [3], [4], [5], [6], [7], [8], [9], [10], [11], [12], [13], [14] FROM [ImportEco$]";
            myCommand = new System.Data.OleDb.OleDbDataAdapter(objCmdSelect);
            myData = new System.Data.DataSet();
            myCommand.Fill(myData);

            if (myData.Tables.Count > 0)
            {
                foreach (DataRow rowZone in myData.Tables[0].Rows)
                {
                    string val1 = Convert.ToString(rowZone["1"]);
                    string val2 = Convert.ToString(rowZone["2"]);
                    string val3 = Convert.ToString(rowZone["3"]);
                    string val4 = Convert.ToString(rowZone["4"]);
                    string val5 = Convert.ToString(rowZone["5"]);
                    string val6 = Convert.ToString(rowZone["6"]);
                    string val7 = Convert.ToString(rowZone["7"]);
                    string val8 = Convert.ToString(rowZone["8"]);
                    string val9 = Convert.ToString(rowZone["9"]);
                    string val10 = Convert.ToString(rowZone["10"]);
                    string val11 = Convert.ToString(rowZone["11"]);
                    string val12 = Convert.ToString(rowZone["12"]);
                    string val13 = Convert.ToString(rowZone["13"]);
                    string val14 = Convert.ToString(rowZone["14"]);

                    // A row with a blank or non-numeric weight ends the import with an error, and
                    // the rates created for earlier rows remain.
                    decimal weight = decimal.Parse(Convert.ToString(rowZone["Weight"]));

                    // Each row gives fourteen rates, zones 1 to 14, so 10 readable rows add up to
                    // 140 to cnt.
                    TransportationRate tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 17, // Import eco
                        Zone = 1,
                        Mass = weight,
                        Rate = decimal.Parse(val1),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 17, // Import eco
                        Zone = 2,
                        Mass = weight,
                        Rate = decimal.Parse(val2),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 17, // Import eco
                        Zone = 3,
                        Mass = weight,
                        Rate = decimal.Parse(val3),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 17, // Import eco
                        Zone = 4,
                        Mass = weight,
                        Rate = decimal.Parse(val4),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 17, // Import eco
                        Zone = 5,
                        Mass = weight,
                        Rate = decimal.Parse(val5),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 17, // Import eco
                        Zone = 6,
                        Mass = weight,
                        Rate = decimal.Parse(val6),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 17, // Import eco
                        Zone = 7,
                        Mass = weight,
                        Rate = decimal.Parse(val7),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 17, // Import eco
                        Zone = 8,
                        Mass = weight,
                        Rate = decimal.Parse(val8),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 17, // Import eco
                        Zone = 9,
                        Mass = weight,
                        Rate = decimal.Parse(val9),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 17, // Import eco
                        Zone = 10,
                        Mass = weight,
                        Rate = decimal.Parse(val10),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 17, // Import eco
                        Zone = 11,
                        Mass = weight,
                        Rate = decimal.Parse(val11),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 17, // Import eco
                        Zone = 12,
                        Mass = weight,
                        Rate = decimal.Parse(val12),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 17, // Import eco
                        Zone = 13,
                        Mass = weight,
                        Rate = decimal.Parse(val13),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 17, // Import eco
                        Zone = 14,
                        Mass = weight,
                        Rate = decimal.Parse(val14),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;
                }
            }

            objConn.Close();

            return cnt;
        }

        /// <summary>
        /// Imports BWS transportation zones
        /// </summary>
        /// <returns>Number of created entries</returns>
        [HttpPost]
        [Route("api/{language_id}/transportationcosts/bws_zones")]
        public int ImportBWSZones()
        {
            int priceListID = 14; // BWS price list 2022

            int cnt = 0;

            string file = @"C:\Data\Work\EvraFen\Misc\BWS (GN ISPs) transportation prices 2021\New BWS rates.xlsx";
            System.Data.OleDb.OleDbConnection objConn = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + file + ";Extended Properties='Excel 12.0;HDR=YES;IMEX=1;';");

            objConn.Open();

            System.Data.OleDb.OleDbDataAdapter myCommand = new System.Data.OleDb.OleDbDataAdapter();
            var myData = new System.Data.DataSet();
            System.Data.OleDb.OleDbCommand objCmdSelect = new System.Data.OleDb.OleDbCommand();

            objCmdSelect.Connection = objConn;
            objCmdSelect.CommandType = System.Data.CommandType.Text;

            // Only the export zone is read, and each country gets one zone record.
            objCmdSelect.CommandText = "SELECT [Code], [ExportZone] FROM [Zones$]";
            myCommand = new System.Data.OleDb.OleDbDataAdapter(objCmdSelect);
            myData = new System.Data.DataSet();
            myCommand.Fill(myData);

            if (myData.Tables.Count > 0)
            {
                foreach (DataRow rowZone in myData.Tables[0].Rows)
                {
                    string countryCode = Convert.ToString(rowZone["Code"]);

                    if (!string.IsNullOrWhiteSpace(countryCode) && countryCode.Length == 2)
                    {
                        // int.Parse throws on a blank or non-integer zone in any row that passed
                        // the two-character check.
                        int zone = int.Parse(Convert.ToString(rowZone["ExportZone"]));

                        TransportationZone tz = new TransportationZone()
                        {
                            PriceListID = priceListID
                        };

                        // The zone number picks the zone type: 4 and below give type 4, and 5 and
                        // above give type 5. Zone 3 gives type 4 and zone 6 gives type 5. This
                        // split matches the zone columns of the two rate imports that follow, 0 to
                        // 4 and 5 to 8.
                        if (zone <= 4)
                            tz.TransportationZoneTypeID = 4; // BWS
                        else
                            tz.TransportationZoneTypeID = 5; // ECO

                        tz.CountryRegionCode2 = countryCode;
                        tz.ExportZone = zone;
                        // ImportZone is set to null explicitly, so these records carry export
                        // zones only.
                        tz.ImportZone = null;

                        // Each country adds at most one to cnt, whichever zone type it received.
                        if (new DataLayer.TransportationCosts().CreateTransportationZone(tz))
                            cnt++;
                    }
                }
            }

            objConn.Close();

            return cnt;
        }

        /// <summary>
        /// Imports BWS Eco transportation rates 
        /// </summary>
        /// <returns>Number of created entries</returns>
        [HttpPost]
        [Route("api/{language_id}/transportationcosts/bws_eco_rates")]
        public int ImportBWSEcoRates()
        {
            int priceListID = 14; // BWS price list 2022

            int cnt = 0;

            string file = @"C:\Data\Work\EvraFen\Misc\BWS (GN ISPs) transportation prices 2021\New BWS rates.xlsx";
            System.Data.OleDb.OleDbConnection objConn = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + file + ";Extended Properties='Excel 12.0;HDR=YES;IMEX=1;';");

            objConn.Open();

            System.Data.OleDb.OleDbDataAdapter myCommand = new System.Data.OleDb.OleDbDataAdapter();
            var myData = new System.Data.DataSet();
            System.Data.OleDb.OleDbCommand objCmdSelect = new System.Data.OleDb.OleDbCommand();

            objCmdSelect.Connection = objConn;
            objCmdSelect.CommandType = System.Data.CommandType.Text;

            // The columns are named Zone0 to Zone4 here, and the zone number of each rate is the
            // digit in its column name.
            objCmdSelect.CommandText = objCmdSelect.CommandText = "SELECT [Weight], [Zone0], [Zone1], [Zone2], [Zone3], [Zone4] FROM [ECO Blue Economy$]";
            myCommand = new System.Data.OleDb.OleDbDataAdapter(objCmdSelect);
            myData = new System.Data.DataSet();
            myCommand.Fill(myData);

            if (myData.Tables.Count > 0)
            {
                foreach (DataRow rowZone in myData.Tables[0].Rows)
                {
                    string val0 = Convert.ToString(rowZone["Zone0"]);
                    string val1 = Convert.ToString(rowZone["Zone1"]);
                    string val2 = Convert.ToString(rowZone["Zone2"]);
                    string val3 = Convert.ToString(rowZone["Zone3"]);
                    string val4 = Convert.ToString(rowZone["Zone4"]);

                    // The weight is parsed before the optional Zone0 check, so a row with a blank
                    // weight throws even when every price in it is filled.
                    decimal weight = decimal.Parse(Convert.ToString(rowZone["Weight"]));

                    TransportationRate tr;

                    // Zone0 is the only optional price: a blank cell skips that rate, while Zone1
                    // to Zone4 go through decimal.Parse and throw when blank. A row with all five
                    // prices adds five to cnt; with Zone0 blank, it adds four.
                    if (!string.IsNullOrWhiteSpace(val0))
                    {
                        tr = new TransportationRate()
                        {
                            PriceListID = priceListID,
                            ShipmentServiceTypeID = 18, // BWS Eco
                            Zone = 0,
                            Mass = weight,
                            Rate = decimal.Parse(val0),
                            CurrencyID = 2 // DKK
                        };

                        if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                            cnt++;
                    }

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 18, // BWS Eco
                        Zone = 1,
                        Mass = weight,
                        Rate = decimal.Parse(val1),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 18, // BWS Eco
                        Zone = 2,
                        Mass = weight,
                        Rate = decimal.Parse(val2),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 18, // BWS Eco
                        Zone = 3,
                        Mass = weight,
                        Rate = decimal.Parse(val3),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 18, // BWS Eco
                        Zone = 4,
                        Mass = weight,
                        Rate = decimal.Parse(val4),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;
                }
            }

            objConn.Close();

            return cnt;
        }

        /// <summary>
        /// Imports BWS Eco WW transportation rates 
        /// </summary>
        /// <returns>Number of created entries</returns>
        [HttpPost]
        [Route("api/{language_id}/transportationcosts/bws_ecoww_rates")]
        public int ImportBWSEcoWWRates()
        {
            int priceListID = 14; // BWS price list 2022

            int cnt = 0;

            string file = @"C:\Data\Work\EvraFen\Misc\BWS (GN ISPs) transportation prices 2021\New BWS rates.xlsx";
            System.Data.OleDb.OleDbConnection objConn = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + file + ";Extended Properties='Excel 12.0;HDR=YES;IMEX=1;';");

            objConn.Open();

            System.Data.OleDb.OleDbDataAdapter myCommand = new System.Data.OleDb.OleDbDataAdapter();
            var myData = new System.Data.DataSet();
            System.Data.OleDb.OleDbCommand objCmdSelect = new System.Data.OleDb.OleDbCommand();

            objCmdSelect.Connection = objConn;
            objCmdSelect.CommandType = System.Data.CommandType.Text;

            // The worldwide sheet supplies zones 5 to 8, the range ImportBWSZones maps to type 5,
            // and these rates are stored under service type 19.
            objCmdSelect.CommandText = objCmdSelect.CommandText = "SELECT [Weight], [Zone5], [Zone6], [Zone7], [Zone8] FROM [ECOWW Blue Economy$]";
            myCommand = new System.Data.OleDb.OleDbDataAdapter(objCmdSelect);
            myData = new System.Data.DataSet();
            myCommand.Fill(myData);

            if (myData.Tables.Count > 0)
            {
                foreach (DataRow rowZone in myData.Tables[0].Rows)
                {
                    string val5 = Convert.ToString(rowZone["Zone5"]);
                    string val6 = Convert.ToString(rowZone["Zone6"]);
                    string val7 = Convert.ToString(rowZone["Zone7"]);
                    string val8 = Convert.ToString(rowZone["Zone8"]);

                    // A blank weight, or a blank price in any of zones 5 to 8, throws; this sheet
                    // has no optional column.
                    decimal weight = decimal.Parse(Convert.ToString(rowZone["Weight"]));

                    TransportationRate tr;

                    // Each row gives four rates at the row's mass, so 12 readable rows add up to
                    // 48 to cnt.
                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 19, // BWS Eco WW
                        Zone = 5,
                        Mass = weight,
                        Rate = decimal.Parse(val5),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 19, // BWS Eco WW
                        Zone = 6,
                        Mass = weight,
                        Rate = decimal.Parse(val6),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 19, // BWS Eco WW
                        Zone = 7,
                        Mass = weight,
                        Rate = decimal.Parse(val7),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;

                    tr = new TransportationRate()
                    {
                        PriceListID = priceListID,
                        ShipmentServiceTypeID = 19, // BWS Eco WW
                        Zone = 8,
                        Mass = weight,
                        Rate = decimal.Parse(val8),
                        CurrencyID = 2 // DKK
                    };

                    if (new DataLayer.TransportationCosts().CreateTransportationRate(tr))
                        cnt++;
                }
            }

            objConn.Close();

            return cnt;
        }

        /// <summary>
        /// Gets the transportation costs price for given parameters.
        /// </summary>
        /// <returns>The matching transportation costs price amount.</returns>
        [HttpGet]
        [Route("api/{language_id}/transportationcosts")]
        public float GetTransportationCosts()
        {
            string destinationCountryCodeId;
            // Despite the Id suffix, both location values are taken as text, and both are
            // required. Destination is checked first here, so a request missing both reports
            // destinationCountryCodeId.
            if (HttpContext.Current.Request.QueryString["destinationCountryCodeId"] != null && !string.IsNullOrWhiteSpace(HttpContext.Current.Request.QueryString["destinationCountryCodeId"].ToString()))
                destinationCountryCodeId = HttpContext.Current.Request.QueryString["destinationCountryCodeId"].ToString();
            else
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "destinationCountryCodeId parameter is required."));

            string originCountryCodeId;
            if (HttpContext.Current.Request.QueryString["originCountryCodeId"] != null && !string.IsNullOrWhiteSpace(HttpContext.Current.Request.QueryString["originCountryCodeId"].ToString()))
                originCountryCodeId = HttpContext.Current.Request.QueryString["originCountryCodeId"].ToString();
            else
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "originCountryCodeId parameter is required."));
            
            int numberOfPackages;
            // TryParse already leaves 0 in the variable when parsing fails, and the conditional
            // keeps that result, so a missing or unreadable count reaches the data layer as 0.
            // Unlike mass, a parsed value such as -1 is passed on unchanged.
            numberOfPackages = int.TryParse(HttpContext.Current.Request.QueryString["numberOfPackages"], out numberOfPackages) ? numberOfPackages : 0;

            int numberOfUnits;
            // numberOfUnits follows the same rule: numberOfUnits=3 gives 3, and an absent or
            // unreadable value gives 0.
            numberOfUnits = int.TryParse(HttpContext.Current.Request.QueryString["numberOfUnits"], out numberOfUnits) ? numberOfUnits : 0;

            DateTime? momentOfPayment = null;
            DateTime momentOfPaymentTemp;
            if (HttpContext.Current.Request.QueryString["momentOfPayment"] != null && DateTime.TryParse(HttpContext.Current.Request.QueryString["momentOfPayment"].ToString(), out momentOfPaymentTemp))
                momentOfPayment = momentOfPaymentTemp;
            // This route requires the payment moment and parses it with the same culture-dependent
            // rules as the other price endpoints.
            if (!momentOfPayment.HasValue)
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Invalid momentOfPayment parameter."));
            
            float mass;
            // Mass gets the same zero default and negative clamp as in the other price endpoints;
            // mass=-4 becomes 0.
            float weight = float.TryParse(HttpContext.Current.Request.QueryString["mass"], out mass) ? mass : 0;
            if (weight < 0)
                weight = 0;

            int? currencyID = null;
            int currencyIDTemp;
            if (HttpContext.Current.Request.QueryString["currencyID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["currencyID"].ToString(), out currencyIDTemp))
                currencyID = currencyIDTemp;

            // isVolumeItem is true only for the text 'true' in any letter case, the same test used
            // for the history flag in GetTransportationPriceLists.
            bool isVolumeItem = HttpContext.Current.Request.QueryString["isVolumeItem"] != null && HttpContext.Current.Request.QueryString["isVolumeItem"].ToString().ToLower() == "true";

            // The arguments start with destination and then origin, the reverse of the _DSV, _BWS
            // and _GLD price calls above, and the two counts come before currency. Keep to the
            // data-layer signature when editing this call.
            return new DataLayer.TransportationCosts().GetTransportationPrice(
                destinationCountryCodeId,
                originCountryCodeId, 
                weight,
                momentOfPayment.Value, 
                numberOfPackages, 
                numberOfUnits, 
                currencyID,
                isVolumeItem);
        }
        
        /// <summary>
        /// Gets the transportation handling costs price for given parameters.
        /// </summary>
        /// <returns>The matching transportation handling costs price amount.</returns>
        [HttpGet]
        [Route("api/{language_id}/transportationhandlingcosts")]
        public TransportationHandlingCosts getTransportationHandlingCostsForProduct()
        {
            int? productID = null;
            int productIDtemp;
            // productID, quantity and currencyID must each be whole numbers and are checked in
            // that order. A missing key and an unparseable value give the same 400 'Invalid'
            // message.
            if (HttpContext.Current.Request.QueryString["productID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["productID"].ToString(), out productIDtemp))
                productID = productIDtemp;
            else
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Invalid 'productID' parameter."));

            int? quantity = null;
            int quantityTemp;
            // Any integer is accepted for quantity, including 0 or a negative value; this action
            // makes no range check.
            if (HttpContext.Current.Request.QueryString["quantity"] != null && int.TryParse(HttpContext.Current.Request.QueryString["quantity"].ToString(), out quantityTemp))
                quantity = quantityTemp;
            else
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Invalid 'quantity' parameter."));

            int? currencyID = null;
            int currencyIDtemp;
            if (HttpContext.Current.Request.QueryString["currencyID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["currencyID"].ToString(), out currencyIDtemp))
                currencyID = currencyIDtemp;
            else
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, "Invalid 'currencyID' parameter."));
            
            int? customerID = null;
            int customerIDtemp;
            // Only customerID is optional here. It stays null when absent or unreadable, and null
            // is what the data layer receives.
            if (HttpContext.Current.Request.QueryString["customerID"] != null && int.TryParse(HttpContext.Current.Request.QueryString["customerID"].ToString(), out customerIDtemp))
                customerID = customerIDtemp;

            // The .Value reads cannot fail, because each required value's else branch throws
            // before execution gets here.
            return new DataLayer.TransportationCosts().GetTransportationHandlingCostsForProduct(productID.Value, quantity.Value, currencyID.Value, customerID);
        }
    }
}
