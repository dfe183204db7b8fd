/*
 * Describes one option of a product property, with its own MOQ value and selected flag.
 */
namespace Models
{
    public class ShoppingCartItemProductOption
    {
        public int? ProductOptionID { get; set; }
        public string ProductOptionName { get; set; }
        public int? MOQ { get; set; }
        public bool? isSelected { get; set; }
    }
}
