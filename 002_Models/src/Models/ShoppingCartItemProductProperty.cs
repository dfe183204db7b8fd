/*
 * Describes a product property with its options and the chosen option's ID; each option keeps its
 * own isSelected flag apart from that.
 */
using System.Collections.Generic;

namespace Models
{
    public class ShoppingCartItemProductProperty
    {
        public int ProductPropertyID { get; set; }
        public string ProductPropertyName { get; set; }
        public int? SelectedOptionID { get; set; }
        public List<ShoppingCartItemProductOption> ProductOptions { get; set; }
    }
}
