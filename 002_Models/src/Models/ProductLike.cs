/*
 * Extends ProductPreview with one user's like of a product, so it carries every preview field and
 * that class's length limits too.
 */
#region Using Directives

using System;
using System.ComponentModel.DataAnnotations;

#endregion

namespace Models
{
    public class ProductLike : ProductPreview
    {
        public Int32? ProductLikeID { get; set; }

        [Required]
        public Int32? UserID { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// Both attributes apply: null fails Required and 0 fails Range, so 1 is the smallest valid
        /// quantity.
        /// </summary>
        [Required]
        [Range(1, Int32.MaxValue)]
        public Int32? Quantity { get; set; }

        public Int32? TotalQuantity { get; set; }

        public Int32? NumberOfLikes { get; set; }

        public DateTime? LikeDate { get; set; }

        public string ProductUrl { get; set; }

        public string CompanyName { get; set; }

        public string ProductName { get; set; }
    }
}
