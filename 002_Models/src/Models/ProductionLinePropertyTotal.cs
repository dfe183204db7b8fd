/*
 * Groups a list of ProductionLineTotal entries under one property name.
 */
using System;
using System.Collections.Generic;

namespace Models
{
    public class ProductionLinePropertyTotal
    {
        public String PropertyName { get; set; }
        public List<ProductionLineTotal> OptionsTotals { get; set; }        


    }  
}
