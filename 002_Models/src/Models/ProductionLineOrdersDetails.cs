/*
 * Holds one flat row per order item, with order, customer, user and recipient fields, payment type
 * and mode, and totals. Nullable flags record payment, internal-order, branding, delivery-note,
 * dispatch and delivery state. Every member is an auto-property.
 */
using System;

namespace Models
{
    public class ProductionLineOrderDetails : BaseClass
    {
        public int OrderID { get; set; }
        public int OrderItemID { get; set; }
        public DateTime OrderCreationDate { get; set; }
        public string OrderIdManual { get; set; }
        public int CustomerID { get; set; }
        public string WebShop { get; set; }
        public int? UserID { get; set; }
        public string UserName { get; set; }
        public string InvoiceRecipient { get; set; }
        public string DeliveryRecipient { get; set; }
        public int? PaymentTypeID { get; set; }
        public string PaymentTypeCode { get; set; }
        public bool? isPaymentReceived { get; set; }
        public bool? isInternalOrder { get; set; }
        public bool? hasBrandingOption { get; set; }
        public bool? isDeliveryNoteGenerated { get; set; }
        public int? DeliveryNoteQuantity { get; set; }
        public bool? isDispatched { get; set; }
        public bool? isDelivered { get; set; }
        public string PaymentMode { get; set; }

        /// <summary>
        /// TotalQuantity is a plain int and defaults to 0, whereas DeliveryNoteQuantity stays null
        /// until it is set.
        /// </summary>
        public int TotalQuantity { get; set; }
        public string CompanyName { get; set; }
        public string InvoiceCountry { get; set; }
        public string DeliveryCountry { get; set; }
        public int? ProductionLineID { get; set; }
    }
}
