/*
 * Describes one credit note row: its order and invoice keys, number and date, nullable flags, the
 * full Order as InvoiceData, and the order's items.
 */
using System;
using System.Collections.Generic;

namespace Models
{
   public class CreditNoteListItem
    {
        public int OrderID { get; set; }
        public string OrderIdManual { get; set; }
        public int InvoiceID { get; set; }
        public string CreditNoteNumber { get; set; }
        /// <summary>
        /// The nullable date and flags let a row leave them unset, which is not the same as false.
        /// </summary>
        public DateTime? CreditNoteDate { get; set; }
        public bool? isSentToUser { get; set; }
        public bool? isShipmentInvoice { get; set; }
        public Order InvoiceData { get; set; }
        public string languageCode { get; set; }
        public bool? ChangeDeliveryDateText { get; set; }
        public List<OrderItem> OrderItems { get; set; }
    }
}
