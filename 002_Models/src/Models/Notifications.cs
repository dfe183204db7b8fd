/*
 * Groups three lists of nested row types under one object derived from BaseClass. Two lists share
 * the EmailList shape and one uses ProductDetails. Both nested classes hold only auto-properties
 * and have no behavior.
 */
using System;
using System.Collections.Generic;

namespace Models
{
    public class Notifications : BaseClass
    {
        public List<EmailList> UserEmails { get; set; }
        public List<EmailList> CustomerEmails { get; set; }
        public List<ProductDetails> ProdDetails { get; set; }

        public class ProductDetails
        {
            public int? ProductID { get; set; }
            public string SupplierName { get; set; }
            public DateTime? ProductionDate { get; set; }
            public DateTime? DeliveryDate { get; set; }
            public int? CustomerID { get; set; }
            public string ProductImageName { get; set; }
        }


        public class EmailList
        {
            public int? UserID { get; set; }
            public string EmailID { get; set; }
            /// <summary>
            /// Quantity and OrderItemID are non-nullable ints, so an unset row reads 0 for both,
            /// unlike the nullable ID fields beside them.
            /// </summary>
            public int Quantity { get; set; }
            public int OrderItemID { get; set; }
            public string OrderID { get; set; }
            public string CustomerName { get; set; }
            public int? CustomerID { get; set; }
            public string UserName { get; set; }
            /// <summary>
            /// Both prices are nullable decimals, so a row can leave either one unset, and Currency
            /// is a separate string.
            /// </summary>
            public decimal? OldPrice { get; set; }
            public decimal? NewPrice { get; set; }
            public string Currency { get; set; }
            public string LanguageCode { get; set; }
            public int? ProductID { get; set; }
            public string ProductName { get; set; }
            public string OrderNumber { get; set; }
            public string UserLanguage { get; set; }

        }
    }
}
