/*
 * Request data for an offer PDF of one product. It combines customer, currency, delivery country
 * and user with lists of quantities, logos and additional costs. Each Quantity wraps one nullable
 * amount and each PDFOfferLogo describes one logo. Each AdditionalCostsList entry picks a cost
 * and, optionally, one of its options.
 */
using System.Collections.Generic;

namespace Models
{
    public class OfferProductPdf
    {
        public int? ProductID { get; set; }
        public int? CustomerID { get; set; }
        public int? CurrencyID { get; set; }
        public string DeliveryCountry { get; set; }
        public int? UserID { get; set; }
        public List<Quantity> Quantities { get; set; }
        public List<PDFOfferLogo> Logos { get; set; }
        public List<AdditionalCostsList> AdditionalCosts { get; set; }
    }

    public class Quantity
    {
        public int? QuantityAmount { get; set; }
    }


    public class PDFOfferLogo
    {        
        public int NumberofColors { get; set; }
        public int LogoTypeID { get; set; }
        public int? LogoPositionID { get; set; }
        public int? LogoMaxAreaID { get; set; }
    }

    public class AdditionalCostsList
    {
        public int AdditionalCostID { get; set; }
        public int? AdditionalCostOptionID { get; set; }
    }

}
