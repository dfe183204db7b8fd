/*
 * Pairs a cost type ID with a code and name, the kind of ID that ProductAdditionalCost stores in
 * DefaultProductAdditionalCostTypeID.
 */
#region Using Directives

using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
#endregion

namespace Models
{
    public class ProductAdditionalCostType : BaseClass
    {
        public Int32? ProductAdditionalCostTypeID { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }
    }
}
