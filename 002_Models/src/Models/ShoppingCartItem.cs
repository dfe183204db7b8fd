/*
 * Holds one cart item. It records who owns it and the product, batch, production line and colour
 * it refers to, and the order choices: quantity, delivery date, express, sample, logo and join
 * options. It also holds a completion flag for each step, product data such as name, unit, image
 * URL, stock and delivery weeks, and lists of prices, sizes, colours, stock, images, properties,
 * additional costs, logo options and chosen logos, plus one price summary. Nearly every value is
 * nullable, so null stays distinct from false or zero.
 */
using System;
using System.Collections.Generic;

namespace Models
{
    public class ShoppingCartItem
    {
        /// <summary>
        /// The item may carry a UserID, a UserBrowserID, both or neither; nothing here requires one
        /// of them.
        /// </summary>
        public int? ShoppingCartItemID { get; set; }
        public int? UserID { get; set; }
        public string UserBrowserID { get; set; }
        public int? ProductID { get; set; }
        public int? SupplierID { get; set; }
        public int? ParentProductID { get; set; }
        public int? StockParentProductID { get; set; }
        public int? ProductBatchID { get; set; }
        public int? ProductionLineID { get; set; }
        public DateTime? DeliveryDate { get; set; }
        /// <summary>
        /// OrderedQuantity and ProductionLineOrderedQuantity are separate nullable counts. Nothing
        /// here keeps them in step or checks them against MinimumOrder.
        /// </summary>
        public int? OrderedQuantity { get; set; }
        public int? ProductionLineOrderedQuantity { get; set; }
        public int? ProductColorID { get; set; }
        public bool? isExpressOrder { get; set; }
        public bool? isSampleWithoutLogo { get; set; }
        public bool? isSampleWithLogo { get; set; }
        public bool? isProceedWithoutLogo { get; set; }
        public string Comment { get; set; }
        public bool? isChecked { get; set; }
        public bool? isJoinOrder { get; set; }

        /// <summary>
        /// Holds one flag per ordering step. isItemCompleted and isValid further down are separate
        /// fields and are not computed from these.
        /// </summary>
        public bool? isInitialStepCompleted { get; set; }
        public bool? isDeliveryTimeCompleted { get; set; }
        public bool? isColorStepCompleted { get; set; }
        public bool? isSizesStepCompleted { get; set; }
        public bool? isAdditionalCostsStepCompleted { get; set; }
        public bool? isProductPropertiesStepCompleted { get; set; }
        public bool? isLogosStepCompleted { get; set; }

        public string ProductIdManual { get; set; }
        public string ProductName { get; set; }
        public string ProductUnitName { get; set; }
        public string ProductImageURL { get; set; }
        public int? StockBalance { get; set; }
        /// <summary>
        /// The single ProductColorCode and the ProductColorCodes list exist side by side, and
        /// nothing keeps them in step.
        /// </summary>
        public string ProductColorCode { get; set; }
        public List<string> ProductColorCodes { get; set; }
        public string ProductColorName { get; set; }
        public bool? isInternalStockProduct { get; set; }
        public int? MinimumOrder { get; set; }
        /// <summary>
        /// DeliveryWeeksFrom and DeliveryWeeksTo form a week range from two nullable ints; no check
        /// keeps From at or below To.
        /// </summary>
        public int? DeliveryWeeksFrom { get; set; }
        public int? DeliveryWeeksTo { get; set; }
        public int? PiecesPerUnit { get; set; }
        public bool? FixedUnits { get; set; }
        public int? UnitsPerCarton { get; set; }
        public int? SampleWithoutLogoDeliveryDays { get; set; }
        public int? SampleWithLogoDeliveryDays { get; set; }
        public double? VATPercentageToInclude { get; set; }
        public bool? isProductDeleted { get; set; }
        public bool? isExpired { get; set; }
        public bool? isDeliveryDateCorrected { get; set; }
        public bool? isDisabled { get; set; }
        public int? RelatedItemID { get; set; }
        /// <summary>
        /// ItemGUID is a string, so its type does not enforce a GUID format.
        /// </summary>
        public string ItemGUID { get; set; }
        public bool? isVisible { get; set; }
        public bool? isFixedLogo { get; set; }
        public bool? isValid { get; set; }
        public bool? isItemCompleted { get; set; }
        public bool? IsPickupatWarehouse { get; set; }
        /// <summary>
        /// The two earliest dates are kept apart from each other and from the DeliveryDate chosen
        /// above.
        /// </summary>
        public DateTime? EarliestDeliveryDate { get; set; }
        public DateTime? EarliestDeliveryDateForNumOfDaysTillProductStart { get; set; }
        /// <summary>
        /// These default IDs share their names with the logo type, position and max area lists
        /// below; nothing checks that they match an entry there.
        /// </summary>
        public int? DefaultLogoTypeID { get; set; }
        public int? DefaultLogoPositionID { get; set; }
        public int? DefaultLogoMaxAreaID { get; set; }

        /// <summary>
        /// Every list starts null. TempProductSizes and TempProductColors hold Product_ProductSize
        /// and Product_ProductColor rows, whereas ProductSizes and ProductColors hold batch rows,
        /// so the two pairs have different element types.
        /// </summary>
        public List<ProductPrice> ProductPrices { get; set; }
        public List<ProductPrintPrice> ProductPrintPrices { get; set; }
        public List<Product_ProductSize> TempProductSizes { get; set; }
        public List<Product_ProductColor> TempProductColors { get; set; }
        public List<ProductBatchSize> ProductSizes { get; set; }
        public List<ProductBatchColor> ProductColors { get; set; }
        public List<Product_FutureStock> ProductFutureStock { get; set; }
        public List<ProductImage> ProductImages { get; set; }
        public List<ProductImage> ProductImagesForLogoPositions { get; set; }
        public List<ShoppingCartItemProductProperty> ProductProperties { get; set; }
        public List<ShoppingCartItemAdditionalCost> AdditionalCosts { get; set; }
        public List<Product_LogoPosition> ProductLogoPositions { get; set; }
        public List<Product_LogoMaxArea> ProductLogoMaxAreas { get; set; }
        public List<LogoType> ProductLogoTypes { get; set; }
        /// <summary>
        /// Each chosen logo stores IDs for a logo type, position and max area, next to the option
        /// lists above.
        /// </summary>
        public List<ShoppingCartItemLogo> Logos { get; set; }

        /// <summary>
        /// Price is a single ShoppingCartItemPrice object that stays null until assigned.
        /// </summary>
        public ShoppingCartItemPrice Price { get; set; }
    }
}
