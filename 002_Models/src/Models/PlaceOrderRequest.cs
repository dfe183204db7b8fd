/*
 * Request to place an order from shopping cart items. It carries customer, currency, payment type
 * and delivery details, plus optional extras such as a purchase order number, reward IDs and
 * packing type. DataAnnotations mark the required fields and cap string lengths. A null string
 * passes StringLength, so only Required fields must be filled.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class PlaceOrderRequest
    {
        public int? UserID { get; set; }
        public string UserBrowserID { get; set; }

        /// <summary>
        /// Required on a nullable int rejects only null. There is no Range here, so zero or
        /// negative IDs pass.
        /// </summary>
        [Required]
        public int? CustomerID { get; set; }
        [Required]
        public int? CurrencyID { get; set; }

        [StringLength(50)]
        public string DeliveryCompanyName { get; set; }

        [StringLength(100)]
        public string DeliveryRecipient { get; set; }

        [Required(AllowEmptyStrings = false), StringLength(1500)]
        public string DeliveryAddress { get; set; }

         [StringLength(500)]
        public string DeliveryAddress2 { get; set; }

         [StringLength(500)]
        public string DeliveryAddress3 { get; set; }

         [Required(AllowEmptyStrings = false), StringLength(100)]
        public string DeliveryCity { get; set; }

         [ StringLength(100)]
        public string DeliveryPostalCode { get; set; }

         /// <summary>
         /// StringLength(2) caps the country at two characters but sets no minimum, so a single
         /// character passes.
         /// </summary>
         [Required(AllowEmptyStrings = false),StringLength(2)]
        public string DeliveryCountry { get; set; }

         [ StringLength(100)]
        public string DeliveryEmail { get; set; }

         [ StringLength(100)]
        public string DeliveryPhoneNumber { get; set; }

        public string DeliveryInstructions { get; set; }

         [StringLength(100)]
        public string VAT { get; set; }

        public string Comment { get; set; }

        [Required]
        public int? PaymentTypeID { get; set; }

        /// <summary>
        /// Required rejects a null list but accepts an empty one.
        /// </summary>
        [Required]
        public List<PlaceOrderRequestShoppingCartItem> ShoppingCartItems { get; set; }

        [StringLength(200)]
        public string Purchaseorderno { get; set; }
        public List<int> PickupatWarehouseItems { get; set; }

        public string ShippingMethod { get; set; }

        public string RewardIds { get; set; }
        public string PackingType { get; set; }
        public string DeliveryAddressType { get; set; }
        public bool? IsChildShop { get; set; }
    }
}
