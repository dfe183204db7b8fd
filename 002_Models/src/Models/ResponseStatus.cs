/*
 * Holds one Description string; Response exposes it as ResponseStatus.
 */
namespace Models
{
    public class ResponseStatus
    {
        public string Description { get; set; }
    }
}
