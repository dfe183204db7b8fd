/*
 * Carries per-product production figures in one class derived from BaseClass. These cover product
 * and supplier details, delivery week bounds and minimum order sizes, production and delivery
 * dates, ordered quantities, progress flags with dates, and a status name and ID. Aggregate counts
 * follow: a total, a count across statuses and four per-status counts, so one row can carry both
 * item data and status totals.
 */
using Models.Helper;
using System;

namespace Models
{
    public class ProductionLineWidgetDetails : BaseClass
    {
        public int? ProductID { get; set; }
        public string ProductName { get; set; }
        public string ProductIdManual { get; set; }//Art. No.
        public int? SupplierID { get; set; }
        public string SupplierName { get; set; }
        public string ImageURL { get; set; }
        /// <summary>
        /// DeliveryWeeksFrom and DeliveryWeeksTo are separate nullable ints, so either end of the
        /// week range can be absent.
        /// </summary>
        public int? DeliveryWeeksFrom { get; set; }
        public int? DeliveryWeeksTo { get; set; }
        public int? MinimumOrder { get; set; }
        public int? MinimumProductionOrder { get; set; }
        public int? ProductionLineID { get; set; }

        public DateTime? ProductionDate { get; set; }
        public DateTime? DeliveryDate { get; set; }

        public DateTime? ProductionLineCreationDate { get; set; }
        /// <summary>
        /// OrderedQuantity and TotalOrderedQuantity are independent nullable ints, and no member
        /// here derives one from the other.
        /// </summary>
        public int? OrderedQuantity { get; set; }
        public int? TotalOrderedQuantity { get; set; }
        /*production statistics*/
        public bool? isProductionQuantityReached { get; set; }
        /// <summary>
        /// Each progress flag is a nullable bool, so null stays distinct from false, and the
        /// started and completed flags each have a matching date.
        /// </summary>
        public bool? isProductionDateReached { get; set; }
        public bool? isProductionStarted { get; set; }
         public DateTime? ProductionStartedDate { get; set; }
        public bool? isProductionCompleted { get; set; }
        public DateTime? ProductionCompletedDate { get; set; }
        public int? NumberOfOrders { get; set; }
        public string ProductionLineStatus { get; set; }
        public int? ProductionLineStatusID { get; set; }
        //over all items count
        public int? TotalItemsCount { get; set; }
        //all items in a searched page
        public int? TotalItemsCountAllStatuses { get; set; }
        //ID=1
        public int? Status1Count { get; set; }
        //ID=2
        public int? Status2Count { get; set; }
        //ID=3
        public int? Status3Count { get; set; }
        //ID=4
        public int? Status4Count { get; set; }

    }
}
