/*
 * Stock export row. ProductId is a string here, and the stock, future quantity and date are all
 * nullable.
 */
using System;

namespace Models
{
    public class ProductStocksExportModel
    {
        public string ProductId { get; set; }

        public string ProductIdManual { get; set; }

        public int? StockBalance { get; set; }

        public int? FutureStockQuantity { get; set; }

        public DateTime? Date { get; set; }
    }
}
