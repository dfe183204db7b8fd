/*
 * Describes one size of a batch product with its stock, minimum order quantity and future stock,
 * plus the quantity and delivery date chosen for it.
 */
using System;
using System.Collections.Generic;

namespace Models
{
    public class ProductBatchSize
    {
        public int ProductID { get; set; }
        public string ProductIdManual { get; set; }
        public string ImageURL { get; set; }

        public int ProductSizeID { get; set; }
        public int? MOQ { get; set; } // minimum order quantity of the size
        public string Name { get; set; }
        public int? StockBalance { get; set; }
        public int? OrderedQuantity { get; set; }
        public DateTime? SelectedDeliveryDate { get; set; }
        public List<Product_FutureStock> ProductFutureStock { get; set; }
    }
}
