/*
 * Logo area limits with an ID, an optional supplier and nullable width, height, diameter and
 * surface, so an unset measure stays null rather than 0; inherits BaseClass.
 */
using System.Collections.Generic;

namespace Models
{
    public class LogoMaxArea : BaseClass
    {
        public int LogoMaxAreaID { get; set; }

        public int? SupplierID { get; set; }

        public double? Width { get; set; }

        public double? Height { get; set; }

        public double? Diameter { get; set; }

        public double? Surface { get; set; }

        public string Description { get; set; }

        public int? TotalItemsCount { get; set; }
    }
}
