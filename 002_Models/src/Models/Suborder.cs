/*
 * Holds one suborder of an order, linked by OrderID and optionally to a supplier and a warehouse.
 * It carries the weight, amounts, transportation cost parts, pickup and notification flags, and
 * its order items.
 */
using Models;
using System;
using System.Collections.Generic;

namespace Models
{
    public class Suborder
    {
        //Properties
        public int SuborderID { get; set; }
        /// <summary>
        /// Like SuborderID, OrderID and DeliveryDate are non-nullable, so an unset instance reads 0
        /// and DateTime.MinValue rather than null.
        /// </summary>
        public int OrderID { get; set; }
        public string SuborderNumber { get; set; }
        public DateTime DeliveryDate { get; set; }
        public int? SupplierID { get; set; }
        public string SupplierName { get; set; }
        public double? SuborderWeight { get; set; }
        /// <summary>
        /// Each amount and cost part is stored on its own, and this class computes none of them, so
        /// the totals agree only if they are assigned consistently.
        /// </summary>
        public decimal? SuborderAmountWithoutTransportationCost { get; set; }
        public decimal? SuborderTransportationCost { get; set; }
        public decimal? SuborderTransportationBasicCost { get; set; }
        public decimal? SuborderTransportationHandlingCost { get; set; }
        public bool? isSuborderTransportationHandlingCostBelowMininum { get; set; }
        public decimal? SuborderTransportationHandlingCostWithVAT { get; set; }
        public decimal? SuborderTransportationOriginalHandlingCostWithVAT { get; set; }
        public decimal? SuborderAmountWithTransportationCost { get; set; }
        public decimal? SuborderAmountWithTransportationCostAndVAT { get; set; }

        public string TransportationOrganisation { get; set; }

        public int? WarehouseID { get; set; }
        public string WarehouseCountry { get; set; }
        public bool? IsPickupatWarehouse { get; set; }
        public string TransportationOriginCountryCode { get; set; }
        public bool? IsNotificationSent { get; set; }
        public List<OrderItem> OrderItems { get; set; }

    }
}
