/*
 * Stores a customer's nullable dropdown status with an optional update date.
 */
using System;

namespace Models
{
    public class WebshopDropdownStatus
    {
        public int CustomerID { get; set; }
        public bool? Status { get; set; }
        public DateTime? UpadatedDate { get; set; }
    }
}
