/*
 * Holds a named set of style strings; it does not derive from BaseClass and carries no validation
 * attributes.
 */
namespace Models
{
    public class Theme
    {
       public int? ThemeId  { get; set; }
        public string Name { get; set; }
        public string Main { get; set; }
        public string Lable { get; set; }
        public string Alert { get; set; }
        public string ButtonHover { get; set; }
    }
}
