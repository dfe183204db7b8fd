/*
 * Links a product and a payment type to a payment term. Only PaymentTermID is required, and
 * Required rejects just null, so 0 passes.
 */
#region Using Directives

using System;
using System.ComponentModel.DataAnnotations;

#endregion

namespace Models
{
    public class Product_PaymentTerm : BaseClass
    {
        public Int32? ProductID { get; set; }

        public Int32? PaymentTypeID { get; set; }

        [Required]
        public Int32? PaymentTermID { get; set; }

        public string Name { get; set; }
    }
}
