/*
 * Describes an option of an order item state, with its name, translations and a validated code.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class OrderItemStateOption : BaseClass
    {
        public int? OrderItemStateID { get; set; }

        public int OrderItemStateOptionID { get; set; }
        public string StateOptionName { get; set; }
        /// <summary>
        /// Null, empty or over-50-character codes fail validation.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        [StringLength(50)]
        public string StateOptionCode { get; set; }
        public List<Translation> Translations { get; set; }
    }
}
