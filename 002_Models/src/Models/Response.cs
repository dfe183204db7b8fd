/*
 * Wraps a ResponseStatus, which holds a single Description string.
 */
namespace Models
{
    public class Response
    {
        public ResponseStatus ResponseStatus { get; set; }
    }
}
