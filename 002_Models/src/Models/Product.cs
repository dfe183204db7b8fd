/*
 * Defines Product, a property bag for one catalogue item whose values are checked only through
 * DataAnnotations attributes. It mixes supplier and stock links, ordering limits, unit and carton
 * measurements, sample and sketch options, promotion end dates, transport and warehouse origin
 * data, localised text and many lists of related records such as ProductPrice entries. Values that
 * look derived, such as IsNewProduct or CurrencyCode, are plain settable properties, so whoever
 * fills the object must keep them consistent with the IDs and dates beside them. The attributes
 * only take effect when a caller runs DataAnnotations validation, for example through Validator or
 * MVC model binding.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Models
{
    /// <summary>
    /// KnownType registers List&lt;string&gt; with DataContractSerializer, so a List&lt;string&gt;
    /// value can be written and read back in a member whose declared type does not name
    /// List&lt;string&gt;.
    /// </summary>
    [KnownType(typeof(List<string>))]
    public class Product : BaseClass
    {
        /// <summary>
        /// ProductID carries no attribute, so a product without an ID still validates.
        /// </summary>
        public int? ProductID { get; set; }
        public int? ClonedFromSupplierID { get; set; }
        public string ClonedFromProductIdManual { get; set; }
        /// <summary>
        /// Required on an int? rejects only null; any integer, including 0 or a negative number,
        /// satisfies it.
        /// </summary>
        [Required]
        public int? SupplierID { get; set; }
        public string SupplierName { get; set; }
        public int? SupplierQualityLevel { get; set; }
        public int? ProductGroupID { get; set; }
        public int? ProductBatchID { get; set; }
        /// <summary>
        /// The explicit null initializers give the same value these strings would have by default.
        /// </summary>
        public string SupplierFamilyCode { get; set; } = null;
        public string SupplierProductBrand { get; set; } = null;
        public string SupplierIntraCode { get; set; } = null;
        public string CountryOfOrigin { get; set; } = null;
        public string ProductGroupName { get; set; }
        /// <summary>
        /// Null, empty and whitespace-only values fail Required, and StringLength caps the text at
        /// 100 characters, so a 101-character code fails while 1 to 100 non-blank characters pass.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        [StringLength(100)]
        public string ProductIdManual { get; set; }
        public bool? isImported { get; set; }

        public int? OriginalProductID { get; set; }
        public int? ParentProductID { get; set; }
        public string ParentProductIdManual { get; set; }

        public int? StockParentProductID { get; set; }
        public DateTime? StockParentProductDiscontinuedDate { get; set; }
        public bool? IsStockParentProductDiscontinued { get; set; }
        
        public string StockParentProductIdManual { get; set; }
        public int? ProductionProductID { get; set; }
        public string ProductionProductIdManual { get; set; }
        public int? UndersupplierID { get; set; }
        [StringLength(100)]
        public string UndersupplierProductID { get; set; }

        /// <summary>
        /// Required on a bool? means a value must be present: null fails, while both true and false
        /// are accepted.
        /// </summary>
        [Required]
        public bool? VisibleOnEvraFen { get; set; }

        /// <summary>
        /// Must be present and at least 1: null fails Required, 0 fails Range, and 1 passes;
        /// MinimumProductionOrder below follows the same rule.
        /// </summary>
        [Required]
        [Range(1, Int32.MaxValue)]
        public int? MinimumOrder { get; set; }

        [Required]
        [Range(1, Int32.MaxValue)]
        public int? MinimumProductionOrder { get; set; }

        /// <summary>
        /// Each delivery week bound must be present and non-negative; each attribute checks only
        /// its own property, so no rule here ties DeliveryWeeksFrom to DeliveryWeeksTo.
        /// </summary>
        [Required]
        [Range(0, Int32.MaxValue)]
        public int? DeliveryWeeksFrom { get; set; }
        [Required]
        [Range(0, Int32.MaxValue)]
        public int? DeliveryWeeksTo { get; set; }

        /// <summary>
        /// Required and limited to 100 characters like ProductIdManual, while ImageURL beside it
        /// has no attribute.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        [StringLength(100)]
        public string ImageName { get; set; }
        public string ImageURL { get; set; }


        /// <summary>
        /// StringLength treats null as valid, so an absent video link passes and only text longer
        /// than 500 characters fails.
        /// </summary>
        [StringLength(500)]
        public string LinkToVideo { get; set; }


        /// <summary>
        /// Must be present and at least 1, so null and 0 both fail.
        /// </summary>
        [Required]
        [Range(1, Int32.MaxValue)]
        public int? PiecesPerUnit { get; set; }
        public bool? FixedUnits { get; set; }
        [Required]
        [Range(0, Double.MaxValue)]
        public double? UnitWeight { get; set; }
        /// <summary>
        /// These dimension ranges have no Required, and RangeAttribute treats null as valid, so an
        /// unset height passes while -0.5 fails.
        /// </summary>
        [Range(0, Double.MaxValue)]
        public double? UnitHeight { get; set; }
        [Range(0, Double.MaxValue)]
        public double? UnitWidth { get; set; }
        [Range(0, Double.MaxValue)]
        public double? UnitDepth { get; set; }
        [Range(0, Double.MaxValue)]
        public double? UnitDiameter { get; set; }

        /// <summary>
        /// Carton and pallet unit counts are optional but, when given, must be at least 1, so 0
        /// fails and null passes.
        /// </summary>
        [Range(1, Int32.MaxValue)]
        public int? UnitsPerCarton { get; set; }
        [Range(0, Double.MaxValue)]
        public double? CartonWeight { get; set; }
        [Range(0, Double.MaxValue)]
        public double? CartonHeight { get; set; }
        [Range(0, Double.MaxValue)]
        public double? CartonWidth { get; set; }
        [Range(0, Double.MaxValue)]
        public double? CartonDepth { get; set; }
        [Range(1, Int32.MaxValue)]
        public int? UnitsOnPallet { get; set; }

        /// <summary>
        /// Both currency IDs must be set; CurrencyCode, CurrencySymbol and the parent currency
        /// fields have no attributes and are not derived from CurrencyID here.
        /// </summary>
        [Required]
        public int? CurrencyID { get; set; }
        [Required]
        public int? PrintPricesCurrencyID { get; set; }
        public string CurrencyCode { get; set; }
        public string CurrencySymbol { get; set; }
        public int? ParentCurrencyID { get; set; }
        public string ParentCurrencyCode { get; set; }

        public DateTime? VisibleDate { get; set; }
        public DateTime? DiscontinuedDate { get; set; }
        public DateTime? UpdateReminderDate { get; set; }
        /// <summary>
        /// Each sketch member is validated on its own: AllowOrderSketch must be true or false, and
        /// SketchPrice may be null or any non-negative amount, whatever the flag says.
        /// </summary>
        [Required]
        public bool? AllowOrderSketch { get; set; }
        [Range(0, Double.MaxValue)]
        public decimal? SketchPrice { get; set; }
        public bool? IsLogoDisabled { get; set; }
        public bool? IsSampleWithoutLogoDisabled { get; set; }
        public bool? IsSampleWithLogoDisabled { get; set; }
        /// <summary>
        /// Both sample kinds follow the same pattern: a required flag, an optional non-negative
        /// price, and delivery given both as a day count and as a date, which are set
        /// independently.
        /// </summary>
        [Required]
        public bool? AllowOrderSampleWithoutLogo { get; set; }
        [Range(0, Double.MaxValue)]
        public decimal? SampleWithoutLogoPrice { get; set; }
        public int? SampleWithoutLogoDeliveryDays { get; set; }
        public DateTime? SampleWithoutLogoDeliveryDate { get; set; }
        [Required]
        public bool? AllowOrderSampleWithLogo { get; set; }
        [Range(0, Double.MaxValue)]
        public decimal? SampleWithLogoPrice { get; set; }
        public int? SampleWithLogoDeliveryDays { get; set; }
        public DateTime? SampleWithLogoDeliveryDate { get; set; }
        /// <summary>
        /// Optional; a supplied negative fee fails, while null and 0 pass.
        /// </summary>
        [Range(0, Double.MaxValue)]
        public decimal? InspectionFee { get; set; }
        public bool? isInternalStockProduct { get; set; }
        public double? VATPercentageToInclude { get; set; }

        /// <summary>
        /// Stock values carry no range attributes, so validation accepts any integer here.
        /// </summary>
        public int? StockBalance { get; set; }
        public int? StockBalanceAlert { get; set; }
        public DateTime? OnStockFromDate { get; set; }
        public DateTime? NextShipmentDate { get; set; }
        public int? NextShipmentStockBalance { get; set; }

        /// <summary>
        /// These end dates and the non-nullable flags below are separate properties, and nothing in
        /// this class sets IsNewProduct or the other flags from the dates.
        /// </summary>
        public DateTime? ProductNewEndDate { get; set; }
        public DateTime? ProductFeaturedEndDate { get; set; }
        public DateTime? ProductHotDealEndDate { get; set; }
        public DateTime? ProductDiscountEndDate { get; set; }
        public DateTime? ChristmasGiftEndDate { get; set; }
        public DateTime? ExpressDeliveryEndDate { get; set; }
        public DateTime? NewsEndDate { get; set; }
        public DateTime? SpecialOffersEndDate { get; set; }
        /// <summary>
        /// Plain bool, so these read false when not set.
        /// </summary>
        public bool LastChanceToOrder { get; set; }
        public bool IsDiscountedProduct { get; set; }
        public bool IsFeaturedProduct { get; set; }
        public bool IsHotDealProduct { get; set; }
        public bool IsNewProduct { get; set; }

        public int? PriorityProductionLineID { get; set; }
        public DateTime? ProductionDate { get; set; }
        public DateTime? DeliveryDate { get; set; }
        /// <summary>
        /// Only negative values are rejected; the attribute sets no upper limit below
        /// Int32.MaxValue, so 100 and 150 both pass.
        /// </summary>
        [Range(0, Int32.MaxValue)]
        public int? ProductDiscountPercentage { get; set; }
        /// <summary>
        /// Must be sent as true or false; null fails.
        /// </summary>
        [Required]
        public bool? isIndexedBySearchEngines { get; set; }
        public int? ProductUnitID { get; set; }
        public string ProductUnitName { get; set; }
        public bool? IsProductUnitPalette { get; set; }
        public DateTime? CreationDate { get; set; }
        public int? CreatedByUserID { get; set; }
        public string CreatedByUserName { get; set; }
        public DateTime? LastUpdateDate { get; set; }
        public int? LastUpdatedByUserID { get; set; }
        public string LastUpdatedByUserName { get; set; }
        public bool CreateThumbnail { get; set; }
        public int? TotalLikedQuantity { get; set; }
        public int? TotalNumberOfLikes { get; set; }
        public double? AverageProductReviewRank { get; set; }
        public double? AverageSupplierReviewRank { get; set; }

        public string Name { get; set; }
        public string H1Name { get; set; }
        public string Description { get; set; }
        public string MetaDescription { get; set; }
        public string ImageAlternativeText { get; set; }
        public string Material { get; set; }
        public string AdditionalData { get; set; }
        public string ProductCardLabel { get; set; }
        public string OriginCountry { get; set; }
        public bool? DisablePrices { get; set; }
        public bool? DisableStockData { get; set; }
        public bool? isProductImported { get; set; }
        public bool? isExpressOrderEnabled { get; set; }
        public DateTime? ExpressOrderDeliveryDate { get; set; }
        public int? ExpressOrderProductionStartsInNumberOfDays { get; set; }

        public DateTime? EarliestDeliveryDate { get; set; }
        public DateTime? SelectedDeliveryDate { get; set; }
        public int? SelectedDeliveryDateProductionStartsInNumberOfDays { get; set; }

        public bool? isTransportationFree { get; set; }
        public bool? DisableTransportationCostCalculation { get; set; }
        public bool? isTransportationHandlingCostFree { get; set; }
        public string TransportationOriginAddress { get; set; }
        public string TransportationOriginCity { get; set; }
        public string TransportationOriginPostalCode { get; set; }
        public string SupplierUndersupplierCountry { get; set; }
        public string TransportationOriginCountryCode { get; set; }
        public string TransportationOriginCountryName { get; set; }
        public string TransportationOriginPhoneNumber { get; set; }
        public string TransportationOriginContactPerson { get; set; }
        public string TransportationOriginCompanyName { get; set; }
        public bool? isVolumeItem { get; set; }
        public bool? EnableConvertToBatch { get; set; }
        public bool? isLockedDeliveryDate { get; set; }

        public int? DefaultLogoTypeID { get; set; }
        public int? DefaultLogoPositionID { get; set; }
        public int? DefaultLogoMaxAreaID { get; set; }

        public bool? isMarketingProduct { get; set; }

        public string HSCode { get; set; }

        public int? WarehouseID { get; set; }
        public string WarehouseAddress { get; set; }
        public string WarehouseCity { get; set; }
        public string WarehousePostalCode { get; set; }
        public string WarehouseCountry { get; set; }
        public string WarehousePhoneNumber { get; set; }
        public string WarehouseContactPerson { get; set; }
        public string WarehouseCompanyName { get; set; }

        public decimal? HandlingPricePerOrderItem { get; set; }
        public decimal? MinimumHandlingPricePerSuborder { get; set; }

        public bool? DisablePriceDropNotification { get; set; }

        public int? ParentCustomerID { get; set; }

        /// <summary>
        /// None of the lists is created by the class, so each is null until assigned, and code that
        /// reads them must check for null before iterating.
        /// </summary>
        public List<ProductPrice> ProductPrices { get; set; }
        public List<ProductImage> ProductImages { get; set; }
        /// <summary>
        /// Uses the same ProductImage type as ProductImages but is a separate list, so an image
        /// appears in both only if added to both.
        /// </summary>
        public List<ProductImage> ProductImagesForLogoPositions { get; set; }
        public List<Product_ProductSize> ProductSizes { get; set; }
        public List<ProductBatchSize> ProductBatchSizes { get; set; }
        public List<Product_ProductColor> ProductColors { get; set; }
        public List<ProductBatchColor> ProductBatchColors { get; set; }
        public List<Product_ProductProperty> ProductProperties { get; set; }
        public List<Customer_Product> ProductCustomers { get; set; }
        public List<Product_Category> ProductCategories { get; set; }
        public List<Product_PaymentType> ProductPaymentTypes { get; set; }
        public List<Product_Language> ProductLanguages { get; set; }
        public List<ProductCertificate> ProductCertificates { get; set; }
        public List<Product_ProductAdditionalCost>  ProductAdditionalCosts { get; set; }
        public List<Product_ProductGovernmentalCost> ProductGovernmentalCosts { get; set; }
        public List<Product_LogoPosition> ProductLogoPositions { get; set; }
        public List<Product_LogoMaxArea> ProductLogoMaxAreas { get; set; }
        public List<LogoType> ProductLogoTypes { get; set; }
        public List<Product_RelatedProduct> ProductRelatedProducts { get; set; }
        public List<Product_FutureStock> ProductFutureStock { get; set; }
        public List<Product_ProductRole> ProductRoles { get; set; }
        public List<Product_ProductTag> ProductTags { get; set; }
        public List<ProductDownload> ProductDownloads { get; set; }
        public List<Translation> Translations { get; set; }

        public bool? IsUpdated { get; set; }

        public string subDomain { get; set; }

        /// <summary>
        /// A single cart item rather than a list, so a Product holds at most one.
        /// </summary>
        public ShoppingCartItem ShoppingCartItem { get; set; }


        public bool? IsEditable { get; set; }

        public string BarCode { get; set; }
        public int? ISPProductID { get; set; }
        public int? ISPCount { get; set; }

        /// <summary>
        /// Non-nullable, unlike the other IDs, so it reads 0 rather than null when not set.
        /// </summary>
        public int OpenbookBasedSupplierID { get; set; }
        public int? CreatedByCustomerID { get; set; }

        public decimal? MRP { get; set; }

        public int? Brand { get; set; }

    }


}
