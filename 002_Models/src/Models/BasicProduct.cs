/*
 * Holds one customer's data for one product, keyed by CustomerID and ProductID: three optional
 * unit dimensions, an HSCode string, and an optional discount percentage with an optional end
 * date.
 */
using System;

namespace Models
{
    public class BasicProduct : BaseClass
    {
        public int CustomerID { get; set; }
        public int ProductID { get; set; }
        public double? UnitHeight { get; set; }
        public double? UnitWidth { get; set; }
        public double? UnitDepth { get; set; }
        public string HSCode { get; set; }
        public int? ProductDiscountPercentage { get; set; }
        public DateTime? ProductDiscountEndDate { get; set; }
    }
}
