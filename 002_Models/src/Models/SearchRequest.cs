/*
 * Collects the optional filters, sort choices and caller context for a product search. Almost
 * every member is nullable or a plain bool, so an unset filter is null or false rather than a
 * sentinel value. Only Quantity, PriceFrom and PriceTo carry validation attributes. ProductTagIDs
 * has no initializer and stays null until assigned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class SearchRequest
    {
        public int? ProductID { get; set; }
        public string ProductName { get; set; }
        public string ProductManualID { get; set; }
        public int? CategoryID { get; set; }
        /// <summary>
        /// Range lets null through, so an omitted quantity is valid; Quantity = 0 fails validation
        /// and Quantity = 1 passes.
        /// </summary>
        [Range(1, int.MaxValue)]
        public int? Quantity { get; set; }
        /// <summary>
        /// Both price bounds use the double-based Range, so each decimal is checked as a double
        /// against a floor of 0; null passes and -0.01 fails.
        /// </summary>
        [Range(0, double.MaxValue)]
        public decimal? PriceFrom { get; set; }
        [Range(0, double.MaxValue)]
        public decimal? PriceTo { get; set; }
        public int? CurrencyID { get; set; }
        public DateTime? DeliveryDate { get; set; }
        public int? ColorID { get; set; }
        public int? CustomerID { get; set; }
        public int? ChildCustomerID { get; set; }
        public int? SupplierID { get; set; }
        public int? ProductBlockID { get; set; }
        public bool FilterBatchProducts { get; set; }
        public bool isAdmin { get; set; }
        public bool? OnlyWithoutWebshop { get; set; }
        public int? OnlyWithoutWebshopCustomerID { get; set; }
        public int? OnlyInCategoriesOfSupplierID { get; set; }
        public int? SortBy { get; set; }
        public int? SortByColorID { get; set; }
        public int? MaxDeliveryWeeks { get; set; }
        public bool? FirstSubcategoryRule { get; set; }
        public string ProductMaterial { get; set; }
        public bool? ReturnBatchProducts { get; set; }
        public bool? isWebshop { get; set; }
        public int? MinimumSupplierQualityLevel { get; set; }
        public int? ShowPricesIncludingLogoType { get; set; }
        public int? UserID { get; set; }
        public List<int> ProductTagIDs { get; set; }
        public int? SizeID { get; set; }
        public int? BrandId { get; set; }
    }
}
