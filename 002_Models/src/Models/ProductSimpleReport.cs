/*
 * Defines the row types of a product data export, plus ExportDataModel, which bundles one list per
 * row type. The rows are flat and refer to each other by ID. Most carry a ProductID or ProductId.
 * Print prices carry the ProductPriceID that price rows also hold, and additional cost options
 * carry the ProductAdditionalCostID of a cost row. Translations point at an object through
 * ObjectID and ObjectType. The types hold data only, so matching rows across lists is left to the
 * code that fills or reads them.
 */
using System;
using System.Collections.Generic;

namespace Models
{    
    public class ExportDataModel
    {
        /// <summary>
        /// Every list starts null because none has an initializer, so a reader must handle a null
        /// section as well as an empty one.
        /// </summary>
        public List<ProductExportModel> Products { get; set; }
        /// <summary>
        /// Translations of products and of print prices share TranslationExportModel but sit in
        /// separate lists.
        /// </summary>
        public List<TranslationExportModel> ProductsTranslations { get; set; }
        public List<ProductPricesExportModel> ProductPrice { get; set; }
        public List<FutureStocksExportModel> FutureStocks { get; set; }
        public List<Product_ProductColorExt> ProductColors { get; set; }
        public List<ProductImagesExportModel> ProductImages { get; set; }
        public List<ProductPrintPricesExportModel> ProductPrintPrices { get; set; }
        public List<TranslationExportModel> ProductPrintPricesTranslations { get; set; }
        public List<Product_ProductSizesExportModel> ProductSizes { get; set; }
        public List<ProductPropertiesExportModel> ProductProperties { get; set; }
        public List<ProductOptionsExportModel> ProductOptions { get; set; }
        public List<Product_ProductAdditionalCostsExportModel> AdditionalCosts { get; set; }
        public List<Product_ProductAdditionalCostOptionsExportModel> AdditionalCostOptions { get; set; }
        public List<ProductCategoryExportModel> ProductCategories { get; set; }
    }

    public class FutureStocksExportModel
    {
        public int FutureStockID { get; set; }

        public int ProductId { get; set; }

        public int Quantity { get; set; }

        /// <summary>
        /// Date is a non-nullable DateTime, so an unset row holds DateTime.MinValue.
        /// </summary>
        public DateTime Date { get; set; }
    }

    /// <summary>
    /// IDs, currency IDs and ProductUnitID are plain ints that default to 0. Most measures and
    /// flags are nullable, so an unknown value stays null.
    /// </summary>
    public class ProductExportModel
    {
        public int ProductID { get; set; }
        public int SupplierID { get; set; }
        public string ProductIdManual { get; set; }
        public int? MinimumOrder { get; set; }
        public int? MinimumProductionOrder { get; set; }
        public int? DeliveryWeeksFrom { get; set; }
        public int? DeliveryWeeksTo { get; set; }
        public string ImageName { get; set; }
        public int? PiecesPerUnit { get; set; }
        public bool? FixedUnits { get; set; }
        public double? UnitWeight { get; set; }
        public double? UnitHeight { get; set; }
        public double? UnitWidth { get; set; }
        public double? UnitDepth { get; set; }
        public double? UnitDiameter { get; set; }
        public int? UnitsPerCarton { get; set; }
        public double? CartonWeight { get; set; }
        public double? CartonHeight { get; set; }
        public double? CartonWidth { get; set; }
        public double? CartonDepth { get; set; }
        public int? UnitsOnPallet { get; set; }
        public string SupplierFamilyCode { get; set; } = null;
        public int CurrencyID { get; set; }
        public int PrintPricesCurrencyID { get; set; }
        public bool? AllowOrderSketch { get; set; }
        public decimal? SketchPrice { get; set; }

        public string SupplierProductBrand { get; set; } = null;
       
        public string SupplierIntraCode { get; set; } = null;

        public string CountryOfOrigin { get; set; } = null;
        
         public bool? IsInternalStockProduct { get; set; }
        public int? StockBalance { get; set; }
        public int ProductUnitID { get; set; }
        public DateTime? CreationDate { get; set; }
        public string TransportationOriginCountryCode { get; set; }
         public bool? AllowOrderSampleWithoutLogo { get; set; }
        public bool? AllowOrderSampleWithLogo { get; set; }
        public int? SampleWithoutLogoDeliveryDays { get; set; }
        public int? SampleWithLogoDeliveryDays { get; set; }
        public decimal? SampleWithoutLogoPrice { get; set; }
        public decimal? SampleWithLogoPrice { get; set; }
        
        /// <summary>
        /// UndersupplierID, UndersupplierProductID and ProductBatchID are strings here, whereas
        /// ProductBatch.ProductBatchID is an int?, so matching the two needs a conversion.
        /// </summary>
        public string UndersupplierID { get; set; }
		public string UndersupplierProductID { get; set; }
    public string ProductBatchID { get; set; }

        public bool IsImported { get; set; }
        public DateTime? DiscontinuedDate { get; set; }

         
    }

    public class ProductIdExportModel
    {
        public int ProductId { get; set; }
    }

    public class ProductImagesExportModel
    {
        public int ProductImageID { get; set; }
        public int ProductId { get; set; }
        public string ImageName { get; set; }
        public int? LogoPositionID { get; set; }
        public int? ProductColorID { get; set; }
    }

    public class ProductPricesExportModel
    {
        public int ProductID { get; set; }
        public int ProductPriceID { get; set; }
        /// <summary>
        /// Quantities and Price are non-nullable, so an unset row reads 0. Nothing here checks that
        /// MinimumQuantity is at most MaximumQuantity.
        /// </summary>
        public int MinimumQuantity { get; set; }
        public int MaximumQuantity { get; set; }
        public decimal Price { get; set; }
        public int CustomerID { get; set; }
        public double? GlobalFeePercentage { get; set; }
        public double? CustomerFeePercentage { get; set; }
        /// <summary>
        /// Print prices nested on a price row are marked PropertyNotMapped. ExportDataModel also
        /// carries the same row type as a flat list.
        /// </summary>
        [Models.Helper.PropertyNotMapped]
        public List<ProductPrintPricesExportModel> ProductPrintPrices { get; set; }
    }

    public class ProductPrintPricesExportModel
    {
        public int ProductPrintPriceID { get; set; }
        public int ProductPriceID { get; set; }
        public int LogoTypeID { get; set; }
        public int LogoPositionID { get; set; }
        public int NumberOfColors { get; set; }
        public bool? IsFullColourPrint { get; set; }
        public int? LogoMaxAreaID { get; set; }
        /// <summary>
        /// Price, IsFixedLogo and IsDefault always hold a value, while the extra costs are nullable
        /// decimals. HandlingCostType is a free string with no set of values defined here.
        /// </summary>
        public bool IsFixedLogo { get; set; }
        public bool IsDefault { get; set; }
        public decimal Price { get; set; }
        public decimal? ScreenChargesCost { get; set; }
        public decimal? SetupCost { get; set; }
        public decimal? HandlingCost { get; set; }
        public string HandlingCostType { get; set; }
        public decimal? ToolCost { get; set; }
        public int? SupplierPrintTechniqueID { get; set; }
    }

    public class Product_ProductColorExt
    {
        public int ProductID { get; set; }
        public int ProductColorID { get; set; }
        /// <summary>
        /// MOQ is nullable, so a colour without its own value keeps null.
        /// </summary>
        public int? MOQ { get; set; }

    }
    public class TranslationExportModel
    {
        /// <summary>
        /// A translation row names its target through ObjectID, ObjectType and PropertyName, and
        /// holds the text for one LanguageID in PropertyValue.
        /// </summary>
        public int TranslationID { get; set; }
        public int LanguageID { get; set; }
        public int ObjectID { get; set; }
        public string ObjectType { get; set; }
        public string PropertyName { get; set; }
        public string PropertyValue { get; set; }
    }
}
