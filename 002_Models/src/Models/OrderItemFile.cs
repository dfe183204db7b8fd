/*
 * Describes a file attached to an order item, with its type, title, stored name and URL.
 */
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class OrderItemFile : BaseClass
    {
        public int? FileID { get; set; }
        public int? OrderItemID { get; set; }
        [Required]
        public int? FileTypeID { get; set; }
        public string FileTypeName { get; set; }
        [StringLength(100)]
        public string FileTitle { get; set; }
        /// <summary>
        /// Null, empty or whitespace-only names fail validation, as do names over 100 characters.
        /// </summary>
        [Required(AllowEmptyStrings=false)]
        [StringLength(100)]
        public string FileName { get; set; }
        public string FileURL { get; set; }
    }
}
