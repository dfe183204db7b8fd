/*
 * Records a future stock entry for a product: a value, its date, earliest normal and express
 * delivery dates, an expiry flag and translations.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class Product_FutureStock : BaseClass
    {
        [Required]
        public int FutureStockID { get; set; }
        [Required]
        public int ProductID { get; set; }
        /// <summary>
        /// Names longer than 50 characters fail validation; null passes.
        /// </summary>
        [MaxLength(50)]
        public string Name { get; set; }
        public int? Value { get; set; }
        public DateTime? Date { get; set; }
        public DateTime? EarliestDeliveryDate { get; set; }
        public DateTime? ExpressOrderEarliestDeliveryDate { get; set; }
        public bool? isExpired { get; set; }
        public List<Translation> Translations { get; set; }
    }
}
