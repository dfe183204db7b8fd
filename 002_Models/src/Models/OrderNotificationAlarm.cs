/*
 * Carries one suborder row with its order and suborder keys, delivery date, user, company,
 * countries, customer, a day count to the alarm and a sent flag.
 */
using System;

namespace Models
{
    public class OrderNotificationAlarm
    {
        /// <summary>
        /// Every member is nullable, so a row can come back with any field absent.
        /// </summary>
        public int? SuborderID { get; set; }
        public int? OrderID { get; set; }
        public string SuborderNumber { get; set; }
        public DateTime? DeliveryDate { get; set; }
        public string UserName { get; set; }
        public string CompanyName { get; set; }
        public string DeliveryCountryName { get; set; }
        public string InvoiceCountryName { get; set; }
        public int? CustomerID { get; set; }
        public string CustomerName { get; set; }
        public int? DaysToNotificationAlarm { get; set; }
        public bool? IsNotificationSent { get; set; }
        public int? TotalItemsCount { get; set; }
    }
}
