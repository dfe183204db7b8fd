/*
 * Combines invoice fields (IDs, type, creation date, number, order ID and number, InvoiceData
 * text, payment days as a string) with geo areas, the warehouse order payload and commercial
 * invoice references.
 */
using Models.Helper;
using Models.WarehouseIntegration;
using System;
using System.Collections.Generic;

namespace Models
{
    public class DeliveryNoteToWarehouse
    {
        public int InvoiceID { get; set; }
        public int InvoiceTypeID { get; set; }
        public DateTime InvoiceCreationDate { get; set; }
        public string InvoiceNumber { get; set; }
        public int OrderID { get; set; }
        public string InvoiceData { get; set; }
        public string OrderNumber { get; set; }
        public string PaymentTermsNumberOfDays { get; set; }
        public string ChangeDeliveryDateText { get; set; }

        /// <summary>
        /// The last four members carry the PropertyNotMapped attribute, which sets them apart from
        /// the invoice columns above; WhiOrderDto holds the nested warehouse order.
        /// </summary>
        [PropertyNotMapped]
        public List<GeoAreaCountry> GeoAreas { get; set; }

        [PropertyNotMapped]
        public WhiOrderDTO WhiOrderDto { get; set; }

        [PropertyNotMapped]
        public int? CommercialInvoiceId { get; set; }

        [PropertyNotMapped]
        public string CommercialInvoiceNumber { get; set; }
    }
}
