/*
 * Describes a logo type scoped by SupplierID, with a code, name, default flag and translated
 * texts. Every property is nullable, and none declared here carries a validation attribute.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
#endregion

namespace Models
{
    public class LogoType : BaseClass
    {
        public Int32? LogoTypeID { get; set; }

        public Int32? SupplierID { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public Boolean? isDefault { get; set; }

        /// <summary>
        /// Null until assigned, so check it before iterating.
        /// </summary>
        public List<Translation> Translations { get; set; }

        public Int32? TotalItemsCount { get; set; }
    }
}
