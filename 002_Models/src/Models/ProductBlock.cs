/*
 * Defines two data shapes without methods. ProductBlock, derived from BaseClass, carries display
 * colors, an image, a visibility window, an owning customer ID, paging values, and lists of
 * products, prices and translations. BlockSortOrder pairs a customer ID with a current and a
 * desired sort position.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class ProductBlock : BaseClass
    {
        public int? ProductBlockID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// StringLength(100) limits ImageName to 100 characters under DataAnnotations validation,
        /// while ImageURL has no length limit.
        /// </summary>
        [StringLength(100)]
        public string ImageName { get; set; }
        public string ImageURL { get; set; }
        [Required]
        public string BlockColor { get; set; }
        [Required]
        public string TextColor { get; set; }
        public DateTime? VisibleFrom { get; set; }
        public bool? IsVisible { get; set; }
        public DateTime? VisibleTo { get; set; }
        /// <summary>
        /// CustomerID is a non-nullable int, so Required always finds a value, and an unset ID
        /// reads 0.
        /// </summary>
        [Required]
        public int CustomerID { get; set; }
        public int? NumberOfProducts { get; set; }
        public int? ProductsPageIndex { get; set; }
        public int? ProductsPageSize { get; set; }
        public int? start { get; set; }
        public int? end { get; set; }
        public List<ProductPreview> Products { get; set; }
        public List<ProductPrice> ProductPrices { get; set; }
        public List<Translation> Translations { get; set; }
        public int? PageIndex { get; set; }
        public int? PageSize { get; set; }
        //searched items count
        public int? TotalItemsCount { get; set; }
       
    }

    public class BlockSortOrder
    {
        public int CustomerID { get; set; }
        public int DesiredSortOrder { get; set; }
        public int CurrentSortOrder { get; set; }
    }
}
