/*
 * Groups an invoice's identifiers, type, creation date and flags with the order items and
 * suborders it covers, and inherits the members of BaseClass.
 */
using System;
using System.Collections.Generic;

namespace Models
{
    public class InvoiceItemDetails : BaseClass
    {
        public int? InvoiceID { get; set; }
        public int? OrderID { get; set; } // These order details are only used when Order-wise invoice is required
        public string InvoiceNumber { get; set; }
        public string InvoiceType { get; set; }
        public string OrderIdManual { get; set; }

        public bool OrderWise { get; set; }
        /// <summary>
        /// Typed as object, so any payload fits here and readers must cast it to the type they
        /// expect.
        /// </summary>
        public object InvoiceData { get; set; }
        public DateTime? InvoiceCreationDate { get; set; }

        public bool? isSentToUser { get; set; }
        public bool? isShipmentInvoice { get; set; }
        public int? PaymentTermsNumberOfDays { get; set; }
        public bool? ChangeDeliveryDateText { get; set; }

        // Order Item Details
        public List<OrderItem> OrderItems { get; set; }
        // Sub order Details
        public List<Suborder> SubOrderItems { get; set; }
    }
}
