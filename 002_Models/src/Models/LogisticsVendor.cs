/*
 * Holds a logistics vendor's address and contact data together with its handling prices. The
 * prices are a price per order item and a minimum per sub-order, in the currency given by
 * HandlingCurrencyID and HandlingCurrencyCode. CustomerID is optional, so a vendor may be tied to
 * no customer.
 */
namespace Models
{
    public class LogisticsVendor : BaseClass
    {
        public int LogisticsVendorID { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
        public string ContactPerson { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public int? CustomerID { get; set; }
        public decimal? HandlingPricePerOrderItem { get; set; }
        public decimal? MinimumHandlingPricePerSuborder { get; set; }
        public int? HandlingCurrencyID { get; set; }
        public string HandlingCurrencyCode { get; set; }
        public bool IsEditable { get; set; }
        /// <summary>
        /// TotalItemsCount is a plain nullable field set by whatever fills the object; nothing here
        /// computes it.
        /// </summary>
        public int? TotalItemsCount { get; set; }
    }
}
