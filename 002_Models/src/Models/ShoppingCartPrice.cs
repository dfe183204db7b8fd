using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class ShoppingCartPrice
    {
        [Required]
        public int CustomerID { get; set; } // For sample orders CustomerID is of parent customer for which sample is ordered. Parent customer's CustomerID is used to determine the countryCode for VAT calculation
        public int? ParentCustomerID { get; set; } // Can be used to compare the ParentCustomerID and CustomerID for sample orders
        [StringLength(2)]
        public string CustomerCountry { get; set; }
        public int? UserID { get; set; } // For sample orders UserID is of the user who has placed the sample order
        [Required]
        public int CurrencyID { get; set; } // For sample orders CurrencyID is of child customer which the parent customer is disabled. So that order has better display currency during checkout.
        public string CurrencyCode { get; set; }
        public string CurrencySymbol { get; set; }
        public int? ParentCurrencyID { get; set; } // For sample orders the CurrencyID is of child customer which for which parent customer is disabled
        public string ParentCurrencyCode { get; set; }
        public string LanguageCode { get; set; }

        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string AddressLine3 { get; set; }
        public string City { get; set; }
        public string PostalCode { get; set; }
        [Required]
        [StringLength(2)]
        public string InitialDeliveryCountry { get; set; } // For sample orders the InitialDeliveryCountry is of child customer for which parent customer is disabled. So that shopping cart can display addresses based on childcustomer's country
        [StringLength(2)]
        public string DeliveryCountry { get; set; }
        public bool isPDFoffer { get; set; }
        public List<ShoppingCartItemPrice> Items { get; set; }
        public List<ShoppingCartSuborder> Suborders { get; set; }

        public decimal? TotalWithoutVAT { get; set; } // Can be used to compare with the front end values
        public double? VATPercentage { get; set; } // Can be used to compare with the front end values
        public decimal? VATAmount { get; set; } // Can be used to compare with the front end values
        public decimal? GrandTotal { get; set; } // Can be used to compare with the front end values
        public bool? isTransportationCalculated { get; set; } // Can be used to check whether the captured amount can be passed or not

        public string TransportationOrganisation { get; set; }
        public bool? IsPickupatWarehouse { get; set; }
        public string ShippingMethod { get; set; }

        public decimal? OrderitemCustomFee { get; set; }
        public decimal? OrderTotalHandlingCost { get; set; } // Can be used to compare with the front-end values
        public decimal? OrderTotalTransportationCost { get; set; } // Can be used to compare with the front-end values
        public bool? IsRewardPointValid { get; set; } // Can be used to compare with the front-end values
        public bool? IsChildUser { get; set; }
        public decimal? RewardPoints { get; set; }
        public decimal? ProductAmount { get; set; }
    }
}
