/*
 * Data object for a claim that a sender raises to a receiver about a delivered order, with
 * DataAnnotations rules that a validator can check. It inherits BaseClass. It links to a claim
 * type through ClaimTypeID and ClaimType, holds its attached files as ClaimFile items and embeds
 * the related Customer. Flags and IDs are nullable, so an unset value stays null instead of
 * reading as false or zero.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class Claim : BaseClass
    {
        public int? ClaimID { get; set; }

        /// <summary>
        /// Required rejects null and Range(1, Double.MaxValue) rejects zero and negatives, so 0
        /// fails validation while 1 passes. The same pair applies to ReceiverID and CustomerID.
        /// </summary>
        [Required, Range(1, Double.MaxValue)]
        public int? SenderID { get; set; }

        [Required, Range(1, Double.MaxValue)]
        public int? ReceiverID { get; set; }

        [Required, Range(1, Double.MaxValue)]
        public int? CustomerID { get; set; }

        [Required(AllowEmptyStrings = false), StringLength(50)]
        public string SenderType { get; set; }

        [StringLength(50), Required(AllowEmptyStrings = false)]
        public string ReceiverType { get; set; }

        public DateTime? SendingTime { get; set; }
        public bool? ImportantForSender { get; set; }
        public bool? ImportantForReceiver { get; set; }
        public bool? Drafts { get; set; }
        public bool? TrashForSender { get; set; }
        public bool? TrashForReceiver { get; set; }

        public int? RelatedToClaimID { get; set; }

        public bool? Locked { get; set; }
        public int? LockedByAdminID { get; set; }

        [Required(AllowEmptyStrings = false), StringLength(50)]
        public string OrderNo { get; set; }

        /// <summary>
        /// AllowEmptyStrings has no effect on a non-string type, so Required here only rejects null
        /// and any date passes. The two quantities below also only need to be present.
        /// </summary>
        [Required(AllowEmptyStrings = false), DataType(DataType.Date)]
        public DateTime? DeliveryDate { get; set; }

        [Required(AllowEmptyStrings = false)]
        public double? QuantityOfWholeShipment { get; set; }

        [Required(AllowEmptyStrings = false)]
        public double? QuantityOfDefectGoods { get; set; }

        [StringLength(50)]
        public string Compensation { get; set; }

        [StringLength(500)]
        public string Complainment { get; set; }

        [StringLength(100)]
        public string ApprovarPictureName { get; set; }

        [StringLength(100)]
        public string ClaimedPictureName1 { get; set; }

        public string Status { get; set; }

        public int? TotalItemsCount { get; set; }

        public string ProductName { get; set; }
        public string ProductImage { get; set; }
        public string ProductImageURL { get; set; }

        public int? ClaimTypeID { get; set; }

        public string ClaimType { get; set; }

        public double? DiscountPercentage { get; set; }

        public List<ClaimFile> ClaimFiles { get; set; }

        [StringLength(500)]
        public string ClaimDescription { get; set; }

        public bool? isUnreadLink { get; set; }

        public bool? isUnreadWebshop { get; set; }

        public Customer Customer { get; set; }
    }
}
