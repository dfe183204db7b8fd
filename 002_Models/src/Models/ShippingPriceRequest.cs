/*
 * Input for a shipping price query: the user, the invoice and delivery countries with their postal
 * codes, a shipment type, the customer, and the items to ship.
 */
using System;
using System.Collections.Generic;

namespace Models
{
    public class ShippingPriceRequest
    {
        public string UserName { get; set; }
        public string UserEmail { get; set; }
        public string UserCompanyName { get; set; }
        public string InvoiceCountry { get; set; }
        public string InvoiceCountryPostalCode { get; set; }
        public string DeliveryCountry { get; set; }
        public string DeliveryCountryPostalCode { get; set; }
        public string ShipmentType { get; set; }
        public int CustomerID { get; set; }
        public List<ShippingItem> Items { get; set; }
    }

    public class ShippingItem
    {
        public DateTime? DeliveryDate { get; set; }

        public string ItemNumber { get; set; }

        public string ItemName { get; set; }

        /// <summary>
        /// Quantity is an int, while Weight and PiecesPerUnit are nullable doubles, so the per-item
        /// weight may be absent.
        /// </summary>
        public int Quantity { get; set; }

        public double? Weight { get; set; }

        public double? PiecesPerUnit { get; set; }
    }

    

    
}
