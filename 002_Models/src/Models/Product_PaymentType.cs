/*
 * Links a product to a payment type with a list of terms. Each term repeats ProductID and
 * PaymentTypeID, and nothing here checks that they match the parent.
 */
#region Using Directives

using System;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
#endregion

namespace Models
{
    public class Product_PaymentType : BaseClass
    {
        public Int32? ProductID { get; set; }

        [Required]
        public Int32? PaymentTypeID { get; set; }

        public string Name { get; set; }

        public List<Product_PaymentTerm> PaymentTerms { get; set; }
    }
}
