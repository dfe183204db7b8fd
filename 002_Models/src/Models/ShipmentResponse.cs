/*
 * Pairs the Response status with ShipmentResults of charges, weight and label.
 */
namespace Models
{
    public class ShipmentResponse
    {
        public Response Response { get; set; }
        public ShipmentResults ShipmentResults { get; set; }
    }
}
