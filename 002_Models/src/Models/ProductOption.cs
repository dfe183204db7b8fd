/*
 * Holds one named option tied to a product property through ProductPropertyID, with translations
 * that are null until assigned.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
#endregion

namespace Models
{
    public class ProductOption : BaseClass
    {
        public Int32? ProductOptionID { get; set; }

        public Int32? ProductPropertyID { get; set; }

        public string Name { get; set; }

        public List<Translation> Translations { get; set; }
    }
}
