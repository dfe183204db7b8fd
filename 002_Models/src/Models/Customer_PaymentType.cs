/*
 * Plain record linking a customer to a payment type with its name.
 */
namespace Models
{
    public class Customer_PaymentType : BaseClass
    {
        public int? CustomerID { get; set; }
        public int? PaymentTypeID { get; set; }
        public string Name { get; set; }

    }
}
