/*
 * Holds one file record linked by InquiryID. Once a validator checks the object, FileName must be
 * non-blank and at most 100 characters.
 */
namespace Models
{
    using System;
    using System.ComponentModel.DataAnnotations;

    public class InquiryFile : BaseClass
    {
        public Int32? InquiryFileID { get; set; }

        public Int32? InquiryID { get; set; }

        [Required(AllowEmptyStrings = false)]
        [StringLength(100)]
        public string FileName { get; set; }

        public string FileURL { get; set; }
    }
}
