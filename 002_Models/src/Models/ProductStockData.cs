/*
 * Stock data for one product: the current balance and a list of future stock entries. KnownType
 * registers List<String> for data contract serialization.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Models
{    
    [KnownType(typeof(List<String>))]
    public class ProductStockData : BaseClass
    {
        public ProductStockData() {}


        public int? ProductID { get; set; }
        public int? StockBalance { get; set; }
        public List<Product_FutureStock> ProductFutureStock { get; set; }
       
    }
}
