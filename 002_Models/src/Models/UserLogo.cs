/*
 * Describes an uploaded logo for a user. UserID must be set, and FileName may not be null, empty
 * or only whitespace.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class UserLogo : BaseClass
    {
        public int? LogoID { get; set; }
        [Required]
        public int? UserID { get; set; }
        [Required(AllowEmptyStrings=false)]
        public string FileName { get; set; }
        public string FullFileName { get; set; }
        public string FileURL { get; set; }
        public DateTime? UploadDate { get; set; }
    }
}
