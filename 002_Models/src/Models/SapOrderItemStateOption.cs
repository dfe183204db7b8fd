/*
 * One option of an order item state, linked through OrderItemStateID, with a name and a code.
 */
namespace Models
{    
    public class SapOrderItemStateOption 
    {
        public int? OrderItemStateID { get; set; }
        public int OrderItemStateOptionID { get; set; }
        public string StateOptionName { get; set; }
        public string StateOptionCode { get; set; }
        
    }  
}
