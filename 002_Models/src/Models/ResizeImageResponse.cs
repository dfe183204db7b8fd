/*
 * Returns an image's name together with its URL as two strings.
 */
namespace Models
{
    public class ResizeImageResponse
    {
        public string ImageName { get; set; }
        public string ImageURL { get; set; }
    }
}
