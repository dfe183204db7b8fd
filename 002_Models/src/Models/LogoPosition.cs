/*
 * A supplier's logo position with a description, the supplier's name, translations and a count. No
 * attribute here validates any field.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;

namespace Models
{
    public class LogoPosition : BaseClass
    {

        public int? LogoPositionID { get; set; }

        public int? SupplierID { get; set; }

        public string Description { get; set; }

        public string SupplierName { get; set; }

        public List<Translation> Translations { get; set; }

        public int? TotalItemsCount { get; set; }
    }
}
