/*
 * Single RequestOption string; ShipmentRequest carries it as its Request.
 */
namespace Models
{
    public class Requests
    {
        public string RequestOption { get; set; }
    }
}
