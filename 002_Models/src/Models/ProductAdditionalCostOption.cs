/*
 * Holds one priced choice under a ProductAdditionalCost, linked back by ProductAdditionalCostID,
 * with translated names.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
#endregion

namespace Models
{
    public class ProductAdditionalCostOption : BaseClass
    {
        public Int32? ProductAdditionalCostOptionID { get; set; }

        public Int32? ProductAdditionalCostID { get; set; }

        /// <summary>
        /// Same rule as the parent Price: null passes, and so does any value of 0 or more.
        /// </summary>
        [Range(0, Double.MaxValue)]
        public Decimal? Price { get; set; }

        public string Name { get; set; }

        public List<Translation> Translations { get; set; }
    }
}
