/*
 * Builds an order profit report. It runs the GetOrdersProfit stored procedure and turns its 22
 * result sets into Order objects and exchange-rate lists. It then writes a tab-separated UTF-16
 * report file with one row per order, optional rows per order item, and a totals block, and
 * returns the summed amounts with the report's URL. Every money value is converted into DKK or EUR
 * by a per-order factor taken from the exchange-rate list of the order's parent customer, or of
 * its own customer when it has no parent. adminCustomerID, includeCostPrice and excludeOrderItems
 * decide which columns appear and which totals come back as null, so the header, the rows and the
 * totals block all test the same conditions.
 */
using CommonDLL;
using Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace DataLayer
{
    public partial class Orders : BaseClass
    {
        /// <summary>
        /// Null filters are not sent to the procedure, while excludeISPs, excludeInternalOrders and
        /// excludePPs are always sent. excludeISPsProfit, includeCostPrice and adminCustomerID go
        /// to ProcessDataSet. adminCustomerID also hides the cost, supplier-profit and commission
        /// columns and totals. excludeOrderItems only affects the file layout, and showPricesInEUR
        /// picks the report currency. Orders for which no conversion factor can be found are left
        /// out of the file and the totals but still counted in NumberOfOrders.
        /// </summary>
        public OrdersProfit getOrdersProfit(int? customerID, DateTime? orderPlacedFromDate, DateTime? orderPlacedToDate, int? adminCustomerID, bool includeCostPrice, bool excludeISPsProfit, bool excludeOrderItems, int? distributorUserID = null, bool excludeISPs = false, bool excludeInternalOrders = false, bool excludePPs = false, bool showPricesInEUR = false)
        {
            // Currency ID used for EUR. The same ID is searched for in the rate lists when
            // converting to EUR, and its value 1 also serves as the neutral factor for orders
            // whose CurrencyID is 2.
            int EURID = 1;

            // Replaced by the list ProcessDataSet builds. The empty list only matters if that call
            // is never reached.
            List<Order> _Orders = new List<Order>();
            // Returned in every successful case, including when no orders are found; its ReportURL
            // then holds a message instead of a link.
            OrdersProfit _OrdersProfit = new OrdersProfit();

            // Receives every result set under the names mapped below. Both ProcessDataSet calls
            // read from this one DataSet.
            DataSet _ds = new DataSet();

            // Opened before the try block, so a failure here propagates without reaching
            // CloseConnection in the finally block.
            SqlConnection _SqlConnection = OpenConnection();

            try
            {
                using (SqlCommand _SqlCommand = _SqlConnection.CreateCommand())
                {
                    _SqlCommand.CommandType = CommandType.StoredProcedure;
                    _SqlCommand.CommandText = "[dbo].[GetOrdersProfit]";

                    // Each optional filter is added only when it has a value, so the procedure
                    // receives no parameter at all for a missing filter.
                    if (customerID != null) _SqlCommand.Parameters.Add(new SqlParameter("CustomerID", customerID));
                    if (orderPlacedFromDate != null) _SqlCommand.Parameters.Add(new SqlParameter("OrderPlacedFromDate", orderPlacedFromDate));
                    if (orderPlacedToDate != null) _SqlCommand.Parameters.Add(new SqlParameter("OrderPlacedToDate", orderPlacedToDate));

                    if (distributorUserID != null) _SqlCommand.Parameters.Add(new SqlParameter("DistributorUserID", distributorUserID));

                    // These flags are sent on every call, false included, unlike the nullable
                    // filters above.
                    _SqlCommand.Parameters.Add(new SqlParameter("ExcludeISPs", excludeISPs));
                    _SqlCommand.Parameters.Add(new SqlParameter("ExcludeInternalOrders", excludeInternalOrders));

                    _SqlCommand.Parameters.Add(new SqlParameter("excludePPs", excludePPs));

                    using (SqlDataAdapter _SqlDataAdapter = new SqlDataAdapter())
                    {
                        _SqlDataAdapter.SelectCommand = _SqlCommand;

                        // The procedure returns its result sets in a fixed order, which the
                        // adapter names Table, Table1 and so on. These mappings rename them so the
                        // readers can find each table by name. Adding, removing or reordering a
                        // result set in the procedure shifts every later mapping.
                        _SqlDataAdapter.TableMappings.Add("Table", "Orders");
                        _SqlDataAdapter.TableMappings.Add("Table1", "Suborders");
                        _SqlDataAdapter.TableMappings.Add("Table2", "OrderItems");
                        _SqlDataAdapter.TableMappings.Add("Table3", "ProductAdditionalCosts");
                        _SqlDataAdapter.TableMappings.Add("Table4", "ProductAdditionalCostsOptions");
                        _SqlDataAdapter.TableMappings.Add("Table5", "ProductGovernmentalCosts");
                        _SqlDataAdapter.TableMappings.Add("Table6", "OrderLogos");
                        _SqlDataAdapter.TableMappings.Add("Table7", "OrderLogoColors");
                        _SqlDataAdapter.TableMappings.Add("Table8", "ProductionLines");
                        _SqlDataAdapter.TableMappings.Add("Table9", "ProductionLinePrices");
                        _SqlDataAdapter.TableMappings.Add("Table10", "ProductionLinePrintPrices");
                        _SqlDataAdapter.TableMappings.Add("Table11", "ProductionLinePriceSupplierProfits");
                        _SqlDataAdapter.TableMappings.Add("Table12", "ProductionLinePriceEvraFenCommissions");
                        _SqlDataAdapter.TableMappings.Add("Table13", "ProductionLinePriceCustomerFees");
                        _SqlDataAdapter.TableMappings.Add("Table14", "SupplierProfit");
                        _SqlDataAdapter.TableMappings.Add("Table15", "SupplierProfitRates");
                        _SqlDataAdapter.TableMappings.Add("Table16", "EvraFenCommission");
                        _SqlDataAdapter.TableMappings.Add("Table17", "EvraFenCommissionRates");
                        _SqlDataAdapter.TableMappings.Add("Table18", "CustomerFee");
                        _SqlDataAdapter.TableMappings.Add("Table19", "CustomerFeeRates");
                        // The last two tables are the ones read by
                        // CurrencyExchangeRates.ProcessDataSet further down.
                        _SqlDataAdapter.TableMappings.Add("Table20", "CurrencyExchangeRateLists");
                        _SqlDataAdapter.TableMappings.Add("Table21", "CurrencyExchangeRates");

                        // Fill runs the stored procedure on the connection that is already open
                        // and loads all 22 tables in one round trip.
                        _SqlDataAdapter.Fill(_ds);
                        // excludeISPsProfit reaches only this call, while excludeISPs went to the
                        // procedure. onlyProfitData and includeCostPrice are passed by name
                        // alongside the positional flags.
                        _Orders = ProcessDataSet(_ds, true, false, false, false, adminCustomerID, onlyProfitData: true, includeCostPrice: includeCostPrice, excludeISPsFromProfit: excludeISPsProfit);


                        // Currency ID 2 with code DKK is the default report currency; EURID with
                        // code EUR is used when showPricesInEUR is set.
                        _OrdersProfit.CurrencyID = showPricesInEUR ? EURID : 2;
                        _OrdersProfit.CurrencyCode = showPricesInEUR ? "EUR" : "DKK";
                        // Counts every order returned, including any that are later skipped for
                        // lack of an exchange rate.
                        _OrdersProfit.NumberOfOrders = _Orders.Count;

                        if (customerID != null)
                        {
                            // With a customer filter, orders are split into those placed directly
                            // on that customer's shop and those whose ParentCustomerID is that
                            // customer. Without a filter both counts are left unset.
                            _OrdersProfit.NumberOfOrdersOnWebShop = _Orders.Count(x => x.CustomerID == customerID);
                            _OrdersProfit.NumberOfOrdersOnChildShops = _Orders.Count(x => x.ParentCustomerID == customerID);
                        }

                        // Rate lists come from the CurrencyExchangeRateLists and
                        // CurrencyExchangeRates tables of the same DataSet. The three variables
                        // below are declared outside the order loop and reused for each order.
                        List<CurrencyExchangeRateList> _CurrencyExchangeRateLists = new CurrencyExchangeRates().ProcessDataSet(_ds);
                        CurrencyExchangeRateList _CurrencyExchangeRateList = null;
                        CurrencyExchangeRate _ConvertFrom = null;
                        CurrencyExchangeRate _ConvertTo = null;

                        // Totals start at zero so the converted amounts can be added to them in
                        // the loop. They are rounded after the loop, and some are set to null at
                        // the end.
                        _OrdersProfit.CostPriceAmount = _OrdersProfit.CostPriceAmountWithVAT = 0;
                        _OrdersProfit.SupplierProfitAmount = _OrdersProfit.SupplierProfitAmountWithVAT = 0;
                        _OrdersProfit.EvraFenCommissionAmount = _OrdersProfit.EvraFenCommissionAmountWithVAT = 0;
                        _OrdersProfit.ParentCustomerFeeAmount = _OrdersProfit.ParentCustomerFeeAmountWithVAT = 0;
                        _OrdersProfit.CustomerFeeAmount = _OrdersProfit.CustomerFeeAmountWithVAT = 0;

                        // With no orders no file is written at all, and the totals stay at their
                        // starting values.
                        if (_Orders.Count > 0)
                        {
                            // Optional customer part of the file name; it stays empty without a
                            // customer filter.
                            string _SafeCustomerName = "";

                            // The customer name is taken from the first order, with spaces turned
                            // into underscores and a trailing underscore added; for example "Shop
                            // A" becomes "Shop_A_".
                            if (customerID != null && _Orders.Count > 0) _SafeCustomerName = _Orders[0].CustomerName.Replace(" ", "_") + "_";

                            // Characters that Path.GetInvalidFileNameChars lists are removed after
                            // the space replacement, so the name can be joined into the file path
                            // below.
                            foreach (char invalidChar in Path.GetInvalidFileNameChars())
                            {
                                _SafeCustomerName = _SafeCustomerName.Replace(invalidChar.ToString(), "");
                            }

                            string _FileName = "OrdersProfit_" + _SafeCustomerName;

                            // The date part is "from-to" in yyyyMMdd form. With only one date the
                            // dash remains, giving "<from>-" or "-<to>". With neither date no dash
                            // is written.
                            if (orderPlacedFromDate != null) _FileName += ((DateTime)orderPlacedFromDate).ToString("yyyyMMdd");
                            _FileName += (orderPlacedFromDate != null || orderPlacedToDate != null ? "-" : "");
                            if (orderPlacedToDate != null) _FileName += ((DateTime)orderPlacedToDate).ToString("yyyyMMdd");

                            // The first eight characters of a new GUID give each run a different
                            // name, so FileMode.Create does not overwrite an earlier report with
                            // the same filters. Traced: customer "Shop A" with both dates gives
                            // OrdersProfit_Shop_A_<from>-<to>_<8 hex digits>.csv; no customer and
                            // no dates gives OrdersProfit_<8 hex digits>.csv.
                            _FileName += (orderPlacedFromDate != null || orderPlacedToDate != null ? "_" : "") + Guid.NewGuid().ToString().Substring(0, 8) + ".csv";

                            // The FilesPhysicalPath40 setting is joined by plain concatenation, so
                            // it must end with a path separator for the file to land inside its
                            // Reports folder.
                            string _PhysicalFileDestinationPath = ConfigurationManager.AppSettings["FilesPhysicalPath40"] + "Reports/" + _FileName;

                            // FileMode.Create creates the file or truncates an existing one of the
                            // same name. The text is written as UTF-16 little-endian.
                            StreamWriter _StreamWriter = new StreamWriter(File.Open(_PhysicalFileDestinationPath, FileMode.Create), Encoding.GetEncoding("UTF-16LE"));

                            // Fields are separated by tabs even though the name ends in .csv, and
                            // the text starts with the U+FEFF character.
                            _StreamWriter.Write("\uFEFF" + "ORDER NUMBER" + "\t");
                            _StreamWriter.Write("WEB SHOP" + "\t");
                            _StreamWriter.Write("COMPANY" + "\t");
                            _StreamWriter.Write("RECIPIENT" + "\t");
                            _StreamWriter.Write("CURRENCY" + "\t");
                            // The three item columns exist only when item rows are written. Order
                            // rows then fill them with blanks so that the later columns line up.
                            if (!excludeOrderItems)
                            {
                                _StreamWriter.Write("PRODUCT ID" + "\t");
                                _StreamWriter.Write("PRODUCT NAME" + "\t");
                                _StreamWriter.Write("ISP" + "\t");
                            }
                            _StreamWriter.Write("ORDER AMOUNT" + "\t");
                            _StreamWriter.Write("ORDER AMOUNT (With VAT)" + "\t");
                            // Cost, supplier-profit and commission columns exist only when
                            // adminCustomerID is null, and cost also needs includeCostPrice. Every
                            // order row, item row and totals line repeats these conditions in this
                            // order, so a change here must be mirrored there.
                            if (adminCustomerID == null)
                            {
                                if (includeCostPrice)
                                {
                                    _StreamWriter.Write("COST PRICE" + "\t");
                                    _StreamWriter.Write("COST PRICE (With VAT)" + "\t");
                                }
                                _StreamWriter.Write("SUPPLIER PROFIT" + "\t");
                                _StreamWriter.Write("SUPPLIER PROFIT (With VAT)" + "\t");

                                _StreamWriter.Write("EVRAFEN COMMISSION" + "\t");
                                _StreamWriter.Write("EVRAFEN COMMISSION (With VAT)" + "\t");
                            }
                            // The partner child-shop and webshop profit columns appear in every
                            // mode.
                            _StreamWriter.Write("PARTNER CHILDSHOP PROFIT" + "\t");
                            _StreamWriter.Write("PARTNER CHILDSHOP PROFIT (With VAT)" + "\t");

                            _StreamWriter.Write("WEBSHOP PROFIT" + "\t");
                            // Every field, the last included, is followed by a tab, so each line
                            // ends with a trailing tab before the line break.
                            _StreamWriter.WriteLine("WEBSHOP PROFIT (With VAT)" + "\t");

                            // Pushes the header to the file before the order loop starts.
                            _StreamWriter.Flush();

                            // The report currency, which matches CurrencyCode set above. Each
                            // order's CurrencyCode is compared against it to choose a conversion
                            // factor.
                            string _Currency = "DKK";

                            if (showPricesInEUR) _Currency = "EUR";

                            foreach (Order _Order in _Orders)
                            {
                                // A null _ConvertFrom after the checks below means the order gets
                                // no factor and is skipped.
                                _ConvertFrom = null;
                                _ConvertTo = null;

                                // A rate list is needed only when the order is not in DKK or the
                                // report is in EUR. For a DKK order in a DKK report the lookup is
                                // not done.
                                if (_Order.CurrencyCode != "DKK" || _Currency == "EUR")
                                {
                                    // The list must cover the order's creation date, both ends
                                    // inclusive, and belong to the parent customer when the order
                                    // has one, otherwise to the order's own customer.
                                    // SingleOrDefault returns null when nothing matches and throws
                                    // InvalidOperationException when two lists match, so one
                                    // customer's lists must not overlap in time.
                                    _CurrencyExchangeRateList = _CurrencyExchangeRateLists.SingleOrDefault(x => x.ValidFrom <= _Order.OrderCreationDate && _Order.OrderCreationDate <= x.ValidTo && x.CustomerID == (_Order.ParentCustomerID != null ? _Order.ParentCustomerID : _Order.CustomerID));
                                }

                                // A DKK order may continue without a list, but any other currency
                                // needs one.
                                if (_Order.CurrencyCode == "DKK" || _CurrencyExchangeRateList != null)
                                {
                                    // Currency ID 2 gets factor 1 (the value of EURID), so the
                                    // rates in the lists act as multipliers from an order's
                                    // currency into currency 2.
                                    if (_Order.CurrencyID == 2)
                                    {
                                        // A new object is built because the EUR step below may
                                        // divide this factor in place.
                                        _ConvertFrom = new CurrencyExchangeRate() { ExchangeRate = EURID };
                                    }
                                    else
                                    {
                                        // The factor is the rate stored for the order's currency
                                        // in the chosen list. If that currency has no entry,
                                        // _ConvertFrom stays null and the order is skipped.
                                        CurrencyExchangeRate _LocalCurrencyExchangeRateList = _CurrencyExchangeRateList.CurrencyExchangeRates.FirstOrDefault(x => x.CurrencyID == _Order.CurrencyID);

                                        if (_LocalCurrencyExchangeRateList != null)
                                        {
                                            // A copy of the rate is made so that the division
                                            // below changes only this order's factor and not the
                                            // entry in the list, which later orders also use.
                                            _ConvertFrom = new CurrencyExchangeRate() { ExchangeRate = _LocalCurrencyExchangeRateList.ExchangeRate };
                                        }
                                    }

                                    // For an EUR report the factor is divided by the EUR rate of
                                    // the same list. For example, an order rate of 0.50 and an EUR
                                    // rate of 7.50 give 0.50 / 7.50 ≈ 0.0667, and a currency-2
                                    // order with factor 1 gives 1 / 7.50 ≈ 0.1333.
                                    if (_Currency == "EUR" && _ConvertFrom != null)
                                    {
                                        // The null-conditional operator covers a DKK order for
                                        // which no list was found; _ConvertTo then stays null.
                                        _ConvertTo = _CurrencyExchangeRateList?.CurrencyExchangeRates.FirstOrDefault(x => x.CurrencyID == 1);

                                        if (_ConvertTo != null)
                                        {
                                            // Turns a factor into currency 2 into a factor into
                                            // EUR.
                                            _ConvertFrom.ExchangeRate = _ConvertFrom.ExchangeRate / _ConvertTo.ExchangeRate;
                                        }
                                        else
                                        {
                                            // Without an EUR rate for the date and customer, the
                                            // order cannot be converted and is dropped.
                                            _ConvertFrom = null;
                                        }
                                    }
                                }
                                // An order already in the report currency always gets factor 1.
                                // This overrides anything computed above, including a null caused
                                // by a missing rate.
                                if (_Order.CurrencyCode == _Currency)
                                    _ConvertFrom = new CurrencyExchangeRate() { ExchangeRate = 1 };


                                // Orders without a factor write no rows and add nothing to the
                                // totals.
                                if (_ConvertFrom != null)
                                {
                                    _StreamWriter.Write(_Order.OrderIdManual + "\t");
                                    _StreamWriter.Write(_Order.CustomerName + "\t");
                                    _StreamWriter.Write(_Order.UserCompanyName + "\t");
                                    _StreamWriter.Write(_Order.InvoiceRecipient + "\t");
                                    // Shows the report currency, not the order's own currency,
                                    // because every amount in the row is converted.
                                    _StreamWriter.Write(_Currency + "\t");
                                    if (!excludeOrderItems)
                                    {
                                        // Blank cells under PRODUCT ID, PRODUCT NAME and ISP keep
                                        // the order row aligned with the header.
                                        _StreamWriter.Write(" " + "\t");
                                        _StreamWriter.Write(" " + "\t");
                                        _StreamWriter.Write(" " + "\t");
                                    }
                                    // Each amount is converted as a decimal, rounded to two places
                                    // and formatted with at least one integer digit. Math.Round on
                                    // a decimal uses banker's rounding by default, so 2.345
                                    // becomes 2.34 and 2.355 becomes 2.36.
                                    _StreamWriter.Write(Math.Round((decimal)_Order.OrderCurrentAmount * (decimal)_ConvertFrom.ExchangeRate, 2).ToString("#0.00") + "\t");
                                    _StreamWriter.Write(Math.Round((decimal)_Order.OrderCurrentAmountWithVAT * (decimal)_ConvertFrom.ExchangeRate, 2).ToString("#0.00") + "\t");
                                    if (adminCustomerID == null)
                                    {
                                        // Cost is added and written only when included and
                                        // present. When included but missing, two blank cells keep
                                        // the columns aligned. When not included, no cells are
                                        // written, matching the header.
                                        if (includeCostPrice && _Order.OrderProfit.CostPriceAmount != null)
                                        {
                                            // Totals add the converted but unrounded amounts and
                                            // are rounded once after the loop. The total can
                                            // therefore differ from the sum of the rounded cells:
                                            // three costs of 0.334 show as 0.33 each (0.99 in all)
                                            // but total 1.00.
                                            _OrdersProfit.CostPriceAmount = _OrdersProfit.CostPriceAmount + (_Order.OrderProfit.CostPriceAmount * _ConvertFrom.ExchangeRate);
                                            _OrdersProfit.CostPriceAmountWithVAT = _OrdersProfit.CostPriceAmountWithVAT + (_Order.OrderProfit.CostPriceAmountWithVAT * _ConvertFrom.ExchangeRate);

                                            _StreamWriter.Write(Math.Round((decimal)_Order.OrderProfit.CostPriceAmount * (decimal)_ConvertFrom.ExchangeRate, 2).ToString("#0.00") + "\t");
                                            _StreamWriter.Write(Math.Round((decimal)_Order.OrderProfit.CostPriceAmountWithVAT * (decimal)_ConvertFrom.ExchangeRate, 2).ToString("#0.00") + "\t");
                                        }
                                        else if (includeCostPrice)
                                        {
                                            _StreamWriter.Write(" " + "\t");
                                            _StreamWriter.Write(" " + "\t");
                                        }

                                        // A missing supplier profit gives two blank cells and
                                        // leaves the total unchanged.
                                        if (_Order.OrderProfit.SupplierProfitAmount != null)
                                        {
                                            _OrdersProfit.SupplierProfitAmount = _OrdersProfit.SupplierProfitAmount + _Order.OrderProfit.SupplierProfitAmount * _ConvertFrom.ExchangeRate;
                                            _OrdersProfit.SupplierProfitAmountWithVAT = _OrdersProfit.SupplierProfitAmountWithVAT + (_Order.OrderProfit.SupplierProfitAmountWithVAT * _ConvertFrom.ExchangeRate);

                                            _StreamWriter.Write(Math.Round((decimal)_Order.OrderProfit.SupplierProfitAmount * (decimal)_ConvertFrom.ExchangeRate, 2).ToString("#0.00") + "\t");
                                            _StreamWriter.Write(Math.Round((decimal)_Order.OrderProfit.SupplierProfitAmountWithVAT * (decimal)_ConvertFrom.ExchangeRate, 2).ToString("#0.00") + "\t");
                                        }
                                        else
                                        {
                                            _StreamWriter.Write(" " + "\t");
                                            _StreamWriter.Write(" " + "\t");
                                        }

                                        // Commission follows the same rule as supplier profit:
                                        // converted, totalled and written when present, blanks
                                        // otherwise.
                                        if (_Order.OrderProfit.EvraFenCommissionAmount != null)
                                        {
                                            _OrdersProfit.EvraFenCommissionAmount = _OrdersProfit.EvraFenCommissionAmount + _Order.OrderProfit.EvraFenCommissionAmount * _ConvertFrom.ExchangeRate;
                                            _OrdersProfit.EvraFenCommissionAmountWithVAT = _OrdersProfit.EvraFenCommissionAmountWithVAT + (_Order.OrderProfit.EvraFenCommissionAmountWithVAT * _ConvertFrom.ExchangeRate);

                                            _StreamWriter.Write(Math.Round((decimal)_Order.OrderProfit.EvraFenCommissionAmount * (decimal)_ConvertFrom.ExchangeRate, 2).ToString("#0.00") + "\t");
                                            _StreamWriter.Write(Math.Round((decimal)_Order.OrderProfit.EvraFenCommissionAmountWithVAT * (decimal)_ConvertFrom.ExchangeRate, 2).ToString("#0.00") + "\t");
                                        }
                                        else
                                        {
                                            _StreamWriter.Write(" " + "\t");
                                            _StreamWriter.Write(" " + "\t");
                                        }
                                    }

                                    // The partner child-shop fee is reported and totalled in every
                                    // mode, admin or not.
                                    if (_Order.OrderProfit.ParentCustomerFeeAmount != null)
                                    {
                                        _OrdersProfit.ParentCustomerFeeAmount = _OrdersProfit.ParentCustomerFeeAmount + _Order.OrderProfit.ParentCustomerFeeAmount * _ConvertFrom.ExchangeRate;
                                        _OrdersProfit.ParentCustomerFeeAmountWithVAT = _OrdersProfit.ParentCustomerFeeAmountWithVAT + (_Order.OrderProfit.ParentCustomerFeeAmountWithVAT * _ConvertFrom.ExchangeRate);

                                        _StreamWriter.Write(Math.Round((decimal)_Order.OrderProfit.ParentCustomerFeeAmount * (decimal)_ConvertFrom.ExchangeRate, 2).ToString("#0.00") + "\t");
                                        _StreamWriter.Write(Math.Round((decimal)_Order.OrderProfit.ParentCustomerFeeAmountWithVAT * (decimal)_ConvertFrom.ExchangeRate, 2).ToString("#0.00") + "\t");
                                    }
                                    else
                                    {
                                        _StreamWriter.Write(" " + "\t");
                                        _StreamWriter.Write(" " + "\t");
                                    }

                                    // With a customer filter, the webshop fee is counted only for
                                    // orders placed directly on that customer's shop, not for its
                                    // child shops. Without a filter every order's fee is counted.
                                    if (_Order.OrderProfit.CustomerFeeAmount != null && (customerID == null || _Order.CustomerID == customerID))
                                    {
                                        _OrdersProfit.CustomerFeeAmount = _OrdersProfit.CustomerFeeAmount + _Order.OrderProfit.CustomerFeeAmount * _ConvertFrom.ExchangeRate;
                                        _OrdersProfit.CustomerFeeAmountWithVAT = _OrdersProfit.CustomerFeeAmountWithVAT + (_Order.OrderProfit.CustomerFeeAmountWithVAT * _ConvertFrom.ExchangeRate);

                                        _StreamWriter.Write(Math.Round((decimal)_Order.OrderProfit.CustomerFeeAmount * (decimal)_ConvertFrom.ExchangeRate, 2).ToString("#0.00") + "\t");
                                        _StreamWriter.Write(Math.Round((decimal)_Order.OrderProfit.CustomerFeeAmountWithVAT * (decimal)_ConvertFrom.ExchangeRate, 2).ToString("#0.00") + "\t");
                                    }
                                    else if (_Order.OrderProfit.CustomerFeeAmount == null)
                                    {
                                        _StreamWriter.Write(" " + "\t");
                                        _StreamWriter.Write(" " + "\t");
                                    }

                                    // WriteLine ends the order row so that each item starts on its
                                    // own line below it.
                                    if (!excludeOrderItems)
                                    {
                                        _StreamWriter.WriteLine("");

                                        // The order's own items come first, then the items of its
                                        // suborders.
                                        foreach (OrderItem _OrderItem in _Order.OrderItems)
                                        {
                                            // Five blanks sit under order number, web shop,
                                            // company, recipient and currency.
                                            _StreamWriter.Write(" " + "\t");
                                            _StreamWriter.Write(" " + "\t");
                                            _StreamWriter.Write(" " + "\t");
                                            _StreamWriter.Write(" " + "\t");
                                            _StreamWriter.Write(" " + "\t");
                                            _StreamWriter.Write(_OrderItem.ProductIdManual + "\t");
                                            _StreamWriter.Write(_OrderItem.ProductName + "\t");
                                            // Anything but true prints No.
                                            _StreamWriter.Write(((_OrderItem.isInternalStockProduct == true) ? "Yes" : "No") + "\t");

                                            // Item amounts use the factor of their order and are
                                            // rounded per cell. They are not added to any total,
                                            // which comes only from the order-level amounts.
                                            _StreamWriter.Write(Math.Round((decimal)_OrderItem.OrderItemAmount * (decimal)_ConvertFrom.ExchangeRate, 2).ToString("#0.00") + "\t");
                                            _StreamWriter.Write(Math.Round((decimal)_OrderItem.OrderItemAmountWithVAT * (decimal)_ConvertFrom.ExchangeRate, 2).ToString("#0.00") + "\t");

                                            // Same column conditions as the header and the order
                                            // row, so item cells line up under the right titles.
                                            if (adminCustomerID == null)
                                            {
                                                if (includeCostPrice)
                                                {
                                                    // Only the cost without VAT is shown per item; the
                                                    // VAT cell is left blank.
                                                    if (_OrderItem.OrderItemProfit.CostPriceAmount != null)
                                                    {
                                                        _StreamWriter.Write(Math.Round((decimal)_OrderItem.OrderItemProfit.CostPriceAmount * (decimal)_ConvertFrom.ExchangeRate, 2).ToString("#0.00") + "\t");
                                                        _StreamWriter.Write(" " + "\t");
                                                    }
                                                    else
                                                    {
                                                        _StreamWriter.Write(" " + "\t");
                                                        _StreamWriter.Write(" " + "\t");
                                                    }
                                                }

                                                // Supplier profit is one cell of the form
                                                // "(product%[, print%]) amount". The print
                                                // percentage is added only when it is set and
                                                // differs from the product percentage: 10 and 12
                                                // give "(10%, 12%) 5.00", while 10 and 10, or 10 and
                                                // null, give "(10%) 5.00".
                                                if (_OrderItem.OrderItemProfit.SupplierProfitAmount != null)
                                                {
                                                    _StreamWriter.Write("(" + _OrderItem.OrderItemProfit.ProductPriceSupplierProfitPercentage + "%"
                                                        + ((_OrderItem.OrderItemProfit.ProductPriceSupplierProfitPercentage != _OrderItem.OrderItemProfit.PrintPriceSupplierProfitPercentage && _OrderItem.OrderItemProfit.PrintPriceSupplierProfitPercentage != null) ? ", " + _OrderItem.OrderItemProfit.PrintPriceSupplierProfitPercentage + "%" : "")
                                                        + ") "  + Math.Round((decimal)_OrderItem.OrderItemProfit.SupplierProfitAmount * (decimal)_ConvertFrom.ExchangeRate, 2).ToString("#0.00"));
                                                    // The first tab closes the text cell, and the second
                                                    // leaves the VAT column empty.
                                                    _StreamWriter.Write("\t");
                                                    _StreamWriter.Write("\t");
                                                }
                                                else
                                                {
                                                    _StreamWriter.Write(" " + "\t");
                                                    _StreamWriter.Write(" " + "\t");
                                                }

                                                // Same single-cell layout as supplier profit, using
                                                // the commission percentages.
                                                if (_OrderItem.OrderItemProfit.EvraFenCommissionAmount != null)
                                                {
                                                    _StreamWriter.Write("(" + _OrderItem.OrderItemProfit.ProductPriceEvraFenCommissionPercentage + "%"
                                                        + ((_OrderItem.OrderItemProfit.ProductPriceEvraFenCommissionPercentage != _OrderItem.OrderItemProfit.PrintPriceEvraFenCommissionPercentage && _OrderItem.OrderItemProfit.PrintPriceEvraFenCommissionPercentage != null) ? ", " + _OrderItem.OrderItemProfit.PrintPriceEvraFenCommissionPercentage + "%" : "")
                                                        + ") " + Math.Round((decimal)_OrderItem.OrderItemProfit.EvraFenCommissionAmount * (decimal)_ConvertFrom.ExchangeRate, 2).ToString("#0.00"));
                                                    _StreamWriter.Write("\t");
                                                    _StreamWriter.Write("\t");
                                                }
                                                else
                                                {
                                                    _StreamWriter.Write(" " + "\t");
                                                    _StreamWriter.Write(" " + "\t");
                                                }
                                            }

                                            // Partner fee per item, shown in every mode and in the
                                            // same layout as the cells above.
                                            if (_OrderItem.OrderItemProfit.ParentCustomerFeeAmount != null)
                                            {
                                                _StreamWriter.Write("(" + _OrderItem.OrderItemProfit.ProductPriceParentCustomerFeePercentage + "%"
                                                        + ((_OrderItem.OrderItemProfit.ProductPriceParentCustomerFeePercentage != _OrderItem.OrderItemProfit.PrintPriceParentCustomerFeePercentage && _OrderItem.OrderItemProfit.PrintPriceParentCustomerFeePercentage != null) ? ", " + _OrderItem.OrderItemProfit.PrintPriceParentCustomerFeePercentage + "%" : "")
                                                        + ") " + Math.Round((decimal)_OrderItem.OrderItemProfit.ParentCustomerFeeAmount * (decimal)_ConvertFrom.ExchangeRate, 2).ToString("#0.00"));
                                                _StreamWriter.Write("\t");
                                                _StreamWriter.Write("\t");
                                            }
                                            else
                                            {
                                                _StreamWriter.Write(" " + "\t");
                                                _StreamWriter.Write(" " + "\t");
                                            }


                                            // Same customer rule as the order's webshop fee: with
                                            // a filter, only items of orders placed directly on
                                            // that shop show a fee.
                                            if (_OrderItem.OrderItemProfit.CustomerFeeAmount != null && (customerID == null || _Order.CustomerID == customerID))
                                            {
                                                _StreamWriter.Write("(" + _OrderItem.OrderItemProfit.ProductPriceCustomerFeePercentage + "%"
                                                        + ((_OrderItem.OrderItemProfit.ProductPriceCustomerFeePercentage != _OrderItem.OrderItemProfit.PrintPriceCustomerFeePercentage && _OrderItem.OrderItemProfit.PrintPriceCustomerFeePercentage != null) ? ", " + _OrderItem.OrderItemProfit.PrintPriceCustomerFeePercentage + "%" : "")
                                                        + ") " + Math.Round((decimal)_OrderItem.OrderItemProfit.CustomerFeeAmount * (decimal)_ConvertFrom.ExchangeRate, 2).ToString("#0.00"));
                                                _StreamWriter.Write("\t");
                                                _StreamWriter.Write("\t");
                                            }
                                            else if (_OrderItem.OrderItemProfit.CustomerFeeAmount == null)
                                            {
                                                _StreamWriter.Write(" " + "\t");
                                                _StreamWriter.Write(" " + "\t");
                                            }

                                            // Ends the item row.
                                            _StreamWriter.WriteLine("");
                                        }

                                        // Suborder items are flattened into the same layout,
                                        // directly after the order's own items.
                                        foreach (Suborder _Suborder in _Order.Suborders)
                                        {
                                            foreach (OrderItem _OrderItem in _Suborder.OrderItems)
                                            {
                                                _StreamWriter.Write(" " + "\t");
                                                _StreamWriter.Write(" " + "\t");
                                                _StreamWriter.Write(" " + "\t");
                                                _StreamWriter.Write(" " + "\t");
                                                _StreamWriter.Write(" " + "\t");
                                                _StreamWriter.Write(_OrderItem.ProductIdManual + "\t");
                                                _StreamWriter.Write(_OrderItem.ProductName + "\t");
                                                _StreamWriter.Write(((_OrderItem.isInternalStockProduct == true) ? "Yes" : "No") + "\t");

                                                // Suborder items show amounts without transportation
                                                // cost. A null VAT amount prints as 0.00 through
                                                // GetValueOrDefault.
                                                _StreamWriter.Write(Math.Round((decimal)_OrderItem.OrderItemAmountWithoutTransportationCost * (decimal)_ConvertFrom.ExchangeRate, 2).ToString("#0.00") + "\t");
                                                _StreamWriter.Write(Math.Round(_OrderItem.OrderItemAmountWithoutTransportationCostWithVAT.GetValueOrDefault() * (decimal)_ConvertFrom.ExchangeRate, 2).ToString("#0.00") + "\t");

                                                // Column conditions again match the header exactly.
                                                if (adminCustomerID == null)
                                                {
                                                    if (includeCostPrice)
                                                    {
                                                        if (_OrderItem.OrderItemProfit.CostPriceAmount != null)
                                                        {
                                                            _StreamWriter.Write(Math.Round((decimal)_OrderItem.OrderItemProfit.CostPriceAmount * (decimal)_ConvertFrom.ExchangeRate, 2).ToString("#0.00") + "\t");
                                                            _StreamWriter.Write(" " + "\t");
                                                        }
                                                        else
                                                        {
                                                            _StreamWriter.Write(" " + "\t");
                                                            _StreamWriter.Write(" " + "\t");
                                                        }
                                                    }

                                                    // Same "(product%[, print%]) amount" layout as for
                                                    // the order's own items.
                                                    if (_OrderItem.OrderItemProfit.SupplierProfitAmount != null)
                                                    {
                                                        _StreamWriter.Write("(" + _OrderItem.OrderItemProfit.ProductPriceSupplierProfitPercentage + "%"
                                                            + ((_OrderItem.OrderItemProfit.ProductPriceSupplierProfitPercentage != _OrderItem.OrderItemProfit.PrintPriceSupplierProfitPercentage && _OrderItem.OrderItemProfit.PrintPriceSupplierProfitPercentage != null) ? ", " + _OrderItem.OrderItemProfit.PrintPriceSupplierProfitPercentage + "%" : "")
                                                            + ") " + Math.Round((decimal)_OrderItem.OrderItemProfit.SupplierProfitAmount * (decimal)_ConvertFrom.ExchangeRate, 2).ToString("#0.00"));
                                                        _StreamWriter.Write("\t");
                                                        _StreamWriter.Write("\t");
                                                    }
                                                    else
                                                    {
                                                        _StreamWriter.Write(" " + "\t");
                                                        _StreamWriter.Write(" " + "\t");
                                                    }

                                                    if (_OrderItem.OrderItemProfit.EvraFenCommissionAmount != null)
                                                    {
                                                        _StreamWriter.Write("(" + _OrderItem.OrderItemProfit.ProductPriceEvraFenCommissionPercentage + "%"
                                                            + ((_OrderItem.OrderItemProfit.ProductPriceEvraFenCommissionPercentage != _OrderItem.OrderItemProfit.PrintPriceEvraFenCommissionPercentage && _OrderItem.OrderItemProfit.PrintPriceEvraFenCommissionPercentage != null) ? ", " + _OrderItem.OrderItemProfit.PrintPriceEvraFenCommissionPercentage + "%" : "")
                                                            + ") " + Math.Round((decimal)_OrderItem.OrderItemProfit.EvraFenCommissionAmount * (decimal)_ConvertFrom.ExchangeRate, 2).ToString("#0.00"));
                                                        _StreamWriter.Write("\t");
                                                        _StreamWriter.Write("\t");
                                                    }
                                                    else
                                                    {
                                                        _StreamWriter.Write(" " + "\t");
                                                        _StreamWriter.Write(" " + "\t");
                                                    }
                                                }
                                                
                                                // Partner fee cell for the suborder item, written in
                                                // every mode.
                                                if (_OrderItem.OrderItemProfit.ParentCustomerFeeAmount != null)
                                                {
                                                    _StreamWriter.Write("(" + _OrderItem.OrderItemProfit.ProductPriceParentCustomerFeePercentage + "%"
                                                            + ((_OrderItem.OrderItemProfit.ProductPriceParentCustomerFeePercentage != _OrderItem.OrderItemProfit.PrintPriceParentCustomerFeePercentage && _OrderItem.OrderItemProfit.PrintPriceParentCustomerFeePercentage != null) ? ", " + _OrderItem.OrderItemProfit.PrintPriceParentCustomerFeePercentage + "%" : "")
                                                            + ") " + Math.Round((decimal)_OrderItem.OrderItemProfit.ParentCustomerFeeAmount * (decimal)_ConvertFrom.ExchangeRate, 2).ToString("#0.00"));
                                                    _StreamWriter.Write("\t");
                                                    _StreamWriter.Write("\t");
                                                }
                                                else
                                                {
                                                    _StreamWriter.Write(" " + "\t");
                                                    _StreamWriter.Write(" " + "\t");
                                                }

                                                // Webshop fee for the suborder item follows the same
                                                // customer rule as its order.
                                                if (_OrderItem.OrderItemProfit.CustomerFeeAmount != null && (customerID == null || _Order.CustomerID == customerID))
                                                {
                                                    _StreamWriter.Write("(" + _OrderItem.OrderItemProfit.ProductPriceCustomerFeePercentage + "%"
                                                            + ((_OrderItem.OrderItemProfit.ProductPriceCustomerFeePercentage != _OrderItem.OrderItemProfit.PrintPriceCustomerFeePercentage && _OrderItem.OrderItemProfit.PrintPriceCustomerFeePercentage != null) ? ", " + _OrderItem.OrderItemProfit.PrintPriceCustomerFeePercentage + "%" : "")
                                                            + ") " + Math.Round((decimal)_OrderItem.OrderItemProfit.CustomerFeeAmount * (decimal)_ConvertFrom.ExchangeRate, 2).ToString("#0.00"));
                                                    _StreamWriter.Write("\t");
                                                    _StreamWriter.Write("\t");
                                                }
                                                else if (_OrderItem.OrderItemProfit.CustomerFeeAmount == null)
                                                {
                                                    _StreamWriter.Write(" " + "\t");
                                                    _StreamWriter.Write(" " + "\t");
                                                }
                                                // Ends the suborder item row.
                                                _StreamWriter.WriteLine("");
                                            }
                                        }
                                    }

                                    // When items are excluded this ends the order row. Otherwise
                                    // it leaves an empty line after the order's last item,
                                    // separating orders.
                                    _StreamWriter.WriteLine("");
                                }
                            }

                            // The totals are rounded to two places once, after every order has
                            // been added.
                            _OrdersProfit.CostPriceAmount = Math.Round((decimal)_OrdersProfit.CostPriceAmount, 2);
                            _OrdersProfit.CostPriceAmountWithVAT = Math.Round((decimal)_OrdersProfit.CostPriceAmountWithVAT, 2);
                            _OrdersProfit.SupplierProfitAmount = Math.Round((decimal)_OrdersProfit.SupplierProfitAmount, 2);
                            _OrdersProfit.SupplierProfitAmountWithVAT = Math.Round((decimal)_OrdersProfit.SupplierProfitAmountWithVAT, 2);

                            _OrdersProfit.EvraFenCommissionAmount = Math.Round((decimal)_OrdersProfit.EvraFenCommissionAmount, 2);
                            _OrdersProfit.EvraFenCommissionAmountWithVAT = Math.Round((decimal)_OrdersProfit.EvraFenCommissionAmountWithVAT, 2);

                            _OrdersProfit.ParentCustomerFeeAmount = Math.Round((decimal)_OrdersProfit.ParentCustomerFeeAmount, 2);
                            _OrdersProfit.ParentCustomerFeeAmountWithVAT = Math.Round((decimal)_OrdersProfit.ParentCustomerFeeAmountWithVAT, 2);

                            _OrdersProfit.CustomerFeeAmount = Math.Round((decimal)_OrdersProfit.CustomerFeeAmount, 2);
                            _OrdersProfit.CustomerFeeAmountWithVAT = Math.Round((decimal)_OrdersProfit.CustomerFeeAmountWithVAT, 2);

                            // The totals block starts after two empty lines with a TOTAL label in
                            // the fourth column. Each total then gets its own line: blank, blank,
                            // currency, amount, label.
                            _StreamWriter.WriteLine("");
                            _StreamWriter.WriteLine("");

                            _StreamWriter.Write(" " + "\t");
                            _StreamWriter.Write(" " + "\t");
                            _StreamWriter.Write(" " + "\t");
                            _StreamWriter.Write("TOTAL" + "\t");

                            _StreamWriter.WriteLine("");
                            // Cost, supplier-profit and commission totals are written under the
                            // same conditions as their columns.
                            if (adminCustomerID == null)
                            {
                                if (includeCostPrice)
                                {
                                    _StreamWriter.Write(" " + "\t");
                                    _StreamWriter.Write(" " + "\t");
                                    _StreamWriter.Write(_Currency + "\t");

                                    _StreamWriter.Write(_OrdersProfit.CostPriceAmount.Value.ToString("#0.00") + "\t");
                                    _StreamWriter.Write("Cost Price" + "\t");

                                    _StreamWriter.WriteLine("");

                                    _StreamWriter.Write(" " + "\t");
                                    _StreamWriter.Write(" " + "\t");
                                    _StreamWriter.Write(_Currency + "\t");

                                    _StreamWriter.Write(_OrdersProfit.CostPriceAmountWithVAT.Value.ToString("#0.00") + "\t");
                                    _StreamWriter.Write("Cost Price (With VAT)" + "\t");

                                    _StreamWriter.WriteLine("");
                                }

                                _StreamWriter.Write(" " + "\t");
                                _StreamWriter.Write(" " + "\t");
                                _StreamWriter.Write(_Currency + "\t");

                                _StreamWriter.Write(_OrdersProfit.SupplierProfitAmount.Value.ToString("#0.00") + "\t");
                                _StreamWriter.Write("Supplier Profit" + "\t");

                                _StreamWriter.WriteLine("");

                                _StreamWriter.Write(" " + "\t");
                                _StreamWriter.Write(" " + "\t");
                                _StreamWriter.Write(_Currency + "\t");

                                _StreamWriter.Write(_OrdersProfit.SupplierProfitAmountWithVAT.Value.ToString("#0.00") + "\t");
                                _StreamWriter.Write("Supplier Profit (With VAT)" + "\t");

                                _StreamWriter.WriteLine("");
                                _StreamWriter.Write(" " + "\t");
                                _StreamWriter.Write(" " + "\t");
                                _StreamWriter.Write(_Currency + "\t");

                                _StreamWriter.Write(_OrdersProfit.EvraFenCommissionAmount.Value.ToString("#0.00") + "\t");
                                _StreamWriter.Write("EvraFen Commission" + "\t");

                                _StreamWriter.WriteLine("");

                                _StreamWriter.Write(" " + "\t");
                                _StreamWriter.Write(" " + "\t");
                                _StreamWriter.Write(_Currency + "\t");

                                _StreamWriter.Write(_OrdersProfit.EvraFenCommissionAmountWithVAT.Value.ToString("#0.00") + "\t");
                                _StreamWriter.Write("EvraFen Commission (With VAT)" + "\t");

                                _StreamWriter.WriteLine("");
                            }

                            // Partner child-shop totals are written only when the rounded fee
                            // total is not zero; the field itself becomes null in that case
                            // further down.
                            if (_OrdersProfit.ParentCustomerFeeAmount != 0)
                            {
                                _StreamWriter.Write(" " + "\t");
                                _StreamWriter.Write(" " + "\t");
                                _StreamWriter.Write(_Currency + "\t");

                                _StreamWriter.Write(_OrdersProfit.ParentCustomerFeeAmount.Value.ToString("#0.00") + "\t");
                                _StreamWriter.Write("Partner childshop profit" + "\t");

                                _StreamWriter.WriteLine("");

                                _StreamWriter.Write(" " + "\t");
                                _StreamWriter.Write(" " + "\t");
                                _StreamWriter.Write(_Currency + "\t");

                                _StreamWriter.Write(_OrdersProfit.ParentCustomerFeeAmountWithVAT.Value.ToString("#0.00") + "\t");
                                _StreamWriter.Write("Partner childshop profit (With VAT)" + "\t");

                                _StreamWriter.WriteLine("");
                            }

                            // Webshop profit totals are always written, 0.00 included.
                            _StreamWriter.Write(" " + "\t");
                            _StreamWriter.Write(" " + "\t");
                            _StreamWriter.Write(_Currency + "\t");

                            _StreamWriter.Write(_OrdersProfit.CustomerFeeAmount.Value.ToString("#0.00") + "\t");
                            _StreamWriter.Write("Webshop profit" + "\t");

                            _StreamWriter.WriteLine("");

                            _StreamWriter.Write(" " + "\t");
                            _StreamWriter.Write(" " + "\t");
                            _StreamWriter.Write(_Currency + "\t");

                            _StreamWriter.Write(_OrdersProfit.CustomerFeeAmountWithVAT.Value.ToString("#0.00") + "\t");
                            _StreamWriter.Write("Webshop profit (With VAT)" + "\t");

                            _StreamWriter.WriteLine("");

                            // Writes out the remaining buffered text and releases the file before
                            // its URL is returned.
                            _StreamWriter.Flush();
                            _StreamWriter.Close();

                           // Built from the FilesURL40 setting with the same Reports/ suffix and
                           // file name that were used for the physical path.
                           _OrdersProfit.ReportURL = ConfigurationManager.AppSettings["FilesURL40"] + "Reports/" + _FileName;
                        }
                        else
                        {
                            // ReportURL then holds a message rather than a URL, and the totals
                            // stay at zero, or null where set below.
                            _OrdersProfit.ReportURL = "No orders found.";
                        }

                        // Totals are nulled following the same rules the file used to omit their
                        // columns and lines.
                        if (!includeCostPrice)
                        {
                            _OrdersProfit.CostPriceAmount = _OrdersProfit.CostPriceAmountWithVAT = null;
                        }

             
                        // Admin callers get no cost, supplier-profit or commission totals,
                        // matching the columns hidden from the file.
                        if (adminCustomerID != null)
                        {
                            _OrdersProfit.CostPriceAmount = _OrdersProfit.CostPriceAmountWithVAT = null;
                            _OrdersProfit.SupplierProfitAmount = _OrdersProfit.SupplierProfitAmountWithVAT = null;
                            _OrdersProfit.EvraFenCommissionAmount = _OrdersProfit.EvraFenCommissionAmountWithVAT = null;
                        }

                        // A zero partner fee total becomes null. This also applies when no orders
                        // were found, since the total was never changed from zero.
                        if (_OrdersProfit.ParentCustomerFeeAmount == 0)
                        {
                            _OrdersProfit.ParentCustomerFeeAmount = _OrdersProfit.ParentCustomerFeeAmountWithVAT = null;
                        }
                    }
                }
            }
            catch(System.Exception e)
            {
                // Any failure, including file and conversion errors, goes back to the caller; the
                // finally block still closes the connection.
                throw e;
            }
            finally
            {
                // Closes the connection opened before the try block, after success or failure.
                CloseConnection(_SqlConnection);
            }

            // Returns counts, rounded totals and either the report URL or the no-orders message.
            return _OrdersProfit;
        }
    }
}
