/*
 * Describes a production line export: a header with line IDs and production and delivery dates,
 * and a list of order item rows. Each row is tied to one production line and carries order,
 * invoice, delivery, price and cost data along with its item states.
 */
using System;
using System.Collections.Generic;

namespace Models
{
    public class ProductionLineExport
    {
        /// <summary>
        /// ProductionLineIDs is a single string, while each order row holds one int
        /// ProductionLineID. The string's format is not defined here.
        /// </summary>
        public string ProductionLineIDs { get; set; }

        public DateTime? ProductionDate { get; set; }

         public DateTime? DeliveryDate { get; set; }

        public List<ProductionLineExportOrderItemDetails> Orders { get; set; }
    }

    public class ProductionLineExportOrderItemDetails
    {
        public int ProductionLineID { get; set; }

        public int ProductID { get; set; }
        
        public int OrderItemID { get; set; }
        
        public int OrderID { get; set; }
       
        public string OrderIdManual { get; set; }
       
        public int CustomerID { get; set; }
       
        public string InvoiceRecipient { get; set; }
       
        public string InvoiceCompanyName { get; set; }

        public string InvoiceCountryName { get; set; }

        public string DeliveryRecipient { get; set; }

        public string DeliveryCompanyName { get; set; }

        public string DeliveryCountryName { get; set; }

        public string ProductIdManual { get; set; }

        public int Quantity { get; set; }

        public string PaymentType { get; set; }

        public string CurrencyCode { get; set; }

        /// <summary>
        /// Price and the cost and fee fields are nullable decimals, so summing them with + gives
        /// null if any one is null.
        /// </summary>
        public decimal? Price { get; set; }

        public decimal? TransportationCost { get; set; }

        public decimal? UpdatedTransportationCost { get; set; }

        public decimal? AdditionalTransporationCost { get; set; }

        public decimal? OrderItemCustomFee { get; set; }

        public decimal? ShippingFee { get; set; }

        /// <summary>
        /// Product properties, additional costs and branding options are carried as strings, not
        /// lists.
        /// </summary>
        public string ProductProperties { get; set; }
      public string AdditionalCosts { get; set; }

        public string BrandingOptions { get; set; }

        public List<OrderItemState> OrderItemStates { get; set; }
    }
}
