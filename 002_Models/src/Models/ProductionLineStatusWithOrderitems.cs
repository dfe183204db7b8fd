/*
 * Pairs a production line ID with a status flag, an optional date and a note.
 */
using System;

namespace Models
{
    public class ProductionLineStatusWithOrderitems
    {
        public bool Status { get; set; }
        public DateTime? Date { get; set; }
        public int ProductionLineID { get; set; }
        public string Note { get; set; }
    }
}
