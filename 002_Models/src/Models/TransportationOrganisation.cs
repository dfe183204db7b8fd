/*
 * Integer TransportationOrganisationID paired with a Title string.
 */
namespace Models
{
    public class TransportationOrganisation
    {
        public int TransportationOrganisationID { get; set; }
        public string Title { get; set; }
    }
}
