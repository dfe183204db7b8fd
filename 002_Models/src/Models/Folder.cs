/*
 * Tree-shaped folder record that nests child folders in SubFolders and carries paging values
 * (PageIndex, PageSize, TotalItemsCount) alongside the product previews it lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class Folder : BaseClass
    {
        public int? TotalItemsCount { get; set; }
        /// <summary>
        /// These non-nullable ints default to 0 when unset, unlike the nullable counts around them.
        /// </summary>
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public int FolderID { get; set; }
        public int? ParentFolderID { get; set; }
        public int UserId { get; set; }
        public string Type { get; set; }
        [StringLength(400)]
        public string FolderTitle { get; set; }
        public List<ProductPreview> ProductsPreview { get; set; }
        public List<ProductPreview> ItemsCollection { get; set; }
        public int? NumberOfProducts { get; set; }
        public List<ProductColor> Colors { get; set; }
        public List<Folder> SubFolders { get; set; }
    }
}
