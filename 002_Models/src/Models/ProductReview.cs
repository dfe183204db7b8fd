/*
 * A review model extending BaseClass, whose data annotations require the product and user IDs and
 * bound the rank and the title length.
 */
namespace Models
{
    #region Using Directives

    using System;
    using System.ComponentModel.DataAnnotations;
    #endregion

    public class ProductReview : BaseClass
    {
        public Int32? ProductReviewID { get; set; }

        [Required]
        public Int32? ProductID { get; set; }

        [Required]
        public Int32? UserID { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// Range is inclusive, so ranks 1 through 6 pass, while a null rank is rejected by
        /// Required.
        /// </summary>
        [Required]
        [Range(1,6)]
        public Int32? Rank { get; set; }

        [StringLength(100)]
        public string Title { get; set; }

        public String Comment { get; set; }

        public DateTime? ReviewDate { get; set; }
    }
}
