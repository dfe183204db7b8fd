/*
 * Turns a multi-table DataSet of orders into Order objects, one for each row of the Orders table,
 * added in row order. Each order's child rows are picked from the other tables with
 * DataTable.Select filters on OrderID, or on CustomerID for pricing rules, and are handed to the
 * OrderItems, Suborders, SupplierProfits, EvraFenCommissions, CustomerFees and OrderItemStates
 * helpers. In search mode only lightweight item lists are built. Otherwise the method finds the
 * pricing rules valid on the order date, builds full items and suborders, and rolls their amounts
 * and profit figures up into order totals. Caller flags decide which columns are mapped, whether
 * items are split into suborders, whether internal stock products count toward profit, and whether
 * profit data is hidden from a customer administrator.
 */
using CommonDLL;
using Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DataLayer
{
    public partial class Orders : BaseClass
    {
        /// <summary>
        /// Reads the tables named below from ds; a missing Orders, OrderItems, pricing or
        /// production-line table fails on first access. suborders makes items with a SuborderID go
        /// into Suborders instead of the top-level item list. isOrdersSearch switches to the light
        /// path. onlyProfitData maps only the columns the totals need. excludeISPsFromProfit leaves
        /// internal stock product items out of the fee and profit sums. A non-null adminCustomerID
        /// blanks the cost and profit figures before they are returned.
        /// </summary>
        public List<Order> ProcessDataSet(DataSet ds, bool suborders, bool onlyUnauthorisedOrders, bool isOrdersSearch, bool deletedOrders, int? adminCustomerID = null, bool onlyProfitData = false, bool includeCostPrice = false, bool excludeISPsFromProfit = false)
        {
            // Filled with one Order per Orders row and returned as is, so an Orders table with no
            // rows gives an empty list, not null.
            List<Order> ReturnList = new List<Order>();

            // Turns a percentage into a fraction in the VAT step further down, so a VATPercentage
            // of 25 becomes 25 / 100.
            int vatDivider = 100;

            // These four hold the pricing rules chosen for the current order. They are declared
            // outside the loop but set to null again for each order on the full path, so a rule
            // found for one order never carries over to the next.
            SupplierProfit supplierProfit;
            EvraFenCommission evraFenCommission;
            CustomerFee parentCustomerFee;
            CustomerFee customerFee;

            // Each pass builds one Order from dr. It then pulls that order's items, suborders and
            // pricing rows from the sibling tables by the IDs in dr.
            foreach (DataRow dr in ds.Tables["Orders"].Rows)
            {
                Order o;

                // Two mappings share the steps that follow. The full one fills every display
                // field. The profit-only one fills just the IDs, status, currency, VAT and names
                // that the totals and listings read.
                if (!onlyProfitData)
                {
                    // Columns cast directly, such as (int?)dr["OrderID"], must never be DBNull,
                    // because unboxing DBNull throws. ToString and Convert.ToString turn a DBNull
                    // into an empty string. Columns checked against DBNull.Value become null,
                    // except VATPercentage and UserDiscountPercentage, which fall back to 0.
                    // isDeleted is forced to true when the caller asked for deleted orders,
                    // whatever the row says. ePayAmmount comes from an int column, so it is
                    // unboxed as int? and then widened to decimal. OrderFileURL joins the
                    // FilesURL40 app setting, "/Orders/" and the file name, and stays null when
                    // there is no file.
                    o = new Order()
                    {
                        OrderID = (int?)dr["OrderID"],
                        OrderCreationDate = (DateTime?)dr["OrderCreationDate"],
                        OrderIdManual = dr["OrderIdManual"].ToString(),
                        OrderStatusID = (int?)dr["OrderStatusID"],
                        OrderStatusCode = dr["OrderStatusCode"].ToString(),
                        OrderStatusDate = (DateTime?)dr["OrderStatusDate"],

                        PaymentAuthorizationStatusID = dr["PaymentAuthorizationStatusID"] != DBNull.Value ? (int?)dr["PaymentAuthorizationStatusID"] : null,
                        PaymentAuthorizationStatusCode = dr["PaymentAuthorizationStatusCode"] != DBNull.Value ? dr["PaymentAuthorizationStatusCode"].ToString() : null,
                        PaymentAuthorizationStatusName = dr["PaymentAuthorizationStatusName"] != DBNull.Value ? dr["PaymentAuthorizationStatusName"].ToString() : null,

                        CustomerID = (int?)dr["CustomerID"],
                        CustomerName = dr["CustomerName"].ToString(),
                        CustomerCompanyName = dr["CustomerCompanyName"].ToString(),
                        CustomerAddress = dr["CustomerAddress"].ToString(),
                        CustomerCity = dr["CustomerCity"].ToString(),
                        CustomerPostalCode = dr["CustomerPostalCode"].ToString(),
                        CustomerCountry = dr["CustomerCountry"].ToString(),
                        CustomerLogoURL = dr["CustomerImageName"] != DBNull.Value ? dr["CustomerImageName"].ToString() : null,
                        CustomerContactNumber = dr["CustomerContactNumber"].ToString(),
                        CustomerContactEmail = dr["CustomerContactEmail"].ToString(),
                        domainName = dr["CustomerDomainName"].ToString(),
                        CustomerCountryName = dr["CustomerCountryName"].ToString(),
                        CustomerVAT = dr["CustomerVAT"].ToString(),
                        CustomerBankName = dr["CustomerBankName"].ToString(),
                        CustomerAccountNumber = dr["CustomerAccountNumber"].ToString(),
                        CustomerIbanNumber = dr["CustomerIbanNumber"].ToString(),
                        CustomerSwiftNumber = dr["CustomerSwiftNumber"].ToString(),
                        OrderConfirmationOnlyForISPs = (bool?)dr["OrderConfirmationOnlyForISPs"],

                        UserID = dr["UserID"] != DBNull.Value ? (int?)dr["UserID"] : null,
                        UserName = dr["UserName"].ToString(),
                        CompanyName = dr["CompanyName"].ToString(),
                        Purchaseorderno = dr["Purchaseorderno"].ToString(),
                        ShopDetailsName = dr["ShopDetailsName"].ToString(),
                        UserDepartment = dr["UserDepartment"].ToString(),
                        InvoiceRecipient = dr["InvoiceRecipient"].ToString(),
                        InvoiceAddress = dr["InvoiceAddress"].ToString(),
                        InvoiceAddress2 = Convert.ToString(dr["InvoiceAddress2"]),
                        InvoiceAddress3 = Convert.ToString(dr["InvoiceAddress3"]),
                        InvoiceCity = dr["InvoiceCity"].ToString(),
                        InvoicePostalCode = dr["InvoicePostalCode"].ToString(),
                        InvoiceCountry = dr["InvoiceCountry"].ToString(),
                        InvoiceCountryName = dr["InvoiceCountryName"].ToString(),
                        UserCompanyName = dr["UserCompanyName"].ToString(),
                        PhoneNumber = dr["PhoneNumber"].ToString(),
                        Email = dr["Email"].ToString(),

                        InvoiceRecipientEmail = dr["InvoiceRecipientEmail"].ToString(),
                        DeliveryRecipient = dr["DeliveryRecipient"].ToString(),
                        DeliveryAddress = dr["DeliveryAddress"].ToString(),
                        DeliveryAddress2 = Convert.ToString(dr["DeliveryAddress2"]),
                        DeliveryAddress3 = Convert.ToString(dr["DeliveryAddress3"]),
                        DeliveryCity = dr["DeliveryCity"].ToString(),
                        DeliveryPostalCode = dr["DeliveryPostalCode"].ToString(),
                        DeliveryCountry = dr["DeliveryCountry"].ToString(),
                        DeliveryCountryName = dr["DeliveryCountryName"].ToString(),
                        DeliveryCompanyName = dr["DeliveryCompanyName"].ToString(),
                        DeliveryPhoneNumber = dr["DeliveryPhoneNumber"].ToString(),
                        DeliveryEmail = Convert.ToString(dr["DeliveryEmail"]),
                        DeliveryInstructions = dr["DeliveryInstructions"] != DBNull.Value ? dr["DeliveryInstructions"].ToString() : null,
                        VAT = dr["VAT"].ToString(),
                        Comment = dr["Comment"].ToString(),
                        PaymentTypeID = dr["PaymentTypeID"] != DBNull.Value ? (int?)dr["PaymentTypeID"] : null,
                        PaymentTypeCode = dr["PaymentTypeCode"] != DBNull.Value ? dr["PaymentTypeCode"].ToString() : null,
                        PaymentTypeName = dr["PaymentTypeName"] != DBNull.Value ? dr["PaymentTypeName"].ToString() : null,
                        isPaymentReceived = dr["isPaymentReceived"] != DBNull.Value ? (bool?)dr["isPaymentReceived"] : null,
                        PaymentTermID = dr["PaymentTermID"] != DBNull.Value ? (int?)dr["PaymentTermID"] : null,
                        PaymentTermName = dr["PaymentTermName"] != DBNull.Value ? dr["PaymentTermName"].ToString() : null,
                        OrderAmount = dr["OrderAmount"] != DBNull.Value ? (decimal?)dr["OrderAmount"] : null,
                        CurrencyID = dr["CurrencyID"] != DBNull.Value ? (int?)dr["CurrencyID"] : null,
                        CurrencyCode = dr["CurrencyCode"] != DBNull.Value ? dr["CurrencyCode"].ToString() : null,
                        VATPercentage = dr["VATPercentage"] != DBNull.Value ? (double?)dr["VATPercentage"] : 0,
                        LanguageCode = dr["LanguageCode"].ToString(),
                        InternalNote = dr["InternalNote"].ToString(),
                        AuthorisationErrorMessage = onlyUnauthorisedOrders ? dr["AuthorisationErrorMessage"].ToString() : null,
                        OrderFileName = dr["OrderFileName"] != DBNull.Value ? dr["OrderFileName"].ToString() : null,
                        OrderFileURL = dr["OrderFileName"] == DBNull.Value ? null : System.Configuration.ConfigurationManager.AppSettings["FilesURL40"] + "/Orders/" + (string)dr["OrderFileName"],
                        ePayTxnID = dr["ePayTxnID"] != DBNull.Value ? dr["ePayTxnID"].ToString() : null,
                        ePayOrderID = dr["ePayOrderID"] != DBNull.Value ? dr["ePayOrderID"].ToString() : null,
                        ePayAmmount = dr["ePayAmmount"] != DBNull.Value ? (decimal?)(int?)dr["ePayAmmount"] : null,
                        ePayCurrency = dr["ePayCurrency"] != DBNull.Value ? (int?)dr["ePayCurrency"] : null,
                        ePayDate = dr["ePayDate"] != DBNull.Value ? dr["ePayDate"].ToString() : null,
                        ePayTime = dr["ePayTime"] != DBNull.Value ? dr["ePayTime"].ToString() : null,
                        ePayTxnFee = dr["ePayTxnFee"] != DBNull.Value ? (int?)dr["ePayTxnFee"] : null,
                        ePayPaymentType = dr["ePayPaymentType"] != DBNull.Value ? (int?)dr["ePayPaymentType"] : null,
                        ePayCardNo = dr["ePayCardNo"] != DBNull.Value ? dr["ePayCardNo"].ToString() : null,
                        ePayFraud = dr["ePayFraud"] != DBNull.Value ? (int?)dr["ePayFraud"] : null,
                        ePayPayerCountry = dr["ePayPayerCountry"] != DBNull.Value ? dr["ePayPayerCountry"].ToString() : null,
                        ePayIssuerCountry = dr["ePayIssuerCountry"] != DBNull.Value ? dr["ePayIssuerCountry"].ToString() : null,
                        ePayHash = dr["ePayHash"] != DBNull.Value ? dr["ePayHash"].ToString() : null,
                        LN31ID = dr["LN31ID"] != DBNull.Value ? (int?)dr["LN31ID"] : null,
                        LastUpdateDate = dr["LastUpdateDate"] != DBNull.Value ? (DateTime?)dr["LastUpdateDate"] : null,
                        LastUpdatedByUserID = dr["LastUpdatedByUserID"] != DBNull.Value ? (int?)dr["LastUpdatedByUserID"] : null,
                        LastUpdatedByUserName = dr["LastUpdatedByUserName"] != DBNull.Value ? dr["LastUpdatedByUserName"].ToString() : null,
                        isDeleted = (bool)dr["isDeleted"] || deletedOrders,
                        isInternalOrder = (bool?)dr["isInternalOrder"],
                        ParentCustomerID = dr["ParentCustomerID"] != DBNull.Value ? (int?)dr["ParentCustomerID"] : null,

                        ParentCustomerAddress = dr["ParentCustomerAddress"] != DBNull.Value ? dr["ParentCustomerAddress"].ToString() : null,
                        ParentCustomerCity = dr["ParentCustomerCity"] != DBNull.Value ? dr["ParentCustomerCity"].ToString() : null,
                        ParentCustomerVAT = dr["ParentCustomerVAT"] != DBNull.Value ? dr["ParentCustomerVAT"].ToString() : null,
                        ParentCustomerContactNumber = dr["ParentCustomerContactNumber"] != DBNull.Value ? dr["ParentCustomerContactNumber"].ToString() : null,
                        ParentCustomerContactEmail = dr["ParentCustomerContactEmail"] != DBNull.Value ? dr["ParentCustomerContactEmail"].ToString() : null,
                        ParentCustomerImageName = dr["ParentCustomerImageName"] != DBNull.Value ? dr["ParentCustomerImageName"].ToString() : null,
                        ParentCustomerBankName = dr["ParentCustomerBankName"] != DBNull.Value ? dr["ParentCustomerBankName"].ToString() : null,
                        ParentCustomerAccountNumber = dr["ParentCustomerAccountNumber"] != DBNull.Value ? dr["ParentCustomerAccountNumber"].ToString() : null,
                        ParentCustomerIbanNumber = dr["ParentCustomerIbanNumber"] != DBNull.Value ? dr["ParentCustomerIbanNumber"].ToString() : null,
                        ParentCustomerSwiftNumber = dr["ParentCustomerSwiftNumber"] != DBNull.Value ? dr["ParentCustomerSwiftNumber"].ToString() : null,

                        UserBudgetID = dr["UserBudgetID"] != DBNull.Value ? (int?)dr["UserBudgetID"] : null,
                        UserBudgetAmount = dr["UserBudgetAmount"] != DBNull.Value ? (decimal?)dr["UserBudgetAmount"] : null,
                        UserActiveBudgetID = dr["UserActiveBudgetID"] != DBNull.Value ? (int?)dr["UserActiveBudgetID"] : null,

                        isSocialMediaSharingEnabled = (bool?)dr["isSocialMediaSharingEnabled"],
                        CustomerTheme = dr["CustomerTheme"].ToString(),

                        CustomerContactPerson = dr["CustomerContactPerson"].ToString(),

                        AdjustedAmount = dr["AdjustedAmount"] != DBNull.Value ? (decimal?)dr["AdjustedAmount"] : null,


                        UserEmail = dr["UserEmail"].ToString(),
                        UserPhoneNumber = dr["UserPhoneNumber"].ToString(),
                        UserDiscountPercentage = dr["UserDiscountPercentage"] != DBNull.Value ? (double?)dr["UserDiscountPercentage"] : 0,
                        EANNumber = dr["EANNumber"] != DBNull.Value ? dr["EANNumber"].ToString() : null,

                        CustomerSalesEmail = dr["CustomerSalesEmail"].ToString(),
                        CustomerSupportEmail = dr["CustomerSupportEmail"].ToString(),
                        CustomerSalesLinkEmail = dr["CustomerSalesLinkEmail"].ToString(),

                        ParentCustomerSalesEmail = dr["ParentCustomerSalesEmail"] != DBNull.Value ? dr["ParentCustomerSalesEmail"].ToString() : null,
                        ParentCustomerSupportEmail = dr["ParentCustomerSupportEmail"] != DBNull.Value ? dr["ParentCustomerSupportEmail"].ToString() : null,
                        ParentCustomerSalesLinkEmail = dr["ParentCustomerSalesLinkEmail"] != DBNull.Value ? dr["ParentCustomerSalesLinkEmail"].ToString() : null,

                        CustomerWebsite = dr["CustomerWebsite"].ToString(),
                        ParentCustomerWebsite = dr["ParentCustomerWebsite"] != DBNull.Value ? dr["ParentCustomerWebsite"].ToString() : null,

                        EmailForInvoices = dr["EmailForInvoices"].ToString(),

                        RemainingCapturableAmount = dr["RemainingCapturableAmount"] != DBNull.Value ? (decimal?)dr["RemainingCapturableAmount"] : null,

                        InvoicePhoneNumber = dr["InvoicePhoneNumber"] == DBNull.Value ? null : dr["InvoicePhoneNumber"].ToString(),
                        TotalItemsCount = dr["TotalItemsCount"] != DBNull.Value ? (int?)dr["TotalItemsCount"] : null,
                        PackingType = dr["PackingType"] == DBNull.Value ? null : dr["PackingType"].ToString(),
                        DeliveryAddressType = dr["DeliveryAddressType"] == DBNull.Value ? null : dr["DeliveryAddressType"].ToString()
                    };

                    // An order counts as business-to-business only when the user's company name,
                    // the delivery company name and the VAT number are all filled in. If any one
                    // of them is empty or whitespace, the order is flagged as a consumer order.
                    if (!string.IsNullOrWhiteSpace(o.UserCompanyName) && !string.IsNullOrWhiteSpace(o.DeliveryCompanyName) && !string.IsNullOrWhiteSpace(o.VAT))
                        o.isConsumerOrder = false;
                    else
                        o.isConsumerOrder = true;

                    // Starts out shown. Only the order-confirmation check further down can switch
                    // it to hidden.
                    o.hideOrderConfirmationLink = false;
                }
                else
                {
                    // The reduced mapping. Fields it leaves out keep their Order defaults, so
                    // later code that reads them sees whatever those defaults are.
                    o = new Order()
                    {
                        OrderID = (int?)dr["OrderID"],
                        OrderCreationDate = (DateTime?)dr["OrderCreationDate"],
                        OrderIdManual = dr["OrderIdManual"].ToString(),
                        OrderStatusID = (int?)dr["OrderStatusID"],
                        OrderStatusCode = dr["OrderStatusCode"].ToString(),

                        CustomerID = (int?)dr["CustomerID"],
                        CustomerName = dr["CustomerName"].ToString(),

                        ParentCustomerID = dr["ParentCustomerID"] != DBNull.Value ? (int?)dr["ParentCustomerID"] : null,
                        PaymentTypeID = dr["PaymentTypeID"] != DBNull.Value ? (int?)dr["PaymentTypeID"] : null,
                        CurrencyID = dr["CurrencyID"] != DBNull.Value ? (int?)dr["CurrencyID"] : null,
                        CurrencyCode = dr["CurrencyCode"] != DBNull.Value ? dr["CurrencyCode"].ToString() : null,
                        VATPercentage = dr["VATPercentage"] != DBNull.Value ? (double?)dr["VATPercentage"] : 0,

                        UserCompanyName = dr["UserCompanyName"].ToString(),
                        InvoiceRecipient = dr["InvoiceRecipient"].ToString()
                    };
                }

                // Counts every OrderItems row for this order, including items that belong to
                // suborders. The count is therefore independent of the suborders flag, unlike the
                // OrderItems list built below.
                o.NumberOfOrderItems = ds.Tables["OrderItems"].Select(string.Format("OrderID = {0}", (int)dr["OrderID"])).Count();

                // The search path builds only simple item and suborder lists. It skips pricing
                // rules, profit and totals, so OrderProfit and the current-amount fields stay
                // unset for search results.
                if (isOrdersSearch)
                {
                    if (o.isConsumerOrder.Value)
                    {
                        // Marks consumer orders in the manual order ID that search lists display,
                        // e.g. "1234" becomes "1234 - B2C order".
                        o.OrderIdManual += " - B2C order";
                    }

                    if (suborders)
                    {
                        // Gives the suborder builder every item row of this order, so it can split
                        // the items among the suborders itself.
                        o.Suborders = new Suborders().ProcessSimpleOrderDataRows(ds.Tables["Suborders"].Select(string.Format("OrderID = {0}", (int)dr["OrderID"])), ds.Tables["OrderItems"].Select(string.Format("OrderID = {0}", (int)dr["OrderID"])));
                    }

                    // With suborders on, only items without a SuborderID stay at the top level.
                    // Items already placed under a suborder are therefore not listed, or counted,
                    // a second time.
                    o.OrderItems = new OrderItems().ProcessSimpleOrderDataRows(ds.Tables["OrderItems"].Select(string.Format("OrderID = {0}" + (suborders ? " AND SuborderID IS NULL" : ""), (int)dr["OrderID"])));
                }
                else
                {
                    // Finds the supplier profit rules for the order's customer. They are turned
                    // into objects and then narrowed to those whose validity window contains the
                    // order creation date.
                    var rowsSupplierProfit = ds.Tables["SupplierProfit"].Select(string.Format("CustomerID = {0}", o.CustomerID));
                    List<SupplierProfit> spt = new SupplierProfits().ProcessOrdersDataRows(rowsSupplierProfit, null);
                    if (spt != null && spt.Any())
                    {
                        // Both ends of the window count. A rule valid from 1 to 31 of a month
                        // applies to an order created on the 1st or on the 31st.
                        spt = spt.Where(x => x.ValidFrom <= o.OrderCreationDate && x.ValidTo >= o.OrderCreationDate).ToList();
                    }

                    // If no rule covers the order date, supplierProfit stays null, and the item
                    // builders get null for this rule.
                    supplierProfit = null;
                    if (spt != null && spt.Any())
                    {
                        // When several windows overlap the order date, the first one left in the
                        // list wins. Its rate rows are then attached to it.
                        supplierProfit = spt.First();

                        // Unlike the other lookups, this scans every rate row with LINQ and
                        // matches on the int SupplierProfitID column. The rate list is set only
                        // when at least one rate row matches.
                        var rowsSupplierProfitRates = ds.Tables["SupplierProfitRates"].Select().Where(x => x.Field<int>("SupplierProfitID") == supplierProfit.SupplierProfitID);
                        if (rowsSupplierProfitRates != null && rowsSupplierProfitRates.Any())
                        {
                            supplierProfit.SupplierProfitRates = new SupplierProfits().ProcessSupplierProfitRatesDataRows(rowsSupplierProfitRates);
                        }
                    }

                    // Same lookup as for supplier profit, for the commission rules. Filter by
                    // customer, keep the first rule valid on the order date, then attach its rates
                    // by EvraFenCommissionID.
                    var rowsEvraFenCommission = ds.Tables["EvraFenCommission"].Select(string.Format("CustomerID = {0}", o.CustomerID));
                    List<EvraFenCommission> lnct = new EvraFenCommissions().ProcessOrdersDataRows(rowsEvraFenCommission, null);
                    if (lnct != null && lnct.Any())
                    {
                        lnct = lnct.Where(x => x.ValidFrom <= o.OrderCreationDate && x.ValidTo >= o.OrderCreationDate).ToList();
                    }

                    evraFenCommission = null;
                    if (lnct != null && lnct.Any())
                    {
                        evraFenCommission = lnct.First();

                        var rowsEvraFenCommissionRates = ds.Tables["EvraFenCommissionRates"].Select().Where(x => x.Field<int>("EvraFenCommissionID") == evraFenCommission.EvraFenCommissionID);
                        if (rowsEvraFenCommissionRates != null && rowsEvraFenCommissionRates.Any())
                        {
                            evraFenCommission.EvraFenCommissionRates = new EvraFenCommissions().ProcessEvraFenCommissionRatesDataRows(rowsEvraFenCommissionRates);
                        }
                    }

                    // The parent customer fee applies only to orders of a customer with a parent.
                    // Its CustomerFee rows are those owned by the parent (CustomerID) with this
                    // customer as ChildCustomerID.
                    parentCustomerFee = null;
                    if (dr["ParentCustomerID"] != DBNull.Value)
                    {
                        var rowsParentCustomerFee = ds.Tables["CustomerFee"].Select(string.Format("CustomerID = {0} AND ChildCustomerID = {1}", (int)dr["ParentCustomerID"], (int)dr["CustomerID"]));
                        List<CustomerFee> fest = new CustomerFees().ProcessOrdersDataRows(rowsParentCustomerFee, null);
                        if (fest != null && fest.Any())
                        {
                            fest = fest.Where(x => x.ValidFrom <= o.OrderCreationDate && x.ValidTo >= o.OrderCreationDate).ToList();
                        }

                        if (fest != null && fest.Any())
                        {
                            parentCustomerFee = fest.First();

                            var rowsParentCustomerFeeRates = ds.Tables["CustomerFeeRates"].Select().Where(x => x.Field<int>("CustomerFeeID") == parentCustomerFee.CustomerFeeID);
                            if (rowsParentCustomerFeeRates != null && rowsParentCustomerFeeRates.Any())
                            {
                                parentCustomerFee.CustomerFeeRates = new CustomerFees().ProcessCustomerFeeRatesDataRows(rowsParentCustomerFeeRates);
                            }
                        }
                    }

                    // The customer's own fee uses the same CustomerFee table, but only rows with
                    // no ChildCustomerID. A parent's child-specific rows therefore never count as
                    // the child's own fee.
                    var rowsCustomerFee = ds.Tables["CustomerFee"].Select(string.Format("CustomerID = {0} AND ChildCustomerID IS NULL", o.CustomerID));
                    List<CustomerFee> fet = new CustomerFees().ProcessOrdersDataRows(rowsCustomerFee, null);
                    if (fet != null && fet.Any())
                    {
                        fet = fet.Where(x => x.ValidFrom <= o.OrderCreationDate && x.ValidTo >= o.OrderCreationDate).ToList();
                    }

                    customerFee = null;
                    if (fet != null && fet.Any())
                    {
                        customerFee = fet.First();

                        var rowsCustomerFeeRates = ds.Tables["CustomerFeeRates"].Select().Where(x => x.Field<int>("CustomerFeeID") == customerFee.CustomerFeeID);
                        if (rowsCustomerFeeRates != null && rowsCustomerFeeRates.Any())
                        {
                            customerFee.CustomerFeeRates = new CustomerFees().ProcessCustomerFeeRatesDataRows(rowsCustomerFeeRates);
                        }
                    }

                    // Each of these row sets stays null when its table is missing from the
                    // DataSet. The item and suborder builders get null rather than an empty set in
                    // that case.
                    IEnumerable<DataRow> drplp = null,
                                         drppp = null,
                                         drpgc = null,
                                         drol = null,
                                         droli = null,
                                         drif = null,
                                         drois = null,
                                         droisso = null,
                                         drups = null;

                    // Only these nine tables are treated as optional. ProductAdditionalCosts,
                    // ProductAdditionalCostsOptions and the ProductionLine tables are read without
                    // a null check below.
                    if (ds.Tables["ProductProperties"] != null) drplp = ds.Tables["ProductProperties"].Select(string.Format("OrderID = {0}", (int)dr["OrderID"]));
                    if (ds.Tables["ProductOptions"] != null) drppp = ds.Tables["ProductOptions"].Select(string.Format("OrderID = {0}", (int)dr["OrderID"]));
                    if (ds.Tables["ProductGovernmentalCosts"] != null) drpgc = ds.Tables["ProductGovernmentalCosts"].Select(string.Format("OrderID = {0}", (int)dr["OrderID"]));
                    if (ds.Tables["OrderLogos"] != null) drol = ds.Tables["OrderLogos"].Select(string.Format("OrderID = {0}", (int)dr["OrderID"]));
                    if (ds.Tables["OrderLogoColors"] != null) droli = ds.Tables["OrderLogoColors"].Select(string.Format("OrderID = {0}", (int)dr["OrderID"]));
                    if (ds.Tables["OrderItemFiles"] != null) drif = ds.Tables["OrderItemFiles"].Select(string.Format("OrderID = {0}", (int)dr["OrderID"]));
                    if (ds.Tables["OrderItemStates"] != null) drois = ds.Tables["OrderItemStates"].Select(string.Format("OrderID = {0}", (int)dr["OrderID"]));
                    if (ds.Tables["OrderItemStateOptions"] != null) droisso = ds.Tables["OrderItemStateOptions"].Select(string.Format("OrderID = {0}", (int)dr["OrderID"]));
                    if (ds.Tables["UPSShipment"] != null) drups = ds.Tables["UPSShipment"].Select(string.Format("OrderID = {0}", (int)dr["OrderID"]));

                    if (suborders)
                    {
                        // Builds full suborders with their items, using the same per-order row
                        // sets and the four pricing rules chosen above. The parent customer ID,
                        // customer ID, VAT percentage, customer supplier ID, payment type, order
                        // status and user discount go along too. PaymentTypeID and OrderStatusID
                        // are read with .Value, so they must be present in the row.
                        o.Suborders = new Suborders().ProcessOrderDataRows(
                            ds.Tables["Suborders"].Select(string.Format("OrderID = {0}", (int)dr["OrderID"])),
                            ds.Tables["OrderItems"].Select(string.Format("OrderID = {0}", (int)dr["OrderID"])),
                            drplp,
                            drppp,
                            ds.Tables["ProductAdditionalCosts"].Select(string.Format("OrderID = {0}", (int)dr["OrderID"])),
                            ds.Tables["ProductAdditionalCostsOptions"].Select(string.Format("OrderID = {0}", (int)dr["OrderID"])),
                            drpgc,
                            drol,
                            droli,
                            drif,
                            ds.Tables["ProductionLines"].Select(string.Format("OrderID = {0}", (int)dr["OrderID"])),
                            ds.Tables["ProductionLinePrices"].Select(string.Format("OrderID = {0}", (int)dr["OrderID"])),
                            ds.Tables["ProductionLinePrintPrices"].Select(string.Format("OrderID = {0}", (int)dr["OrderID"])),
                            ds.Tables["ProductionLinePriceSupplierProfits"].Select(string.Format("OrderID = {0}", (int)dr["OrderID"])),
                            ds.Tables["ProductionLinePriceEvraFenCommissions"].Select(string.Format("OrderID = {0}", (int)dr["OrderID"])),
                            ds.Tables["ProductionLinePriceCustomerFees"].Select(string.Format("OrderID = {0}", (int)dr["OrderID"])),

                            drois,
                            droisso,

                            dr["ParentCustomerID"] != DBNull.Value ? (int?)dr["ParentCustomerID"] : null,
                            (int)dr["CustomerID"],
                            supplierProfit,
                            evraFenCommission,
                            parentCustomerFee,
                            customerFee,
                            o.VATPercentage,
                            dr["CustomerSupplierID"] != DBNull.Value ? (int?)dr["CustomerSupplierID"] : null,

                            false,
                            o.PaymentTypeID.Value,
                            o.OrderStatusID.Value,
                            o.UserDiscountPercentage
                            );

                        // Order-level handling and transport costs are the sums over all
                        // suborders, passed through Utils.LinkRound.
                        o.TotalSuborderHandlingCost = Utils.LinkRound(o.Suborders.Sum(so => so.SuborderTransportationHandlingCost));
                        o.TotalSuborderTransportationCost = Utils.LinkRound(o.Suborders.Sum(so => so.SuborderTransportationCost));
                    }

                    // Builds the full top-level items with the same inputs as the suborders. With
                    // suborders on, items that have a SuborderID are left out here, because the
                    // suborder builder already took them.
                    o.OrderItems = new OrderItems().ProcessOrderDataRows(
                        ds.Tables["OrderItems"].Select(string.Format("OrderID = {0}" + (suborders ? " AND SuborderID IS NULL" : ""), (int)dr["OrderID"])),
                        drplp,
                        drppp,
                        ds.Tables["ProductAdditionalCosts"].Select(string.Format("OrderID = {0}", (int)dr["OrderID"])),
                        ds.Tables["ProductAdditionalCostsOptions"].Select(string.Format("OrderID = {0}", (int)dr["OrderID"])),
                        drpgc,
                        drol,
                        droli,
                        drif,
                        ds.Tables["ProductionLines"].Select(string.Format("OrderID = {0}", (int)dr["OrderID"])),
                        ds.Tables["ProductionLinePrices"].Select(string.Format("OrderID = {0}", (int)dr["OrderID"])),
                        ds.Tables["ProductionLinePrintPrices"].Select(string.Format("OrderID = {0}", (int)dr["OrderID"])),
                        ds.Tables["ProductionLinePriceSupplierProfits"].Select(string.Format("OrderID = {0}", (int)dr["OrderID"])),
                        ds.Tables["ProductionLinePriceEvraFenCommissions"].Select(string.Format("OrderID = {0}", (int)dr["OrderID"])),
                        ds.Tables["ProductionLinePriceCustomerFees"].Select(string.Format("OrderID = {0}", (int)dr["OrderID"])),

                        drois,
                        droisso,

                        dr["ParentCustomerID"] != DBNull.Value ? (int?)dr["ParentCustomerID"] : null,
                        (int)dr["CustomerID"],
                        supplierProfit,
                        evraFenCommission,
                        parentCustomerFee,
                        customerFee,
                        o.VATPercentage,
                        dr["CustomerSupplierID"] != DBNull.Value ? (int?)dr["CustomerSupplierID"] : null,

                        o.PaymentTypeID.Value,
                        o.OrderStatusID.Value,
                        o.UserDiscountPercentage
                        );


                    // The order is express if any top-level item is express. Suborder items are
                    // checked only when none of the top-level items is.
                    o.isExpressOrder = (o.OrderItems.Where(oi => oi.isExpressOrder.Value).Select(oi => oi.OrderItemID).Count() > 0);
                    if (o.isExpressOrder == false && o.Suborders != null)
                    {
                        o.isExpressOrder = (o.Suborders.SelectMany(sub => sub.OrderItems, (sub, oi) => new { sub, oi }).Where(a => a.oi.isExpressOrder.Value).Select(a => a.oi.OrderItemID).Count() > 0);
                    }

                    // The approve button shows only when no top-level item is still waiting for a
                    // user response. An order with no top-level items also gets the button,
                    // because a count of 0 meets the condition. Suborder items are not checked.
                    o.ShowApproveOrderButton = (o.OrderItems.Where(oi => oi.UserResponse == null).Select(oi => oi.OrderItemID).Count() <= 0);

                    // For customers whose order confirmation covers only internal stock products,
                    // the link is hidden when none of the top-level items is one. This check runs
                    // only when suborders are off.
                    if (o.OrderConfirmationOnlyForISPs != null && o.OrderConfirmationOnlyForISPs == true && suborders == false)
                    {
                        var itemsFromStock = o.OrderItems.Where(oi => oi.isInternalStockProduct);
                        if (itemsFromStock.Count() == 0)
                        {
                            o.hideOrderConfirmationLink = true;
                        }
                    }

                    // UPS shipment data is attached only when the UPSShipment table exists.
                    // Otherwise o.UPSShipment is left unset.
                    if (drups != null)
                    {
                        o.UPSShipment = new OrderItemStates().ProcessUPSShipmentDataRows(drups);
                    }

                    // Order-level profit figures are built from the OrderItemProfit of each
                    // top-level and suborder item. Every item is assumed to carry one.
                    o.OrderProfit = new OrderProfit();

                    o.OrderProfit.OrderID = o.OrderID;

                    o.OrderProfit.CurrencyID = o.CurrencyID;
                    o.OrderProfit.CurrencyCode = o.CurrencyCode;
                    o.OrderProfit.VATPercentage = o.VATPercentage;

                    // Cost price adds up top-level and suborder items alike. Unlike the fee and
                    // profit sums below, it ignores excludeISPsFromProfit, so internal stock
                    // products always count toward cost.
                    o.OrderProfit.CostPriceAmountWithVAT = o.OrderItems.Select(oi => oi.OrderItemProfit.CostPriceAmount).Sum()
                                                            +
                                                             (o.Suborders == null ? 0 : o.Suborders.SelectMany(sub => sub.OrderItems, (sub, oi) => oi.OrderItemProfit.CostPriceAmount).Sum());
                    // The net figure is copied before VAT is added, so the net and WithVAT fields
                    // start equal. Only the WithVAT one is raised by the VAT step further down.
                    // The same pattern repeats for each profit figure below.
                    o.OrderProfit.CostPriceAmount = o.OrderProfit.CostPriceAmountWithVAT;

                    // When excludeISPsFromProfit is set, items that are internal stock products
                    // add nothing to supplier profit. Otherwise the filter lets every item
                    // through.
                    o.OrderProfit.SupplierProfitAmountWithVAT = o.OrderItems.Where(oi => !excludeISPsFromProfit || !oi.isInternalStockProduct).Select(oi => oi.OrderItemProfit.SupplierProfitAmount).Sum()
                                                            +
                                                             (o.Suborders == null ? 0 : o.Suborders.SelectMany(sub => sub.OrderItems, (sub, oi) => new { sub, oi }).Where(a => !excludeISPsFromProfit || !a.oi.isInternalStockProduct).Select(a => a.oi.OrderItemProfit.SupplierProfitAmount).Sum());
                    o.OrderProfit.SupplierProfitAmount = o.OrderProfit.SupplierProfitAmountWithVAT;

                    o.OrderProfit.EvraFenCommissionAmountWithVAT = o.OrderItems.Where(oi => !excludeISPsFromProfit || !oi.isInternalStockProduct).Select(oi => oi.OrderItemProfit.EvraFenCommissionAmount).Sum()
                                                            +
                                                             (o.Suborders == null ? 0 : o.Suborders.SelectMany(sub => sub.OrderItems, (sub, oi) => new { sub, oi }).Where(a => !excludeISPsFromProfit || !a.oi.isInternalStockProduct).Select(a => a.oi.OrderItemProfit.EvraFenCommissionAmount).Sum());
                    o.OrderProfit.EvraFenCommissionAmount = o.OrderProfit.EvraFenCommissionAmountWithVAT;

                    // The parent customer fee is summed only for orders whose customer has a
                    // parent. For other orders both parent fee fields are never set here, and the
                    // rounding step further down skips them as well.
                    if (o.ParentCustomerID != null)
                    {
                        o.OrderProfit.ParentCustomerFeeAmountWithVAT = o.OrderItems.Where(oi => !excludeISPsFromProfit || !oi.isInternalStockProduct).Select(oi => oi.OrderItemProfit.ParentCustomerFeeAmount).Sum()
                                                                +
                                                                 (o.Suborders == null ? 0 : o.Suborders.SelectMany(sub => sub.OrderItems, (sub, oi) => new { sub, oi }).Where(a => !excludeISPsFromProfit || !a.oi.isInternalStockProduct).Select(a => a.oi.OrderItemProfit.ParentCustomerFeeAmount).Sum());

                        o.OrderProfit.ParentCustomerFeeAmount = o.OrderProfit.ParentCustomerFeeAmountWithVAT;
                    }

                    o.OrderProfit.CustomerFeeAmountWithVAT = o.OrderItems.Where(oi => !excludeISPsFromProfit || !oi.isInternalStockProduct).Select(oi => oi.OrderItemProfit.CustomerFeeAmount).Sum()
                                                            +
                                                             (o.Suborders == null ? 0 : o.Suborders.SelectMany(sub => sub.OrderItems, (sub, oi) => new { sub, oi }).Where(a => !excludeISPsFromProfit || !a.oi.isInternalStockProduct).Select(a => a.oi.OrderItemProfit.CustomerFeeAmount).Sum());
                    o.OrderProfit.CustomerFeeAmount = o.OrderProfit.CustomerFeeAmountWithVAT;


                    // Running totals start from the top-level items. Suborder totals and the
                    // manual adjustment are added further down.
                    o.OrderCurrentAmount = o.OrderItems.Select(oi => oi.OrderItemAmount).Sum();
                    o.OrderCurrentAmountWithVAT = o.OrderItems.Select(oi => oi.OrderItemAmountWithVAT).Sum();

                    // With no suborders, a non-zero AdjustedAmount is added only to the with-VAT
                    // total, never to the net total. Both sign branches add it, e.g. 500 + (-20) =
                    // 480. With suborders, the same adjustment is applied after the suborder
                    // totals have been added.
                    if (o.AdjustedAmount != null && o.AdjustedAmount != 0 && o.Suborders == null)
                    {
                        if (o.AdjustedAmount > 0)
                        {
                            o.OrderCurrentAmountWithVAT = o.OrderCurrentAmountWithVAT + o.AdjustedAmount;
                        }
                        if (o.AdjustedAmount < 0)
                        {
                            o.OrderCurrentAmountWithVAT = o.OrderCurrentAmountWithVAT + o.AdjustedAmount;
                        }
                    }

                    // Rejected top-level items are left out here. isRejected is read with .Value,
                    // so every item must have it set.
                    o.OrderCurrentAmountWithoutRejectedItems = o.OrderItems.Where(oi => !oi.isRejected.Value).Select(oi => oi.OrderItemAmount).Sum();
                    o.OrderCurrentAmountWithVATWithoutRejectedItems = o.OrderItems.Where(oi => !oi.isRejected.Value).Select(oi => oi.OrderItemAmountWithVAT).Sum();

                    // The same totals, limited to top-level items that are internal stock
                    // products.
                    o.OrderCurrentAmountISPs = o.OrderItems.Where(oi => oi.isInternalStockProduct == true).Select(oi => oi.OrderItemAmount).Sum();
                    o.OrderCurrentAmountWithVATISPs = o.OrderItems.Where(oi => oi.isInternalStockProduct == true).Select(oi => oi.OrderItemAmountWithVAT).Sum();

                    // Suborder amounts include their transport costs. They are added to all three
                    // pairs of totals.
                    if (o.Suborders != null)
                    {
                        o.OrderCurrentAmount = o.OrderCurrentAmount + o.Suborders.Select(s => s.SuborderAmountWithTransportationCost).Sum();
                        o.OrderCurrentAmountWithVAT = o.OrderCurrentAmountWithVAT + o.Suborders.Select(s => s.SuborderAmountWithTransportationCostAndVAT).Sum();

                        if (o.AdjustedAmount != null && o.AdjustedAmount != 0)
                        {
                            if (o.AdjustedAmount > 0)
                            {
                                o.OrderCurrentAmountWithVAT = o.OrderCurrentAmountWithVAT + o.AdjustedAmount;
                            }
                            if (o.AdjustedAmount < 0)
                            {
                                o.OrderCurrentAmountWithVAT = o.OrderCurrentAmountWithVAT + o.AdjustedAmount;
                            }
                        }

                        // Suborder totals are added whole to the without-rejected totals. Rejected
                        // items inside a suborder are not removed at this level.
                        o.OrderCurrentAmountWithoutRejectedItems = o.OrderCurrentAmountWithoutRejectedItems + o.Suborders.Select(s => s.SuborderAmountWithTransportationCost).Sum();
                        o.OrderCurrentAmountWithVATWithoutRejectedItems = o.OrderCurrentAmountWithVATWithoutRejectedItems + o.Suborders.Select(s => s.SuborderAmountWithTransportationCostAndVAT).Sum();

                        // A suborder counts toward the internal stock product totals when its
                        // first item is an internal stock product. The other items in that
                        // suborder are not checked.
                        o.OrderCurrentAmountISPs = o.OrderCurrentAmountISPs + o.Suborders.Where(s => s.OrderItems[0].isInternalStockProduct).Select(s => s.SuborderAmountWithTransportationCost).Sum();
                        o.OrderCurrentAmountWithVATISPs = o.OrderCurrentAmountWithVATISPs + o.Suborders.Where(s => s.OrderItems[0].isInternalStockProduct).Select(s => s.SuborderAmountWithTransportationCostAndVAT).Sum();
                    }

                    // VAT amounts stay 0 for orders with a VAT percentage of 0. Because a null
                    // VATPercentage column maps to 0, that is also the result for an order with no
                    // VAT.
                    o.OrderCurrentVATAmount = 0;
                    o.OrderCurrentVATAmountWithoutRejectedItems = 0;
                    o.OrderCurrentVATAmountISPs = 0;

                    if (o.VATPercentage != null && o.VATPercentage > 0)
                    {
                        // VAT is taken as the with-VAT total minus the net total. The adjustment
                        // went into the with-VAT side only, so it shows up in this difference too.
                        // For example, 1250 with VAT against 1000 net gives 250.
                        o.OrderCurrentVATAmount = o.OrderCurrentAmountWithVAT - o.OrderCurrentAmount;
                        o.OrderCurrentVATAmountWithoutRejectedItems = o.OrderCurrentAmountWithVATWithoutRejectedItems - o.OrderCurrentAmountWithoutRejectedItems;
                        o.OrderCurrentVATAmountISPs = o.OrderCurrentAmountWithVATISPs - o.OrderCurrentAmountISPs;

                        // Each profit figure gains VAT as value + value * percent / 100. For
                        // example, a cost of 200 at 25% becomes 200 + 200 * 25 / 100 = 250. The
                        // net fields keep 200.
                        o.OrderProfit.CostPriceAmountWithVAT = o.OrderProfit.CostPriceAmountWithVAT + ((o.OrderProfit.CostPriceAmountWithVAT * (decimal)o.VATPercentage.Value) / vatDivider);
                        o.OrderProfit.SupplierProfitAmountWithVAT = o.OrderProfit.SupplierProfitAmountWithVAT + ((o.OrderProfit.SupplierProfitAmountWithVAT * (decimal)o.VATPercentage.Value) / vatDivider);
                        o.OrderProfit.EvraFenCommissionAmountWithVAT = o.OrderProfit.EvraFenCommissionAmountWithVAT + ((o.OrderProfit.EvraFenCommissionAmountWithVAT * (decimal)o.VATPercentage.Value) / vatDivider);

                        if (o.ParentCustomerID != null)
                        {
                            o.OrderProfit.ParentCustomerFeeAmountWithVAT = o.OrderProfit.ParentCustomerFeeAmountWithVAT + ((o.OrderProfit.ParentCustomerFeeAmountWithVAT * (decimal)o.VATPercentage.Value) / vatDivider);
                        }

                        o.OrderProfit.CustomerFeeAmountWithVAT = o.OrderProfit.CustomerFeeAmountWithVAT + ((o.OrderProfit.CustomerFeeAmountWithVAT * (decimal)o.VATPercentage.Value) / vatDivider);
                    }

                    // Every profit figure is rounded to two decimals only after VAT has been
                    // added. Math.Round on a decimal rounds halves to even, so 2.345 becomes 2.34
                    // and 2.355 becomes 2.36. The .Value reads assume the sums set above are
                    // non-null.
                    o.OrderProfit.CostPriceAmount = Math.Round(o.OrderProfit.CostPriceAmount.Value, 2);
                    o.OrderProfit.CostPriceAmountWithVAT = Math.Round(o.OrderProfit.CostPriceAmountWithVAT.Value, 2);

                    o.OrderProfit.SupplierProfitAmount = Math.Round(o.OrderProfit.SupplierProfitAmount.Value, 2);
                    o.OrderProfit.SupplierProfitAmountWithVAT = Math.Round(o.OrderProfit.SupplierProfitAmountWithVAT.Value, 2);

                    o.OrderProfit.EvraFenCommissionAmount = Math.Round(o.OrderProfit.EvraFenCommissionAmount.Value, 2);
                    o.OrderProfit.EvraFenCommissionAmountWithVAT = Math.Round(o.OrderProfit.EvraFenCommissionAmountWithVAT.Value, 2);

                    if (o.ParentCustomerID != null)
                    {
                        o.OrderProfit.ParentCustomerFeeAmount = Math.Round(o.OrderProfit.ParentCustomerFeeAmount.Value, 2);
                        o.OrderProfit.ParentCustomerFeeAmountWithVAT = Math.Round(o.OrderProfit.ParentCustomerFeeAmountWithVAT.Value, 2);
                    }

                    o.OrderProfit.CustomerFeeAmount = Math.Round(o.OrderProfit.CustomerFeeAmount.Value, 2);
                    o.OrderProfit.CustomerFeeAmountWithVAT = Math.Round(o.OrderProfit.CustomerFeeAmountWithVAT.Value, 2);

                    // For a customer administrator, cost, supplier profit and commission figures
                    // are cleared on the order and on every item, top-level and inside suborders.
                    if (adminCustomerID != null)
                    {
                        o.OrderProfit.CostPriceAmount = o.OrderProfit.CostPriceAmountWithVAT = null;
                        o.OrderProfit.SupplierProfitAmount = o.OrderProfit.SupplierProfitAmountWithVAT = null;
                        o.OrderProfit.EvraFenCommissionAmount = o.OrderProfit.EvraFenCommissionAmountWithVAT = null;

                        // Select runs lazily, so ToList is what forces the lambda to run on each
                        // item. Without it no item would be changed. The list itself is thrown
                        // away.
                        o.OrderItems.Select(x => { x.OrderItemProfit.CostPriceAmount = null; x.OrderItemProfit.ProductPriceSupplierProfitPercentage = null; x.OrderItemProfit.PrintPriceSupplierProfitPercentage = null; x.OrderItemProfit.SupplierProfitAmount = null; x.OrderItemProfit.ProductPriceEvraFenCommissionPercentage = null; x.OrderItemProfit.PrintPriceEvraFenCommissionPercentage = null; x.OrderItemProfit.EvraFenCommissionAmount = null; return x; }).ToList();
                        if (o.Suborders != null)
                        {
                            foreach (Suborder sub in o.Suborders)
                            {
                                sub.OrderItems.Select(x => { x.OrderItemProfit.CostPriceAmount = null; x.OrderItemProfit.ProductPriceSupplierProfitPercentage = null; x.OrderItemProfit.PrintPriceSupplierProfitPercentage = null; x.OrderItemProfit.SupplierProfitAmount = null; x.OrderItemProfit.ProductPriceEvraFenCommissionPercentage = null; x.OrderItemProfit.PrintPriceEvraFenCommissionPercentage = null; x.OrderItemProfit.EvraFenCommissionAmount = null; return x; }).ToList();
                            }
                        }

                        // The parent customer fee stays visible only when the administrator is
                        // that parent customer. Any other administrator has it cleared on the
                        // order and on all its items.
                        if (o.ParentCustomerID != null && adminCustomerID != o.ParentCustomerID)
                        {
                            o.OrderProfit.ParentCustomerFeeAmount = o.OrderProfit.ParentCustomerFeeAmountWithVAT = null;

                            o.OrderItems.Select(x => { x.OrderItemProfit.ProductPriceParentCustomerFeePercentage = null; x.OrderItemProfit.PrintPriceParentCustomerFeePercentage = null; x.OrderItemProfit.ParentCustomerFeeAmount = null; return x; }).ToList();
                            if (o.Suborders != null)
                            {
                                foreach (Suborder sub in o.Suborders)
                                {
                                    sub.OrderItems.Select(x => { x.OrderItemProfit.ProductPriceParentCustomerFeePercentage = null; x.OrderItemProfit.PrintPriceParentCustomerFeePercentage = null; x.OrderItemProfit.ParentCustomerFeeAmount = null; return x; }).ToList();
                                }
                            }
                        }
                    }
                }

                // Orders from both paths go into the same list. Search results carry no
                // OrderProfit or current-amount totals.
                ReturnList.Add(o);
            }

            // Orders come back in the order of the rows in the Orders table, with no sorting or
            // filtering.
            return ReturnList;
        }
    }
}
