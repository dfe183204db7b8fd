/*
 * Turns the database rows of an order's items into fully priced OrderItem objects, one per item
 * row and in row order. For each row it copies the item's columns, attaches child collections
 * built from the other row sets filtered by OrderItemID, and picks a price tier from the item's
 * production-line prices. It then runs a markup chain over the product price, each logo's print,
 * screen, setup, handling and tool charges, and the additional costs: supplier profit, commission,
 * parent customer fee, customer fee, then discounts. Cost and markup amounts are collected in an
 * OrderItemProfit, and a running total yields transport-free and VAT-inclusive amounts. Earlier
 * items shape later ones through the first-seen product list, shared logo groups and the duplicate
 * one-off charge check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using System.Configuration;
using Models;
using Newtonsoft.Json;

namespace DataLayer
{
    public partial class OrderItems : BaseClass
    {
        /// <summary>
        /// Each rows argument may hold rows for many order items, so every row set must carry an
        /// OrderItemID column for the per-item filters. The pricing row sets (prices, print prices,
        /// supplier profits, commissions, customer fees) are filtered without a null test, unlike
        /// the optional child sets. The global supplier profit, commission and customer fee objects
        /// give fallback percentages by ProductPricePosition when a tier has no customer-specific
        /// entry. A null global object means that markup is 0 unless the tier has an entry for the
        /// customer.
        /// </summary>
        public List<OrderItem> ProcessOrderDataRows(IEnumerable<DataRow> rowsOrderItems, IEnumerable<DataRow> rowsProductProperties, IEnumerable<DataRow> rowsProductOptions,
        IEnumerable<DataRow> rowsProductAdditionalCosts, IEnumerable<DataRow> rowsProductAdditionalCostsOptions, IEnumerable<DataRow> rowsProductGovernmentalCosts,
        IEnumerable<DataRow> rowsOrderLogos, IEnumerable<DataRow> rowsOrderLogoColors, IEnumerable<DataRow> rowsOrderItemFiles,
        IEnumerable<DataRow> rowsProductionLines, IEnumerable<DataRow> rowsProductionLinePrices, IEnumerable<DataRow> rowsProductionLinePrintPrices,
        IEnumerable<DataRow> rowsProductionLinePriceSupplierProfits, IEnumerable<DataRow> rowsProductionLinePriceEvraFenCommissions,
        IEnumerable<DataRow> rowsProductionLinePriceCustomerFees, IEnumerable<DataRow> rowsOrderItemStates,
        IEnumerable<DataRow> rowsOrderItemStateOptions, int? ParentCustomerID, int CustomerID, SupplierProfit GlobalSupplierProfit,
        EvraFenCommission GlobalEvraFenCommission, CustomerFee ParentGlobalCustomerFee, CustomerFee GlobalCustomerFee,
        double? VATPercentage, int? CustomerSupplierID, int PaymentTypeID, int OrderStatusID, double? UserDiscountPercentage)
        {
            // Divisor that turns VATPercentage into a fraction. With 21, an amount of 100 gains
            // 100 * 21 / 25 below, that is 21.
            int VATConstant = 100;
            // Filled strictly in row order. The duplicate one-off charge check on logos searches
            // this list, so it only ever compares against items already priced in this call.
            List<OrderItem> ResultOrderItems = new List<OrderItem>();
            // ProductIDs that have already been given showConfirmation = true, so each later item
            // with the same product gets false.
            List<int> ProductIds = new List<int>();
            // (ProductBatchID, ProductColorID) pairs already claimed. A product not seen before
            // still gets no confirmation when an earlier item already claimed the same batch and
            // color.
            List<KeyValuePair<int?,int?>> batchProductIds = new List<KeyValuePair<int?,int?>>();
            // A null user discount becomes 0 here, because every discount step below casts it to
            // decimal. The parameter itself is reassigned and stays 0 for the rest of the call.
            if (UserDiscountPercentage == null)
                UserDiscountPercentage = 0.0;
            // Each pass maps and prices one item. Only ResultOrderItems, ProductIds and
            // batchProductIds carry state from one pass to the next; the totals are declared
            // inside the loop.
            foreach (DataRow drOrderItem in rowsOrderItems)
            {
                OrderItem resultOrderItem = new OrderItem();
                // Columns read with a plain cast, such as OrderItemID, SupplierID, ProductID and
                // Quantity, must be non-null in the row, because unboxing DBNull throws. Columns
                // that may be empty are compared with DBNull.Value first.
                resultOrderItem.OrderItemID = (int)drOrderItem["OrderItemID"];
                resultOrderItem.OrderItemCreationDate = drOrderItem["OrderItemCreationDate"] == DBNull.Value ? (DateTime?)null : (DateTime)drOrderItem["OrderItemCreationDate"];
                resultOrderItem.OrderItemIdManual = drOrderItem["OrderItemIdManual"].ToString();
                resultOrderItem.OrderIdManual = drOrderItem["OrderIdManual"].ToString();
                resultOrderItem.SuborderID = drOrderItem["SuborderID"] == DBNull.Value ? (int?)null : (int)drOrderItem["SuborderID"];
                resultOrderItem.SuborderNumber = drOrderItem["SuborderNumber"] != DBNull.Value ? (string)drOrderItem["SuborderNumber"].ToString() : null;
                resultOrderItem.SuborderTransportationCost = drOrderItem["SuborderTransportationCost"] == DBNull.Value ? (decimal?)null : (decimal?)drOrderItem["SuborderTransportationCost"];
                // Missing transport and transport-handling costs become 0 rather than null, so in
                // the transport selection below they simply fail the "> 0" tests.
                resultOrderItem.OrderItemTransportationCost = drOrderItem["TransportationCost"] == DBNull.Value ? (decimal?)0 : (decimal?)drOrderItem["TransportationCost"];
                resultOrderItem.OrderItemTransportationHandlingCost = drOrderItem["TransportationHandlingCost"] == DBNull.Value ? (decimal?)0 : (decimal?)drOrderItem["TransportationHandlingCost"];
                resultOrderItem.SupplierID = (int)drOrderItem["SupplierID"];
                resultOrderItem.ProductID = (int)drOrderItem["ProductID"];
                resultOrderItem.ProductIdManual = drOrderItem["ProductIdManual"].ToString();
                resultOrderItem.ProductImageName = drOrderItem["ImageName"].ToString();
                // Built only when an image name exists. It joins the FilesURL40 app setting with
                // "ProductImages/", the supplier ID, the manual product ID and the file name. For
                // example, supplier 12, product "AB1" and image "x.jpg" give the setting's value
                // followed by "ProductImages/12/AB1/x.jpg".
                resultOrderItem.ProductImageURL = drOrderItem["ImageName"] == DBNull.Value ? null : ConfigurationManager.AppSettings["FilesURL40"] + "ProductImages/" + drOrderItem["SupplierID"].ToString() + "/" + drOrderItem["ProductIdManual"].ToString() + "/" + (string)drOrderItem["ImageName"];
                resultOrderItem.ProductMinimumOrder = drOrderItem["MinimumOrder"] != DBNull.Value ? (int?)drOrderItem["MinimumOrder"] : (int?)null;
                resultOrderItem.ProductMinimumProductionOrder = drOrderItem["MinimumProductionOrder"] != DBNull.Value ? (int?)drOrderItem["MinimumProductionOrder"] : (int?)null;
                resultOrderItem.PiecesPerUnit = (int)drOrderItem["PiecesPerUnit"];
                resultOrderItem.UnitWeight = (double)drOrderItem["UnitWeight"];
                resultOrderItem.UnitsPerCarton = drOrderItem["UnitsPerCarton"] == DBNull.Value ? (int?)null : (int?)drOrderItem["UnitsPerCarton"];
                resultOrderItem.FixedUnits = (bool)drOrderItem["FixedUnits"];
                resultOrderItem.isSampleWithoutLogo = (bool)drOrderItem["AllowOrderSampleWithoutLogo"];
                resultOrderItem.SampleWithoutLogoPrice = drOrderItem["SampleWithoutLogoPrice"] != DBNull.Value ? (decimal?)drOrderItem["SampleWithoutLogoPrice"] : (decimal?)null;
                resultOrderItem.isSampleWithLogo = (bool)drOrderItem["AllowOrderSampleWithLogo"];
                resultOrderItem.SampleWithLogoPrice = drOrderItem["SampleWithLogoPrice"] != DBNull.Value ? (decimal?)drOrderItem["SampleWithLogoPrice"] : (decimal?)null;
                // OrderedQuantity is this item's own quantity. The three ProductionLine*
                // quantities read next are totals for the production line, and they pick the price
                // tiers for the product and for fixed logos.
                resultOrderItem.OrderedQuantity = (int)drOrderItem["Quantity"];
                resultOrderItem.ProductionLineID = (int)drOrderItem["ProductionLineID"];
                resultOrderItem.ProductionLinePriceID = drOrderItem["ProductionLinePriceID"] == DBNull.Value ? (int?)null : (int)drOrderItem["ProductionLinePriceID"];
                resultOrderItem.ProductionDate = (DateTime?)drOrderItem["ProductionDate"];
                resultOrderItem.DeliveryDate = (DateTime?)drOrderItem["DeliveryDate"];
                // These totals come from the query as they are. For orders whose OrderStatusID is
                // not 3, this item's quantity is added to them further down before any tier is
                // chosen.
                resultOrderItem.ProductionLineOrderedQuantity = (int)drOrderItem["ProductionLineOrderedQuantity"];
                resultOrderItem.ProductionLineOrderedQuantityForFixedLogoProducts = (int)drOrderItem["ProductionLineOrderedQuantityForFixedLogoProducts"];
                resultOrderItem.ProductionLineOrderedQuantityForFixedLogoProducts2 = (int)drOrderItem["ProductionLineOrderedQuantityForFixedLogoProducts2"];
                resultOrderItem.Comment = drOrderItem["Comment"] != DBNull.Value ? (string)drOrderItem["Comment"].ToString() : null;
                resultOrderItem.ProductColorID = drOrderItem["ProductColorID"] == DBNull.Value ? (int?)null : (int)drOrderItem["ProductColorID"];
                resultOrderItem.ProductSizeID = drOrderItem["ProductSizeID"] == DBNull.Value ? (int?)null : (int)drOrderItem["ProductSizeID"];
                resultOrderItem.DiscountPercentage = drOrderItem["DiscountPercentage"] != DBNull.Value ? (double?)drOrderItem["DiscountPercentage"] : (double?)null;
                resultOrderItem.ProductDiscountPercentage = drOrderItem["ProductDiscountPercentage"] != DBNull.Value ? (double?)drOrderItem["ProductDiscountPercentage"] : (double?)null;
                resultOrderItem.ProductionLineDiscountPercentage = drOrderItem["ProductionLineDiscountPercentage"] != DBNull.Value ? (double?)drOrderItem["ProductionLineDiscountPercentage"] : (double?)null;
                ((Models.BaseClass)resultOrderItem).isDeleted = (bool)drOrderItem["isDeleted"];
                resultOrderItem.isEmailLogoLater = drOrderItem["isEmailLogolater"] != DBNull.Value ? (bool?)drOrderItem["isEmailLogolater"] : (bool?)null;
                resultOrderItem.isInternalStockProduct = (bool)drOrderItem["isInternalStockProduct"];
                resultOrderItem.ParentProductID = drOrderItem["ParentProductID"] == DBNull.Value ? (int?)null : (int)drOrderItem["ParentProductID"];
                resultOrderItem.FixedLogoTypeID = drOrderItem["FixedLogoTypeID"] == DBNull.Value ? (int?)null : (int)drOrderItem["FixedLogoTypeID"];
                resultOrderItem.FixedNumberOfColors = drOrderItem["FixedNumberOfColors"] == DBNull.Value ? (int?)null : (int)drOrderItem["FixedNumberOfColors"];
                resultOrderItem.InternalNote = drOrderItem["InternalNote"] != DBNull.Value ? (string)drOrderItem["InternalNote"].ToString() : null;
                resultOrderItem.isExpressOrder = (bool?)drOrderItem["isExpressOrder"];
                resultOrderItem.isTransportationFree = (bool?)drOrderItem["isTransportationFree"];
                resultOrderItem.isTransportationHandlingCostFree = (bool?)drOrderItem["isTransportationHandlingCostFree"];
                resultOrderItem.isTransportationCalculated = (bool?)drOrderItem["isTransportationCalculated"];
                resultOrderItem.UserResponse = drOrderItem["UserResponse"] == DBNull.Value ? (bool?)null : (bool?)drOrderItem["UserResponse"];
                resultOrderItem.LogoGUID = drOrderItem["LogoGUID"] != DBNull.Value ? (string)drOrderItem["LogoGUID"].ToString() : null;
                resultOrderItem.isPlacedBelowMPQ = (bool?)drOrderItem["isPlacedBelowMPQ"];
                resultOrderItem.MPQNotificationSent = drOrderItem["MPQNotificationSent"] == DBNull.Value ? (bool?)null : (bool?)drOrderItem["MPQNotificationSent"];
                resultOrderItem.TransportationServiceType = drOrderItem["TransportationServiceType"] != DBNull.Value ? (string)drOrderItem["TransportationServiceType"].ToString() : null;
                resultOrderItem.TransportationOrganisation = drOrderItem["TransportationOrganisation"] != DBNull.Value ? (string)drOrderItem["TransportationOrganisation"].ToString() : null;
                resultOrderItem.TransportationOriginAddress = drOrderItem["TransportationOriginAddress"] != DBNull.Value ? (string)drOrderItem["TransportationOriginAddress"].ToString() : null;
                resultOrderItem.TransportationOriginCity = drOrderItem["TransportationOriginCity"] != DBNull.Value ? (string)drOrderItem["TransportationOriginCity"].ToString() : null;
                resultOrderItem.TransportationOriginPostalCode = drOrderItem["TransportationOriginPostalCode"] != DBNull.Value ? (string)drOrderItem["TransportationOriginPostalCode"].ToString() : null;
                resultOrderItem.TransportationOriginCountry = drOrderItem["TransportationOriginCountry"] != DBNull.Value ? (string)drOrderItem["TransportationOriginCountry"].ToString() : null;
                resultOrderItem.TransportationOriginPhoneNumber = drOrderItem["TransportationOriginPhoneNumber"] != DBNull.Value ? (string)drOrderItem["TransportationOriginPhoneNumber"].ToString() : null;
                resultOrderItem.TransportationOriginPersonName = drOrderItem["TransportationOriginPersonName"] != DBNull.Value ? (string)drOrderItem["TransportationOriginPersonName"].ToString() : null;
                resultOrderItem.TransportationOriginCompanyName = drOrderItem["TransportationOriginCompanyName"] != DBNull.Value ? (string)drOrderItem["TransportationOriginCompanyName"].ToString() : null;
                // A missing adjusted product price becomes 0 rather than null. The pricing
                // sections treat only a value above 0 as an override of the computed sale price;
                // AdjustedCostPrice below follows the same rule for the cost price.
                resultOrderItem.AdjustedProductPrice = drOrderItem["AdjustedProductPrice"] == DBNull.Value ? (decimal?)0 : (decimal)drOrderItem["AdjustedProductPrice"];
                resultOrderItem.OrderitemUpdateDate = drOrderItem["OrderitemUpdateDate"] == DBNull.Value ? (DateTime?)null : (DateTime?)drOrderItem["OrderitemUpdateDate"];
                resultOrderItem.ShippingCompany = drOrderItem["ShippingCompany"] != DBNull.Value ? (string)drOrderItem["ShippingCompany"].ToString() : null;
                resultOrderItem.TrackingNumber = drOrderItem["TrackingNumber"] != DBNull.Value ? (string)drOrderItem["TrackingNumber"].ToString() : null;
                // Null pickup and shipment-invoice flags become false rather than staying null.
                resultOrderItem.IsPickupatWarehouse = drOrderItem["IsPickupatWarehouse"] != DBNull.Value ? (bool?)drOrderItem["IsPickupatWarehouse"] : false;
                resultOrderItem.IsShipmentInvoice = drOrderItem["IsShipmentInvoice"] != DBNull.Value ? (bool?)drOrderItem["IsShipmentInvoice"] : false;
                resultOrderItem.UpdatedTransportationCost = drOrderItem["UpdatedTransportationCost"] == DBNull.Value ? (decimal?)null : (decimal?)drOrderItem["UpdatedTransportationCost"];
                resultOrderItem.AdditionalTransporationCost = drOrderItem["AdditionalTransporationCost"] == DBNull.Value ? (decimal?)null : (decimal?)drOrderItem["AdditionalTransporationCost"];
                resultOrderItem.ShippingFee = drOrderItem["ShippingFee"] == DBNull.Value ? (decimal?)null : (decimal?)drOrderItem["ShippingFee"];
                resultOrderItem.OrderitemCustomFee = drOrderItem["OrderitemCustomFee"] == DBNull.Value ? (decimal?)null : (decimal?)drOrderItem["OrderitemCustomFee"];
                resultOrderItem.ShippingMethod = drOrderItem["ShippingMethod"] != DBNull.Value ? (string)drOrderItem["ShippingMethod"].ToString() : null;
                resultOrderItem.EstimatedArrivalDate = drOrderItem["EstimatedArrivalDate"] == DBNull.Value ? (DateTime?)null : (DateTime?)drOrderItem["EstimatedArrivalDate"];
                resultOrderItem.AdjustedCostPrice = drOrderItem["AdjustedCostPrice"] == DBNull.Value ? (decimal?)0 : (decimal)drOrderItem["AdjustedCostPrice"];
                // oi is a second reference to the same object as resultOrderItem; every later
                // assignment through oi changes the item that is returned.
                OrderItem oi = resultOrderItem;
                // Each of these optional columns is read in its own try block with an empty catch.
                // A column absent from the row's table, or a value of an unexpected type, leaves
                // just that property at its default while the rest of the row is still mapped.
                try
                {
                    oi.ProductionStartedNote = drOrderItem["ProductionStartedNote"] != DBNull.Value ? (string)drOrderItem["ProductionStartedNote"].ToString() : null;
                    oi.ProductionCompletedNote = drOrderItem["ProductionCompletedNote"] != DBNull.Value ? (string)drOrderItem["ProductionCompletedNote"].ToString() : null;
                }
                catch { }
                // Except when OrderStatusID is 3, this item's own quantity is added to all three
                // production-line totals before tiers are chosen. Example: 400 already on the line
                // plus 100 ordered here gives 500, and the tier search uses 500.
                if (OrderStatusID != 3)
                {
                    oi.ProductionLineOrderedQuantity =
                        oi.ProductionLineOrderedQuantity + oi.OrderedQuantity;
                    oi.ProductionLineOrderedQuantityForFixedLogoProducts =
                        oi.ProductionLineOrderedQuantityForFixedLogoProducts + oi.OrderedQuantity;
                    oi.ProductionLineOrderedQuantityForFixedLogoProducts2 =
                        oi.ProductionLineOrderedQuantityForFixedLogoProducts2 + oi.OrderedQuantity;
                }
                // ProductBatchID is used only for the confirmation check below and is not stored
                // on the item.
                int? currentBatchProductID = drOrderItem["ProductBatchID"] != DBNull.Value ? (int?)drOrderItem["ProductBatchID"] : null;
                KeyValuePair<int?, int?> existingBatchProductID = new KeyValuePair<int?,int?>(currentBatchProductID,oi.ProductColorID);
                // Only the first item of a product gets showConfirmation, and only if its batch
                // and color pair is new. Example: product 7 with no batch gets true. A second item
                // of product 7 gets false. Product 8 in batch 3 with color 1 gets true and claims
                // that pair. Product 9 in batch 3 with color 1 then gets false, and product 9 is
                // not added to ProductIds.
                if (ProductIds.Contains(oi.ProductID.Value) == false && (currentBatchProductID == null || !batchProductIds.Contains(existingBatchProductID)))
                {
                    ProductIds.Add(oi.ProductID.Value);
                    if (currentBatchProductID != null)
                        batchProductIds.Add(existingBatchProductID);
                    oi.showConfirmation = true;
                }
                else
                {
                    oi.showConfirmation = false;
                } 
                try
                {
                    oi.SupplierName = (string)drOrderItem["SupplierName"].ToString();
                }
                catch { }
                try
                {
                    oi.ProductName = drOrderItem["ProductName"] != DBNull.Value ? (string)drOrderItem["ProductName"].ToString() : null;
                }
                catch { }
                try
                {
                    oi.ProductDescription = drOrderItem["ProductDescription"] != DBNull.Value ? (string)drOrderItem["ProductDescription"].ToString() : null;
                }
                catch { }
                try
                {
                    oi.ProductUnitName = (string)drOrderItem["ProductUnitName"].ToString();
                }
                catch { }
                try
                {
                    oi.ProductColorName = drOrderItem["ProductColorName"] != DBNull.Value ? (string)drOrderItem["ProductColorName"].ToString() : null;
                }
                catch { }
                try
                {
                    oi.ProductColorCode = drOrderItem["ProductColorCode"] != DBNull.Value ? (string)drOrderItem["ProductColorCode"].ToString() : null;
                }
                catch { }
                try
                {
                    oi.ProductSizeName = drOrderItem["ProductSizeName"] != DBNull.Value ? (string)drOrderItem["ProductSizeName"].ToString() : null;
                }
                catch { }
                try
                {
                    oi.TransportationOriginCountryName = drOrderItem["TransportationOriginCountryName"] != DBNull.Value ? (string)drOrderItem["TransportationOriginCountryName"].ToString() : null;
                }
                catch { }
                try
                {
                    oi.OriginCountry = drOrderItem["OriginCountry"] != DBNull.Value ? (string)drOrderItem["OriginCountry"].ToString() : null;
                }
                catch { }
                try
                {
                    oi.HSCode = drOrderItem["HSCode"] != DBNull.Value ? (string)drOrderItem["HSCode"].ToString() : null;
                }
                catch { }
                try
                {
                    oi.WarehouseID = drOrderItem["WarehouseID"] == DBNull.Value ? (int?)null : (int)drOrderItem["WarehouseID"];
                }
                catch { }
                try
                {
                    oi.WarehouseName = drOrderItem["WarehouseName"] != DBNull.Value ? (string)drOrderItem["WarehouseName"].ToString() : null;
                }
                catch { }
                try
                {
                    // This column is cast straight to bool, so a null value also ends in the catch
                    // and leaves the property's default.
                    oi.DisablePriceDropNotification = (bool)drOrderItem["DisablePriceDropNotification"];
                }
                catch { }
                try
                {
                    oi.WSAProductType = (string)drOrderItem["WSAProductType"].ToString();
                }
                catch { }
                try
                {
                    oi.WSACampaign = (string)drOrderItem["WSACampaign"].ToString();
                }
                catch { }
                try
                {
                    // The stored text is a run of Name elements. Each boundary between two
                    // elements becomes a comma, then every "</Name>" and "Name>" fragment is
                    // removed. Subcategory below is treated the same way.
                    oi.WSABrand = (string)drOrderItem["WSABrand2"].ToString().Replace("</Name><Name>",",").Replace("</Name>","").Replace("Name>","");
                }
                catch { }
                try
                {
                    oi.Subcategory = (string)drOrderItem["Subcategory"].ToString().Replace("</Name><Name>", ",").Replace("</Name>", "").Replace("Name>", "");
                }
                catch { }
                // The stored money values go through LinkRound before any pricing reads them, so
                // the transport selection and sample prices below start from those results.
                oi.SampleWithLogoPrice = oi.SampleWithLogoPrice.LinkRound();
                oi.SampleWithoutLogoPrice = oi.SampleWithoutLogoPrice.LinkRound();
                oi.OrderItemTransportationCost = oi.OrderItemTransportationCost.LinkRound();
                oi.SuborderTransportationCost = oi.SuborderTransportationCost.LinkRound();
                oi.UpdatedTransportationCost = oi.UpdatedTransportationCost.LinkRound();
                oi.AdditionalTransporationCost = oi.AdditionalTransporationCost.LinkRound();
                oi.ShippingFee = oi.ShippingFee.LinkRound();
                oi.OrderitemCustomFee = oi.OrderitemCustomFee.LinkRound();
                // The sample flags come from the product's AllowOrderSampleWithLogo and
                // AllowOrderSampleWithoutLogo columns. Either one being true moves the item into
                // the quantity-1 sample pricing branch.
                oi.isSampleOrderItem = (oi.isSampleWithoutLogo == true || oi.isSampleWithLogo == true);
              
                // Each child collection is built only when its row sets were passed; otherwise the
                // property keeps its default. The helper receives just this item's rows, selected
                // by comparing each row's OrderItemID with the current item row.
                if (rowsProductProperties != null && rowsProductOptions != null)
                {
                    oi.ProductProperties = new ProductProperties().ProcessOrderItemDataRows(rowsProductProperties.Where(x => x.Field<int>("OrderItemID") == (int)drOrderItem["OrderItemID"]), rowsProductOptions.Where(x => x.Field<int>("OrderItemID") == (int)drOrderItem["OrderItemID"]));
                }

                if (rowsProductAdditionalCosts != null && rowsProductAdditionalCostsOptions != null)
                {
                    oi.ProductAdditionalCosts = new ProductAdditionalCosts().ProcessOrderItemDataRows(rowsProductAdditionalCosts.Where(x => x.Field<int>("OrderItemID") == (int)drOrderItem["OrderItemID"]),
                        rowsProductAdditionalCostsOptions.Where(x => x.Field<int>("OrderItemID") == (int)drOrderItem["OrderItemID"]));
                }

                // Governmental costs need only one row set. They are priced further down without
                // any markup.
                if (rowsProductGovernmentalCosts != null)
                {
                    oi.ProductGovernmentalCosts = new ProductGovernmentalCosts().ProcessOrderItemDataRows(rowsProductGovernmentalCosts.Where(x => x.Field<int>("OrderItemID") == (int)drOrderItem["OrderItemID"]));
                }

                // The logos built here drive all print, screen, setup, handling and tool charges
                // in the non-sample branch. Their order matters, because the first logo decides
                // whether the fixed-logo tier is used.
                if (rowsOrderLogos != null && rowsOrderLogoColors != null)
                {
                    oi.OrderLogos = new OrderLogos().ProcessOrderItemDataRows(rowsOrderLogos.Where(x => x.Field<int>("OrderItemID") == (int)drOrderItem["OrderItemID"]), rowsOrderLogoColors.Where(x => x.Field<int>("OrderItemID") == (int)drOrderItem["OrderItemID"]));
                }
                // Both flags start as false and change only when state rows are supplied.
                oi.isRejected = false;
                oi.isCaptureEnable = false;
                if (rowsOrderItemStates != null && rowsOrderItemStateOptions != null)
                {
                    oi.OrderItemStates = new OrderItemStates().
                        ProcessOrderItemDataRows(rowsOrderItemStates.Where(x => x.Field<int>("OrderItemID") == (int)drOrderItem["OrderItemID"]), rowsOrderItemStateOptions.Where(x => x.Field<int>("OrderItemID") == (int)drOrderItem["OrderItemID"]));
                    // Capture eligibility is computed only for PaymentTypeID 1 or 2. For other
                    // payment types it stays false.
                    if (PaymentTypeID == 1 || PaymentTypeID == 2)
                    {
                        oi.isCaptureEnable = chkIsCaptured(oi);
                    }
                    // Rejection is read from the ORDER_ACCEPTED state, and both codes are compared
                    // in upper case. An option code of REJECT_ORDER marks the item rejected, which
                    // zeroes its markup amounts after pricing.
                    var state = oi.OrderItemStates.Where(x => x.StateCode.ToUpper() == "ORDER_ACCEPTED").FirstOrDefault();
                    if (state != null)
                    {
                        oi.isRejected = state.Properties.StateOptionCode.ToString().ToUpper() == "REJECT_ORDER";

                    }
                }
                // Files are attached only when their row set is passed; they play no part in
                // pricing.
                if (rowsOrderItemFiles != null)
                {
                    oi.OrderItemFiles = new OrderItemFiles().ProcessOrderItemDataRows(rowsOrderItemFiles.Where(x => x.Field<int>("OrderItemID") == (int)drOrderItem["OrderItemID"]));
                }
                // A fresh profit record for each item. Every pricing step below adds its cost and
                // markup shares to it.
                oi.OrderItemProfit = new OrderItemProfit();
                oi.OrderItemProfit.OrderItemID = oi.OrderItemID;

                // ResultPrice is a scratch value reused for each charge. TotalAmount collects
                // everything charged for this item and starts with the transport cost.
                decimal ResultPrice = 0;
                decimal TotalAmount = 0;
                decimal TransportCost = 0;
                // An additional transport cost is combined with the updated cost when one exists,
                // even an updated cost of 0, and otherwise with a positive original cost. Example:
                // updated 0 and additional 5 give 5. Updated null, original 20 and additional 5
                // give 25.
                if (oi.UpdatedTransportationCost != null && oi.UpdatedTransportationCost >= 0 && oi.AdditionalTransporationCost != null && oi.AdditionalTransporationCost > 0)
                {
                    TransportCost = (decimal)oi.UpdatedTransportationCost + (decimal)oi.AdditionalTransporationCost;
                }
                else if (oi.OrderItemTransportationCost != null && oi.OrderItemTransportationCost > 0 && oi.AdditionalTransporationCost != null && oi.AdditionalTransporationCost > 0)
                {
                    TransportCost = (decimal)oi.OrderItemTransportationCost + (decimal)oi.AdditionalTransporationCost;
                }
                else
                {
                    // Without an additional cost, any updated cost of 0 or more wins over the
                    // original. An updated cost of 0 therefore makes transport 0 even when the
                    // original was 20.
                    if (oi.UpdatedTransportationCost != null && oi.UpdatedTransportationCost >= 0)
                    {
                        TransportCost = (decimal)oi.UpdatedTransportationCost;
                    }
                    else if (oi.OrderItemTransportationCost != null && oi.OrderItemTransportationCost > 0)
                    {
                        TransportCost = (decimal)oi.OrderItemTransportationCost;
                    }
                    else if ((oi.OrderItemTransportationCost == null || oi.OrderItemTransportationCost == 0) && (oi.UpdatedTransportationCost == null || oi.UpdatedTransportationCost == 0) && oi.AdditionalTransporationCost > 0)
                    {
                        // The additional cost is used on its own only when both other costs are
                        // null or 0. If no branch matches, transport stays 0.
                        TransportCost = (decimal)oi.AdditionalTransporationCost;
                    }
                }

                // Shipping and custom fees are added on top of the chosen transport cost. Only the
                // transport part is subtracted again when OrderItemAmountWithoutTransportationCost
                // is derived, so these fees stay in that amount.
                if (oi.ShippingFee != null && oi.ShippingFee > 0)
                {
                    TransportCost = TransportCost + (decimal)oi.ShippingFee;
                }
                if (oi.OrderitemCustomFee != null && oi.OrderitemCustomFee > 0)
                {
                    TransportCost = TransportCost + (decimal)oi.OrderitemCustomFee;
                }
                // TotalAmount now holds transport and fees only; product, logo and cost charges
                // are added to it below.
                TotalAmount = TotalAmount + TransportCost;
                #region Initialize transactional data


                #region Initialize product production prices

                // Builds this item's price tiers from the pricing row sets filtered to its
                // OrderItemID. Each tier carries its print prices and its per-customer supplier
                // profit, commission and customer fee entries, which the lookups below search.
                List<ProductionLinePrice> pp = new ProductionLinePrices().ProcessProductionLineDataRows(rowsProductionLinePrices.Where(x => x.Field<int>("OrderItemID") == oi.OrderItemID), rowsProductionLinePrintPrices.Where(x => x.Field<int>("OrderItemID") == oi.OrderItemID), rowsProductionLinePriceSupplierProfits.Where(x => x.Field<int>("OrderItemID") == oi.OrderItemID), rowsProductionLinePriceEvraFenCommissions.Where(x => x.Field<int>("OrderItemID") == oi.OrderItemID), rowsProductionLinePriceCustomerFees.Where(x => x.Field<int>("OrderItemID") == oi.OrderItemID), true, 0, false);
                // Without any price tier the item gets no product, logo or additional-cost
                // pricing, and its total is the transport amount only.
                if (pp != null && pp.Count > 0)
                {
                    // Sample items take a shorter path: no supplier profit, no discounts and no
                    // logo or additional-cost charges.
                    if (oi.isSampleOrderItem == true)
                    {
                        // Samples are always priced from the tier that contains quantity 1,
                        // whatever quantity was ordered. If no tier contains 1, the sample gets no
                        // product price and adds nothing beyond transport.
                        ProductionLinePrice CurrentPrice = pp.Where(x => x.MinimumQuantity <= 1 && 1 <= x.MaximumQuantity).FirstOrDefault();
                        if (CurrentPrice != null)
                        {
                            // The tier price is overwritten with the matching sample price, and
                            // the without-logo sample is checked first. A missing sample price
                            // becomes 0, so the markup chain then yields 0.
                            if (oi.isSampleWithoutLogo == true)
                            {
                                CurrentPrice.Price = oi.SampleWithoutLogoPrice;
                            }
                            else if (oi.isSampleWithLogo == true)
                            {
                                CurrentPrice.Price = oi.SampleWithLogoPrice;
                            }
                            if (CurrentPrice.Price == null)
                                CurrentPrice.Price = 0;
                            double ProductEvraFenCommissionPercentage = 0;
                            // A commission entry for this customer on the tier wins. Otherwise the
                            // global rate for the tier's ProductPricePosition is used, and
                            // otherwise the rate is 0. SingleOrDefault throws if a tier holds two
                            // entries for the same customer.
                            ProductionLinePriceEvraFenCommission EvraFenCommission = CurrentPrice.ProductionLinePriceEvraFenCommissions.SingleOrDefault(x => x.CustomerID == CustomerID);
                            if (EvraFenCommission != null)
                            {
                                ProductEvraFenCommissionPercentage = (double)EvraFenCommission.EvraFenCommissionPercentage;
                            }
                            else
                            {
                                if (GlobalEvraFenCommission != null)
                                {
                                    EvraFenCommissionRate GlobalEvraFenCommissionRate = GlobalEvraFenCommission.EvraFenCommissionRates.Where(x => x.ProductPricePosition == CurrentPrice.ProductPricePosition).FirstOrDefault();
                                    if (GlobalEvraFenCommissionRate != null)
                                    {
                                        ProductEvraFenCommissionPercentage = (double)GlobalEvraFenCommissionRate.Percentage;
                                    }
                                }
                            }
                            oi.OrderItemProfit.ProductPriceEvraFenCommissionPercentage = ProductEvraFenCommissionPercentage;

                            // The parent customer fee applies only when the customer has a parent
                            // and this item's supplier is not the customer's own supplier
                            // (CustomerSupplierID null or different). Otherwise the percentage
                            // stays 0 and ProductPriceParentCustomerFeePercentage is not set,
                            // which also keeps ParentCustomerFeeAmount from being set.
                            double ParentProductCustomerFeePercentage = 0;
                            if (ParentCustomerID != null && (CustomerSupplierID == null || CustomerSupplierID != oi.SupplierID))
                            {
                                ProductionLinePriceCustomerFee ParentCustomerFee = CurrentPrice.ProductionLinePriceCustomerFees.SingleOrDefault(x => x.CustomerID == ParentCustomerID);
                                if (ParentCustomerFee != null)
                                {
                                    ParentProductCustomerFeePercentage = (double)ParentCustomerFee.CustomerFeePercentage;
                                }
                                else
                                {
                                    if (ParentGlobalCustomerFee != null)
                                    {
                                        CustomerFeeRate ParentGlobalCustomerFeeRate = ParentGlobalCustomerFee.CustomerFeeRates.Where(x => x.ProductPricePosition == CurrentPrice.ProductPricePosition).FirstOrDefault();
                                        if (ParentGlobalCustomerFeeRate != null)
                                        {
                                            ParentProductCustomerFeePercentage = (double)ParentGlobalCustomerFeeRate.Percentage;
                                        }
                                    }
                                }
                                oi.OrderItemProfit.ProductPriceParentCustomerFeePercentage = ParentProductCustomerFeePercentage;
                            }

                            // The customer's own fee uses the same lookup order as the commission:
                            // a customer entry on the tier, then the global rate for the tier
                            // position, then 0.
                            double ProductCustomerFeePercentage = 0;
                            ProductionLinePriceCustomerFee CustomerFee = CurrentPrice.ProductionLinePriceCustomerFees.SingleOrDefault(x => x.CustomerID == CustomerID);
                            if (CustomerFee != null)
                            {
                                ProductCustomerFeePercentage = (double)CustomerFee.CustomerFeePercentage;
                            }
                            else
                            {
                                if (GlobalCustomerFee != null)
                                {
                                    CustomerFeeRate GlobalCustomerFeeRate = GlobalCustomerFee.CustomerFeeRates.Where(x => x.ProductPricePosition == CurrentPrice.ProductPricePosition).FirstOrDefault();
                                    if (GlobalCustomerFeeRate != null)
                                    {
                                        ProductCustomerFeePercentage = (double)GlobalCustomerFeeRate.Percentage;
                                    }
                                }
                            }
                            oi.OrderItemProfit.ProductPriceCustomerFeePercentage = ProductCustomerFeePercentage;

                            // A positive AdjustedCostPrice replaces the tier price as the base of
                            // the markup chain. CostProductPrice still records the tier price.
                            decimal ProductCostPrice; // Without Markups
                            if (oi.AdjustedCostPrice > 0)
                            {
                                ProductCostPrice = (decimal)oi.AdjustedCostPrice;
                            }
                            else
                            {
                                ProductCostPrice = (decimal)CurrentPrice.Price;
                            }
                            oi.CostProductPrice = (decimal)CurrentPrice.Price;
                            // Each markup amount is taken on the price already raised by the
                            // markups before it. Example with cost 5, quantity 1, commission 10%
                            // and customer fee 5%: the commission amount is 0.5 and the price
                            // becomes 5.5. The customer fee amount is then 0.275 and the price
                            // becomes 5.775, the value passed to LinkRound.
                            oi.OrderItemProfit.CostPriceAmount = (decimal)oi.OrderedQuantity * ProductCostPrice;
                            oi.OrderItemProfit.EvraFenCommissionAmount = (decimal)oi.OrderedQuantity * ProductCostPrice * (decimal)ProductEvraFenCommissionPercentage / 100;
                            ProductCostPrice = ProductCostPrice + (ProductCostPrice * (decimal)ProductEvraFenCommissionPercentage / 100);
                            if (oi.OrderItemProfit.ProductPriceParentCustomerFeePercentage != null)
                                oi.OrderItemProfit.ParentCustomerFeeAmount = (decimal)oi.OrderedQuantity * ProductCostPrice * (decimal)ParentProductCustomerFeePercentage / 100;
                            ProductCostPrice = ProductCostPrice + (ProductCostPrice * (decimal)ParentProductCustomerFeePercentage / 100);
                            oi.OrderItemProfit.CustomerFeeAmount = (decimal)oi.OrderedQuantity * ProductCostPrice * (decimal)ProductCustomerFeePercentage / 100;
                            ProductCostPrice = ProductCostPrice + (ProductCostPrice * (decimal)ProductCustomerFeePercentage / 100);

                            // A positive AdjustedProductPrice fixes the sale price.
                            // OriginalProductPrice still receives the price computed by the chain.
                            if (oi.AdjustedProductPrice > 0)
                            {
                                oi.ProductPrice = Utils.LinkRound(oi.AdjustedProductPrice);
                                oi.OriginalProductPrice = Utils.LinkRound(ProductCostPrice);
                            }
                            else
                            {
                                oi.ProductPrice = Utils.LinkRound(ProductCostPrice);
                                oi.OriginalProductPrice = Utils.LinkRound(ProductCostPrice);
                            }

                            // The total uses the possibly adjusted ProductPrice, not the computed
                            // one.
                            TotalAmount = TotalAmount + ((decimal)oi.OrderedQuantity * (decimal)oi.ProductPrice);
                        }
                    }
                    else
                    {
                        // The tier is the first one whose range contains the production line's
                        // total quantity. Example: with tiers 1–249 and 250–999 and a total of
                        // 500, the second tier is used. With no matching tier the item gets no
                        // product or logo pricing.
                        ProductionLinePrice CurrentPrice = pp.Where(x => x.MinimumQuantity <= oi.ProductionLineOrderedQuantity && oi.ProductionLineOrderedQuantity <= x.MaximumQuantity).FirstOrDefault();
                        if (CurrentPrice != null)
                        {
                            // When the item is tied to a specific tier, the cheaper of that tier
                            // and the quantity-based tier is used. Example: quantity tier 3.00 and
                            // tied tier 2.50 give 2.50; a tied tier at 3.50 leaves 3.00. All
                            // markups and global rates below then follow the chosen tier.
                            if (oi.ProductionLinePriceID != null)
                            {
                                ProductionLinePrice BatchPrice = pp.Where(x => x.ProductionLinePriceID == oi.ProductionLinePriceID).FirstOrDefault();
                                if (BatchPrice != null)
                                {
                                    if (CurrentPrice.Price > BatchPrice.Price)
                                    {
                                        CurrentPrice = BatchPrice;
                                    }
                                }
                            }
                            double ProductSupplierProfitPercentage = 0;
                            // The supplier profit is a customer entry on the tier, then the global
                            // rate for the tier's ProductPricePosition, then 0. Only the
                            // non-sample branch applies it.
                            ProductionLinePriceSupplierProfit SupplierProfit = CurrentPrice.ProductionLinePriceSupplierProfits.SingleOrDefault(x => x.CustomerID == CustomerID);
                            if (SupplierProfit != null)
                            {
                                ProductSupplierProfitPercentage = (double)SupplierProfit.SupplierProfitPercentage;
                            }
                            else
                            {
                                if (GlobalSupplierProfit != null)
                                {
                                    SupplierProfitRate GlobalSupplierProfitRate = GlobalSupplierProfit.SupplierProfitRates.Where(x => x.ProductPricePosition == CurrentPrice.ProductPricePosition).FirstOrDefault();
                                    if (GlobalSupplierProfitRate != null)
                                    {
                                        ProductSupplierProfitPercentage = (double)GlobalSupplierProfitRate.Percentage;
                                    }
                                }
                            }
                            oi.OrderItemProfit.ProductPriceSupplierProfitPercentage = ProductSupplierProfitPercentage;

                            double ProductEvraFenCommissionPercentage = 0;
                            ProductionLinePriceEvraFenCommission EvraFenCommission = CurrentPrice.ProductionLinePriceEvraFenCommissions.SingleOrDefault(x => x.CustomerID == CustomerID);
                            if (EvraFenCommission != null)
                            {
                                ProductEvraFenCommissionPercentage = (double)EvraFenCommission.EvraFenCommissionPercentage;
                            }
                            else
                            {
                                if (GlobalEvraFenCommission != null)
                                {
                                    EvraFenCommissionRate GlobalEvraFenCommissionRate = GlobalEvraFenCommission.EvraFenCommissionRates.Where(x => x.ProductPricePosition == CurrentPrice.ProductPricePosition).FirstOrDefault();
                                    if (GlobalEvraFenCommissionRate != null)
                                    {
                                        ProductEvraFenCommissionPercentage = (double)GlobalEvraFenCommissionRate.Percentage;
                                    }
                                }
                            }
                            oi.OrderItemProfit.ProductPriceEvraFenCommissionPercentage = ProductEvraFenCommissionPercentage;

                            double ParentProductCustomerFeePercentage = 0;
                            // Same parent-fee rule as in the sample branch: only with a parent
                            // customer and a supplier other than the customer's own. When it does
                            // not apply, the percentage stays 0 and
                            // ProductPriceParentCustomerFeePercentage stays unset.
                            if (ParentCustomerID != null && (CustomerSupplierID == null || CustomerSupplierID != oi.SupplierID))
                            {
                                ProductionLinePriceCustomerFee ParentCustomerFee = CurrentPrice.ProductionLinePriceCustomerFees.SingleOrDefault(x => x.CustomerID == ParentCustomerID);
                                if (ParentCustomerFee != null)
                                {
                                    ParentProductCustomerFeePercentage = (double)ParentCustomerFee.CustomerFeePercentage;
                                }
                                else
                                {
                                    if (ParentGlobalCustomerFee != null)
                                    {
                                        CustomerFeeRate ParentGlobalCustomerFeeRate = ParentGlobalCustomerFee.CustomerFeeRates.Where(x => x.ProductPricePosition == CurrentPrice.ProductPricePosition).FirstOrDefault();
                                        if (ParentGlobalCustomerFeeRate != null)
                                        {
                                            ParentProductCustomerFeePercentage = (double)ParentGlobalCustomerFeeRate.Percentage;
                                        }
                                    }
                                }
                                oi.OrderItemProfit.ProductPriceParentCustomerFeePercentage = ParentProductCustomerFeePercentage;
                            }

                            double ProductCustomerFeePercentage = 0;
                            ProductionLinePriceCustomerFee CustomerFee = CurrentPrice.ProductionLinePriceCustomerFees.SingleOrDefault(x => x.CustomerID == CustomerID);
                            if (CustomerFee != null)
                            {
                                ProductCustomerFeePercentage = (double)CustomerFee.CustomerFeePercentage;
                            }
                            else
                            {
                                if (GlobalCustomerFee != null)
                                {
                                    CustomerFeeRate GlobalCustomerFeeRate = GlobalCustomerFee.CustomerFeeRates.Where(x => x.ProductPricePosition == CurrentPrice.ProductPricePosition).FirstOrDefault();
                                    if (GlobalCustomerFeeRate != null)
                                    {
                                        ProductCustomerFeePercentage = (double)GlobalCustomerFeeRate.Percentage;
                                    }
                                }
                            }
                            oi.OrderItemProfit.ProductPriceCustomerFeePercentage = ProductCustomerFeePercentage;

                            // A positive AdjustedCostPrice is the chain's starting price instead
                            // of the tier price. CostProductPrice always keeps the tier price.
                            decimal ProductCostPrice; // Without Markups
                            if (oi.AdjustedCostPrice > 0)
                            {
                                ProductCostPrice = (decimal)oi.AdjustedCostPrice;
                            }
                            else
                            {
                                ProductCostPrice = (decimal)CurrentPrice.Price;
                            }
                            oi.CostProductPrice = (decimal)CurrentPrice.Price;
                            // Markups compound in a fixed order: supplier profit, commission,
                            // parent fee, customer fee. Example with cost 10, quantity 100,
                            // supplier profit 20%, commission 10% and customer fee 5%. The cost
                            // amount is 1000 and the supplier profit amount 200, raising the price
                            // to 12. Commission adds 120 and the price becomes 13.2. The customer
                            // fee adds 66 and the price becomes 13.86.
                            oi.OrderItemProfit.CostPriceAmount = (decimal)oi.OrderedQuantity * ProductCostPrice;
                            oi.OrderItemProfit.SupplierProfitAmount = (decimal)oi.OrderedQuantity * ProductCostPrice * (decimal)ProductSupplierProfitPercentage / 100;
                            ProductCostPrice = ProductCostPrice + (ProductCostPrice * (decimal)ProductSupplierProfitPercentage / 100);
                            oi.OrderItemProfit.EvraFenCommissionAmount = (decimal)oi.OrderedQuantity * ProductCostPrice * (decimal)ProductEvraFenCommissionPercentage / 100;
                            ProductCostPrice = ProductCostPrice + (ProductCostPrice * (decimal)ProductEvraFenCommissionPercentage / 100);
                            // The parent fee amount is recorded only when the parent percentage
                            // was set above. The price step after it always runs, but with a
                            // percentage of 0 it leaves the price unchanged.
                            if (oi.OrderItemProfit.ProductPriceParentCustomerFeePercentage != null)
                                oi.OrderItemProfit.ParentCustomerFeeAmount = (decimal)oi.OrderedQuantity * ProductCostPrice * (decimal)ParentProductCustomerFeePercentage / 100;
                            ProductCostPrice = ProductCostPrice + (ProductCostPrice * (decimal)ParentProductCustomerFeePercentage / 100);
                            oi.OrderItemProfit.CustomerFeeAmount = (decimal)oi.OrderedQuantity * ProductCostPrice * (decimal)ProductCustomerFeePercentage / 100;
                            ProductCostPrice = ProductCostPrice + (ProductCostPrice * (decimal)ProductCustomerFeePercentage / 100);
                            // The production line's discount is read from rowsProductionLines. A
                            // missing line, a null value or no row set at all makes First or the
                            // cast throw, and the catch sets the discount to 0.
                            double DiscountPercentage = 0;
                            try
                            {
                                DiscountPercentage = (double)rowsProductionLines.First(x => x.Field<int>("ProductionLineID") == oi.ProductionLineID)["DiscountPercentage"];
                            }
                            catch
                            {
                                DiscountPercentage = 0;
                            }
                            // The production-line and user discounts are added together and
                            // applied once, then the item's own discount is applied to the result.
                            // Example: 13.86 with 2% and 3% becomes 13.86 − 0.693 = 13.167. A
                            // further 10% item discount would give 11.8503.
                            ProductCostPrice = ProductCostPrice - (ProductCostPrice * ((decimal)DiscountPercentage + (decimal)UserDiscountPercentage) / 100);
                            if (oi.DiscountPercentage != null)//product level discount
                                ProductCostPrice = ProductCostPrice - ((ProductCostPrice * (decimal)oi.DiscountPercentage) / 100);

                            // As in the sample branch, a positive AdjustedProductPrice overrides
                            // the computed price, and OriginalProductPrice keeps the computed one.
                            if (oi.AdjustedProductPrice > 0)
                            {
                                oi.ProductPrice = Utils.LinkRound(oi.AdjustedProductPrice);
                                oi.OriginalProductPrice = Utils.LinkRound(ProductCostPrice);
                            }
                            else
                            {
                                oi.ProductPrice = Utils.LinkRound(ProductCostPrice);
                                oi.OriginalProductPrice = Utils.LinkRound(ProductCostPrice);
                            }

                            // The product part of the total is the quantity times the final unit
                            // price. Logo charges and additional costs are added to TotalAmount
                            // after it.
                            TotalAmount = TotalAmount + ((decimal)oi.OrderedQuantity * (decimal)oi.ProductPrice);
                            // Logo charges are priced on their own tier, chosen by the rules
                            // below, which can differ from the product's tier.
                            if (oi.OrderLogos != null && oi.OrderLogos.Count > 0)
                            {
                                bool TotalQuantityForFixedLogoPrintCost = false;
                                bool includeCharges = false;
                                int? firstOrderItemID = null;
                                ProductionLinePrintPrice PrintPrice;
                                // Products with a fixed logo type and color count take their logo
                                // tier from the fixed-logo production total, and their one-off
                                // charges are later spread by quantity. A parent product also
                                // turns on includeCharges, which can waive screen, setup and tool
                                // charges for older items.
                                if (oi.FixedLogoTypeID != null && oi.FixedNumberOfColors != null)
                                {
                                    CurrentPrice = pp.Where(x => x.MinimumQuantity <= oi.ProductionLineOrderedQuantityForFixedLogoProducts && oi.ProductionLineOrderedQuantityForFixedLogoProducts <= x.MaximumQuantity).FirstOrDefault();
                                    TotalQuantityForFixedLogoPrintCost = true;
                                    if (oi.ParentProductID != null)
                                    {
                                        includeCharges = true;
                                    }
                                }
                                // Runs whenever the fixed-logo path above was not taken, and
                                // re-chooses the logo tier from scratch.
                                if ((TotalQuantityForFixedLogoPrintCost == false && CurrentPrice == null) || TotalQuantityForFixedLogoPrintCost == false)
                                {
                                    if (oi.LogoGUID != null)
                                    {
                                        // Items that share a LogoGUID are priced on their combined
                                        // quantity. Example: three items sharing one GUID with
                                        // quantities 100, 50 and 50 use the tier for 200.
                                        // firstOrderItemID is the first such row in
                                        // rowsOrderItems, and only that item later keeps per-order
                                        // handling.
                                        int TotalQuantityForSameLogo = rowsOrderItems.Where(row => row.Field<string>("LogoGUID") == oi.LogoGUID).Select(row => row.Field<int>("Quantity")).Sum();
                                        firstOrderItemID = rowsOrderItems.Where(row => row.Field<string>("LogoGUID") == oi.LogoGUID).Select(row => row.Field<int>("OrderItemID")).FirstOrDefault();
                                        CurrentPrice = pp.Where(x => x.MinimumQuantity <= TotalQuantityForSameLogo && TotalQuantityForSameLogo <= x.MaximumQuantity).FirstOrDefault();
                                    }
                                    else
                                    {
                                        // Without a logo group the logo tier follows this item's
                                        // own quantity, not the production-line total used for the
                                        // product price.
                                        CurrentPrice = pp.Where(x => x.MinimumQuantity <= oi.OrderedQuantity && oi.OrderedQuantity <= x.MaximumQuantity).FirstOrDefault();
                                    }
                                    if (CurrentPrice != null)
                                    {
                                        // Only the first logo is checked. If its print price is
                                        // marked as a fixed logo, the whole item switches to the
                                        // fixed-logo tier and quantity spreading, just like the
                                        // fixed type and color case.
                                        PrintPrice = CurrentPrice.ProductionLinePrintPrices.FirstOrDefault(x => x.LogoTypeID == oi.OrderLogos[0].LogoTypeID && x.NumberOfColors == oi.OrderLogos[0].NumberOfColors && (x.LogoPositionID == oi.OrderLogos[0].LogoPositionID || x.LogoPositionID == null) && (x.LogoMaxAreaID == oi.OrderLogos[0].LogoMaxAreaID || x.LogoMaxAreaID == null));
                                        if (PrintPrice != null && (bool)PrintPrice.isFixedLogo)
                                        {
                                            CurrentPrice = pp.Where(x => x.MinimumQuantity <= oi.ProductionLineOrderedQuantityForFixedLogoProducts && oi.ProductionLineOrderedQuantityForFixedLogoProducts <= x.MaximumQuantity).FirstOrDefault();
                                            TotalQuantityForFixedLogoPrintCost = true;
                                            if (oi.ParentProductID != null)
                                            {
                                                includeCharges = true;
                                            }
                                        }
                                    }
                                }
                                // Without a logo tier no logo charges are added. All percentages
                                // below come from the logo tier and are stored apart from the
                                // product percentages.
                                if (CurrentPrice != null)
                                {
                                    // Same lookup order as for the product: a customer entry on
                                    // the tier, then the global rate for the tier's position, then
                                    // 0. The commission, parent fee and customer fee below follow
                                    // the same pattern.
                                    double PrintPriceSupplierProfitPercentage = 0;
                                    ProductionLinePriceSupplierProfit PrintSupplierProfit = CurrentPrice.ProductionLinePriceSupplierProfits.SingleOrDefault(x => x.CustomerID == CustomerID);
                                    if (PrintSupplierProfit != null)
                                    {
                                        PrintPriceSupplierProfitPercentage = (double)PrintSupplierProfit.SupplierProfitPercentage;
                                    }
                                    else
                                    {
                                        if (GlobalSupplierProfit != null)
                                        {
                                            SupplierProfitRate GlobalSupplierProfitRate = GlobalSupplierProfit.SupplierProfitRates.Where(x => x.ProductPricePosition == CurrentPrice.ProductPricePosition).FirstOrDefault();
                                            if (GlobalSupplierProfitRate != null)
                                            {
                                                PrintPriceSupplierProfitPercentage = (double)GlobalSupplierProfitRate.Percentage;
                                            }
                                        }
                                    }
                                    oi.OrderItemProfit.PrintPriceSupplierProfitPercentage = PrintPriceSupplierProfitPercentage;

                                    double PrintPriceEvraFenCommissionPercentage = 0;
                                    ProductionLinePriceEvraFenCommission PrintEvraFenCommission = CurrentPrice.ProductionLinePriceEvraFenCommissions.SingleOrDefault(x => x.CustomerID == CustomerID);
                                    if (PrintEvraFenCommission != null)
                                    {
                                        PrintPriceEvraFenCommissionPercentage = (double)PrintEvraFenCommission.EvraFenCommissionPercentage;
                                    }
                                    else
                                    {
                                        if (GlobalEvraFenCommission != null)
                                        {
                                            EvraFenCommissionRate GlobalEvraFenCommissionRate = GlobalEvraFenCommission.EvraFenCommissionRates.Where(x => x.ProductPricePosition == CurrentPrice.ProductPricePosition).FirstOrDefault();
                                            if (GlobalEvraFenCommissionRate != null)
                                            {
                                                PrintPriceEvraFenCommissionPercentage = (double)GlobalEvraFenCommissionRate.Percentage;
                                            }
                                        }
                                    }
                                    oi.OrderItemProfit.PrintPriceEvraFenCommissionPercentage = PrintPriceEvraFenCommissionPercentage;

                                    double PrintPriceParentCustomerFeePercentage = 0;
                                    // Recorded only under the same parent and supplier condition
                                    // as the product's parent fee. When it does not apply,
                                    // PrintPriceParentCustomerFeePercentage stays unset and print
                                    // parent fee amounts are skipped.
                                    if (ParentCustomerID != null && (CustomerSupplierID == null || CustomerSupplierID != oi.SupplierID))
                                    {
                                        ProductionLinePriceCustomerFee ParentCustomerFee = CurrentPrice.ProductionLinePriceCustomerFees.SingleOrDefault(x => x.CustomerID == ParentCustomerID);
                                        if (ParentCustomerFee != null)
                                        {
                                            PrintPriceParentCustomerFeePercentage = (double)ParentCustomerFee.CustomerFeePercentage;
                                        }
                                        else
                                        {
                                            if (ParentGlobalCustomerFee != null)
                                            {
                                                CustomerFeeRate ParentGlobalCustomerFeeRate = ParentGlobalCustomerFee.CustomerFeeRates.Where(x => x.ProductPricePosition == CurrentPrice.ProductPricePosition).FirstOrDefault();
                                                if (ParentGlobalCustomerFeeRate != null)
                                                {
                                                    PrintPriceParentCustomerFeePercentage = (double)ParentGlobalCustomerFeeRate.Percentage;
                                                }
                                            }
                                        }
                                        oi.OrderItemProfit.PrintPriceParentCustomerFeePercentage = PrintPriceParentCustomerFeePercentage;
                                    }

                                    double PrintPriceCustomerFeePercentage = 0;
                                    ProductionLinePriceCustomerFee PrintCustomerFee = CurrentPrice.ProductionLinePriceCustomerFees.SingleOrDefault(x => x.CustomerID == CustomerID);
                                    if (PrintCustomerFee != null)
                                    {
                                        PrintPriceCustomerFeePercentage = (double)PrintCustomerFee.CustomerFeePercentage;
                                    }
                                    else
                                    {
                                        if (GlobalCustomerFee != null)
                                        {
                                            CustomerFeeRate GlobalCustomerFeeRate = GlobalCustomerFee.CustomerFeeRates.Where(x => x.ProductPricePosition == CurrentPrice.ProductPricePosition).FirstOrDefault();
                                            if (GlobalCustomerFeeRate != null)
                                            {
                                                PrintPriceCustomerFeePercentage = (double)GlobalCustomerFeeRate.Percentage;
                                            }
                                        }
                                    }
                                    oi.OrderItemProfit.PrintPriceCustomerFeePercentage = PrintPriceCustomerFeePercentage;

                                    // Every logo is priced on its own and uses the same tier and
                                    // percentages.
                                    for (int pos = 0; pos < oi.OrderLogos.Count; pos++)
                                    {
                                        // Type and number of colors must match exactly. A print
                                        // price with a null position or max area matches any logo,
                                        // and the first match in list order wins. A logo with no
                                        // match adds no charges.
                                        PrintPrice = CurrentPrice.ProductionLinePrintPrices.FirstOrDefault(x => x.LogoTypeID == oi.OrderLogos[pos].LogoTypeID && x.NumberOfColors == oi.OrderLogos[pos].NumberOfColors && (x.LogoPositionID == oi.OrderLogos[pos].LogoPositionID || x.LogoPositionID == null) && (x.LogoMaxAreaID == oi.OrderLogos[pos].LogoMaxAreaID || x.LogoMaxAreaID == null));
                                        if (PrintPrice != null)
                                        {
                                            // Within a logo group, items other than the first have
                                            // per-order handling set to 0 on this print price. The
                                            // handling block below then skips it, so the group
                                            // pays that charge only once.
                                            if (oi.LogoGUID != null && firstOrderItemID != null && oi.OrderItemID != firstOrderItemID)
                                            {
                                                if (PrintPrice.HandlingCostTypeCode == "PerOrder")
                                                {
                                                    PrintPrice.HandlingCost = 0;
                                                }
                                            }
                                            else
                                            {
                                                // For the first or only item, a parent-product fixed
                                                // logo on an item created before the cutoff date in
                                                // this condition has its screen, setup and tool
                                                // charges zeroed. Those charges are then skipped
                                                // below.
                                                if (includeCharges && (oi.OrderItemCreationDate != null && oi.OrderItemCreationDate < new DateTime(2019, 3, 28)))
                                                {
                                                    PrintPrice.ScreenChargesCost = 0;
                                                    PrintPrice.SetupCost = 0;
                                                    PrintPrice.ToolCost = 0;
                                                }
                                            }
                                            // Outside the fixed-logo path, earlier items with the
                                            // same ProductName are searched for logos that match a
                                            // print price on this tier. Each of screen, setup and
                                            // tool cost that equals the matching record's value is
                                            // set to null, so it is not charged again. The search
                                            // stops once all three are null.
                                            if (TotalQuantityForFixedLogoPrintCost == false)
                                            {
                                                List<OrderItem> ResultOrderPrice = ResultOrderItems.Where(o => o.ProductName == oi.ProductName).ToList();
                                                if (ResultOrderPrice.Count() > 0)
                                                {
                                                    for (int i = 0; i < ResultOrderPrice.Count(); i++)
                                                    {
                                                        foreach (var resultOrderLogos in ResultOrderPrice[i].OrderLogos)
                                                        {
                                                            ProductionLinePrintPrice DuplicateRecord = CurrentPrice.ProductionLinePrintPrices.FirstOrDefault(x => x.LogoTypeID == resultOrderLogos.LogoTypeID && x.NumberOfColors == resultOrderLogos.NumberOfColors && (x.LogoPositionID == resultOrderLogos.LogoPositionID || x.LogoPositionID == null) && (x.LogoMaxAreaID == resultOrderLogos.LogoMaxAreaID || x.LogoMaxAreaID == null));
                                                            if (DuplicateRecord != null)
                                                            {
                                                                if (DuplicateRecord.ScreenChargesCost == PrintPrice.ScreenChargesCost)
                                                                {
                                                                    PrintPrice.ScreenChargesCost = null;
                                                                }
                                                                if (DuplicateRecord.SetupCost == PrintPrice.SetupCost)
                                                                {
                                                                    PrintPrice.SetupCost = null;
                                                                }
                                                                if (DuplicateRecord.ToolCost == PrintPrice.ToolCost)
                                                                {
                                                                    PrintPrice.ToolCost = null;
                                                                }
                                                            }
                                                            if (PrintPrice.ScreenChargesCost == null && PrintPrice.SetupCost == null && PrintPrice.ToolCost == null)
                                                            {
                                                                break;
                                                            }
                                                        }
                                                        if (PrintPrice.ScreenChargesCost == null && PrintPrice.SetupCost == null && PrintPrice.ToolCost == null)
                                                        {
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                            // The per-unit print price goes through the same
                                            // compounding chain as the product price. Example with
                                            // 0.40, quantity 200, supplier 20%, commission 10% and
                                            // customer fee 5%: the cost is 80 and the supplier
                                            // profit 16, then the price is 0.48. Commission is 9.6
                                            // and the price 0.528. The customer fee is 5.28 and
                                            // the price 0.5544.
                                            ResultPrice = (decimal)PrintPrice.Price;
                                            oi.OrderLogos[pos].CostProductPrintPrice = (decimal)ResultPrice;
                                            oi.OrderItemProfit.CostPriceAmount = oi.OrderItemProfit.CostPriceAmount + ((decimal)oi.OrderedQuantity * ResultPrice);
                                            oi.OrderItemProfit.SupplierProfitAmount = oi.OrderItemProfit.SupplierProfitAmount + ((decimal)oi.OrderedQuantity * ResultPrice * (decimal)PrintPriceSupplierProfitPercentage / 100);
                                            ResultPrice = ResultPrice + (ResultPrice * (decimal)PrintPriceSupplierProfitPercentage / 100);
                                            oi.OrderItemProfit.EvraFenCommissionAmount = oi.OrderItemProfit.EvraFenCommissionAmount + ((decimal)oi.OrderedQuantity * ResultPrice * (decimal)PrintPriceEvraFenCommissionPercentage / 100);
                                            ResultPrice = ResultPrice + (ResultPrice * (decimal)PrintPriceEvraFenCommissionPercentage / 100);
                                            if (oi.OrderItemProfit.PrintPriceParentCustomerFeePercentage != null)
                                            {
                                                // ParentCustomerFeeAmount starts at 0 when still
                                                // null, because adding to a null decimal? would
                                                // leave it null.
                                                if (oi.OrderItemProfit.ParentCustomerFeeAmount == null)
                                                    oi.OrderItemProfit.ParentCustomerFeeAmount = 0;
                                                oi.OrderItemProfit.ParentCustomerFeeAmount = oi.OrderItemProfit.ParentCustomerFeeAmount + ((decimal)oi.OrderedQuantity * ResultPrice * (decimal)PrintPriceParentCustomerFeePercentage / 100);
                                            }
                                            ResultPrice = ResultPrice + (ResultPrice * (decimal)PrintPriceParentCustomerFeePercentage / 100);
                                            oi.OrderItemProfit.CustomerFeeAmount = oi.OrderItemProfit.CustomerFeeAmount + ((decimal)oi.OrderedQuantity * ResultPrice * (decimal)PrintPriceCustomerFeePercentage / 100);
                                            ResultPrice = ResultPrice + (ResultPrice * (decimal)PrintPriceCustomerFeePercentage / 100);

                                            // Print charges take only the user discount, not the
                                            // production-line or item discounts used for the
                                            // product price.
                                            ResultPrice = ResultPrice - (ResultPrice * (decimal)UserDiscountPercentage / 100);

                                            oi.OrderLogos[pos].ProductPrintPrice = Utils.LinkRound(ResultPrice);
                                            TotalAmount = TotalAmount + ((decimal)oi.OrderedQuantity * (decimal)oi.OrderLogos[pos].ProductPrintPrice);

                                            // Screen charges are one-off amounts, not multiplied
                                            // by quantity. On the fixed-logo path they are spread
                                            // over the production line. Example: 50 with a line
                                            // total of 500 and 100 ordered here gives 50 / 500 *
                                            // 100 = 10.00. The markups are then applied to that
                                            // share.
                                            if (PrintPrice.ScreenChargesCost != null && PrintPrice.ScreenChargesCost > 0)
                                            {
                                                ResultPrice = (decimal)PrintPrice.ScreenChargesCost;
                                                if (TotalQuantityForFixedLogoPrintCost && oi.ProductionLineOrderedQuantityForFixedLogoProducts2 > 0)
                                                {
                                                    ResultPrice = (ResultPrice / (decimal)oi.ProductionLineOrderedQuantityForFixedLogoProducts2) * (decimal)oi.OrderedQuantity;
                                                    ResultPrice = Math.Round(ResultPrice, 2);
                                                }
                                                oi.OrderLogos[pos].CostScreenChargesCost = ResultPrice;
                                                oi.OrderItemProfit.CostPriceAmount = oi.OrderItemProfit.CostPriceAmount + ResultPrice;
                                                oi.OrderItemProfit.SupplierProfitAmount = oi.OrderItemProfit.SupplierProfitAmount + (ResultPrice * (decimal)PrintPriceSupplierProfitPercentage / 100);
                                                ResultPrice = ResultPrice + (ResultPrice * (decimal)PrintPriceSupplierProfitPercentage / 100);
                                                oi.OrderItemProfit.EvraFenCommissionAmount = oi.OrderItemProfit.EvraFenCommissionAmount + (ResultPrice * (decimal)PrintPriceEvraFenCommissionPercentage / 100);
                                                ResultPrice = ResultPrice + (ResultPrice * (decimal)PrintPriceEvraFenCommissionPercentage / 100);
                                                if (oi.OrderItemProfit.PrintPriceParentCustomerFeePercentage != null)
                                                {
                                                    oi.OrderItemProfit.ParentCustomerFeeAmount = oi.OrderItemProfit.ParentCustomerFeeAmount + (ResultPrice * (decimal)PrintPriceParentCustomerFeePercentage / 100);
                                                }
                                                ResultPrice = ResultPrice + (ResultPrice * (decimal)PrintPriceParentCustomerFeePercentage / 100);
                                                oi.OrderItemProfit.CustomerFeeAmount = oi.OrderItemProfit.CustomerFeeAmount + (ResultPrice * (decimal)PrintPriceCustomerFeePercentage / 100);
                                                ResultPrice = ResultPrice + (ResultPrice * (decimal)PrintPriceCustomerFeePercentage / 100);

                                                ResultPrice = ResultPrice - (ResultPrice * (decimal)UserDiscountPercentage / 100);

                                                oi.OrderLogos[pos].ScreenChargesCost = Utils.LinkRound(ResultPrice);
                                                TotalAmount = TotalAmount + (decimal)oi.OrderLogos[pos].ScreenChargesCost;
                                            }
                                            // Setup cost follows the same steps as screen charges:
                                            // optional fixed-logo spreading, the markup chain on
                                            // the one-off amount, the user discount, LinkRound,
                                            // and then it is added to the total.
                                            if (PrintPrice.SetupCost != null && PrintPrice.SetupCost > 0)
                                            {
                                                ResultPrice = (decimal)PrintPrice.SetupCost;
                                                if (TotalQuantityForFixedLogoPrintCost && oi.ProductionLineOrderedQuantityForFixedLogoProducts2 > 0)
                                                {
                                                    ResultPrice = (ResultPrice / (decimal)oi.ProductionLineOrderedQuantityForFixedLogoProducts2) * (decimal)oi.OrderedQuantity;
                                                    ResultPrice = Math.Round(ResultPrice, 2);
                                                }
                                                oi.OrderLogos[pos].CostSetupCost = ResultPrice;
                                                oi.OrderItemProfit.CostPriceAmount = oi.OrderItemProfit.CostPriceAmount + ResultPrice;
                                                oi.OrderItemProfit.SupplierProfitAmount = oi.OrderItemProfit.SupplierProfitAmount + (ResultPrice * (decimal)PrintPriceSupplierProfitPercentage / 100);
                                                ResultPrice = ResultPrice + (ResultPrice * (decimal)PrintPriceSupplierProfitPercentage / 100);
                                                oi.OrderItemProfit.EvraFenCommissionAmount = oi.OrderItemProfit.EvraFenCommissionAmount + (ResultPrice * (decimal)PrintPriceEvraFenCommissionPercentage / 100);
                                                ResultPrice = ResultPrice + (ResultPrice * (decimal)PrintPriceEvraFenCommissionPercentage / 100);
                                                if (oi.OrderItemProfit.PrintPriceParentCustomerFeePercentage != null)
                                                {
                                                    oi.OrderItemProfit.ParentCustomerFeeAmount = oi.OrderItemProfit.ParentCustomerFeeAmount + (ResultPrice * (decimal)PrintPriceParentCustomerFeePercentage / 100);
                                                }
                                                ResultPrice = ResultPrice + (ResultPrice * (decimal)PrintPriceParentCustomerFeePercentage / 100);
                                                oi.OrderItemProfit.CustomerFeeAmount = oi.OrderItemProfit.CustomerFeeAmount + (ResultPrice * (decimal)PrintPriceCustomerFeePercentage / 100);
                                                ResultPrice = ResultPrice + (ResultPrice * (decimal)PrintPriceCustomerFeePercentage / 100);

                                                ResultPrice = ResultPrice - (ResultPrice * (decimal)UserDiscountPercentage / 100);

                                                oi.OrderLogos[pos].SetupCost = Utils.LinkRound(ResultPrice);
                                                TotalAmount = TotalAmount + (decimal)oi.OrderLogos[pos].SetupCost;
                                            }
                                            // PerUnit handling is multiplied by the ordered
                                            // quantity in the cost and markup amounts. Any other
                                            // type is one-off and is spread like the screen
                                            // charges on the fixed-logo path. The type ID, code
                                            // and name are copied to the logo for display.
                                            if (PrintPrice.HandlingCost != null && PrintPrice.HandlingCost > 0)
                                            {
                                                ResultPrice = (decimal)PrintPrice.HandlingCost;
                                                oi.OrderLogos[pos].HandlingCostTypeID = PrintPrice.HandlingCostTypeID;
                                                oi.OrderLogos[pos].HandlingCostTypeCode = PrintPrice.HandlingCostTypeCode;
                                                try
                                                {
                                                    oi.OrderLogos[pos].HandlingCostTypeName = PrintPrice.HandlingCostTypeName;
                                                }
                                                catch { }
                                                if (oi.OrderLogos[pos].HandlingCostTypeCode != null && oi.OrderLogos[pos].HandlingCostTypeCode == "PerUnit")
                                                {
                                                    oi.OrderLogos[pos].CostHandlingCost = ResultPrice;
                                                    oi.OrderItemProfit.CostPriceAmount = oi.OrderItemProfit.CostPriceAmount + ((decimal)oi.OrderedQuantity * ResultPrice);
                                                    oi.OrderItemProfit.SupplierProfitAmount = oi.OrderItemProfit.SupplierProfitAmount + ((decimal)oi.OrderedQuantity * ResultPrice * (decimal)PrintPriceSupplierProfitPercentage / 100);
                                                }
                                                else
                                                {
                                                    // Only non-PerUnit handling is spread, so a PerUnit
                                                    // handling price is never divided by the
                                                    // production-line total.
                                                    if (TotalQuantityForFixedLogoPrintCost && oi.ProductionLineOrderedQuantityForFixedLogoProducts2 > 0)
                                                    {
                                                        ResultPrice = (ResultPrice / (decimal)oi.ProductionLineOrderedQuantityForFixedLogoProducts2) * (decimal)oi.OrderedQuantity;
                                                        ResultPrice = Math.Round(ResultPrice, 2);
                                                    }
                                                    oi.OrderLogos[pos].CostHandlingCost = ResultPrice;
                                                    oi.OrderItemProfit.CostPriceAmount = oi.OrderItemProfit.CostPriceAmount + ResultPrice;
                                                    oi.OrderItemProfit.SupplierProfitAmount = oi.OrderItemProfit.SupplierProfitAmount + (ResultPrice * (decimal)PrintPriceSupplierProfitPercentage / 100);
                                                }
                                                // The unit or one-off handling price keeps
                                                // compounding. Each markup amount below multiplies
                                                // by quantity only for PerUnit handling.
                                                ResultPrice = ResultPrice + (ResultPrice * (decimal)PrintPriceSupplierProfitPercentage / 100);

                                                if (oi.OrderLogos[pos].HandlingCostTypeCode != null && oi.OrderLogos[pos].HandlingCostTypeCode == "PerUnit")
                                                {
                                                    oi.OrderItemProfit.EvraFenCommissionAmount = oi.OrderItemProfit.EvraFenCommissionAmount + ((decimal)oi.OrderedQuantity * ResultPrice * (decimal)PrintPriceEvraFenCommissionPercentage / 100);
                                                }
                                                else
                                                {
                                                    oi.OrderItemProfit.EvraFenCommissionAmount = oi.OrderItemProfit.EvraFenCommissionAmount + (ResultPrice * (decimal)PrintPriceEvraFenCommissionPercentage / 100);
                                                }
                                                ResultPrice = ResultPrice + (ResultPrice * (decimal)PrintPriceEvraFenCommissionPercentage / 100);

                                                if (oi.OrderItemProfit.PrintPriceParentCustomerFeePercentage != null)
                                                {
                                                    if (oi.OrderLogos[pos].HandlingCostTypeCode != null && oi.OrderLogos[pos].HandlingCostTypeCode == "PerUnit")
                                                        oi.OrderItemProfit.ParentCustomerFeeAmount = oi.OrderItemProfit.ParentCustomerFeeAmount + ((decimal)oi.OrderedQuantity * ResultPrice * (decimal)PrintPriceParentCustomerFeePercentage / 100);
                                                    else
                                                        oi.OrderItemProfit.ParentCustomerFeeAmount = oi.OrderItemProfit.ParentCustomerFeeAmount + (ResultPrice * (decimal)PrintPriceParentCustomerFeePercentage / 100);
                                                }
                                                ResultPrice = ResultPrice + (ResultPrice * (decimal)PrintPriceParentCustomerFeePercentage / 100);
                                                if (oi.OrderLogos[pos].HandlingCostTypeCode != null && oi.OrderLogos[pos].HandlingCostTypeCode == "PerUnit")
                                                {
                                                    oi.OrderItemProfit.CustomerFeeAmount = oi.OrderItemProfit.CustomerFeeAmount + ((decimal)oi.OrderedQuantity * ResultPrice * (decimal)PrintPriceCustomerFeePercentage / 100);
                                                }
                                                else
                                                {
                                                    oi.OrderItemProfit.CustomerFeeAmount = oi.OrderItemProfit.CustomerFeeAmount + (ResultPrice * (decimal)PrintPriceCustomerFeePercentage / 100);
                                                }
                                                ResultPrice = ResultPrice + (ResultPrice * (decimal)PrintPriceCustomerFeePercentage / 100);

                                                ResultPrice = ResultPrice - (ResultPrice * (decimal)UserDiscountPercentage / 100);

                                                // HandlingCost is the marked-up price per unit or
                                                // per order. The Total fields and the running total
                                                // multiply it by quantity only for PerUnit. Example:
                                                // a PerUnit handling of 0.10 on 200 units adds 20 to
                                                // the total, and a one-off 15 adds 15.
                                                oi.OrderLogos[pos].HandlingCost = Utils.LinkRound(ResultPrice);
                                                if (oi.OrderLogos[pos].HandlingCostTypeCode != null && oi.OrderLogos[pos].HandlingCostTypeCode == "PerUnit")
                                                {
                                                    oi.OrderLogos[pos].CostTotalHandlingCost = (decimal)oi.OrderLogos[pos].CostHandlingCost * (decimal)oi.OrderedQuantity;
                                                    oi.OrderLogos[pos].TotalHandlingCost = (decimal)oi.OrderLogos[pos].HandlingCost * (decimal)oi.OrderedQuantity;
                                                    TotalAmount = TotalAmount + ((decimal)oi.OrderLogos[pos].HandlingCost * (decimal)oi.OrderedQuantity);
                                                }
                                                else
                                                {
                                                    oi.OrderLogos[pos].CostTotalHandlingCost = oi.OrderLogos[pos].CostHandlingCost;
                                                    oi.OrderLogos[pos].TotalHandlingCost = oi.OrderLogos[pos].HandlingCost;
                                                    TotalAmount = TotalAmount + (decimal)oi.OrderLogos[pos].HandlingCost;
                                                }

                                            }
                                            // Tool cost follows the same one-off steps as screen
                                            // and setup charges, including fixed-logo spreading
                                            // and the user discount.
                                            if (PrintPrice.ToolCost != null && PrintPrice.ToolCost > 0)
                                            {
                                                ResultPrice = (decimal)PrintPrice.ToolCost;
                                                if (TotalQuantityForFixedLogoPrintCost && oi.ProductionLineOrderedQuantityForFixedLogoProducts2 > 0)
                                                {
                                                    ResultPrice = (ResultPrice / (decimal)oi.ProductionLineOrderedQuantityForFixedLogoProducts2) * (decimal)oi.OrderedQuantity;
                                                    ResultPrice = Math.Round(ResultPrice, 2);
                                                }
                                                oi.OrderLogos[pos].CostToolCost = ResultPrice;
                                                oi.OrderItemProfit.CostPriceAmount = oi.OrderItemProfit.CostPriceAmount + ResultPrice;
                                                oi.OrderItemProfit.SupplierProfitAmount = oi.OrderItemProfit.SupplierProfitAmount + (ResultPrice * (decimal)PrintPriceSupplierProfitPercentage / 100);
                                                ResultPrice = ResultPrice + (ResultPrice * (decimal)PrintPriceSupplierProfitPercentage / 100);
                                                oi.OrderItemProfit.EvraFenCommissionAmount = oi.OrderItemProfit.EvraFenCommissionAmount + (ResultPrice * (decimal)PrintPriceEvraFenCommissionPercentage / 100);
                                                ResultPrice = ResultPrice + (ResultPrice * (decimal)PrintPriceEvraFenCommissionPercentage / 100);
                                                if (oi.OrderItemProfit.PrintPriceParentCustomerFeePercentage != null)
                                                {
                                                    oi.OrderItemProfit.ParentCustomerFeeAmount = oi.OrderItemProfit.ParentCustomerFeeAmount + (ResultPrice * (decimal)PrintPriceParentCustomerFeePercentage / 100);
                                                }
                                                ResultPrice = ResultPrice + (ResultPrice * (decimal)PrintPriceParentCustomerFeePercentage / 100);
                                                oi.OrderItemProfit.CustomerFeeAmount = oi.OrderItemProfit.CustomerFeeAmount + (ResultPrice * (decimal)PrintPriceCustomerFeePercentage / 100);
                                                ResultPrice = ResultPrice + (ResultPrice * (decimal)PrintPriceCustomerFeePercentage / 100);

                                                ResultPrice = ResultPrice - (ResultPrice * (decimal)UserDiscountPercentage / 100);

                                                oi.OrderLogos[pos].ToolCost = Utils.LinkRound(ResultPrice);
                                                TotalAmount = TotalAmount + (decimal)oi.OrderLogos[pos].ToolCost;
                                            }
                                        }
                                    }
                                }
                            }
                            // Additional costs are priced with the product's percentages, not the
                            // logo tier's, and take only the user discount.
                            for (int pos = 0; pos < oi.ProductAdditionalCosts.Count; pos++)
                            {
                                ResultPrice = 0;
                                string CostTypeCode = oi.ProductAdditionalCosts[pos].CostTypeCode;

                                // A cost is priced either from its own Price, when it has no
                                // options, or from its first option's Price. Anything else leaves
                                // ResultPrice at 0, and CurrentOrdPrice then becomes 0.
                                if ((oi.ProductAdditionalCosts[pos].ProductAdditionalCostOptions == null && oi.ProductAdditionalCosts[pos].Price != null) || (oi.ProductAdditionalCosts[pos].ProductAdditionalCostOptions != null && oi.ProductAdditionalCosts[pos].ProductAdditionalCostOptions.Count > 0 && oi.ProductAdditionalCosts[pos].ProductAdditionalCostOptions[0].Price != null))
                                {
                                    if (oi.ProductAdditionalCosts[pos].ProductAdditionalCostOptions == null && oi.ProductAdditionalCosts[pos].Price != null)
                                    {
                                        ResultPrice = (decimal)oi.ProductAdditionalCosts[pos].Price;
                                        oi.ProductAdditionalCosts[pos].CostPrice = ResultPrice;
                                    }
                                    else
                                    {
                                        ResultPrice = (decimal)oi.ProductAdditionalCosts[pos].ProductAdditionalCostOptions[0].Price;
                                        oi.ProductAdditionalCosts[pos].ProductAdditionalCostOptions[0].CostPrice = ResultPrice;
                                    }
                                    // The cost amount depends on the type. PerOrder counts once,
                                    // PerUnit times quantity, and PerKg times total weight, which
                                    // is quantity × UnitWeight / PiecesPerUnit. Example: price 2,
                                    // quantity 100, UnitWeight 0.5 and PiecesPerUnit 10 give 100 ×
                                    // 0.5 / 10 × 2 = 10. PerKg is skipped when PiecesPerUnit is
                                    // not positive.
                                    if (CostTypeCode == "PerOrder")
                                    {
                                        oi.OrderItemProfit.CostPriceAmount = oi.OrderItemProfit.CostPriceAmount + ResultPrice;
                                    }
                                    else if (CostTypeCode == "PerUnit")
                                    {
                                        oi.OrderItemProfit.CostPriceAmount = oi.OrderItemProfit.CostPriceAmount + ((decimal)oi.OrderedQuantity * ResultPrice);
                                    }
                                    else if (CostTypeCode == "PerKg" && oi.PiecesPerUnit > 0)
                                    {
                                        oi.OrderItemProfit.CostPriceAmount = oi.OrderItemProfit.CostPriceAmount + ((Convert.ToDecimal((decimal)oi.OrderedQuantity * Convert.ToDecimal((double)oi.UnitWeight))) / (decimal)oi.PiecesPerUnit * ResultPrice);
                                    }
                                    // Supplier profit uses the product's supplier profit
                                    // percentage and the same quantity basis as the cost amount.
                                    if (CostTypeCode == "PerOrder")
                                    {
                                        oi.OrderItemProfit.SupplierProfitAmount = oi.OrderItemProfit.SupplierProfitAmount + (ResultPrice * (decimal)ProductSupplierProfitPercentage / 100);
                                    }
                                    else if (CostTypeCode == "PerUnit")
                                    {
                                        oi.OrderItemProfit.SupplierProfitAmount = oi.OrderItemProfit.SupplierProfitAmount + ((decimal)oi.OrderedQuantity * ResultPrice * (decimal)ProductSupplierProfitPercentage / 100);
                                    }
                                    else if (CostTypeCode == "PerKg" && oi.PiecesPerUnit > 0)
                                    {
                                        oi.OrderItemProfit.SupplierProfitAmount = oi.OrderItemProfit.SupplierProfitAmount + ((Convert.ToDecimal((decimal)oi.OrderedQuantity * Convert.ToDecimal((double)oi.UnitWeight))) / (decimal)oi.PiecesPerUnit * ResultPrice * (decimal)ProductSupplierProfitPercentage / 100);
                                    }
                                    ResultPrice = ResultPrice + (ResultPrice * (decimal)ProductSupplierProfitPercentage / 100);

                                    if (CostTypeCode == "PerOrder")
                                    {
                                        oi.OrderItemProfit.EvraFenCommissionAmount = oi.OrderItemProfit.EvraFenCommissionAmount + (ResultPrice * (decimal)ProductEvraFenCommissionPercentage / 100);
                                    }
                                    else if (CostTypeCode == "PerUnit")
                                    {
                                        oi.OrderItemProfit.EvraFenCommissionAmount = oi.OrderItemProfit.EvraFenCommissionAmount + ((decimal)oi.OrderedQuantity * ResultPrice * (decimal)ProductEvraFenCommissionPercentage / 100);
                                    }
                                    else if (CostTypeCode == "PerKg" && oi.PiecesPerUnit > 0)
                                    {
                                        oi.OrderItemProfit.EvraFenCommissionAmount = oi.OrderItemProfit.EvraFenCommissionAmount + ((Convert.ToDecimal((decimal)oi.OrderedQuantity * Convert.ToDecimal((double)oi.UnitWeight))) / (decimal)oi.PiecesPerUnit * ResultPrice * (decimal)ProductEvraFenCommissionPercentage / 100);
                                    }
                                    ResultPrice = ResultPrice + (ResultPrice * (decimal)ProductEvraFenCommissionPercentage / 100);

                                    // The parent fee amount is added only when the product's
                                    // parent percentage was set. The price step after it applies
                                    // the parent percentage, which is 0 when the fee does not
                                    // apply.
                                    if (oi.OrderItemProfit.ProductPriceParentCustomerFeePercentage != null)
                                    {
                                        if (CostTypeCode == "PerOrder")
                                        {
                                            oi.OrderItemProfit.ParentCustomerFeeAmount = oi.OrderItemProfit.ParentCustomerFeeAmount + (ResultPrice * (decimal)ParentProductCustomerFeePercentage / 100);
                                        }
                                        else if (CostTypeCode == "PerUnit")
                                        {
                                            oi.OrderItemProfit.ParentCustomerFeeAmount = oi.OrderItemProfit.ParentCustomerFeeAmount + ((decimal)oi.OrderedQuantity * ResultPrice * (decimal)ParentProductCustomerFeePercentage / 100);
                                        }
                                        else if (CostTypeCode == "PerKg" && oi.PiecesPerUnit > 0)
                                        {
                                            oi.OrderItemProfit.ParentCustomerFeeAmount = oi.OrderItemProfit.ParentCustomerFeeAmount + ((Convert.ToDecimal((decimal)oi.OrderedQuantity * Convert.ToDecimal((double)oi.UnitWeight))) / (decimal)oi.PiecesPerUnit * ResultPrice * (decimal)ParentProductCustomerFeePercentage / 100);
                                        }
                                    }
                                    ResultPrice = ResultPrice + (ResultPrice * (decimal)ParentProductCustomerFeePercentage / 100);
                                    if (CostTypeCode == "PerOrder")
                                    {
                                        oi.OrderItemProfit.CustomerFeeAmount = oi.OrderItemProfit.CustomerFeeAmount + (ResultPrice * (decimal)ProductCustomerFeePercentage / 100);
                                    }
                                    else if (CostTypeCode == "PerUnit")
                                    {
                                        oi.OrderItemProfit.CustomerFeeAmount = oi.OrderItemProfit.CustomerFeeAmount + ((decimal)oi.OrderedQuantity * ResultPrice * (decimal)ProductCustomerFeePercentage / 100);
                                    }
                                    else if (CostTypeCode == "PerKg" && oi.PiecesPerUnit > 0)
                                    {
                                        oi.OrderItemProfit.CustomerFeeAmount = oi.OrderItemProfit.CustomerFeeAmount + ((Convert.ToDecimal((decimal)oi.OrderedQuantity * Convert.ToDecimal((double)oi.UnitWeight))) / (decimal)oi.PiecesPerUnit * ResultPrice * (decimal)ProductCustomerFeePercentage / 100);
                                    }
                                    ResultPrice = ResultPrice + (ResultPrice * (decimal)ProductCustomerFeePercentage / 100);

                                    // Only the user discount is taken off; the production-line and
                                    // item discounts are not applied to additional costs.
                                    ResultPrice = ResultPrice - (ResultPrice * (decimal)UserDiscountPercentage / 100);

                                    ResultPrice = (decimal)Utils.LinkRound(ResultPrice);

                                    // The marked-up, rounded price replaces the stored Price, on
                                    // the cost or on its first option. The unmarked price stays in
                                    // CostPrice.
                                    if ((oi.ProductAdditionalCosts[pos].ProductAdditionalCostOptions == null && oi.ProductAdditionalCosts[pos].Price != null))//Single type
                                    {
                                        oi.ProductAdditionalCosts[pos].Price = ResultPrice;
                                    }
                                    else//option type
                                    {
                                        oi.ProductAdditionalCosts[pos].ProductAdditionalCostOptions[0].Price = ResultPrice;
                                    }
                                }

                                // CurrentOrdPrice is the charge for the whole item, and it is also
                                // added to the total. A zero price sets it to 0. A nonzero price
                                // with an unknown type, or PerKg without positive PiecesPerUnit,
                                // leaves it unset and adds nothing to the total.
                                if (ResultPrice != 0)
                                {
                                    decimal ResultTotalPrice = 0;
                                    if (CostTypeCode == "PerOrder")
                                    {
                                        ResultTotalPrice = ResultPrice;
                                        oi.ProductAdditionalCosts[pos].CurrentOrdPrice = ResultTotalPrice;
                                        TotalAmount = TotalAmount + ResultTotalPrice;
                                    }
                                    else if (CostTypeCode == "PerUnit")
                                    {
                                        ResultTotalPrice = ResultPrice * (decimal)oi.OrderedQuantity;
                                        oi.ProductAdditionalCosts[pos].CurrentOrdPrice = ResultTotalPrice;
                                        TotalAmount = TotalAmount + ResultTotalPrice;
                                    }
                                    else if (CostTypeCode == "PerKg" && oi.PiecesPerUnit > 0)
                                    {
                                        // PerKg charge = price × quantity × UnitWeight /
                                        // PiecesPerUnit, passed through LinkRound. Example: 2 ×
                                        // 100 × 0.5 / 10 = 10.
                                        ResultTotalPrice = ((ResultPrice * (decimal)oi.OrderedQuantity) * Convert.ToDecimal((double)oi.UnitWeight)) / (decimal)oi.PiecesPerUnit;
                                        ResultTotalPrice = (decimal)Utils.LinkRound(ResultTotalPrice);
                                        oi.ProductAdditionalCosts[pos].CurrentOrdPrice = ResultTotalPrice;
                                        TotalAmount = TotalAmount + ResultTotalPrice;
                                    }
                                }
                                else
                                {
                                    oi.ProductAdditionalCosts[pos].CurrentOrdPrice = 0;
                                }
                            }

                            // Governmental costs are charged at their stored Price with no markup
                            // and no discount. Only costs with their own Price count; anything
                            // else gives CurrentOrdPrice 0.
                            if (oi.ProductGovernmentalCosts != null)
                            {
                                for (int pos = 0; pos < oi.ProductGovernmentalCosts.Count; pos++)
                                {
                                    ResultPrice = 0;
                                    string CostTypeCode = oi.ProductGovernmentalCosts[pos].CostTypeCode;
                                    if ((oi.ProductGovernmentalCosts[pos].Price != null))//Single type
                                    {
                                        ResultPrice = (decimal)oi.ProductGovernmentalCosts[pos].Price;
                                    }
                                    if (ResultPrice != 0)
                                    {
                                        decimal ResultTotalPrice = 0;
                                        if (CostTypeCode == "PerOrder")
                                        {
                                            ResultTotalPrice = ResultPrice;
                                            oi.ProductGovernmentalCosts[pos].CurrentOrdPrice = ResultTotalPrice;
                                            TotalAmount = TotalAmount + ResultTotalPrice;
                                        }
                                        else if (CostTypeCode == "PerUnit")
                                        {
                                            ResultTotalPrice = ResultPrice * (decimal)oi.OrderedQuantity;
                                            oi.ProductGovernmentalCosts[pos].CurrentOrdPrice = ResultTotalPrice;
                                            TotalAmount = TotalAmount + ResultTotalPrice;
                                        }
                                        else if (CostTypeCode == "PerKg" && oi.PiecesPerUnit > 0)
                                        {
                                            ResultTotalPrice = ((ResultPrice * (decimal)oi.OrderedQuantity) * Convert.ToDecimal((double)oi.UnitWeight)) / (decimal)oi.PiecesPerUnit;
                                            ResultTotalPrice = (decimal)Utils.LinkRound(ResultTotalPrice);
                                            oi.ProductGovernmentalCosts[pos].CurrentOrdPrice = ResultTotalPrice;
                                            TotalAmount = TotalAmount + ResultTotalPrice;
                                        }
                                        else if (CostTypeCode == "PerKg")
                                        {
                                            // A PerKg governmental cost on a product without
                                            // positive PiecesPerUnit is recorded as 0 instead of
                                            // being left unset.
                                            oi.ProductGovernmentalCosts[pos].CurrentOrdPrice = 0;
                                        }
                                    }
                                    else
                                    {
                                        oi.ProductGovernmentalCosts[pos].CurrentOrdPrice = 0;
                                    }
                                }
                            }
                        }
                    }

                }
                #endregion
                // For a rejected item the supplier profit, commission and customer fee amounts are
                // set to 0. A parent fee amount is zeroed only if it exists. CostPriceAmount and
                // TotalAmount are left unchanged.
                if(oi.isRejected == true)
                {
                    oi.OrderItemProfit.SupplierProfitAmount = (decimal)0;
                    oi.OrderItemProfit.EvraFenCommissionAmount = (decimal)0;
                    if(oi.OrderItemProfit.ParentCustomerFeeAmount != null)
                        oi.OrderItemProfit.ParentCustomerFeeAmount = (decimal)0;
                    oi.OrderItemProfit.CustomerFeeAmount = (decimal)0;
                }
                #endregion
                // Both amounts start from the full total, which includes transport, shipping fee
                // and custom fee. The second then has only the transport part removed.
                oi.OrderItemAmount = TotalAmount;
                oi.OrderItemAmountWithoutTransportationCost = TotalAmount;
                // Uses the same priority as the transport selection above but subtracts only the
                // transport costs, so shipping and custom fees remain. Example: product 100,
                // transport 20 and shipping fee 5 give a total of 125 and 105 without transport.
                if (oi.UpdatedTransportationCost != null && oi.UpdatedTransportationCost >= 0 && oi.AdditionalTransporationCost != null && oi.AdditionalTransporationCost > 0)
                {
                    TransportCost = (decimal)oi.UpdatedTransportationCost + (decimal)oi.AdditionalTransporationCost;
                    oi.OrderItemAmountWithoutTransportationCost = oi.OrderItemAmountWithoutTransportationCost - TransportCost;
                }
                else if (oi.OrderItemTransportationCost != null && oi.OrderItemTransportationCost > 0 && oi.AdditionalTransporationCost != null && oi.AdditionalTransporationCost > 0)
                {
                    TransportCost = (decimal)oi.OrderItemTransportationCost + (decimal)oi.AdditionalTransporationCost;
                    oi.OrderItemAmountWithoutTransportationCost = oi.OrderItemAmountWithoutTransportationCost - TransportCost;
                }
                else
                {
                    if (oi.UpdatedTransportationCost != null && oi.UpdatedTransportationCost >= 0)
                    {
                        oi.OrderItemAmountWithoutTransportationCost = oi.OrderItemAmountWithoutTransportationCost - (decimal)oi.UpdatedTransportationCost;
                    }
                    else if (oi.OrderItemTransportationCost != null && oi.OrderItemTransportationCost > 0)
                    {
                        oi.OrderItemAmountWithoutTransportationCost = oi.OrderItemAmountWithoutTransportationCost - (decimal)oi.OrderItemTransportationCost;
                    }
                    else if ((oi.OrderItemTransportationCost == null || oi.OrderItemTransportationCost == 0) && (oi.UpdatedTransportationCost == null || oi.UpdatedTransportationCost == 0) && oi.AdditionalTransporationCost > 0)
                    {
                        oi.OrderItemAmountWithoutTransportationCost = oi.OrderItemAmountWithoutTransportationCost - (decimal)oi.AdditionalTransporationCost;
                    }

                }
                // These VAT fields start equal to their net amounts and stay so when no positive
                // VAT percentage is given.
                oi.OrderItemAmountWithoutTransportationCostWithVAT = oi.OrderItemAmountWithoutTransportationCost;
                // The handling variant is the full total plus the transport handling cost, which
                // was never part of TotalAmount.
                oi.OrderItemAmountWithHandlingWithVAT = oi.OrderItemAmountWithVAT = oi.OrderItemAmount;
                if (oi.OrderItemTransportationHandlingCost != null)
                {
                    oi.OrderItemAmountWithHandlingWithVAT = oi.OrderItemAmountWithHandlingWithVAT + oi.OrderItemTransportationHandlingCost;
                }
                // Each VAT total is net × (1 + VAT / 100), rounded to three decimals, formatted
                // with two decimals and parsed back to decimal. Example: 10.01 at 21% gives
                // 12.1121, then 12.112, then "12.11", then 12.11.
                if (VATPercentage != null && VATPercentage > 0.0)
                {
                    oi.OrderItemAmountWithVAT = oi.OrderItemAmount + (oi.OrderItemAmount == null ? (decimal?)0 : oi.OrderItemAmount * (decimal)VATPercentage / VATConstant);
                    var tempTotalAmountWithVAT = System.Math.Round(oi.OrderItemAmountWithVAT.Value, 3);
                    string strConvertTotalAmountWithVAT = string.Format("{0:0.00}", tempTotalAmountWithVAT);
                    oi.OrderItemAmountWithVAT = Convert.ToDecimal(strConvertTotalAmountWithVAT);
                    // The transport-free amount gets the same VAT calculation and two-step
                    // rounding.
                    oi.OrderItemAmountWithoutTransportationCostWithVAT = oi.OrderItemAmountWithoutTransportationCost + (oi.OrderItemAmountWithoutTransportationCost == null ? (decimal?)0 : oi.OrderItemAmountWithoutTransportationCost * (decimal)VATPercentage / VATConstant);
                    var tempTotalAmountWithoutTCostWithVAT = System.Math.Round(oi.OrderItemAmountWithoutTransportationCostWithVAT.Value, 3);
                    string strConverttempTotalAmountWithoutTCostWithVAT = string.Format("{0:0.00}", tempTotalAmountWithoutTCostWithVAT);
                    oi.OrderItemAmountWithoutTransportationCostWithVAT = Convert.ToDecimal(strConverttempTotalAmountWithoutTCostWithVAT);
                    // The handling-inclusive amount is taxed as a whole, transport handling cost
                    // included, with the same rounding steps.
                    oi.OrderItemAmountWithHandlingWithVAT = oi.OrderItemAmountWithHandlingWithVAT + (oi.OrderItemAmountWithHandlingWithVAT == null ? (decimal?)0 : oi.OrderItemAmountWithHandlingWithVAT * (decimal)VATPercentage / VATConstant);
                    var tempTotalAmountWithoutTHCostWithVAT = System.Math.Round(oi.OrderItemAmountWithHandlingWithVAT.Value, 3);
                    string strConverttempTotalAmountWithoutTHCostWithVAT = string.Format("{0:0.00}", tempTotalAmountWithoutTHCostWithVAT);
                    oi.OrderItemAmountWithHandlingWithVAT = Convert.ToDecimal(strConverttempTotalAmountWithoutTHCostWithVAT);

                }
                // The item is added only after it is fully priced, so later items see its logos
                // and ProductName in the duplicate charge check.
                ResultOrderItems.Add(oi);
            }
            // Returns one priced item for each row of rowsOrderItems, in the same order.
            return ResultOrderItems;
        }
    }
}
