/*
 * Gathers the fields shown for a product in listings: supplier, identifiers, image, currency and
 * price range, delivery and stock figures, promotion flags, ordering progress and dates. It also
 * holds nested lists of prices, colours, customers, future stock and downloads. Every scalar is
 * nullable, so an unset field reads as null rather than 0 or false, and every list is null until
 * assigned. Only ProductIdManual and ImageName carry validation rules, and ProductLike inherits
 * all of these members.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
#endregion

namespace Models
{
    public class ProductPreview : BaseClass
    {
        public Int32? ProductID { get; set; }

        public Int32? SupplierID { get; set; }

        public Int32? ProductBatchID { get; set; }

        public string SupplierName { get; set; }

        public Int32? SupplierQualityLevel { get; set; }

        /// <summary>
        /// Up to 100 characters; null passes because StringLength ignores null.
        /// </summary>
        [StringLength(100)]
        public string ProductIdManual { get; set; }

        public Int32? ParentProductID { get; set; }

        public Int32? StockParentProductID { get; set; }

        public DateTime? StockParentProductDiscontinuedDate { get; set; }

        public Boolean? IsStockParentProductDiscontinued { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The 100-character limit applies to the file name only, not to ImageURL.
        /// </summary>
        [StringLength(100)]
        public string ImageName { get; set; }

        public string ImageURL { get; set; }

        public Int32? ProductImageID { get; set; }

        public string ImageAlternativeText { get; set; }

        public string ProductCardLabel { get; set; }

        public string ProductUnitName { get; set; }

        public Int32? CurrencyID { get; set; }

        public string CurrencyCode { get; set; }

        public string CurrencySymbol { get; set; }

        /// <summary>
        /// MinPrice and MaxPrice are independent, and no code here checks that MinPrice is not
        /// above MaxPrice.
        /// </summary>
        public Decimal? MinPrice { get; set; }

        public Decimal? MaxPrice { get; set; }

        public Int32? DeliveryWeeksFrom { get; set; }

        public Int32? DeliveryWeeksTo { get; set; }

        public Int32? MinimumOrder { get; set; }

        public Int32? MinimumProductionOrder { get; set; }

        public Boolean? isInternalStockProduct { get; set; }

        /// <summary>
        /// Typed double while the prices are decimal. C# has no implicit conversion between the
        /// two, so combining this with a price needs an explicit cast.
        /// </summary>
        public double? VATPercentageToInclude { get; set; }

        public Int32? StockBalance { get; set; }

        public Boolean? ShowIncomingStock { get; set; }

        public Int32? IncomingStockBalance { get; set; }

        public DateTime? IncomingStockDeliveryDate { get; set; }

        public DateTime? OnStockFromDate { get; set; }

        public Boolean? isNewProduct { get; set; }
        public Boolean? isFeaturedProduct { get; set; }

        public Boolean? isHotDealProduct { get; set; }
        public Boolean? isDiscountedProduct { get; set; }

        public Int32? DiscountPercentage { get; set; }

        public Int32? PriorityProductionLineID { get; set; }

        public DateTime? ProductionDate { get; set; }

        public DateTime? DeliveryDate { get; set; }

        public DateTime? NearestDeliveryDate { get; set; }

        public Int32? DaysOnlineToJoin { get; set; }

        public Boolean? LastChanceToOrder { get; set; }

        public Int32? OrderedQuantity { get; set; }

        /// <summary>
        /// Declared int?, the same type as Int32?; nothing here computes it from OrderedQuantity.
        /// </summary>
        public int? OrderedQuantityPlusMOQ { get; set; }

        public Int32? TotalOrderedQuantity { get; set; }

        public Int32? NextPriceDropPercentage { get; set; }

        public Int32? NextPriceDropQuantity { get; set; }

        public DateTime? VisibleDate { get; set; }

        public DateTime? DiscontinuedDate { get; set; }

        public Boolean? isUnpublishedByCustomer { get; set; }

        public DateTime? CreationDate { get; set; }

        public List<ProductPrice> ProductPrices { get; set; }

        public List<ProductColor> ProductColors { get; set; }

        public List<Customer_Product> ProductCustomers { get; set; }

        public List<Product_FutureStock> ProductFutureStock { get; set; }

        public List<ProductDownload> ProductDownloads { get; set; }

        /// <summary>
        /// Held per instance and never derived from any list in this class.
        /// </summary>
        public Int32? TotalItemsCount { get; set; }

        public Decimal? SearchedPrice { get; set; }

        public string TransportationOriginCountryCode { get; set; }

        public string TransportationOriginCountryName { get; set; }

        public Boolean? isMarketingProduct { get; set; }

        public Int32? OriginalProductID { get; set; }

        public Boolean? isImported { get; set; }

        public Int32? ProductionProductID { get; set; }

        public string UndersupplierProductID { get; set; }

        public string CustomerName { get; set; }

        /// <summary>
        /// An Int32?, unlike the Boolean? isUnpublishedByCustomer. The two are separate properties
        /// and neither is set from the other, so code reading one must not assume the other
        /// matches.
        /// </summary>
        public Int32? IsUnpublishedByCust { get; set; }

        public Boolean? IsMultipleCustomer { get; set; }

        public Int32? CustomerID { get; set; }

        public string EditableType { get; set; }

        public Boolean? IsOriginalProductPublished { get; set; }

        /// <summary>
        /// A single string, separate from the numeric ParentProductID; nothing here parses or fills
        /// it.
        /// </summary>
        public string ParentProductIDs { get; set; }

        public Int32? BrandId { get; set; }

        public string BrandName { get; set; }
    }
}
