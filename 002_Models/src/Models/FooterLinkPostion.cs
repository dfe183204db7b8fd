/*
 * Asks to move a customer's footer link from its current position to a desired one.
 */
namespace Models
{
   public class FooterLinkPostion
    {
        public int CustomerID { get; set; }
        public int DesiredPosition { get; set; }
        public int CurrentPosition { get; set; }
    }
}
