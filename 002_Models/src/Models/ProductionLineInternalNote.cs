/*
 * Carries the text of one internal note for a production line.
 */
namespace Models
{
    public class ProductionLineInternalNote
    {
        public string InternalNote { get; set; }
    }
}
