namespace Models
{
    /// <summary>
    /// Supplier Quality Level
    /// </summary>
    public class SupplierQualityLevel
    {
        /// <summary>
        /// Nullable, so an unset level is null rather than 0. No range is enforced here.
        /// </summary>
        public int? QualityLevel { get; set; }
    }
}
