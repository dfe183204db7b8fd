/*
 * Defines a payment type as an identifier with a code and name.
 */
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class PaymentType : BaseClass
    {

        public int? PaymentTypeID { get; set; }

        public string Code { get; set; }
        public string Name { get; set; }
    }
}
