/*
 * Fixed logo setup for a customer and product: logo type, number of colors, position and maximum
 * area, each given as an ID with its readable name or description.
 */
namespace Models
{
    public class CustomerProductFixedLogo
    {
        public int? CustomerID { get; set; }
        public int? ProductID { get; set; }
        public int? LogoTypeID { get; set; }
        public string LogoTypeName { get; set; }
        public int? NumberOfColors { get; set; }
        public int? LogoPositionID { get; set; }
        public string LogoPositionDescription { get; set; }
        public int? LogoMaxAreaID { get; set; }
        public string LogoMaxAreaDescription { get; set; }
    }
}
