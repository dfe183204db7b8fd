/*
 * Pairs a list of products with a list of production lines in one result.
 */
using System.Collections.Generic;

namespace Models
{    
    public class ProductsAndProductionLines
    {
        public List<Product> Products { get; set; }
        public List<ProductionLine> ProductionLines { get; set; }

    }  
}
