/*
 * Single Code string; Packages uses it, whereas Package uses PackagingType.
 */
namespace Models
{
    public class Packaging
    {
        public string Code { get; set; }
    }
}
