/*
 * Lookup entry that pairs a claim type ID with its display name.
 */
namespace Models
{
    public class ClaimType : BaseClass
    {
        public int? ClaimTypeID { get; set; }
        public string ClaimTypeName { get; set; }
    }
}
