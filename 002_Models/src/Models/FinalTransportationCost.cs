/*
 * Gives a product's final transport cost and service, dispatch date and combined weight, along
 * with the supplier and warehouse involved.
 */
using System;

namespace Models
{
    public class FinalTransportationCost
    {
        public int ProductID { get; set; }

        public decimal Transportationcost { get; set; }

        public string TransportationService { get; set; }

        public DateTime DispatchDate { get; set; }

        public double CombinedWeight { get; set; }

        public int SupplierID { get; set; }

        public int WarehouseID { get; set; }
    }
}
