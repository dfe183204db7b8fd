/*
 * Holds one state of an order item: a required code, a dynamic property bag, start, update and end
 * times, and option and translation lists.
 */
using Models.Helper;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class OrderItemState : BaseClass
    {
        public int? OrderItemID { get; set; }
        public int OrderItemStateID { get; set; }
        public string StateName { get; set; }

        [Required(AllowEmptyStrings = false)]
        [StringLength(50)]
        public string StateCode { get; set; }

        public bool isAutomatic { get; set; }

        /// <summary>
        /// Required on a dynamic member rejects null, and rejects blank text only when the runtime
        /// value is a string.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        public dynamic Properties { get; set; }

        public DateTime? StartTime { get; set; }
        public DateTime? UpdateTime { get; set; }
        public DateTime? EndTime { get; set; }

        public List<OrderItemStateOption> Options { get; set; }
        public List<Translation> Translations { get; set; }

    }
}
