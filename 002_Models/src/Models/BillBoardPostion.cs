/*
 * Asks to move a customer's billboard from its current position to a desired one.
 */
namespace Models
{
   public class BillBoardPostion
    {
        public int  CreatedByCustomerID{get;set;}
        public int DesiredPosition { get; set; }
        public int CurrentPosition { get; set; }
    }
}
