/*
 * Defines the email message model plus two request shapes, EmailBulk and MoveEmail, each carrying
 * a list of email IDs for one operation. All checks come from DataAnnotations attributes, so
 * limits apply only when a validator checks the object.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class Email : BaseClass
    {
        public int? EmailID { get; set; }
        public int? UserID { get; set; }
        /// <summary>
        /// Range lets null through, so Required is what rejects a missing SenderID. ReceiverID has
        /// no Required and may stay null.
        /// </summary>
        [Required][Range(0, double.MaxValue)]
        public int? SenderID { get; set; }
        [Range(0, double.MaxValue)]
        public int? ReceiverID { get; set; }
        /// <summary>
        /// The lower bound is 1, so a CustomerID of 0 fails while null still passes.
        /// </summary>
        [Range(1, double.MaxValue)]
        public int? CustomerID { get; set; }
        public string CustomerName { get; set; }
        public int? EmailTypeID { get; set; }
        [Required, StringLength(20)]
        public string EmailType { get; set; }
        [Required, StringLength(100)]
        public string Subject { get; set; }
        public string Body { get; set; }
        /// <summary>
        /// AllowEmptyStrings = true rejects null but accepts "", so SenderType and ReceiverType
        /// must be set yet may be empty.
        /// </summary>
        [Required(AllowEmptyStrings = true), StringLength(50)]
        public string SenderType { get; set; }
        [Required(AllowEmptyStrings = true), StringLength(50)]
        public string ReceiverType { get; set; }
        public DateTime? SendingTime { get; set; }
        public bool? isImportant { get; set; }
        public bool? isDraft { get; set; }
        public bool? isTrash { get; set; }
        public bool? isDeleted { get; set; }
        public int? RelatedToEmailID { get; set; }
        public int? OriginalEmailID { get; set; }
        [Required]
        public string Status { get; set; }
        public string SenderName { get; set; }
        public string SenderEmail { get; set; }
        public string SenderImageName { get; set; }
        public string SenderImageURL { get; set; }
        
        public string ReceiverName { get; set; }
        public string ReceiverEmail { get; set; }
        public string ReceiverImageName { get; set; }
        public string ReceiverImageURL { get; set; }
        public bool? isUnreadLink { get; set; }
        public bool? isUnreadWebshop { get; set; }
        public bool? isUnreadByUser { get; set; }
        /// <summary>
        /// TotalItemsCount and the unread and reply counters are plain nullable ints with no
        /// validation attributes.
        /// </summary>
        public int? TotalItemsCount { get; set; }
        public int? NumberOfUnreadEmails { get; set; }
        public int? NoOfUnreadByWebshop { get; set; }
        public int? TotalReplies { get; set; }

    }
    public class EmailBulk
    {
        /// <summary>
        /// One ActionType and one Value go with every ID in EmailIDs.
        /// </summary>
        [Required]
        public string ActionType { get; set; }
        [Required]
        public System.Collections.Generic.List<int> EmailIDs { get; set; }
        [Required]
        public bool Value { get; set; }
    }

    public  class MoveEmail
    {
        [Required]
        public string From { get; set; }
        /// <summary>
        /// Required on a list rejects only null, so an empty EmailIDs list passes validation.
        /// </summary>
        [Required]
        public System.Collections.Generic.List<int> EmailIDs { get; set; }
        [Required]
        public string To { get; set; }
        [Required]
        public int  UserID { get; set; }


    }

}
