/*
 * Single Number string, shared by Shippers, ShipmentTo and ShipmentFrom.
 */
namespace Models
{
    public class Phone
    {
        public string Number { get; set; }
    }
}
