/*
 * Holds a design record with user, customer, product and logo-position text fields, and a list of
 * OrderDesignFile entries that point back to it through OrderDesignID.
 */
using Models.Helper;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;


namespace Models
{
    public class OrderDesign
    {
        public int? OrderDesignID { get; set; }
        public int? UserID { get; set; }
        public int? CustomerID { get; set; }
        [StringLength(256)]
        public string CompanyName { get; set; }
        [StringLength(256)]
        public string UserName { get; set; }
        /// <summary>
        /// When validated, a non-null Email must be a well-formed address of at most 256
        /// characters; null passes both checks.
        /// </summary>
        [StringLength(256)]
        [EmailAddress]
        public string Email { get; set; }
        [StringLength(256)]
        public string ProductName { get; set; }
        [StringLength(256)]
        public string ArtNo { get; set; }
        public string ProductDescription { get; set; }
        [StringLength(256)]
        public string LogoPosition { get; set; }
        public List<OrderDesignFile> OrderDesignFiles { get; set; }

        public int? TotalItemsCount { get; set; }
    }

    public class OrderDesignFile : BaseClass
    {
        public int? OrderDesignFileID { get; set; }
        public int? OrderDesignID { get; set; }

        /// <summary>
        /// A null, empty or whitespace-only FileName fails validation, and names over 100
        /// characters fail too; FileURL has no limit.
        /// </summary>
        [Required]
        [StringLength(100)]
        public string FileName { get; set; }
        public string FileURL { get; set; }

    }

   
}
