/*
 * Builds an extra-profit report for orders by running one stored procedure, turning its result
 * sets into orders and exchange-rate lists, and writing qualifying order items to a tab-separated
 * UTF-16 report file. Each qualifying item's parent customer fee is converted with a factor taken
 * from the exchange-rate list valid on the order's creation date. Two sums are kept: a scaled
 * extra-profit amount and the converted fee. The returned OrdersProfit carries order counts, the
 * rounded fee total (null when zero) and either the report URL or a no-orders message. The
 * connection is opened at the start and closed in the finally block whether the method succeeds or
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Models;
using System.Data.SqlClient;
using System.Data;
using System.IO;
using System.Configuration;
using System.Web;


namespace DataLayer
{
    public partial class Orders : BaseClass
    {
        public OrdersProfit getWSAOrdersExtraProfit_TEMP(int? customerID, DateTime? orderPlacedFromDate, DateTime? orderPlacedToDate, int? adminCustomerID, bool includeCostPrice, bool excludeISPsProfit, bool excludeOrderItems, int? distributorUserID = null, bool excludeISPs = false, bool excludeInternalOrders = false)
        {
            // Used as the exchange rate for DKK orders, which skip the rate lookup.
            int equalsOne = 1;
            List<Order> Orders = new List<Order>();
            OrdersProfit OrdersProfit = new OrdersProfit();
            DataSet dataSet = new DataSet();
            SqlConnection SQLConnection = OpenConnection();
            SqlCommand SQLCommand = new SqlCommand();
            SqlDataAdapter SQLDataAdapter = new SqlDataAdapter();
            List<CurrencyExchangeRateList> CurrencyExchangeRateLists;
            CurrencyExchangeRateList CurrencyExchangeRateList = null;
            CurrencyExchangeRate CurrencyExchangeRate = null;
            // EUR_ExchangeCurrentRate is the per-order factor multiplied into every fee of that
            // order; paymentInCurrencyID is a decimal running total that ends up in the footer's
            // extra-profit column.
            decimal EUR_ExchangeCurrentRate, paymentCur, paymentInCurrencyID;
            
            try
            {
                SQLCommand = SQLConnection.CreateCommand();
                SQLCommand.CommandType = CommandType.StoredProcedure;
                SQLCommand.CommandText = "[dbo].[GetOrdersProfit]";
                // Null filters are not sent to the procedure at all, while the two exclusion flags
                // are always sent.
                if (customerID != null) SQLCommand.Parameters.Add(new SqlParameter("CustomerID", customerID));
                if (orderPlacedFromDate != null) SQLCommand.Parameters.Add(new SqlParameter("OrderPlacedFromDate", orderPlacedFromDate));
                if (orderPlacedToDate != null) SQLCommand.Parameters.Add(new SqlParameter("OrderPlacedToDate", orderPlacedToDate));
                if (distributorUserID != null) SQLCommand.Parameters.Add(new SqlParameter("DistributorUserID", distributorUserID));
                SQLCommand.Parameters.Add(new SqlParameter("ExcludeISPs", excludeISPs));
                SQLCommand.Parameters.Add(new SqlParameter("ExcludeInternalOrders", excludeInternalOrders));

                SQLDataAdapter.SelectCommand = SQLCommand;
                // Mappings rename unnamed result sets by position, so the procedure must return
                // its 22 sets in exactly this order or their data lands under the wrong table
                // names.
                SQLDataAdapter.TableMappings.Add("Table", "Orders");
                SQLDataAdapter.TableMappings.Add("Table1", "Suborders");
                SQLDataAdapter.TableMappings.Add("Table2", "OrderItems");
                SQLDataAdapter.TableMappings.Add("Table3", "ProductAdditionalCosts");
                SQLDataAdapter.TableMappings.Add("Table4", "ProductAdditionalCostsOptions");
                SQLDataAdapter.TableMappings.Add("Table5", "ProductGovernmentalCosts");
                SQLDataAdapter.TableMappings.Add("Table6", "OrderLogos");
                SQLDataAdapter.TableMappings.Add("Table7", "OrderLogoColors");
                SQLDataAdapter.TableMappings.Add("Table8", "ProductionLines");
                SQLDataAdapter.TableMappings.Add("Table9", "ProductionLinePrices");
                SQLDataAdapter.TableMappings.Add("Table10", "ProductionLinePrintPrices");
                SQLDataAdapter.TableMappings.Add("Table11", "ProductionLinePriceSupplierProfits");
                SQLDataAdapter.TableMappings.Add("Table12", "ProductionLinePriceEvraFenCommissions");
                SQLDataAdapter.TableMappings.Add("Table13", "ProductionLinePriceCustomerFees");
                SQLDataAdapter.TableMappings.Add("Table14", "SupplierProfit");
                SQLDataAdapter.TableMappings.Add("Table15", "SupplierProfitRates");
                SQLDataAdapter.TableMappings.Add("Table16", "EvraFenCommission");
                SQLDataAdapter.TableMappings.Add("Table17", "EvraFenCommissionRates");
                SQLDataAdapter.TableMappings.Add("Table18", "CustomerFee");
                SQLDataAdapter.TableMappings.Add("Table19", "CustomerFeeRates");
                SQLDataAdapter.TableMappings.Add("Table20", "CurrencyExchangeRateLists");
                SQLDataAdapter.TableMappings.Add("Table21", "CurrencyExchangeRates");

                SQLDataAdapter.Fill(dataSet);

                {
                    // Converts the filled dataset into Order objects; adminCustomerID,
                    // includeCostPrice and excludeISPsProfit are passed straight through.
                    Orders = ProcessDataSet(dataSet,
                        true,
                        false,
                        false,
                        false,
                        adminCustomerID,
                        true,
                        includeCostPrice,
                        excludeISPsProfit
                    );
                }
                // The result is fixed to currency ID 1 labelled EUR, the same ID used below as the
                // conversion target.
                OrdersProfit.CurrencyID = 1;
                OrdersProfit.CurrencyCode = "EUR";
                OrdersProfit.NumberOfOrders = Orders.Count();
                // The split counts are only filled for a customer filter: an order counts as the
                // shop's own when its CustomerID matches and as a child shop's when its
                // ParentCustomerID matches.
                if (customerID != null)
                {
                    OrdersProfit.NumberOfOrdersOnWebShop = Orders.Count(x => x.CustomerID == customerID);
                    OrdersProfit.NumberOfOrdersOnChildShops = Orders.Count(x => x.ParentCustomerID == customerID);
                }

                // Exchange-rate lists are read from the same dataset the procedure just filled.
                CurrencyExchangeRateLists = new CurrencyExchangeRates().ProcessDataSet(dataSet);

                CurrencyExchangeRateList = null;
                CurrencyExchangeRate = null;

                // Starts at 0 so the nullable additions below produce a value; it is turned back
                // to null at the end if it is still zero.
                OrdersProfit.ParentCustomerFeeAmount = 0;

                paymentInCurrencyID = 0;
                // With no orders, no report file is created and ReportURL gets a message instead.
                if (Orders.Count > 0)
                {
                    
                    string reportFilename = "";

                    #region CSV

                    // The first order's customer name supplies the prefix, with spaces turned into
                    // underscores, e.g. "Shop A" gives "Shop_A_".
                    if (customerID != null && Orders.Count > 0) reportFilename = Orders[0].CustomerName.Replace(" ", "_") + "_";
                    // Removes characters the file system rejects, so a customer name cannot break
                    // the file path.
                    foreach (char invalidChar in System.IO.Path.GetInvalidFileNameChars())
                    {
                        reportFilename = reportFilename.Replace(invalidChar.ToString(), "");
                    }
                    reportFilename = "OrdersProfit_" + reportFilename;
                    if (orderPlacedFromDate != null) reportFilename += orderPlacedFromDate.Value.ToString("yyyyMMdd");
                    // The dash and underscore are added when either date is set, so a from-date
                    // alone gives "OrdersProfit_yyyyMMdd-_" followed by the random part.
                    reportFilename += (orderPlacedFromDate != null || orderPlacedToDate != null) ? "-" : "";
                    if (orderPlacedToDate != null) reportFilename += orderPlacedToDate.Value.ToString("yyyyMMdd");
                    reportFilename += (orderPlacedFromDate != null || orderPlacedToDate != null) ? "_" : "";
                    // FileMode.Create below replaces an existing file, so the eight GUID
                    // characters keep repeated runs with the same filters from overwriting each
                    // other.
                    reportFilename += System.Guid.NewGuid().ToString().Substring(0, 8) + ".csv";


                    // The setting is concatenated directly, so it must end with a path separator.
                    string physicalpath = ConfigurationManager.AppSettings["FilesPhysicalPath40"] + "Reports/" + reportFilename;

                    StreamWriter file = new System.IO.StreamWriter((Stream)System.IO.File.Open(physicalpath, FileMode.Create), Encoding.GetEncoding("UTF-16LE"));

                    file.Write("\uFEFF"); // BOM Char

                    // Header
                    file.Write("ORDER NUMBER" + "\t");
                    // Every cell ends with a tab, giving six header columns, or eight with the
                    // product columns, despite the .csv extension.
                    file.Write("COMPANY" + "\t");
                    file.Write("RECIPIENT" + "\t");
                    if (!excludeOrderItems)
                    {
                        file.Write("PRODUCT ID" + "\t");
                        file.Write("PRODUCT NAME" + "\t");
                    }
                    file.Write("PROFIT %" + "\t");
                    file.Write("EXTRA PROFIT" + "\t");
                    file.Write("TOTAL PROFIT" + "\t");
                    file.Flush();

                    foreach (Order Order in Orders)
                    {
                        // Orders for which containesExtraProfitOrderItem returns false produce no
                        // rows.
                        if (!containesExtraProfitOrderItem(Order)) continue;

                        if (Order.CurrencyCode == "EUR")
                        {
                            EUR_ExchangeCurrentRate = 1;
                        }
                        else
                        {
                            // Picks the list whose validity range covers the order's creation date
                            // for the parent customer, or the customer itself when there is no
                            // parent; SingleOrDefault throws if more than one list matches, and an
                            // order with no match is skipped without any rows.
                            CurrencyExchangeRateList = CurrencyExchangeRateLists.SingleOrDefault(x => x.ValidFrom <= Order.OrderCreationDate && Order.OrderCreationDate <= x.ValidTo && x.CustomerID == (Order.ParentCustomerID != null ? Order.ParentCustomerID : Order.CustomerID));
                            if (CurrencyExchangeRateList == null) continue;
                            if (Order.CurrencyCode != "DKK") CurrencyExchangeRate = CurrencyExchangeRateList.CurrencyExchangeRates.SingleOrDefault(x => x.CurrencyID == Order.CurrencyID); else CurrencyExchangeRate = new CurrencyExchangeRate() { ExchangeRate = equalsOne };
                            CurrencyExchangeRate paymentRate = CurrencyExchangeRateList.CurrencyExchangeRates.SingleOrDefault(x => x.CurrencyID == 1);
                            // If either rate is missing the whole order is skipped.
                            if (CurrencyExchangeRate == null || paymentRate == null) continue;
                            paymentCur = (decimal)paymentRate.ExchangeRate;
                            // Example: an order rate of 1 and a currency-1 rate of 7.45 give a
                            // factor of about 0.1342, so a fee of 100 becomes 13.42.
                            EUR_ExchangeCurrentRate = (decimal)CurrencyExchangeRate.ExchangeRate / paymentCur;
                        }
                        
                        // Two empty lines separate each written order's block from the previous
                        // one.
                        file.WriteLine("");
                        file.WriteLine("");

                        foreach (OrderItem x in Order.OrderItems)
                        {
                            // Only items whose product fee percentage is exactly 19.05 or 21.95
                            // are written; any other value, including null, skips the item.
                            if (x.OrderItemProfit.ProductPriceParentCustomerFeePercentage != 19.05 && x.OrderItemProfit.ProductPriceParentCustomerFeePercentage != 21.95) continue; 

                            file.Write(Order.OrderIdManual + "\t");
                            file.Write(Order.UserCompanyName + "\t");
                            file.Write(Order.InvoiceRecipient + "\t");
                            if (!excludeOrderItems)
                            {
                                file.Write(x.ProductIdManual + "\t");
                                file.Write(x.ProductName + "\t");
                            }

                            if (x.OrderItemProfit.ParentCustomerFeeAmount != null)
                            {
                                // The cell shows the product percentage and, when the print
                                // percentage differs and is not null, appends it, e.g. "19.05%,
                                // 10%".
                                file.Write(x.OrderItemProfit.ProductPriceParentCustomerFeePercentage
                                    + "%"
                                    + ((x.OrderItemProfit.ProductPriceParentCustomerFeePercentage != x.OrderItemProfit.PrintPriceParentCustomerFeePercentage && x.OrderItemProfit.PrintPriceParentCustomerFeePercentage != null) ? (", " + x.OrderItemProfit.PrintPriceParentCustomerFeePercentage + "%") : "")
                                    + "\t");

                                if (x.OrderItemProfit.ProductPriceParentCustomerFeePercentage == 19.05)
                                {
                                    // Example with a fee of 100 and a factor of 1: 7.94 × 100 /
                                    // 19.05 ≈ 41.68. The running sum keeps the unrounded value
                                    // while the cell is rounded, so the footer can differ by cents
                                    // from the sum of the cells.
                                    paymentInCurrencyID = paymentInCurrencyID + (decimal)7.94 * (decimal)x.OrderItemProfit.ParentCustomerFeeAmount * EUR_ExchangeCurrentRate / (decimal)19.05;
                                    file.Write(Math.Round((decimal)7.94 * (decimal)x.OrderItemProfit.ParentCustomerFeeAmount * EUR_ExchangeCurrentRate / (decimal)19.05, 2).ToString("#0.00"));
                                }
                                else
                                {
                                    // Reached only for 21.95 because of the filter above; with a
                                    // fee of 100 and a factor of 1 this gives 8.31 × 100 / 21.95 ≈
                                    // 37.86.
                                    paymentInCurrencyID = paymentInCurrencyID + (decimal)8.31 * (decimal)x.OrderItemProfit.ParentCustomerFeeAmount * EUR_ExchangeCurrentRate / (decimal)21.95;
                                    file.Write(Math.Round((decimal)8.31 * (decimal)x.OrderItemProfit.ParentCustomerFeeAmount * EUR_ExchangeCurrentRate / (decimal)21.95, 2).ToString("#0.00"));
                                }
                                file.Write("\t");

                                // Accumulates the unrounded converted fee; it is rounded once,
                                // after all orders.
                                OrdersProfit.ParentCustomerFeeAmount = OrdersProfit.ParentCustomerFeeAmount + x.OrderItemProfit.ParentCustomerFeeAmount * EUR_ExchangeCurrentRate;
                                file.Write(Math.Round((decimal)x.OrderItemProfit.ParentCustomerFeeAmount * EUR_ExchangeCurrentRate, 2).ToString("#0.00"));
                                file.Write("\t");
                            }
                            else
                            {
                                // A null fee gets blank padding cells, and the item adds nothing
                                // to either sum.
                                file.Write(" \t \t \t \t");
                            }
                            file.WriteLine("");
                        }
                        // Suborder items go through the same filter, cells and sums as direct
                        // items, and are labelled with the parent order's number, company and
                        // recipient.
                        foreach (Suborder suborder in Order.Suborders)
                        {
                            foreach (OrderItem x in suborder.OrderItems)
                            {
                                if (x.OrderItemProfit.ProductPriceParentCustomerFeePercentage != 19.05 && x.OrderItemProfit.ProductPriceParentCustomerFeePercentage != 21.95) continue; 

                                file.Write(Order.OrderIdManual + "\t");
                                file.Write(Order.UserCompanyName + "\t");
                                file.Write(Order.InvoiceRecipient + "\t");
                                if (!excludeOrderItems)
                                {
                                    file.Write(x.ProductIdManual + "\t");
                                    file.Write(x.ProductName + "\t");
                                }

                                if (x.OrderItemProfit.ParentCustomerFeeAmount != null)
                                {                                        
                                    file.Write(x.OrderItemProfit.ProductPriceParentCustomerFeePercentage
                                        + "%"
                                        + ((x.OrderItemProfit.ProductPriceParentCustomerFeePercentage != x.OrderItemProfit.PrintPriceParentCustomerFeePercentage && x.OrderItemProfit.PrintPriceParentCustomerFeePercentage != null) ? (", " + x.OrderItemProfit.PrintPriceParentCustomerFeePercentage + "%") : "")
                                        + "\t");

                                    if (x.OrderItemProfit.ProductPriceParentCustomerFeePercentage == 19.05)
                                    {
                                        paymentInCurrencyID = paymentInCurrencyID + (decimal)7.94 * (decimal)x.OrderItemProfit.ParentCustomerFeeAmount * EUR_ExchangeCurrentRate / (decimal)19.05;
                                        file.Write(Math.Round((decimal)7.94 * (decimal)x.OrderItemProfit.ParentCustomerFeeAmount * EUR_ExchangeCurrentRate / (decimal)19.05, 2).ToString("#0.00"));
                                    }
                                    else
                                    {
                                        paymentInCurrencyID = paymentInCurrencyID + (decimal)8.31 * (decimal)x.OrderItemProfit.ParentCustomerFeeAmount * EUR_ExchangeCurrentRate / (decimal)21.95;
                                        file.Write(Math.Round((decimal)8.31 * (decimal)x.OrderItemProfit.ParentCustomerFeeAmount * EUR_ExchangeCurrentRate / (decimal)21.95, 2).ToString("#0.00"));
                                    }
                                    file.Write("\t");

                                    OrdersProfit.ParentCustomerFeeAmount = OrdersProfit.ParentCustomerFeeAmount + x.OrderItemProfit.ParentCustomerFeeAmount * EUR_ExchangeCurrentRate;
                                    file.Write(Math.Round((decimal)x.OrderItemProfit.ParentCustomerFeeAmount * EUR_ExchangeCurrentRate, 2).ToString("#0.00"));
                                    file.Write("\t");
                                }
                                else
                                {
                                    file.Write(" \t \t \t \t");
                                }
                                file.WriteLine("");
                            }
                        }
                    }

                    // Rounding happens once on the total, not per item.
                    OrdersProfit.ParentCustomerFeeAmount = Math.Round((decimal)OrdersProfit.ParentCustomerFeeAmount, 2);

                    // Footer
                    file.WriteLine("");
                    file.WriteLine("");
                    // The footer is written only when the rounded total is nonzero; the blank
                    // cells put the extra-profit sum under EXTRA PROFIT and the fee total under
                    // TOTAL PROFIT, whether or not the product columns are present.
                    if (OrdersProfit.ParentCustomerFeeAmount != 0)
                    {
                        file.Write(excludeOrderItems ? " \t \t \t \t" : " \t \t \t \t \t \t");
                        file.Write(paymentInCurrencyID.ToString("#0.00") + "\t");
                        file.Write(OrdersProfit.ParentCustomerFeeAmount.Value.ToString("#0.00") + "\t");
                        file.WriteLine("EUR");
                    }


                    file.Flush();
                    // The file is closed before its URL is published in the result.
                    file.Close();

                    // The public URL uses the same "Reports/" relative path and file name as the
                    // physical file, under a different base setting.
                    OrdersProfit.ReportURL = ConfigurationManager.AppSettings["FilesURL40"] + "Reports/" + reportFilename;

                    #endregion

                }
                else
                {
                    OrdersProfit.ReportURL = "No orders found.";
                }

                // A zero total becomes null, which also covers the no-orders case and runs where
                // every item was filtered out.
                if (OrdersProfit.ParentCustomerFeeAmount == 0) OrdersProfit.ParentCustomerFeeAmount = null;
            }
            catch (Exception exception)
            {
                throw exception;
            }
            finally
            {
                // Runs on success and on failure, so the connection opened at the start is always
                // handed back.
                CloseConnection(SQLConnection);
            }

            return OrdersProfit;
        }
    }
}
