using Models.Helper;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    /// <summary>
    /// Colour attached to an order logo. Both IDs are nullable and carry no Required rule, so a
    /// colour passes validation before it is linked to a logo.
    /// </summary>
    public class OrderLogoColor : BaseClass
    {

        public int? OrderLogoColorID { get; set; }
        public int? OrderLogoID { get; set; }

        /// <summary>
        /// With AllowEmptyStrings off, null, empty and whitespace-only text all fail Required.
        /// StringLength caps the length at 50 but sets no minimum.
        /// </summary>
        [Required(AllowEmptyStrings = false), StringLength(50)]
        public string Color { get; set; }
    }

    /// <summary>
    /// Order with customer, invoice, delivery, payment and total fields. The attributes only take
    /// effect when DataAnnotations validation is run over an instance; setting a property checks
    /// nothing. The Required IDs are int?, so a missing one stays null and fails Required, where a
    /// plain int would read 0 and pass.
    /// </summary>
    public class Order : BaseClass
    {

        //Order ID
        public int? OrderID { get; set; }

        /// <summary>
        /// Order creation date
        /// </summary>
        public DateTime? OrderCreationDate { get; set; }

        /// <summary>
        /// Order number prefix
        /// </summary>
        public string OrderNumberPrefix { get; set; }

        /// <summary>
        /// Reference field for user to fill custom/user numbers
        /// </summary>
        [StringLength(100)]
        public string OrderIdManual { get; set; }

        /// <summary>
        /// Current order status
        /// </summary>
        public int? OrderStatusID { get; set; }

        /// <summary>
        /// Current order status code, Possible values: RECEIVED, DRAFT, LOST, ARCHIVED, WAITING_CONFIRMATION, PENDING_ACTIVATION, SUBMITTED, CONFIRMED, IN_PRODUCTION, READY_TO_SHIP, PARTIALLY_DELIVERED, DELIVERED, ACCEPTED, CLARIFICATION, COMPLAINT, CANCELLED"
        /// </summary>
        public string OrderStatusCode { get; set; }

        /// <summary>
        /// Order status date
        /// </summary>
        public DateTime? OrderStatusDate { get; set; }

        /// <summary>
        /// Current order status - Payment authorization status ID:
        /// 1 - Pending: order is submitted by the buyer and awaiting for seller confirmation. Do not fulfill or capture payment
        /// 2 - Authorize: first the amount is authorized on the credit card and at the same time order is confirmed by the seller. Do fulfill the order as normal, but do not capture the payment
        /// 3 - Capture: upon correct shipping of the merchandise or services fulfilled the order is switched to this status. At this stage the order is completed and the payment is automatically captured
        /// </summary>
        public int? PaymentAuthorizationStatusID { get; set; }

        /// <summary>
        /// Payment authorization status Code, Possible values: PENDING, AUTHORIZE, CAPTURE
        /// </summary>
        public string PaymentAuthorizationStatusCode { get; set; }

        /// <summary>
        /// Payment authorization status Name, Possible values: PENDING, AUTHORIZE, CAPTURE
        /// </summary>
        public string PaymentAuthorizationStatusName { get; set; }

        //Customer information
        [Required]
        public int? CustomerID { get; set; }
        /// <summary>
        /// The customer fields below carry no validation attributes, so empty or missing values
        /// pass.
        /// </summary>
        public string CustomerName { get; set; }
        public string CustomerCompanyName { get; set; }
        public string CustomerAddress { get; set; }
        public string CustomerCity { get; set; }
        public string CustomerPostalCode { get; set; }
        public string CustomerCountry { get; set; }
        public string CustomerLogoURL { get; set; }
        public string CustomerContactNumber { get; set; }

        /// <summary>
        /// Contact email for order customer
        /// </summary>
        public string CustomerContactEmail { get; set; }

        /// <summary>
        /// Customer domain name
        /// </summary>
        public string domainName { get; set; }

        /// <summary>
        /// Customer country name
        /// </summary>
        public string CustomerCountryName { get; set; }

        /// <summary>
        /// VAT number for order customer
        /// </summary>
        public string CustomerVAT { get; set; }

        /// <summary>
        /// Customer Bank Name
        /// </summary> 
        public string CustomerBankName { get; set; }

        /// <summary>
        /// Customer Bank account number
        /// </summary>
        public string CustomerAccountNumber { get; set; }

        /// <summary>
        /// Customer Iban number
        /// </summary>
        public string CustomerIbanNumber { get; set; }

        /// <summary>
        /// Customer Swift code
        /// </summary>
        public string CustomerSwiftNumber { get; set; }

        //Order confirmation mode information
        public bool? OrderConfirmationOnlyForISPs { get; set; }

        //User information
        public int? UserID { get; set; }
        /// <summary>
        /// Name and department have no length or Required rules, unlike the address fields.
        /// </summary>
        public string UserName { get; set; }
        public string UserDepartment { get; set; }

        //Invoice address
        [Required(AllowEmptyStrings = false), StringLength(100)]
        public string InvoiceRecipient { get; set; }

        /// <summary>
        /// Allows up to 1500 characters, far more than the 500 allowed for the second and third
        /// address lines.
        /// </summary>
        [Required(AllowEmptyStrings = false), StringLength(1500)]
        public string InvoiceAddress { get; set; }

        /// <summary>
        /// Invoice address line 2
        /// </summary>
        [StringLength(500)]
        public string InvoiceAddress2 { get; set; }

        /// <summary>
        /// Invoice address line 3
        /// </summary>
        [StringLength(500)]
        public string InvoiceAddress3 { get; set; }

        /// <summary>
        /// City and postal code are optional on the invoice side, while DeliveryCity is required.
        /// </summary>
        [StringLength(100)]
        public string InvoiceCity { get; set; }

        [StringLength(100)]
        public string InvoicePostalCode { get; set; }

        /// <summary>
        /// StringLength(2) is only a maximum: a one-letter code passes, and only empty or
        /// whitespace fails Required.
        /// </summary>
        [Required(AllowEmptyStrings = false), StringLength(2)]
        public string InvoiceCountry { get; set; }

        /// <summary>
        /// Nothing here checks this name against InvoiceCountry, so the two can disagree if they
        /// are set separately.
        /// </summary>
        public string InvoiceCountryName { get; set; }
        //Delivery address
        [StringLength(100)]
        public string DeliveryRecipient { get; set; }

        /// <summary>
        /// Required like InvoiceAddress, although DeliveryRecipient above it is optional.
        /// </summary>
        [Required(AllowEmptyStrings = false), StringLength(1500)]
        public string DeliveryAddress { get; set; }

        /// <summary>
        /// Delivery address line 2
        /// </summary>
        [StringLength(500)]
        public string DeliveryAddress2 { get; set; }

        /// <summary>
        /// Delivery address line 3
        /// </summary>
        [StringLength(500)]
        public string DeliveryAddress3 { get; set; }

        /// <summary>
        /// Required here, unlike InvoiceCity, so an order without a delivery city fails validation.
        /// </summary>
        [Required(AllowEmptyStrings = false), StringLength(100)]
        public string DeliveryCity { get; set; }

        [StringLength(100)]
        public string DeliveryPostalCode { get; set; }

        /// <summary>
        /// Same two-character maximum as InvoiceCountry; a length of two is not enforced as a
        /// minimum.
        /// </summary>
        [Required(AllowEmptyStrings = false), StringLength(2)]
        public string DeliveryCountry { get; set; }

        public string DeliveryCountryName { get; set; }
        public string DeliveryCompanyName { get; set; }
        /// <summary>
        /// Optional, whereas the order-level PhoneNumber below is required.
        /// </summary>
        [StringLength(100)]
        public string DeliveryPhoneNumber { get; set; }

        /// <summary>
        /// Delivery email address
        /// </summary>
        [StringLength(100)]
        public string DeliveryEmail { get; set; }
        /// <summary>
        /// Has no length limit, unlike the other delivery fields.
        /// </summary>
        public string DeliveryInstructions { get; set; }

        [StringLength(100)]
        public string VAT { get; set; }

        /// <summary>
        /// Only non-blank and length are checked; nothing here validates the address format.
        /// </summary>
        [Required(AllowEmptyStrings = false), StringLength(100)]
        public string Email { get; set; }

        /// <summary>
        /// Email for sending copy of invoice
        /// </summary>
        [StringLength(100)]
        public string InvoiceRecipientEmail { get; set; }

        /// <summary>
        /// Required, up to 100 characters, with no format check.
        /// </summary>
        [Required(AllowEmptyStrings = false), StringLength(100)]
        public string PhoneNumber { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// Payment type ID
        /// </summary>
        [Required]
        public int? PaymentTypeID { get; set; }

        /// <summary>
        /// Payment type code
        /// </summary>
        public string PaymentTypeCode { get; set; }

        /// <summary>
        /// Payment type name
        /// </summary>
        public string PaymentTypeName { get; set; }

        /// <summary>
        /// Nested type, referred to as Order.PaymentType. PaymentTypeID is a plain int?, so values
        /// other than 1 and 2 still pass validation.
        /// </summary>
        public enum PaymentType
        {
            PayByCreditCard = 1,
            PayByPayPal = 2
        }

        /// <summary>
        /// Flag that indicates is payment received
        /// </summary>
        public bool? isPaymentReceived { get; set; }

        /// <summary>
        /// Payment term ID
        /// </summary>
        public int? PaymentTermID { get; set; }

        /// <summary>
        /// Payment term name
        /// </summary>
        public string PaymentTermName { get; set; }

        /// <summary>
        /// Order price, without transportation cost
        /// </summary>
        [Required, Range(0, double.MaxValue)]
        public decimal? OrderAmount { get; set; }

        /// <summary>
        /// Order total price, without VAT, including transportation price
        /// </summary>
        public decimal? OrderCurrentAmount { get; set; }

        /// <summary>
        /// Total VAT amount
        /// </summary>
        public decimal? OrderCurrentVATAmount { get; set; }

        /// <summary>
        /// Order total price, including VAT, including transportation price
        /// </summary>
        public decimal? OrderCurrentAmountWithVAT { get; set; }

        /// <summary>
        /// Order total price excluding rejected items, without VAT, including transportation price
        /// </summary>
        public decimal? OrderCurrentAmountWithoutRejectedItems { get; set; }

        /// <summary>
        /// Total VAT amount excluding rejected items
        /// </summary>
        public decimal? OrderCurrentVATAmountWithoutRejectedItems { get; set; }

        /// <summary>
        /// Order total price excluding rejected items, including VAT, including transportation price
        /// </summary>
        public decimal? OrderCurrentAmountWithVATWithoutRejectedItems { get; set; }

        /// <summary>
        /// Order total price including only ISPs reward budget ISPs, without VAT, including transportation price
        /// </summary>
        public decimal? OrderCurrentAmountISPs { get; set; }

        /// <summary>
        /// Total VAT amount including only ISPs reward budget ISPs
        /// </summary>
        public decimal? OrderCurrentVATAmountISPs { get; set; }

        /// <summary>
        /// Order total price including only ISPs reward budget ISPs, including VAT, including transportation price
        /// </summary>
        public decimal? OrderCurrentAmountWithVATISPs { get; set; }

        /// <summary>
        /// User selected currency ID
        /// </summary>
        [Required]
        public int? CurrencyID { get; set; }

        /// <summary>
        /// Default currency code
        /// </summary>
        public string CurrencyCode { get; set; }

        /// <summary>
        /// VAT percentage
        /// </summary>
        [Required, Range(0, double.MaxValue)]
        public double? VATPercentage { get; set; }
        /// <summary>
        /// For OrderAmount and VATPercentage above, Range(0, double.MaxValue) rejects only negative
        /// values. Range lets null through, and Required catches it.
        /// </summary>
        public string LanguageCode { get; set; }
        public string UserCompanyName { get; set; }
        public string InternalNote { get; set; } // "Internal note", warning, this field is for company internal and should not be sent to client (External user)

        /// <summary>Error message explaining the reason why order confirmation has been rejected/failed. 
        /// Empty value means that order confirmation by payment provider is successful)
        /// </summary>
        public string AuthorisationErrorMessage { get; set; }

        /// <summary>
        /// Flag that indicates that order was placed as consumer
        /// </summary>
        public bool? isConsumerOrder { get; set; }

        /// <summary>
        /// Flag that indicates that order was placed as internal order
        /// </summary>
        public bool? isInternalOrder { get; set; }
        public bool? hideOrderConfirmationLink { get; set; } // Hide confirmation link

        /// <summary>
        /// Order file name
        /// </summary>
        [StringLength(100)]
        public string OrderFileName { get; set; }

        /// <summary>
        /// Order file URL
        /// </summary>
        public string OrderFileURL { get; set; }

        //ePay note: Use %v to include the variable in an url returned to the customers browser 
        [StringLength(100)]
        public string ePayTxnID { get; set; } // Unique ID of the transaction, used in eDanid Solution

        [StringLength(100)]
        public string ePayOrderID { get; set; } // Unique ID of the order. Can be used to track orders.

        /// <summary>
        /// Has no Range rule, so a null or negative amount passes validation.
        /// </summary>
        public decimal? ePayAmmount { get; set; } // The amount paid in the currency.

        public int? ePayCurrency { get; set; } // Numeric code for the order currency, used in eDanid Solution

        /// <summary>
        /// Stored as text with the day first, so comparing these strings does not order them by
        /// date. Parse the value before comparing.
        /// </summary>
        [StringLength(100)]
        public string ePayDate { get; set; } // Date of the transaction (ddmmyyyy)

        [StringLength(100)]
        public string ePayTime { get; set; } // Time of the transaction (hh:mm:ss)

        public int? ePayTxnFee { get; set; } // Only available for subscriptions: This parameter returns fee charged that transaction

        public int? ePayPaymentType { get; set; } // Credit card used for payment (Visa, Dankort,...)

        [StringLength(100)]
        public string ePayCardNo { get; set; } // Only available for Dankort: The first 4 and the last 4 digits of the credit card used for payment (1234********5678)

        public int? ePayFraud { get; set; } // Only available for MasterCard and Maestro: This parameter value is 1 if the transaction was flagged as possible fraud by the SecureCare Fraud tool

        [StringLength(100)]
        public string ePayPayerCountry { get; set; } // This parameter returns the country of the credit card’s billing address as the 2-letter ISO 3166 country code, eDanid Only

        [StringLength(100)]
        public string ePayIssuerCountry { get; set; } // This parameter returns the country the credit card was issued in as the 2-letter ISO 3166 country code, eDanid Only

        [StringLength(100)]
        public string ePayHash { get; set; }  // MD5 key. This parameter is always sent on the transactions a MD5 key is sent to ensure that a third-party have not interfered with the data and we advice ALL merchants to ALWAYS check this key.

        /// <summary>
        /// Unique nav 31 ID
        /// </summary>
        public int? LN31ID { get; set; }

        /// <summary>
        /// Last time the order has been updated
        /// </summary>
        public DateTime? LastUpdateDate { get; set; }
        //Last updated by who information
        public int? LastUpdatedByUserID { get; set; }
        public string LastUpdatedByUserName { get; set; }

        /// <summary>
        /// Number of different products in the order
        /// </summary>
        public int? NumberOfOrderItems { get; set; }

        //Parent customer information
        public int? ParentCustomerID { get; set; }
        /// <summary>
        /// Parent customer fields mirror the customer ones and, like them, have no validation
        /// attributes.
        /// </summary>
        public string ParentCustomerAddress { get; set; }
        public string ParentCustomerCity { get; set; }
        public string ParentCustomerVAT { get; set; }
        public string ParentCustomerContactNumber { get; set; }

        /// <summary>
        /// Parent customer contact email for order 
        /// </summary>
        public string ParentCustomerContactEmail { get; set; }
        public string ParentCustomerImageName { get; set; }

        /// <summary>
        /// Customer Bank Name
        /// </summary> 
        public string ParentCustomerBankName { get; set; }

        /// <summary>
        /// Customer Bank account number
        /// </summary>
        public string ParentCustomerAccountNumber { get; set; }

        /// <summary>
        /// Customer Iban number
        /// </summary>
        public string ParentCustomerIbanNumber { get; set; }

        /// <summary>
        /// Customer Swift code
        /// </summary>
        public string ParentCustomerSwiftNumber { get; set; }

        /// <summary>
        /// User budget ID
        /// </summary>
        public int? UserBudgetID { get; set; }

        /// <summary>
        /// User active budget ID
        /// </summary>
        public int? UserActiveBudgetID { get; set; }

        /// <summary>
        /// Current user budget amount, updated via database triggers
        /// </summary>
        public decimal? UserBudgetAmount { get; set; }

        /// <summary>
        /// Flag that indicates that order was flaged as express order
        /// </summary>
        public bool? isExpressOrder { get; set; }

        /// <summary>
        /// Show Approve order button on order
        /// </summary>
        public bool? ShowApproveOrderButton { get; set; }

        /// <summary>
        /// User company name
        /// </summary>
        public string CompanyName { get; set; }

        /// <summary>
        /// PO number for order 
        /// </summary>
        public string Purchaseorderno { get; set; }

        /// <summary>
        /// Shopdetails name
        /// </summary> 
        public string ShopDetailsName { get; set; }

        /// <summary>
        /// Show sharng icons on webshop for specific customer
        /// </summary>
        public bool? isSocialMediaSharingEnabled { get; set; }
        public string CustomerTheme { get; set; }

        /// <summary>
        /// Webpage contact person name
        /// </summary>
        public string CustomerContactPerson { get; set; }

        /// <summary>
        /// Calculattion of cost + margin of delta diff. 
        /// </summary>
        public decimal? AdjustedAmount { get; set; }

        /// <summary>
        /// User email
        /// </summary>
        public string UserEmail { get; set; }
        public string UserPhoneNumber { get; set; }

        /// <summary>
        /// Percent of Users responsibility 
        /// </summary>
        public double? UserDiscountPercentage { get; set; }

        /// <summary>
        /// EAN number 
        /// </summary>
        public string EANNumber { get; set; }

        /// <summary>
        /// Customer Sales email
        /// </summary>
        public string CustomerSalesEmail { get; set; }

        /// <summary>
        /// Customer Support email
        /// </summary> 
        public string CustomerSupportEmail { get; set; }

        /// <summary>
        /// Customer Sales link email
        /// </summary> 
        public string CustomerSalesLinkEmail { get; set; }

        /// <summary>
        /// Parent customer Sales email
        /// </summary>
        public string ParentCustomerSalesEmail { get; set; }

        /// <summary>
        /// Parent customer Support email
        /// </summary>
        public string ParentCustomerSupportEmail { get; set; }

        /// <summary>
        /// Parent customer Sales link email
        /// </summary>
        public string ParentCustomerSalesLinkEmail { get; set; }

        /// <summary>
        /// Customer website
        /// </summary>
        public string CustomerWebsite { get; set; }

        /// <summary>
        /// Parent customer website
        /// </summary>
        public string ParentCustomerWebsite { get; set; }

        /// <summary>
        /// Email for sending invoices
        /// </summary>
        public string EmailForInvoices { get; set; }

        /// <summary>
        /// Incoterms information
        /// </summary>
        public string Incoterms { get; set; }

        /// <summary>
        /// AWB No 
        /// </summary>
        public string AWBNo { get; set; }

        /// <summary>
        /// The collections and OrderProfit are not initialised here, so they stay null until
        /// assigned. Check for null before iterating.
        /// </summary>
        public List<Suborder> Suborders { get; set; }
        public List<OrderItem> OrderItems { get; set; }
        public OrderProfit OrderProfit { get; set; }
        /// <summary>
        /// A list despite the singular name, so it can hold several entries.
        /// </summary>
        public List<UPSShipment> UPSShipment { get; set; }
        public int? TotalItemsCount { get; set; }

        /// <summary>
        /// RemainingCapturableAmount = TotalPrice - PartiallyCapturedAmount - (Requested delivery notes charge amount)
        /// </summary>
        public decimal? RemainingCapturableAmount { get; set; } // Parameter used with ePay payment method

        /// <summary>
        /// Worked example for RemainingCapturableAmount: a total of 500, minus 200 already
        /// captured, minus 100 requested on delivery notes, leaves 200.
        /// </summary>
        public string InvoicePhoneNumber { get; set; }

        /// <summary>
        /// Non-nullable, so an absent value reads false, unlike the nullable flags above, where
        /// null means unset.
        /// </summary>
        public bool IncludeHandlingandTC { get; set; }

        /// <summary>
        /// Nullable, so null stays distinct from a cost of zero.
        /// </summary>
        public decimal? TotalSuborderHandlingCost { get; set; }

        public decimal? TotalSuborderTransportationCost { get; set; }

        public decimal? ProductAmount { get; set; }

        public string RewardIds { get; set; }

        public string DeliveryAddressType { get; set; }

        /// <summary>
        /// Free text: the two listed values are not enforced here.
        /// </summary>
        public string PackingType { get; set; } //BOXED, PALETIZED

        public bool? IsChildShop { get; set; }
    }
}
