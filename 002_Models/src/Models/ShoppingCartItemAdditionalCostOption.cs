/*
 * Describes one priced option of an additional cost with a selected flag; every field, the ID
 * included, is nullable.
 */
namespace Models
{
    public class ShoppingCartItemAdditionalCostOption
    {
        public int? ProductAdditionalCostOptionID { get; set; }
        public string ProductAdditionalCostOptionName { get; set; }
        public bool? isSelected { get; set; }
        public decimal? Price { get; set; }
    }
}
