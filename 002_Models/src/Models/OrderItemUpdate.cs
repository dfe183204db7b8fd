using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class OrderItemUpdate : BaseClass // This has been updated according to the order confirmation API, reference it from there to find more about the params
    {
        [Required]
        public int OrderItemID { get; set; }
        [Required]
        [Range(1, int.MaxValue)]
        public int? OrderedQuantity { get; set; }
        [Range(0.00, double.MaxValue)]
        public double? DiscountPercentage { get; set; }
        public int? ProductColorID { get; set; }
        public int? ProductSizeID { get; set; }
        public decimal? OrderItemTransportationCost { get; set; }
        public decimal? OrderItemTransportationHandlingCost { get; set; }
        public decimal? AdjustedProductPrice { get; set; }
        public bool? IsQuantityLowered { get; set; }
        public bool? IsOrderItemUpdated { get; set; }
        public bool? IsDispatched { get; set; }
        public decimal? UpdatedTransportationCost { get; set; }
        public decimal? AdditionalTransporationCost { get; set; }
        public decimal? ShippingFee { get; set; }
        public decimal? OrderitemCustomFee { get; set; }
        public string ShippingMethod { get; set; }
        public List<OrderItem_ProductProperty> ProductProperties { get; set; }
        public List<OrderLogo> OrderLogos { get; set; }
        public decimal? AdjustedCostPrice { get; set; }
        public bool? ApplyCostPriceToPL { get; set; } // Whether to use the original AdjustedCostMargin for calculating sales margin or productionlineCostPrice
    }
}
