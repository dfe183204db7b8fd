/*
 * Works out shipping costs for shopping-cart items and suborders, and reads and writes the related
 * reference data: hubs, zones, rates, price lists, handling costs and reward points.
 * Single-shipment prices come from scalar SQL functions, after mass is clamped to 0.01–9999, or
 * from a freight service when a shipment method is given. A result of 0 means no rate, and
 * negative results are codes that GetTransportationNoteByErrorCode turns into notes.
 * ProcessOrderItemPackingInfoAndHandlingCost must run on each item before ProcessSuborderDSVRates
 * or ProcessSuborderTalritorRates, because both price the carton and unit counts it sets;
 * ProcessSuborderTransportationCost then sums item costs and adds handling, while
 * ProcessOrderItemTransportationCost prices one item alone, hub routes included. Database methods
 * open a connection, run one command, close it in finally and rethrow any error.
 */
using Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Serialization;
using DataLayer.Services.TransportationCosts.DSV;
using DataLayer.Services.TransportationCosts;

namespace DataLayer
{
    /// <summary>
    /// Declares no fields, so each call is independent. Several methods create a fresh
    /// TransportationCosts just to call a sibling method. The only thing the methods share is the
    /// pair of connection helpers, OpenConnection and CloseConnection, inherited from BaseClass.
    /// </summary>
    public class TransportationCosts: BaseClass
    {
        /// <summary>
        /// Returns the price of one shipment. With a shipment method, the freight service is asked
        /// first: NOT_CALCULATED returns -10, OK returns the service's cost, and any other result
        /// type falls through to the SQL function as if no method had been given. The SQL path
        /// returns the function's value, or 0 for NULL. Callers read 0 as 'rate not found' and
        /// negative values as codes for GetTransportationNoteByErrorCode, so every result at or
        /// below 0 has to stay meaningful as a code.
        /// </summary>
        public float GetTransportationPrice_DSV(string originCountryCode, string destinationCountryCode, float mass, DateTime momentOfPayment, int? currencyID, bool applyWeightLimit = true, string selectedShipmentMethod = null)
        {
            float result = 0;
            // The customer ID setting must exist and be numeric. A missing key makes ToString
            // throw NullReferenceException and a bad value makes Convert.ToInt32 throw, both
            // before any lookup, so callers get an exception rather than a 0 price.
            int quareliaCustomerID = Convert.ToInt32(ConfigurationManager.AppSettings["QuareliaCustomerID"].ToString());

            // Raises tiny masses to 0.01, e.g. 0.004 becomes 0.01. Exactly 0 is left alone, and a
            // negative mass also passes the test and becomes 0.01.
            if (mass != 0 && mass < 0.01) mass = 0.01f;
            // The freight service sees the mass after this lower bound but before the 9999 cap
            // below, so a 12000 shipment reaches it unchanged.
            if (selectedShipmentMethod != null)
            {
                var freightDsvTransportationCost = CalculateFreightDsvTransportationCost(originCountryCode, destinationCountryCode, mass, currencyID, selectedShipmentMethod, quareliaCustomerID);
                // -10 is the code GetTransportationNoteByErrorCode turns into the
                // unsupported-method note; that is how a rejected shipment method reaches the item
                // note.
                if(freightDsvTransportationCost.ResultType == DsvTransportationCostsResultType.NOT_CALCULATED)
                {
                    return -10;
                }
                else if(freightDsvTransportationCost.ResultType == DsvTransportationCostsResultType.OK)
                {
                    return freightDsvTransportationCost.TransportationCost;
                }
            }

            // The cap applies to the database path only, e.g. 12000 is priced as 9999.
            if (mass > 9999) mass = 9999f;
            var connection = OpenConnection();
            try
            {
                // The function is called through SELECT as a scalar, which is why CommandType.Text
                // is used. Every argument travels as a parameter and none is spliced into the
                // text.
                using (SqlCommand command = new SqlCommand("SELECT dbo.GetTransportationCosts_DSV(@OriginCountryCode, @DestinationCountryCode, @Mass, @MomentOfPayment, @CurrencyID, @ApplyWeightLimit, @CustomerID)", connection))
                {
                    command.CommandType = CommandType.Text;
                    // Null country codes become empty strings, so each parameter always carries a
                    // value when sent.
                    command.Parameters.Add(new SqlParameter("@OriginCountryCode", originCountryCode ?? string.Empty));
                    command.Parameters.Add(new SqlParameter("@DestinationCountryCode", destinationCountryCode ?? string.Empty));
                    command.Parameters.Add(new SqlParameter("@Mass", (decimal)mass));
                    // Only the date part is sent, so every time of day on the same date gets the
                    // same rate.
                    command.Parameters.Add(new SqlParameter("@MomentOfPayment", momentOfPayment.Date));
                    // A missing currency is sent as DBNull, so the function receives SQL NULL
                    // instead of a parameter without a value.
                    command.Parameters.Add(new SqlParameter("@CurrencyID", currencyID.HasValue ? (object)currencyID.Value : DBNull.Value));
                    // The weight-limit flag travels as 1 or 0.
                    command.Parameters.Add(new SqlParameter("@ApplyWeightLimit", applyWeightLimit ? 1 : 0));
                    command.Parameters.Add(new SqlParameter("@CustomerID", quareliaCustomerID));
                    object ret = command.ExecuteScalar();

                    // A NULL function result arrives as DBNull and becomes 0, the same value
                    // callers treat as 'rate not found'.
                    if (ret != DBNull.Value)
                    {
                        result = float.Parse(ret.ToString());
                    }
                    else
                    {
                        result = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The connection is released in finally, whether the query succeeded or threw.
                CloseConnection(connection);
            }

            return result;
        }

        /// <summary>
        /// Creates a new DsvTransportationCosts for a single call and returns its result unchanged.
        /// GetTransportationPrice_DSV then inspects ResultType and TransportationCost on that
        /// result.
        /// </summary>
        private DsvTransportationCostsResult CalculateFreightDsvTransportationCost(string originCountryCode, string destinationCountryCode, float mass, int? currencyID, string selectedShipmentMethod, int quareliaCustomerID)
        {
            var services = new DsvTransportationCosts();
            var result = services.GetTransportationCosts(originCountryCode, destinationCountryCode, mass, currencyID, selectedShipmentMethod, quareliaCustomerID);
            return result;
        }

        //This function finds out the DSV shipment service type of the shipment
        public DSVShipmentServiceType GetSeviceType_DSV(String originCountryCode, String destinationCountryCode, float mass, bool applyWeightLimit = true)
        {
            // Stays 0 when the function returns NULL. The integer is cast to
            // DSVShipmentServiceType without a range check, so any number the function returns
            // becomes an enum value.
            int shipmentServiceType = 0;

            // Uses the same 0.01 to 9999 clamping as the price lookups, so a service type and a
            // price requested for one weight see the same mass.
            if (mass != 0 && mass < 0.01) mass = 0.01f;
            if (mass > 9999) mass = 9999f;

            var connection = OpenConnection();
            try
            {
                // dbo.GetServiceType_DSV takes no date, currency or customer, so the service type
                // depends only on the countries, the mass and the weight-limit flag.
                using (SqlCommand command = new SqlCommand("SELECT dbo.GetServiceType_DSV(@OriginCountryCode, @DestinationCountryCode, @Mass, @ApplyWeightLimit)", connection))
                {
                    command.CommandType = CommandType.Text;
                    command.Parameters.Add(new SqlParameter("@OriginCountryCode", originCountryCode ?? string.Empty));
                    command.Parameters.Add(new SqlParameter("@DestinationCountryCode", destinationCountryCode ?? string.Empty));
                    command.Parameters.Add(new SqlParameter("@Mass", (decimal)mass));
                    command.Parameters.Add(new SqlParameter("@ApplyWeightLimit", applyWeightLimit ? 1 : 0));
                    object ret = command.ExecuteScalar();

                    if (ret != DBNull.Value)
                    {
                        shipmentServiceType = int.Parse(ret.ToString());
                    }
                    else
                    {
                        shipmentServiceType = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            return (DSVShipmentServiceType)shipmentServiceType;
        }

        /// <summary>
        /// Follows the same flow as the database path of GetTransportationPrice_DSV, minus the
        /// freight service, the shipment method and the weight-limit flag. Mass is clamped to 0.01
        /// to 9999, dbo.GetTransportationCosts_BWS is queried, and NULL yields 0.
        /// </summary>
        public float GetTransportationPrice_BWS(string originCountryCode, string destinationCountryCode, float mass, DateTime momentOfPayment, int? currencyID)
        {
            float result = 0;

            if (mass != 0 && mass < 0.01) mass = 0.01f;
            if (mass > 9999) mass = 9999f;

            // Uses the same customer ID setting as GetTransportationPrice_DSV. A missing or
            // non-numeric value throws before the connection is opened.
            int customerID = Convert.ToInt32(ConfigurationManager.AppSettings["QuareliaCustomerID"].ToString());

            var connection = OpenConnection();
            try
            {
                using (SqlCommand command = new SqlCommand("SELECT dbo.GetTransportationCosts_BWS(@OriginCountryCode, @DestinationCountryCode, @Mass, @MomentOfPayment, @CurrencyID, @CustomerID)", connection))
                {
                    command.CommandType = CommandType.Text;
                    command.Parameters.Add(new SqlParameter("@OriginCountryCode", originCountryCode ?? string.Empty));
                    command.Parameters.Add(new SqlParameter("@DestinationCountryCode", destinationCountryCode ?? string.Empty));
                    command.Parameters.Add(new SqlParameter("@Mass", (decimal)mass));
                    command.Parameters.Add(new SqlParameter("@MomentOfPayment", momentOfPayment.Date));
                    command.Parameters.Add(new SqlParameter("@CurrencyID", currencyID.HasValue ? (object)currencyID.Value : DBNull.Value));
                    command.Parameters.Add(new SqlParameter("@CustomerID", customerID));
                    object ret = command.ExecuteScalar();

                    if (ret != DBNull.Value)
                    {
                        result = float.Parse(ret.ToString());
                    }
                    else
                    {
                        result = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            return result;
        }

        /// <summary>
        /// Prices either pallets or weight. ProcessSuborderTalritorRates asks for 1 pallet with
        /// mass 0 to get a per-pallet price, and for 0 pallets with a weight to price cartons or
        /// the whole order. A mass of 0 skips the lower clamp, so a pallet-only query reaches the
        /// function with mass 0 and the pallet count decides the price.
        /// </summary>
        public float GetTransportationPrice_GLD(string originCountryCode, string destinationCountryCode, int numOfPalettes, float mass, DateTime momentOfPayment, int? currencyID)
        {
            float result = 0;

            if (mass != 0 && mass < 0.01) mass = 0.01f;
            if (mass > 9999) mass = 9999f;

            // Reads a different customer ID setting from the other two price lookups, so that
            // setting must be configured separately; it fails the same way when missing or not
            // numeric.
            int customerID = Convert.ToInt32(ConfigurationManager.AppSettings["TalritorCustomerID"].ToString());

            var connection = OpenConnection();
            try
            {
                using (SqlCommand command = new SqlCommand("SELECT dbo.GetTransportationCosts_GLD(@OriginCountryCode, @DestinationCountryCode, @NumOfPalettes, @Mass, @MomentOfPayment, @CurrencyID, @CustomerID)", connection))
                {
                    command.CommandType = CommandType.Text;
                    command.Parameters.Add(new SqlParameter("@OriginCountryCode", originCountryCode ?? string.Empty));
                    command.Parameters.Add(new SqlParameter("@DestinationCountryCode", destinationCountryCode ?? string.Empty));
                    // The cast to object selects the SqlParameter(string, object) constructor,
                    // which infers an int parameter from the value.
                    command.Parameters.Add(new SqlParameter("@NumOfPalettes", (object)numOfPalettes));
                    command.Parameters.Add(new SqlParameter("@Mass", (decimal)mass));
                    command.Parameters.Add(new SqlParameter("@MomentOfPayment", momentOfPayment.Date));
                    command.Parameters.Add(new SqlParameter("@CurrencyID", currencyID.HasValue ? (object)currencyID.Value : DBNull.Value));
                    command.Parameters.Add(new SqlParameter("@CustomerID", customerID));
                    object ret = command.ExecuteScalar();

                    if (ret != DBNull.Value)
                    {
                        result = float.Parse(ret.ToString());
                    }
                    else
                    {
                        result = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            return result;
        }

        /// <summary>
        /// Asks for the service type at a fixed 1 kg with the weight limit on, so the answer
        /// depends only on the two countries. ProcessSuborderDSVRates calls this once per suborder
        /// to decide whether the pallet rules apply.
        /// </summary>
        public DSVShipmentServiceType GetDSVSeviceType(String originCountryCode, String destinationCountryCode)
        {
            return GetSeviceType_DSV(originCountryCode, destinationCountryCode, 1.0f);
        }

        /// <summary>
        /// Turns a price result at or below 0 into a note. 0 and the listed codes have fixed texts.
        /// Any other value reaches the default, which prints the code negated as a weight limit,
        /// e.g. -50 gives 'Suborder weight over 50 kg'. Every caller here passes only results at or
        /// below 0, after casting the decimal cost to int.
        /// </summary>
        public string GetTransportationNoteByErrorCode(int errorCode)
        {
            string note = null;
            switch (errorCode)
            {
                // 0 is the plain 'no rate' result. The callers append the route and the weight to
                // this text.
                case 0:
                    note = "DSV rate not found";
                    break;
                case -1:
                    note = "Invalid weight (0).";
                    break;
                case -2:
                    note = "Origin or delivery country not supported.";
                    break;
                case -3:
                    note = "DSV price list not found.";
                    break;
                case -4:
                    note = "DSV transportation zone type not defined for selected shipment service.";
                    break;
                case -5:
                    note = "DSV zone not defined for origin or delivery country.";
                    break;
                // -68 is also matched by ProcessSuborderDSVRates, which appends the carton weight
                // to this note.
                case -68:
                    note = "Carton weight over 68 kg";
                    break;
                // -10 is what GetTransportationPrice_DSV returns when the freight service reports
                // NOT_CALCULATED for the chosen shipment method.
                case -10:
                    note = $"Unsupported transportation method.";
                    break;
                // Any other code becomes a weight limit, e.g. -100 gives 'Suborder weight over 100
                // kg'.
                default:
                    note = $"Suborder weight over {-errorCode} kg";
                    break;
            }

            return note;
        }

        /// <summary>
        /// Resets an item's transport fields and fills in its packing data. Pieces per unit, units
        /// per carton and unit weight come from the product or its production line. It then
        /// computes a carton volume and splits the ordered quantity into full cartons, loose units
        /// and pallets. For internal stock products it also sets the item's handling cost. The
        /// suborder pricing methods read every value set here, so this has to run on each item
        /// before them.
        /// </summary>
        public void ProcessOrderItemPackingInfoAndHandlingCost(ShoppingCartItemPrice item, int currencyID, TransportationHandlingCosts transhc, int customerID, TransportationHandlingCostPrice transhcp)
        {
            int piecesPerUnit;
            int? unitsPerCarton;
            double unitWeight;
            // The product's data is used unless the item has a production line and is not a sample
            // without logo; a sample with logo always uses the product. E.g. no ProductionLineID
            // gives product values, while a ProductionLineID on a normal order item gives
            // production-line values.
            if (!(item.ProductionLineID != null && !(item.isSampleWithoutLogo)) || item.isSampleWithLogo)
            {
                piecesPerUnit = (int)item.product.PiecesPerUnit;
                unitWeight = (double)item.product.UnitWeight;
                unitsPerCarton = item.product.UnitsPerCarton;
            }
            else
            {
                piecesPerUnit = (int)item.productionLine.PiecesPerUnit;
                unitWeight = (double)item.productionLine.UnitWeight;
                unitsPerCarton = item.productionLine.UnitsPerCarton;
            }
            // The chosen values are copied onto the item because ProcessSuborderDSVRates,
            // ProcessSuborderTalritorRates and ProcessSuborderTransportationCost read them from
            // there. CartonWeightOnProduct always comes from the product, even when a production
            // line supplied the rest.
            item.PiecesPerUnit = piecesPerUnit;
            item.UnitsPerCarton = unitsPerCarton;
            item.UnitWeight = unitWeight;
            item.CartonWeightOnProduct = item.product.CartonWeight;
            // Each run starts from zero costs, zero counts, no note and 'calculated', so values
            // from an earlier call cannot leak into this one. Later steps change only what
            // applies.
            item.TransportationCost = 0;
            item.TransportationHandlingCost = 0;
            item.isTransportationCalculated = true;
            item.TransportationNote = null;
            item.NumberOfCartons = 0;
            item.NumberOfUnits = 0;
            item.NumberOfPalettes = 0;
            item.CartonVolume = null;

            // Real carton dimensions win when all three are set and positive. Each is divided by
            // 100 before multiplying, e.g. 40, 30 and 20 give 0.4 * 0.3 * 0.2 = 0.024.
            if (item.product.CartonHeight != null && item.product.CartonHeight > 0 &&
                item.product.CartonWidth != null && item.product.CartonWidth > 0 &&
                item.product.CartonDepth != null && item.product.CartonDepth > 0)
            { 
                item.CartonVolume = (((double)item.product.CartonHeight.Value)/100) *
                                    (((double)item.product.CartonWidth.Value) / 100) *
                                    (((double)item.product.CartonDepth.Value) / 100);
            }
            else if (item.product.UnitHeight != null && item.product.UnitHeight > 0 &&
                     item.product.UnitWidth != null && item.product.UnitWidth > 0 &&
                     item.product.UnitDepth != null && item.product.UnitDepth > 0 &&
                     unitsPerCarton != null && unitsPerCarton > 0)
            {
                // Without carton dimensions, the estimate needs all three unit dimensions and a
                // positive units-per-carton count. It is the unit volume times units per carton,
                // e.g. 10, 10 and 10 with 12 units give 0.001 * 12 = 0.012.
                item.CartonVolume = (((double)item.product.UnitHeight.Value)/100) *
                                    (((double)item.product.UnitWidth.Value) / 100) *
                                    (((double)item.product.UnitDepth.Value) / 100) *
                                     ((double)unitsPerCarton);

                // The estimate is raised by 20%, e.g. 0.012 becomes 0.0144, and the note below
                // records that the volume was derived.
                item.CartonVolume = item.CartonVolume * 1.2;

                item.TransportationNote = "No carton dimensions, system used unit dimensions * UnitsPerCarton to calculate carton volume (multiplied by 1.2).";
            }
            else
            {
                // CartonVolume stays null, so ProcessSuborderDSVRates skips its volume-weight
                // comparison for this item.
                item.TransportationNote = "No carton dimensions, no unit dimensions. System cannot calculate carton volume.";
            }

            // Manual calculation replaces the volume note and clears the calculated flag. The
            // packing split below still runs, so carton and unit counts and handling costs remain
            // available.
            if (item.DisableTransportationCostCalculation == true)
            {
                item.isTransportationCalculated = false;
                item.TransportationNote = "Product set to manual transportation cost calculation";
            }

            // With piecesPerUnit at 0 or below no split happens. Cartons, units and pallets stay
            // 0, and the divisions below never see a zero divisor.
            if (piecesPerUnit > 0)
            {
                if (unitsPerCarton != null && unitsPerCarton > 0)
                {
                    // Ordered pieces are turned into units, then into whole cartons, e.g. 250
                    // pieces, 5 per unit and 12 units per carton give 50 units and floor(50 / 12)
                    // = 4 cartons.
                    item.NumberOfCartons = (int)Math.Floor((decimal)item.OrderedQuantity / (decimal)piecesPerUnit / (decimal)unitsPerCarton.Value);
                    // The computed carton weight is units per carton times unit weight, e.g. 12 *
                    // 2 = 24. ProcessSuborderDSVRates later prefers the product's own carton
                    // weight when one is set.
                    item.CartonWeight = (double)((decimal)unitWeight * (decimal)unitsPerCarton.Value);
                    // Loose units are what the full cartons leave over, rounded up, e.g. 50 - 48 =
                    // 2. With 252 pieces there are 50.4 units, so ceil(2.4) = 3 loose units.
                    item.NumberOfUnits = (int)Math.Ceiling((decimal)item.OrderedQuantity / (decimal)piecesPerUnit - (decimal)(item.NumberOfCartons.Value * unitsPerCarton.Value));
                }
                else
                {
                    // A fixed-units product without units per carton treats each unit as its own
                    // carton, e.g. 23 pieces at 5 per unit give floor(4.6) = 4 cartons, each
                    // weighing one unit. NumberOfUnits stays 0.
                    if (item.product.FixedUnits == true)
                    {
                        item.NumberOfCartons = (int)Math.Floor((decimal)item.OrderedQuantity / (decimal)piecesPerUnit);
                        item.CartonWeight = item.UnitWeight;
                    }
                    else
                    {
                        // Otherwise the whole order is one carton holding the total weight, e.g.
                        // 23 pieces at 5 per unit with unit weight 2 give 23 * 2 / 5 = 9.2.
                        // NumberOfUnits records ceil(4.6) = 5.
                        item.NumberOfCartons = 1;
                        item.CartonWeight = (double)((decimal)item.OrderedQuantity * (decimal)unitWeight / (decimal)piecesPerUnit);
                        item.NumberOfUnits = (int)Math.Ceiling((decimal)item.OrderedQuantity / (decimal)piecesPerUnit);
                    }
                }

                // Pallets come from UnitsOnPallet when it is set, e.g. 50 units at 20 per pallet
                // give ceil(2.5) = 3. A product whose unit is itself a pallet counts one pallet
                // per unit. ProcessSuborderTalritorRates prices these counts at a per-pallet rate.
                if (item.UnitsOnPallet != null)
                {
                    item.NumberOfPalettes = (int)Math.Ceiling((decimal)item.OrderedQuantity / (decimal)item.PiecesPerUnit / (decimal)item.UnitsOnPallet);
                }
                else if (item.IsProductUnitPalette == true)
                {
                    item.NumberOfPalettes = (int)Math.Ceiling((decimal)item.OrderedQuantity / (decimal)item.PiecesPerUnit);
                }
            }

            // Only internal stock products get an item handling cost here. For them, a product
            // with neither units per carton nor fixed units is counted in loose units only, which
            // undoes the single carton set above.
            if (item.isInternalStockProduct == true)
            {
                if ((unitsPerCarton == null || unitsPerCarton == 0) && (item.product.FixedUnits != true))
                {
                    item.NumberOfCartons = 0;
                }

                if (item.isTransportationHandlingCostFree != true)
                {
                    // A missing TransportationHandlingCostPerCartonsUnits setting counts as
                    // 'true', so per-carton and per-unit pricing is the default; any other value
                    // switches to a flat price per order item. ProcessSuborderTransportationCost
                    // reads the same setting, so item and suborder handling follow one model.
                    if (ConfigurationManager.AppSettings["TransportationHandlingCostPerCartonsUnits"] == null || ConfigurationManager.AppSettings["TransportationHandlingCostPerCartonsUnits"].ToString().ToLower() == "true")
                    {
                        // transhc is a plain parameter, so loading it here serves only this call.
                        // Callers that already hold the rates save one query per item by passing
                        // them in.
                        if (transhc == null)
                            transhc = GetTransportationHandlingCosts(currencyID);
                        // E.g. 4 cartons at 10 and 2 units at 1.5 give 43, which then goes through
                        // Utils.LinkRound.
                        item.TransportationHandlingCost = (decimal)Utils.LinkRound((decimal)item.NumberOfCartons.Value * transhc.CostPerCarton + (decimal)item.NumberOfUnits.Value * transhc.CostPerUnit);
                    }
                    else
                    {
                        // A price per order item carried on the item beats the customer's handling
                        // price list. If neither exists, the ?. below leaves the handling cost
                        // null.
                        if (item.HandlingPricePerOrderItem != null)
                        {
                            item.TransportationHandlingCost = item.HandlingPricePerOrderItem;
                        }
                        else
                        {
                            // Only the first handling price returned for the customer and currency
                            // is used.
                            if (transhcp == null)
                                transhcp = new TransportationHandlingCostPrices().GetTransportationHandlingCostPrices(customerID, currencyID).FirstOrDefault();
                            item.TransportationHandlingCost = transhcp?.PricePerOrderItem;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Prices every item of one suborder leg by leg, without or through a hub. First it picks
        /// the origin, and it gives up with notes when that origin is 'xx' or equals the delivery
        /// country. It then looks up one service type for the route and prices each item with units
        /// per carton as full cartons plus one partial carton, checking a weight limit. When
        /// pooling is on, items without units per carton share the cost of 30 kg parcels by weight.
        /// Costs, flags, notes, labels and hub addresses are written onto the items.
        /// </summary>
        public void ProcessSuborderDSVRates(Models.TransportationCosts.DSVRatesRequest request)
        {
            string TransportationOriginCountryCode;
            // This is the weight ceiling for one item and for the pooled weight when the weight
            // limit applies. DK deliveries with cartons over 30 use 100 instead.
            int maxWeight = 1000;

            // The origin depends on the leg. Without a hub, or on the leg into the hub, it is the
            // warehouse or suborder origin; on the leg after the hub it is the hub country.
            if (!request.IsTransportationThroughHub || (request.IsTransportationThroughHub && request.IsHubFirstPart))
            {
                if (request.IsISPs)
                {
                    // ISP suborders use the first item's warehouse country, so the items list must
                    // not be empty, and only that first warehouse is consulted.
                    TransportationOriginCountryCode = request.Suborder.Items[0].WarehouseCountry;
                }
                else
                {
                    TransportationOriginCountryCode = request.Suborder.TransportationOriginCountry;
                    // 'xx' marks an origin whose freight is set by hand. Every item is labelled,
                    // flagged uncalculated and noted, and the method returns before any lookup.
                    // ToLower is called without a null check, so a null suborder origin throws
                    // here.
                    if (request.Suborder.TransportationOriginCountry.ToLower() == "xx")
                    {
                        foreach (var item in request.Suborder.Items)
                        {
                            item.TransportationOrganisation = "DSV";
                            item.isTransportationCalculated = false;
                            item.TransportationNote = "Product's transportation origin country set to 'Calculate freight'";
                        }
                        return;
                    }
                }
            }
            else
            {
                // On the leg after the hub, TransportationHubCountries must be set on the request,
                // since its hub country becomes the origin.
                TransportationOriginCountryCode = request.TransportationHubCountries.TransportationHubCountry;
            }
            // Same origin and destination skips pricing, e.g. SE to SE leaves every item
            // uncalculated; DK to DK is the exception and is still priced. The ?. protects only
            // the origin, so a null DeliveryCountry throws.
            if (TransportationOriginCountryCode?.ToLower() != "dk" && TransportationOriginCountryCode?.ToLower() == request.DeliveryCountry.ToLower())
            {
                foreach (var item in request.Suborder.Items)
                {
                    item.TransportationOrganisation = "DSV";
                    item.isTransportationCalculated = false;
                    item.TransportationNote = "Origin and delivery country are the same";
                }
            }
            else
            {

                //Find out DSV service type
                DSVShipmentServiceType ServiceType = GetDSVSeviceType(TransportationOriginCountryCode, request.DeliveryCountry);

                var isSameRate = false;
                // useRounding decides whether items without units per carton are pooled into 30 kg
                // parcels after the carton loop.
                var useRounding = true;

                if (ServiceType == DSVShipmentServiceType.EC_Pallet_1_Day_Non_Stackable ||
                    ServiceType == DSVShipmentServiceType.EC_Pallet_2_Day_Non_Stackable ||
                    ServiceType == DSVShipmentServiceType.EC_Pallet_Direct_Economy_to_Talritor)
                {
                    // Pallet service types lift the weight limit for every later lookup in this
                    // call and switch pooling off. Their items without units per carton are then
                    // only noted as lacking that information.
                    request.ApplyWeightLimit = false;
                    useRounding = false;
                }
              
                if (isSameRate)
                {

                    var OderWeight = (float)request.Suborder.Items
                                .Where(oi => oi.isTransportationFree == false &&
                                             oi.IsPickupatWarehouse == false && oi.DisableTransportationCostCalculation == false)
                                .Sum(oi => ((oi.OrderedQuantity * oi.UnitWeight) / oi.PiecesPerUnit));

                    //delivery cost
                    var deliveryCost = OderWeight > 0 ? Convert.ToDecimal(GetTransportationPrice_DSV(TransportationOriginCountryCode, request.DeliveryCountry, OderWeight, request.Suborder.DeliveryDate, request.CurrencyID, request.ApplyWeightLimit, request.Suborder.ShippingMethod)) : 0;

                    foreach (var item in request.Suborder.Items)
                    {
                        if (item.DisableTransportationCostCalculation == true)
                        {
                            item.isTransportationCalculated = false;
                            item.TransportationNote = "Product set to manual transportation cost calculation";
                        }
                        else if (item.isTransportationFree == false && item.IsPickupatWarehouse == false && (!(request.IsTransportationThroughHub && !request.IsHubFirstPart) || item.isTransportationCalculated == true))
                        {
                            if (item.TransportationOrganisation == "UPS-API")
                                item.TransportationOrganisation = item.TransportationOrganisation + "+DSV";
                            else
                                item.TransportationOrganisation = "DSV";
                            if (request.IsTransportationThroughHub && request.IsHubFirstPart)
                            {
                                item.isTransportationThroughHub = true;
                                item.TransportationNote = "Transportation through hub";
                                item.TransportationHubAddress = request.TransportationHubCountries.TransportationHubAddress;
                                item.TransportationHubCity = request.TransportationHubCountries.TransportationHubCity;
                                item.TransportationHubPostalCode = request.TransportationHubCountries.TransportationHubPostalCode;
                                item.TransportationHubCountry = request.TransportationHubCountries.TransportationHubCountry;


                            }
                            if (deliveryCost <= 0)
                            {
                                item.isTransportationCalculated = false;
                                item.TransportationNote = GetTransportationNoteByErrorCode((int)deliveryCost);

                                if (deliveryCost == 0)
                                {
                                    item.TransportationNote += $" from {TransportationOriginCountryCode} to {request.DeliveryCountry}, suborder weight: {OderWeight} kg";
                                }
                                else if (deliveryCost == -50 || deliveryCost == -100 || deliveryCost == -200)
                                {
                                    item.TransportationNote += $" ({OderWeight} kg)";

                                }
                            }
                            else
                            {
                                item.TransportationCost += ((deliveryCost / (decimal)OderWeight) * item.OrderedQuantity) * (decimal)item.UnitWeight / item.PiecesPerUnit;
                                item.TransportationCost = Math.Round(item.TransportationCost.Value, 2);

                                item.isTransportationCalculated = true;
                            }
                            if ((request.IsISPs == false) && !(request.IsTransportationThroughHub && request.IsHubFirstPart) && (item.TransportationCost != null && item.isTransportationCalculated == true))
                            {
                                item.TotalWithTransportationCost = item.TotalWithoutTransportationCost + item.TransportationCost;
                            }
                        }
                    }
                }
                else
                {
                    // Prices each item from the packing data set by
                    // ProcessOrderItemPackingInfoAndHandlingCost: full cartons at carton weight,
                    // then the loose units as one partial carton, then the weight limit, rounding
                    // and the item total.
                    foreach (var item in request.Suborder.Items)
                    {
                        // Manual items only get a note. Other items are priced here when they have
                        // units per carton, are neither free nor picked up at the warehouse, and,
                        // on the leg after the hub, were left calculated by the leg into it. Items
                        // without units per carton go to the pooling pass after this loop.
                        if (item.DisableTransportationCostCalculation == true)
                        {
                            item.isTransportationCalculated = false;
                            item.TransportationNote = "Product set to manual transportation cost calculation.";
                        }
                        else if (item.UnitsPerCarton != null && item.UnitsPerCarton > 0 && item.isTransportationFree == false && item.IsPickupatWarehouse == false && (!(request.IsTransportationThroughHub && !request.IsHubFirstPart) || item.isTransportationCalculated == true))
                        {
                            // One specific existing label is kept and extended with a suffix;
                            // every other label is overwritten.
                            if (item.TransportationOrganisation == "UPS-API")
                                item.TransportationOrganisation = item.TransportationOrganisation + "+DSV";
                            else
                                item.TransportationOrganisation = "DSV";
                            // On the leg into the hub, the item is marked as routed through the
                            // hub, its note is reset to the hub text, and the hub address is
                            // copied from the request. Later notes are appended after that text.
                            if (request.IsTransportationThroughHub && request.IsHubFirstPart)
                            {
                                item.isTransportationThroughHub = true;
                                item.TransportationNote = "Transportation through hub.";
                                item.TransportationHubAddress = request.TransportationHubCountries.TransportationHubAddress;
                                item.TransportationHubCity = request.TransportationHubCountries.TransportationHubCity;
                                item.TransportationHubPostalCode = request.TransportationHubCountries.TransportationHubPostalCode;
                                item.TransportationHubCountry = request.TransportationHubCountries.TransportationHubCountry;
                            }
                            // Holds the weight of the partial carton. It stays 0 when the item has
                            // no loose units or an earlier lookup failed, and the weight-limit
                            // check below adds it to the carton weight.
                            Double numOfCartonWeight = 0;
                            decimal deliveryCost = 0;

                            // The product's own carton weight wins. Otherwise the computed weight
                            // gets a 20% margin, e.g. 24 becomes 28.8, and a note says so. The
                            // multiplication acts on the value the packing step left, so the
                            // packing step has to run again before each call of this method.
                            if (item.CartonWeightOnProduct != null && item.CartonWeightOnProduct > 0)
                            {
                                item.CartonWeight = item.CartonWeightOnProduct;
                            }
                            else
                            {
                                item.CartonWeight = item.CartonWeight * 1.2;
                                item.TransportationNote = item.TransportationNote + (!string.IsNullOrEmpty(item.TransportationNote) ? " " : "") + "No carton weight, system used unit weight * UnitsPerCarton to calculate carton weight (multiplied by 1.2).";

                            }

                            // The volume weight is volume * 1.1 * a multiplier chosen by the
                            // item's shipping method. If it exceeds the carton weight it replaces
                            // it, with a note, e.g. a multiplier of 250 turns 0.1 into 27.5, which
                            // beats a 24 carton.
                            if (item.CartonVolume != null)
                            {
                                var cartonVolumeMultipler = VolumeWeightMultiplerCalculation.GetVolumeWeightMultiplier(item.ShippingMethod);
                                double calculatedCartonVolumeWeight = ((double)item.CartonVolume.Value * 1.1 * cartonVolumeMultipler);
                                if (calculatedCartonVolumeWeight > item.CartonWeight)
                                {
                                    item.TransportationNote = item.TransportationNote + (!string.IsNullOrEmpty(item.TransportationNote) ? " " : "")+ "Carton volume weight (" + calculatedCartonVolumeWeight + ") is higher than carton real weight (" + item.CartonWeight + "), system used volume weight.";
                                    item.CartonWeight = calculatedCartonVolumeWeight;
                                }
                            }

                            if (item.NumberOfCartons > 0)
                            {

                                //delivery cost for cartons
                                deliveryCost = Convert.ToDecimal(GetTransportationPrice_DSV(TransportationOriginCountryCode, request.DeliveryCountry, (float)item.CartonWeight, request.Suborder.DeliveryDate, request.CurrencyID, request.ApplyWeightLimit, item.ShippingMethod));

                                if (deliveryCost <= 0)
                                {
                                    item.isTransportationCalculated = false;
                                    item.TransportationNote = item.TransportationNote + (!string.IsNullOrEmpty(item.TransportationNote) ? " " : "") + GetTransportationNoteByErrorCode((int)deliveryCost);
                                    if (deliveryCost == 0)
                                    {
                                        item.TransportationNote += $" from {TransportationOriginCountryCode} to {request.DeliveryCountry}, carton weight: {item.CartonWeight} kg.";
                                    }
                                    else if (deliveryCost == -68)
                                    {
                                        item.TransportationNote = item.TransportationNote + $" ({item.CartonWeight} kg).";
                                    }
                                }
                                else
                                {
                                    // TransportationCost was zeroed by the packing step, so this
                                    // sum starts from 0.
                                    item.TransportationCost += deliveryCost * item.NumberOfCartons.Value;
                                }
                            }

                            //delivery cost for the partially full carton
                            if (item.isTransportationCalculated == true)
                            {
                                numOfCartonWeight = item.NumberOfUnits.Value * (double)item.UnitWeight.Value;
                                if (numOfCartonWeight > 0)
                                {
                                    // deliveryCost is reused from the full-carton step and
                                    // overwritten here.
                                    deliveryCost = Convert.ToDecimal(GetTransportationPrice_DSV(TransportationOriginCountryCode, request.DeliveryCountry, (float)numOfCartonWeight, request.Suborder.DeliveryDate, request.CurrencyID, request.ApplyWeightLimit, item.ShippingMethod));

                                    if (deliveryCost <= 0)
                                    {
                                        item.isTransportationCalculated = false;
                                        item.TransportationNote = item.TransportationNote + (!string.IsNullOrEmpty(item.TransportationNote) ? " " : "") + GetTransportationNoteByErrorCode((int)deliveryCost);
                                        if (deliveryCost == 0)
                                        {
                                            item.TransportationNote += $" from {TransportationOriginCountryCode} to {request.DeliveryCountry}, carton weight: {numOfCartonWeight} kg.";
                                        }
                                    }
                                    else
                                    {
                                        item.TransportationCost += deliveryCost;
                                    }
                                }
                            }

                            if (item.isTransportationCalculated == true)
                            {
                                // With the limit on, the item's total weight may not exceed the
                                // ceiling; the total is full cartons times carton weight plus the
                                // partial carton. The ceiling is 1000, or 100 for DK deliveries
                                // whose carton weighs over 30 (the partial carton when there are
                                // no full cartons).
                                if (request.ApplyWeightLimit)
                                {
                                    int maxItemWeight;
                                    if ((request.DeliveryCountry.ToLower() != "dk") || ((item.NumberOfCartons > 0 && item.CartonWeight <= 30) || (item.NumberOfCartons == 0 && numOfCartonWeight <= 30)))
                                        maxItemWeight = maxWeight;
                                    else
                                        maxItemWeight = 100;
                                    // E.g. to DK, 5 cartons of 32 plus a partial carton of 6 give
                                    // 166 > 100. The cost is reset to 0, the item is flagged, and
                                    // the note lists '5 cartons * 32 kg + 1 carton * 6 kg'.
                                    if ((item.NumberOfCartons * item.CartonWeight + numOfCartonWeight) > maxItemWeight)
                                    {
                                        item.TransportationCost = 0;
                                        item.isTransportationCalculated = false;
                                        item.TransportationNote = item.TransportationNote + (!string.IsNullOrEmpty(item.TransportationNote) ? " " : "") + "Item weight over " + maxItemWeight + " kg (" + (item.NumberOfCartons > 0 ? (item.NumberOfCartons + " cartons * " + item.CartonWeight + " kg") : "") + (numOfCartonWeight > 0 ? ((item.NumberOfCartons > 0 ? " + " : "") + "1 carton * " + numOfCartonWeight + " kg") : "") + ").";
                                    }
                                }
                            }
                            // Only calculated items are rounded to 2 decimals.
                            if (item.isTransportationCalculated == true)
                            {
                                item.TransportationCost = Math.Round(item.TransportationCost.Value, 2);
                            }
                            // The total including transport is written only for non-ISP suborders,
                            // never on the leg into a hub, and only for calculated items;
                            // otherwise the previous total is kept.
                            if ((request.IsISPs == false) && !(request.IsTransportationThroughHub && request.IsHubFirstPart) && (item.TransportationCost != null && item.isTransportationCalculated == true))
                            {
                                item.TotalWithTransportationCost = item.TotalWithoutTransportationCost + item.TransportationCost;
                            }
                        }
                    }
                    // Items without units per carton are pooled: their weights are summed and
                    // shipped as 30 kg parcels, and the total cost is shared among them by weight.
                    if (useRounding)
                    {
                        // Each item's weight is OrderedQuantity * UnitWeight / PiecesPerUnit, e.g.
                        // 100 pieces at 4 per unit with unit weight 2 give 50. This filter matches
                        // the pooling loop below except for the loop's hub-leg check.
                        float OderWeight = (float)request.Suborder.Items
                                        .Where(oi => oi.isTransportationFree == false &&
                                                     oi.IsPickupatWarehouse == false && oi.DisableTransportationCostCalculation == false &&
                                                     (oi.UnitsPerCarton == null || oi.UnitsPerCarton == 0))
                                        .Sum(oi => ((oi.OrderedQuantity * oi.UnitWeight) / oi.PiecesPerUnit));
                        if (OderWeight > 0)
                        {
                            double MaxWeight = 30;
                            int numOfRoundingShipments;
                            decimal totalDeliveryCost;

                            totalDeliveryCost = 0;
                            double remainder = 0;

                            bool isCorrectWeight = true;
                            // With the weight limit on, a pooled weight over 1000 makes every
                            // pooled item uncalculated without any lookup. Without the limit the
                            // ceiling is int.MaxValue, so any weight is priced.
                            int maxWeightLimit = request.ApplyWeightLimit ? maxWeight : int.MaxValue;

                            if (OderWeight > maxWeightLimit)
                            {
                                isCorrectWeight = false;
                            }
                            else
                            {
                                // Above 30, the full parcels share one 30 kg lookup, e.g. 75 gives
                                // floor(2.5) = 2 parcels at the 30 rate plus one lookup for 15.
                                // Exactly 60 gives 2 parcels and no remainder lookup. Pooled
                                // parcels use the suborder's shipping method, not the items'.
                                if (OderWeight > MaxWeight)
                                {
                                    numOfRoundingShipments = (int)Math.Floor(OderWeight / MaxWeight);
                                    totalDeliveryCost = Convert.ToDecimal(GetTransportationPrice_DSV(TransportationOriginCountryCode, request.DeliveryCountry, (float)MaxWeight, request.Suborder.DeliveryDate, request.CurrencyID, request.ApplyWeightLimit, request.Suborder.ShippingMethod));

                                    totalDeliveryCost *= numOfRoundingShipments;
                                    remainder = OderWeight - (numOfRoundingShipments * MaxWeight);
                                    if (remainder > 0)
                                    {
                                        totalDeliveryCost += Convert.ToDecimal(GetTransportationPrice_DSV(TransportationOriginCountryCode, request.DeliveryCountry, (float)remainder, request.Suborder.DeliveryDate, request.CurrencyID, request.ApplyWeightLimit, request.Suborder.ShippingMethod));
                                    }
                                }
                                else
                                {
                                    // A pooled weight of 30 or less is priced as a single
                                    // shipment.
                                    remainder = OderWeight;
                                    totalDeliveryCost = Convert.ToDecimal(GetTransportationPrice_DSV(TransportationOriginCountryCode, request.DeliveryCountry, (float)remainder, request.Suborder.DeliveryDate, request.CurrencyID, request.ApplyWeightLimit, request.Suborder.ShippingMethod));
                                }
                            }

                            // Only pooled items that pass the same hub-leg rule as the carton loop
                            // receive a share.
                            foreach (var item in request.Suborder.Items)
                            {
                                if (item.isTransportationFree == false &&
                                    item.IsPickupatWarehouse == false && item.DisableTransportationCostCalculation == false &&
                                    (item.UnitsPerCarton == null || item.UnitsPerCarton == 0) &&
                                    (!(request.IsTransportationThroughHub && !request.IsHubFirstPart) || item.isTransportationCalculated == true))
                                {
                                    if (item.TransportationOrganisation == "UPS-API")
                                        item.TransportationOrganisation = item.TransportationOrganisation + "+DSV";
                                    else
                                        item.TransportationOrganisation = "DSV";
                                    if (request.IsTransportationThroughHub && request.IsHubFirstPart)
                                    {
                                        item.isTransportationThroughHub = true;
                                        item.TransportationNote = "Transportation through hub";
                                        item.TransportationHubAddress = request.TransportationHubCountries.TransportationHubAddress;
                                        item.TransportationHubCity = request.TransportationHubCountries.TransportationHubCity;
                                        item.TransportationHubPostalCode = request.TransportationHubCountries.TransportationHubPostalCode;
                                        item.TransportationHubCountry = request.TransportationHubCountries.TransportationHubCountry;
                                    }
                                    // An overweight pool gives a fixed note naming the ceiling,
                                    // e.g. 'Suborder weight over 1000 kg'.
                                    if (isCorrectWeight == false)
                                    {
                                        item.isTransportationCalculated = false;
                                        item.TransportationNote = "Suborder weight over " + maxWeightLimit + " kg";
                                    }
                                    else
                                    {
                                        // A result at or below 0 is turned into a note. For 0, the
                                        // text always names 30 kg, whatever the pooled weight was.
                                        if (totalDeliveryCost <= 0)
                                        {
                                            item.isTransportationCalculated = false;
                                            item.TransportationNote = GetTransportationNoteByErrorCode((int)totalDeliveryCost);
                                            if (totalDeliveryCost == 0)
                                            {
                                                item.TransportationNote += $" from {TransportationOriginCountryCode} to {request.DeliveryCountry}, carton weight: 30 kg";
                                            }
                                        }
                                        else
                                        {
                                            // With a positive total, only items with no shipping
                                            // method or the 'Courier' method get a share. Any
                                            // other method zeroes the cost and flags the item
                                            // without adding a note.
                                            if(!string.IsNullOrEmpty(item.ShippingMethod) && item.ShippingMethod!= "Courier")
                                            {
                                                item.TransportationCost = 0;
                                                item.isTransportationCalculated = false;
                                            }
                                            else
                                            {
                                                // The share is the total per pooled kg times the
                                                // item's own weight, e.g. 90 over 75 is 1.2 per kg,
                                                // so a 25 kg item gets 30.
                                                item.TransportationCost += ((totalDeliveryCost / (decimal)OderWeight) * (decimal)item.OrderedQuantity) * (decimal)item.UnitWeight / (int)item.PiecesPerUnit;
                                                item.TransportationCost = Math.Round(item.TransportationCost.Value, 2);
                                                item.isTransportationCalculated = true;
                                            }
                                        }
                                    }
                                    // Unlike the carton loop, this writes the total even when the
                                    // item is uncalculated, as long as TransportationCost is not
                                    // null.
                                    if ((request.IsISPs == false) && !(request.IsTransportationThroughHub && request.IsHubFirstPart) && (item.TransportationCost != null))
                                    {
                                        item.TotalWithTransportationCost = item.TotalWithoutTransportationCost + item.TransportationCost;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // With pooling off, items without units per carton are not priced and get
                        // only a note.
                        foreach (var item in request.Suborder.Items)
                        {
                            if (
                                    item.isTransportationFree == false &&
                                    item.IsPickupatWarehouse == false && 
                                    item.DisableTransportationCostCalculation == false &&
                                    (item.UnitsPerCarton == null || item.UnitsPerCarton == 0)
                               )
                            {
                                item.isTransportationCalculated = false;
                                item.TransportationNote = "No UnitsPerCarton info";
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Prices a suborder's items with GetTransportationPrice_GLD. Pallet items are charged at a
        /// per-pallet rate, items with units per carton as full cartons plus one partial carton,
        /// and the rest by splitting total weight by the product's carton weight. Every item is
        /// relabelled and reset first. A price of exactly 0 marks the item uncalculated with a
        /// note. Unlike ProcessSuborderDSVRates, there is no weight limit and no error-code note.
        /// </summary>
        public void ProcessSuborderTalritorRates(ShoppingCartSuborder sub, string deliveryCountry, int currencyID, bool isISPs)
        {
            string TransportationOriginCountryCode;

            if (isISPs)
            {
                // Same as the rate method above: the items list must not be empty, and only the
                // first item's warehouse counts.
                TransportationOriginCountryCode = sub.Items[0].WarehouseCountry;
            }
            else
            {
                TransportationOriginCountryCode = sub.TransportationOriginCountry;
                // 'xx' stops the method before any lookup. Every item is labelled, flagged and
                // noted, and a null origin throws on ToLower.
                if (sub.TransportationOriginCountry.ToLower() == "xx")
                {
                    foreach (var item in sub.Items)
                    {
                        item.TransportationOrganisation = "GLD";
                        item.isTransportationCalculated = false;
                        item.TransportationNote = "Product's transportation origin country set to 'Calculate freight'";
                    }
                    return;
                }
            }

            // Deliveries to PL are priced from PL whatever the warehouse or suborder origin was.
            if (deliveryCountry.ToLower() == "pl")
                TransportationOriginCountryCode = "PL";

            decimal palletDeliveryCost = 0;
            // The per-pallet price is fetched once, as 1 pallet with mass 0, and only when some
            // priced item has pallets; otherwise it stays 0.
            if (sub.Items.Where(oi => (oi.isTransportationFree == false && oi.IsPickupatWarehouse == false && oi.DisableTransportationCostCalculation == false && oi.NumberOfPalettes > 0)).Select(oi => oi.ProductID).Count() > 0)
            {
                // delivery cost per pallet
                palletDeliveryCost = Convert.ToDecimal(GetTransportationPrice_GLD(TransportationOriginCountryCode, deliveryCountry, 1, 0, sub.DeliveryDate, currencyID));
            }

            // deliveryCost is shared across items and steps and is overwritten by each lookup.
            decimal deliveryCost = 0;

            foreach (var item in sub.Items)
            {
                // Every item, free and pickup ones included, is relabelled, zeroed and marked
                // calculated before its own checks, so costs from an earlier call are discarded.
                item.TransportationOrganisation = "GLD";
                item.TransportationCost = 0;
                item.isTransportationCalculated = true;

                if (item.DisableTransportationCostCalculation == true)
                {
                    item.isTransportationCalculated = false;
                    item.TransportationNote = "Product set to manual transportation cost calculation";
                }
                else if (item.isTransportationFree == false && item.IsPickupatWarehouse == false)
                {
                    // Pallet items cost pallets times the pallet price, e.g. 3 * 120 = 360. Their
                    // carton and unit counts are zeroed, which also removes them from the handling
                    // counts in ProcessSuborderTransportationCost. If the pallet price is 0, the
                    // item falls through to the carton rules.
                    if (item.NumberOfPalettes > 0 && palletDeliveryCost > 0)
                    {
                        // Pallet: delivery cost per pallet * number of pallets as delivery cost
                        item.TransportationCost = (decimal)item.NumberOfPalettes * palletDeliveryCost;
                        item.NumberOfCartons = 0;
                        item.NumberOfUnits = 0;
                    }
                    else if (item.UnitsPerCarton != null && item.UnitsPerCarton > 0)
                    {
                        // Full cartons are priced once at the carton weight and multiplied by the
                        // count. Only a result of exactly 0 is treated as failure.
                        if (item.NumberOfCartons > 0)
                        {
                            // Carton: carton weigth > deliver cost * number_of_cartons as delivery cost
                            deliveryCost = Convert.ToDecimal(GetTransportationPrice_GLD(TransportationOriginCountryCode, deliveryCountry, 0, (float)item.CartonWeight, sub.DeliveryDate, currencyID));
                            if (deliveryCost == 0)
                            {
                                item.isTransportationCalculated = false;
                                item.TransportationNote = "Transportation rate not found from " + TransportationOriginCountryCode + " to " + deliveryCountry + ", carton weight: " + item.CartonWeight + " kg";
                            }
                            else
                            {
                                item.TransportationCost += deliveryCost * item.NumberOfCartons;
                            }
                        }

                        // Single item: number of items * unitweigth > 0 delivery cost per item  as delivery cost
                        double numOfUnitsWeight = 0;
                        // Loose units go as one shipment weighing units * unit weight, and only
                        // while the item is still calculated.
                        if (item.isTransportationCalculated == true)
                        {
                            numOfUnitsWeight = item.NumberOfUnits.Value * (double)item.UnitWeight;
                            if (numOfUnitsWeight > 0)
                            {

                                deliveryCost = Convert.ToDecimal(GetTransportationPrice_GLD(TransportationOriginCountryCode, deliveryCountry, 0, (float)numOfUnitsWeight, sub.DeliveryDate, currencyID));
                                if (deliveryCost == 0)
                                {
                                    item.isTransportationCalculated = false;
                                    item.TransportationNote = "Transportation rate not found from " + TransportationOriginCountryCode + " to " + deliveryCountry + ", partially full carton weight: " + numOfUnitsWeight + " kg";
                                }
                                else
                                {

                                    item.TransportationCost += deliveryCost;

                                }
                                // After any loose-unit lookup, successful or not, the partial
                                // carton counts as one more carton and units become 0, e.g. 4
                                // cartons and 3 units end as 5 cartons.
                                item.NumberOfCartons += 1;
                                item.NumberOfUnits = 0;
                            }
                        }
                        if (item.isTransportationCalculated == true)
                        {
                            // Only calculated items are rounded to 2 decimals.
                            item.TransportationCost = Math.Round(item.TransportationCost.Value, 2);
                        }
                    }
                    else
                    {
                        // Without units per carton, the product's carton weight splits the order
                        // weight. E.g. 23 pieces at 5 per unit with unit weight 2 give 9.2; with a
                        // carton weight of 4 that is floor(2.3) = 2 full cartons and a rest of
                        // 1.2. This is priced as 2 cartons plus one rest shipment, leaving
                        // NumberOfCartons at 3.
                        if (item.CartonWeightOnProduct != null && item.CartonWeightOnProduct > 0)
                        {
                            item.CartonWeight = item.CartonWeightOnProduct;
                            decimal totalItemWeight = (decimal)item.OrderedQuantity * (decimal)item.UnitWeight;
                            // numOfCartons holds the order weight, not a count; the carton count
                            // is derived from it on the next line.
                            double numOfCartons = (double)(totalItemWeight / (decimal)item.PiecesPerUnit.Value);
                            item.NumberOfCartons = (int)Math.Floor((decimal)numOfCartons / (decimal)item.CartonWeight);
                            double restOfCarton = numOfCartons - item.NumberOfCartons.Value * item.CartonWeight.Value;
                            item.NumberOfUnits = 0;

                            if (item.NumberOfCartons > 0)
                            {
                                deliveryCost = Convert.ToDecimal(GetTransportationPrice_GLD(TransportationOriginCountryCode, deliveryCountry, 0, (float)item.CartonWeight, sub.DeliveryDate, currencyID));
                                if (deliveryCost == 0)
                                {
                                    item.isTransportationCalculated = false;
                                    item.TransportationNote = "Transportation rate not found from " + TransportationOriginCountryCode + " to " + deliveryCountry + ", carton weight: " + item.CartonWeight + " kg";
                                }
                                else
                                {
                                    item.TransportationCost += deliveryCost * item.NumberOfCartons;
                                }
                            }

                            if (item.isTransportationCalculated == true && restOfCarton > 0)
                            {
                                deliveryCost = Convert.ToDecimal(GetTransportationPrice_GLD(TransportationOriginCountryCode, deliveryCountry, 0, (float)restOfCarton, sub.DeliveryDate, currencyID));
                                if (deliveryCost == 0)
                                {
                                    item.isTransportationCalculated = false;
                                    item.TransportationNote = "Transportation rate not found from " + TransportationOriginCountryCode + " to " + deliveryCountry + ", partially full carton weight: " + restOfCarton + " kg";
                                }
                                else
                                {
                                    item.TransportationCost += deliveryCost;
                                }
                                item.NumberOfCartons = item.NumberOfCartons + 1;
                            }
                        }
                        else
                        {
                            // With neither units per carton nor a product carton weight, the item
                            // cannot be priced.
                            item.isTransportationCalculated = false;
                            item.TransportationNote = "No 'Units per carton' or 'Carton weight' information";
                        }
                    }
                }

                // Totals including transport are written only for non-ISP suborders and calculated
                // items.
                if (isISPs == false && item.TransportationCost != null && item.isTransportationCalculated == true)
                {
                    item.TotalWithTransportationCost = item.TotalWithoutTransportationCost + item.TransportationCost;
                }
            }
        }

        /// <summary>
        /// Builds the suborder's transport figures from its items. The sum of non-excluded item
        /// costs becomes the basic cost and the start of the total; then a handling cost is added
        /// and the total rounded with Utils.LinkRound. The handling model follows the same setting
        /// as the item-level handling steps: either per carton and unit with a minimum, or a flat
        /// price per order item with a per-suborder minimum.
        /// </summary>
        public void ProcessSuborderTransportationCost(ShoppingCartSuborder suborder, int CurrencyID, TransportationHandlingCosts transhc, int CustomerID, TransportationHandlingCostPrice transhcp)
        {
            // The nullable Sum skips items without a cost, e.g. 10, null and 5.5 give 15.5.
            suborder.SuborderTransportationCost = suborder.Items.Where(oi => oi.ExcludeItem == false).Select(oi => oi.TransportationCost).Sum();
            suborder.SuborderTransportationBasicCost = suborder.SuborderTransportationCost;
            decimal handlingCost = 0;
            if (ConfigurationManager.AppSettings["TransportationHandlingCostPerCartonsUnits"] == null || ConfigurationManager.AppSettings["TransportationHandlingCostPerCartonsUnits"].ToString().ToLower() == "true")
            {
                if (transhc == null)
                    transhc = GetTransportationHandlingCosts(CurrencyID);
                // NumberOfCartons and NumberOfUnits must be set on every counted item, which the
                // packing steps do; a null count throws here.
                int numOfCartons = suborder.Items.Where(oi => oi.ExcludeItem == false && oi.isTransportationHandlingCostFree == false).Select(oi => oi.NumberOfCartons.Value).Sum();
                int numOfUnits = suborder.Items.Where(oi => oi.ExcludeItem == false && oi.isTransportationHandlingCostFree == false).Select(oi => oi.NumberOfUnits.Value).Sum();
                handlingCost = (decimal)numOfCartons * transhc.CostPerCarton; // There are question if we should just round handling cost for the carton or for the whole suborder.
                handlingCost = handlingCost + ((decimal)numOfUnits * transhc.CostPerUnit);            

                // A suborder with no cartons and no units keeps 0 rather than the minimum. E.g. 2
                // cartons at 10 give 20, which a minimum of 50 raises to 50, but 0 cartons and 0
                // units stay at 0.
                if (handlingCost < transhc.MinimumCost && ((numOfCartons + numOfUnits) > 0)) //Check if handling cost is less then miminum it sets is as a minimum
                    handlingCost = transhc.MinimumCost;

                // The handling cost is rounded on its own, then the total including it is rounded
                // again.
                handlingCost = (decimal)Utils.LinkRound(handlingCost);

                suborder.SuborderTransportationHandlingCost = handlingCost;
                suborder.SuborderTransportationCost = suborder.SuborderTransportationCost + handlingCost;
                suborder.SuborderTransportationCost = Utils.LinkRound(suborder.SuborderTransportationCost);
            }
            else
            {
                var handlingCostPerOrder = 0m;
                // Counts the non-excluded items that are not handling-free. With none, the flat
                // handling cost stays 0.
                int amountOfOrderItems = suborder.Items.Where(oi => oi.ExcludeItem == false && oi.isTransportationHandlingCostFree == false).Select(oi => oi.ShoppingCartItemID).Count();
                if (amountOfOrderItems > 0)
                {
                    // The first item's per-item price and minimum apply to the whole suborder when
                    // both are set, e.g. 3 items at 4 give 12, which a minimum of 15 raises to 15.
                    if (suborder.Items[0].HandlingPricePerOrderItem != null && suborder.Items[0].MinimumHandlingPricePerSuborder != null)
                    {
                        handlingCostPerOrder =  amountOfOrderItems * suborder.Items[0].HandlingPricePerOrderItem.Value;
                        if (handlingCostPerOrder < suborder.Items[0].MinimumHandlingPricePerSuborder)
                        {
                            handlingCostPerOrder = suborder.Items[0].MinimumHandlingPricePerSuborder.Value;
                        }
                    }
                    else
                    {
                        // Otherwise the customer's first handling price applies. With no price
                        // found the cost is 0 and no minimum is used.
                        if (transhcp == null)
                            transhcp = new TransportationHandlingCostPrices().GetTransportationHandlingCostPrices(CustomerID, CurrencyID).FirstOrDefault();
                        handlingCostPerOrder = amountOfOrderItems * (transhcp?.PricePerOrderItem ?? 0m);
                        if (transhcp != null && handlingCostPerOrder < transhcp.MinimumPricePerSuborder)
                        {
                            handlingCostPerOrder = (decimal)transhcp.MinimumPricePerSuborder;
                        }
                    }
                    handlingCostPerOrder = (decimal)Utils.LinkRound(handlingCostPerOrder);

                }

                suborder.SuborderTransportationHandlingCost = handlingCostPerOrder; //Since here we rund the handlign cost for the whole suborder.
                suborder.SuborderTransportationCost = suborder.SuborderTransportationCost + handlingCostPerOrder;
                suborder.SuborderTransportationCost = Utils.LinkRound(suborder.SuborderTransportationCost);
            }
        }

        /// <summary>
        /// Calls the stored procedure and reads its RETURN status. Only 1 means the region is in
        /// the EU, so 0 or any other status gives false.
        /// </summary>
        public bool IsCountryRegionInEU(string countryRegionCode)
        {
            int ret = 0;

            var connection = OpenConnection();
            try
            {
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = "[dbo].[IsCountryRegionInEU]";

                    command.Parameters.Add(new SqlParameter("CountryRegionCode", countryRegionCode));
                    // A ReturnValue parameter receives the procedure's RETURN status; its name is
                    // not matched against the procedure.
                    SqlParameter returnParameter = command.Parameters.Add("@ReturnVal", SqlDbType.Int);
                    returnParameter.Direction = ParameterDirection.ReturnValue;

                    command.ExecuteNonQuery();
                    ret = (int)returnParameter.Value;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            return (ret == 1);
        }

        /// <summary>
        /// Returns the EuropeanUnionCountryCode of the first row the procedure returns, or null
        /// when there are no rows. A NULL column becomes an empty string through DBNull.ToString.
        /// </summary>
        public string CheckDHLEuropeanUnionCountry(string DeliveryCountry)
        {
            string europeanUnionCountryCode = null;

            DataTable dataTable = new DataTable();
            var connection = OpenConnection();
            try
            {
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = "[dbo].[CheckDHLEuropeanUnionCountry]";

                    command.Parameters.Add(new SqlParameter("DeliveryCountry", DeliveryCountry));
                    
                    SqlDataAdapter adapter = new SqlDataAdapter();
                    adapter.SelectCommand = command;
                    adapter.Fill(dataTable);

                    if (dataTable.Rows.Count != 0)
                    {
                        europeanUnionCountryCode = Convert.ToString(dataTable.Rows[0]["EuropeanUnionCountryCode"].ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            return europeanUnionCountryCode;
        }

        /// <summary>
        /// Reads the customer's hub address and its origin and destination countries from one
        /// procedure call that returns three result sets. The first row of the first set fills the
        /// hub fields, so an empty set throws, and NULL text becomes an empty string.
        /// ProcessOrderItemTransportationCost treats an empty hub country as 'no hub' and calls
        /// this with onlySelectedCountries set.
        /// </summary>
        public TransportationHubCountries GetTransportationHubCountries(int customerID, bool onlySelectedCountries = false)
        {
            var result = new TransportationHubCountries();

            DataSet dataSet = new DataSet();
            var connection = OpenConnection();
            try
            {
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = "[dbo].[GetTransportationHubCountries]";

                    command.Parameters.Add(new SqlParameter("CustomerID", customerID));
                    command.Parameters.Add(new SqlParameter("OnlySelectedCountries", onlySelectedCountries));

                    SqlDataAdapter adapter = new SqlDataAdapter();
                    adapter.SelectCommand = command;
                    // The mappings rename the adapter's default table names by position, so the
                    // procedure must return the sets in exactly this order.
                    adapter.TableMappings.Add("Table", "HubAddress");
                    adapter.TableMappings.Add("Table1", "OriginCountries");
                    adapter.TableMappings.Add("Table2", "DestinationCountries");
                    adapter.Fill(dataSet);

                    result.TransportationHubAddress = dataSet.Tables["HubAddress"].Rows[0]["TransportationHubAddress"].ToString();
                    result.TransportationHubCity = dataSet.Tables["HubAddress"].Rows[0]["TransportationHubCity"].ToString();
                    result.TransportationHubPostalCode = dataSet.Tables["HubAddress"].Rows[0]["TransportationHubPostalCode"].ToString();
                    result.TransportationHubCountry = dataSet.Tables["HubAddress"].Rows[0]["TransportationHubCountry"].ToString();
                    result.TransportationHubContactPerson = dataSet.Tables["HubAddress"].Rows[0]["TransportationHubContactPerson"].ToString();
                    result.TransportationHubEmail = dataSet.Tables["HubAddress"].Rows[0]["TransportationHubEmail"].ToString();
                    result.TransportationHubPhoneNumber = dataSet.Tables["HubAddress"].Rows[0]["TransportationHubPhoneNumber"].ToString();
                    result.TransportationHubCompanyName = dataSet.Tables["HubAddress"].Rows[0]["TransportationHubCompanyName"].ToString();
                    // NULL stays null. Otherwise the value is unboxed as double, so the column
                    // must hold a float value or the cast throws.
                    result.TransportationHubAverageCustomFeePercentage = dataSet.Tables["HubAddress"].Rows[0]["TransportationHubAverageCustomFeePercentage"] != DBNull.Value ? (double?)dataSet.Tables["HubAddress"].Rows[0]["TransportationHubAverageCustomFeePercentage"] : null;
                    result.TransportationOriginCountries = ProcessTransportationHubOriginCountriesDataSet(dataSet.Tables["OriginCountries"].Rows);
                    result.DestinationCountries = ProcessTransportationHubDestinationCountriesDataSet(dataSet.Tables["DestinationCountries"].Rows);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }
            return result;
        }

        /// <summary>
        /// Maps each origin-country row to a Country. CountryID and IsSelected are cast directly,
        /// so NULL in either throws.
        /// </summary>
        public List<Country> ProcessTransportationHubOriginCountriesDataSet(DataRowCollection originCountries)
        {
            var result = new List<Country>();
            Country country;

            foreach (DataRow row in originCountries)
            {
                country = new Country()
                {
                    CountryID = (int)row["CountryID"],
                    Name = row["CountryName"].ToString(),
                    Alpha2Code = row["Alpha2Code"].ToString(),
                    isSelected = (bool)row["IsSelected"]
                };
                result.Add(country);
            }
            return result;
        }

        /// <summary>
        /// Applies the same mapping as the origin list to the destination rows.
        /// </summary>
        public List<Country> ProcessTransportationHubDestinationCountriesDataSet(DataRowCollection destinationCountries)
        {
            var result = new List<Country>();
            Country country;

            foreach (DataRow row in destinationCountries)
            {
                country = new Country()
                {
                    CountryID = (int)row["CountryID"],
                    Name = row["CountryName"].ToString(),
                    Alpha2Code = row["Alpha2Code"].ToString(),
                    isSelected = (bool)row["IsSelected"]
                };
                result.Add(country);
            }
            return result;
        }

        /// <summary>
        /// Saves the hub address and country selections for a customer. It returns false without
        /// touching the database when either country list is null. Hub text fields pass through
        /// Utils.EmptyString2DBNull, and the two lists go out as table-valued parameters.
        /// </summary>
        public bool UpdateTransportationHubCountries(int customerID, TransportationHubCountries hubCountries)
        {
            if (hubCountries?.TransportationOriginCountries == null || hubCountries.DestinationCountries == null)
            {
                return false;
            }

            int ret = 0;

            var connection = OpenConnection();
            try
            {
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = "[dbo].[UpdateTransportationHubCountries]";

                    command.Parameters.Add(new SqlParameter("CustomerID", customerID));

                    command.Parameters.Add(new SqlParameter("TransportationHubAddress", Utils.EmptyString2DBNull(hubCountries.TransportationHubAddress)));
                    command.Parameters.Add(new SqlParameter("TransportationHubCity", Utils.EmptyString2DBNull(hubCountries.TransportationHubCity)));
                    command.Parameters.Add(new SqlParameter("TransportationHubPostalCode", Utils.EmptyString2DBNull(hubCountries.TransportationHubPostalCode)));
                    command.Parameters.Add(new SqlParameter("TransportationHubCountry", Utils.EmptyString2DBNull(hubCountries.TransportationHubCountry)));
                    command.Parameters.Add(new SqlParameter("TransportationHubContactPerson", Utils.EmptyString2DBNull(hubCountries.TransportationHubContactPerson)));
                    command.Parameters.Add(new SqlParameter("TransportationHubEmail", Utils.EmptyString2DBNull(hubCountries.TransportationHubEmail)));
                    command.Parameters.Add(new SqlParameter("TransportationHubPhoneNumber", Utils.EmptyString2DBNull(hubCountries.TransportationHubPhoneNumber)));
                    command.Parameters.Add(new SqlParameter("TransportationHubCompanyName", Utils.EmptyString2DBNull(hubCountries.TransportationHubCompanyName)));
                    command.Parameters.Add(new SqlParameter("TransportationHubAverageCustomFeePercentage", hubCountries.TransportationHubAverageCustomFeePercentage));

                    var originCountries = new DataTable("OriginCountries");
                    // Only selected countries are added, each as one CountryID row; a list with
                    // nothing selected sends an empty table.
                    originCountries.Columns.Add("CountryID");
                    foreach(var oc in hubCountries.TransportationOriginCountries)
                    {
                        if (oc.isSelected == true)
                            originCountries.Rows.Add(oc.CountryID);
                    }
                    var originCountriesParam = command.Parameters.AddWithValue("OriginCountries", originCountries);
                    // Structured makes the DataTable travel as a table-valued parameter.
                    originCountriesParam.SqlDbType = SqlDbType.Structured;

                    var destinationCountries = new DataTable("DestinationCountries");
                    destinationCountries.Columns.Add("CountryID");
                    foreach (var dc in hubCountries.DestinationCountries)
                    {
                        if (dc.isSelected == true)
                            destinationCountries.Rows.Add(dc.CountryID);
                    }
                    var destinationCountriesParam = command.Parameters.AddWithValue("DestinationCountries", destinationCountries);
                    destinationCountriesParam.SqlDbType = SqlDbType.Structured;

                    SqlParameter returnParameter = command.Parameters.Add("@ReturnVal", SqlDbType.Int);
                    returnParameter.Direction = ParameterDirection.ReturnValue;

                    command.ExecuteNonQuery();
                    ret = (int)returnParameter.Value;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            // Success here is a RETURN of 0, unlike the create, update-price and delete methods,
            // which expect 1.
            return (ret == 0);
        }

        /// <summary>
        /// Returns false for a null zone and true only when the procedure returns 1.
        /// </summary>
        public bool CreateTransportationZone(TransportationZone tz)
        {
            if (tz == null)
            {
                return false;
            }

            int ret = 0;

            var connection = OpenConnection();
            try
            {
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = "[dbo].[CreateTransportationZone]";

                    command.Parameters.Add(new SqlParameter("PriceListID", tz.PriceListID));
                    command.Parameters.Add(new SqlParameter("TransportationZoneTypeID", tz.TransportationZoneTypeID));
                    // The four optional zone fields are sent only when set; omitted parameters are
                    // left for the procedure to handle.
                    if (tz.CountryRegionId != null)
                        command.Parameters.Add(new SqlParameter("CountryRegionId", tz.CountryRegionId));
                    if (tz.CountryRegionCode2 != null)
                        command.Parameters.Add(new SqlParameter("CountryRegionCode2", tz.CountryRegionCode2));
                    if (tz.ExportZone != null)
                        command.Parameters.Add(new SqlParameter("ExportZone", tz.ExportZone));
                    if (tz.ImportZone != null)
                        command.Parameters.Add(new SqlParameter("ImportZone", tz.ImportZone));
                    SqlParameter returnParameter = command.Parameters.Add("@ReturnVal", SqlDbType.Int);
                    returnParameter.Direction = ParameterDirection.ReturnValue;

                    command.ExecuteNonQuery();
                    ret = (int)returnParameter.Value;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            return (ret == 1);
        }

        /// <summary>
        /// All six rate values are always sent. Returns false for a null rate and true only when
        /// the procedure returns 1.
        /// </summary>
        public bool CreateTransportationRate(TransportationRate tr)
        {
            if (tr == null)
            {
                return false;
            }

            int ret = 0;

            var connection = OpenConnection();
            try
            {
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = "[dbo].[CreateTransportationRate]";

                    command.Parameters.Add(new SqlParameter("PriceListID", tr.PriceListID));
                    command.Parameters.Add(new SqlParameter("ShipmentServiceTypeID", tr.ShipmentServiceTypeID));
                    command.Parameters.Add(new SqlParameter("Zone", tr.Zone));
                    command.Parameters.Add(new SqlParameter("Mass", tr.Mass));
                    command.Parameters.Add(new SqlParameter("Rate", tr.Rate));
                    command.Parameters.Add(new SqlParameter("CurrencyID", tr.CurrencyID));
                    SqlParameter returnParameter = command.Parameters.Add("@ReturnVal", SqlDbType.Int);
                    returnParameter.Direction = ParameterDirection.ReturnValue;

                    command.ExecuteNonQuery();
                    ret = (int)returnParameter.Value;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            return (ret == 1);
        }

        /// <summary>
        /// Runs the procedure and maps each row with FetchReaderTransportationOrganisations. The
        /// reader is closed after the last row and the connection in finally.
        /// </summary>
        public List<TransportationOrganisation> GetTransportationOrganisations()
        {
            List<TransportationOrganisation> list = new List<TransportationOrganisation>();

            var connection = OpenConnection();
            try
            {
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = "[dbo].[GetTransportationOrganisations]";

                    SqlDataReader reader = command.ExecuteReader();

                    while (reader.Read())
                    {
                        list.Add(FetchReaderTransportationOrganisations(reader));
                    }

                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            return list;
        }

        /// <summary>
        /// Maps the reader's current row; a NULL TransportationOrganisationID throws on the int
        /// cast.
        /// </summary>
        public TransportationOrganisation FetchReaderTransportationOrganisations(SqlDataReader reader)
        {
            TransportationOrganisation transportationOrganisation = new TransportationOrganisation(){
                TransportationOrganisationID = (int)reader["TransportationOrganisationID"],
                Title = reader["Title"].ToString()
            };

            return transportationOrganisation;
        }

        /// <summary>
        /// The history flag is sent as 1 or 0; which lists it selects is up to the procedure.
        /// </summary>
        public List<TransportationPriceList> GetTransportationPriceLists(bool history)
        {
            List<TransportationPriceList> list = new List<TransportationPriceList>();

            var connection = OpenConnection();
            try
            {
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = "[dbo].[GetTransportationPriceLists]";
                    command.Parameters.Add(new SqlParameter("History", (history ? 1 : 0)));

                    SqlDataReader reader = command.ExecuteReader();

                    while (reader.Read())
                    {
                        list.Add(FetchReaderTransportationPriceLists(reader));
                    }

                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            return list;
        }

        /// <summary>
        /// ValidFrom and ValidThru are cast directly, so a NULL date in either throws
        /// InvalidCastException.
        /// </summary>
        public TransportationPriceList FetchReaderTransportationPriceLists(SqlDataReader reader)
        {
            TransportationPriceList transportationPriceLists = new TransportationPriceList(){
                PriceListID = (int)reader["PriceListID"],
                TransportationOrganisationID = (int)reader["TransportationOrganisationID"],
                TransportationOrganisationTitle = reader["Title"].ToString(),
                ValidFrom = (DateTime)reader["ValidFrom"],
                ValidThru = (DateTime)reader["ValidThru"]
            };

            return transportationPriceLists;
        }

        /// <summary>
        /// Uses the same reader pattern as GetTransportationOrganisations, mapping rows with
        /// FetchReaderTransportationRegions.
        /// </summary>
        public List<TransportationRegion> GetTransportationRegions()
        {
            List<TransportationRegion> list = new List<TransportationRegion>();

            var connection = OpenConnection();
            try
            {
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = "[dbo].[GetTransportationRegions]";

                    SqlDataReader reader = command.ExecuteReader();

                    while (reader.Read())
                    {
                        list.Add(FetchReaderTransportationRegions(reader));
                    }

                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            return list;
        }

        /// <summary>
        /// A NULL CountryRegionCode2 becomes an empty string, while a NULL CountryRegionID throws.
        /// </summary>
        public TransportationRegion FetchReaderTransportationRegions(SqlDataReader reader)
        {
            TransportationRegion transportationRegion = new TransportationRegion(){
                CountryRegionID = (int)reader["CountryRegionID"],
                CountryRegionName = reader["CountryRegionName"].ToString(),
                CountryRegionCode2 = reader["CountryRegionCode2"].ToString()
            };

            return transportationRegion;
        }

        /// <summary>
        /// Uses the same reader pattern, mapping rows with FetchReaderTransportationShipmentTypes.
        /// </summary>
        public List<TransportationShipmentType> GetTransportationShipmentTypes()
        {
            List<TransportationShipmentType> list = new List<TransportationShipmentType>();

            var connection = OpenConnection();
            try
            {
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = "[dbo].[GetTransportationShipmentTypes]";

                    SqlDataReader reader = command.ExecuteReader();

                    while (reader.Read())
                    {
                        list.Add(FetchReaderTransportationShipmentTypes(reader));
                    }

                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            return list;
        }

        public TransportationShipmentType FetchReaderTransportationShipmentTypes(SqlDataReader reader)
        {
            TransportationShipmentType transportationShipmentTypes = new TransportationShipmentType(){
                ShipmentTypeID = (int)reader["ShipmentTypeID"],
                Title = reader["Title"].ToString()
            };

            return transportationShipmentTypes;
        }

        /// <summary>
        /// Uses the same reader pattern, mapping rows with
        /// FetchReaderTransportationShipmentServiceTypes.
        /// </summary>
        public List<TransportationShipmentServiceType> GetTransportationShipmentServiceTypes()
        {
            List<TransportationShipmentServiceType> list = new List<TransportationShipmentServiceType>();

            var connection = OpenConnection();
            try
            {
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = "[dbo].[GetTransportationShipmentServiceTypes]";

                    SqlDataReader reader = command.ExecuteReader();

                    while (reader.Read())
                    {
                        list.Add(FetchReaderTransportationShipmentServiceTypes(reader));
                    }

                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            return list;
        }

        public TransportationShipmentServiceType FetchReaderTransportationShipmentServiceTypes(SqlDataReader reader)
        {
            TransportationShipmentServiceType transportationShipmentServiceType = new TransportationShipmentServiceType(){
                ShipmentServiceTypeID = (int)reader["ShipmentServiceTypeID"],
                Title = reader["Title"].ToString()
            };

            return transportationShipmentServiceType;
        }

        /// <summary>
        /// Each filter is sent only when given, so null filters are left out of the call; e.g. only
        /// a price list ID sends just PriceListID.
        /// </summary>
        public List<TransportationPriceDetail> GetTransportationPriceDetails(int? priceListID, int? sendingFrom, int? sendingTo)
        {
            List<TransportationPriceDetail> list = new List<TransportationPriceDetail>();

            var connection = OpenConnection();
            try
            {
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = "[dbo].[GetTransportationPriceDetails]";

                    if (priceListID != null)
                        command.Parameters.Add(new SqlParameter("PriceListID", priceListID));
                    if (sendingFrom != null)
                        command.Parameters.Add(new SqlParameter("SendingFrom", (int)sendingFrom));
                    if (sendingTo != null)
                        command.Parameters.Add(new SqlParameter("SendingTo", (int)sendingTo));

                    SqlDataReader reader = command.ExecuteReader();

                    while (reader.Read())
                    {
                        list.Add(FetchReaderTransportationPriceDetails(reader));
                    }

                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            return list;
        }

        /// <summary>
        /// priceMatrixDetailID is sent as TransportationDetailID and only the price is updated.
        /// Returns false for a null detail and true only when the procedure returns 1.
        /// </summary>
        public bool UpdateTransportationPriceDetails(TransportationPriceDetail tpd, int priceMatrixDetailID)
        {
            if (tpd == null)
            {
                return false;
            }

            int ret = 0;

            var connection = OpenConnection();
            try
            {
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = "[dbo].[UpdateTransportationPriceDetails]";

                    command.Parameters.Add(new SqlParameter("TransportationDetailID", priceMatrixDetailID));

                    command.Parameters.Add(new SqlParameter("Price", tpd.Price));
                    SqlParameter returnParameter = command.Parameters.Add("@ReturnVal", SqlDbType.Int);
                    returnParameter.Direction = ParameterDirection.ReturnValue;

                    command.ExecuteNonQuery();
                    ret = (int)returnParameter.Value;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            return (ret == 1);
        }

        /// <summary>
        /// Sends a new price detail, adding each region ID or code only when it is set.
        /// CalculationType is trimmed first, so a null value throws inside the try and the
        /// connection is still closed in finally.
        /// </summary>
        public bool CreateTransportationPriceDetails(TransportationPriceDetail tpd)
        {
            if (tpd == null)
            {
                return false;
            }

            int ret = 0;

            var connection = OpenConnection();
            try
            {
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = "[dbo].[CreateTransportationPriceDetails]";

                    command.Parameters.Add(new SqlParameter("PriceListID", tpd.PriceListID));
                    if (tpd.SendingFromCountryRegionId != null)
                        command.Parameters.Add(new SqlParameter("SendingFromCountryRegionId", tpd.SendingFromCountryRegionId));
                    if (tpd.SendingFromCountryRegionCode2 != null)
                        command.Parameters.Add(new SqlParameter("SendingFromCountryRegionCode2", tpd.SendingFromCountryRegionCode2));
                    if (tpd.SendingToCountryRegionId != null)
                        command.Parameters.Add(new SqlParameter("SendingToCountryRegionId", tpd.SendingToCountryRegionId));
                    if (tpd.SendingToCountryRegionCode2 != null)
                        command.Parameters.Add(new SqlParameter("SendingToCountryRegionCode2", tpd.SendingToCountryRegionCode2));
                    command.Parameters.Add(new SqlParameter("ShipmentServiceTypeID", tpd.ShipmentServiceTypeID));
                    command.Parameters.Add(new SqlParameter("ShipmentTypeID", tpd.ShipmentTypeID));
                    command.Parameters.Add(new SqlParameter("CalculationType", tpd.CalculationType.Trim()));
                    command.Parameters.Add(new SqlParameter("Mass", tpd.Mass));
                    command.Parameters.Add(new SqlParameter("Price", tpd.Price));
                    SqlParameter returnParameter = command.Parameters.Add("@ReturnVal", SqlDbType.Int);
                    returnParameter.Direction = ParameterDirection.ReturnValue;

                    command.ExecuteNonQuery();
                    ret = (int)returnParameter.Value;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            return (ret == 1);
        }

        /// <summary>
        /// Deletes by ID and returns true only when the procedure returns 1.
        /// </summary>
        public bool DeleteTransportationPriceDetails(int priceMatrixDetailID)
        {
            int ret = 0;

            var connection = OpenConnection();
            try
            {
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = "[dbo].[DeleteTransportationPriceDetails]";

                    command.Parameters.Add(new SqlParameter("TransportationDetailID", priceMatrixDetailID));
                    SqlParameter returnParameter = command.Parameters.Add("@ReturnVal", SqlDbType.Int);
                    returnParameter.Direction = ParameterDirection.ReturnValue;

                    command.ExecuteNonQuery();
                    ret = (int)returnParameter.Value;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            return (ret == 1);
        }

        /// <summary>
        /// SendingFrom and SendingTo fill the region ID properties. Every value column is cast
        /// directly, so NULL in any of them throws.
        /// </summary>
        public TransportationPriceDetail FetchReaderTransportationPriceDetails(SqlDataReader reader)
        {
            TransportationPriceDetail transportationPriceDetails = new TransportationPriceDetail(){
                        PriceMatrixDetailID = (int)reader["PriceMatrixDetailID"],
                        ShipmentServiceTypeID = (int)reader["ShipmentServiceTypeID"],
                        ShipmentServiceType = reader["ShipmentServiceType"].ToString(),
                        ShipmentTypeID = (int)reader["ShipmentTypeID"],
                        ShipmentType = reader["ShipmentType"].ToString(),
                        CalculationType = reader["CalculationType"].ToString(),
                        SendingFromCountryRegionId = (int)reader["SendingFrom"],
                        SendingFromCountryName = reader["SendingFromCountryName"].ToString(),
                        SendingToCountryRegionId = (int)reader["SendingTo"],
                        SendingToCountryName = reader["SendingToCountryName"].ToString(),
                        ExtendedAreaSurcharge = (bool)reader["ExtendedAreaSurcharge"],
                        Mass = (decimal)reader["Mass"],
                        Price = (decimal)reader["Price"]
            };
            return transportationPriceDetails;
        }

        /// <summary>
        /// This is the general price lookup that ProcessOrderItemTransportationCost uses for the
        /// leg into a hub and for its label branches. Destination comes first, then origin. Mass is
        /// clamped to 0.01 to 9999, and a NULL result gives 0, which callers read as 'no rate'.
        /// </summary>
        public float GetTransportationPrice(String destinationCountryCode, String originCountryCode, float mass, DateTime momentOfPayment, int numberOfPackages, int numberOfUnits, int? currencyID, bool isVolumeItem)
        {
            float result = 0;

            var connection = OpenConnection();
            try
            {
                if (mass != 0 && mass < 0.01) mass = 0.01f;
                if (mass > 9999) mass = 9999f;

                using (SqlCommand command = new SqlCommand("SELECT dbo.GetTransportationCosts(@DestinationCountryCode, @OriginCountryCode, @Mass, @MomentOfPayment, @NumberOfPackages, @NumberOfUnits, @CurrencyID, @IsVolumeItem)", connection))
                {
                    command.CommandType = CommandType.Text;
                    command.Parameters.Add(new SqlParameter("@DestinationCountryCode", destinationCountryCode ?? string.Empty));
                    command.Parameters.Add(new SqlParameter("@OriginCountryCode", originCountryCode ?? string.Empty));
                    command.Parameters.Add(new SqlParameter("@Mass", (decimal)mass));
                    command.Parameters.Add(new SqlParameter("@MomentOfPayment", momentOfPayment.Date));
                    command.Parameters.Add(new SqlParameter("@NumberOfPackages", (object)numberOfPackages));
                    command.Parameters.Add(new SqlParameter("@NumberOfUnits", (object)numberOfUnits));
                    command.Parameters.Add(new SqlParameter("@CurrencyID", currencyID.HasValue ? (object)currencyID.Value : DBNull.Value));
                    command.Parameters.Add(new SqlParameter("@IsVolumeItem", isVolumeItem ? 1 : 0));
                    object ret = command.ExecuteScalar();

                    if (ret != DBNull.Value)
                    {
                        result = float.Parse(ret.ToString());
                    }
                    else
                    {
                        result = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            return result;
        }

        /// <summary>
        /// Origins in the first list return one fixed label and origins in the second list another,
        /// without touching the database. Any other origin is decided by destination alone through
        /// dbo.GetTransportationOrganisationByDestinationCountry. A null origin throws on ToLower.
        /// </summary>
        public String GetTransportationOrganisationByOriginAndDestinationCountries(String originCountryCode, String destinationCountryCode)
        {
            if (originCountryCode.ToLower() == "cn" || originCountryCode.ToLower() == "c1" || originCountryCode.ToLower() == "c2" || originCountryCode.ToLower() == "c3" || originCountryCode.ToLower() == "c4" || originCountryCode.ToLower() == "c5")
            {
                //Everthing from China goes by DHL
                return "DHL";
            }

            if (originCountryCode.ToLower() == "in" || originCountryCode.ToLower() == "xx" || originCountryCode.ToLower() == "hu" || originCountryCode.ToLower() == "nl" || originCountryCode.ToLower() == "pl" || originCountryCode.ToLower() == "pt" || originCountryCode.ToLower() == "it")
            {
                //Everything from these origin countries goes by UPS
                return "UPS";
            }

            String transportationOrganisation = null;
            var connection = OpenConnection();
            try
            {
                using (SqlCommand command = new SqlCommand("select dbo.GetTransportationOrganisationByDestinationCountry(@DestinationCountryCode)", connection))
                {
                    command.CommandType = CommandType.Text;
                    command.Parameters.Add(new SqlParameter("@DestinationCountryCode", destinationCountryCode ?? string.Empty));
                    object ret = command.ExecuteScalar();
                    // A NULL result becomes an empty string. When that string is the label from
                    // the hub, it matches neither named branch in
                    // ProcessOrderItemTransportationCost, so the default branch prices the leg.
                    transportationOrganisation = ret.ToString();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            return transportationOrganisation;
        }

        /// <summary>
        /// Computes one item's transport cost on its own. It resets the item and splits the ordered
        /// quantity into cartons and loose units. It may route the item through a hub, charging the
        /// warehouse-to-hub leg as hc. It then picks one pricing branch: the configured customer's
        /// weight lookup, one of two branches chosen by the item's label (carton pricing or
        /// volume-aware pricing), or 70 kg parcels by default. An exception during pricing leaves
        /// the item uncalculated at cost 0 instead of propagating.
        /// </summary>
        public void ProcessOrderItemTransportationCost(string DeliveryCountry, ShoppingCartItemPrice item, int currencyID, TransportationHandlingCosts transhc, int customerID, int? parentCustomerID, TransportationHandlingCostPrice transhcp, TransportationHubCountries tHubCountries)
        {
            int piecesPerUnit;
            int? unitsPerCarton;
            double unitWeight, restOfCartonWeight;

            if (!(item.ProductionLineID != null && !(item.isSampleWithoutLogo)) || item.isSampleWithLogo)
            {
                piecesPerUnit = (int)item.product.PiecesPerUnit;
                unitWeight = (double)item.product.UnitWeight;
                unitsPerCarton = item.product.UnitsPerCarton;
            }
            else
            {
                piecesPerUnit = (int)item.productionLine.PiecesPerUnit;
                unitWeight = (double)item.productionLine.UnitWeight;
                unitsPerCarton = item.productionLine.UnitsPerCarton;
            }

            // Costs, hub fields and counts are cleared on every call, so an item that no longer
            // qualifies for a hub loses the old hub address and label.
            item.TransportationCost = 0;
            item.TransportationHandlingCost = 0;
            item.isTransportationCalculated = true;
            item.isTransportationThroughHub = false;

            item.TransportationHubAddress = null;
            item.TransportationHubCity = null;
            item.TransportationHubPostalCode = null;
            item.TransportationHubCountry = null;
            item.TransportationOrganisationFromHub = null;

            item.NumberOfCartons = 0;
            item.NumberOfUnits = 0;

            item.UnitWeight = unitWeight;
            item.PiecesPerUnit = piecesPerUnit;
            item.UnitsPerCarton = unitsPerCarton;

            // Weight of the loose units. Only items with units per carton that are not internal
            // stock get a value, and only the carton branch below uses it.
            restOfCartonWeight = 0;

            if (piecesPerUnit > 0)
            {
                if (unitsPerCarton != null && unitsPerCarton > 0)
                {
                    // Same split as the packing step, e.g. 250 pieces, 5 per unit and 12 per
                    // carton give 4 cartons and 2 loose units.
                    item.NumberOfCartons = (int)Math.Floor((decimal)item.OrderedQuantity / (decimal)piecesPerUnit / (decimal)unitsPerCarton.Value);
                    item.CartonWeight = (double)((decimal)unitWeight * (decimal)unitsPerCarton.Value);
                    item.NumberOfUnits = (int)Math.Ceiling((decimal)item.OrderedQuantity / (decimal)piecesPerUnit - (decimal)(item.NumberOfCartons.Value * unitsPerCarton.Value));

                    if (item.NumberOfUnits > 0 && (item.isInternalStockProduct != true))
                    {
                        // E.g. 2 loose units with unit weight 2 give 4.
                        restOfCartonWeight = item.NumberOfUnits.Value * unitWeight;
                    }
                }
                else
                {
                    if (item.product.FixedUnits == true)
                    {
                        item.NumberOfCartons = (int)Math.Floor((decimal)item.OrderedQuantity / (decimal)piecesPerUnit);
                        // UnitWeight was just set from unitWeight, so each fixed-units carton
                        // weighs one unit.
                        item.CartonWeight = item.UnitWeight;
                    }
                    else
                    {
                        item.NumberOfCartons = 1;
                        item.CartonWeight = (double)((decimal)item.OrderedQuantity * (decimal)unitWeight / (decimal)piecesPerUnit);
                        item.NumberOfUnits = (int)Math.Ceiling((decimal)item.OrderedQuantity / (decimal)piecesPerUnit);

                    }
                }

                // Everything that can fail while pricing or computing handling sits in this try;
                // the catch turns any exception into an uncalculated item.
                try
                {
                    // Free and manual items skip pricing. Free items stay calculated at cost 0,
                    // and manual ones are flagged in the else below.
                    if (item.isTransportationFree == false && item.DisableTransportationCostCalculation == false)
                    {
                        // Read before it is needed, so a missing setting throws here and lands in
                        // the catch below.
                        int talritorCustomerID = Convert.ToInt32(ConfigurationManager.AppSettings["TalritorCustomerID"].ToString());

                        // hc holds the warehouse-to-hub cost and is added at the end only for hub
                        // routes that stay calculated.
                        decimal hc = 0;
                        string shipFrom, shipTo;
                        shipFrom = item.TransportationOriginCountry;
                        shipTo = DeliveryCountry;

                        // Only non-internal-stock items can go through a hub. Hub data is loaded
                        // with only the selected countries when the caller did not pass it in.
                        if (item.isInternalStockProduct != true)
                        {
                            if (tHubCountries == null)
                                tHubCountries = new TransportationCosts().GetTransportationHubCountries(customerID, onlySelectedCountries: true);

                            // A hub route needs a hub country, the item's origin among the hub's
                            // origin countries and the delivery country among its destinations,
                            // compared case-insensitively. E.g. origin CN listed and delivery FR
                            // listed route the item through the hub. A null origin throws inside
                            // the lambda and is caught below.
                            if (!string.IsNullOrWhiteSpace(tHubCountries.TransportationHubCountry) && tHubCountries.TransportationOriginCountries.Where(oc => oc.Alpha2Code.ToLower() == shipFrom.ToLower()).FirstOrDefault() != null && tHubCountries.DestinationCountries.Where(dc => dc.Alpha2Code.ToLower() == shipTo.ToLower()).FirstOrDefault() != null)
                            {
                                item.isTransportationThroughHub = true;
                                item.TransportationHubAddress = tHubCountries.TransportationHubAddress;
                                item.TransportationHubCity = tHubCountries.TransportationHubCity;
                                item.TransportationHubPostalCode = tHubCountries.TransportationHubPostalCode;
                                item.TransportationHubCountry = tHubCountries.TransportationHubCountry;
                                // The leg into the hub gets a fixed label; the leg from the hub is
                                // chosen further down by
                                // GetTransportationOrganisationByOriginAndDestinationCountries.
                                item.TransportationOrganisation = "DHL";
                                // Order weight is OrderedQuantity * unitWeight / piecesPerUnit,
                                // e.g. 100 pieces at 2 per unit with unit weight 3 give 150.
                                float orderWeight = (float)(item.OrderedQuantity * unitWeight / piecesPerUnit);
                                int UPSCustomerID = Convert.ToInt32(ConfigurationManager.AppSettings["UPSCustomerID"].ToString());
                                int DSVCustomerID = Convert.ToInt32(ConfigurationManager.AppSettings["GNCustomerID"].ToString());
                                int BangCustomerID = Convert.ToInt32(ConfigurationManager.AppSettings["BOCustomerID"].ToString());
                                // Three customer IDs read from settings get no automatic hub
                                // price: the first two always, the third only above 30. Such items
                                // stay uncalculated and end with cost 0.
                                if ((customerID == UPSCustomerID) || (customerID == DSVCustomerID) || (customerID == BangCustomerID && orderWeight > 30))
                                {
                                    item.isTransportationCalculated = false;
                                }
                                else
                                {
                                    float OderWeight = orderWeight;
                                    if (OderWeight > 70f)
                                        OderWeight = 70f; // For calculation temporary we need to do this. Because if we use more then 70 it gives us 0.                        
                                    //From warehouse to HUB
                                    decimal hubDeliveryCost = Convert.ToDecimal(new TransportationCosts().GetTransportationPrice(item.TransportationHubCountry, shipFrom, OderWeight, item.DeliveryDate, 0, 0, currencyID, false));

                                    // A 0 from the first lookup flags the item, so its cost is
                                    // forced to 0 at the end.
                                    if (hubDeliveryCost == 0)
                                    {
                                        item.isTransportationCalculated = false;
                                    }
                                    else
                                    {
                                        if (orderWeight <= 70)
                                        {
                                            hc = hubDeliveryCost;
                                        }
                                        else
                                        {
                                            // Above 70, the 70 rate is reused for each full block
                                            // of 70 and the remainder is priced separately, e.g.
                                            // 150 gives 2 * rate(70) + rate(10).
                                            int numOfOrder = (int)Math.Floor((double)(orderWeight / 70));
                                            hc = hubDeliveryCost * (decimal)numOfOrder;
                                            if (orderWeight > numOfOrder * 70)
                                            {
                                                float orderRemainderWeight = orderWeight - numOfOrder * 70;
                                                hubDeliveryCost = Convert.ToDecimal(new TransportationCosts().GetTransportationPrice(item.TransportationHubCountry, shipFrom, orderRemainderWeight, item.DeliveryDate, 0, 0, currencyID, false));
                                                hc += hubDeliveryCost;

                                            }
                                        }
                                    }
                                }
                                // From here shipFrom is the hub country, so the branch below
                                // prices only the leg from the hub, and hc is added afterwards.
                                shipFrom = item.TransportationHubCountry;
                                item.TransportationOrganisationFromHub = GetTransportationOrganisationByOriginAndDestinationCountries(shipFrom, shipTo);
                            }
                        }

                        // Direct items of the configured customer, or of customers whose parent it
                        // is, are priced by total weight with GetTransportationPrice_GLD. Internal
                        // stock products keep cost 0.
                        if (item.isTransportationThroughHub == false && (customerID == talritorCustomerID || parentCustomerID == talritorCustomerID))
                        {
                            if (item.isInternalStockProduct != true)
                            {
                                item.TransportationOrganisation = "GLD"; // The booking and tracking data for GLS will then be made in the system of Talritor 
                                // The weight is (Number of ordered products) * (Weight of 1 Product)/(Number of Products in 1 Unit)
                                float orderWeight = (float)(item.OrderedQuantity * unitWeight / piecesPerUnit);
                                if (shipTo.ToLower() == "pl") // hack for PL->DK and PL->OS deliveries
                                    shipFrom = "PL";

                                // A 0 price flags the item, and the 0 stays as its cost.
                                item.TransportationCost = Convert.ToDecimal(new TransportationCosts().GetTransportationPrice_GLD(shipFrom, shipTo, 0, orderWeight, item.DeliveryDate, currencyID));
                                if (item.TransportationCost == 0)
                                {
                                    item.isTransportationCalculated = false;
                                }
                            }
                        }
                        else if ((item.isTransportationThroughHub == false && item.TransportationOrganisation == "GLS") || (item.isTransportationThroughHub == true && item.TransportationOrganisationFromHub == "GLS"))
                        {
                            // This branch is chosen by the item's label, or by the label from the
                            // hub on hub routes. With the inverted flag on a direct shipment,
                            // origin and destination swap, e.g. SE to DE is priced as DE to SE.
                            if (item.isTransportationThroughHub == false && item.isInvertedGLS == true)
                            {
                                string origin = shipFrom;
                                shipFrom = shipTo;
                                shipTo = origin;
                            }

                            if (item.NumberOfCartons > 0)
                            {
                                // GetTransportationPrice takes the destination first, hence shipTo
                                // before shipFrom. One carton lookup times the count gives the
                                // carton cost.
                                decimal cartonDeliveryCost = Convert.ToDecimal(new TransportationCosts().GetTransportationPrice(shipTo, shipFrom, (float)item.CartonWeight.Value, item.DeliveryDate, 0, 0, currencyID, false));
                                item.TransportationCost = cartonDeliveryCost * item.NumberOfCartons;
                                if (item.TransportationCost == 0)
                                {
                                    item.isTransportationCalculated = false;
                                }
                            }

                            if (item.isInternalStockProduct != true && restOfCartonWeight > 0)
                            {
                                // Adds one shipment for the loose units; the item is flagged only
                                // if the running total is still 0 after adding it.
                                decimal restOfCartonDeliveryCost = Convert.ToDecimal(new TransportationCosts().GetTransportationPrice(shipTo, shipFrom, (float)restOfCartonWeight, item.DeliveryDate, 0, 0, currencyID, false));
                                item.TransportationCost += restOfCartonDeliveryCost;
                                if (item.TransportationCost == 0)
                                {
                                    item.isTransportationCalculated = false;
                                }
                            }
                        }
                        else if ((item.isTransportationThroughHub == false && item.TransportationOrganisation == "UPS") || (item.isTransportationThroughHub == true && item.TransportationOrganisationFromHub == "UPS"))
                        {
                            // This branch prices the whole order weight in one lookup and passes a
                            // volume flag to the SQL function. A volume product gets the flag when
                            // its carton data is incomplete or its dimensional weight exceeds the
                            // real weight.
                            bool isVolumeItem = false;
                            float orderWeight = (float)(item.OrderedQuantity * unitWeight / piecesPerUnit);
                            if (item.product.isVolumeItem != null && item.product.isVolumeItem == true)
                            {
                                if (item.product.CartonHeight != null && item.product.CartonHeight > 0 &&
                                    item.product.CartonWidth != null && item.product.CartonWidth > 0 &&
                                    item.product.CartonDepth != null && item.product.CartonDepth > 0 && unitsPerCarton != null && unitsPerCarton > 0)
                                {
                                    //Calculations for the dimentional weight of carton
                                    try
                                    {
                                        double l, w, h, dimentionalWeight;
                                        l = ((double)item.product.CartonHeight.Value) / 100;
                                        w = ((double)item.product.CartonWidth.Value) / 100;
                                        h = ((double)item.product.CartonDepth.Value) / 100;
                                        // Dimensional weight is the carton's three dimensions,
                                        // each divided by 100, times 200, times the cartons
                                        // needed, rounded up. E.g. 0.4 * 0.3 * 0.2 * 200 = 4.8 per
                                        // carton; 5 cartons give 24, which beats a 12 order
                                        // weight.
                                        dimentionalWeight = (l * w * h * 200) * (int)Math.Ceiling((decimal)item.OrderedQuantity / (decimal)piecesPerUnit / (decimal)unitsPerCarton);
                                        if (dimentionalWeight > orderWeight)
                                        {
                                            isVolumeItem = true;
                                        }
                                    }
                                    catch{}
                                }
                                else
                                {
                                    // A volume product without complete carton data counts as a
                                    // volume item outright.
                                    isVolumeItem = true;
                                }

                            }
                            // The whole order weight is priced in one lookup, with the volume flag
                            // passed to the SQL function.
                            item.TransportationCost = Convert.ToDecimal(new TransportationCosts().GetTransportationPrice(shipTo, shipFrom, orderWeight, item.DeliveryDate, 0, 0, currencyID, isVolumeItem));
                            if (item.TransportationCost == 0)
                            {
                                item.isTransportationCalculated = false;
                            }
                        }
                        else
                        {
                            // Any other label is priced directly from shipFrom to shipTo in
                            // parcels of up to 70.
                            float orderWeight = (float)(item.OrderedQuantity * unitWeight / piecesPerUnit);
                            float OderWeight = orderWeight;
                            int UPSCustomerID = Convert.ToInt32(ConfigurationManager.AppSettings["UPSCustomerID"].ToString());
                            int DSVCustomerID = Convert.ToInt32(ConfigurationManager.AppSettings["GNCustomerID"].ToString());
                            int BangCustomerID = Convert.ToInt32(ConfigurationManager.AppSettings["BOCustomerID"].ToString());
                            // Same exclusions as on the hub route: the first two configured
                            // customers always, the third only above 30.
                            if ((customerID == UPSCustomerID) || (customerID == DSVCustomerID) || (customerID == BangCustomerID && OderWeight > 30))
                            {
                                item.isTransportationCalculated = false;
                            }
                            else
                            {
                                // Same 70 split as the hub leg, e.g. 150 gives 2 * rate(70) +
                                // rate(10), written straight into TransportationCost.
                                if (OderWeight > 70f)
                                    OderWeight = 70f;

                                decimal deliveryWithoutShipmentRemainder;
                                deliveryWithoutShipmentRemainder = Convert.ToDecimal(new TransportationCosts().GetTransportationPrice(shipTo, shipFrom, OderWeight, item.DeliveryDate, 0, 0, currencyID, false));

                                // A 0 from the first lookup flags the item and leaves its cost at
                                // 0; a 0 for the remainder is simply added.
                                if (deliveryWithoutShipmentRemainder == 0)
                                {
                                    item.isTransportationCalculated = false;
                                }
                                else
                                {
                                    if (((float)orderWeight) <= 70f)
                                    {
                                        item.TransportationCost = deliveryWithoutShipmentRemainder;
                                    }
                                    else
                                    {
                                        int numOfOrder = (int)Math.Floor((double)(orderWeight / 70));
                                        item.TransportationCost = deliveryWithoutShipmentRemainder * (decimal)numOfOrder;
                                        if (orderWeight > numOfOrder * 70)
                                        {

                                            float orderRemainderWeight = orderWeight - numOfOrder * 70;
                                            deliveryWithoutShipmentRemainder = Convert.ToDecimal(new TransportationCosts().GetTransportationPrice(shipTo, shipFrom, orderRemainderWeight, item.DeliveryDate, 0, 0, currencyID, false));

                                            item.TransportationCost += deliveryWithoutShipmentRemainder;

                                        }
                                    }
                                }
                            }

                        }
                        // Hub routes add the warehouse-to-hub cost only while still calculated;
                        // otherwise their cost is forced to 0, so no partial figure remains.
                        if (item.isTransportationThroughHub == true && item.isTransportationCalculated == true)
                        {
                            item.TransportationCost += hc;
                        }
                        else if (item.isTransportationThroughHub == true)
                        {
                            item.TransportationCost = 0;
                        }
                    }
                    else
                    {
                        // Free items keep cost 0 and stay calculated; only manual items are
                        // flagged.
                        if (item.DisableTransportationCostCalculation == true)
                        {
                            item.isTransportationCalculated = false;
                        }
                    }
                    // Handling for internal stock products follows the same rules as
                    // ProcessOrderItemPackingInfoAndHandlingCost, so either method leaves the same
                    // handling cost for the same counts.
                    if (item.isInternalStockProduct == true)
                    {
                        if ((unitsPerCarton == null || unitsPerCarton == 0) && (item.product.FixedUnits != true))
                        {
                            item.NumberOfCartons = 0;
                        }
                        if (item.isTransportationHandlingCostFree != true)
                        {
                            if (ConfigurationManager.AppSettings["TransportationHandlingCostPerCartonsUnits"] == null || ConfigurationManager.AppSettings["TransportationHandlingCostPerCartonsUnits"].ToString().ToLower() == "true")
                            {
                                if (transhc == null)
                                    transhc = GetTransportationHandlingCosts(currencyID);
                                item.TransportationHandlingCost = (decimal)Utils.LinkRound((decimal)item.NumberOfCartons.Value * transhc.CostPerCarton + (decimal)item.NumberOfUnits.Value * transhc.CostPerUnit);
                            }
                            else
                            {
                                if (item.HandlingPricePerOrderItem != null)
                                {
                                    item.TransportationHandlingCost = item.HandlingPricePerOrderItem;
                                }
                                else
                                {
                                    if (transhcp == null)
                                        transhcp = new TransportationHandlingCostPrices().GetTransportationHandlingCostPrices(customerID, currencyID).FirstOrDefault();
                                    item.TransportationHandlingCost = transhcp?.PricePerOrderItem;
                                }
                            }
                        }
                    }

                }
                catch
                {
                    // Any exception in the block, such as a missing setting or hub data without
                    // country lists, ends here with cost 0 and the item uncalculated. Handling
                    // cost and counts that were already set are kept.
                    item.TransportationCost = 0;
                    item.isTransportationCalculated = false;
                }
            }
        }

        /// <summary>
        /// Reads the handling rates valid now and converts the stored DKK amounts into the
        /// requested currency with dbo.ConvertAmount. With no valid row, the freshly constructed
        /// object is returned unchanged.
        /// </summary>
        public TransportationHandlingCosts GetTransportationHandlingCosts(int currencyID)
        {
            TransportationHandlingCosts transportationHandlingCosts = new TransportationHandlingCosts();
            var connection = OpenConnection();
            try
            {
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.CommandType = CommandType.Text;
                    // currencyID is an int formatted into the text. ValidFrom and ValidTo are
                    // compared with the database server's current time.
                    command.CommandText = string.Format("SELECT dbo.ConvertAmount(1, 2, {0}, CostPerCartonDKK) AS CostPerCarton, dbo.ConvertAmount(1, 2, {0}, CostPerUnitDKK) AS CostPerUnit, dbo.ConvertAmount(1, 2, {0}, MinimumCostDKK) AS MinimumCost FROM [dbo].[TransportationHandlingCosts] WHERE ValidFrom <= GETDATE() AND ValidTo >= GETDATE()", currencyID);

                    SqlDataReader reader = command.ExecuteReader();
                    // Only the first returned row is used, and a NULL amount becomes 0.
                    if (reader.Read())
                    {
                        transportationHandlingCosts = new TransportationHandlingCosts(){
                            CostPerCarton = reader["CostPerCarton"] != DBNull.Value ? (decimal)reader["CostPerCarton"] : 0,
                            CostPerUnit = reader["CostPerUnit"] != DBNull.Value ? (decimal)reader["CostPerUnit"] : 0,
                            MinimumCost = reader["MinimumCost"] != DBNull.Value ? (decimal)reader["MinimumCost"] : 0
                        };
                    }

                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            return transportationHandlingCosts;
        }

        /// <summary>
        /// Loads handling rates and product packing data for one product in a single procedure
        /// call, adds VAT to the rates and rounds them to 2 decimals. For internal stock products
        /// that are not handling-free it also totals the cost for the quantity. E.g. 10 per carton
        /// and 1 per unit at 25% VAT become 12.5 and 1.25. 250 pieces at 5 per unit and 12 per
        /// carton give 4 cartons and 2 units: 4 * 12.5 + 2 * 1.25 = 52.5 before Utils.LinkRound.
        /// </summary>
        public TransportationHandlingCosts GetTransportationHandlingCostsForProduct(int productID, int quantity, int currencyID, int? customerID)
        {
            TransportationHandlingCosts transportationHandlingCosts = new TransportationHandlingCosts();
            DataSet dataSet = new DataSet();
            var connection = OpenConnection();
            try
            {
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = "[dbo].[GetTransportationHandlingCostsForProduct]";

                    command.Parameters.Add(new SqlParameter("ProductID", productID));
                    command.Parameters.Add(new SqlParameter("Quantity", quantity));
                    command.Parameters.Add(new SqlParameter("CurrencyID", currencyID));

                    if(customerID != null)
                        command.Parameters.Add(new SqlParameter("CustomerID", customerID));

                    SqlDataAdapter adapter = new SqlDataAdapter();
                    adapter.SelectCommand = command;
                    adapter.TableMappings.Add("Table", "HandlingCosts");
                    adapter.TableMappings.Add("Table1", "ProductData");
                    adapter.Fill(dataSet);

                    // Without a handling row the untouched default object is returned and the
                    // product data is not read.
                    if (dataSet.Tables["HandlingCosts"].Rows.Count > 0)
                    {
                        transportationHandlingCosts.CostPerCarton = (decimal)dataSet.Tables["HandlingCosts"].Rows[0]["CostPerCarton"];
                        transportationHandlingCosts.CostPerUnit = (decimal)dataSet.Tables["HandlingCosts"].Rows[0]["CostPerUnit"];
                        transportationHandlingCosts.MinimumCost = (decimal)dataSet.Tables["HandlingCosts"].Rows[0]["MinimumCost"];
                        // VATPercentage is unboxed as double, so the column must hold a float
                        // value; 0 or less leaves the rates as they are.
                        double vatPercentage = (double)dataSet.Tables["HandlingCosts"].Rows[0]["VATPercentage"];
                        if (vatPercentage > 0)
                        {
                            transportationHandlingCosts.CostPerCarton += transportationHandlingCosts.CostPerCarton * (decimal)vatPercentage / 100;
                            transportationHandlingCosts.CostPerUnit += transportationHandlingCosts.CostPerUnit * (decimal)vatPercentage / 100;
                            transportationHandlingCosts.MinimumCost += transportationHandlingCosts.MinimumCost * (decimal)vatPercentage / 100;
                        }
                        transportationHandlingCosts.CostPerCarton = Math.Round(transportationHandlingCosts.CostPerCarton, 2);
                        transportationHandlingCosts.CostPerUnit = Math.Round(transportationHandlingCosts.CostPerUnit, 2);
                        transportationHandlingCosts.MinimumCost = Math.Round(transportationHandlingCosts.MinimumCost, 2);
                        // Starts at 0 and is set only for internal stock products that are not
                        // handling-free.
                        transportationHandlingCosts.TotalHandlingCostForProduct = 0;
                        if (dataSet.Tables["ProductData"].Rows.Count > 0)
                        {
                            int piecesPerUnit = (int)dataSet.Tables["ProductData"].Rows[0]["PiecesPerUnit"];
                            bool isInternalStockProduct = (bool)dataSet.Tables["ProductData"].Rows[0]["isInternalStockProduct"];
                            bool fixedUnits = (bool)dataSet.Tables["ProductData"].Rows[0]["FixedUnits"];
                            bool isTransportationHandlingCostFree = (bool)dataSet.Tables["ProductData"].Rows[0]["isTransportationHandlingCostFree"];
                            if (piecesPerUnit > 0)
                            {
                                int? unitsPerCarton = dataSet.Tables["ProductData"].Rows[0]["UnitsPerCarton"] != DBNull.Value ? (int?)dataSet.Tables["ProductData"].Rows[0]["UnitsPerCarton"] : null;
                                int? piecesPerCarton = null;
                                int? numberOfCartons = null;
                                int? numberOfUnits = null;
                                // Same split as the item packing step, with two differences. Loose
                                // units are counted only when the product is not fixed-units or
                                // holds more than one unit per carton, and PiecesPerUnit is set on
                                // the result only when units are counted.
                                if (unitsPerCarton != null && unitsPerCarton > 0)
                                {
                                    // E.g. 12 units per carton at 5 pieces per unit give 60 pieces
                                    // per carton.
                                    piecesPerCarton = unitsPerCarton.Value * piecesPerUnit;
                                    numberOfCartons = (int)Math.Floor((decimal)quantity / (decimal)piecesPerUnit / (decimal)unitsPerCarton.Value);
                                    if (fixedUnits == false || unitsPerCarton.Value > 1)
                                    {
                                        transportationHandlingCosts.PiecesPerUnit = piecesPerUnit;
                                        numberOfUnits = (int)Math.Ceiling((decimal)quantity / (decimal)piecesPerUnit - (decimal)(numberOfCartons.Value * unitsPerCarton.Value));
                                    }
                                }
                                else
                                {
                                    if (fixedUnits == true)
                                    {
                                        // A fixed-units product without units per carton treats
                                        // each unit as a carton, so pieces per carton equals
                                        // pieces per unit and no loose units are counted.
                                        piecesPerCarton = piecesPerUnit;
                                        numberOfCartons = (int)Math.Floor((decimal)quantity / (decimal)piecesPerUnit);
                                    }
                                    else
                                    {
                                        transportationHandlingCosts.PiecesPerUnit = piecesPerUnit;
                                        numberOfUnits = (int)Math.Ceiling((decimal)quantity / (decimal)piecesPerUnit);
                                    }
                                }
                                transportationHandlingCosts.PiecesPerCarton = piecesPerCarton;
                                transportationHandlingCosts.NumberOfCartons = numberOfCartons;
                                transportationHandlingCosts.NumberOfUnits = numberOfUnits;
                                // Missing counts count as 0, e.g. 4 cartons at 12.5 and no units
                                // give 50 before Utils.LinkRound.
                                if (isInternalStockProduct == true && isTransportationHandlingCostFree != true)
                                {
                                    //Calculate cost for Customer/Type/Product combination (even for talritor since they always have 0)
                                    transportationHandlingCosts.TotalHandlingCostForProduct = Utils.LinkRound((numberOfCartons.HasValue ? numberOfCartons.Value : 0) * transportationHandlingCosts.CostPerCarton + (numberOfUnits.HasValue ? numberOfUnits.Value : 0) * transportationHandlingCosts.CostPerUnit);
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConnection(connection);
            }

            return transportationHandlingCosts;
        }

        /// <summary>
        /// Reads the first row the reward procedure returns for one user; with no row the result
        /// keeps its defaults. Convert.ToDecimal and Convert.ToBoolean throw on a NULL column.
        /// </summary>
        public ChildRewardPoints GetChildUserRewaredPoints(int? UserId)
        {
            var Result = new ChildRewardPoints();          
            DataSet dataSet = new DataSet();

            var connection = OpenConnection();

            try
            {
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = "[dbo].[GetRewaredPoints]";
                    command.Parameters.Add(new SqlParameter("UserId", UserId));
                    SqlDataReader reader = command.ExecuteReader();
                    if (reader.Read())
                    {
                        Result.RewaredPoints = Convert.ToDecimal(reader["RewaredPoints"]);
                        Result.IsChildUser = Convert.ToBoolean(reader["IsChildUser"]);
                    }
                    reader.Close();
                }

            }

            catch (Exception ex)
            {
                throw ex;
            }

            finally
            {
                CloseConnection(connection);
            }

            return Result;
        }

        /// <summary>
        /// Passes the reward IDs as one string and maps each returned row to a ChildRewardPoints;
        /// an empty result gives an empty list. RewaredPoints goes through Convert.ToInt32, so a
        /// fractional value is rounded to an integer, e.g. 12.6 becomes 13.
        /// </summary>
        public List<ChildRewardPoints> GetReedemPoints(int? UserId, string RewardIds)
        {
            DataTable dataTable = new DataTable();
            List<ChildRewardPoints> Result = new List<ChildRewardPoints>();
            var connection = OpenConnection();
            try
            {
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = "[dbo].[GetRewardIdPoints]";
                    command.Parameters.Add(new SqlParameter("UserId", UserId));
                    command.Parameters.Add(new SqlParameter("RewardIds", RewardIds));

                    // The adapter opens no connection of its own here, since the command's
                    // connection is already open.
                    using (SqlDataAdapter adapter = new SqlDataAdapter(command))
                    {
                        adapter.Fill(dataTable);
                    }
                    if (dataTable.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dataTable.Rows)
                        {
                            var data = new ChildRewardPoints
                            {
                                RewardId = Convert.ToInt32(dr["RewardId"]),
                                RewaredPoints = Convert.ToInt32(dr["RewaredPoints"]),
                                IsChildUser = Convert.ToBoolean(dr["IsChildUser"]),
                            };
                            Result.Add(data);

                        }
                    }
                   
                }
            }


            catch (Exception ex)
            {
                throw ex;
            }

            finally
            {
                CloseConnection(connection);
            }

            return Result;
        }

        /// <summary>
        /// Sends the pending and used amounts for one reward and returns the procedure's RETURN
        /// status unchanged, leaving its meaning to the caller.
        /// </summary>
        public int UpdateRewardPoints(int? UserId, decimal? RewardPending, decimal? UsedRewards , int RewardId)
        {
            int ret = 0;

            var connection = OpenConnection();
            try
            {
                using (SqlCommand command = connection.CreateCommand())
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = "[dbo].[LessProductPoint]";

                    command.Parameters.Add(new SqlParameter("UserId", UserId));
                    command.Parameters.Add(new SqlParameter("RewardPending", RewardPending));
                    command.Parameters.Add(new SqlParameter("UsedRewards", UsedRewards));
                    command.Parameters.Add(new SqlParameter("@RewardId", RewardId));
                    
                    SqlParameter returnParameter = command.Parameters.Add("@ReturnVal", SqlDbType.Int);
                    returnParameter.Direction = ParameterDirection.ReturnValue;

                    command.ExecuteNonQuery();
                    ret = (int)returnParameter.Value;
                }
            }

            catch (Exception ex)
            {
                throw ex;
            }

            finally
            {
                CloseConnection(connection);
            }

            return ret;
        }

    }
}
