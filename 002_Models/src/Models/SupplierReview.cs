/*
 * Describes a user's review of a supplier, with rank, title, comment, date and a deletion flag.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class SupplierReview : BaseClass
    {
        public int? SupplierReviewID { get; set; }
        [Required]
        public int? SupplierID { get; set; }
        [Required]
        public int? UserID { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// Rank accepts 1 through 6 inclusive; null, 0 or 7 fail validation.
        /// </summary>
        [Required]
        [Range(1, 6)]
        public int? Rank { get; set; }
        [StringLength(100)]
        public string Title { get; set; }
        public string Comment { get; set; }
        public DateTime? ReviewDate { get; set; }
        public bool? IsDeleted { get; set; }
    }
}
