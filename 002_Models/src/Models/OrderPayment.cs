/*
 * Pairs an order identifier with a redirect URL and a PDF URL.
 */
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class OrderPayment : BaseClass
    {
        public int? OrderID { get; set; }
        public string RedirectUrl { get; set; }
        public string PdfUrl { get; set; }
    }

}
