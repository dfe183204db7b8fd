/*
 * Groups models around production lines. ProductionLineDetails gathers one line's product,
 * supplier, dates, progress flags and nested order and total lists. ProductionLineOverview holds
 * per-product aggregates such as a line count and nearest and last dates, and ProductionLineStatus
 * carries a flag with an optional date and note. The per-customer percentage classes come in two
 * sets: one keyed by ProductionLinePriceID with no validation, and one keyed by ProductPriceID
 * that requires a customer and a non-negative percentage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    /// <summary>
    /// Progress is kept as pairs of a nullable flag and a nullable date, such as quantity reached,
    /// started, completed, paid and dispatched. Each flag and its date are separate properties, and
    /// nothing in this class keeps them consistent.
    /// </summary>
    public class ProductionLineDetails : BaseClass
    {
        public int? ProductID { get; set; }
        public string ProductName { get; set; }
        public string ProductIdManual { get; set; }   
        public int? SupplierID { get; set; }
        public string SupplierName { get; set; }
        public string ImageURL { get; set; }
        public int? DeliveryWeeksFrom { get; set; }
        public int? DeliveryWeeksTo { get; set; }
        public int? MinimumOrder { get; set; }
        public int? MinimumProductionOrder { get; set; }
        public int? ProductionLineID { get; set; }
        public DateTime? ProductionDate { get; set; }
        public DateTime? DeliveryDate { get; set; }
        public DateTime? ProductionLineCreationDate { get; set; }
        public int? OrderedQuantity { get; set; }
        public int? TotalOrderedQuantity { get; set; }     
        public bool? isProductionQuantityReached { get; set; }
        public DateTime? ProductionQuantityReachedDate { get; set; }
        public bool? isProductionDateReached { get; set; }
        public bool? isProductionStarted { get; set; }
        public DateTime? ProductionStartedDate { get; set; }
        public bool? isProductionCompleted { get; set; }
        public DateTime? ProductionCompletedDate { get; set; }
        public bool? isLocked { get; set; }
        public string DeliveryNotificationMessage { get; set; }
        public bool? DonotAllowJoinOrders { get; set; }
        public bool? isPaid { get; set; }
        public DateTime? PaidDate { get; set; }
        public bool? isDispatched { get; set; }
        public bool? isPartiallyDispatched { get; set; }
        public DateTime? DispatchedDate { get; set; }
        public double? DiscountPercentage { get; set; }
        public bool? isReadyToDispatch { get; set; }
        public bool? areAllAdvancedPaymentsReceived { get; set; }

        //if internal order
        public string InternalNote { get; set; }

        /// <summary>
        /// The nested lists are not initialized here and stay null until filled.
        /// </summary>
        public List<ProductionLineOrderDetails> Orders { get; set; }
        public List<ProductionLineTotal> ColorsSizesTotals { get; set; }
        public List<ProductionLinePropertyTotal> PropertiesTotals { get; set; }

        public string ProductionStartedNote { get; set; }
        public string ProductionCompletedNote { get; set; }
    }

    /// <summary>
    /// Unlike ProductPriceSupplierProfit below, this class has no Required or Range attributes, so
    /// a null customer or a negative percentage passes validation.
    /// </summary>
    public class ProductionLinePriceSupplierProfit : BaseClass
    {
        public int? ProductionLinePriceSupplierProfitID { get; set; }
        public int? ProductionLinePriceID { get; set; }
        public int? CustomerID { get; set; }
        public double? SupplierProfitPercentage { get; set; }
    }

    /// <summary>
    /// Same shape as the supplier-profit class, with a commission percentage in its place, and also
    /// without validation attributes.
    /// </summary>
    public class ProductionLinePriceEvraFenCommission : BaseClass
    {
        public int? ProductionLinePriceEvraFenCommissionID { get; set; }
        public int? ProductionLinePriceID { get; set; }
        public int? CustomerID { get; set; }
        public double? EvraFenCommissionPercentage { get; set; }
    }

    public class ProductionLinePriceCustomerFee : BaseClass
    {
        public int? ProductionLinePriceCustomerFeeID { get; set; }
        public int? ProductionLinePriceID { get; set; }
        public int? CustomerID { get; set; }
        public double? CustomerFeePercentage { get; set; }
    }

    /// <summary>
    /// ProductIdManual is capped at 100 characters here, while the same property on
    /// ProductionLineDetails has no limit.
    /// </summary>
    public class ProductionLineOverview : BaseClass
    {
        public int? ProductID { get; set; }
        public string ProductName { get; set; }
        [StringLength(100)]
        public string ProductIdManual { get; set; }
        public int? SupplierID { get; set; }
        public string SupplierName { get; set; }
        public string ImageURL { get; set; }
        public int? DeliveryWeeksFrom { get; set; }
        public int? DeliveryWeeksTo { get; set; }
        public int? MinimumOrder { get; set; }
        public int? MinimumProductionOrder { get; set; }
        public int? NumberOfProductionLines { get; set; }
        public int? TotalOrderedQuantity { get; set; }
        public DateTime? NearestProductionDate { get; set; }
        public DateTime? LastProductionDate { get; set; }
        public DateTime? NearestDeliveryDate { get; set; }
        public DateTime? LastDeliveryDate { get; set; }
        public int? TotalItemsCount { get; set; }

    }

    /// <summary>
    /// Status is a non-nullable bool, so it reads false when not supplied; Date and Note are
    /// optional.
    /// </summary>
    public class ProductionLineStatus
    {
        [Required]
        public bool Status { get; set; }

        public DateTime? Date { get; set; }

        public string Note { get; set; }
    }

    public class ProductPriceEvraFenCommission : BaseClass
    {
        public int? ProductPriceEvraFenCommissionID { get; set; }
        public int? ProductPriceID { get; set; }
        [Required]
        public int? CustomerID { get; set; }
        public string CustomerName { get; set; }
        /// <summary>
        /// A null percentage fails Required and a negative one fails Range; there is no practical
        /// upper bound, since the maximum is Double.MaxValue.
        /// </summary>
        [Required]
        [Range(0, Double.MaxValue)]
        public double? EvraFenCommissionPercentage { get; set; }
    }

    /// <summary>
    /// Validated counterpart of ProductionLinePriceSupplierProfit, keyed by ProductPriceID and also
    /// carrying a CustomerName.
    /// </summary>
    public class ProductPriceSupplierProfit : BaseClass
    {
        public int? ProductPriceSupplierProfitID { get; set; }
        public int? ProductPriceID { get; set; }
        [Required]
        public int? CustomerID { get; set; }
        public string CustomerName { get; set; }
        [Required]
        [Range(0, Double.MaxValue)]
        public double? SupplierProfitPercentage { get; set; }
    }
}
