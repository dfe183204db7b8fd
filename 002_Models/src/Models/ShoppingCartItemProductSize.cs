/*
 * Describes one size of a product with an optional ordered quantity and delivery date; MOQ and
 * both IDs are plain ints that default to 0.
 */
using System;

namespace Models
{
    public class ShoppingCartItemProductSize
    {
        public int ProductSizeID { get; set; }
        public int ProductID { get; set; }
        public int? OrderedQuantity { get; set; }
        public DateTime? SelectedDeliveryDate { get; set; }
        public int MOQ { get; set; }
        public string ProductSizeName { get; set; }
    }
}
