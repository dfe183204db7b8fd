/*
 * Describes one color of a batch product with its stock, minimum order quantity, future stock and
 * the sizes available in that color.
 */
using System.Collections.Generic;

namespace Models
{
    public class ProductBatchColor
    {
        public int ProductID { get; set; }
        public string ProductIdManual { get; set; }
        public string ImageURL { get; set; }

        public int ProductColorID { get; set; }
        public string Name { get; set; }
        public string ColorCode { get; set; }

        public int? ParentColorID { get; set; }
        public int? MOQ { get; set; } // minimum order quantity of the color
        public int? StockBalance { get; set; }
        /// <summary>
        /// Can hold several codes alongside the single ColorCode value.
        /// </summary>
        public List<string> ColorCodes { get; set; }
        public int? TotalFutureStockQuantity { get; set; }
        public List<Product_FutureStock> ProductFutureStock { get; set; }

        public List<ProductBatchSize> AvailableSizes { get; set; }
    }
}
