/*
 * Carries changes for a production line: delivery date, discount, the updating user and email or
 * notification options.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class ProductionLineUpdate : BaseClass
    {
        public int? ProductionLineID { get; set; }
        [Required]
        public DateTime DeliveryDate { get; set; }

        /// <summary>
        /// Negative discounts fail validation; null is allowed.
        /// </summary>
        [Range(0.00, double.MaxValue)]
        public double? DiscountPercentage { get; set; }

        /// <summary>
        /// Nullable, so Required rejects a missing value.
        /// </summary>
        [Required]
        public int? LastUpdatedByUserID { get; set; }
        public bool? IsProductionLineEmail { get; set; }
        public string DeliveryNotificationMessage { get; set; }
        public bool? DonotAllowJoinOrders { get; set; }
    }
}
