/*
 * Pairs a list of IDs with the action and deletion flag inherited from BaseClass, for bulk
 * operations.
 */
using System.Collections.Generic;

namespace Models
{
   public class CommonBulkAction : BaseClass
    {
        public List<int> ListOfID { get; set; }
    }
}
