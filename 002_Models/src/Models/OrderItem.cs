using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    /// <summary>
    /// This class only holds data. Nothing here computes the amount fields or checks them against
    /// each other, so any relation between them has to be kept by the code that fills them. Money
    /// fields are decimal, but the discount percentages and UnitWeight are double. C# has no
    /// implicit conversion from double to decimal, so applying a discount to a price needs an
    /// explicit cast. OrderedQuantity is both Required and Range(1, int.MaxValue), so null, zero
    /// and negative values fail validation. The other quantities carry no attributes and are not
    /// checked. isInternalStockProduct is the only non-nullable flag and reads false when not set.
    /// Every other flag is bool?, and null must be treated apart from false. The per-item
    /// transportation and handling costs must be scaled to the line. For example, 2.50 per item
    /// over 4 items gives 10.00. OrderItemIdManual is the only text field with a length limit
    /// (100).
    /// </summary>
    public class OrderItem : BaseClass
    {

        /// <summary>
        /// Order Item ID
        /// </summary>
        public int? OrderItemID { get; set; }

        /// <summary>
        /// Order ID
        /// </summary>
        public int? OrderID { get; set; }

        /// <summary>
        /// Date of creation
        /// </summary>
        public DateTime? OrderItemCreationDate { get; set; }

        /// <summary>
        /// Reference field for user to fill custom/user numbers
        /// </summary>
        [StringLength(100)]
        public string OrderItemIdManual { get; set; }

        /// <summary>
        /// Custom/user order number
        /// </summary>
        public string OrderIdManual { get; set; }

        /// <summary>
        /// Suborder ID
        /// </summary>
        public int? SuborderID { get; set; }

        /// <summary>
        /// Suborder number
        /// </summary>
        public string SuborderNumber { get; set; }

        /// <summary>
        /// Total transportation cost for the shipment
        /// </summary>
        public decimal? SuborderTransportationCost { get; set; }

        /// <summary>
        /// Total transportation handling fee
        /// </summary>
        public decimal? SuborderTransportationHandlingCost { get; set; }

        /// <summary>
        /// Total transportation handling fee with VAT
        /// </summary>
        public decimal? SuborderTransportationHandlingCostWithVAT { get; set; }

        /// <summary>
        /// Product cost price per unit
        /// </summary>
        public decimal? CostProductPrice { get; set; }

        /// <summary>
        /// Product sale price per unit
        /// </summary>
        public decimal? ProductPrice { get; set; }

        /// <summary>
        /// Total order item cost, not including transportation cost
        /// </summary>
        public decimal? OrderItemAmountWithoutTransportationCost { get; set; }

        /// <summary>
        /// Total order item cost, including VAT, not including transportation cost
        /// </summary>
        public decimal? OrderItemAmountWithoutTransportationCostWithVAT { get; set; }

        /// <summary>
        /// OrderItem transportation cost for one item(ProductQuantity is not considered here)
        /// </summary>
        public decimal? OrderItemTransportationCost { get; set; }

        /// <summary>
        /// OrderItem transportation handling cost for one item(ProductQuantity is not considered here)
        /// </summary>
        public decimal? OrderItemTransportationHandlingCost { get; set; }

        /// <summary>
        /// Total order item cost, including transportation cost
        /// </summary>
        public decimal? OrderItemAmount { get; set; }

        /// <summary>
        /// Total order item cost, including VAT, including transportation cost
        /// </summary>
        public decimal? OrderItemAmountWithVAT { get; set; }

        /// <summary>
        /// Total order item cost, including VAT, including transportation cost, including transportation handling cost
        /// </summary>
        public decimal? OrderItemAmountWithHandlingWithVAT { get; set; }

        /// <summary>
        /// Supplier ID
        /// </summary>
        public int? SupplierID { get; set; }

        /// <summary>
        /// Supplier company name
        /// </summary>
        public string SupplierName { get; set; }

        /// <summary>
        /// Product ID
        /// </summary>
        public int? ProductID { get; set; }

        /// <summary>
        /// Product custom 'article number'
        /// </summary>
        public string ProductIdManual { get; set; }

        /// <summary>
        /// Product name
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// Product description
        /// </summary>
        public string ProductDescription { get; set; }

        /// <summary>
        /// Product unit name
        /// </summary>
        public string ProductUnitName { get; set; }

        /// <summary>
        /// Product action image name
        /// </summary>
        public string ProductImageName { get; set; }

        /// <summary>
        /// Product action image URL
        /// </summary>
        public string ProductImageURL { get; set; }

        /// <summary>
        /// Product minimum order quantity
        /// </summary>
        public int? ProductMinimumOrder { get; set; }

        /// <summary>
        /// Minimum production order quantity
        /// </summary>
        public int? ProductMinimumProductionOrder { get; set; }

        /// <summary>
        /// Number of items per unit
        /// </summary>
        public int? PiecesPerUnit { get; set; }

        /// <summary>
        /// Unit weight
        /// </summary>
        public double? UnitWeight { get; set; }

        /// <summary>
        /// Number of units per carton
        /// </summary>
        public int? UnitsPerCarton { get; set; }

        /// <summary>
        /// 1 - User should select fixed quantity in webshop
        /// </summary>
        public bool? FixedUnits { get; set; }

        /// <summary>
        /// Is this for sample order item
        /// </summary>
        public bool? isSampleOrderItem { get; set; }

        /// <summary>
        /// Parameter to indicate sample order product without logo
        /// </summary>
        public bool? isSampleWithoutLogo { get; set; }

        /// <summary>
        /// Parameter to indicate sample order product without logo, price
        /// </summary>
        public decimal? SampleWithoutLogoPrice { get; set; }

        /// <summary>
        /// Parameter to indicate sample order product With logo
        /// </summary>
        public bool? isSampleWithLogo { get; set; }

        /// <summary>
        /// Parameter to indicate sample order product With logo, price
        /// </summary>
        public decimal? SampleWithLogoPrice { get; set; }

        /// <summary>
        /// Parameter to indicate if he item has logo
        /// </summary>
        public bool? isEmailLogoLater { get; set; }

        /// <summary>
        /// Flag that indicates is this internal stock product
        /// </summary>
        public bool isInternalStockProduct { get; set; }

        /// <summary>
        /// Product primary variation ID
        /// </summary>
        public int? ParentProductID { get; set; }

        /// <summary>
        /// Product logo type for fixed logo products (variations) only
        /// </summary>
        public int? FixedLogoTypeID { get; set; }

        /// <summary>
        /// Number of colors on product logo for fixed logo products (variations) only
        /// </summary>
        public int? FixedNumberOfColors { get; set; }

        /// <summary>
        /// Total ordered quantity
        /// </summary>
        [Required, Range(1, int.MaxValue)]
        public int? OrderedQuantity { get; set; }

        /// <summary>
        /// Total ordered quantity Size 2(Used only for fixed production lines - NAVISON)
        /// </summary>
        public int? OrderedQuantity2 { get; set; }

        /// <summary>
        /// Production line ID
        /// </summary>
        public int? ProductionLineID { get; set; }

        /// <summary>
        /// Production line price ID
        /// </summary>
        public int? ProductionLinePriceID { get; set; }

        /// <summary>
        /// Planned production date
        /// </summary>
        public DateTime? ProductionDate { get; set; }

        /// <summary>
        /// Planned delivery date
        /// </summary>
        public DateTime? DeliveryDate { get; set; }

        /// <summary>
        /// Total ordered quantity for Production line (sum of product quantity + all variations quantities
        /// </summary>
        public int? ProductionLineOrderedQuantity { get; set; }

        /// <summary>
        /// Total ordered quantity for Production line for Fixed logo structure
        /// </summary>
        public int? ProductionLineOrderedQuantityForFixedLogoProducts { get; set; }

        /// <summary>
        /// Total ordered quantity for Production line for Fixed logo structure - Size 2 (Used only for fixed production lines - NAVISON)
        /// </summary> 
        public int? ProductionLineOrderedQuantityForFixedLogoProducts2 { get; set; }

        /// <summary>
        /// Customer comment
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Color ID
        /// </summary>
        public int? ProductColorID { get; set; }

        /// <summary>
        /// Color name
        /// </summary>
        public string ProductColorName { get; set; }

        /// <summary>
        /// Color code
        /// </summary>
        public string ProductColorCode { get; set; }

        /// <summary>
        /// Size ID
        /// </summary>
        public int? ProductSizeID { get; set; }

        /// <summary>
        /// Size name
        /// </summary>
        public string ProductSizeName { get; set; }

        /// <summary>
        /// Discount percentage
        /// </summary>
        public double? DiscountPercentage { get; set; }

        /// <summary>
        /// Product Discount percentage
        /// </summary>
        public double? ProductDiscountPercentage { get; set; }

        /// <summary>
        /// Production line discount percentage
        /// </summary>
        public double? ProductionLineDiscountPercentage { get; set; }

        /// <summary>
        /// Internal comment
        /// </summary>
        public string InternalNote { get; set; }

        /// <summary>
        /// Flag that indicates that order was flaged as express order
        /// </summary>
        public bool? isExpressOrder { get; set; }

        /// <summary>
        /// Flag that indicates that order is free of transportation cost
        /// </summary>
        public bool? isTransportationFree { get; set; }

        /// <summary>
        /// Flag that indicates that order is free of transportation handling cost
        /// </summary>
        public bool? isTransportationHandlingCostFree { get; set; }

        /// <summary>
        /// Flag that indicates is transportation calculated or not
        /// </summary>
        public bool? isTransportationCalculated { get; set; }

        /// <summary>
        /// Response to fixed logo change message from ISP
        /// </summary>
        public bool? UserResponse { get; set; }

        /// <summary>
        /// Flag that indicates is this order item was created with quantity lower than minimum order quantity
        /// </summary>
        public bool? isPlacedBelowMPQ { get; set; }
        //Email notification was sent on ISP to notify that the item is allready submitted with quantity lower than Minimal production order quantity
        public bool? MPQNotificationSent { get; set; }

        /// <summary>
        /// Some extra info
        /// </summary>
        public int? ShoppingCartItemID { get; set; }

        /// <summary>
        /// Nullable, so code reading this flag must decide how null counts when choosing items to
        /// capture.
        /// </summary>
        public bool? isCaptureEnable { get; set; } // Flag which denotes whether this orderitem should be included in capture or not
        /// <summary>
        /// Its trailing note says rejected items leave the total, but nothing in this class applies
        /// that. The exclusion has to happen wherever totals are summed.
        /// </summary>
        public bool? isRejected { get; set; } // Is the orderitem rejected by ISP. If true it will not be included in the total price

        /// <summary>
        /// Logo GUID, created by customer, used to create logos in suborders for multilogo products
        /// </summary>
        public string LogoGUID { get; set; }
        public bool? showConfirmation { get; set; }

        /// <summary>
        /// These quantities have no range attributes, so null, zero and negative values all pass
        /// validation. None of them is checked against OrderedQuantity here.
        /// </summary>
        public int? DeliveryNoteQuantity { get; set; }
        public int? DispatchedQuantity { get; set; }
        public int? CreditNoteQuantity { get; set; }
        public int? PartialProformaQuantity { get; set; }
        /// <summary>
        /// Each enabled flag matches a quantity above by name, but nothing ties them together. A
        /// quantity can be set while its flag is null or false, and DeliveryNoteQuantity has no
        /// flag at all.
        /// </summary>
        public bool? isDispatchEnabled { get; set; }
        public bool? isCreditNoteEnabled { get; set; }
        public bool? isPartialProformaEnabled { get; set; }

        /// <summary>
        /// Flag that indicates is this orderItem on shipment invoice
        /// </summary>
        public bool? isOnShipmentInvoice { get; set; }

        /// <summary>
        /// return transportation cost from ISP to customer
        /// </summary>
        public bool? ReturnTransportation { get; set; }

        public bool? isAloneOnSuborder { get; set; }
        /// <summary>
        /// TransportationOriginCountryName and TransportationOriginCountry are independent strings,
        /// and nothing here keeps them consistent.
        /// </summary>
        public string TransportationOriginCountryName { get; set; }
        public string OriginCountry { get; set; }
        /// <summary>
        /// Free text with no length or format check.
        /// </summary>
        public string HSCode { get; set; }

        /// <summary>
        /// OrderItem warehouse ID
        /// </summary>
        public int? WarehouseID { get; set; }

        /// <summary>
        /// OrderItem warehouse Name
        /// </summary>
        public string WarehouseName { get; set; }

        /// <summary>
        /// Transportation service type
        /// </summary>
        public string TransportationServiceType { get; set; }

        /// <summary>
        /// Transportation company
        /// </summary>
        public string TransportationOrganisation { get; set; }

        /// <summary>
        /// Transportation origin address
        /// </summary> 
        public string TransportationOriginAddress { get; set; }

        /// <summary>
        /// Transportation origin city
        /// </summary>
        public string TransportationOriginCity { get; set; }

        /// <summary>
        /// Transportation origin postal code
        /// </summary>
        public string TransportationOriginPostalCode { get; set; }

        /// <summary>
        /// Transportation origin country
        /// </summary>
        public string TransportationOriginCountry { get; set; }

        /// <summary>
        /// Transportation origin phone number
        /// </summary>
        public string TransportationOriginPhoneNumber { get; set; }

        /// <summary>
        /// Transportation origin contact person name
        /// </summary>
        public string TransportationOriginPersonName { get; set; }

        /// <summary>
        /// Transportation origin company name
        /// </summary>
        public string TransportationOriginCompanyName { get; set; }

        /// <summary>
        /// Original product price per unit selected by user
        /// </summary>
        public decimal? OriginalProductPrice { get; set; }

        /// <summary>
        /// Flag indicates notification for Price drop is disabled for orderitem
        /// </summary>
        public bool? DisablePriceDropNotification { get; set; }

        /// <summary>
        /// Adjusted product price
        /// </summary>
        public decimal? AdjustedProductPrice { get; set; }

        /// <summary>
        /// To determin last input in orderitem and  to make compare with active notification twice a day 
        /// </summary>
        public DateTime? OrderitemUpdateDate { get; set; }

        /// <summary>
        /// Suborder shipping company
        /// </summary>
        public string ShippingCompany { get; set; }

        /// <summary>
        /// Suborder Tracking number
        /// </summary>
        public string TrackingNumber { get; set; }


        /// <summary>
        /// Flag that indicates is this OrderItem for Pickup at Warehouse location
        /// </summary>
        public bool? IsPickupatWarehouse { get; set; }

        /// <summary>
        /// Flag that indicates is this order a shipment invoice
        /// </summary>
        public bool? IsShipmentInvoice { get; set; }

        /// <summary>
        /// Product type
        /// </summary>
        public string WSAProductType { get; set; }

        /// <summary>
        /// Product campaign
        /// </summary>
        public string WSACampaign { get; set; }

        /// <summary>
        /// Product brand
        /// </summary>
        public string WSABrand { get; set; }

        /// <summary>
        /// SubCatagory business/private
        /// </summary>
        public string Subcategory { get; set; }

        /// <summary>
        /// OrderItem Updated transportation cost
        /// </summary>
        public decimal? UpdatedTransportationCost { get; set; }

        /// <summary>
        /// OrderItem Additional transportation cost
        /// </summary>
        public decimal? AdditionalTransporationCost { get; set; }

        /// <summary>
        /// OrderItem Differendt shipping fee cost
        /// </summary>
        public decimal? ShippingFee { get; set; }

        /// <summary>
        /// OrderItem custom fee 
        /// </summary>
        public decimal? OrderitemCustomFee { get; set; }

        /// <summary>
        /// OrderItem shipping method
        /// </summary>
        public string ShippingMethod { get; set; }

        /// <summary>
        /// OrderItem comment when order is changed from Approved to In-Production status
        /// </summary>
        public string ProductionStartedNote { get; set; }

        /// <summary>
        /// OrderItem comment when order is changed from In-Production status top Ready to Ship
        /// </summary>
        public string ProductionCompletedNote { get; set; }

        /// <summary>
        /// Estimated arrival date
        /// </summary>
        public DateTime? EstimatedArrivalDate { get; set; }

        /// <summary>
        /// Adjusted product cost price
        /// </summary>
        public decimal? AdjustedCostPrice { get; set; }

        /// <summary>
        /// None of these lists is initialised, so each is null until assigned. Check for null
        /// before iterating or adding.
        /// </summary>
        public List<OrderItem_ProductProperty> ProductProperties { get; set; }
        public List<OrderItem_ProductAdditionalCost> ProductAdditionalCosts { get; set; }
        public List<OrderItem_ProductGovernmentalCost> ProductGovernmentalCosts { get; set; }
        public List<OrderLogo> OrderLogos { get; set; }
        public List<OrderItemFile> OrderItemFiles { get; set; }
        public List<OrderItemState> OrderItemStates { get; set; }
        /// <summary>
        /// A single object that is also null until set.
        /// </summary>
        public OrderItemProfit OrderItemProfit { get; set; }

        /// <summary>
        /// Has no summary comment. Nothing here keeps it in step with the OrderItemAmount fields.
        /// </summary>
        public decimal? ProductAmount { get; set; }
    }
}
