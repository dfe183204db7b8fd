/*
 * One order line in the export, linked to its production line, order, suborder and supplier. It
 * holds product data, ordered quantity, color, dates and flags for sample, express and deletion.
 * It nests its additional and governmental costs, printed logos and item states.
 */
using System;
using System.Collections.Generic;

namespace Models
{    
    public class SapOrderItem
    {
        public int? ProductionLineId { get; set; }
        public int? OrderItemID { get; set; }
        public DateTime? OrderItemCreationDate { get; set; }
        public string OrderItemIdManual { get; set; }
        public string OrderIdManual { get; set; }
        public int? SuborderID { get; set; }
        public string SuborderNumber { get; set; }
        public decimal? SuborderTransportationCost { get; set; }
        public decimal? ProductPrice { get; set; }
        /// <summary>
        /// These amounts are stored side by side: without transportation cost, the transportation
        /// cost itself, the total and the total with VAT. Nothing in this type derives the total
        /// from its parts.
        /// </summary>
        public decimal? OrderItemAmountWithoutTransportationCost { get; set; }
        public decimal? OrderItemTransportationCost { get; set; }
        public decimal? OrderItemAmount { get; set; }
        public decimal? OrderItemAmountWithVAT { get; set; }
        public int? SupplierID { get; set; }        
        public string SupplierName { get; set; }
        public int? ProductID { get; set; }
        public string ProductIdManual { get; set; }
        public string ProductName { get; set; }
        public string ProductDescription { get; set; }
        public string ProductUnitName { get; set; }
        public string ProductImageName { get; set; }
        public string ProductImageURL { get; set; }
        public int? ProductMinimumOrder { get; set; }
        public int? ProductMinimumProductionOrder { get; set; }
        public int? PiecesPerUnit { get; set; }
        public double? UnitWeight { get; set; }
        /// <summary>
        /// The sample flags are nullable bools, so null, false and true are three distinct values.
        /// A check such as == true treats null the same as false.
        /// </summary>
        public bool? isSampleOrderItem { get; set; }
        public bool? isSampleWithoutLogo { get; set; }

        public decimal? SampleWithoutLogoPrice { get; set; }
        public bool? isSampleWithLogo { get; set; }
        public int? OrderedQuantity { get; set; }
        public int? ProductionLinePriceID { get; set; }
        public DateTime? ProductionDate { get; set; }
        public DateTime? DeliveryDate { get; set; }
        /// <summary>
        /// This count is kept separately from OrderedQuantity.
        /// </summary>
        public int? ProductionLineOrderedQuantity { get; set; }
        public string Comment { get; set; }        
        public int? ProductColorID { get; set; }
        public string ProductColorName { get; set; }
        public string ProductColorCode { get; set; }
        public bool? IsDeleted { get; set; }
        public bool? IsExpressOrder { get; set; }

        public List<SapProductAdditionalCost> ProductAdditionalCosts { get; set; }
        public List<SapProductGovernmentalCost> ProductGovernmentalCosts { get; set; }
        public List<SapOrderLogo> OrderLogos { get; set; }

        public List<SapOrderItemState> OrderItemStates { get; set; }
    }  
}
