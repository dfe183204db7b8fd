/*
 * Links a product to a color with a required minimum order quantity, parent color and supplier
 * details. It holds both a single ColorCode and a ColorCodes list.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class Product_ProductColor : BaseClass
    {
        public int? ProductID { get; set; }
        [Required]
        public int? ProductColorID { get; set; }
        public string ColorCode { get; set; }
        /// <summary>
        /// Required stops null, and Range then allows any value from 0 up, so an MOQ of 0 passes.
        /// </summary>
        [Required]
        [Range(0, int.MaxValue)]
        public int? MOQ { get; set; }
        public string Name { get; set; }
        public int? ParentColorID { get; set; }
        public string ParentColorName { get; set; }
        public int? SupplierID { get; set; }
        public string SupplierName { get; set; }
        public List<string> ColorCodes { get; set; }
    }
}
