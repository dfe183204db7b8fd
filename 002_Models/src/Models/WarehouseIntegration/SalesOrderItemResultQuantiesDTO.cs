/*
 * Records one dispatched order item: ordered, in-warehouse and dispatched quantities, a comment,
 * dispatch date, transporter and tracking lists.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Models.WarehouseIntegration
{
    public class SalesOrderItemResultQuantiesDTO
    {
        public OrderItemInfoResultDTO OrderItem { get; set; }
        public int OrderedQuantity { get; set; }
        public int InWarehouseQuanty { get; set; }
        public int DispatchedQuanty { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// DispatchDate is not nullable, so an unset value is DateTimeOffset.MinValue.
        /// </summary>
        public DateTimeOffset DispatchDate { get; set; }
        public List<string> TrackingUrls { get; set; }
        public string TransporterName { get; set; }
        public List<string> TrackingNumbers { get; set; }
    }
}
