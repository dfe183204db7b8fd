/*
 * Combines a campaign display block (name, image, colours and visibility window) with a customer's
 * campaign and reward data and a paged list of products, together with their prices and
 * translations. It inherits the deletion flag and action from BaseClass, and only BlockColor,
 * TextColor and CustomerID carry [Required].
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class CampaignProduct : BaseClass
    {
        public string Name { get; set; }
        
        /// <summary>
        /// ImageName is capped at 100 characters but, unlike BillboardAd's image name, it may be
        /// left null.
        /// </summary>
        [StringLength(100)]
        public string ImageName { get; set; }
        public string ImageURL { get; set; }
        [Required]
        public string BlockColor { get; set; }
        [Required]
        public string TextColor { get; set; }

        /// <summary>
        /// Both ends of the visibility window are nullable, so either end can be left unset.
        /// </summary>
        public DateTime? VisibleFrom { get; set; }
        public bool? IsVisible { get; set; }
        public DateTime? VisibleTo { get; set; }
        [Required]
        public int CustomerID { get; set; }
        public int? NumberOfProducts { get; set; }
        public int? ProductsPageIndex { get; set; }
        public int? ProductsPageSize { get; set; }
        public int? start { get; set; }
        public int? end { get; set; }
        public string CampaignName { get; set; }
        public string CampaignDesc { get; set; }
        /// <summary>
        /// The campaign and reward expiry dates below are strings, unlike the DateTime visibility
        /// fields above.
        /// </summary>
        public string CampaignExpiredFrom { get; set; }
        public string CampaignExpiredTo { get; set; }
        public int BalancePoints { get; set; }
        public int CampaignId { get; set; }
        public int UserID { get; set; }
        public string RewardExpiredDate { get; set; }
        public int ProductCount { get; set; }
        public List<ProductPreview> Products { get; set; }
        public List<ProductPrice> ProductPrices { get; set; }
        public List<Translation> Translations { get; set; }
        public int? PageIndex { get; set; }
        public int? PageSize { get; set; }
        public int? TotalItemsCount { get; set; }
    }
}
