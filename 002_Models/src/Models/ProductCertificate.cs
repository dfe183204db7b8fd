/*
 * Holds a certificate file for one product, with a title and translations. FileName must be at
 * most 100 characters and non-blank, so null, empty and whitespace-only names are rejected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class ProductCertificate : BaseClass
    {
        public Int32? ProductCertificateID { set; get; }

        public Int32? ProductID { get; set; }

        public string Title { get; set; }

        [Required(AllowEmptyStrings = false)]
        [StringLength(100)]
        public string FileName { get; set; }

        public string FileURL { get; set; }

        public List<Translation> Translations { get; set; }
    }
}
