/*
 * Reports one warehouse's result as a fault flag and message, plus the list of production-to-Isp
 * product maps.
 */
using System.Collections.Generic;

namespace Models.WarehouseIntegration
{
    public class ProductsOrderStateResultDTO
    {
        public bool IsFault { get; set; }
        public int WarehouseID { get; set; }
        public string Message { get; set; }
        public List<ProductionProductToIspMap> ProductMap { get; set; }
        
    }
}
