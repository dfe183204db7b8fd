/*
 * Pairs an optional document ID with its document number string.
 */
using Newtonsoft.Json;  

namespace Models.WarehouseIntegration
{
    public class DocumentIdNumberPairDTO
    {
        public int? DocumentID { get; set; }
        public string DocumentNumber { get; set; }
    }
}
