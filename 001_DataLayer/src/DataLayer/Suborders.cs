/*
 * Builds suborder models from database rows, one per row of the suborder set, and fills each one's
 * order items by handing that suborder's item rows, with all the related row sets, to OrderItems.
 * After the items are built, the full path totals them into the suborder's weight, transport cost
 * and amounts, and adds VAT when a percentage is given. The simple path copies only the suborder
 * ID and builds a reduced item list. Nothing is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DataLayer
{
    public class Suborders : BaseClass
    {
        public Suborders()
            : base()
        {

        }

        /// <summary>
        /// Each argument after the row sets is passed through to OrderItems unchanged, so the
        /// per-item pricing depends on them, while VATPercentage is also used here for the suborder
        /// totals.
        /// </summary>
        public List<Models.Suborder> ProcessOrderDataRows(
            IEnumerable<DataRow> rowsSuborders,
            IEnumerable<DataRow> rowsOrderItems,
            IEnumerable<DataRow> rowsProductProperties,
            IEnumerable<DataRow> rowsProductOptions,
            IEnumerable<DataRow> rowsProductAdditionalCosts,
            IEnumerable<DataRow> rowsProductAdditionalCostsOptions,
            IEnumerable<DataRow> rowsProductGovernmentalCosts,
            IEnumerable<DataRow> rowsOrderLogos,
            IEnumerable<DataRow> rowsOrderLogoColors,
            IEnumerable<DataRow> rowsOrderItemFiles,
            IEnumerable<DataRow> rowsProductionLines,
            IEnumerable<DataRow> rowsProductionLinePrices,
            IEnumerable<DataRow> rowsProductionLinePrintPrices,
            IEnumerable<DataRow> rowsProductionLinePriceSupplierProfits,
            IEnumerable<DataRow> rowsProductionLinePriceEvraFenCommissions,
            IEnumerable<DataRow> rowsProductionLinePriceCustomerFees,
            IEnumerable<DataRow> rowsOrderItemStates,
            IEnumerable<DataRow> rowsOrderItemStateOptions,
            int? ParentCustomerID,
            int CustomerID,
            Models.SupplierProfit GlobalSupplierProfit,
            Models.EvraFenCommission GlobalEvraFenCommission,
            Models.CustomerFee ParentGlobalCustomerFee,
            Models.CustomerFee GlobalCustomerFee,
            double? VATPercentage,
            int? CustomerSupplierID,
            bool isOrdersSearch,
            int PaymentTypeID,
            int OrderStatusID,
            double? UserDiscountPercentage)

        {

            // Divisor that turns VATPercentage into a fraction, e.g. 21 becomes 0.21 in the VAT
            // steps below.
            int temp_Percentage = 100;

            List<Models.Suborder> l = new List<Models.Suborder>();

            foreach (DataRow dr in rowsSuborders)
            {
                // Money columns that are DBNull become 0, text and ID columns become null, and a
                // missing pickup flag becomes false, so the totals below never start from a null
                // base.
                Models.Suborder subo = new Models.Suborder
                {
                    SuborderID = (int)dr["SuborderID"],
                    OrderID = (int)dr["OrderID"],
                    SuborderNumber = dr["SuborderNumber"].ToString(),
                    DeliveryDate = (DateTime)dr["DeliveryDate"],
                    SupplierID = (dr["SupplierID"] == DBNull.Value ? (int?)null : (int?)dr["SupplierID"]),
                    SupplierName = (dr["SupplierName"] == DBNull.Value ? null : dr["SupplierName"].ToString()),
                    SuborderTransportationCost = (dr["TransportationCost"] == DBNull.Value ? 0.0M : (decimal)dr["TransportationCost"]),
                    SuborderTransportationBasicCost = (dr["TransportationBasicCost"] == DBNull.Value ? 0.0M : (decimal)dr["TransportationBasicCost"]),
                    SuborderTransportationHandlingCost = (dr["TransportationHandlingCost"] == DBNull.Value ? 0.0M : (decimal)dr["TransportationHandlingCost"]),
                    SuborderTransportationOriginalHandlingCostWithVAT = (dr["TransportationOriginalHandlingCost"] == DBNull.Value ? 0.0M : (decimal)dr["TransportationOriginalHandlingCost"]),
                    TransportationOrganisation = (dr["TransportationOrganisation"] == DBNull.Value ? null : dr["TransportationOrganisation"].ToString()),
                    WarehouseID = (dr["WarehouseID"] == DBNull.Value ? (int?)null : (int?)dr["WarehouseID"]),
                    WarehouseCountry = (dr["WarehouseCountry"] == DBNull.Value ? null : dr["WarehouseCountry"].ToString()),
                    IsPickupatWarehouse = (dr["IsPickupatWarehouse"] == DBNull.Value ? false : (bool?)dr["IsPickupatWarehouse"]),
                    TransportationOriginCountryCode = (dr["TransportationOriginCountryCode"] == DBNull.Value ? null : dr["TransportationOriginCountryCode"].ToString())
                };
                // Only the three database values are rounded here; the per-item additional
                // transport cost added further down is added after this rounding.
                subo.SuborderTransportationCost = Utils.LinkRound(subo.SuborderTransportationCost);
                subo.SuborderTransportationBasicCost = Utils.LinkRound(subo.SuborderTransportationBasicCost);
                subo.SuborderTransportationHandlingCost = Utils.LinkRound(subo.SuborderTransportationHandlingCost);
                // If the row's table has no OrderNotificationID column, the indexer throws and the
                // catch leaves IsNotificationSent at its default.
                try
                {
                    subo.IsNotificationSent = !(dr["OrderNotificationID"] == DBNull.Value);
                }
                catch
                {

                }

                // Only the item rows whose SuborderID equals this suborder's are passed;
                // Field<int?> turns DBNull into null, so item rows with no SuborderID never match
                // any suborder.
                subo.OrderItems = new OrderItems().ProcessOrderDataRows(
                    rowsOrderItems.Where(x => x.Field<int?>("SuborderID") == subo.SuborderID),
                    rowsProductProperties,
                    rowsProductOptions,
                    rowsProductAdditionalCosts,
                    rowsProductAdditionalCostsOptions,
                    rowsProductGovernmentalCosts,
                    rowsOrderLogos,
                    rowsOrderLogoColors,
                    rowsOrderItemFiles,
                    rowsProductionLines,
                    rowsProductionLinePrices,
                    rowsProductionLinePrintPrices,
                    rowsProductionLinePriceSupplierProfits,
                    rowsProductionLinePriceEvraFenCommissions,
                    rowsProductionLinePriceCustomerFees,
                    rowsOrderItemStates,
                    rowsOrderItemStateOptions,
                    ParentCustomerID,
                    CustomerID,
                    GlobalSupplierProfit,
                    GlobalEvraFenCommission,
                    ParentGlobalCustomerFee,
                    GlobalCustomerFee,
                    VATPercentage,
                    CustomerSupplierID,
                    PaymentTypeID,
                    OrderStatusID,
                    UserDiscountPercentage
                    );

                // Weight is recomputed from the items: ordered quantity times unit weight divided
                // by pieces per unit. For example, 500 ordered, unit weight 2.5 and 100 pieces per
                // unit add 12.5. The quantity and unit weight must hold values whenever pieces per
                // unit is set, because .Value is read on them.
                subo.SuborderWeight = 0.0;
                foreach (Models.OrderItem oi in subo.OrderItems)
                {
                    // A null or non-positive PiecesPerUnit makes this comparison false, so that
                    // item adds no weight and no division by zero happens.
                    if (oi.PiecesPerUnit > 0)
                    {
                        subo.SuborderWeight += Convert.ToDouble(oi.OrderedQuantity.Value * Convert.ToDecimal(oi.UnitWeight.Value) / (decimal)oi.PiecesPerUnit.Value);
                    }
                }

                // The flag is true only when a handling cost is set and the items' own handling
                // costs add up to less than it. For example, a suborder handling cost of 15 with
                // items totalling 12 sets it true.
                subo.isSuborderTransportationHandlingCostBelowMininum = false;
                if (subo.SuborderTransportationHandlingCost > 0)
                {
                    // Sum over nullable decimals skips nulls and gives 0 for no items, so the
                    // .Value on the next line always has a value.
                    decimal? totalOrderItemTransportationHandlingCost = subo.OrderItems.Select(oi => oi.OrderItemTransportationHandlingCost).Sum();
                    decimal totalOrderItemTransportationHandlingCost_ = totalOrderItemTransportationHandlingCost.Value;
                    subo.isSuborderTransportationHandlingCostBelowMininum = (totalOrderItemTransportationHandlingCost_ < subo.SuborderTransportationHandlingCost);
                }

                // This order matters: the items' additional transport costs are added to the
                // transport cost first, so the amount with transport on the next lines already
                // includes them.
                subo.SuborderTransportationCost = subo.SuborderTransportationCost + subo.OrderItems.Select(oi => oi.AdditionalTransporationCost).Sum();
                subo.SuborderAmountWithoutTransportationCost = subo.OrderItems.Select(oi => oi.OrderItemAmountWithoutTransportationCost).Sum();
                subo.SuborderAmountWithTransportationCost = subo.SuborderAmountWithoutTransportationCost + subo.SuborderTransportationCost;

                // Without a VAT percentage, the "with VAT" values equal the net values set here.
                subo.SuborderTransportationHandlingCostWithVAT = subo.SuborderTransportationHandlingCost;
                subo.SuborderAmountWithTransportationCostAndVAT = subo.SuborderAmountWithTransportationCost;

                if (VATPercentage != null)
                {
                    // Adds VAT to the handling cost, e.g. 10 at 21 percent gives 10 + 10 × 21 /
                    // 100 = 12.10.
                    subo.SuborderTransportationHandlingCostWithVAT = subo.SuborderTransportationHandlingCostWithVAT + (subo.SuborderTransportationHandlingCostWithVAT * (decimal)VATPercentage) / temp_Percentage;

                    // The value is rounded to three places, formatted with two decimals and parsed
                    // back, giving two decimals, e.g. 12.3456 becomes 12.346, then "12.35", then
                    // 12.35. Formatting and parsing both use the current culture, so they agree on
                    // the decimal separator.
                    decimal Total_Trans_hand_Vat = Math.Round(subo.SuborderTransportationHandlingCostWithVAT.Value, 3);
                    string trans_hand_vat_percentage = String.Format("{0:0.00}", Total_Trans_hand_Vat);
                    subo.SuborderTransportationHandlingCostWithVAT = Convert.ToDecimal(trans_hand_vat_percentage);

                    // The original handling cost starts from the database value, which was not
                    // passed through LinkRound, and gets the same VAT and two-decimal treatment.
                    subo.SuborderTransportationOriginalHandlingCostWithVAT = subo.SuborderTransportationOriginalHandlingCostWithVAT + (subo.SuborderTransportationOriginalHandlingCostWithVAT * (decimal)VATPercentage) / temp_Percentage;

                    decimal Total_Trans_Orignal_HandlCost_Vat = Math.Round(subo.SuborderTransportationOriginalHandlingCostWithVAT.Value, 3);
                    string trans_orignal_handl_cost_vat = String.Format("{0:0.00}", Total_Trans_Orignal_HandlCost_Vat);
                    subo.SuborderTransportationOriginalHandlingCostWithVAT = Convert.ToDecimal(trans_orignal_handl_cost_vat);

                    // VAT here is added to the whole amount, items plus transport, not to the
                    // items alone.
                    subo.SuborderAmountWithTransportationCostAndVAT = subo.SuborderAmountWithTransportationCost + (subo.SuborderAmountWithTransportationCost * (decimal)VATPercentage) / temp_Percentage;

                    decimal Total_Amt_Vat = Math.Round(subo.SuborderAmountWithTransportationCostAndVAT.Value, 3);
                    string amount_vat_percentage = String.Format("{0:0.00}", Total_Amt_Vat);
                    subo.SuborderAmountWithTransportationCostAndVAT = Convert.ToDecimal(amount_vat_percentage);
                }


                l.Add(subo);
            }

            return l;
        }

        /// <summary>
        /// Lighter variant that fills only SuborderID and the item list, with no weight, cost,
        /// amount or VAT work.
        /// </summary>
        public List<Models.Suborder> ProcessSimpleOrderDataRows(
            IEnumerable<DataRow> rowsSuborders,
            IEnumerable<DataRow> rowsOrderItems)
        {
            List<Models.Suborder> l = new List<Models.Suborder>();

            Models.Suborder subo;
            foreach (DataRow dr in rowsSuborders)
            {
                subo = new Models.Suborder
                {
                    SuborderID = (int)dr["SuborderID"],

                    OrderItems = new OrderItems().ProcessSimpleOrderDataRows(
                        rowsOrderItems.Where(x => x.Field<int?>("SuborderID") == (int)dr["SuborderID"])
                        )
                };

                l.Add(subo);
            }

            return l;
        }
    }
}
