/*
 * Stock alert row for a product and a customer. It combines product data, the stock value and the
 * alert threshold, publish state, days to expiry and alert type with the customer's contact, image
 * and theme data. TotalItemsCount, TotalItemsCountAllStatuses and the two status counts travel
 * with each row. ProductCustomers lists the customer links of the product.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class StockAlert
    {
        public int? ProductID { get; set; }
        public int? SupplierID { get; set; }
        public string ProductIdManual { get; set; }
        public string ProductName { get; set; }
        public string ImageName { get; set; }
        public string ImageURL { get; set; }
        public int? StockValue { get; set; }
        public int? StockBalanceAlert { get; set; }
        public bool? IsPublished { get; set; }
        public int? ExpiresInDays { get; set; }
        public int? AlertType { get; set; }
        public int? CustomerID { get; set; }
        public string CustomerName { get; set; }
        public string CustomerContactEmail { get; set; }
        public string CustomerContactNumber { get; set; }
        public string CustomerImageName { get; set; }
        public string CustomerTheme { get; set; }
        public int? TotalItemsCount { get; set; }
        public int? TotalItemsCountAllStatuses { get; set; }
        public int? Status1Count { get; set; }
        public int? Status2Count { get; set; }
        public string CustomerSupportEmail { get; set; }
        public string CustomerSalesEmail { get; set; }
        public List<Customer_Product> ProductCustomers { get; set; }
    }
}
