/*
 * Pairs an item count with a pickup-at-warehouse count.
 */
namespace Models
{
    public class PickupatWarehouseItems
    {
       public int  ItemCount { get; set; }
       public int PickupatWarehouseCount { get; set; }
    }
}
