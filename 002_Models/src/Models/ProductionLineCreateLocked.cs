/*
 * Input for creating a locked production line for one product, with optional production and
 * delivery dates.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class ProductionLineCreateLocked
    {
        [Required]
        public int ProductID { get; set; }
        public DateTime? ProductionDate { get; set; }
        public DateTime? DeliveryDate { get; set; }
    }
}
