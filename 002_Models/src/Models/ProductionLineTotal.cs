/*
 * Quantity total for one named option, with an optional color name, color codes and size ID.
 * Nothing in the type ties hasColor and hasSize to those fields.
 */
using System;
using System.Collections.Generic;

namespace Models
{
    public class ProductionLineTotal
    {
        public String Name { get; set; }
        public int Quantity { get; set; }
        public String ColorName { get; set; }
        public int? ProductSizeID { get; set; }
        public Boolean hasColor { get; set; }
        public Boolean hasSize { get; set; }
        public int? ProductOptionID { get; set; }  
        public List<String> ColorCodes { get; set; }
    }  
}
