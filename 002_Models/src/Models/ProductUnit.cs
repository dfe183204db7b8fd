/*
 * Plain data holder for a product unit, extending BaseClass with a nullable ID, a name and
 * translations.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class ProductUnit: BaseClass
    {
        public int? ProductUnitID { get; set; }

        public String Name { get; set; }

        public List<Translation> Translations { get; set; }

    }
}
