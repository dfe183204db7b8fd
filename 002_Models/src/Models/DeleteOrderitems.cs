/*
 * Identifies an order item both by its numeric ID and by its manual ID string.
 */
namespace Models
{
	public class DeleteOrderitems
	{

		public int OrderItemID { get; set; }

		public string OrderItemIdManual { get; set; }
	}
}
