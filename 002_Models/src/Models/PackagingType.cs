/*
 * Code and Description strings; Package refers to it as PackagingType.
 */
namespace Models
{
    public class PackagingType
    {
        public string Code { get; set; }
        public string Description { get; set; }
    }
}
