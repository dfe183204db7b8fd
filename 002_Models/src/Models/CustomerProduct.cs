/*
 * Puts one product as a customer sees it next to the product's own data. Image names, URLs, image
 * lists and translations each come as a customer and an original pair. Prices, print prices and
 * the logo position, maximum area and type lists come alongside. Three flags can switch off logos
 * and each of the two sample kinds. The dimension, HSCode and discount fields repeat those of
 * BasicProduct.
 */
using System;
using System.Collections.Generic;

namespace Models
{
    public class CustomerProduct : BaseClass
    {
        public int CustomerID { get; set; }
        public string CustomerName { get; set; }
        public int ProductID { get; set; }
        /// <summary>
        /// SupplierID is nullable, so a product can come with no supplier at all.
        /// </summary>
        public int? SupplierID { get; set; }
        public string ProductIdManual { get; set; }
        public string CustomerImageName { get; set; }
        public string CustomerImageURL { get; set; }
        public string OriginalImageName { get; set; }
        public string OriginalImageURL { get; set; }
        public bool IsLogoDisabled { get; set; }
        public bool IsSampleWithoutLogoDisabled { get; set; }
        public bool IsSampleWithLogoDisabled { get; set; }
        public double? UnitHeight { get; set; }
        public double? UnitWidth { get; set; }
        public double? UnitDepth { get; set; }
        public string HSCode { get; set; }
        public int? ProductDiscountPercentage { get; set; }
        public DateTime? ProductDiscountEndDate { get; set; }
        /// <summary>
        /// Each list starts null, because nothing here creates one; a caller must assign it before
        /// adding to it.
        /// </summary>
        public List<CustomerProductFixedLogo> CustomerProductFixedLogos { get; set; }
        public List<ProductImage> CustomerProductImages { get; set; }
        public List<ProductImage> OriginalProductImages { get; set; }
        public List<Translation> CustomerTranslations { get; set; }
        public List<Translation> OriginalTranslations { get; set; }
        public List<ProductPrice> ProductPrices { get; set; }
        public List<CustomerProductPrintPrice> ProductPrintPrices { get; set; }
        public List<Product_LogoPosition> ProductLogoPositions { get; set; }
        public List<Product_LogoMaxArea> ProductLogoMaxAreas { get; set; }
        public List<LogoType> ProductLogoTypes { get; set; }
    }
}
