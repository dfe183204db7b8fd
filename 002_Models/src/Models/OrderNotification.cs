/*
 * A message tied to a suborder, where validation requires a suborder ID and a non-empty message,
 * and the sent time is a non-nullable DateTime.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class OrderNotification
    {
        public int? OrderNotificationID { get; set; }
        
        [Required]
        public int? SuborderID { get; set; }

        [Required(AllowEmptyStrings = false)]
        public string NotificationMessage { get; set; }

        public DateTime NotificationSentUTC { get; set; }
    }
}
