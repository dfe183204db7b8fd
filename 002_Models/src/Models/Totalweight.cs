/*
 * Per-product ordered quantity and total weight, with the transport organisation and a nullable
 * UPS flag.
 */
namespace Models
{
    public class Totalweight
    {
        public int ProductID { get; set; }
        public int OrderedQuantity { get; set; }
        public double totalweight { get; set; }
        public string TransportationOrganisation { get; set; }
        public bool? isTransportationThroughUPS { get; set; }
    }
}
