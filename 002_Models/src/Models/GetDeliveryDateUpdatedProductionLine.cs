/*
 * Carries production lines whose delivery date was updated, with one flat row per line. Each row
 * joins the order identifiers, the buyer's name and emails, the payment type and language, the
 * product and its supplier, the delivery date, and the selling customer's webshop theme, images,
 * site and contact emails into one object. Any consumer can therefore work from a single row
 * without joining other models.
 */
using System;
using System.Collections.Generic;

namespace Models
{
    public class GetDeliveryDateUpdatedProductionLine
    {
        public List<UpdatedProductionLinesList> UpdatedProductionLines { get; set; }
        /// <summary>
        /// This class is nested inside the wrapper, so outside code must name it
        /// GetDeliveryDateUpdatedProductionLine.UpdatedProductionLinesList.
        /// </summary>
        public class UpdatedProductionLinesList
        {
            public int Orderid { get; set; }
            public string OrderIdManual { get; set; }
            public string UserName { get; set; }
            public string UserEmail { get; set; }
            public int PaymentTypeID { get; set; }
            public string LanguageCode { get; set; }
            public string DomainName { get; set; }
            public string CustomerEmail { get; set; }
            public string CustomerContactNumber { get; set; }
            public string CustomerImageName { get; set; }
            public int ProductID { get; set; }
            public string ProductIdManual { get; set; }
            public int SupplierID { get; set; }
            /// <summary>
            /// DeliveryDate and ProductionLineCreationDate are non-nullable, so every row carries
            /// both dates.
            /// </summary>
            public DateTime DeliveryDate { get; set; }
            public string CustomerTheme { get; set; }
            public string ProductName { get; set; }
            public string ProductImageName { get; set; }
            public string ProductDescription { get; set; }
            public int CustomerID { get; set; }
            public string CustomerWebsite { get; set; }
            public string CustomerSupportEmail { get; set; }
            public string CustomerSalesEmail { get; set; }
            public string DeliveryNotificationMessage { get; set; }
            /// <summary>
            /// These two flags are nullable, so a row can leave either one unset.
            /// </summary>
            public bool? DonotAllowJoinOrders { get; set; }
            public bool? ChangeDeliveryDateText { get; set; }
            public string EmailForInvoices { get; set; }
            public DateTime ProductionLineCreationDate { get; set; }

            public string InvoiceRecipientEmail { get; set; }
            public string DeliveryEmail { get; set; }
            public string BuyerName { get; set; }
        }



    }
}
