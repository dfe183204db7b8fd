/*
 * Two small holders for search terms; SearchMaterial, unlike SearchProduct, does not derive from
 * BaseClass.
 */
#region Using Directives
#endregion
namespace Models
{
    public class SearchProduct : BaseClass
    {
        public string ProductName { get; set; }
    }

    public class SearchMaterial
    {
        public string ProductMaterial { get; set; }
    }
}
