/*
 * Holds the flat data behind an order invoice: order identity and status, the customer and a
 * parent customer, the ordering user, separate invoice and delivery addresses, and payment
 * details. It also holds amount totals with currency and VAT rate, followed by the order items,
 * profit and UPS shipments. Every member is an auto-property with no logic, so callers fill it and
 * read it. OrderItemTotalFee is a separate small holder of nullable fee totals.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class OrderInvoiceJson
    {
         public int OrderID { get; set; }
        public DateTime OrderCreationDate { get; set; }
       public string OrderIdManual { get; set; }
        public int OrderStatusID { get; set; }
       public string OrderStatusCode { get; set; }
       public DateTime OrderStatusDate { get; set; }
       public int CustomerID { get; set; }
       public string CustomerName { get; set; }
       public string CustomerCompanyName { get; set; }
       public string CustomerAddress { get; set; }
       public string CustomerCity { get; set; }
       public string CustomerPostalCode { get; set; }
       public string CustomerCountry { get; set; }
       public string CustomerLogoURL { get; set; }
       public string CustomerContactNumber { get; set; }
       public string CustomerContactEmail { get; set; }
       public string domainName { get; set; }
       public string CustomerCountryName { get; set; }
       public string CustomerVAT { get; set; }
       public string CustomerBankName { get; set; }
       public string CustomerAccountNumber { get; set; }
       public string CustomerIbanNumber { get; set; }
       public string CustomerSwiftNumber { get; set; }
       public bool OrderConfirmationOnlyForISPs { get; set; }


        public int UserID { get; set; }
       public string UserName { get; set; }
       public string UserDepartment { get; set; }
       /// <summary>
       /// The Invoice and Delivery groups are separate, so the invoice and the goods can go to
       /// different places. Each group has a country field and a country name field, and nothing
       /// here keeps the two in step.
       /// </summary>
       public string InvoiceRecipient { get; set; }
       public string InvoiceAddress { get; set; }
       public string InvoiceAddress2 { get; set; }
       public string InvoiceAddress3 { get; set; }
       public string InvoiceCity { get; set; }
       public string InvoicePostalCode { get; set; }
       public string InvoiceCountry { get; set; }
       public string InvoiceCountryName { get; set; }

        public string DeliveryRecipient { get; set; }
       public string DeliveryAddress { get; set; }

        public string DeliveryAddress2 { get; set; }
       public string DeliveryAddress3 { get; set; }
       public string DeliveryCity { get; set; }
       public string DeliveryPostalCode { get; set; }
       public string DeliveryCountry { get; set; }
       public string DeliveryCountryName { get; set; }
       public string DeliveryCompanyName { get; set; }
       public string DeliveryPhoneNumber { get; set; }
       public string DeliveryEmail { get; set; }
       public string VAT { get; set; }
       public string Email { get; set; }
       public string InvoiceRecipientEmail { get; set; }
       public string PhoneNumber { get; set; }
       public string Comment { get; set; }
       public int PaymentTypeID { get; set; }
       public string PaymentTypeCode { get; set; }
       public string PaymentTypeName { get; set; }
       public bool isPaymentReceived { get; set; }
       /// <summary>
       /// Amounts come in three families: current, without rejected items, and ISPs. Each family
       /// has an amount, a VAT amount and an amount with VAT. All are stored separately and none is
       /// computed from another here, so whoever fills them must keep them consistent. They are
       /// doubles, while OrderItemTotalFee uses decimal, so moving values between them needs an
       /// explicit cast.
       /// </summary>
       public double OrderAmount { get; set; }
       public double OrderCurrentAmount { get; set; }
       public double OrderCurrentVATAmount { get; set; }
       public double OrderCurrentAmountWithVAT { get; set; }
       public double OrderCurrentAmountWithoutRejectedItems { get; set; }
       public double OrderCurrentVATAmountWithoutRejectedItems { get; set; }
       public double OrderCurrentAmountWithVATWithoutRejectedItems { get; set; }
       public double OrderCurrentAmountISPs { get; set; }
       public double OrderCurrentVATAmountISPs { get; set; }
       public double OrderCurrentAmountWithVATISPs { get; set; }
       public int CurrencyID { get; set; }
       public string CurrencyCode { get; set; }
       /// <summary>
       /// Nullable, so an unknown VAT rate stays null rather than reading as 0 percent.
       /// </summary>
       public double? VATPercentage { get; set; }



        public string LanguageCode { get; set; }
     
       public string UserCompanyName { get; set; }
       public string InternalNote { get; set; }
       public bool isConsumerOrder { get; set; }
       public bool isInternalOrder { get; set; }
       public bool hideOrderConfirmationLink { get; set; }
       public int NumberOfOrderItems { get; set; }
       /// <summary>
       /// The ParentCustomer fields repeat the address, contact and bank fields for a parent
       /// customer and are filled independently of the Customer fields.
       /// </summary>
       public string ParentCustomerAddress { get; set; }
       public string ParentCustomerCity { get; set; }
       public string ParentCustomerVAT { get; set; }
       public string ParentCustomerContactNumber { get; set; }
       public string ParentCustomerContactEmail { get; set; }
       public string ParentCustomerImageName { get; set; }
       public string ParentCustomerBankName { get; set; }
       public string ParentCustomerAccountNumber { get; set; }
       public string ParentCustomerIbanNumber { get; set; }
       public string ParentCustomerSwiftNumber { get; set; }
       public bool isExpressOrder { get; set; }


        public bool ShowApproveOrderButton { get; set; }
        public string CompanyName { get; set; }
        public string Purchaseorderno { get; set; }
        public string ShopDetailsName { get; set; }
        public bool isSocialMediaSharingEnabled { get; set; }

        /// <summary>
        /// OrderItems starts null. TotalItemsCount and NumberOfOrderItems are separate ints and are
        /// not derived from the list's Count.
        /// </summary>
        public IList<Models.OrderItem> OrderItems { get; set; }
        public OrderProfit OrderProfit { get; set; }
        public int TotalItemsCount { get; set; }
        public IList<Models.UPSShipment> UPSShipment { get; set; }
        public string CustomerTheme { get; set; }
        public bool isDeleted { get; set; }

        /// <summary>
        /// Action is a bare int; no enum or range constrains it in this class.
        /// </summary>
        public int Action { get; set; }
    }

    public class OrderItemTotalFee
    {
        /// <summary>
        /// All three totals are nullable decimals, so a missing fee is null, not 0. Adding them
        /// with + gives null if any one of them is null.
        /// </summary>
        public decimal? TotalCustomFee { get; set; }
        public decimal? TotalShippingFee { get; set; }
        public decimal? TotalTransporationcost { get; set; }
    }
}
