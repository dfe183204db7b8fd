using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class OrderUpdate : BaseClass // This has been updated according to the order confirmation API, reference it from there to find more about the params
    {
        public int? OrderID { get; set; }
        [StringLength(50)]
        public string UserCompanyName { get; set; }

        [StringLength(100)]
        public string InvoiceRecipient { get; set; }
        [StringLength(1500)]
        public string InvoiceAddress { get; set; } // Include Recipient and phone number in the address itself
        [StringLength(500)]
        public string InvoiceAddress2 { get; set; } // Include Recipient and phone number in the address itself
        [StringLength(500)]
        public string InvoiceAddress3 { get; set; } // Include Recipient and phone number in the address itself
        [StringLength(100)]
        public string InvoiceCity { get; set; }
        [StringLength(100)]
        public string InvoicePostalCode { get; set; }
        [StringLength(2)]
        public string InvoiceCountry { get; set; }
        [StringLength(100)]
        public string DeliveryRecipient { get; set; }
        [StringLength(1500)]
        public string DeliveryAddress { get; set; } // Include Recipient and PhoneNumber in the address itself
        [StringLength(500)]
        public string DeliveryAddress2 { get; set; } // This is not used, but included in case
        [StringLength(500)]
        public string DeliveryAddress3 { get; set; } // This is not used, but included in case
        [StringLength(100)]
        public string DeliveryCity { get; set; }
        [StringLength(100)]
        public string DeliveryPostalCode { get; set; }
        [StringLength(2)]
        public string DeliveryCountry { get; set; }
        [StringLength(50)]
        public string DeliveryCompanyName { get; set; }
        [StringLength(100)]
        public string DeliveryPhoneNumber { get; set; }
        [StringLength(100)]
        public string DeliveryEmail { get; set; }
        public string DeliveryInstructions { get; set; }
        [StringLength(100)]
        public string VAT { get; set; }

        [EmailAddress]
        [StringLength(100)]
        public string Email { get; set; }
        [StringLength(100)]
        public string PhoneNumber { get; set; }
        [Required]
        public int? LastUpdatedByUserID { get; set; }
        public int? PaymentTypeID { get; set; }
        public decimal? AdjustedAmount { get; set; }
        public string Purchaseorderno { get; set; }
        public int UserID { get; set; }
        public string UserEmail { get; set; }
        public string UserPhoneNumber { get; set; }
        public string UserName { get; set; }
        public string EANNumber { get; set; }
        
        public List<SuborderUpdate> Suborders { get; set; }
        public List<OrderItemUpdate> OrderItems { get; set; }

        public string InvoiceRecipientEmail { get; set; }
        public string InvoicePhoneNumber { get; set; }
    }
}
