/*
 * A single inquiry about a product. It carries who asked (user, customer, company, email), what
 * they want (description, quantity, colour, logo, delivery time, target price), the status as both
 * an ID and a code, attached files, and unread flags. Only CompanyName, Email and Quantity carry
 * validation attributes.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using Models.Helper;

namespace Models
{
    public class Inquiry : BaseClass
    {
        public int? InquiryID { get; set; }
        public int? InquiryStatusID { get; set; }

        public string InquiryStatusCode { get; set; }

        public int? UserID { get; set; }
        public string UserName { get; set; }
        public int? ProductID { get; set; }
        public int? CustomerID { get; set; }
        
        [StringLength(100)]
        public string CompanyName { get; set; }
        /// <summary>
        /// EmailAddress and StringLength both accept null, so an inquiry with no email still passes
        /// validation.
        /// </summary>
        [StringLength(100), EmailAddress]
        public string Email { get; set; }

        public string ProductDescription { get; set; }
        /// <summary>
        /// Zero passes this range, and null is not checked at all.
        /// </summary>
        [Range(0, int.MaxValue)]
        public int? Quantity { get; set; }
        public string Color { get; set; }
        public string Logo { get; set; }
        public DateTime? DeliveryTime { get; set; }
        /// <summary>
        /// This is a string, so free text such as "about 5 each" is kept as entered.
        /// </summary>
        public string TargetPrice { get; set; }
        public string Comment { get; set; }

        public bool? isImportant { get; set; }

        /// <summary>
        /// The backing field plus a plain getter and setter behaves exactly like an auto-property.
        /// </summary>
        DateTime? _InquiryDate;
        public DateTime? InquiryDate { get { return _InquiryDate; } set { _InquiryDate = value; } }

        /// <summary>
        /// There is no initializer, so this list is null until something assigns it.
        /// </summary>
        public List<InquiryFile> InquiryFiles { get; set; }
        public int? TotalItemsCount { get; set; }

        /// <summary>
        /// Language code related with inquiry
        /// </summary>
        public string LanguageCode { get; set; }

        /// <summary>
        /// Product name
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// Product cusmom "Article No."
        /// </summary>
        public string ProductIdManual { get; set; }

        public bool? isUnreadLink { get; set; }
        public bool? isUnreadWebshop { get; set; }

        /// <summary>
        /// Customer object
        /// </summary>
        public Customer Customer { get; set; }

        public bool? IsChildShop { get; set; }
    }
}
