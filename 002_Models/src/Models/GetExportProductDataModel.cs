/*
 * Pairs product ID export entries with a list of customer IDs.
 */
using System.Collections.Generic;

namespace Models
{
    public class GetExportProductDataModel
    {
        public IEnumerable<ProductIdExportModel> ProductIdExportModels { get; set; }

        public List<int> CustomerIds { get; set; }
    }
}
