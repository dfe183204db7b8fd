/*
 * Pairs an optional visibility date with a list of product IDs.
 */
using System;
using System.Collections.Generic;

namespace Models
{
    public class BulkProduct
    {
        public DateTime? VisibleDate { get; set; }

        public List<int> ProductIDs { get; set; }
    }
}
