/*
 * Paging inputs plus a summary table that is created empty, so Summary is never null on
 * construction.
 */
using System.Data;

namespace Models
{
    public class AddHistory
    {
        public int PageSize;
        public int PageIndex;
        public DataTable Summary = new DataTable();
    }
}
