/*
 * Attached file of a claim, tied to its parent through ClaimID. FileName is required, must not be
 * empty and can be at most 100 characters.
 */
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class ClaimFile : BaseClass
    {
        public int? ClaimFileID { get; set; }


        public int? ClaimID { get; set; }

        [StringLength(100), Required(AllowEmptyStrings = false)]
        public string FileName { get; set; }

        public string FileURL { get; set; }
    }
}
