/*
 * Builds the data for price-drop notifications from a DataSet whose tables are read by name. Each
 * Orders row becomes a user email entry and, when it has a customer email, a customer email entry;
 * both carry an old and a new price. Each Product row becomes a product detail entry. When
 * addFixedLogosPrice is set, rows with a fixed logo type and colour count also get each logo's
 * print price added to both prices. That print price comes from the production line price tier for
 * the ordered quantity, raised by four percentages valid on the order creation date. Nothing is
 * written back; everything is returned in one Notifications object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DataLayer;
using Models;
using CommonDLL;
using System.Configuration;

namespace DataLayer
{
    public partial class OrderItems : BaseClass
    {
        #region Notifications
        /// <summary>
        /// Walks the Orders rows once, in table order, so email entries come out in that order.
        /// orderItemID matters only when addFixedLogosPrice is set: it decides which rows find
        /// their old tier from the full quantity and which from the quantity less LastQuantity.
        /// UserEmails, CustomerEmails and ProdDetails are always assigned, possibly as empty lists.
        /// </summary>
        public Notifications FetchPriceDropData(DataSet ds, bool addFixedLogosPrice = false, int? orderItemID = null)
        {
            // The Notifications object is filled only after both loops finish, so a caller never
            // sees partly built lists.
            Notifications nf = new Notifications();
            // User and customer entries are deduplicated by email address as rows are read;
            // product details further down are not.
            List<Notifications.EmailList> userEmails = new List<Notifications.EmailList>();
            List<Notifications.EmailList> custEmails = new List<Notifications.EmailList>();
            // Filled from the Product table, independently of the Orders rows.
            List<Notifications.ProductDetails> prodDetails = new List<Notifications.ProductDetails>();
            

            /*Setting data rows from the dataset*/
            foreach (DataRow dr in ds.Tables["Orders"].Rows)
            {
                // A missing stored price counts as 0, so a row without stored prices still
                // produces entries, with 0 as its base before any logo surcharge.
                decimal priceOld = (dr["OldPrice"] != DBNull.Value) ? (decimal)dr["OldPrice"] : 0;
                decimal priceNew = (dr["NewPrice"] != DBNull.Value) ? (decimal)dr["NewPrice"] : 0;

                // Without the flag, or for rows lacking either fixed logo column, the stored
                // prices pass through unchanged.
                if (addFixedLogosPrice)
                {
                    /*Only check for FixedLogos*/
                    if (dr["FixedLogoTypeID"] != DBNull.Value && dr["FixedNumberOfColors"] != DBNull.Value)
                    {
                        // Logos of this order item only, filtered with a DataTable.Select
                        // expression on OrderItemID; each logo is priced separately in the loop
                        // further down.
                        var oiLogos = new OrderLogos().ProcessOrderItemDataRows(ds.Tables["OrderLogos"].Select(string.Format("OrderItemID = {0}", (int)dr["OrderItemID"])));

                        #region FeeCalculation
                        // Rebuilds the production line price tiers for this order item from five
                        // tables, each filtered by the same OrderItemID. Each tier carries its
                        // quantity range, print prices and stored percentages, all used below.
                        List<ProductionLinePrice> plps = new ProductionLinePrices().ProcessProductionLineDataRows(ds.Tables["ProductionLinePrices"].Select(string.Format("OrderItemID = {0}", (int)dr["OrderItemID"])),
                            ds.Tables["ProductionLinePrintPrices"].Select(string.Format("OrderItemID = {0}", (int)dr["OrderItemID"])),
                            ds.Tables["ProductionLinePriceSupplierProfits"].Select(string.Format("OrderItemID = {0}", (int)dr["OrderItemID"])),
                            ds.Tables["ProductionLinePriceEvraFenCommissions"].Select(string.Format("OrderItemID = {0}", (int)dr["OrderItemID"])),
                            ds.Tables["ProductionLinePriceCustomerFees"].Select(string.Format("OrderItemID = {0}", (int)dr["OrderItemID"])),
                            true, 0, false);

                        // New tier: the first tier whose inclusive MinimumQuantity to
                        // MaximumQuantity range holds the fixed logo ordered quantity. For
                        // example, quantity 500 picks a 300–999 tier. It is null when no range
                        // fits.
                        ProductionLinePrice prodLinePriceNew = plps.FirstOrDefault(x => (int)dr["ProductionLineOrderedQuantityForFixedLogoProducts"] >= x.MinimumQuantity && (int)dr["ProductionLineOrderedQuantityForFixedLogoProducts"] <= x.MaximumQuantity);


                        /*This statment is written to make the below calculation perform correctly. What it cahneges is that
                         * if orderitemid is not supplied in the function, it will still calculate the old price. But if orderitemid
                         * is supplied in the function, it will calculate the new price because of the extra last quantity used in query below
                         * for calculating the choosing a productionprice that falls into correct quantity range.*/
                        ProductionLinePrice prodLinePriceOld;
                        // When orderItemID is null or names this row, the old tier uses the same
                        // predicate as the new tier and so resolves to the same tier object. For
                        // any other row the old tier is found from the quantity less LastQuantity.
                        if (orderItemID == null || orderItemID == (int)dr["OrderItemID"])
                        {
                            // Same tier as prodLinePriceNew, so the old and new logo surcharges
                            // computed below come out equal for this row.
                            prodLinePriceOld = plps.FirstOrDefault(x => ((int)dr["ProductionLineOrderedQuantityForFixedLogoProducts"]) >= x.MinimumQuantity && ((int)dr["ProductionLineOrderedQuantityForFixedLogoProducts"]) <= x.MaximumQuantity);
                        }
                        else
                        {
                            // Example: ordered quantity 500 with LastQuantity 200 searches for
                            // 300, so with tiers 1–299 and 300–999 both tiers are 300–999.
                            // LastQuantity 250 instead searches for 250 and puts the old tier in
                            // 1–299.
                            prodLinePriceOld = plps.FirstOrDefault(x => ((int)dr["ProductionLineOrderedQuantityForFixedLogoProducts"]) - ((int)dr["LastQuantity"]) >= x.MinimumQuantity && ((int)dr["ProductionLineOrderedQuantityForFixedLogoProducts"]) - ((int)dr["LastQuantity"]) <= x.MaximumQuantity);
                        }
                        
                        // If either tier is missing, no logo price is added and the row keeps only
                        // its stored OldPrice and NewPrice.
                        if (prodLinePriceOld != null && prodLinePriceNew != null)
                        {
                            #region SupplierProfits
                            //SupplierProfit
                            var supplierProfits = ds.Tables["SupplierProfit"].Select(string.Format("CustomerID = {0}", (int)dr["CustomerID"]));
                            // Supplier profit candidates for this customer. Only the first one
                            // whose ValidFrom and ValidTo enclose the order creation date, both
                            // ends inclusive, is used, taken in the order the rows come back.
                            List<SupplierProfit> spfs = new SupplierProfits().ProcessOrdersDataRows(supplierProfits);

                            /*Check if Id is not null and there are profits*/
                            if (spfs != null && spfs.Any())
                            {
                                /*Check date validity*/
                                spfs = spfs.Where(x => x.ValidFrom <= (DateTime)dr["OrderCreationDate"] && x.ValidTo >= (DateTime)dr["OrderCreationDate"]).ToList();
                            }

                            //Fetch only the first supplier profit
                            SupplierProfit supplierProfit = null;
                            // The date filter can leave the list empty. supplierProfit then stays
                            // null, and supplier profit falls back to 0 unless the tier stores a
                            // percentage for the customer.
                            if (spfs != null && spfs.Any())
                            {
                                // When several profits are valid on the same date, the others are
                                // ignored.
                                supplierProfit = spfs.First();

                                //SupplierProfitRate
                                var supplierProfitRates = ds.Tables["SupplierProfitRates"].Select().Where(x => x.Field<int>("SupplierProfitID") == supplierProfit.SupplierProfitID);

                                /*Check if ID is not null and there are profit rates*/
                                if (supplierProfitRates != null && supplierProfitRates.Any())
                                {
                                    // Rates are attached only when matching rows exist. One rate
                                    // is later picked by the tier's ProductPricePosition.
                                    supplierProfit.SupplierProfitRates = new SupplierProfits().ProcessSupplierProfitRatesDataRows(supplierProfitRates);
                                }
                            }
                            #endregion

                            #region EvraFenCommssions
                            //EvraFenCommission
                            var evraFenCommissions = ds.Tables["EvraFenCommission"].Select(string.Format("CustomerID = {0}", (int)dr["CustomerID"]));
                            // Same pattern as supplier profit: rows for the customer, the
                            // inclusive date filter, the first survivor, then its rates from
                            // EvraFenCommissionRates.
                            List<EvraFenCommission> lncs = new EvraFenCommissions().ProcessOrdersDataRows(evraFenCommissions);

                            /*Check if Id is not null and there are profits*/
                            if (lncs != null && lncs.Any())
                            {
                                /*Check date validity*/
                                lncs = lncs.Where(x => x.ValidFrom <= (DateTime)dr["OrderCreationDate"] && x.ValidTo >= (DateTime)dr["OrderCreationDate"]).ToList();
                            }

                            //Fetch only the first EvraFen profit
                            EvraFenCommission evraFenCommission = null;
                            if (lncs != null && lncs.Any())
                            {
                                // Only this first valid commission supplies rates; later valid
                                // ones are ignored.
                                evraFenCommission = lncs.First();

                                //EvraFenCommissionRate
                                var evraFenCommissionRates = ds.Tables["EvraFenCommissionRates"].Select().Where(x => x.Field<int>("EvraFenCommissionID") == evraFenCommission.EvraFenCommissionID);

                                /*Check if ID is not null and there are profit rates*/
                                if (evraFenCommissionRates != null && evraFenCommissionRates.Any())
                                {
                                    // Rates are matched on EvraFenCommissionID across the whole
                                    // EvraFenCommissionRates table, not just rows for this
                                    // customer.
                                    evraFenCommission.EvraFenCommissionRates = new EvraFenCommissions().ProcessEvraFenCommissionRatesDataRows(evraFenCommissionRates);
                                }
                            }
                            #endregion

                            #region CustomerFee-Parent

                            //CustomerFee
                            CustomerFee parentCustomerFee = null;
                            // A parent fee exists only for customers with a ParentCustomerID. Its
                            // rows belong to the parent customer and name this customer as
                            // ChildCustomerID.
                            if ((dr["ParentCustomerID"] != DBNull.Value))
                            {
                                // The filter needs both IDs, so a parent's fee set for a different
                                // child is not picked up.
                                var parentCustomerFees = ds.Tables["CustomerFee"].Select(string.Format("CustomerID = {0} AND ChildCustomerID = {1}", (int)dr["ParentCustomerID"], (int)dr["CustomerID"]));

                                // The inclusive date filter and first-valid choice below match the
                                // supplier profit lookup.
                                List<CustomerFee> pcfs = new CustomerFees().ProcessOrdersDataRows(parentCustomerFees);

                                /*Check if Id is not null and there are profits*/
                                if (pcfs != null && pcfs.Any())
                                {
                                    /*Check date validity*/
                                    pcfs = pcfs.Where(x => x.ValidFrom <= (DateTime)dr["OrderCreationDate"] && x.ValidTo >= (DateTime)dr["OrderCreationDate"]).ToList();
                                }

                                // With no valid parent fee, the parent percentages fall back to 0
                                // unless the tier stores one under ParentCustomerID.
                                if (pcfs != null && pcfs.Any())
                                {
                                    parentCustomerFee = pcfs.First();

                                    //CustomerFeeRate
                                    var parentCustomerFeeRates = ds.Tables["CustomerFeeRates"].Select().Where(x => x.Field<int>("CustomerFeeID") == parentCustomerFee.CustomerFeeID);

                                    /*Check if ID is not null and there are fee rates*/
                                    if (parentCustomerFeeRates != null && parentCustomerFeeRates.Any())
                                    {
                                        // Fee rates are shared by parent and child fees in one
                                        // CustomerFeeRates table and told apart only by
                                        // CustomerFeeID.
                                        parentCustomerFee.CustomerFeeRates = new CustomerFees().ProcessCustomerFeeRatesDataRows(parentCustomerFeeRates);
                                    }
                                }
                            }
                            #endregion

                            #region CustomerFee-Child

                            // The customer's own fee rows are those with no ChildCustomerID. This
                            // keeps them apart from rows where this customer is the parent setting
                            // a fee for one of its children.
                            var childCustomerFees = ds.Tables["CustomerFee"].Select(string.Format("CustomerID = {0} AND ChildCustomerID IS NULL", (int)dr["CustomerID"]));
                            List<CustomerFee> cfs = new CustomerFees().ProcessOrdersDataRows(childCustomerFees);

                            /*Check if Id is not null and there are profits*/
                            if (cfs != null && cfs.Any())
                            {
                                /*Check date validity*/
                                cfs = cfs.Where(x => x.ValidFrom <= (DateTime)dr["OrderCreationDate"] && x.ValidTo >= (DateTime)dr["OrderCreationDate"]).ToList();
                            }

                            // Stays null when the customer has no fee valid on the order creation
                            // date.
                            CustomerFee childCustomerFee = null;
                            if (cfs != null && cfs.Any())
                            {
                                // First valid fee only, in the order returned from the data rows.
                                childCustomerFee = cfs.First();

                                //CustomerFeeRate
                                var childCustomerFeeRates = ds.Tables["CustomerFeeRates"].Select().Where(x => x.Field<int>("CustomerFeeID") == childCustomerFee.CustomerFeeID);

                                /*Check if ID is not null and there are profit rates*/
                                if (childCustomerFeeRates != null && childCustomerFeeRates.Any())
                                {
                                    // Attached only when rows exist for this CustomerFeeID; the
                                    // rate is later chosen by ProductPricePosition.
                                    childCustomerFee.CustomerFeeRates = new CustomerFees().ProcessCustomerFeeRatesDataRows(childCustomerFeeRates);
                                }
                            }
                            #endregion

                            #region Calculation
                            //Old values
                            double? supplierProfitOld = 0;
                            // Each of the eight percentages below follows one rule. A percentage
                            // stored on the tier for the customer wins; otherwise the rate whose
                            // ProductPricePosition matches the tier is used; otherwise the value
                            // stays 0. SingleOrDefault allows at most one stored entry per
                            // customer on a tier and throws InvalidOperationException if there are
                            // two.
                            ProductionLinePriceSupplierProfit plpSupplierProfitOld = prodLinePriceOld.ProductionLinePriceSupplierProfits.SingleOrDefault(x => x.CustomerID == (int)dr["CustomerID"]);
                            if (plpSupplierProfitOld != null)
                            {/*If supplier profit has been saved take it from db*/
                                // A stored percentage is used even when a rate table exists, so
                                // values saved with the order are not recalculated.
                                supplierProfitOld = plpSupplierProfitOld.SupplierProfitPercentage;
                            }
                            else
                            {
                                // Without a valid supplier profit the old percentage stays 0.
                                if (supplierProfit != null)
                                {
                                    /*else calculate using pricecalculationrates*/
                                    SupplierProfitRate spRate = supplierProfit.SupplierProfitRates.Where(x => x.ProductPricePosition == prodLinePriceOld.ProductPricePosition).FirstOrDefault();

                                    if (spRate != null)
                                    {
                                        // The rate's Percentage is cast to double? so it fits the
                                        // same variable as stored percentages.
                                        supplierProfitOld = (double?)spRate.Percentage;
                                    }
                                }
                            }
                            //New values
                            double? supplierProfitNew = 0;
                            // Same rule applied to the new tier. When both tiers are the same
                            // object, the old and new percentages come out equal.
                            ProductionLinePriceSupplierProfit plpSupplierProfitNew = prodLinePriceNew.ProductionLinePriceSupplierProfits.SingleOrDefault(x => x.CustomerID == (int)dr["CustomerID"]);
                            if (plpSupplierProfitNew != null)
                            {/*If supplier profit has been saved take it from db*/
                                supplierProfitNew = plpSupplierProfitNew.SupplierProfitPercentage;
                            }
                            else
                            {
                                if (supplierProfit != null)
                                {
                                    /*else calculate using pricecalculationrates*/
                                    SupplierProfitRate spRate = supplierProfit.SupplierProfitRates.Where(x => x.ProductPricePosition == prodLinePriceNew.ProductPricePosition).FirstOrDefault();

                                    if (spRate != null)
                                    {
                                        supplierProfitNew = (double?)spRate.Percentage;
                                    }
                                }
                            }
                            //Old values
                            double? evraFenOld = 0;
                            // EvraFen commission for the old tier, keyed by the order's CustomerID
                            // in the same way as supplier profit.
                            ProductionLinePriceEvraFenCommission plpEvraFenOld = prodLinePriceOld.ProductionLinePriceEvraFenCommissions.SingleOrDefault(x => x.CustomerID == (int)dr["CustomerID"]);
                            if (plpEvraFenOld != null)
                            {/*If evraFen commission has been saved take it from db*/
                                evraFenOld = plpEvraFenOld.EvraFenCommissionPercentage;
                            }
                            else
                            {
                                if (evraFenCommission != null)
                                {
                                    /*else calculate using pricecalculationrates*/
                                    EvraFenCommissionRate lnRate = (evraFenCommission.EvraFenCommissionRates.Where(x => x.ProductPricePosition == prodLinePriceOld.ProductPricePosition).FirstOrDefault());

                                    if (lnRate != null)
                                    {
                                        evraFenOld = (double?)lnRate.Percentage;
                                    }
                                }
                            }
                            //New values
                            double? evraFenNew = 0;
                            // New-tier commission, with the same stored-then-rate-then-0 order.
                            ProductionLinePriceEvraFenCommission plpEvraFenNew = prodLinePriceNew.ProductionLinePriceEvraFenCommissions.SingleOrDefault(x => x.CustomerID == (int)dr["CustomerID"]);
                            if (plpEvraFenNew != null)
                            {/*If evraFen commission has been saved take it from db*/
                                evraFenNew = plpEvraFenNew.EvraFenCommissionPercentage;
                            }
                            else
                            {
                                if (evraFenCommission != null)
                                {
                                    /*else calculate using pricecalculationrates*/
                                    EvraFenCommissionRate lnRate = (evraFenCommission.EvraFenCommissionRates.Where(x => x.ProductPricePosition == prodLinePriceNew.ProductPricePosition).FirstOrDefault());

                                    if (lnRate != null)
                                    {
                                        evraFenNew = (double?)lnRate.Percentage;
                                    }
                                }
                            }
                            //Old values
                            double? cfParentOld = 0;
                            // Parent fee percentages stay 0 when there is no parent. The stored
                            // entry is looked up under ParentCustomerID, not CustomerID.
                            if ((dr["ParentCustomerID"] != DBNull.Value))
                            {
                                // The tier may hold fee entries for several customers, so the key
                                // decides whether this is the parent or the child fee.
                                ProductionLinePriceCustomerFee plpCfParentOld = prodLinePriceOld.ProductionLinePriceCustomerFees.SingleOrDefault(x => x.CustomerID == (int)dr["ParentCustomerID"]);
                                if (plpCfParentOld != null)
                                {
                                    cfParentOld = plpCfParentOld.CustomerFeePercentage;
                                }
                                else
                                {
                                    if (parentCustomerFee != null)
                                    {
                                        CustomerFeeRate cfRate = (parentCustomerFee.CustomerFeeRates.Where(x => x.ProductPricePosition == prodLinePriceOld.ProductPricePosition).FirstOrDefault());

                                        if (cfRate != null)
                                        {
                                            cfParentOld = (double?)cfRate.Percentage;
                                        }
                                    }
                                }
                            }
                            //New values
                            double? cfParentNew = 0;
                            if ((dr["ParentCustomerID"] != DBNull.Value))
                            {
                                // New-tier parent fee, again keyed by ParentCustomerID.
                                ProductionLinePriceCustomerFee plpCfParentNew = prodLinePriceNew.ProductionLinePriceCustomerFees.SingleOrDefault(x => x.CustomerID == (int)dr["ParentCustomerID"]);
                                if (plpCfParentNew != null)
                                {
                                    cfParentNew = plpCfParentNew.CustomerFeePercentage;
                                }
                                else
                                {
                                    if (parentCustomerFee != null)
                                    {
                                        CustomerFeeRate cfRate = (parentCustomerFee.CustomerFeeRates.Where(x => x.ProductPricePosition == prodLinePriceNew.ProductPricePosition).FirstOrDefault());

                                        if (cfRate != null)
                                        {
                                            cfParentNew = (double?)cfRate.Percentage;
                                        }
                                    }
                                }
                            }
                            //Old values
                            double? cfChildOld = 0;
                            // The child fee uses the order's own CustomerID on the tier and the
                            // childCustomerFee rates.
                            ProductionLinePriceCustomerFee plpCfChildOld = prodLinePriceOld.ProductionLinePriceCustomerFees.SingleOrDefault(x => x.CustomerID == (int)dr["CustomerID"]);
                            if (plpCfChildOld != null)
                            {
                                cfChildOld = plpCfChildOld.CustomerFeePercentage;
                            }
                            else
                            {
                                if (childCustomerFee != null)
                                {
                                    CustomerFeeRate cfRate = (childCustomerFee.CustomerFeeRates.Where(x => x.ProductPricePosition == prodLinePriceOld.ProductPricePosition).FirstOrDefault());

                                    if (cfRate != null)
                                    {
                                        cfChildOld = (double?)cfRate.Percentage;
                                    }
                                }
                            }
                            //New values
                            double? cfChildNew = 0;
                            // New-tier child fee, with the same lookup order as the old one.
                            ProductionLinePriceCustomerFee plpCfChildNew = prodLinePriceNew.ProductionLinePriceCustomerFees.SingleOrDefault(x => x.CustomerID == (int)dr["CustomerID"]);
                            if (plpCfChildNew != null)
                            {
                                cfChildNew = plpCfChildNew.CustomerFeePercentage;
                            }
                            else
                            {
                                if (childCustomerFee != null)
                                {
                                    CustomerFeeRate cfRate = (childCustomerFee.CustomerFeeRates.Where(x => x.ProductPricePosition == prodLinePriceNew.ProductPricePosition).FirstOrDefault());

                                    if (cfRate != null)
                                    {
                                        cfChildNew = (double?)cfRate.Percentage;
                                    }
                                }
                            }

                            // Adds one rounded, surcharged print price per logo to the old and new
                            // price separately. A logo with no matching print price on one tier
                            // therefore changes only the other price. With no logos, both prices
                            // stay as stored.
                            for (int i = 0; i < oiLogos.Count; i++)
                            {
                                // A print price matches on logo type and colour count, then on the
                                // exact logo position. Print prices without a position match
                                // instead on the logo's maximum area.
                                ProductionLinePrintPrice plpp = prodLinePriceOld.ProductionLinePrintPrices.FirstOrDefault(x => x.LogoTypeID == oiLogos[i].LogoTypeID &&
                                                x.NumberOfColors == oiLogos[i].NumberOfColors &&
                                                (x.LogoPositionID == oiLogos[i].LogoPositionID || (x.LogoPositionID == null && x.LogoMaxAreaID == oiLogos[i].LogoMaxAreaID)));

                                // Same match against the new tier's print prices.
                                ProductionLinePrintPrice plppNew = prodLinePriceNew.ProductionLinePrintPrices.FirstOrDefault(x => x.LogoTypeID == oiLogos[i].LogoTypeID &&
                                                x.NumberOfColors == oiLogos[i].NumberOfColors &&
                                                (x.LogoPositionID == oiLogos[i].LogoPositionID || (x.LogoPositionID == null && x.LogoMaxAreaID == oiLogos[i].LogoMaxAreaID)));

                                // Old print price found for this logo; without one, only the new
                                // price grows.
                                if (plpp != null)
                                {
                                    /*Calculate with old values*/
                                    decimal total = (decimal)plpp.Price;
                                    // The four percentages compound rather than add. A base of 100
                                    // with 10% supplier profit becomes 110, 5% commission makes
                                    // 115.5, a 0% parent fee leaves 115.5, and a 2% child fee
                                    // gives 117.81.
                                    total += total * (decimal)supplierProfitOld.Value / 100;
                                    total += total * (decimal)evraFenOld.Value / 100;
                                    total += total * (decimal)cfParentOld.Value / 100;
                                    total += total * (decimal)cfChildOld.Value / 100;

                                    // Each logo is rounded before it is added, so the increase is
                                    // a sum of rounded amounts rather than one rounded total.
                                    priceOld += Utils.LinkRound(total).Value;
                                }

                                // New print price for this logo; without one, only the old price
                                // grows.
                                if (plppNew != null)
                                {
                                    /*Calculate with new values*/
                                    decimal total = (decimal)plppNew.Price;
                                    // Same compounding order, using the new tier's print price and
                                    // the new percentages.
                                    total += total * (decimal)supplierProfitNew.Value / 100;
                                    total += total * (decimal)evraFenNew.Value / 100;
                                    total += total * (decimal)cfParentNew.Value / 100;
                                    total += total * (decimal)cfChildNew.Value / 100;

                                    // Rounded per logo in the same way as the old price, so equal
                                    // tiers give equal increases.
                                    priceNew += Utils.LinkRound(total).Value;
                                }
                            }
                            #endregion

                        }
                        #endregion
                    }
                }


                #region Set data
                //Setting data losse the datatable
                Notifications.EmailList n = new Notifications.EmailList()
                {
                    UserID = (dr["UserID"] == DBNull.Value) ? (int?)null : (int)dr["UserID"],
                    EmailID = dr["UserEmail"].ToString(),
                    Quantity = (int)dr["Quantity"],
                    OrderItemID = (int)dr["OrderItemID"],
                    OrderID = dr["OrderID"].ToString(),
                    CustomerName = dr["CustomerName"].ToString(),
                    CustomerID = (int)dr["CustomerID"],
                    UserName = dr["UserName"].ToString(),
                    OldPrice = priceOld,
                    NewPrice = priceNew,
                    Currency = (dr["Currency"] != DBNull.Value) ? dr["Currency"].ToString() : "",
                    LanguageCode = dr["LanguageCode"].ToString(),
                    ProductID = (int)dr["ProductID"],
                    ProductName = (dr["ProductName"] != DBNull.Value) ? dr["ProductName"].ToString() : null,
                    OrderNumber = dr["OrderIdManual"].ToString(),
                    UserLanguage = dr["UserLanguage"].ToString()
                };

                // User entries are keyed by email address. Only the first row for an address is
                // kept, so later order items for the same user add no further entries or prices.
                if (userEmails.Count > 0)
                {
                    // The check uses string Contains, so an address that is a substring of one
                    // already listed also counts as present.
                    if (!userEmails.Exists(x => x.EmailID.Contains(n.EmailID)))
                    {/*Check if email already exists in the list*/
                        // Added only when no listed address contains this one.
                        userEmails.Add(n);
                    }
                }
                else
                {
                    // The first row's entry is always added.
                    userEmails.Add(n);
                }

                // Customer entries are built only when the row has a customer email. They use
                // TotalOrderedQuantity instead of the row's Quantity and carry no UserID.
                if (dr["CustomerEmail"] != DBNull.Value)
                {
                    // Prices are the same priceOld and priceNew computed for the user entry of
                    // this row.
                    Notifications.EmailList c = new Notifications.EmailList()
                    {
                        EmailID = dr["CustomerEmail"].ToString(),
                        Quantity = (int)dr["TotalOrderedQuantity"],
                        OrderItemID = (int)dr["OrderItemID"],
                        OrderID = dr["OrderID"].ToString(),
                        CustomerName = dr["CustomerName"].ToString(),
                        CustomerID = (int)dr["CustomerID"],
                        UserName = dr["UserName"].ToString(),
                        OldPrice = priceOld,
                        NewPrice = priceNew,
                        Currency = (dr["Currency"] != DBNull.Value) ? dr["Currency"].ToString() : "",
                        LanguageCode = "dk", /*Always send to customer in danish*/
                        ProductID = (int)dr["ProductID"],
                        ProductName = (dr["ProductName"] != DBNull.Value) ? dr["ProductName"].ToString() : null,
                        OrderNumber = dr["OrderIdManual"].ToString(),
                        UserLanguage = dr["UserLanguage"].ToString()
                    };

                    // Deduplicated in the same way as user entries, keeping the first row for each
                    // customer address.
                    if (custEmails.Count > 0)
                    {
                        // The Contains comparison makes a substring of a listed address count as a
                        // duplicate.
                        if (!custEmails.Exists(x => x.EmailID.Contains(c.EmailID)))
                        {/*Check if email already exists in the list*/
                            custEmails.Add(c);
                        }
                    }
                    else
                    {
                        // The first customer entry is always added.
                        custEmails.Add(c);
                    }
                }
                #endregion
            }
            // Assigned after the loop so both lists are complete; with an empty Orders table they
            // are empty lists.
            nf.UserEmails = userEmails;
            nf.CustomerEmails = custEmails;

            // Product details come from a separate table and are not matched to the email entries.
            // They carry ProductID and CustomerID, the same keys found on the email entries.
            foreach (DataRow dr in ds.Tables["Product"].Rows)
            {
                // The image path joins the FilesURL40 app setting, a fixed ProductImages folder,
                // SupplierID, ProductIdManual and the image file name, separated by slashes. A
                // missing app setting concatenates as an empty string.
                Notifications.ProductDetails pd = new Notifications.ProductDetails()
                {
                    ProductID = (int)dr["ProductID"],
                    SupplierName = dr["Name"].ToString(),
                    ProductionDate = (DateTime)dr["ProductionDate"],
                    DeliveryDate = (DateTime)dr["DeliveryDate"],
                    CustomerID = (int)dr["CustomerID"],
                    ProductImageName = ConfigurationManager.AppSettings["FilesURL40"] + "ProductImages/" + dr["SupplierID"].ToString() + "/" + dr["ProductIdManual"].ToString() + "/" + (string)dr["ProductImageName"]
                };
                // One entry per Product row, duplicates included.
                prodDetails.Add(pd);
            }
            nf.ProdDetails = prodDetails;

            // Returns the same object whose three lists were assigned above.
            return nf;
        }
        #endregion
    }
}
