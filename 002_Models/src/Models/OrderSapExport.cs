/*
 * Export view of a single order that nests its suborders; each SapSuborder holds its SapOrderItem
 * lines with their logos, costs and states. The order carries status details, customer data,
 * invoice and delivery addresses and the payment type. It also carries amounts in one currency
 * with VAT and payment transaction data. It inherits BaseClass.
 */
using System;
using System.Collections.Generic;

namespace Models
{    
    public class OrderSapExport : BaseClass
    {
        public int? OrderID { get; set; }        
        public DateTime? OrderCreationDate { get; set; }
        public string OrderStatus { get; set; }

        /// <summary>
        /// The status is held both as display text in OrderStatus and as an ID, code and date here.
        /// Nothing in this type keeps the two consistent.
        /// </summary>
        public int? OrderStatusID { get; set; }
        public string OrderStatusCode { get; set; }
        public DateTime? OrderStatusDate { get; set; }

        public string OrderIdManual { get; set; }
        
        public int? CustomerID { get; set; }
        public string CustomerName { get; set; }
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
        public int? UserID { get; set; }
        public string UserName { get; set; }
        public string InvoiceRecipient { get; set; }
        public string InvoiceAddress { get; set; }
        public string InvoiceCity { get; set; }
        public string InvoicePostalCode { get; set; }
        public string InvoiceCountry { get; set; }
        public string InvoiceCountryName { get; set; }
        public string DeliveryRecipient { get; set; }
        public string DeliveryAddress { get; set; }
        public string DeliveryCity { get; set; }
        public string DeliveryPostalCode { get; set; }
        public string DeliveryCountry { get; set; }
        public string DeliveryCountryName { get; set; }
        public string VAT { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public string Comment { get; set; }
        public int? PaymentTypeID { get; set; }
        public string PaymentTypeCode { get; set; }
        public string PaymentTypeName { get; set; }
        /// <summary>
        /// Three amounts sit side by side: OrderAmount, a current amount and that current amount
        /// with VAT. VATPercentage is a double, so combining it with these decimals needs an
        /// explicit cast.
        /// </summary>
        public decimal? OrderAmount { get; set; }
        public decimal? OrderCurrentAmount { get; set; }
        public decimal? OrderCurrentAmountWithVAT { get; set; }
        public int? CurrencyID { get; set; }
        public string CurrencyCode { get; set; }
        public double? VATPercentage { get; set; }
        public string LanguageCode { get; set; }
        public string UserCompanyName { get; set; }
        public string InternalNote { get; set; }

        /// <summary>
        /// In these payment transaction fields the date is a string and the currency is an int ID.
        /// Unlike OrderCreationDate, this type enforces no date format and no currency code here.
        /// </summary>
        public string ePayTxnID { get; set; }
        public decimal? ePayAmmount { get; set; }
        public int? ePayCurrency { get; set; }
        public string ePayDate { get; set; }

        public List<SapSuborder> Suborders { get; set; }
    }    
}
