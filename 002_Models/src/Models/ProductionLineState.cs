/*
 * Holds a production line state's ID, code and name.
 */
namespace Models
{
    public class ProductionLineState
    {
        public int? ProductionLineStateID { get; set; }
        public string StateCode { get; set; }
        public string StateName { get; set; }
    }
}
